// Stand-in for iTween: each call adds an iTween component to the target that runs the tween over "time" and then removes itself.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each static call copies its arguments into a case-insensitive table and adds an iTween carrying
/// timing, looping and easing; the component waits out the delay, captures start values on its
/// first active frame, applies eased progress each Update, then sends oncomplete and destroys
/// itself.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, easeInSine, easeOutSine, easeInOutSine, easeInOutQuart, easeOutBounce, easeOutBack, linear }
	public enum LoopType { none, loop, pingPong }

	enum Kind { Value, MoveTo, MoveBy, ShakePosition, ShakeRotation }

	Kind kind;
	Hashtable args;
	float time, delay, elapsed;
	Func<float, float> ease;
	LoopType loop;
	bool started, local, stopped;
	object from, to;
	Vector3 start, amount;

	/// <summary>Builds the argument table from name/value pairs.</summary>
	public static Hashtable Hash(params object[] pairs)
	{
		var h = new Hashtable(pairs.Length / 2);
		// In this stub an odd trailing item is ignored, unlike iTween, which logs an error for an
		// odd count and returns null.
		for (int i = 0; i + 1 < pairs.Length; i += 2) h[pairs[i]] = pairs[i + 1];
		return h;
	}

	/// <summary>Tweens "from" to "to" (float, Vector2, Vector3 or Color), sending "onupdate" each frame with the value.</summary>
	public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, Kind.Value);
	/// <summary>Moves to "position" or to the given "x"/"y"/"z" ("islocal" for local space).</summary>
	public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, Kind.MoveTo);
	/// <summary>Moves by "amount" or "x"/"y"/"z" in the target's own space.</summary>
	public static void MoveBy(GameObject target, Hashtable args) => Launch(target, args, Kind.MoveBy);
	/// <summary>Shakes the position randomly within "amount" or "x"/"y"/"z", fading out, then restores it.</summary>
	public static void ShakePosition(GameObject target, Hashtable args) => Launch(target, args, Kind.ShakePosition);
	/// <summary>Shakes the Euler angles within "amount" or "x"/"y"/"z", fading out, then restores them.</summary>
	public static void ShakeRotation(GameObject target, Hashtable args) => Launch(target, args, Kind.ShakeRotation);

	/// <summary>Stops and removes every iTween on target.</summary>
	public static void Stop(GameObject target)
	{
		foreach (var t in target.GetComponents<iTween>())
		{
			t.stopped = true;
			Destroy(t);
		}
	}

	static void Launch(GameObject target, Hashtable raw, Kind kind)
	{
		var a = new Hashtable(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry e in raw) a[e.Key.ToString()] = e.Value;
		var t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = a;
		t.time = a.ContainsKey("time") ? Convert.ToSingle(a["time"]) : 1f;
		t.delay = a.ContainsKey("delay") ? Convert.ToSingle(a["delay"]) : 0f;
		t.local = a.ContainsKey("islocal") && (bool)a["islocal"];
		t.loop = a["looptype"] is LoopType lt ? lt : a["looptype"] is string ls ? (LoopType)Enum.Parse(typeof(LoopType), ls, true) : LoopType.none;
		bool shake = kind == Kind.ShakePosition || kind == Kind.ShakeRotation;
		object easeArg = a["easetype"];
		t.ease = TweenEasing.Get(easeArg != null ? easeArg.ToString() : shake ? "linear" : "easeOutExpo");
	}

	Vector3 Pos { get => local ? transform.localPosition : transform.position; set { if (local) transform.localPosition = value; else transform.position = value; } }

	Vector3 Axes(Vector3 baseValue)
	{
		if (args["amount"] is Vector3 v) return v;
		if (args["position"] is Vector3 p) return p;
		if (args["position"] is Transform tr) return tr.position;
		if (args.ContainsKey("x")) baseValue.x = Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) baseValue.y = Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) baseValue.z = Convert.ToSingle(args["z"]);
		return baseValue;
	}

	void Begin()
	{
		started = true;
		switch (kind)
		{
			case Kind.Value: from = args["from"]; to = args["to"]; break;
			case Kind.MoveTo: start = Pos; amount = Axes(start); break;
			case Kind.MoveBy: start = transform.position; amount = Axes(Vector3.zero); break;
			case Kind.ShakePosition: start = Pos; amount = Axes(Vector3.zero); break;
			case Kind.ShakeRotation: start = transform.localEulerAngles; amount = Axes(Vector3.zero); break;
		}
	}

	void Update()
	{
		if (stopped) return;
		if (delay > 0f) { delay -= Time.deltaTime; return; }
		if (!started) Begin();
		elapsed += Time.deltaTime;
		float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(p);
		if (p < 1f) return;
		if (loop != LoopType.none)
		{
			elapsed = 0f;
			// In this stub pingPong reverses only ValueTo, and other kinds restart from their
			// start, unlike iTween, which plays them back.
			if (loop == LoopType.pingPong && kind == Kind.Value) { object f = from; from = to; to = f; }
			return;
		}
		stopped = true;
		Send("oncomplete", args["oncompleteparams"]);
		Destroy(this);
	}

	void Apply(float p)
	{
		float k = ease(p);
		switch (kind)
		{
			case Kind.Value:
				Send("onupdate", TweenEasing.Lerp(from, to, k));
				break;
			case Kind.MoveTo:
				Pos = (Vector3)TweenEasing.Lerp(start, amount, k);
				break;
			case Kind.MoveBy:
				transform.position = start + transform.rotation * (p >= 1f ? amount : amount * k);
				break;
			case Kind.ShakePosition:
				Pos = p >= 1f ? start : start + Jitter(1f - p);
				break;
			case Kind.ShakeRotation:
				transform.localEulerAngles = p >= 1f ? start : start + Jitter(1f - p);
				break;
		}
	}

	Vector3 Jitter(float scale) => new Vector3(
		UnityEngine.Random.Range(-amount.x, amount.x) * scale,
		UnityEngine.Random.Range(-amount.y, amount.y) * scale,
		UnityEngine.Random.Range(-amount.z, amount.z) * scale);

	void Send(string key, object value)
	{
		if (!(args[key] is string method)) return;
		var target = args[key + "target"] as GameObject ?? gameObject;
		if (value != null) target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
		else target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}
}
