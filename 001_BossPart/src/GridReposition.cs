/// <summary>
/// A grid laid out again when repositionNow is set (the NGUI grid does the layout).
/// </summary>
public class GridReposition : UIGrid
{
}
