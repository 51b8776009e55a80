using UnityEngine;

/// <summary>
/// Gives the scroll view of a paged list the extent of all its pages, though only a few page
/// objects exist and are moved along as the list scrolls: a widget on this object is sized to the
/// pages' total width (or height).
/// </summary>
public class CustomWrapContent : MonoBehaviour
{
	private int itemSize;
	private bool horizontal;
	private UIWidget bounds;

	public void Init(int itemSize, int pageNum, bool horizontal)
	{
		this.itemSize = itemSize;
		this.horizontal = horizontal;
		bounds = GetComponent<UIWidget>();
		if (bounds == null)
		{
			bounds = gameObject.AddComponent<UIWidget>();
		}
		bounds.pivot = horizontal ? UIWidget.Pivot.Left : UIWidget.Pivot.Top;
		SetCharaListWidth(pageNum);
	}

	public void SetCharaListWidth(int pageNum)
	{
		pageNum = Mathf.Max(pageNum, 1);
		if (horizontal)
		{
			bounds.width = itemSize * pageNum;
		}
		else
		{
			bounds.height = itemSize * pageNum;
		}
	}
}
