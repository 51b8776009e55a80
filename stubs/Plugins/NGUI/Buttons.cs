// Stand-in for NGUI: UIButtonColor, UIButton, UIButtonScale, UIButtonMessage, UIEventTrigger and UICamera (with the click/press entry points).
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	GameObject mTweenTarget;
	Color mDefaultColor;
	bool mInitDone;
	protected State mState = State.Normal;

	/// <summary>The object whose widget is tinted (this object unless set).</summary>
	public GameObject tweenTarget
	{
		get { return mTweenTarget != null ? mTweenTarget : gameObject; }
		set { mTweenTarget = value; mInitDone = false; }
	}

	public Color defaultColor
	{
		get { Init(); return mDefaultColor; }
		set { Init(); mDefaultColor = value; if (mState == State.Normal) Tint(value, true); }
	}

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		UIWidget w = NGUITools.Existing<UIWidget>(tweenTarget);
		mDefaultColor = w != null ? w.color : Color.white;
	}

	public virtual void SetState(State s, bool instant)
	{
		Init();
		mState = s;
		Color c = s == State.Hover ? hover : s == State.Pressed ? pressed : s == State.Disabled ? disabledColor : mDefaultColor;
		Tint(c, instant);
	}

	void Tint(Color c, bool instant)
	{
		GameObject t = tweenTarget;
		if (instant || duration <= 0f || !t.activeInHierarchy)
		{
			UIWidget w = NGUITools.Existing<UIWidget>(t);
			if (w != null) w.color = c;
		}
		else TweenColor.Begin(t, duration, c);
	}
}

public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	[SerializeField] string mNormalSprite;

	UISprite TargetSprite { get { return NGUITools.Existing<UISprite>(tweenTarget); } }

	public string normalSprite
	{
		get
		{
			if (mNormalSprite == null) { UISprite sp = TargetSprite; if (sp != null) mNormalSprite = sp.spriteName; }
			return mNormalSprite;
		}
		set
		{
			mNormalSprite = value;
			UISprite sp = TargetSprite;
			if (sp != null && mState == State.Normal) sp.spriteName = value;
		}
	}

	/// <summary>A button takes clicks while it and its collider are enabled.</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider c = NGUITools.Existing<Collider>(gameObject);
			return c == null || c.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider c = NGUITools.Existing<Collider>(gameObject);
			if (c != null) c.enabled = value;
			else enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	public override void SetState(State s, bool instant)
	{
		string normal = normalSprite;
		base.SetState(s, instant);
		UISprite sp = TargetSprite;
		if (sp == null) return;
		string name = s == State.Hover ? hoverSprite : s == State.Pressed ? pressedSprite : s == State.Disabled ? disabledSprite : normal;
		sp.spriteName = string.IsNullOrEmpty(name) ? normal : name;
	}

	internal void Click()
	{
		UIButton prev = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = prev; }
	}
}

public class UIButtonScale : MonoBehaviour
{
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	GameObject mTarget;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	/// <summary>The object that receives the message (this object unless set).</summary>
	public GameObject target { get { return mTarget; } set { mTarget = value; } }

	/// <summary>Sends functionName, with this object as the argument, to the target.</summary>
	internal void Send()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject t = mTarget != null ? mTarget : gameObject;
		t.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onDragOver = new List<EventDelegate>();
}

public class UICamera : MonoBehaviour
{
	/// <summary>Receives the events that hit no object.</summary>
	public static GameObject fallThrough;
	public static Vector2 lastTouchPosition;
	public static GameObject hoveredObject;

	static bool Hittable(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider c = NGUITools.Existing<Collider>(go);
		return c == null || c.enabled;
	}

	/// <summary>
	/// A click on go, as a touch would give: a press and a release (Press), then its UIButtons'
	/// onClick (unless disabled), its UIEventTriggers' onClick, its UIButtonMessages (OnClick
	/// trigger), then the "OnClick" message.
	/// False when the object cannot be clicked (missing, inactive, collider off, button disabled).
	/// </summary>
	public static bool Click(GameObject go)
	{
		if (!Hittable(go)) return false;
		UIButton[] buttons = go.GetComponents<UIButton>();
		foreach (UIButton b in buttons) if (!b.isEnabled) return false;
		Press(go, true);
		if (go) Press(go, false);
		if (!go) return true;
		hoveredObject = go;
		foreach (UIButton b in buttons) if (b) b.Click();
		foreach (UIEventTrigger t in go.GetComponents<UIEventTrigger>()) if (t) EventDelegate.Execute(t.onClick);
		foreach (UIButtonMessage m in go.GetComponents<UIButtonMessage>()) if (m && m.trigger == UIButtonMessage.Trigger.OnClick) m.Send();
		if (go) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// <summary>
	/// A press (isPressed true) or release on go: button state, UIEventTrigger onPress/onRelease,
	/// UIButtonMessages with the OnPress/OnRelease trigger, then the "OnPress" message with isPressed.
	/// False, as for a click, when the object cannot be pressed (a disabled button among them).
	/// </summary>
	public static bool Press(GameObject go, bool isPressed)
	{
		if (!Hittable(go)) return false;
		UIButton[] buttons = go.GetComponents<UIButton>();
		if (isPressed) foreach (UIButton b in buttons) if (!b.isEnabled) return false;
		hoveredObject = go;
		foreach (UIButton b in buttons) if (b.isEnabled) b.SetState(isPressed ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal, false);
		foreach (UIEventTrigger t in go.GetComponents<UIEventTrigger>()) if (t) EventDelegate.Execute(isPressed ? t.onPress : t.onRelease);
		UIButtonMessage.Trigger want = isPressed ? UIButtonMessage.Trigger.OnPress : UIButtonMessage.Trigger.OnRelease;
		foreach (UIButtonMessage m in go.GetComponents<UIButtonMessage>()) if (m && m.trigger == want) m.Send();
		if (go) go.SendMessage("OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
		return true;
	}
}
