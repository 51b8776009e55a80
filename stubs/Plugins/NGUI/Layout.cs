// Stand-in for NGUI: UIGrid, UITable, UIScrollView, UICenterOnChild, SpringPanel, UIDragScrollView, UIProgressBar, UISlider, UIScrollBar.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays its children out in cells of cellWidth by cellHeight, maxPerLine to a line (0 = one line).</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Inactive children take no cell (so hidden items close up).</summary>
	public bool hideInactive = true;
	public bool repositionNow;
	public Comparison<Transform> onCustomSort;

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
		}
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		else if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
		return list;
	}

	public void AddChild(Transform t)
	{
		if (t == null) return;
		t.parent = transform;
		Reposition();
	}

	public void Reposition()
	{
		repositionNow = false;
		int x = 0, y = 0;
		foreach (Transform t in GetChildList())
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; y++; }
		}
	}

	protected virtual void Start() { Reposition(); }

	protected virtual void Update() { if (repositionNow) Reposition(); }
}

/// <summary>Lays its active children out top-down in columns, each cell as large as its widgets.</summary>
public class UITable : MonoBehaviour
{
	public int columns = 1;
	public Vector2 padding = Vector2.zero;
	public bool repositionNow;

	public void Reposition()
	{
		repositionNow = false;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
			if (transform.GetChild(i).gameObject.activeSelf) list.Add(transform.GetChild(i));
		int cols = columns > 0 ? columns : Math.Max(list.Count, 1);
		Vector3[] min = new Vector3[list.Count], max = new Vector3[list.Count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[(list.Count + cols - 1) / cols];
		for (int i = 0; i < list.Count; i++)
		{
			if (!WidgetBounds.Relative(list[i], list[i], out min[i], out max[i])) min[i] = max[i] = Vector3.zero;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], max[i].x - min[i].x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], max[i].y - min[i].y);
		}
		float y = 0f;
		for (int row = 0; row < rowHeight.Length; row++)
		{
			float x = 0f;
			for (int col = 0; col < cols && row * cols + col < list.Count; col++)
			{
				int i = row * cols + col;
				Vector3 p = list[i].localPosition;
				list[i].localPosition = new Vector3(x + padding.x - min[i].x, -(y + padding.y) - max[i].y, p.z);
				x += colWidth[col] + padding.x * 2f;
			}
			y += rowHeight[row] + padding.y * 2f;
		}
	}

	protected virtual void Start() { Reposition(); }

	protected virtual void Update() { if (repositionNow) Reposition(); }
}

static class WidgetBounds
{
	/// <summary>The box around the active widgets under content, in relativeTo's space; false when there are none.</summary>
	public static bool Relative(Transform relativeTo, Transform content, out Vector3 min, out Vector3 max)
	{
		min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		bool any = false;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (Vector3 wc in w.worldCorners)
			{
				Vector3 c = relativeTo.InverseTransformPoint(wc);
				min = Vector3.Min(min, c);
				max = Vector3.Max(max, c);
				any = true;
			}
		}
		return any;
	}
}

/// <summary>Scrolls its panel's content: moving the panel's transform and shifting its clip offset back.</summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	/// <summary>Nothing drags the view here, so the momentum stays zero.</summary>
	public Vector3 currentMomentum = Vector3.zero;

	UIPanel mPanel;

	public UIPanel panel
	{
		get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; }
	}

	bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
	bool canMoveVertically { get { return movement != Movement.Horizontal; } }

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p == null) return;
		Vector2 co = p.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		p.clipOffset = co;
	}

	/// <summary>Scrolls so that the clip area sits at x (0 left, 1 right) and y (0 top, 1 bottom) of the content.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null) return;
		Vector4 clip = p.baseClipRegion;
		if (clip.z <= 0f || clip.w <= 0f) return;
		Vector3 min, max;
		if (!WidgetBounds.Relative(transform, transform, out min, out max)) return;
		Vector2 center = new Vector2(clip.x + p.clipOffset.x, clip.y + p.clipOffset.y);
		float cx = min.x + (max.x - min.x - clip.z) * x + clip.z * 0.5f;
		float cy = max.y - (max.y - min.y - clip.w) * y - clip.w * 0.5f;
		Vector3 rel = new Vector3(canMoveHorizontally ? center.x - cx : 0f, canMoveVertically ? center.y - cy : 0f, 0f);
		MoveRelative(rel);
	}

	/// <summary>Back to the start of the content, as contentPivot says.</summary>
	public void ResetPosition()
	{
		int pv = (int)contentPivot;
		SetDragAmount((pv % 3) * 0.5f, (pv / 3) * 0.5f, false);
	}

	/// <summary>Scrolls by delta along the allowed direction.</summary>
	public void Scroll(float delta)
	{
		MoveRelative(canMoveVertically ? new Vector3(0f, delta, 0f) : new Vector3(delta, 0f, 0f));
	}

	/// <summary>Called by a linked scroll bar; no scroll bar is linked to a view here, so nothing moves.</summary>
	public void OnScrollBar() { }
}

/// <summary>Springs a panel to a position, then calls onFinished.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - (float)Math.Exp(-strength * Time.unscaledDeltaTime));
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		UIScrollView sv = NGUITools.Existing<UIScrollView>(gameObject);
		if (sv != null) sv.MoveRelative(after - before);
		else transform.localPosition = after;
		if (!done) return;
		enabled = false;
		if (onFinished != null) onFinished();
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

/// <summary>Centres the scroll view in its parents on a child of this object.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;
	public OnCenterCallback onCenter;
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Start() { Recenter(); }

	/// <summary>Centres on the active child nearest to the middle of the view.</summary>
	void Recenter()
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		if (sv == null || sv.panel == null) return;
		Vector2 center = ClipCenter(sv.panel);
		Transform best = null;
		float bestDist = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform c = transform.GetChild(i);
			if (!c.gameObject.activeInHierarchy) continue;
			Vector3 p = sv.transform.InverseTransformPoint(c.position);
			float d = (new Vector2(p.x, p.y) - center).sqrMagnitude;
			if (d < bestDist) { bestDist = d; best = c; }
		}
		if (best != null) CenterOn(best);
	}

	public void CenterOn(Transform target)
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		if (target == null || sv == null || sv.panel == null) return;
		Vector3 p = sv.transform.InverseTransformPoint(target.position);
		Vector2 center = ClipCenter(sv.panel);
		Vector3 offset = new Vector3(
			sv.movement == UIScrollView.Movement.Vertical ? 0f : p.x - center.x,
			sv.movement == UIScrollView.Movement.Horizontal ? 0f : p.y - center.y, 0f);
		mCenteredObject = target.gameObject;
		SpringPanel.Begin(sv.gameObject, sv.transform.localPosition - offset, springStrength).onFinished = onFinished;
		if (onCenter != null) onCenter(mCenteredObject);
	}

	static Vector2 ClipCenter(UIPanel p)
	{
		return new Vector2(p.baseClipRegion.x + p.clipOffset.x, p.baseClipRegion.y + p.clipOffset.y);
	}
}

public class UIDragScrollView : MonoBehaviour
{
}

/// <summary>A value between 0 and 1.</summary>
public class UIProgressBar : MonoBehaviour
{
	[SerializeField] float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UIProgressBar
{
	[SerializeField] float mSize = 1f;

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}
