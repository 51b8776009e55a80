// Stand-in for NGUI: UITweener and the Tween* classes, AnimatedAlpha, AnimatedColor, TypewriterEffect.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Moves a value from its start to its end over duration, driven by Update; when a Once tween ends it disables itself and runs onFinished.</summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	/// <summary>Old-style finish notice: callWhenFinished is sent to eventReceiver with this tween.</summary>
	public string callWhenFinished;

	GameObject mEventReceiver;
	bool mStarted;
	float mDelayLeft;
	float mFactor;
	float mDirection = 1f;

	public GameObject eventReceiver { get { return mEventReceiver; } set { mEventReceiver = value; } }

	float amountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * mDirection; } }

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted) { mStarted = true; mDelayLeft = delay; }
		if (mDelayLeft > 0f) { mDelayLeft -= delta; return; }
		mFactor += amountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f) mFactor += Mathf.Ceil(-mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mDirection = -mDirection; }
		}

		if (style == Style.Once && (mFactor >= 1f || mFactor <= 0f) && (mDirection > 0f) == (mFactor >= 1f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
			if (mEventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				mEventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		else Sample(mFactor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Set(onFinished, del);
	}

	public void PlayForward()
	{
		mDirection = 1f;
		enabled = true;
	}

	/// <summary>Back to the start value; the delay counts again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Applies the value at factor (0 start, 1 end), eased by method.</summary>
	protected void Sample(float factor, bool isFinished)
	{
		float f = Mathf.Clamp01(factor);
		if (method == Method.EaseIn) f = 1f - Mathf.Cos(f * Mathf.PI * 0.5f);
		else if (method == Method.EaseOut) f = Mathf.Sin(f * Mathf.PI * 0.5f);
		else if (method == Method.EaseInOut) f = (1f - Mathf.Cos(f * Mathf.PI)) * 0.5f;
		OnUpdate(f, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>The tween T on go (added if missing), restarted from the beginning to play once over duration.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.duration = duration;
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}

	/// <summary>A zero duration ends the tween at once.</summary>
	protected void FinishIfInstant()
	{
		if (duration > 0f) return;
		mFactor = 1f;
		Update();
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get { UIRect r = GetComponent<UIRect>(); return r != null ? r.alpha : 1f; }
		set { UIRect r = GetComponent<UIRect>(); if (r != null) r.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha t = Begin<TweenAlpha>(go, duration);
		t.from = t.value;
		t.to = alpha;
		t.FinishIfInstant();
		return t;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color value
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : Color.white; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor t = Begin<TweenColor>(go, duration);
		t.from = t.value;
		t.to = color;
		t.FinishIfInstant();
		return t;
	}
}

public class TweenWidth : UITweener
{
	public int from = 100;
	public int to = 100;

	public int value
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.width : 0; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.width = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.RoundToInt(Mathf.Lerp(from, to, factor)); }

	public static TweenWidth Begin(UIWidget widget, float duration, int width)
	{
		TweenWidth t = Begin<TweenWidth>(widget.gameObject, duration);
		t.from = widget.width;
		t.to = width;
		t.FinishIfInstant();
		return t;
	}
}

public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;

	public int value
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.height : 0; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.height = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.RoundToInt(Mathf.Lerp(from, to, factor)); }

	public static TweenHeight Begin(UIWidget widget, float duration, int height)
	{
		TweenHeight t = Begin<TweenHeight>(widget.gameObject, duration);
		t.from = widget.height;
		t.to = height;
		t.FinishIfInstant();
		return t;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Vector3.Lerp(from, to, factor); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition t = Begin<TweenPosition>(go, duration);
		t.from = t.value;
		t.to = pos;
		t.FinishIfInstant();
		return t;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Vector3.Lerp(from, to, factor); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale t = Begin<TweenScale>(go, duration);
		t.from = t.value;
		t.to = scale;
		t.FinishIfInstant();
		return t;
	}
}

/// <summary>Applies its alpha to the widget or panel on the same object every frame (an animation drives the field).</summary>
public class AnimatedAlpha : MonoBehaviour
{
	public float alpha = 1f;

	void LateUpdate()
	{
		UIRect r = GetComponent<UIRect>();
		if (r != null) r.alpha = alpha;
	}
}

/// <summary>Applies its colour to the widget on the same object every frame (an animation drives the field).</summary>
public class AnimatedColor : MonoBehaviour
{
	public Color color = Color.white;

	void LateUpdate()
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = color;
	}
}

/// <summary>Reveals its label's text a character at a time, charsPerSecond fast; colour tags appear whole.</summary>
public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 20;
	/// <summary>While false the effect waits (its owner sets it each frame).</summary>
	public bool IsUpdate = true;

	string mFullText = "";
	int mOffset;
	float mTime;
	bool mReset = true;

	/// <summary>Starts revealing the label's current text at cps characters a second.</summary>
	public void Init(int cps)
	{
		charsPerSecond = cps;
		Reset();
	}

	/// <summary>The next update takes the label's text again and reveals it from the start.</summary>
	public void Reset()
	{
		mReset = true;
	}

	void Update()
	{
		if (!IsUpdate) return;
		UILabel label = GetComponent<UILabel>();
		if (label == null) return;
		if (mReset)
		{
			mReset = false;
			mFullText = label.text;
			mOffset = 0;
			mTime = 0f;
		}
		if (mOffset >= mFullText.Length) return;
		mTime += Time.deltaTime;
		int want = charsPerSecond > 0 ? Mathf.FloorToInt(mTime * charsPerSecond) : mFullText.Length;
		int shown = 0;
		mOffset = 0;
		while (mOffset < mFullText.Length && shown < want)
		{
			int close = mFullText[mOffset] == '[' ? mFullText.IndexOf(']', mOffset) : -1;
			if (close > mOffset && close - mOffset <= 9) mOffset = close + 1;
			else { mOffset++; shown++; }
		}
		label.text = mFullText.Substring(0, mOffset);
	}
}
