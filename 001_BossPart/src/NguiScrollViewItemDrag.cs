using System;
using UnityEngine;

/// <summary>
/// Lets an item of a scroll view be dragged onto another item of the same list: dropped on one
/// that accepts the change, the two swap places; otherwise it goes back.
/// </summary>
public class NguiScrollViewItemDrag : MonoBehaviour
{
	public Func<GameObject, GameObject, bool> OnCanChange;
	public Action<GameObject, GameObject> OnChangePosition;
	public Action<NguiScrollViewItemDrag> OnDragStarted;

	private Vector3 startPosition;
	private bool isDragging = false;

	private void OnDragStart()
	{
		isDragging = true;
		startPosition = transform.localPosition;
		if (OnDragStarted != null)
		{
			OnDragStarted(this);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (isDragging)
		{
			transform.localPosition += new Vector3(delta.x, delta.y, 0f);
		}
	}

	private void OnDragEnd()
	{
		if (!isDragging)
		{
			return;
		}
		isDragging = false;
		NguiScrollViewItemDrag target = FindDropTarget();
		if (target != null && (OnCanChange == null || OnCanChange(gameObject, target.gameObject)))
		{
			transform.localPosition = target.transform.localPosition;
			target.transform.localPosition = startPosition;
			if (OnChangePosition != null)
			{
				OnChangePosition(gameObject, target.gameObject);
			}
			return;
		}
		transform.localPosition = startPosition;
	}

	// The other item of the list nearest to where this one was dropped.
	private NguiScrollViewItemDrag FindDropTarget()
	{
		if (transform.parent == null)
		{
			return null;
		}
		NguiScrollViewItemDrag nearest = null;
		float nearestDistance = float.MaxValue;
		foreach (NguiScrollViewItemDrag item in transform.parent.GetComponentsInChildren<NguiScrollViewItemDrag>())
		{
			if (item == this || item.transform.parent != transform.parent)
			{
				continue;
			}
			float distance = Vector3.Distance(item.transform.localPosition, transform.localPosition);
			if (distance < nearestDistance)
			{
				nearest = item;
				nearestDistance = distance;
			}
		}
		return nearest;
	}
}
