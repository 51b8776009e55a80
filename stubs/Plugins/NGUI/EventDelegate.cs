// Stand-in for NGUI: EventDelegate (a callback or a named method on a MonoBehaviour, run by NGUI events).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// Runs either a plain callback or a method found by name on a MonoBehaviour through reflection,
/// with arguments built from that method's signature. Setting target or methodName clears the
/// cached method, parameters and callback, so they are rebuilt on next use. The static helpers run
/// a list from a snapshot, skip entries removed during the run, log exceptions and drop one-shot
/// entries afterwards. Adding the same callback twice returns the entry already in the list.
/// </summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>One argument of the target method: a fixed value, an object, or a field/property of an object.</summary>
	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;
		public Type expectedType = typeof(void);
		object mValue;
		bool mHasValue;

		public Parameter() { }
		public Parameter(UnityEngine.Object obj, string field) { this.obj = obj; this.field = field; }
		public Parameter(object value) { mValue = value; mHasValue = true; }

		public object value
		{
			get
			{
				if (mHasValue) return mValue;
				if (obj == null) return null;
				if (string.IsNullOrEmpty(this.field)) return Convert(obj);
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				Type t = obj.GetType();
				FieldInfo fi = t.GetField(this.field, flags);
				if (fi != null) return fi.GetValue(obj);
				PropertyInfo pi = t.GetProperty(this.field, flags);
				return pi != null ? pi.GetValue(obj) : null;
			}
			set { mValue = value; mHasValue = true; }
		}

		// A GameObject given where a component is expected (or the reverse) is converted, as NGUI does.
		object Convert(UnityEngine.Object o)
		{
			if (expectedType == typeof(void) || expectedType.IsInstanceOfType(o)) return o;
			if (o is GameObject go && typeof(Component).IsAssignableFrom(expectedType)) return go.GetComponent(expectedType);
			if (o is Component c && expectedType == typeof(GameObject)) return c.gameObject;
			return o;
		}
	}

	MonoBehaviour mTarget;
	string mMethodName;
	Parameter[] mParameters;
	MethodInfo mMethod;
	Callback mCallback;
	public bool oneShot;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { mTarget = value; mMethod = null; mParameters = null; mCallback = null; }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { mMethodName = value; mMethod = null; mParameters = null; mCallback = null; }
	}

	/// <summary>The arguments, one per parameter of the target method (filled from its signature).</summary>
	public Parameter[] parameters
	{
		get
		{
			if (mParameters == null)
			{
				MethodInfo m = Resolve();
				ParameterInfo[] infos = m != null ? m.GetParameters() : new ParameterInfo[0];
				mParameters = new Parameter[infos.Length];
				for (int i = 0; i < infos.Length; i++)
					mParameters[i] = new Parameter { expectedType = infos[i].ParameterType };
			}
			return mParameters;
		}
	}

	MethodInfo Resolve()
	{
		if (mMethod != null || mTarget == null || string.IsNullOrEmpty(mMethodName)) return mMethod;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(flags))
				if (m.Name == mMethodName) { mMethod = m; break; }
		if (mMethod == null) Debug.LogError("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName);
		return mMethod;
	}

	/// <summary>Calls the callback or the target method with its parameters; false when there is nothing to call.</summary>
	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (mTarget == null) return false;
		MethodInfo m = Resolve();
		if (m == null) return false;
		Parameter[] ps = parameters;
		object[] args = new object[ps.Length];
		for (int i = 0; i < ps.Length; i++) args[i] = ps[i].value;
		try
		{
			m.Invoke(m.IsStatic ? null : mTarget, args);
		}
		catch (TargetInvocationException e) when (e.InnerException != null)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}

	bool Matches(Callback call)
	{
		return mCallback != null && mCallback == call;
	}

	/// <summary>Runs every delegate of the list; one-shot ones are removed after running.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null || !list.Contains(del)) continue;
			try { del.Execute(); }
			catch (Exception e) { Debug.LogException(e); }
			if (del.oneShot) list.Remove(del);
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
			if (d != null && d.Matches(callback)) return d;
		EventDelegate del = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		int i = list.FindIndex(d => d != null && d.Matches(callback));
		if (i < 0) return false;
		list.RemoveAt(i);
		return true;
	}
}
