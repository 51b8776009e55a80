/*
 * Drives the gacha top page each time it is enabled. Init shows the loading overlay, hides the old
 * tabs and asks GachaManager.GetCanTreasureRouteApiResult whether to skip ahead. If that returns
 * true, it opens the gauge gacha confirm window and switches to the result page. Otherwise it
 * fetches the top data from GameApiManager, rebuilds the gacha tabs and the footer item counts,
 * loads the bonus sheet and gauge gacha data, and selects a starting tab. The tab handlers share
 * tabList, currentTabId and currentTabType to switch between the gacha tabs, the bonus sheet tab
 * and the gauge gacha tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャTopページ（ボーナスとかのタブがあるところまで）
/// </summary>
public class GachaPage_Top : MonoBehaviour
{
	#region View

	[SerializeField]
	private UITable gachaTabParentTable = null;

	[SerializeField]
	private UIScrollView gachaTabScrollView = null;

	[SerializeField]
	private GameObject gachaBannerParent = null;

	[SerializeField]
	private GachaPage_TopBonusSheet bonusSheetTab = null;

	[SerializeField]
	private GachaPage_TopGaugeGacha gaugeGachaTab = null;

	[SerializeField]
	private GameObject footerParent = null;

	#region Footer

	[SerializeField]
	private UITable itemTable = null;

	[SerializeField]
	private GachaItemIcon crystalIcon = null;

	[SerializeField]
	private GachaItemIcon gachaPointIcon = null;

	#region GachaItemViewWindow

	[SerializeField]
	private GameObject gachaItemViewWindow = null;

	[SerializeField]
	private UITable gachaItemViewTable = null;

	[SerializeField]
	private NguiContentsFitter gachaItemViewContentsFitter = null;

	[SerializeField]
	private UILabel gachaItemViewNonItemLabel = null;

	#endregion // GachaItemViewWindow

	#endregion // Footer

	#region gacha

	[SerializeField]
	private GachaTopGaugeGachaConfirm gaugeGachaConfirmWindow = null;

	#endregion // gacha


	#endregion // View

	#region 変数

	/// <summary>
	/// Tracks which of the three tab kinds is showing. The bonus sheet and gauge gacha handlers
	/// return early when it already matches, and SetTab resets it to Gacha.
	/// </summary>
	private TabType currentTabType;

	/// <summary>
	/// Holds the gacha tabs, keyed by their position in the server's "Tab" list. SetGachaData fills
	/// it and Init empties it. An index is present only if CreateTab handed back a tab for it, so
	/// SetTab can fail on gaps.
	/// </summary>
	Dictionary<int, GachaPage_TopTab> tabList = new Dictionary<int, GachaPage_TopTab>();

	/// <summary>
	/// -1 means no gacha tab is selected. SetTab leaves this at the last selected tab, so the next
	/// Init tries to reselect that same tab after the rebuild.
	/// </summary>
	private int currentTabId = -1;

	#endregion // 変数

	#region View関数

	#region ガチャ情報更新
	/// <summary>
	/// ガチャ情報
	/// </summary>
	/// <param name="data"></param>
	/// <returns></returns>
	private IEnumerator SetGachaData(Dictionary<string, object> data)
	{
		// Each element of "Tab" must be a dictionary describing one tab. The casts here and below
		// assume that shape.
		List<object> tabDatas = (List<object>)data.GetObject<object>("Tab");

		tabList.Clear();

		#region タブをクリア

		// Removes the banners from the previous build before new tabs are parented here, so
		// repeated visits do not stack old banners.
		foreach (Transform tab in gachaBannerParent.transform)
		{
			Destroy(tab.gameObject);
		}

		#endregion // タブをクリア

		for (int i = 0; i < tabDatas.Count; ++i)
		{
			Dictionary<string, object> tab = (Dictionary<string, object>)tabDatas[i];

			// Tabs are created one at a time, and each CreateTab finishes before the next starts.
			// A null result skips that index, leaving a gap in tabList.
			yield return GachaPage_TopTab.CreateTab(gachaTabParentTable, gachaBannerParent, tab, i, tabData =>
			{
				if (tabData == null)
				{
					return;
				}

				// Routing every tab click through OnTabClick makes tab changes go through SetTab's
				// deselect/select logic.
				tabData.OnTabClick = OnTabClick;

				tabList.Add(i, tabData);
			});

		}

		yield return null;
	}
	#endregion // ガチャ情報更新

	#region アイテム情報更新
	/// <summary>
	/// アイテム類の情報。
	/// </summary>
	/// <param name="data"></param>
	/// <returns></returns>
	private IEnumerator SetItemData(Dictionary<string, object> data)
	{

		// A missing count shows "---" instead of keeping the value from an earlier visit.
		if (data.ContainsKey("crystal_count"))
		{
			int count = data.GetObject<int>("crystal_count");
			crystalIcon.CountLabel.text = count.ToString();
		}
		else
		{
			crystalIcon.CountLabel.text = "---";
		}

		if (data.ContainsKey("gacha_point"))
		{
			int count = data.GetObject<int>("gacha_point");
			gachaPointIcon.CountLabel.text = count.ToString();
		}
		else
		{
			gachaPointIcon.CountLabel.text = "---";
		}

		// Asks the NGUI table to lay out its children again, since the label text has just
		// changed.
		itemTable.repositionNow = true;

		#region ウィンドウの更新

		// Old icons are cleared first so the window does not show duplicates after repeated
		// visits.
		NGUITools.DestroyChildren(gachaItemViewTable.transform);

		if (data.ContainsKey("ticket"))
		{
			List<object> ticketList = data.GetObject<List<object>>("ticket");


			for (int i = 0; i < ticketList.Count; ++i)
			{
				Dictionary<string, object> ticket = (Dictionary<string, object>)ticketList[i];

				int id = ticket.GetObject<int>("id");
				int count = ticket.GetObject<int>("count");

				// Each entry becomes a CONSUME_ITEM icon with the given id and count, named
				// "ticket_" plus the id.
				GachaItemIcon.CreateIcon(gachaItemViewTable.gameObject, ItemCategory.CONSUME_ITEM, id, count, 1, "ticket_" + id);
			}

			// An empty list shows a copy of the placeholder label instead. When the "ticket" key
			// is absent, neither icons nor the label are added.
			if (ticketList.Count <= 0)
			{
				// The template is cloned, so the template itself stays untouched for the next
				// refresh.
				UILabel label = Instantiate(gachaItemViewNonItemLabel);

				label.transform.SetParent(gachaItemViewTable.transform);
				label.transform.localPosition = Vector3.zero;
				label.transform.localScale = Vector3.one;
				label.gameObject.SetActive(true);
			}

			gachaItemViewTable.repositionNow = true;
		}

		#endregion // ウィンドウの更新

		yield return null;

	}
	#endregion // アイテム情報更新

	#region 情報更新
	/// <summary>
	/// Apiから取得したデータを設定
	/// </summary>
	/// <param name="data">Apiデータ</param>
	/// <returns></returns>
	private IEnumerator SetData(Dictionary<string, object> data)
	{
		// 常設タブ生成。
		if (data.ContainsKey("data"))
		{
			// The expected shape is "data" → "Gacha" (holding "Tab") plus an optional "Items".
			Dictionary<string, object> gachaTopData = data.GetObject<Dictionary<string, object>>("data");
			
			if (gachaTopData.ContainsKey("Gacha"))
			{
				Dictionary<string, object> gacha = (Dictionary<string, object>)gachaTopData.GetObject<object>("Gacha");
				// Tabs are built before the items are filled. A missing "Gacha" is reported
				// through GachaManager.OnError, and no tabs are built in that case.
				yield return SetGachaData(gacha);
			}
			else
			{
				// ガチャデータがないといえないので、例外エラー
				GachaManager.OnError("GachaPage_Top.cs::SetData [JosonKey:\"Gacha\"] ガチャデータがないよ", GachaErrorType.Exception);
			}

			// "Items" is optional. Without it, the footer labels and the item window keep their
			// earlier contents.
			if (gachaTopData.ContainsKey("Items"))
			{

				Dictionary<string, object> item = (Dictionary<string, object>)gachaTopData.GetObject<object>("Items");
				yield return SetItemData(item);
			}
		}

		yield return null;
	}

	#endregion // 情報更新

	#region 初期化処理
	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator Init()
	{
		// The overlay stays on until all API calls below have finished. Only the early route
		// branch turns it off sooner.
		BaseSingleton<Loading>.Instance.SetActive(true);

		// 参照タブを隠しておく
		DisableCurrentTab();

		// フッターを隠す
		footerParent.SetActive(false);

		gachaItemViewWindow.SetActive(false);

		// 表示されているバナーを非表示
		foreach (var tab in tabList)
		{
			// Each old tab is hidden and Delete is called on it before the list is cleared, so
			// stale tabs do not show during the reload.
			tab.Value.gameObject.SetActive(false);

			tab.Value.Delete();
		}

		tabList.Clear();

		// 周回ルートのチェック
		bool isTreasureRoute = false;
		// This check runs before any top data is fetched. When it returns true, the page is not
		// built: yield break leaves the footer hidden and the tab list empty.
		yield return StartCoroutine(GachaManager.GetCanTreasureRouteApiResult(result => isTreasureRoute = result));
		if (isTreasureRoute)
		{
			BaseSingleton<Loading>.Instance.SetActive(false);
			yield return gaugeGachaConfirmWindow.Open();
			GachaManager.ChangePage(GachaPageType.Result);
			GachaManager.Instance.GachaResult.ChangePage(GachaResultPageType.GaugeGacha);
			yield break;
		}

		Dictionary<string, object> data = null;

		// GetGachaTopDataApiResult returns only after its success callback has stored the response
		// in data.
		yield return GetGachaTopDataApiResult(result => data = result);

		yield return StartCoroutine(SetData(data));

		// ガチャタブを再表示
		foreach (var tab in tabList)
		{
			// The tabs are revealed together, only after every one of them has been built and
			// filled.
			tab.Value.SetRenderActive(true);
		}

		// フッターを表示
		footerParent.SetActive(true);

		//なんかいろいろあるので、今出てるメニューを直しておく
		gachaTabParentTable.repositionNow = true;
		// Waits one frame so the table can apply its repositioning before the scroll view is reset
		// against the new layout.
		yield return null;

		// 変なとこに動いてるかも知れないので直しておく
		gachaTabScrollView.ResetPosition();

		// ボーナスシート情報を取得
		yield return StartCoroutine(GetBonusSheetDataApiResult());

		// 周回ルート表示の準備
		yield return StartCoroutine(GachaManager.GetTreasureRouteApiResult(result => gaugeGachaTab.SetData(result)));

		// 最後に読み込み
		BaseSingleton<Loading>.Instance.SetActive(false);


		//サーバーからガチャページ遷移前に、ガチャのIDが伝えられていた場合は、
		//そのガチャのタブを表示しておく
		if (currentTabId != -1)
		{
			// A remembered id that no longer exists in the rebuilt list falls back to tab 0.
			// SetTab logs the miss.
			if (!SetTab(currentTabId))
			{
				SetTab(0);
			}
		}
		else
		{
			// タブ情報の取得情報再設定。
			int tabIndex = 0;
			// pageArgs[0] gives the tab index to open. Any exception from the null checks or
			// parsing is swallowed and tabIndex stays 0. For example, "2" opens tab 2, while "abc"
			// leaves 0.
			try
			{
				// ページ開始引数が0番目にタブ番号、1番目に商品のスクロール位置。
				if (MyPageSceneManager.currentScene != null
					&& MyPageSceneManager.currentScene.pageArgs != null
					&& MyPageSceneManager.currentScene.pageArgs.Count > 0)
				{

					int tab = int.Parse(MyPageSceneManager.currentScene.pageArgs[0].ToString());
					tabIndex = tab;
				}
			}
			// ここで例外が起きても特に問題ではないのでここは止めておく。
			catch
			{

			}

			// 変換に失敗した場合は、最初のタブに移動する。
			if (!SetTab(tabIndex))
			{
				// An index outside the list, such as 5 when there are three tabs, falls back to
				// tab 0.
				SetTab(0);
			}
		}


		yield return null;

	}
	#endregion // 初期化処理

	#region タブ操作
	/// <summary>
	/// タブをセット
	/// </summary>
	/// <param name="tabId">タブid</param>
	/// <returns></returns>
	private bool SetTab(int tabId)
	{
		// An unknown id logs an error and returns false without changing any state, so callers can
		// retry with 0.
		if (!tabList.ContainsKey(tabId))
		{
			Debug.LogError("GachaPage_Top SetTab error : id = " + tabId);
			return false;
		}

		// ガチャタブに変更
		currentTabType = TabType.Gacha;

		// 設定前にIDに対する動作を行う
		if (tabList.ContainsKey(currentTabId))
		{
			// The old tab is deselected before the new one is selected. If tabId equals
			// currentTabId, that tab is simply deselected and then selected again.
			tabList[currentTabId].SetActiveTab(false);
		}

		// ボーナスタブのオブジェクトを設定
		bonusSheetTab.SetActiveBonusSheet(false);

		// 周回ルートタブのオブジェクトを設定
		gaugeGachaTab.SetActiveGaugeGacha(false);

		// 指定タブを選択中に設定
		tabList[tabId].SetActiveTab(true);

		// Stored so that DisableCurrentTab and the next Init can find this tab.
		currentTabId = tabId;

		return true;
	}

	/// <summary>
	/// 前に開いてたタブを閉じる
	/// </summary>
	private void DisableCurrentTab()
	{
		// ボーナスタブのオブジェクトを設定
		bonusSheetTab.SetActiveBonusSheet(false);

		// 周回ルートタブのオブジェクトを設定
		gaugeGachaTab.SetActiveGaugeGacha(false);

		// currentTabId is left unchanged here, so a later SetTab or Init still knows which tab was
		// last chosen.
		if (tabList.ContainsKey(currentTabId))
		{
			tabList[currentTabId].SetActiveTab(false);
		}
	}
	#endregion // タブ操作

	#region 周回ルート表示遷移処理 動作

	/// <summary>
	/// Tells the gacha tabs apart from the two fixed panels. Only currentTabType uses it.
	/// </summary>
	private enum TabType
	{
		Gacha,	// ガチャガチャタブ
		BonusSheet, // ボーナスシートタブ
		GaugeGacha  // 周回ルートタブ
	}



	#endregion // 周回ルート表示遷移処理 動作

	#endregion // View関数

	#region 動作


	#region ボタン操作

	#region Tab増減
	/// <summary>
	/// タブクリック
	/// </summary>
	/// <param name="tab"></param>
	public void OnTabClick(GachaPage_TopTab tab)
	{
		SetTab(tab.TabId);
	}

	/// <summary>
	/// ボーナスシートタブクリック処理
	/// </summary>
	public void OnBonusSheetButton()
	{
		// 参照タブと同じなら帰す
		if (currentTabType == TabType.BonusSheet)
		{
			// A repeated click is ignored and plays no sound.
			return;
		}

		SoundManager.PlaySelectSound();

		// The type is set first. DisableCurrentTab then hides both panels and the gacha tab, and
		// the panel for this tab is shown again afterwards.
		currentTabType = TabType.BonusSheet;

		// 参照中タブを隠す。
		DisableCurrentTab();

		// 参照ページの切り替え
		bonusSheetTab.SetActiveBonusSheet(true);
	}

	/// <summary>
	/// 周回ルートタブクリック処理
	/// </summary>
	public void OnGaugeGachaButton()
	{
		// 参照タブと同じなら帰す
		if (currentTabType == TabType.GaugeGacha)
		{
			// A repeated click is ignored and plays no sound.
			return;
		}

		SoundManager.PlaySelectSound();

		currentTabType = TabType.GaugeGacha;

		// 参照中タブを隠す。
		DisableCurrentTab();

		// 参照ページの切り替え
		gaugeGachaTab.SetActiveGaugeGacha(true);
	}
	#endregion // Tab増減

	#region 所持アイテム開閉
	/// <summary>
	/// 所持アイテムを表示するウィンドウの開閉処理
	/// </summary>
	private void OnItemViewButton()
	{
		SoundManager.PlaySelectSound();

		// Toggles the window. Repositioning and the fitter update run on both open and close.
		gachaItemViewWindow.SetActive(!gachaItemViewWindow.activeSelf);

		//値が変わってれば更新
		gachaItemViewTable.repositionNow = true;

		//開く時にコンテンツサイズに合わせて背景を閉じる
		gachaItemViewContentsFitter.UpdateWidget();
	}
	#endregion // 所持アイテム開閉

	#region クリスタルガチャくん別のビューに
	/// <summary>
	/// クリスタル購入ボタン
	/// </summary>
	public void OnCrystalShopButton()
	{
		GachaManager.MoveWebviewPage(EnvironmentConfig.CrystalPageURL);
	}
	#endregion // クリスタルガチャくん


	#endregion // ボタン操作

	#region 状態変化動作
	/// <summary>
	/// ページが表示されるたびにガチャ情報をapiから取得
	/// </summary>
	private void OnPageEnable()
	{
		// ResourceLoader.Unload runs before each rebuild.
		ResourceLoader.Unload();

		// Init runs as a coroutine on this component, so it stops if the object is disabled.
		StartCoroutine(Init());
	}

	#endregion // 状態変化動作

	#region API実行群
	/// <summary>
	/// ガチャデータをApiから取得し、操作完了まで待機する。
	/// 操作完了時にonFinishで結果を帰す。
	/// </summary>
	/// <param name="onFinished">API処理成否結果出力</param>
	/// <returns></returns>
	private IEnumerator GetGachaTopDataApiResult(Action<Dictionary<string, object>> onFinished)
	{
		// Polls, one frame at a time, for a flag that only the success callback sets. On failure
		// the error callback changes the scene to "MyPage" instead of returning data.
		bool isFinished = false;

		BaseSingleton<GameApiManager>.Instance.GetGachaData(success =>	//成功
		{
			DebugUtils.Log("GetGachaData Success.");
			// The response is unwrapped from JsonWrapper.Dic before it is handed to the caller.
			onFinished.Invoke(((JsonWrapper)success).Dic);
			isFinished = true;

		}, error =>		//失敗
		{
			DebugUtils.Log("GetGachaData Failed.");
			TFSceneManager.ChangeScene("MyPage", false);
		});

		while (true)
		{
			if (isFinished)
			{
				break;
			}

			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// ボーナスシートのデータを取得する。
	/// </summary>
	/// <returns></returns>
	private IEnumerator GetBonusSheetDataApiResult()
	{
		// Both callbacks set the flag, so the wait ends either way. A failure passes null to
		// bonusSheetTab.SetData.
		bool isFinished = false;


		BaseSingleton<GameApiManager>.Instance.GetGachaTopBonusSheet(result =>
		{
			Dictionary<string, object> dic = ((JsonWrapper)result).Dic;

			bonusSheetTab.SetData(dic);

			isFinished = true;
		}, result =>
		{
			bonusSheetTab.SetData(null);

			isFinished = true;

		});

		while (true)
		{
			if (isFinished)
			{
				break;
			}

			yield return null;
		}

		yield return null;
	}
	#endregion
	#endregion
}
