// Stand-in for the ad-tracking SDK (FoxPlugin): every call is logged and nothing else happens.
using UnityEngine;

public static class FoxPlugin
{
	static void Log(string call) => Debug.Log("FoxPlugin." + call);

	public static void sendStartSession() => Log("sendStartSession()");
	public static void sendLtv(int tag) => Log("sendLtv(" + tag + ")");
	public static void addParameter(string key, string value) => Log("addParameter(" + key + ", " + value + ")");
	public static void sendEvent(string category, string action, string label, int value) =>
		Log("sendEvent(" + category + ", " + action + ", " + label + ", " + value + ")");
	public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku,
		string itemName, double price, int quantity, string currency) =>
		Log("sendEventPurchase(" + eventName + ", " + itemName + ", " + price + ", " + quantity + ", " + currency + ")");
}
