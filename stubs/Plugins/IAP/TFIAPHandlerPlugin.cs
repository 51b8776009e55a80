// Stand-in for the in-app purchase plug-in (TFIAPHandlerPlugin): nothing is ever bought unless a test sets a purchase.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class TFIAPHandlerPlugin
{
	static string receiver, finishMethod, successMethod;
	static readonly Dictionary<string, string> testPurchases = new Dictionary<string, string>();

	public static bool IsActive { get; private set; }
	public static string BaseUrl { get; private set; }

	/// <summary>For tests only: the next Call(productId) succeeds and reports price.</summary>
	public static void SetTestPurchase(string productId, string price) => testPurchases[productId] = price;

	/// <summary>Results are sent by name to the receiver object (UnitySendMessage style).</summary>
	public static void Init(string gameObjectName, string baseUrl, string finishMethodName, string successMethodName)
	{
		receiver = gameObjectName;
		BaseUrl = baseUrl;
		finishMethod = finishMethodName;
		successMethod = successMethodName;
		WebViewObject.LinkFollowed -= OnLink;
		WebViewObject.LinkFollowed += OnLink;
	}

	/// <summary>
	/// The shop page asks for a purchase by its buy link under the game's address ("/shop/buy?id=N", the N-th
	/// pack, product "item" + N+1 in two digits), which the plug-in watches in the web view; the page loads too.
	/// </summary>
	static void OnLink(string url)
	{
		if (BaseUrl == null || !url.StartsWith(BaseUrl + "/shop/buy", StringComparison.OrdinalIgnoreCase)) return;
		var id = Regex.Match(url, "[?&]id=(\\d+)");
		if (id.Success) Call("item" + (int.Parse(id.Groups[1].Value) + 1).ToString("D2"));
	}

	public static void SetActiveIAP(bool active) => IsActive = active;

	/// <summary>Starts a purchase: without a test purchase nothing is paid, and the store says so (finish with its message).</summary>
	public static void Call(string productId)
	{
		Debug.Log("TFIAPHandlerPlugin.Call(" + productId + ")");
		if (testPurchases.TryGetValue(productId ?? "", out string price))
		{
			testPurchases.Remove(productId);
			Send(successMethod, price);
			Send(finishMethod, string.Empty);
		}
		else Send(finishMethod, Unpaid);
	}

	/// <summary>The store's answer to a purchase that was not paid.</summary>
	public const string Unpaid = "The payment was not completed: nothing was bought.";

	/// <summary>Checks for unverified purchases: there are none, so nothing is sent.</summary>
	public static void Verify() => Debug.Log("TFIAPHandlerPlugin.Verify: no pending purchase");

	/// <summary>Retries a pending purchase: there is none, so nothing is sent.</summary>
	public static void Retry() => Debug.Log("TFIAPHandlerPlugin.Retry: no pending purchase");

	public static void CoinGet(string message) => Debug.Log("TFIAPHandlerPlugin.CoinGet(" + message + ")");

	static void Send(string method, string message)
	{
		var go = receiver != null ? GameObject.Find(receiver) : null;
		if (go != null && method != null) go.SendMessage(method, message, SendMessageOptions.DontRequireReceiver);
	}
}
