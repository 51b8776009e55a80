// Stand-in for the web view plug-in: a plain browser (WebBrowser) with the plug-in's visibility, margins, settings, native menu and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	const string UuidPref = "WebViewObject.DeviceUUID";

	/// <summary>The installed app's version reported by GetUUID (the host sets it; the plug-in reads it from the package).</summary>
	public static string AppVersion;
	public static string UserAgent = "Mozilla/5.0 (Linux; Android) WebViewObject stand-in";

	/// <summary>This device's id: made once and kept in PlayerPrefs.</summary>
	public static string DeviceUUID
	{
		get
		{
			string id = PlayerPrefs.GetString(UuidPref, "");
			if (id.Length == 0)
			{
				id = Guid.NewGuid().ToString();
				PlayerPrefs.SetString(UuidPref, id);
				PlayerPrefs.Save();
			}
			return id;
		}
	}

	public string baseUrl;
	public string nextUrl;

	Action<string> onMessage, onMenuButton;
	readonly List<Action> pending = new List<Action>();

	/// <summary>The page shown: its URL, text, links and history.</summary>
	public WebBrowser Browser { get; } = new WebBrowser();
	public string Url => Browser.Url;
	public List<string> History => Browser.History;
	public bool Visible { get; private set; }
	public int[] Margins { get; } = new int[4];
	public bool IsProduction { get; private set; }
	/// <summary>Every script passed to EvaluateJS, oldest first (nothing runs them).</summary>
	public List<string> EvaluatedScripts { get; } = new List<string>();
	public bool TotalWar, NowLoadingVisible, MyPageButtonsVisible, MenuButtonVisible = true;
	public string InformationCount, GiftCount, BackgroundImage;

	/// <summary>Keeps the callbacks; the id and user-agent callbacks are answered in the next frame.</summary>
	public void Init(Action<string> uuid, Action<string> userAgent, Action<string> message, Action<string> menuButton,
		Action<string> uuidHash, Action<string> googleAccountHash, Action<string> loaded, bool isProduction)
	{
		onMessage = message;
		onMenuButton = menuButton;
		Browser.Loaded = loaded;
		IsProduction = isProduction;
		pending.Add(() => { uuid?.Invoke(DeviceUUID); userAgent?.Invoke(UserAgent); });
	}

	/// <summary>Answers the device id, user agent and app version in the next frame.</summary>
	public void GetUUID(Action<string> uuid, Action<string> userAgent, Action<string> appVersion)
	{
		if (AppVersion == null) Debug.LogWarning("WebViewObject.AppVersion is not set");
		pending.Add(() => { uuid?.Invoke(DeviceUUID); userAgent?.Invoke(UserAgent); appVersion?.Invoke(AppVersion ?? ""); });
	}

	/// <summary>A message from the page's script (window.Unity.call), as the plug-in delivers it.</summary>
	public void CallFromJS(string message) => onMessage?.Invoke(message);
	/// <summary>A tap on the plug-in's native menu button with this name.</summary>
	public void PressMenuButton(string buttonName) => onMenuButton?.Invoke(buttonName);

	/// <summary>Other native plug-ins that watch the page's navigation (as the billing plug-in does) hear each link followed.</summary>
	public static event Action<string> LinkFollowed;

	/// <summary>
	/// A tap on the shown page's link whose text is (or contains) TEXT: a `unity:MESSAGE` link hands MESSAGE to
	/// the app as the page's window.Unity.call does, any other loads that page. Returns the link's address, or
	/// null when the page has no such link.
	/// </summary>
	public string FollowLink(string text)
	{
		var link = Browser.FindLink(text);
		if (link == null) return null;
		string href = link.Value.Value;
		LinkFollowed?.Invoke(href);
		if (href.StartsWith("unity:", StringComparison.OrdinalIgnoreCase)) CallFromJS(href.Substring(6));
		else LoadURL(href);
		return href;
	}

	void Update()
	{
		Browser.Poll();
		if (pending.Count == 0) return;
		var run = pending.ToArray();
		pending.Clear();
		foreach (var a in run) a();
	}

	public void LoadURL(string url) => Browser.LoadURL(url);
	public void GoBack() => Browser.GoBack();
	public void Reload() => Browser.Reload();
	public void EvaluateJS(string js) => EvaluatedScripts.Add(js);
	public void SetVisibility(bool visible) => Visible = visible;
	public void SetMargins(int left, int top, int right, int bottom)
	{
		Margins[0] = left; Margins[1] = top; Margins[2] = right; Margins[3] = bottom;
	}

	public void SetTotalWar(bool value) => TotalWar = value;
	public void SetVisibilityNowLoading(bool value) => NowLoadingVisible = value;
	public void SetMyPageButtons(bool value) => MyPageButtonsVisible = value;
	public void SetVisibilityMenuButton(bool value) => MenuButtonVisible = value;
	public void SetInformationCount(string info, string gift) { InformationCount = info; GiftCount = gift; }
	public void SetBackgroundImage(string imageName) => BackgroundImage = imageName;
	public void ShowGPUDialog(string mode) => Debug.Log("WebViewObject.ShowGPUDialog: " + mode);
	/// <summary>Hands the saved GameCenterPlayerID preference to the page (kept here only).</summary>
	public void SetGameCenterPlayerID() => GameCenterPlayerID = PlayerPrefs.GetString("GameCenterPlayerID", "");
	public string GameCenterPlayerID { get; private set; }

	/// <summary>Closes the native view.</summary>
	public void Destroy()
	{
		Visible = false;
		onMessage = onMenuButton = null;
		pending.Clear();
	}
}
