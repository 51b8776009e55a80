/*
 * Forwards events from Unity to static methods of an Android Java class. Keys alone, or with
 * string, int, bool or string-array values, go to sendEvent; lists and string-keyed dictionaries
 * are first serialized to JSON and go to sendEventJSON. The boolean each Java call returns is
 * discarded.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class RightSegmentPlugin : MonoBehaviour {
	public static AndroidJavaClass rightSegment;

	/// <summary>
	/// Creates the Java class handle on first access, caches it in the public field and reuses it
	/// afterward.
	/// </summary>
	public static AndroidJavaClass RightSegment {
		get {
			if (rightSegment == null) {
				rightSegment = new AndroidJavaClass(@"jp.co.rightsegment.RightSegmentSDK");
			}
			return rightSegment;
		}
	}

	public static void send(string key) {
		RightSegment.CallStatic<bool> ("sendEvent", key);
	}
	public static void send(string key, string val) {
		RightSegment.CallStatic<bool> ("sendEvent", key, val);
	}
	public static void send(string key, int val) {
		RightSegment.CallStatic<bool> ("sendEvent", key, val);
	}
	public static void send(string key, bool val) {
		RightSegment.CallStatic<bool> ("sendEvent", key, val);
	}
	public static void send(string key, string[] val) {
		RightSegment.CallStatic<bool> ("sendEvent", key, val);
	}
	/// <summary>
	/// The list reaches Java as one JSON string.
	/// </summary>
	public static void send<T>(string key, List<T> val) {
		RightSegment.CallStatic<bool> ("sendEventJSON", key, Json.Serialize(val));
	}
	public static void send<T>(string key, Dictionary<string, T> val) {
		RightSegment.CallStatic<bool> ("sendEventJSON", key, Json.Serialize(val));
	}
}
