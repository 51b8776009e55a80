// Stand-in for NGUI: UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UI2DSprite, UILabel (they keep their values; nothing is drawn).
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>One side's anchor: a point between the target's two edges (relative 0..1) plus a pixel offset.</summary>
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	/// <summary>The nearest rectangle above this one, active or not (NGUITools.FindInParents walks with GetComponent).</summary>
	public UIRect parent
	{
		get { for (Transform p = transform.parent; p != null; p = p.parent) { UIRect r = p.GetComponent<UIRect>(); if (r != null) return r; } return null; }
	}

	/// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public abstract Vector3[] worldCorners { get; }

	public void SetAnchor(GameObject go)
	{
		SetAnchor(go != null ? go.transform : null);
	}

	public void SetAnchor(Transform t)
	{
		SetAnchor(t, 0, 0, 0, 0);
	}

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		SetAnchor(go != null ? go.transform : null, left, bottom, right, top);
	}

	void SetAnchor(Transform t, int left, int bottom, int right, int top)
	{
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
		leftAnchor.relative = 0f; leftAnchor.absolute = left;
		bottomAnchor.relative = 0f; bottomAnchor.absolute = bottom;
		rightAnchor.relative = 1f; rightAnchor.absolute = right;
		topAnchor.relative = 1f; topAnchor.absolute = top;
		UpdateAnchors();
	}

	/// <summary>Places the rectangle from its anchors' targets (in the parent's space).</summary>
	public void UpdateAnchors()
	{
		float l = Side(leftAnchor, true), r = Side(rightAnchor, true);
		float b = Side(bottomAnchor, false), t = Side(topAnchor, false);
		if (float.IsNaN(l) || float.IsNaN(r) || float.IsNaN(b) || float.IsNaN(t)) return;
		OnAnchor(l, b, r, t);
	}

	float Side(AnchorPoint a, bool horizontal)
	{
		if (a.target == null || a.target == transform) return float.NaN;
		Transform parent = transform.parent;
		Vector3[] corners;
		UIRect rect = a.target.GetComponent<UIRect>();
		if (rect != null) corners = rect.worldCorners;
		else corners = new Vector3[] { a.target.position, a.target.position, a.target.position, a.target.position };
		Vector3 lo = parent != null ? parent.InverseTransformPoint(corners[0]) : corners[0];
		Vector3 hi = parent != null ? parent.InverseTransformPoint(corners[2]) : corners[2];
		return horizontal ? Mathf.Lerp(lo.x, hi.x, a.relative) + a.absolute : Mathf.Lerp(lo.y, hi.y, a.relative) + a.absolute;
	}

	protected abstract void OnAnchor(float left, float bottom, float right, float top);

	protected virtual void Start()
	{
		UpdateAnchors();
	}

	/// <summary>Anchored rectangles follow their targets every frame.</summary>
	public void Update()
	{
		if (leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null) UpdateAnchors();
	}
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	[SerializeField] int mDepth;
	[SerializeField] bool mAutoResize;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	public int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, 2); ResizeCollider(); }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(value, 2); ResizeCollider(); }
	}

	/// <summary>When set, a BoxCollider on the widget follows its size.</summary>
	public bool autoResizeBoxCollider
	{
		get { return mAutoResize; }
		set { mAutoResize = value; ResizeCollider(); }
	}

	/// <summary>Enabled, active, not transparent, and inside the clip region of its panel.</summary>
	public bool isVisible
	{
		get
		{
			if (!enabled || !gameObject.activeInHierarchy || mColor.a <= 0.001f) return false;
			UIPanel p = GetComponentInParent<UIPanel>();
			return p == null || p.Overlaps(worldCorners);
		}
	}

	/// <summary>Where the pivot sits in the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
	Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	public Vector3 localCenter
	{
		get { Vector4 d = drawingDimensions; return new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, 0f); }
	}

	public Vector3 worldCenter { get { return transform.TransformPoint(localCenter); } }

	/// <summary>The rectangle in local space: left, bottom, right, top.</summary>
	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector4 d = drawingDimensions;
			Transform t = transform;
			return new Vector3[] {
				t.TransformPoint(d.x, d.y, 0f), t.TransformPoint(d.x, d.w, 0f),
				t.TransformPoint(d.z, d.w, 0f), t.TransformPoint(d.z, d.y, 0f) };
		}
	}

	public void SetDimensions(int w, int h)
	{
		mWidth = Mathf.Max(w, 2);
		mHeight = Mathf.Max(h, 2);
		ResizeCollider();
	}

	/// <summary>Places the rectangle with its bottom-left corner at (x, y) in the parent's space.</summary>
	public void SetRect(float x, float y, float w, float h)
	{
		Vector2 po = pivotOffset;
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(x + po.x * w), Mathf.Round(y + po.y * h), p.z);
		SetDimensions(Mathf.RoundToInt(w), Mathf.RoundToInt(h));
	}

	/// <summary>Nothing is drawn, so there is no geometry to rebuild.</summary>
	public void MarkAsChanged() { }

	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}

	protected override void OnAnchor(float left, float bottom, float right, float top)
	{
		SetRect(left, bottom, right - left, top - bottom);
	}

	void ResizeCollider()
	{
		if (!mAutoResize) return;
		BoxCollider box = NGUITools.Existing<BoxCollider>(gameObject);
		if (box == null) return;
		Vector3 c = localCenter;
		box.center = new Vector3(c.x, c.y, box.center.z);
		box.size = new Vector3(mWidth, mHeight, box.size.z);
	}
}

public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	[SerializeField] float mFillAmount = 1f;

	public Type type = Type.Simple;
	public Flip flip = Flip.Nothing;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

public class UISprite : UIBasicSprite
{
	UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

	/// <summary>The atlas entry named by spriteName, or null; with the atlas missing (its art is not here), a blank entry of the sprite's size.</summary>
	public UISpriteData GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : new UISpriteData { name = mSpriteName, width = width, height = height };
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sd = GetAtlasSprite();
		if (sd != null && (type == Type.Simple || type == Type.Filled)) SetDimensions(sd.width, sd.height);
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public Shader shader;

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture != null && (type == Type.Simple || type == Type.Filled)) SetDimensions(mTexture.width, mTexture.height);
	}
}

public class UI2DSprite : UIBasicSprite
{
	public Sprite sprite2D;
}

public class UILabel : UIWidget
{
	static readonly Regex Markup = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|[bisu]|/[bisu]|sub|/sub|sup|/sup|c|/c|url=[^\]]*|/url)\]");

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;

	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
	/// <summary>Most lines shown (0 = no limit).</summary>
	public int maxLineCount;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = Mathf.Clamp(value, 0, 256); }
	}

	/// <summary>An estimate of the printed text's size: colour tags removed, narrow characters half the font size wide, wide ones the full size.</summary>
	public Vector2 printedSize
	{
		get
		{
			string[] lines = Markup.Replace(mText, "").Split('\n');
			float w = 0f;
			foreach (string line in lines)
			{
				float lw = 0f;
				foreach (char c in line) lw += c < 0x1100 ? mFontSize * 0.5f : mFontSize;
				w = Mathf.Max(w, lw);
			}
			return new Vector2(w, lines.Length * mFontSize);
		}
	}
}
