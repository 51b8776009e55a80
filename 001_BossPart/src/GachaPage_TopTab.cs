using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tab of the gacha top page: a button in the tab table and the gacha banner it shows.
/// </summary>
public class GachaPage_TopTab : MonoBehaviour
{
	private static readonly string TAB_PREFAB_PATH = "Prefabs/Gacha/GachaTab";
	private static readonly string JSON_TAB_NAME = "tab_name";
	private static readonly string JSON_WEBVIEW_URL = "webview_url";

	public int TabId { get; private set; }

	public Action<GachaPage_TopTab> OnTabClick;

	private GachaPage_TopBannerBase banner;

	/// <summary>
	/// Makes the tab for one entry of the server's tab list, with its banner; onFinish gets the tab,
	/// or null when its banner could not be made.
	/// </summary>
	public static IEnumerator CreateTab(UITable tabParent, GameObject bannerParent, Dictionary<string, object> data, int tabId, Action<GachaPage_TopTab> onFinish)
	{
		GachaPage_TopBannerBase banner = null;
		yield return GachaPage_TopBannerBase.CreateBanner(bannerParent, data, result => banner = result);
		if (banner == null)
		{
			onFinish(null);
			yield break;
		}

		GameObject tabObj = NGUITools.AddChild(tabParent.gameObject, ResourceLoader.Load<GameObject>(TAB_PREFAB_PATH, false, false));
		tabObj.name = "Tab" + tabId;
		GachaPage_TopTab tab = tabObj.GetComponent<GachaPage_TopTab>();
		if (tab == null)
		{
			tab = tabObj.AddComponent<GachaPage_TopTab>();
		}
		tab.TabId = tabId;
		tab.banner = banner;
		// The tab's crew rate page (its button hidden when the tab has none).
		banner.WebviewUrl = data.GetObject<string>(JSON_WEBVIEW_URL);
		UILabel label = tabObj.GetComponentInChildren<UILabel>();
		if (label != null)
		{
			label.text = data.GetObject<string>(JSON_TAB_NAME);
		}
		tab.SetActiveTab(false);
		tabParent.Reposition();

		onFinish(tab);
	}

	public void SetRenderActive(bool active)
	{
		banner.SetRenderActive(active);
	}

	/// <summary>
	/// Selects the tab (its banner shows) or leaves it.
	/// </summary>
	public void SetActiveTab(bool active)
	{
		UIButton button = GetComponent<UIButton>();
		if (button != null)
		{
			button.isEnabled = !active;
		}
		banner.gameObject.SetActive(active);
		banner.OnActiveTab(active);
	}

	public void Delete()
	{
		if (banner != null)
		{
			Destroy(banner.gameObject);
		}
		Destroy(gameObject);
	}

	private void OnClick()
	{
		if (OnTabClick != null)
		{
			OnTabClick(this);
		}
	}
}
