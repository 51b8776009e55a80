// Stand-in for LeanTween: LeanTween, LTDescr and LeanTweenType, tweens run by a hidden driver object on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeOutQuad, easeInOutQuad, easeInOutSine, easeInOutQuart, easeOutExpo, easeOutBack }

/// <summary>One running tween; the set* methods configure it and return it for chaining.</summary>
public class LTDescr
{
	internal enum Kind { Value, Move, MoveX, MoveLocalX, Rotate, Scale }

	static int lastId;
	public int id { get; } = ++lastId;

	internal GameObject target;
	internal Kind kind;
	internal Vector3 from, to;
	/// <summary>Duration in seconds; shortening it makes a running tween end on its next update.</summary>
	public float time;
	internal float delay, elapsed;
	internal bool started, done;
	internal Action<float> onUpdate;
	Action onComplete;
	Func<float, float> ease = t => t;
	Quaternion fromRot;

	public LTDescr setEase(LeanTweenType type) { ease = TweenEasing.Get(type.ToString()); return this; }
	public LTDescr setDelay(float seconds) { delay = seconds; return this; }
	public LTDescr setOnComplete(Action callback) { onComplete = callback; return this; }

	/// <summary>Stops the tween where it is; its completion callback is not called.</summary>
	public void cancel() { done = true; }

	internal void Step(float dt)
	{
		if (target == null) { done = true; return; }
		if (delay > 0f) { delay -= dt; return; }
		Transform t = target.transform;
		if (!started)
		{
			started = true;
			switch (kind)
			{
				case Kind.Move: from = t.position; break;
				case Kind.MoveX: from.x = t.position.x; break;
				case Kind.MoveLocalX: from.x = t.localPosition.x; break;
				case Kind.Rotate: fromRot = t.rotation; break;
				case Kind.Scale: from = t.localScale; break;
			}
		}
		elapsed += dt;
		float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		float k = ease(p);
		Vector3 v = p >= 1f ? to : from + (to - from) * k;
		switch (kind)
		{
			case Kind.Value: onUpdate?.Invoke(v.x); break;
			case Kind.Move: t.position = v; break;
			case Kind.MoveX: t.position = new Vector3(v.x, t.position.y, t.position.z); break;
			case Kind.MoveLocalX: t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z); break;
			case Kind.Rotate: t.rotation = p >= 1f ? Quaternion.Euler(to) : Quaternion.SlerpUnclamped(fromRot, Quaternion.Euler(to), k); break;
			case Kind.Scale: t.localScale = v; break;
		}
		if (p < 1f) return;
		done = true;
		onComplete?.Invoke();
	}
}

public class LeanTween : MonoBehaviour
{
	static LeanTween driver;
	static readonly List<LTDescr> tweens = new List<LTDescr>();

	static LeanTween() { Engine.OnReset += () => tweens.Clear(); }

	static LTDescr Add(GameObject target, LTDescr.Kind kind, Vector3 from, Vector3 to, float time)
	{
		if (driver == null)
		{
			var go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			driver = go.AddComponent<LeanTween>();
		}
		var d = new LTDescr { target = target, kind = kind, from = from, to = to, time = time };
		tweens.Add(d);
		return d;
	}

	void Update()
	{
		float dt = Time.deltaTime;
		foreach (var d in tweens.ToArray())
		{
			if (!d.done)
			{
				try { d.Step(dt); }
				catch (Exception e) { d.done = true; Debug.LogException(e); }
			}
		}
		tweens.RemoveAll(d => d.done);
	}

	/// <summary>Calls onUpdate each frame with a value going from start to end over time.</summary>
	public static LTDescr value(GameObject target, Action<float> onUpdate, float start, float end, float time)
	{
		var d = Add(target, LTDescr.Kind.Value, new Vector3(start, 0f, 0f), new Vector3(end, 0f, 0f), time);
		d.onUpdate = onUpdate;
		return d;
	}

	public static LTDescr move(GameObject target, Vector3 to, float time) => Add(target, LTDescr.Kind.Move, Vector3.zero, to, time);
	public static LTDescr moveX(GameObject target, float to, float time) => Add(target, LTDescr.Kind.MoveX, Vector3.zero, new Vector3(to, 0f, 0f), time);
	public static LTDescr moveLocalX(GameObject target, float to, float time) => Add(target, LTDescr.Kind.MoveLocalX, Vector3.zero, new Vector3(to, 0f, 0f), time);
	/// <summary>Turns the object to the given Euler angles (world).</summary>
	public static LTDescr rotate(GameObject target, Vector3 to, float time) => Add(target, LTDescr.Kind.Rotate, Vector3.zero, to, time);
	public static LTDescr scale(GameObject target, Vector3 to, float time) => Add(target, LTDescr.Kind.Scale, Vector3.zero, to, time);

	/// <summary>Cancels the tween with this id on target (no completion callback).</summary>
	public static void cancel(GameObject target, int id)
	{
		foreach (var d in tweens)
			if (d.id == id && d.target == target) d.cancel();
	}
}
