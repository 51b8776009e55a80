using UnityEngine;

/// <summary>
/// Sizes the height of a widget (a background, say) to hold the active widgets under a contents
/// object.
/// </summary>
public class NguiContentsFitter : MonoBehaviour
{
	public UIWidget widget;
	public Transform contents;

	public void UpdateWidget()
	{
		if (widget == null || contents == null)
		{
			return;
		}
		bool found = false;
		Vector2 min = Vector2.zero;
		Vector2 max = Vector2.zero;
		foreach (UIWidget child in contents.GetComponentsInChildren<UIWidget>(false))
		{
			Vector3 center = widget.transform.InverseTransformPoint(child.transform.position);
			Vector2 half = new Vector2(child.width * 0.5f, child.height * 0.5f);
			Vector2 low = new Vector2(center.x, center.y) - half;
			Vector2 high = new Vector2(center.x, center.y) + half;
			min = found ? Vector2.Min(min, low) : low;
			max = found ? Vector2.Max(max, high) : high;
			found = true;
		}
		if (!found)
		{
			return;
		}
		widget.height = Mathf.CeilToInt(max.y - min.y);
	}
}
