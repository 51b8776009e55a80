// Stand-in for NGUI: UIPanel, UIRoot, UIAnchor, UIInput, UIAtlas, UISpriteData, UIFont.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A panel: alpha, depth and a clip region (baseClipRegion: centre x, y and size z, w; zero size = no clipping).</summary>
public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;

	public Vector2 clipOffset;
	public Vector4 baseClipRegion;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }

	public float width { get { return GetViewSize().x; } }
	public float height { get { return GetViewSize().y; } }

	bool clipped { get { return baseClipRegion.z > 0f && baseClipRegion.w > 0f; } }

	/// <summary>The clip size, or the screen in UI units when the panel does not clip.</summary>
	public Vector2 GetViewSize()
	{
		if (clipped) return new Vector2(baseClipRegion.z, baseClipRegion.w);
		UIRoot root = GetComponentInParent<UIRoot>();
		float h = root != null ? root.activeHeight : Screen.height;
		return new Vector2(h * Screen.width / Mathf.Max(Screen.height, 1), h);
	}

	/// <summary>Sets the clip region to the rectangle with its bottom-left corner at (x, y).</summary>
	public void SetRect(float x, float y, float w, float h)
	{
		baseClipRegion = new Vector4(x + w * 0.5f, y + h * 0.5f, w, h);
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector2 size = GetViewSize();
			float cx = clipped ? baseClipRegion.x + clipOffset.x : 0f;
			float cy = clipped ? baseClipRegion.y + clipOffset.y : 0f;
			float x0 = cx - size.x * 0.5f, y0 = cy - size.y * 0.5f, x1 = x0 + size.x, y1 = y0 + size.y;
			Transform t = transform;
			return new Vector3[] {
				t.TransformPoint(x0, y0, 0f), t.TransformPoint(x0, y1, 0f),
				t.TransformPoint(x1, y1, 0f), t.TransformPoint(x1, y0, 0f) };
		}
	}

	/// <summary>Whether the world-space rectangle (from worldCorners) meets the clip region.</summary>
	internal bool Overlaps(Vector3[] corners)
	{
		if (!clipped) return true;
		Vector3 a = transform.InverseTransformPoint(corners[0]), b = transform.InverseTransformPoint(corners[2]);
		float cx = baseClipRegion.x + clipOffset.x, cy = baseClipRegion.y + clipOffset.y;
		float hw = baseClipRegion.z * 0.5f, hh = baseClipRegion.w * 0.5f;
		return Mathf.Max(a.x, b.x) >= cx - hw && Mathf.Min(a.x, b.x) <= cx + hw
			&& Mathf.Max(a.y, b.y) >= cy - hh && Mathf.Min(a.y, b.y) <= cy + hh;
	}

	protected override void OnAnchor(float left, float bottom, float right, float top)
	{
		Vector3 p = transform.localPosition;
		SetRect(left - p.x - clipOffset.x, bottom - p.y - clipOffset.y, right - left, top - bottom);
	}
}

/// <summary>The UI root: its height in UI units (manualHeight) against the screen's pixel height.</summary>
public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	public int activeHeight { get { return manualHeight > 0 ? manualHeight : Screen.height; } }

	/// <summary>UI units per screen pixel.</summary>
	public float pixelSizeAdjustment { get { return (float)activeHeight / Mathf.Max(Screen.height, 1); } }
}

public class UIAnchor : MonoBehaviour
{
	Camera mCamera;

	public Camera uiCamera { get { return mCamera; } set { mCamera = value; } }
}

/// <summary>A text field: value (cut to characterLimit), onChange when it changes, onSubmit on Submit.</summary>
public class UIInput : MonoBehaviour
{
	/// <summary>The input whose onChange or onSubmit is running.</summary>
	public static UIInput current;

	public int characterLimit;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mValue = "";
	bool mSelected;

	/// <summary>The label that shows the text (the first one on this object or below).</summary>
	public UILabel label { get { return GetComponentInChildren<UILabel>(); } }

	public bool isSelected { get { return mSelected; } set { mSelected = value; } }
	public bool selected { get { return mSelected; } set { mSelected = value; } }

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (v == mValue) return;
			mValue = v;
			UpdateLabel();
			Fire(onChange);
		}
	}

	public void UpdateLabel()
	{
		UILabel l = label;
		if (l != null) l.text = mValue;
	}

	/// <summary>
	/// Submits the value, as the return key does: onSubmit runs with UIInput.current set; with no
	/// onSubmit wired, the "OnSubmit" message goes to this object's scripts instead.
	/// </summary>
	public void Submit()
	{
		if (onSubmit.Count > 0) Fire(onSubmit);
		else
		{
			UIInput prev = current;
			current = this;
			try { SendMessage("OnSubmit", SendMessageOptions.DontRequireReceiver); }
			finally { current = prev; }
		}
	}

	void Fire(List<EventDelegate> list)
	{
		UIInput prev = current;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = prev; }
	}
}

/// <summary>One sprite of an atlas: its name and size in pixels.</summary>
[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int width;
	public int height;
}

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	/// <summary>The sprite with that name, or null.</summary>
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData sd in spriteList)
			if (sd != null && sd.name == name) return sd;
		return null;
	}
}

public class UIFont : MonoBehaviour
{
	UIAtlas mAtlas;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
}
