/*
 * Runs a scripted guild-battle tutorial on top of the normal battle UI and managers, using locally
 * built guild, member, capital and skill data. Awake finds the UI, disables controls the tutorial
 * does not use, adds the battle manager components and resets the static data. Start spawns the
 * hint finger and begins loading the ships. After that, Update drives a step machine in which each
 * stage polls one condition before setting up the next. The conditions are a caption window
 * closing, the skill window opening, demo_step turning to PERFORMANCE inside OnClickUseSkill, the
 * attack performance finishing, or the blackout ending.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GvG;

public class GvGTutorialManager : MonoBehaviour {

	//Handle the state machine.
	private enum STEP
	{
		/// <summary>
		/// Update advances through these steps in declaration order, from INIT to TUTORIAL_03_06.
		/// END has no case in Update, so once it is set after the scene change request, Update does
		/// nothing more.
		/// </summary>
		INIT = 0,
		TUTORIAL_01_01,
		TUTORIAL_01_02,
		TUTORIAL_01_03,
		TUTORIAL_01_04,
		TUTORIAL_01_05,
		TUTORIAL_02_01,
		TUTORIAL_02_02,
		TUTORIAL_02_03,
		TUTORIAL_02_04,
		TUTORIAL_02_05,
		TUTORIAL_02_06,
		TUTORIAL_02_07,
		TUTORIAL_03_01,
		TUTORIAL_03_02,
		TUTORIAL_03_03,
		TUTORIAL_03_04,
		TUTORIAL_03_05,
		TUTORIAL_03_06,
		END,
	}

	//デモフロー用ステップ.
	private enum DEMO_STEP
	{
		/// <summary>
		/// demo_step is INIT until the ships finish loading and DEMO while the normal demo runs.
		/// OnClickUseSkill sets it to PERFORMANCE, which is the signal the waiting stages poll for,
		/// and the stages return it to DEMO once the attack performance finishes.
		/// </summary>
		INIT = 0,
		DEMO,
		PERFORMANCE,
		END,
	}


	/// <summary>
	/// Assigned in Awake, so other components can reach this manager only after this object has
	/// woken.
	/// </summary>
	public static GvGTutorialManager instance { get; private set; }

	/// <summary>
	/// Z depth handed to BlackoutAnimation.Init when the rival wipe-out blackout starts.
	/// </summary>
	private static readonly float TutorialWindowZ = -120f;

	//Each object. 
	private GameObject rootAnchor = null;
	/// <summary>
	/// The panels are found in Awake by path under UIManager.UIFRAME_PATH. A missing child there
	/// fails when its transform is first used.
	/// </summary>
	private GameObject mainPanel = null;
	private GameObject frontPanel = null;
	private GameObject logPanel = null;
	private GameObject fingerPanel = null;
	/// <summary>
	/// The prefab is loaded in Start. finger_icon is its instance under fingerPanel, and it stays
	/// hidden until a stage points at a button.
	/// </summary>
	private GameObject prf_finger_icon = null;
	private GameObject finger_icon = null;
	private GameObject panelRootFrame = null;

	/// <summary>
	/// Added once the ships have loaded. Its Pause is set true on each skill use and false again
	/// after the attack performance ends.
	/// </summary>
	public PerformanceNormalDemo normalDemo { get; private set; }

	/// <summary>
	/// Non-null while captions are open. CallbackClose destroys the window and nulls this field,
	/// and the caption-waiting stages treat null as "the player finished reading".
	/// </summary>
	public CaptionWindow caption_window = null;	//キャプション.

	//姫バトル開始フラグ.
	private bool capital_attack_flag = false;

	//Each script. 
	private GuildShipManager guildShipManager = null;	
	/// <summary>
	/// Its IsFinished is polled to end an attack stage, and StartAttackTuto plays the attack chosen
	/// in OnClickUseSkill.
	/// </summary>
	private GvGPerformanceManager performanceManager = null;	
	private GPGaugeManager gpGaugeManager = null;	
	private CapitalGaugeManager capitalGaugeManager = null;
	private OwnStatusGaugeManager ownStatusGaugeManager = null;
	private UnitCountManager unitCountManager = null;
	private ChatAndActionLogController chatAndActionLogController = null;
	/// <summary>
	/// Only used to reset the combo display to zero after the first attack.
	/// </summary>
	private ComboCountManager comboCountManager = null;

	//The Label of "Header". 
	private UILabel ownGuildNameLabel = null;
	private UILabel rivalGuildNameLabel = null;

	//The button of "Header". 
	private UIButton attackSkillButton = null;
	private UIButton supportSkillButton = null;
	private UIButton itemButton = null ;
	private UIButton menuButton = null;

	// スキルウィンドウ（攻撃スキル). 
	private GvGSkillWindow attackSkillWindow = null;

	/// <summary>
	/// Created in UpdateTutorial02_06. UpdateTutorial02_07 polls its isFinished before showing the
	/// next captions.
	/// </summary>
	private BlackoutAnimation blackoutAnimation = null;

	private DEMO_STEP demo_step = DEMO_STEP.INIT;
	/// <summary>
	/// Current stage of the Update switch. Each stage sets this only after its own condition is
	/// met, so a stage runs its setup exactly once.
	/// </summary>
	private STEP step = STEP.INIT;

	// ==============================
	// Datas. 
	// ==============================
	// FieldStatus. 
	private class FieldStatus
	{
		/// <summary>
		/// All members are static, so their values outlive this component. Awake resets the GP,
		/// member lists and capitals, but comboCount keeps counting up across uses in
		/// OnClickUseSkill and feeds CalcDamage.
		/// </summary>
		public static readonly string OwnGuildName = GvGStrings.TutorialOwnGuildName;
		public static readonly string RivalGuildName = GvGStrings.TutorialRivalGuildName;
		public static long ownGP = 0;
		public static long rivalGP = 0;
		public static int comboCount = 0;
		public static List<GvG.MemberStatus> ownMembers;
		public static List<GvG.MemberStatus> rivalMembers;
		public static GvG.CapitalStatus ownCapital;
		public static GvG.CapitalStatus rivalCapital;
	}

	// OwnStatus. 
	private class OwnStatus
	{
		/// <summary>
		/// userID 0 matches the first own member built by CreateGuildMembers(0) and the ship looked
		/// up in OnClickUseSkill. hp and tp are refilled in Awake, and tp drops by each used
		/// skill's cost.
		/// </summary>
		public static int userID = 0;
		public static string name = GvGStrings.TutorialPlayerName;
		public static long hp;
		/// <summary>
		/// Besides the gauge maximum, this value (through OwnStatus.hp) is the divisor in
		/// CalcGotGP.
		/// </summary>
		public static long maxHP = 749l;
		public static long tp;
		public static long maxTP = 100l;
		public static long offence = 712l;
		public static int leaderID = 31001;
		/// <summary>
		/// Rebuilt at each attack stage so that only the intended skill is enabled, then shown by
		/// the skill window.
		/// </summary>
		public static List<SkillData> charSkills = new List<SkillData>();
	}

	// AttackRegularSkill. 
	private class AttackRegularSkill
	{
		/// <summary>
		/// The regular attack belongs to the leader character. damageRate is a percentage that
		/// CalcDamage divides by 100, and skillID picks the log text in OnClickUseSkill.
		/// </summary>
		public static readonly int characterID = OwnStatus.leaderID;
		public static readonly int skillID = 10000;
		public static readonly string name = GvGStrings.TutorialRegularAttackName;
		public static readonly string description = GvGStrings.TutorialRegularAttackDescription;
		public static readonly int element = 0;
		public static readonly int level = 0;
		public static readonly int tp = 10;
		public static readonly int damageRate = 100;
		public static readonly string effectID = "n1001";
		public static readonly int iconID = 1;
	}

	// AttackSkill. 
	private class AttackSkill
	{
		/// <summary>
		/// OnClickUseSkill compares skillID against this value to choose the 250 percent damage
		/// rate and the skill log text.
		/// </summary>
		public static readonly int characterID = 31001;
		public static readonly int skillID = 11001;
		public static readonly string name = GvGStrings.TutorialAttackSkillName;
		public static readonly string description = GvGStrings.TutorialAttackSkillDescription;
		public static readonly int element = 1;
		public static readonly int level = 1;
		public static readonly int tp = 25;
		public static readonly int damageRate = 250;
		public static readonly string effectID = "r1001";
		public static readonly int iconID = 1;
	}

	// DefaultCapitalStatus. 
	private class DefaultCapitalStatus
	{
		/// <summary>
		/// Both capitals start at full HP. UpdateTutorial02_06 later uses hp as the first gauge
		/// argument while the rival capital drops to 1.
		/// </summary>
		public static long hp = 10000l;
		public static long maxHP = 10000l;
	}

	/// <summary>
	/// Order matters in the data part: hp and tp are refilled before CreateGuildMembers copies them
	/// into every member, and the member lists exist before unitCountManager.Init reads them.
	/// </summary>
	private void Awake()
	{
		instance = this;

		GameObject uiFrame = GameObject.Find (UIManager.UIFRAME_PATH);
		// Scales the UI root to the current screen before any child is looked up.
		uiFrame.transform.localScale = NguiSetting.GetAdjustScreen ();

		rootAnchor = GameObject.Find (UIManager.UIFRAME_PATH);

		mainPanel = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel");
		frontPanel = GameObject.Find(UIManager.UIFRAME_PATH + "FrontPanel");
		logPanel = GameObject.Find(UIManager.UIFRAME_PATH + "LogsPanel");
		fingerPanel = GameObject.Find(UIManager.UIFRAME_PATH + "FingerPanel");
		panelRootFrame = GameObject.Find(UIManager.UIFRAME_PATH);

		UILabel timeLabel = mainPanel.transform.FindChild("Anchor Top/TimeLabel").GetComponent<UILabel>();
		// The battle timer is a fixed display; the tutorial never counts it down.
		timeLabel.text = "30:00";
		ownGuildNameLabel = mainPanel.transform.FindChild("Anchor Top/OwnGuildStatus/GuildName").GetComponent<UILabel>();
		rivalGuildNameLabel = mainPanel.transform.FindChild("Anchor Top/RivalGuildStatus/GuildName").GetComponent<UILabel>();

		UIButton homeButton = mainPanel.transform.FindChild("Anchor Bottom/GvGMenuButton/Panel_Background/Home Button").GetComponent<UIButton>();
		UIButton cameraChangeButton = mainPanel.transform.FindChild("Anchor Bottom/GvGMenuButton/Panel_Background/CameraChangeButton").GetComponent<UIButton>();
		// Home and camera buttons stay off for the whole tutorial, so the player cannot leave or
		// switch views mid-script.
		homeButton.isEnabled = false;
		cameraChangeButton.isEnabled = false;

		// The item-count variant is hidden and the plain item button is shown, but that button is
		// disabled below like the other actions.
		mainPanel.transform.FindChild("Anchor Bottom Left/Buttons/ItemButton_Count").gameObject.SetActive(false);
		mainPanel.transform.FindChild("Anchor Bottom Left/Buttons/ItemButton").gameObject.SetActive(true);
		GameObject revivalButtonObject = mainPanel.transform.FindChild("Anchor Bottom Left/Buttons/RevivalButton").gameObject;

		attackSkillButton = mainPanel.transform.FindChild("Anchor Bottom Left/Buttons/AttackSkillButton").GetComponent<UIButton>();
		supportSkillButton = mainPanel.transform.FindChild("Anchor Bottom Left/Buttons/SupportSkillButton").GetComponent<UIButton>();
		itemButton = mainPanel.transform.FindChild("Anchor Bottom Left/Buttons/ItemButton").GetComponent<UIButton>();
		menuButton = mainPanel.transform.FindChild("Anchor Bottom Right/MenuButton").GetComponent<UIButton>();

		NGUITools.SetActive(revivalButtonObject, false);
		// All action buttons start disabled. Each attack stage enables only attackSkillButton, and
		// the stage after the attack disables it again.
		attackSkillButton.isEnabled = false;
		supportSkillButton.isEnabled = false;
		itemButton.isEnabled = false;
		menuButton.isEnabled = false;

		mainPanel.transform.FindChild("Anchor Top/OwnGuildStatus/AwakeningSkill_Time").gameObject.SetActive(false);
		mainPanel.transform.FindChild("Anchor Top/OwnGuildStatus/AwakeningSkill_Countdown").gameObject.SetActive(false);
		mainPanel.transform.FindChild("Anchor Top/RivalGuildStatus/AwakeningSkill_Time").gameObject.SetActive(false);
		mainPanel.transform.FindChild("Anchor Top/RivalGuildStatus/AwakeningSkill_Countdown").gameObject.SetActive(false);

		UIButton awakenSkillButton = mainPanel.transform.FindChild("Anchor Bottom Left/Buttons/AwakeSkillButton").GetComponent<UIButton>();
		awakenSkillButton.isEnabled = false;

		// The skill window lives on this object. Its close button is disabled so the window cannot
		// be dismissed between the scripted selection and the press of Use.
		attackSkillWindow = this.gameObject.AddComponent<GvGSkillWindow>();
		attackSkillWindow.closeButton.isEnabled = false;

		UIInput commentInput = logPanel.transform.FindChild("Anchor Bottom Right/Logs/Buttons/CommentInputButton").GetComponent<UIInput>();
		UIButton changeLogButton = logPanel.transform.FindChild("Anchor Bottom Right/Logs/Buttons/ChangeLogButton").GetComponent<UIButton>();
		// Chat input is switched off and greyed so it reads as unavailable.
		commentInput.enabled = false;
		UISprite commentInputSprite = commentInput.GetComponentInChildren<UISprite> ();
		commentInputSprite.color = Color.gray;
		changeLogButton.isEnabled = false;

		GameObject ownGuildStatusButton = mainPanel.transform.FindChild("Anchor Top/OwnGuildStatus/StatusButton").gameObject;
		GameObject rivalGuildStatusButton = mainPanel.transform.FindChild("Anchor Top/RivalGuildStatus/StatusButton").gameObject;

		NGUITools.SetActive(ownGuildStatusButton, false);
		NGUITools.SetActive(rivalGuildStatusButton, false);

		//ゲストログイン時はエラーとなるので、無効化しておく.
		GameObject easyTouchObj = GameObject.Find("EasyTouch");
		GameObject receiverObj = GameObject.Find("Reciver");
		GameObject.Destroy(easyTouchObj);
		GameObject.Destroy(receiverObj);

		// The battle managers are attached to this same object. The ones kept in fields are driven
		// directly by the tutorial steps.
		this.gameObject.AddComponent<PoolManager>();
		this.gameObject.AddComponent<AnimationManager>();
		this.guildShipManager = this.gameObject.AddComponent<GuildShipManager>();
		this.gameObject.AddComponent<EffectManager>();
		this.gameObject.AddComponent<AttackObjectManager>();
		this.gameObject.AddComponent<SkyManager>();
		this.gameObject.AddComponent<SpriteAnimationManager>();
		this.gameObject.AddComponent<CapitalIconEffect>();
		this.gameObject.AddComponent<GuildCameraManager>();
		this.performanceManager = this.gameObject.AddComponent<GvGPerformanceManager>();
		this.gpGaugeManager = this.gameObject.AddComponent<GPGaugeManager>();
		this.capitalGaugeManager = this.gameObject.AddComponent<CapitalGaugeManager>();
		this.ownStatusGaugeManager = this.gameObject.AddComponent<OwnStatusGaugeManager>();
		this.unitCountManager = this.gameObject.AddComponent<UnitCountManager>();
		this.chatAndActionLogController = this.gameObject.AddComponent<ChatAndActionLogController>();
		this.comboCountManager = this.gameObject.AddComponent<ComboCountManager>();

		// Clears static data left by an earlier run of this scene before it is rebuilt below.
		GvGTutorialManager.FieldStatus.ownGP = 0;
		GvGTutorialManager.FieldStatus.rivalGP = 0;
		GvGTutorialManager.FieldStatus.ownMembers = null;
		GvGTutorialManager.FieldStatus.rivalMembers = null;
		GvGTutorialManager.FieldStatus.ownCapital = null;
		GvGTutorialManager.FieldStatus.rivalCapital = null;

		OwnStatus.hp = OwnStatus.maxHP;
		OwnStatus.tp = OwnStatus.maxTP;
		OwnStatus.charSkills.Clear();

		this.ownGuildNameLabel.text = FieldStatus.OwnGuildName;
		this.rivalGuildNameLabel.text = FieldStatus.RivalGuildName;

		GvGTutorialManager.FieldStatus.ownCapital = CreateCapitalStatus(GvGTutorialManager.DefaultCapitalStatus.hp, GvGTutorialManager.DefaultCapitalStatus.maxHP);
		GvGTutorialManager.FieldStatus.rivalCapital = CreateCapitalStatus(GvGTutorialManager.DefaultCapitalStatus.hp, GvGTutorialManager.DefaultCapitalStatus.maxHP);
		// Own members get user IDs 0 to 4 and rivals 10 to 14, which OnClickUseSkill relies on
		// when it picks a random rival ship.
		GvGTutorialManager.FieldStatus.ownMembers = CreateGuildMembers(0);
		GvGTutorialManager.FieldStatus.rivalMembers = CreateGuildMembers(10);

		// チュートリアル界でのギルドユニット数表示を修正.
		unitCountManager.Init (FieldStatus.ownMembers, FieldStatus.rivalMembers, 0);
	}

	/// <summary>
	/// Runs after Awake has built the data. The ships are loaded here, and Update's INIT step waits
	/// for that load to finish.
	/// </summary>
	void Start ()
	{
		this.prf_finger_icon = ResourceLoader.Load<GameObject>("Prefabs/Quest/FingerIcon", false, false);
		mainPanel = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel");

		// The finger is parented to fingerPanel at unit scale and hidden until a stage needs to
		// point at a button.
		this.finger_icon = GameObject.Instantiate(prf_finger_icon) as GameObject;
		this.finger_icon.transform.parent = this.fingerPanel.transform;
		this.finger_icon.transform.localScale = Vector3.one;
		this.finger_icon.transform.localPosition = Vector3.zero;
		Animation anim = this.finger_icon.GetComponentInChildren<Animation>();
		anim.enabled = true;
		this.finger_icon.SetActive(false);

		AttackObject.IgnoreCollisionLayer();

		SoundManager.PlayBgm("bgm_4000");

		// The two arguments are the own and rival values, as in UpdateTutorial02_06 where only the
		// second one drops. Both capitals start full here.
		this.capitalGaugeManager.SetMaxHP(DefaultCapitalStatus.maxHP, DefaultCapitalStatus.maxHP);
		this.capitalGaugeManager.SetHP(DefaultCapitalStatus.hp, DefaultCapitalStatus.hp);
		this.ownStatusGaugeManager.SetMaxHP(OwnStatus.maxHP);
		this.ownStatusGaugeManager.SetMaxTP(OwnStatus.maxTP);
		this.ownStatusGaugeManager.SetHP(OwnStatus.hp);
		this.ownStatusGaugeManager.SetTP(OwnStatus.tp);

		// The ship manager receives the tutorial's local member and capital data before LoadStart.
		guildShipManager.SetTutorialShipData(GvGTutorialManager.FieldStatus.ownMembers, GvGTutorialManager.FieldStatus.rivalMembers,
			GvGTutorialManager.FieldStatus.ownCapital, GvGTutorialManager.FieldStatus.rivalCapital);

		BaseSingleton<GameWork>.Instance.my_ship_info.SetDefaultPrefabName();
		guildShipManager.LoadStart();

		this.step = STEP.INIT;
		this.demo_step = DEMO_STEP.INIT;
	}

	/// <summary>
	/// Reports whether an attack performance is playing, taken directly from the performance
	/// manager.
	/// </summary>
	public bool IsPerformance()
	{
		return this.performanceManager.IsPerformance();
	}

	/// <summary>
	/// One stage handler per frame. Handlers that wait simply return until their condition holds,
	/// and END and unknown steps fall through with no action.
	/// </summary>
	void Update ()
	{
		switch (step)
		{
			case STEP.INIT:
			{
				// The tutorial only starts once all ships have loaded. The normal demo is attached
				// at that point, so normalDemo is null during INIT.
				if (guildShipManager.IsFinish())
				{
					this.normalDemo = this.gameObject.AddComponent<PerformanceNormalDemo>();
					this.demo_step = DEMO_STEP.DEMO;

					this.step = STEP.TUTORIAL_01_01;
				}
				break;
			}
			case STEP.TUTORIAL_01_01:
			{
				this.UpdateTutorial01_01();
				break;
			}
			case STEP.TUTORIAL_01_02:
			{
				this.UpdateTutorial01_02();
				break;
			}
			case STEP.TUTORIAL_01_03:
			{
				this.UpdateTutorial01_03();
				break;
			}
			case STEP.TUTORIAL_01_04:
			{
				this.UpdateTutorial01_04();
				break;
			}
			case STEP.TUTORIAL_01_05:
			{
				this.UpdateTutorial01_05();
				break;
			}
			case STEP.TUTORIAL_02_01:
			{
				this.UpdateTutorial02_01();
				break;
			}
			case STEP.TUTORIAL_02_02:
			{
				this.UpdateTutorial02_02();
				break;
			}
			case STEP.TUTORIAL_02_03:
			{
				this.UpdateTutorial02_03();
				break;
			}
			case STEP.TUTORIAL_02_04:
			{
				this.UpdateTutorial02_04();
				break;
			}
			case STEP.TUTORIAL_02_05:
			{
				this.UpdateTutorial02_05();
				break;
			}
			case STEP.TUTORIAL_02_06:
			{
				this.UpdateTutorial02_06();
				break;
			}
			case STEP.TUTORIAL_02_07:
			{
				this.UpdateTutorial02_07();
				break;
			}
			case STEP.TUTORIAL_03_01:
			{
				this.UpdateTutorial03_01();
				break;
			}
			case STEP.TUTORIAL_03_02:
			{
				this.UpdateTutorial03_02();
				break;
			}
			case STEP.TUTORIAL_03_03:
			{
				this.UpdateTutorial03_03();
				break;
			}
			case STEP.TUTORIAL_03_04:
			{
				this.UpdateTutorial03_04();
				break;
			}
			case STEP.TUTORIAL_03_05:
			{
				this.UpdateTutorial03_05();
				break;
			}
			case STEP.TUTORIAL_03_06:
			{
				this.UpdateTutorial03_06();
				break;
			}
		}
	}

	// チュートリアルはじめ.
	private void UpdateTutorial01_01() {
		// Opens the captions and advances at once. The next stage waits for the window to close.
		List<string> mes_list = new List<string>(){
			GvGStrings.tutorial_mes_01_00, 
			GvGStrings.tutorial_mes_01_01, 
			GvGStrings.tutorial_mes_01_02, 
		};
		this.OpenCaptionWindow(mes_list);

		this.step = STEP.TUTORIAL_01_02;
	}

	// 攻撃解説.
	private void UpdateTutorial01_02() {
		// Only the regular attack is enabled, and the special skill is listed but disabled with
		// one use. The finger is flipped 180 degrees and placed 40 units above the button.
		if (caption_window == null) {
			this.attackSkillButton.isEnabled = true;

			SkillData skillRegular = this.CreateAttackRegularSkill(true);
			SkillData skillAttack = this.CreateAttackSkill(1, false);

			OwnStatus.charSkills.Clear();
			OwnStatus.charSkills.Add(skillRegular);
			OwnStatus.charSkills.Add(skillAttack);

			//フィンガー表示.
			this.finger_icon.SetActive(true);
			this.finger_icon.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
			this.SetFingerPosition(this.attackSkillButton.transform, new Vector3(0f, 40f, 0f));

			this.step = STEP.TUTORIAL_01_03;
		}
	}

	// 攻撃スキル選択.
	private void UpdateTutorial01_03() {
		// The skill is selected on the player's behalf through OnClickSelectedSkill on the first
		// grid entry, so the only remaining action is Use, where the finger moves.
		if (this.attackSkillWindow.IsOpened())
		{
			//フィンガー表示.
			this.finger_icon.SetActive(true);

			GameObject skillGrid = GameObject.Find (UIManager.UIFRAME_PATH + "SkillWindowPanel(Clone)/ScrollPanel/Grid");
			Transform skillListObj = skillGrid.transform.GetChild (0); //最初のスキルを選択。.

			attackSkillWindow.gameObject.SendMessage("OnClickSelectedSkill", skillListObj.gameObject);

			//フィンガー表示.
			this.finger_icon.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
			this.SetFingerPosition(this.panelRootFrame.transform.Find("SkillWindowPanel(Clone)/status/Button_Use").transform, new Vector3(0f, 40f, 0f));

			this.step = STEP.TUTORIAL_01_04;
		}
	}

	// 攻撃演出待ち.
	private void UpdateTutorial01_04() {
		// Reached when OnClickUseSkill has run. By then comboCount has already been incremented,
		// so the display goes from that count, for example 1, back to 0.
		if (demo_step == DEMO_STEP.PERFORMANCE) {

			//フィンガー非表示.
			this.finger_icon.SetActive(false);

			attackSkillButton.isEnabled = false;

			ComboStatus prevStatus = new ComboStatus();
			prevStatus.comboCount = FieldStatus.comboCount;
			ComboStatus currentStatus = new ComboStatus();
			currentStatus.comboCount = 0;
			comboCountManager.SetCount(GuildStatus.REGULAR_ROLE_ID, prevStatus, currentStatus);

			this.step = STEP.TUTORIAL_01_05;
		}
	}

	// 攻撃演出待ち.
	private void UpdateTutorial01_05() {
		
		// Waits for the attack animation. The demo is then unpaused and demo_step returns to DEMO
		// before the next captions.
		if (performanceManager.IsFinished()){
			normalDemo.Pause = false;
			this.demo_step = DEMO_STEP.DEMO;

			List<string> mes_list = new List<string>(){
				GvGStrings.tutorial_mes_02_00, 
				GvGStrings.tutorial_mes_02_01,
				GvGStrings.tutorial_mes_02_02, 
				GvGStrings.tutorial_mes_02_03, 
			};
			this.OpenCaptionWindow(mes_list);

			this.step = STEP.TUTORIAL_02_01;
		}
	}

	// 攻撃解説.
	private void UpdateTutorial02_01() {
		// Chains a second caption set once the first one closes.
		if (this.caption_window == null) {
			List<string> mes_list = new List<string>(){
				GvGStrings.tutorial_mes_03_00, 
				GvGStrings.tutorial_mes_03_01, 
			};
			this.OpenCaptionWindow(mes_list);

			this.step = STEP.TUTORIAL_02_02;
		}
	}

	// 攻撃スキル選択.
	private void UpdateTutorial02_02() {
		// The reverse of the first attack stage: the regular attack is disabled and the special
		// skill is enabled with one use, forcing the player to use it.
		if (this.caption_window == null) {
			this.attackSkillButton.isEnabled = true;

			SkillData skillRegular = this.CreateAttackRegularSkill(false);
			SkillData skillAttack = this.CreateAttackSkill(1, true);

			OwnStatus.charSkills.Clear();
			OwnStatus.charSkills.Add(skillRegular);
			OwnStatus.charSkills.Add(skillAttack);

			//フィンガー表示.
			this.finger_icon.SetActive(true);
			this.finger_icon.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
			this.SetFingerPosition(this.attackSkillButton.transform, new Vector3(0f, 40f, 0f));

			this.step = STEP.TUTORIAL_02_03;
		}
	}

	// 攻撃スキル選択.
	private void UpdateTutorial02_03() {
		// Selects the second grid entry, the special skill, and points at Use.
		if (this.attackSkillWindow.IsOpened())
		{
			GameObject skillGrid = GameObject.Find (UIManager.UIFRAME_PATH + "SkillWindowPanel(Clone)/ScrollPanel/Grid");
			Transform skillListObj = skillGrid.transform.GetChild (1); //二番目のスキルを選択。.
			attackSkillWindow.gameObject.SendMessage("OnClickSelectedSkill", skillListObj.gameObject);

			//フィンガー表示.
			this.finger_icon.SetActive(true);
			this.finger_icon.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
			this.SetFingerPosition(this.panelRootFrame.transform.Find("SkillWindowPanel(Clone)/status/Button_Use").transform, new Vector3(0f, 40f, 0f));

			this.step = STEP.TUTORIAL_02_04;
		}
	}

	private void UpdateTutorial02_04()
	{
		// Same wait as the first attack, without the combo reset.
		if (demo_step == DEMO_STEP.PERFORMANCE) {

			//フィンガー非表示.
			this.finger_icon.SetActive(false);

			attackSkillButton.isEnabled = false;

			this.step = STEP.TUTORIAL_02_05;
		}
	}

	private void UpdateTutorial02_05()
	{
		if (performanceManager.IsFinished()){
			normalDemo.Pause = false;
			this.demo_step = DEMO_STEP.DEMO;

			List<string> mes_list = new List<string>(){
				GvGStrings.tutorial_mes_04_00, 
				GvGStrings.tutorial_mes_04_01,
			};
			this.OpenCaptionWindow(mes_list);

			this.step = STEP.TUTORIAL_02_06;
		}
	}

	// その他敵全滅.
	private void UpdateTutorial02_06() {
		// Scripted wipe-out: every rival ship gets zero HP and is hidden, member HP is zeroed for
		// the unit counter, and the rival capital is left at 1 HP. Since CalcDamage returns at
		// least 135 (712 × 0.2 × 1 × 0.95), the next capital hit always has myFinish true.
		if (this.caption_window == null) {

			for (int i = 0; i < guildShipManager.rival_guild_ship.Count; i++) {
				GuildShipControl control =  guildShipManager.rival_guild_ship[i].GetComponent<GuildShipControl>();
				control.NowHP = 0;

				guildShipManager.rival_guild_ship[i].SetActive(false);
			}

			foreach (GvG.MemberStatus Status in GvGTutorialManager.FieldStatus.rivalMembers)
			{
				Status.hp = 0;		
			}

			this.unitCountManager.UpdateUnit (FieldStatus.ownMembers, FieldStatus.rivalMembers);

			GuildShipControl capital_control =  guildShipManager.rival_capital.GetComponent<GuildShipControl>();
			capital_control.NowHP = 1;

			this.capitalGaugeManager.SetHP (DefaultCapitalStatus.hp, capital_control.NowHP);

			blackoutAnimation = this.gameObject.AddComponent<BlackoutAnimation> ();
			blackoutAnimation.Init (rootAnchor, TutorialWindowZ);

			// Sets rival GP equal to own GP so the gauge shows an even split before the capital
			// attack.
			GvGTutorialManager.FieldStatus.rivalGP = GvGTutorialManager.FieldStatus.ownGP;
			this.gpGaugeManager.SetGP(GvGTutorialManager.FieldStatus.ownGP, GvGTutorialManager.FieldStatus.rivalGP);

			normalDemo.is_attack_pause = true;

			this.step = STEP.TUTORIAL_02_07;
		}
	}

	private void UpdateTutorial02_07() {
		// The captions wait until the blackout has finished.
		if (blackoutAnimation.isFinished == true) {
			List<string> mes_list = new List<string>(){
				GvGStrings.tutorial_mes_05_00, 
				GvGStrings.tutorial_mes_05_01,
			};
			this.OpenCaptionWindow(mes_list);

			this.step = STEP.TUTORIAL_03_01;
		}
	}

	// 攻撃解説.
	private void UpdateTutorial03_01() {
		// The special skill is given zero uses and disabled, so only the regular attack is
		// available. capital_attack_flag sends this attack to the rival capital and turns on the
		// GP transfer in OnClickUseSkill.
		if (this.caption_window == null) {
			this.attackSkillButton.isEnabled = true;

			SkillData skillRegular = this.CreateAttackRegularSkill(true);
			SkillData skillAttack = this.CreateAttackSkill(0, false);

			OwnStatus.charSkills.Clear();
			OwnStatus.charSkills.Add(skillRegular);
			OwnStatus.charSkills.Add(skillAttack);

			//フィンガー表示.
			this.finger_icon.SetActive(true);
			this.finger_icon.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
			this.SetFingerPosition(this.attackSkillButton.transform, new Vector3(0f, 40f, 0f));

			this.capital_attack_flag = true;

			this.step = STEP.TUTORIAL_03_02;
		}
	}

	// 攻撃スキル選択.
	private void UpdateTutorial03_02() {
		// Selects the regular attack, the first grid entry, for the capital attack.
		if (this.attackSkillWindow.IsOpened())
		{
			GameObject skillGrid = GameObject.Find (UIManager.UIFRAME_PATH + "SkillWindowPanel(Clone)/ScrollPanel/Grid");
			Transform skillListObj = skillGrid.transform.GetChild (0); //最初のスキルを選択。.

			attackSkillWindow.gameObject.SendMessage("OnClickSelectedSkill", skillListObj.gameObject);

			//フィンガー表示.
			this.finger_icon.SetActive(true);
			this.finger_icon.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
			this.SetFingerPosition(this.panelRootFrame.transform.Find("SkillWindowPanel(Clone)/status/Button_Use").transform, new Vector3(0f, 40f, 0f));

			this.step = STEP.TUTORIAL_03_03;
		}
	}

	private void UpdateTutorial03_03()
	{
		if (demo_step == DEMO_STEP.PERFORMANCE) {

			//フィンガー非表示.
			this.finger_icon.SetActive(false);

			attackSkillButton.isEnabled = false;

			this.step = STEP.TUTORIAL_03_04;
		}
	}

	private void UpdateTutorial03_04()
	{
		if (performanceManager.IsFinished()){
			normalDemo.Pause = false;
			this.demo_step = DEMO_STEP.DEMO;

			List<string> mes_list = new List<string>(){
				GvGStrings.tutorial_mes_06_00, 
				GvGStrings.tutorial_mes_06_01,
				GvGStrings.tutorial_mes_06_02,
				GvGStrings.tutorial_mes_06_03,
			};
			this.OpenCaptionWindow(mes_list);

			this.step = STEP.TUTORIAL_03_05;
		}
	}

	private void UpdateTutorial03_05()
	{
		if (this.caption_window == null) {
			List<string> mes_list = new List<string>(){
				GvGStrings.tutorial_mes_07_00, 
				GvGStrings.tutorial_mes_07_01,
			};
			this.OpenCaptionWindow(mes_list);

			this.step = STEP.TUTORIAL_03_06;
		}
	}

	private void UpdateTutorial03_06()
	{
		// After the final captions, the tutorial-end URL is stored and the scene changes to the
		// web view. step becomes END so nothing runs again.
		if (this.caption_window == null) {
			BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.GvGTutorialEndURL;
			TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW, false);
			this.step = STEP.END;
		}
	}

	// ==============================
	// Button events. 
	// ==============================
	private void OnClickShowAttackSkillButton(GameObject sender)
	{
		// Opens the window with the current skill list and TP, so only the skills enabled by the
		// current stage can be chosen.
		SoundManager.PlaySelectSound();
		attackSkillWindow.Open(GvGStrings.AttackSkillWindowTitle, GvGTutorialManager.OwnStatus.charSkills, GvGTutorialManager.OwnStatus.tp, false);
	}

	private void OnClickUseSkill(GameObject sender)
	{
		// The window closes first, then TP is deducted with no lower bound. A cost of 10 at full
		// TP 100 leaves 90.
		attackSkillWindow.Close();
		SoundManager.PlayDecideSound();

		GvGSkillUseButton button = sender.GetComponent<GvGSkillUseButton>();
		SkillData skillData = button.skillData;

		OwnStatus.tp -= skillData.tp;
		ownStatusGaugeManager.SetTP(OwnStatus.tp);

		GameObject selfObject = guildShipManager.GetMyGuildShipObjectByUserID(0);
		GameObject targetObject = null;
		// With the flag set, the target is the rival capital. Otherwise a rival ship is chosen at
		// random: Random.Range excludes its int maximum, so five rival members give IDs 10 to 14.
		if (this.capital_attack_flag) {
			targetObject = guildShipManager.rival_capital;
		} else {
			targetObject = guildShipManager.GetRivalGuildShipObjectByUserID (UnityEngine.Random.Range (10, 10 + FieldStatus.rivalMembers.Count));
		}

		int damageRate = GvGTutorialManager.AttackRegularSkill.damageRate;
		if (skillData.skillID == GvGTutorialManager.AttackSkill.skillID) {
			damageRate = GvGTutorialManager.AttackSkill.damageRate;
		}
		// Uses the combo count from before this attack; the increment follows below.
		int damage = CalcDamage(OwnStatus.offence, GvGTutorialManager.FieldStatus.comboCount, damageRate);
		GuildShipControl ctrl = targetObject.GetComponent<GuildShipControl>();
		// Compares against the ship's current HP. The actual HP loss happens later in
		// OnCallbackDispNumber, when the number is displayed.
		bool myFinish = (ctrl.NowHP <= damage)?true:false;

		this.performanceManager.StartAttackTuto(
			null, // FriendPerformanceNotice
			0, 
			OwnStatus.name,
			skillData.characterID,
			skillData.name, 
			skillData.effectID,
			damage, 
			selfObject,
			targetObject, 
			myFinish, 
			new PerformanceBase.CallbackAttackDispNumber(this.OnCallbackDispNumber)
		);

		// Example of a regular attack on a ship: damage 142 gives 407 GP. On the capital, a third
		// of the rival's GP is also moved, truncated, so rival GP 900 passes 300 to own GP.
		GvGTutorialManager.FieldStatus.comboCount++;
		long gotGP = CalcGotGP(damage, OwnStatus.hp);
		FieldStatus.ownGP += gotGP;
		if (this.capital_attack_flag) {
			long gotGP2 = (long)(FieldStatus.rivalGP/ 3.0f);
			FieldStatus.rivalGP -= gotGP2;
			FieldStatus.ownGP += gotGP2;
		}
		gpGaugeManager.SetGP(FieldStatus.ownGP, FieldStatus.rivalGP);

		ActionLogData actionLog = new ActionLogData();
		actionLog.dateTime = DateTime.Now;
		actionLog.userID = OwnStatus.userID;
		actionLog.userName = OwnStatus.name;
		actionLog.isOwnGuildLog = true;
		// Log ids are 1 for the regular attack, 2 for the special skill and 3 for the capital
		// attack, each with its placeholders filled in.
		if (!this.capital_attack_flag) {
			if (skillData.skillID == GvGTutorialManager.AttackRegularSkill.skillID)
			{
				actionLog.id = 1;
				actionLog.message = GvGStrings.TutorialRegularAttackLog.Replace("{DAMAGE}", damage.ToString()).Replace("{GP}", gotGP.ToString());
			}
			else
			{
				actionLog.id = 2;
				actionLog.message = GvGStrings.TutorialAttackSkillLog.Replace("{LEVEL}", skillData.skillLevel.ToString()).Replace("{DAMAGE}", damage.ToString()).Replace("{GP}", gotGP.ToString());
			}
		} else {
			actionLog.id = 3;
			actionLog.message = GvGStrings.TutorialAttackToKingLog.Replace("{DAMAGE}", damage.ToString())
				.Replace("{GP}", gotGP.ToString());
		}
		this.chatAndActionLogController.AddActionLog(actionLog);

		// Pausing the demo and setting PERFORMANCE is the signal the current waiting stage picks
		// up on the next frame.
		normalDemo.Pause = true;
		this.demo_step = DEMO_STEP.PERFORMANCE;
	}

	// ==============================
	// Logics.
	// ==============================
	private void OnCallbackDispNumber(PerformanceBase.PerformanceType type, int index, GameObject shipObject, int disp_number, bool isMyUserAction, List<bool> list = null)
	{
		// Called by the performance for each displayed damage number, and subtracts that number
		// from the ship's HP. Only the rival capital gets the icon damage effect, plus the crush
		// belt once its HP reaches zero or below.
		GuildShipControl control = shipObject.GetComponent<GuildShipControl>();
		control.NowHP -= disp_number;

		if (guildShipManager.IsRivalCapital(shipObject))
		{
			CapitalIconEffect.instance.PlayDamage(1);

			if (control.NowHP <= 0)
			{
				BeltEffect beltEffect = this.gameObject.AddComponent<BeltEffect>();
				beltEffect.Init(BeltEffect.TYPE.RIVAL_CAPITAL_CRUSH, frontPanel);
			}
		}
	}
	//========================
	//Parameter creations. 
	//========================
	private List<GvG.MemberStatus> CreateGuildMembers(int startUserID)
	{
		// Builds five members with consecutive IDs from startUserID, each copying OwnStatus
		// values. For example, 10 gives users User10 to User14.
		List<GvG.MemberStatus> memberStatusList = new List<GvG.MemberStatus>();
		for (int i = startUserID; i < startUserID + 5; i++)
		{
			GvG.MemberStatus memberStatus = new GvG.MemberStatus();
			memberStatus.userID = i;
			memberStatus.userName = "User" + i;
			memberStatus.hp = OwnStatus.hp;
			memberStatus.maxHP = OwnStatus.maxHP;
			memberStatus.tp = OwnStatus.tp;
			memberStatus.maxTP = OwnStatus.maxTP;
			memberStatus.leaderID = OwnStatus.leaderID;
			memberStatus.role = GuildStatus.REGULAR_ROLE_ID;
			memberStatus.entry = 0;
			memberStatus.online = 0;
			memberStatus.gp = 0;
			memberStatus.offense = OwnStatus.offence;
			memberStatus.increaseOffense = 0;
			memberStatus.killNum = 0;
			memberStatus.charAttackSkills = new List<SkillData>();
			memberStatus.charSupportSkills = new List<SkillData>();
			memberStatus.shipSkills = new List<SkillData>();
			memberStatus.items = new List<ItemData>();
			memberStatus.twitterCalled = 0;
			memberStatus.stunRestTime = 0;
			memberStatusList.Add(memberStatus);
		}
		return memberStatusList;
	}

	private GvG.CapitalStatus CreateCapitalStatus(long hp, long maxHP)
	{
		GvG.CapitalStatus capitalStatus = new GvG.CapitalStatus();
		capitalStatus.hp = hp;
		capitalStatus.maxHP = maxHP;
		return capitalStatus;
	}

	private SkillData CreateAttackRegularSkill(bool enabled)
	{
		// maxUseNum is int.MaxValue, so the regular attack never runs out. Only the enabled
		// argument controls whether it can be chosen.
		SkillData skillData = new SkillData();
		skillData.characterID = GvGTutorialManager.AttackRegularSkill.characterID;
		skillData.skillID = GvGTutorialManager.AttackRegularSkill.skillID;
		skillData.name = GvGTutorialManager.AttackRegularSkill.name;
		skillData.description = GvGTutorialManager.AttackRegularSkill.description;
		skillData.element = GvGTutorialManager.AttackRegularSkill.element;
		skillData.skillLevel = GvGTutorialManager.AttackRegularSkill.level;
		skillData.tp = GvGTutorialManager.AttackRegularSkill.tp;
		skillData.effectID = GvGTutorialManager.AttackRegularSkill.effectID;
		skillData.iconID = GvGTutorialManager.AttackRegularSkill.iconID;
		skillData.useNum = 0;
		skillData.maxUseNum = int.MaxValue;
		skillData.enabled = enabled;
		return skillData;
	}

	private SkillData CreateAttackSkill(int maxUseNum, bool enabled)
	{
		// The caller sets the remaining uses: 1 in the first two attack stages and 0 in the
		// capital stage.
		SkillData skillData = new SkillData();
		skillData.characterID = GvGTutorialManager.AttackSkill.characterID;
		skillData.skillID = GvGTutorialManager.AttackSkill.skillID;
		skillData.name = GvGTutorialManager.AttackSkill.name;
		skillData.description = GvGTutorialManager.AttackSkill.description;
		skillData.element = GvGTutorialManager.AttackSkill.element;
		skillData.skillLevel = GvGTutorialManager.AttackSkill.level;
		skillData.tp = GvGTutorialManager.AttackSkill.tp;
		skillData.effectID = GvGTutorialManager.AttackSkill.effectID;
		skillData.iconID = GvGTutorialManager.AttackSkill.iconID;
		skillData.useNum = 0;
		skillData.maxUseNum = maxUseNum;
		skillData.enabled = enabled;
		return skillData;
	}

	private int CalcDamage(long offence, int comboCount, int damageRate)
	{
		// offence 712 gives 142.4. The combo count is raised to the power 0.2, with values of zero
		// or below clamped to 1 so the result is never zero.
		float baseDamage = offence * 0.2f;
		if (comboCount <= 0)
		{
			comboCount = 1;
		}
		float comboRate = Mathf.Pow(comboCount * 1f, 0.2f);
		// Random.Range with ints returns 95 to 104, so the factor is 0.95 to 1.04. Example: combo
		// 1, factor 1.00, rate 250 gives (int)(142.4 × 2.5) = 356, and combo 2 at rate 100 gives
		// about 163.
		float random = UnityEngine.Random.Range(95, 105) / 100f;
		return (int)(baseDamage * 1f * comboRate * random * (damageRate / 100f));
	}

	private long CalcGotGP(float damage, float hp)
	{
		// Takes the fractional part of damage/hp times 2000, plus damage/5. With damage 142 and hp
		// 749: 0.1896 × 2000 = 379.2, plus 28.4, giving 407. Damage 356 gives 950.6 + 71.2, giving
		// 1021.
		return (long)((damage / hp % 1f) * 2000f + damage / 5f);
	}

	private void OpenCaptionWindow(List<string> mes_list)
	{
		// A new CaptionWindow component is added for each set of captions. The field is set before
		// Open, so the waiting stages see it as non-null immediately.
		CaptionWindow window = gameObject.AddComponent<CaptionWindow>();
		caption_window = window;
		window.Open(mes_list.ToArray(), new MessageWindow.CallbackButton(this.CallbackNext), new MessageWindow.CallbackButton(this.CallbackClose), 850f, 200f);
	}

	private void CallbackNext()
	{
		DebugUtils.Log("next");
	}

	private void CallbackClose()
	{
		DebugUtils.Log("close");

		// Destroys the window component and clears the field, which releases whichever stage is
		// waiting on caption_window == null.
		GameObject.Destroy(this.caption_window);
		this.caption_window = null;
	}

	private void SetFingerPosition(Transform targetTransform, Vector3 offset)
	{
		// Copies the target's world position, then adds the offset in the finger's parent-local
		// space, so 40 lifts it above the button in fingerPanel units.
		finger_icon.transform.position = targetTransform.position;
		finger_icon.transform.localPosition += offset;
	}
}
