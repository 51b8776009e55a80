/// <summary>
/// Holds an optional NGUI widget and atlas; each constructor sets only the fields it is given and
/// leaves the others null.
/// </summary>
public class UIParameter
{
    public UIWidget widget;
    public UIAtlas atlas;

    public UIParameter()
    {
    }

    public UIParameter(UIWidget widget)
    {
        this.widget = widget;
    }

    public UIParameter(UIAtlas atlas)
    {
        this.atlas = atlas;
    }

    public UIParameter(UIWidget widget, UIAtlas atlas)
    {
        this.widget = widget;
        this.atlas = atlas;
    }
}
