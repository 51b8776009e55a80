/*
 * Shortcuts for NGUI EventDelegate lists. AddEvent appends and SetEvent replaces, both through the
 * library's static methods. CreateEvent wraps a single callback, or a target plus a method name,
 * in a new one-element list ready to assign to an event list.
 */
using UnityEngine;
using System.Collections.Generic;

public static class EventDelegateExtension
{
		public static void AddEvent(List<EventDelegate> ed, EventDelegate.Callback callback)
		{
			EventDelegate.Add(ed, callback);
		}

		public static void SetEvent(List<EventDelegate> ed, EventDelegate.Callback callback)
		{
			EventDelegate.Set(ed, callback);
		}

		public static List<EventDelegate> CreateEvent(this EventDelegate.Callback callback)
	{
		List<EventDelegate> ret = new List<EventDelegate>();
		EventDelegate ev = new EventDelegate(callback);
		ret.Add(ev);
		return ret;
	}
	
	public static List<EventDelegate> CreateEvent(MonoBehaviour target, string methodName)
	{
		List<EventDelegate> ret = new List<EventDelegate>();
		EventDelegate ev = new EventDelegate(target, methodName);
		ret.Add(ev);
		return ret;
	}
}
