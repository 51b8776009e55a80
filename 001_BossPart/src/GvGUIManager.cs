/*
 * Runs the guild-battle HUD. Awake adds the gauge, timer, log, window and controller components to
 * this object and caches labels and buttons from MainPanel by path. Click handlers play a sound
 * and ask GvGManager.instance's skill or item manager whether the action is allowed now. If it is,
 * they open a window or send the skill or item use, passing this manager along. The public methods
 * close windows, switch buttons for truce or revival, grey out the awakening button once no uses
 * remain, and swap button sprites for total-war mode.
 */
using UnityEngine;
using System.Collections.Generic;
using GvG;

public class GvGUIManager : UIManager
{
	public UILabel ownGuildNameLabel;
	public UILabel rivalGuildNameLabel;
	public GvGRemainingTimer gvgRemainingTimer;
	public GPGaugeManager gpGaugeManager;
	public CapitalGaugeManager capitalGaugeManager;
	public OwnStatusGaugeManager ownStatusGaugeManager;
	public UnitCountManager unitCountManager;
	public ChatAndActionLogController chatAndActionLogController;
	public ChatCutInAnimationManager chatCutInAnimationManager;
	public GvGSkillWindow attackSkillWindow;
	public GvGSkillWindow supportSkillWindow;
	public GvGSkillWindow awakeSkillWindow;
	public GvGItemWindow itemWindow;
	public FieldStatusWndow fieldStatusWindow;
	public ComboCountManager comboCountManager;
	public RestTimeController restTimeController;
	public TruceTimeController truceTimeController;
	public GvEPointManager gvePointManager;
	public GvERankManager gveRankManager;
	public GvgItemUI itemButtonCount;
	public GameObject GvgMenuButtonWindow;

	/// <summary>
	/// Set by OnClickMenuWindowOpen so the menu is activated only once, and cleared by
	/// OnClickMenuWindowClose.
	/// </summary>
	public bool GvgMenuButtonWindowOpenFlg = false;

	public UIButton attackSkillButton;
	public UIButton supportSkillButton;
	public UIButton awakeSkillButton;
	public UIButton itemButton;
	public UIButton revialButton;
	private UIButton cameraButtonObj;

	public GameObject mainPanel;
	public GameObject cutinPanel;
	public GameObject skillDebugWindow;
	
	private UIPanel messageWindowPanel;
	private MessageWindow messageWindow;
	private UIButton homeButton;

	public NowLoadingWindowPanel nowLoadingWindowPanel;
	public GameObject truceActiveAnchor;

	private static readonly string TOTALWAR_ATTACK_SPRITE_NAME = "btn_mugen_kougeki_on";
	private static readonly string TOTALWAR_SUPPORT_SPRITE_NAME = "btn_mugen_hojo_on";
	private static readonly string TOTALWAR_AWAKE_SPRITE_NAME = "btn_mugen_hiougi_on";
	private static readonly string TOTALWAR_ITEM_SPRITE_NAME = "btn_mugen_tp_count_on";
	private static readonly string GVG_AWAKE_SPRITE_NAME = "btn_gvg_hiougi_off";
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		// base.Awake runs first. Every lookup below assumes the UI frame already holds MainPanel
		// with these child paths; a missing child makes FindChild return null and the following
		// GetComponent throw.
		base.Awake();
		
		gvgRemainingTimer = gameObject.AddComponent<GvGRemainingTimer>();
		gpGaugeManager = gameObject.AddComponent<GPGaugeManager>();
		capitalGaugeManager = gameObject.AddComponent<CapitalGaugeManager>();
		ownStatusGaugeManager = gameObject.AddComponent<OwnStatusGaugeManager>();
		unitCountManager = gameObject.AddComponent<UnitCountManager>();
		chatAndActionLogController = gameObject.AddComponent<ChatAndActionLogController>();
		chatCutInAnimationManager = gameObject.AddComponent<ChatCutInAnimationManager>();

		// The three skill windows are separate GvGSkillWindow components on the same GameObject,
		// told apart only by the field that holds each one.
		attackSkillWindow = gameObject.AddComponent<GvGSkillWindow>();
		supportSkillWindow = gameObject.AddComponent<GvGSkillWindow>();
		awakeSkillWindow = gameObject.AddComponent<GvGSkillWindow>();
		itemWindow = gameObject.AddComponent<GvGItemWindow>();
		fieldStatusWindow = gameObject.AddComponent<FieldStatusWndow>();
		comboCountManager = gameObject.AddComponent<ComboCountManager>();
		restTimeController = gameObject.AddComponent<RestTimeController>();
		truceTimeController = gameObject.AddComponent<TruceTimeController>();
		
		// These public fields are assigned here, so any value set in the Inspector is replaced.
		mainPanel = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel");
		cutinPanel = GameObject.Find(UIManager.UIFRAME_PATH + "PanelCutin");
		ownGuildNameLabel = mainPanel.transform.FindChild("Anchor Top/OwnGuildStatus/GuildName").GetComponent<UILabel>();
		rivalGuildNameLabel = mainPanel.transform.FindChild("Anchor Top/RivalGuildStatus/GuildName").GetComponent<UILabel>();
		attackSkillButton = mainPanel.transform.FindChild("Anchor Bottom Left/Buttons/AttackSkillButton").GetComponent<UIButton>();
		supportSkillButton = mainPanel.transform.FindChild("Anchor Bottom Left/Buttons/SupportSkillButton").GetComponent<UIButton>();
		awakeSkillButton = mainPanel.transform.FindChild("Anchor Bottom Left/Buttons/AwakeSkillButton").GetComponent<UIButton>();
		itemButton = mainPanel.transform.FindChild("Anchor Bottom Left/Buttons/ItemButton").GetComponent<UIButton>();
		cameraButtonObj = mainPanel.transform.FindChild("Anchor Bottom/GvGMenuButton/Panel_Background/CameraChangeButton").GetComponent<UIButton>();

		nowLoadingWindowPanel = gameObject.AddComponent<NowLoadingWindowPanel>();

		// The bottom-left anchor holds the skill and item buttons; WakeUpMe reactivates it.
		truceActiveAnchor = mainPanel.transform.FindChild("Anchor Bottom Left").gameObject;

		itemButtonCount = mainPanel.transform.FindChild("Anchor Bottom Left/Buttons/ItemButton_Count").GetComponent<GvgItemUI>();

		GvgMenuButtonWindow = mainPanel.transform.FindChild("Anchor Bottom/GvGMenuButton").gameObject;
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
	}
	
	public void ShowErrorOKBackMessageWindow(string message) {
		ErrorConfirmWindow.CreateWindowOKBack(message);
	}
	
	public void ShowErrorOKCloseMessageWindow(string message) {
		ErrorConfirmWindow.CreateWindowOKClose(message);
	}
	
	public void ShowBackToHomeMessageWindow(string message) {
		GoHomeConfirmWindow.CreateWindowBack(message);
	}

	/// <summary>
	/// Windows that are not open are skipped, so this can be called whatever state the windows are
	/// in.
	/// </summary>
	public void CloseSkillWindow()
	{
		if (attackSkillWindow.IsOpened()) {
			attackSkillWindow.Close();
		}
		if (supportSkillWindow.IsOpened()) {
			supportSkillWindow.Close();
		}
		if (awakeSkillWindow.IsOpened()) {
			awakeSkillWindow.Close();
		}
	}
	
	public void CloseItemWindow()
	{
		if (itemWindow.IsOpened()) {
			itemWindow.Close();
		}
	}
	
	public void CloseFiledStatusWindow()
	{
		if (fieldStatusWindow.IsOpened()) {
			fieldStatusWindow.Close();
		}
	}

	/// <summary>
	/// Call only after Awake, since it changes the sprites of buttons found there. The GvE point
	/// and rank managers are null until this runs.
	/// </summary>
	public void InitTotalWarUI()
	{
		gvePointManager = gameObject.AddComponent<GvEPointManager>();
		gveRankManager = gameObject.AddComponent<GvERankManager>();
		attackSkillButton.normalSprite = TOTALWAR_ATTACK_SPRITE_NAME;
		supportSkillButton.normalSprite = TOTALWAR_SUPPORT_SPRITE_NAME;
		awakeSkillButton.normalSprite = TOTALWAR_AWAKE_SPRITE_NAME;
		itemButtonCount.GetBtnObj().normalSprite = TOTALWAR_ITEM_SPRITE_NAME;
		ownStatusGaugeManager.InitTotalWarUI();
	}
	
	public void CloseAllWindow()
	{
		CloseFiledStatusWindow();
		CloseItemWindow();
		CloseSkillWindow();
	}
	
	private void OnClickCloseSkillButton(GameObject sender)
	{
		SoundManager.PlaySelectSound();
		CloseSkillWindow();
	}
	
	private void OnClickCloseItemButton(GameObject sender)
	{
		SoundManager.PlaySelectSound();
		CloseItemWindow();
	}
	
	private void OnClickCloseFieldStatusButton(GameObject sender)
	{
		SoundManager.PlaySelectSound();
		CloseFiledStatusWindow();
	}

	/// <summary>
	/// The value is written only when it differs, so repeated calls with the same state leave the
	/// button untouched.
	/// </summary>
	public void EnableShowAttackSkillButton(bool enabled)
	{
		if (attackSkillButton.isEnabled != enabled) {
			attackSkillButton.isEnabled = enabled;
		}
	}
	
	public void EnableShowSupportSkillButton(bool enabled)
	{
		if (supportSkillButton.isEnabled != enabled) {
			supportSkillButton.isEnabled = enabled;
		}
	}
	
	public void EnableShowItemButton(bool enabled)
	{
		if (itemButton.isEnabled != enabled) {
			itemButton.isEnabled = enabled;
		}
	}

	/// <summary>
	/// Switches the camera button and the use buttons in all four windows together; the buttons
	/// that open the windows are not touched.
	/// </summary>
	public void SetEnableButtonTruceTime(bool enable)
	{
		cameraButtonObj.isEnabled = enable;
		attackSkillWindow.SetEnableUseButton(enable);
		supportSkillWindow.SetEnableUseButton(enable);
		awakeSkillWindow.SetEnableUseButton(enable);
		itemWindow.SetEnableUseButton(enable);
	}
	
	public void UpdateAwakeSkillButton()
	{
		// The awakening button is left as it is when the user has uses left and at least one awake
		// skill still has rest uses. For example, user_usage_num 2 with skills at 0 and 1 returns
		// early, while user_usage_num 0 falls straight through. Otherwise the button is disabled,
		// its background is set to the off sprite, and its collider is turned off so it takes no
		// more taps.
		bool hasUse = (GvGManager.instance.ownStatus.user_usage_num > 0);
		if (hasUse) {
			foreach (SkillData skillData in GvGManager.instance.ownStatus.charAwakeSkills) {
				if (skillData.GetRestUseNum() > 0) {
					return;
				}
			}
		}
		
		awakeSkillButton.enabled = false;
		awakeSkillButton.state = UIButtonColor.State.Disabled;
		awakeSkillButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = GVG_AWAKE_SPRITE_NAME;
		awakeSkillButton.gameObject.GetComponent<BoxCollider>().enabled = false;
	}
	
	private void OnClickShowAttackSkillButton(GameObject sender)
	{
		// The select sound plays before the IsUseSkill check, so it is heard even when the window
		// is refused. Skills and tp are read from ownStatus at the moment of the click.
		SoundManager.PlaySelectSound();
		List<SkillData> skills = GvGManager.instance.ownStatus.charAttackSkills;
		long tp = GvGManager.instance.ownStatus.tp;
		if (GvGManager.instance.skillManager.IsUseSkill(this)) {
			attackSkillWindow.Open(GvGStrings.AttackSkillWindowTitle, skills, tp, false);
		}
	}
	
	private void OnClickShowSupportSkillButton(GameObject sender)
	{
		SoundManager.PlaySelectSound();
		List<SkillData> skills = GvGManager.instance.ownStatus.charSupportSkills;
		long tp = GvGManager.instance.ownStatus.tp;
		if (GvGManager.instance.skillManager.IsUseSkill(this)) {
			supportSkillWindow.Open(GvGStrings.SupportSkillWindowTitle, skills, tp, false);
		}
	}
	
	private void OnClickShowAwakeSkillButton(GameObject sender)
	{
		SoundManager.PlaySelectSound();
		List<SkillData> skills = GvGManager.instance.ownStatus.charAwakeSkills;
		long tp = GvGManager.instance.ownStatus.tp;
		if (GvGManager.instance.skillManager.IsUseSkill(this)) {
			// Only the awakening window is opened with the last argument true.
			awakeSkillWindow.Open(GvGStrings.AwakeSkillWindowTitle, skills, tp, true);
		}
	}
	
	private void OnClickUseSkill(GameObject sender)
	{
		SoundManager.PlayDecideSound();
		// The skill comes from the GvGSkillUseButton on the clicked object. Using it passes the
		// same IsUseSkill gate as opening the window.
		GvGSkillUseButton skillButton = sender.GetComponent<GvGSkillUseButton>();
		if (GvGManager.instance.skillManager.IsUseSkill(this)) {
			GvGManager.instance.skillManager.UseSkill(skillButton.skillData, this);
		}
	}
	
	private void OnClickUseAwakeSkill(GameObject sender)
	{
		SoundManager.PlayDecideSound();
		GvGSkillUseButton skillButton = sender.GetComponent<GvGSkillUseButton>();
		if (GvGManager.instance.skillManager.IsUseSkill(this)) {
			// Same flow as OnClickUseSkill, but routed to UseAwakeSkill.
			GvGManager.instance.skillManager.UseAwakeSkill(skillButton.skillData, this);
		}
	}
	
	private void OnClickShowItemButton(GameObject sender)
	{
		SoundManager.PlaySelectSound();
		List<ItemData> items = GvGManager.instance.ownStatus.items;
		// twitterCalled is read from ownStatus and handed to the item window along with the item
		// list.
		int twitterCalled = GvGManager.instance.ownStatus.twitterCalled;
		if (GvGManager.instance.itemManager.IsUseItem(this)) {
			itemWindow.Open(GvGStrings.ItemUseWindowTitle, items, twitterCalled);
		}
	}

	private void OnClickUseItem(GameObject sender)
	{
		SoundManager.PlayDecideSound();
		GvGItemButtonMessage itemButton = sender.GetComponent<GvGItemButtonMessage>();
		GvGManager.instance.itemManager.UseItem(itemButton.itemData, this);
	}
	
	private void OnClickDirectUseItem(GameObject sender)
	{
		SoundManager.PlayDecideSound();
		// The button is disabled before the use is sent when the picked item is non-free with
		// exactly 1 left (rest 1 gives 1 - 1 = 0). Free items never disable it here.
		if (GvGManager.instance.itemManager.IsUseItem(this)) {
			var items = GvGManager.instance.ownStatus.items;
			var avaiableItem = itemButtonCount.GetAvailableItem(items);
			if(!avaiableItem.isFreeItem && ((avaiableItem.rest - 1) == 0)) {
				GvGManager.instance.uiManager.itemButtonCount.GetComponent<UIButton>().isEnabled = false;
			}

			GvGManager.instance.EmitUseItem(avaiableItem.itemID);
		}
	}

	private void OnClickMenuWindowOpen(GameObject sender)
	{
		if (!GvgMenuButtonWindowOpenFlg) {
			GvgMenuButtonWindow.SetActive(true);
			GvgMenuButtonWindowOpenFlg = true;
		}
	}
	
	private void OnClickMenuWindowClose(GameObject sender)
	{
		GvgMenuButtonWindow.SetActive(false);
		GvgMenuButtonWindowOpenFlg = false;
	}

	private void OnClickOwnStatusButton(GameObject sender)
	{
		GvGFieldStatus fieldStatus = GvGManager.instance.fieldStatus;
		// Both status buttons share one window, opened with the current field status and the side
		// to show.
		fieldStatusWindow.Open(fieldStatus, GvGFieldStatus.GuildType.Own);
	}
	
	private void OnClickRivalStatusButton(GameObject sender)
	{
		GvGFieldStatus fieldStatus = GvGManager.instance.fieldStatus;
		fieldStatusWindow.Open(fieldStatus, GvGFieldStatus.GuildType.Rival);
	}
	
	private void OnClickHomeButton(GameObject sender)
	{
		SoundManager.PlaySelectSound();
		GoHomeConfirmWindow.CreateWindowYesNo(GvGStrings.WillYouBackToMyPage);
	}
	
	private void OnPressHomeButton(GameObject sender)
	{
	}
	
	private void OnReleaseHomeButton(GameObject sender)
	{
	}

	private void OnPressButtonWithScale(GameObject sender)
	{
		// Pressing scales the button to 1.1 over 0.1 seconds and releasing returns it to 1.0, both
		// eased in and out.
		UITweener tween = TweenScale.Begin(sender, 0.1f, new Vector3(1.1f,1.1f,1.1f));
		tween.method = UITweener.Method.EaseInOut;
	}	

	private void OnReleaseButtonWithScale(GameObject sender)
	{
		UITweener tween = TweenScale.Begin(sender, 0.1f, new Vector3(1.0f,1.0f,1.0f));
		tween.method = UITweener.Method.EaseInOut;
	}

	/// <summary>
	/// Created on first use by OnSkillTest and kept for later presses.
	/// </summary>
	DebugSkillTest dst;
	private void OnSkillTest(GameObject sender)
	{
		if (dst == null) {
			dst = gameObject.AddComponent<DebugSkillTest>();
		}
		// Each press toggles the debug window's visibility.
		skillDebugWindow.SetActive(!skillDebugWindow.activeInHierarchy);
	}

	private void SkillButtonPressed(GameObject sender)
	{
		// The pressed button's name is parsed as the number passed to Play, so these buttons must
		// be named with integers; int.Parse throws on anything else.
		dst.Play(int.Parse(sender.name));
		skillDebugWindow.SetActive(false);
	}

	private void OnDebugButton(GameObject sender)
	{
		// Toggles the whole main panel on or off.
		NGUITools.SetActive(mainPanel, !NGUITools.GetActive(mainPanel));
	}

	private void OnChangeCamera(GameObject sender)
	{
		SoundManager.PlaySelectSound();
		GuildCameraManager.Instance.ChangeMyCamera(false);
	}

	public void WakeUpMe()
	{
		// Stops the revival countdown, shows the bottom-left buttons and re-enables attack,
		// support and item. The awakening button is not touched here.
		restTimeController.StopRevivalCountDown();
		truceActiveAnchor.SetActive(true);
		EnableShowAttackSkillButton(true);
		EnableShowSupportSkillButton(true);
		EnableShowItemButton(true);
	}
}
