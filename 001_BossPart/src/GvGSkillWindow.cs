/*
 * Builds and drives a pop-up skill list for the guild battle UI. Awake instantiates the panel
 * prefab under the UI frame, caches its title, grid, detail pane and use button, then hides it.
 * Open refills the grid with one SkillGridViewItem per skill, or a single empty entry when there
 * are none. It marks one entry as selected, pushes that skill into the SkillDetailViewItem pane,
 * then repositions the table and attaches the chat window. Long-tapping a grid entry reselects it,
 * while the use button forwards its long tap to a handler chosen by the awake-skill flag given to
 * Open.
 */
using UnityEngine;
using System.Collections.Generic;

public class GvGSkillWindow : WindowFrame
{
	static readonly string OnClickUseSkillFunctionName = "OnClickUseSkill";
	static readonly string OnClickUseAwakeSkillFunctionName = "OnClickUseAwakeSkill";
	static readonly string OnClickSelectedSkillFunctionName = "OnClickSelectedSkill";

	#region "Property"

	/// <summary>
	/// Set by Awake, so it refers to the most recently awoken window; other code reaches the window
	/// through it.
	/// </summary>
	public static GvGSkillWindow instance
	{
		get;
		private set;
	}

	#endregion

	GameObject panelObject = null;
	UILabel titleLabel = null;

	GameObject scrollPanelObject = null;
	GameObject gridObject = null;
	GameObject gridItemResourceObject = null;
	GameObject gridDummyItemResourceObject = null;
	GameObject detailItemResourceObject = null;

	GvGSkillUseButton useButtonObject = null;
	public UIButton closeButton = null;

	/// <summary>
	/// Grid entries in the order of the skill list passed to Open; the index given to
	/// AddSkillButton is the position in this list.
	/// </summary>
	List<SkillGridViewItem> skillItemList = new List<SkillGridViewItem>();

	// 選択されている技
	GameObject preSlectedItem = null;

	// チャットのWindow追従用
	private UIWidget connectWidget;

	/// <summary>
	/// Read by Open to show or hide the use button; it starts true in Awake and changes only
	/// through SetEnableUseButton, so a change takes effect on the next Open.
	/// </summary>
	bool useButtonEnable = false;
	/// <summary>
	/// Copied from Open's last argument before the grid is filled, because SetSkillDetail reads it
	/// to choose which handler the use button calls.
	/// </summary>
	bool isAwakeSkill = false;
	/// <summary>
	/// Reset whenever the grid is cleared, so the filler entry is added at most once per fill.
	/// </summary>
	bool isPutDummyButton = false;

	#region "Method"

	private void Awake()
	{
		useButtonEnable = true;

		instance = this;

		// プレハブ取得、生成
		string panelPath = "Prefabs/GuildBattle/UI/SkillWindowPanel";
		GameObject panelResourceObject = ResourceLoader.Load<GameObject>(panelPath, false, false);

		panelObject = GameObject.Instantiate(panelResourceObject) as GameObject;
		var uiObject = panelObject.transform.FindChild("Background");

		// チャットのWindow追従用Window取得
		connectWidget = panelObject.transform.FindChild("Window_base").GetComponent<UIWidget>();

		// このクラスのUI（親）を取得
		uiObject.GetComponent<UISprite>().width  = Screen.currentResolution.width;
		uiObject.GetComponent<UISprite>().height = Screen.currentResolution.height;

		GameObject uiFrameObject = GameObject.Find(UIManager.UIFRAME_PATH);

		// 親設定
		panelObject.transform.parent = uiFrameObject.transform;
		panelObject.transform.localPosition = new Vector3(0.0f, 0.0f, -150.0f);
		panelObject.transform.localScale = Vector3.one;

		// 使うボタンの参照を取得
		useButtonObject = panelObject.transform.FindChild("status/Button_Use/ButtonLeft").GetComponent<GvGSkillUseButton>();
		var buttonObject = useButtonObject.transform.FindChild("Button/Label").gameObject;

		UILabel buttonLabel = buttonObject.GetComponent<UILabel>();
		buttonLabel.text = SystemStrings.Use;

		detailItemResourceObject = panelObject.transform.FindChild("status").gameObject;
		detailItemResourceObject.AddComponent<SkillDetailViewItem>();

		// UI参照を保持した状態で最初は非表示にする
		titleLabel = panelObject.transform.Find("status/Window_Header/TitleLabel").GetComponent<UILabel>();

		scrollPanelObject = panelObject.transform.FindChild("ScrollPanel").gameObject;
		gridObject = scrollPanelObject.transform.FindChild("Grid").gameObject;

		gridItemResourceObject = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/SkillGridView00", false, false);
		gridDummyItemResourceObject = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/SkillGridDummy", false, false);

		var tempClosebutton = panelObject.transform.Find("status/Window_Header/Close Button");
		closeButton = tempClosebutton.GetComponent<UIButton>();

		// Close Button用
		var msg = tempClosebutton.GetComponent<UIButtonMessage>();
		// The close button sends its click to this GameObject by method name, so a method named
		// OnClickCloseSkillButton must be reachable here for the button to do anything.
		msg.target       = gameObject;
		msg.functionName = "OnClickCloseSkillButton";

		// The panel starts hidden; Open shows it and IsOpened reports its active state.
		NGUITools.SetActive(panelObject, false);
	}

	/// <summary>
	/// Empties both the cached list and the table's children and clears the filler flag, so the
	/// next fill starts again from index 0.
	/// </summary>
	void DestroyGridChildren()
	{
		skillItemList.Clear();
		isPutDummyButton = false;

		var targetTable = gridObject.GetComponent<UITable>();

		var childCount = targetTable.transform.childCount;
		for (int i = 0; i < childCount; ++i)
		{
			var child = targetTable.transform.GetChild(i);
			Destroy(child.gameObject);
		}
		// Destroy only takes effect at the end of the frame, so the children are also detached
		// now; otherwise the table's Reposition in the same frame would still lay them out
		// alongside the new entries.
		targetTable.transform.DetachChildren();
	}

	private void RepositionSkillMenu()
	{
		var targetTable = gridObject.GetComponent<UITable>();
		targetTable.Reposition();

		var targetPanel = scrollPanelObject.GetComponent<UIPanel>();
		var newClipRegion = targetPanel.baseClipRegion;
		// Moves the clip region's horizontal center back to 0, leaving its size and y as they
		// were, before the scroll view snaps back to its start.
		newClipRegion.x = 0.0f;
		targetPanel.baseClipRegion = newClipRegion;

		var scrollView = targetPanel.GetComponent<UIScrollView>();
		scrollView.ResetPosition();

		// チャットのWindow追従用Window設置
		ChatAndActionLogController.instance.SetConnectWindow(connectWidget);
	}

	public bool IsOpened()
	{
		return NGUITools.GetActive(panelObject);
	}

	/// <summary>
	/// Shown when there are no skills: one entry named "0" in its no-skill state, with the detail
	/// pane cleared to match; it is not added to skillItemList, so it is never selected.
	/// </summary>
	void AddNoSkillButton()
	{
		var buttonObject = Instantiate(gridItemResourceObject) as GameObject;
		var skillItem = buttonObject.AddComponent<SkillGridViewItem>();        // スクリプトを追加で付与。
		skillItem.SetNoSkillData();

		buttonObject.transform.parent        = gridObject.transform;
		buttonObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		buttonObject.transform.localScale    = Vector3.one;
		buttonObject.name                    = "0";

		SetNoSkillDetail();
	}

	/// <summary>
	/// Filler entry from a separate prefab, with no SkillGridViewItem and no tap handler, used only
	/// to even out the grid.
	/// </summary>
	void AddDummySkillButton()
	{
		var buttonObject = Instantiate(gridDummyItemResourceObject) as GameObject;

		buttonObject.transform.parent        = gridObject.transform;
		buttonObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		buttonObject.transform.localScale    = Vector3.one;
		buttonObject.name                    = "dummy_skill";
	}
	// index タップした技のSelectedSpriteをオンにする
	void AddSkillButton(int index, SkillData skillData, long currentTP, bool isSelected)
	{
		if (index >= skillItemList.Count)
		{
			var buttonObject = Instantiate(gridItemResourceObject) as GameObject;
			var skillItem = buttonObject.AddComponent<SkillGridViewItem>();        // スクリプトを追加で付与。

			skillItemList.Add(skillItem);

			skillItemList[index].transform.parent        = gridObject.transform;
			skillItemList[index].transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			skillItemList[index].transform.localScale    = Vector3.one;
			skillItemList[index].gameObject.SetActive(true);
		}

		skillItemList[index].SetSkillData(index, skillData, currentTP);

		if (skillData.enabled)  // 少年（イベント中）の特別技、神化技は、blur（使用不可）の為、ダミーを表示して登録・使用されないようにする
		{
			// The handler component is added once and its events are cleared before each refresh,
			// so a reused entry never fires OnClickSelectedSkill twice; entries whose skill is not
			// enabled get no handler and cannot be selected by tapping.
			var button = skillItemList[index].gameObject.GetComponent<GvGSkillUseButton>();
			if (button == null)
			{
				button = skillItemList[index].gameObject.AddComponent<GvGSkillUseButton>();
			}
			button.ClearEvent();
			button.AddEvent(gameObject, OnClickSelectedSkillFunctionName, cfButton.ButtonTrigger.LongTap);
            button.skillData = skillData;
		}

		// Selecting moves the highlight from the previous entry and fills the detail pane with
		// this skill and the entry's usability.
		if (isSelected)
		{
			SetSelectedSkillButton(skillItemList[index].gameObject);
			SetSkillDetail(skillData, skillItemList[index].Usable());
		}
	}

	/// <summary>
	/// The first skill is always selected, and any later skill with ID 10000 or 10100 is selected
	/// too; each selection replaces the previous one, so the last match wins. With skills [A,
	/// 10000, B], A is highlighted first, then 10000 takes over, and B stays unselected.
	/// </summary>
	void AddSkillButtons(List<SkillData> charSkills, long currentTP)
	{
		var isSelected = true;
		for (int i = 0; i < charSkills.Count; i++)
		{
			var skillData = charSkills[i];
			if( skillData.skillID == 10000 || skillData.skillID == 10100 ) {
				isSelected = true;
			}
			AddSkillButton(i, skillData, currentTP, isSelected);
			isSelected = false;
		}

		// ダミーボタン追加
		if( !isPutDummyButton
		&& charSkills.Count % 2 == 1) {
			// An odd count gets one filler so the entry count becomes even, e.g. 3 skills plus the
			// filler gives 4; the flag keeps it to one filler per fill.
			isPutDummyButton = true;
			AddDummySkillButton();
		}
	}

	/// <summary>
	/// Keeps at most one highlighted entry: the previous one, if any, is unhighlighted before the
	/// new one is highlighted and remembered.
	/// </summary>
	private void SetSelectedSkillButton(GameObject item)
	{
		SkillGridViewItem preitem = null;
		if (preSlectedItem != null)
		{
			preitem = preSlectedItem.GetComponent<SkillGridViewItem>();
			preitem.SetSelected(false);
		}

		preitem = item.GetComponent<SkillGridViewItem>();
		preitem.SetSelected(true);

		preSlectedItem = item;
	}

	void SetSkillDetail(SkillData skillData, bool usable)
	{
		var detailItem = detailItemResourceObject.GetComponent<SkillDetailViewItem>();
		detailItem.SetSkillData(skillData);

		// The use button is greyed out whenever the selected skill is not usable, whether or not
		// the skill is enabled.
		var button = useButtonObject.transform.GetComponent<UIButton>();
		button.isEnabled = usable;

		if (skillData.enabled)  // 少年（イベント中）の特別技、神化技は、blur（使用不可）の為、ダミーを表示して登録・使用されないようにする
		{
			var detailButton = useButtonObject.transform.GetComponent<GvGSkillUseButton>();
			detailButton.ClearEvent();
			// Both handlers take the long tap from the same button; isAwakeSkill, set by Open,
			// decides which one is registered.
			if (!isAwakeSkill)
			{
				detailButton.AddEvent(gameObject, OnClickUseSkillFunctionName, cfButton.ButtonTrigger.LongTap);
			}
			else
			{
				detailButton.AddEvent(gameObject, OnClickUseAwakeSkillFunctionName, cfButton.ButtonTrigger.LongTap);
			}
			detailButton.skillData = skillData;
		}
	}

	void SetNoSkillDetail()
	{
		var detailItem = detailItemResourceObject.GetComponent<SkillDetailViewItem>();
		detailItem.SetNoSkillData();
	}

	/// <summary>
	/// Called by name from the GvGSkillUseButton that AddSkillButton attaches to each enabled grid
	/// entry; the skill comes from that button's skillData and the usability from the entry itself.
	/// </summary>
	private void OnClickSelectedSkill(GameObject sender)
	{
		SoundManager.PlaySelectSound();     // Tap sound

		var targetButton = sender.GetComponent<GvGSkillUseButton>();

		SetSelectedSkillButton(sender);

		var gridItem = sender.GetComponent<SkillGridViewItem>();
		SetSkillDetail(targetButton.skillData, gridItem.Usable());
	}
	public void SetEnableUseButton(bool enable)
	{
		useButtonEnable = enable;
	}

	/// <summary>
	/// isAwakeSkill must be set before the fill, because SetSkillDetail reads it. When the network
	/// setting flag is off, the grid keeps its previous entries, but the title, use button and
	/// layout are still refreshed.
	/// </summary>
	public void Open(string title, List<SkillData> charSkills, long currentTP, bool _isAwakeSkill = false)
	{
		isAwakeSkill = _isAwakeSkill;
		titleLabel.text = title;
		NGUITools.SetActive(panelObject, true);
		useButtonObject.gameObject.SetActive(useButtonEnable);

		// ネットワーク切断時はクラッシュしてしまうのでこの処理を飛ばす
		if (DebugConfig.GuildBattleSetting.is_valid_network)
		{
			// 技が無い場合は空表示
			if(charSkills.Count <= 0)
			{
				// The grid is cleared before each fill, so no entries from an earlier Open remain.
				DestroyGridChildren();
				AddNoSkillButton();
			}
			else
			{
				DestroyGridChildren();
				AddSkillButtons(charSkills, currentTP);
			}
		}
		RepositionSkillMenu();
	}

	/// <summary>
	/// Detaches the chat window that RepositionSkillMenu attached, then hides the panel; grid
	/// entries remain until the next Open clears them.
	/// </summary>
	public void Close()
	{
		ChatAndActionLogController.instance.DisConnectWindow(connectWidget);
		NGUITools.SetActive(panelObject, false);
	}
	#endregion
}
