using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GvG;

/// <summary>
/// Drives one guild battle scene. It holds the single GvGFieldStatus built from server results and
/// pushes it into the gauges, ships, logs and truce steps. It also forwards player actions to
/// GvGNetworkManager.
/// </summary>
public class GvGManager : MonoBehaviour {
	// 管理系.
	private GvGInitializer gvgInitializer;
	private SkyManager skyManager;
	private GvGNetworkManager gvgNetworkManager;
	private GvGPerformanceManager performanceManager;
	[HideInInspector]
	public GvGUIManager uiManager;
	private GvGTruceManager truceManager;

	// フィールド状態.
	public GvGFieldStatus fieldStatus;

	// 見た目用の自動GP追加分
	public long ownAutoGP;
	public long rivalAutoGP;

	// 総力VSか否か
	public bool isTotalWar = false;

	// 攻撃（？）エフェクト
	private GameObject skill_effect = null;
	GvGAwakeSkillWindow m_gvgAwakeSkillWindow;
	private SystemTimer			m_systemTimer = null;			// システムタイマー

	// ComboCountManagerから移動させたもの
	private int gve_chara_id;
	private UnityEngine.Object gve_boss_skill_effect_obj;
	private Texture2D gve_boss_texture = null;

	public static bool m_bCameraOnce = false;

	public static GvGManager instance {
		get;
		private set;
	}

	public GuildShipManager guildShipManager {
		get;
		private set;
	}
	public GvGSkillManager skillManager {
		get;
		private set;
	}
	public GvGItemManager itemManager {
		get;
		private set;
	}

	// 自分のステータス.
	public MemberStatus ownStatus {
		get;
		private set;
	}

	// 現在のステップ.
	public STEP step {
		get;
		private set;
	}
	public enum STEP {
		INIT,
		DEMO,
		PERFORMANCE,
		WAITING_START_TRUCE,
		LOADING_DATA_TRUCE,
		LOADING_INIT_TRUCE,
		TRUCE,
		END,
	}

	// 総力戦開始フラグ
	private bool m_bInitTotalWar;

	/// <summary>
	/// 休戦アニメーションを再生中かどうか.
	/// </summary>
	/// <value><c>true</c> if animating; otherwise, <c>false</c>.</value>
	public bool isStartTruceAnimating = false;

	// アクセス時間.
	public DateTime accessTime;

	/// <summary>
	/// Set in Awake so that components added in Start, and network callbacks, can reach instance
	/// before Start finishes.
	/// </summary>
	void Awake() {
		instance = this;
	}

	// Use this for initialization
	void Start() {
		// Keeps the screen on during the battle. OnDestroy restores the system setting.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		m_bInitTotalWar = false;

		// Clears shared quest area data so nothing from an earlier quest leaks into this scene.
		BaseSingleton<GameWork>.Instance.quest_battle_work.area_info.clear();

		// 名前の変更は抑制したい
		gameObject.AddComponent<PoolManager>();
		gameObject.AddComponent<EffectManager>();
		gameObject.AddComponent<AnimationManager>();
		gameObject.AddComponent<CapitalIconEffect>();
		gameObject.AddComponent<GuildCameraManager>();
		gameObject.AddComponent<AttackObjectManager>();
		gameObject.AddComponent<SpriteAnimationManager>();
		uiManager = gameObject.AddComponent<GvGUIManager>();
		itemManager = gameObject.AddComponent<GvGItemManager>();
		skillManager = gameObject.AddComponent<GvGSkillManager>();
		truceManager = gameObject.AddComponent<GvGTruceManager>();

		gvgInitializer = gameObject.AddComponent<GvGInitializer>();

		guildShipManager = gameObject.AddComponent<GuildShipManager>();
		performanceManager = gameObject.AddComponent<GvGPerformanceManager>();

		m_gvgAwakeSkillWindow = gameObject.AddComponent<GvGAwakeSkillWindow>();

		// システムタイマー
		m_systemTimer = gameObject.AddComponent<SystemTimer>();

		AttackObject.IgnoreCollisionLayer();

		// Without the network, ships come from dummy data and no join is sent. In that case
		// fieldStatus stays null and every result handler is never called.
		if (DebugConfig.GuildBattleSetting.is_valid_network == true) {
			// ソケットの初期化.
			gvgNetworkManager = GvGNetworkManager.instance;
			gvgNetworkManager.ConnectionFailed += OnConnectionFailed;
			gvgNetworkManager.BattleJoinResultReceived += OnBattleJoinResultReceived;
			gvgNetworkManager.BattleJoinFeedReceived += OnBattleJoinFeedReceived;
			gvgNetworkManager.SkillExeResultReceived += OnSkillExeResultReceived;
			gvgNetworkManager.AwakeSkillExeResultReceived += OnAwakeSkillExeResultReceived;
			gvgNetworkManager.ItemUseResultReceived += OnItemUseResultReceived;
			gvgNetworkManager.SNSUseResultReceived += OnSNSUseResultReceived;
			gvgNetworkManager.BBSPostResultReceived += OnBBSPostResultReceived;
			gvgNetworkManager.BBSGetResultReceived += OnBBSGetResultReceived;
			gvgNetworkManager.LogGetResultReceived += OnLogGetResultReceived;
			gvgNetworkManager.WakeUpResultReceived += OnWakeUpResultReceived;
			gvgNetworkManager.BattleFieldStatusGetResultReceived += OnBattleFieldStatusGetResultReceived;
			gvgNetworkManager.MaintenanceFeedReceived += OnMaintenanceFeedReceived;
			gvgNetworkManager.NewNPCStatusReceived += OnNewNPCStatusReceived;

			// バトル参加を呼ぶ.
			EmitBattleJoin();
		} else {
			guildShipManager.DummyShipData();
			guildShipManager.LoadStart();
		}
		SetStep(STEP.INIT);
	}

	void OnDestroy() {
		// GvGNetworkManager is a shared instance, so every handler added in Start is removed here.
		// Otherwise later messages would call into a destroyed object.
		if (gvgNetworkManager != null) {
			gvgNetworkManager.ConnectionFailed -= OnConnectionFailed;
			gvgNetworkManager.BattleJoinResultReceived -= OnBattleJoinResultReceived;
			gvgNetworkManager.BattleJoinFeedReceived -= OnBattleJoinFeedReceived;
			gvgNetworkManager.SkillExeResultReceived -= OnSkillExeResultReceived;
			gvgNetworkManager.AwakeSkillExeResultReceived -= OnAwakeSkillExeResultReceived;
			gvgNetworkManager.ItemUseResultReceived -= OnItemUseResultReceived;
			gvgNetworkManager.SNSUseResultReceived -= OnSNSUseResultReceived;
			gvgNetworkManager.BBSPostResultReceived -= OnBBSPostResultReceived;
			gvgNetworkManager.BBSGetResultReceived -= OnBBSGetResultReceived;
			gvgNetworkManager.LogGetResultReceived -= OnLogGetResultReceived;
			gvgNetworkManager.WakeUpResultReceived -= OnWakeUpResultReceived;
			gvgNetworkManager.BattleFieldStatusGetResultReceived -= OnBattleFieldStatusGetResultReceived;
			gvgNetworkManager.MaintenanceFeedReceived -= OnMaintenanceFeedReceived;
			gvgNetworkManager.NewNPCStatusReceived -= OnNewNPCStatusReceived;
			gvgNetworkManager.Close();
		}
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	// 接続失敗
	private void OnConnectionFailed(object sender, EventArgs e) {
		// Starts the loading panel if it is not already running, so TimeOut always has a running
		// panel to act on.
		if (uiManager.nowLoadingWindowPanel.IsAnimating()) {
			// 再入場ボタンを活性にする
		} else {
			uiManager.nowLoadingWindowPanel.StartAnimating();
		}
		uiManager.nowLoadingWindowPanel.TimeOut();
	}

	/// <summary>
	/// Emits the battle join.
	/// </summary>
	public void EmitBattleJoin() {
		if (gvgNetworkManager != null) {
			uiManager.nowLoadingWindowPanel.StartAnimating();
			gvgNetworkManager.EmitBattleJoin();
		}
	}

	// バトル参加の返答.
	private void OnBattleJoinResultReceived(object sender, BattleJoinResultEventArgs e) {
		// fieldStatus is only set by a join result, so a second join result during a live session
		// is shown as an error and dropped. ReConnectBattle clears fieldStatus first so that the
		// rejoin result is accepted.
		if (fieldStatus != null) {
			// 2回目は無視
			uiManager.ShowErrorOKCloseMessageWindow("通信エラーが発生しました。\n通信状況をご確認下さい。\n\n(CODE:KTS-CW1001)");
			return;
		}

		// 通信エラー
		if (ShowErrorMessageWindow(e.result.result, 10, GvGStrings.SocketIOError + "\n(" + e.result.message + ")")) {
			return;
		}

		BattleJoinResult result = e.result;

		// 休戦中のカウントダウン用
		uiManager.restTimeController.StopRevivalCountDown();
		uiManager.truceTimeController.StopTruceCountTime();

		// システム時間
		this.m_systemTimer.SetSystemTimer(result.serverTime);

		// 総力戦フラグ
		isTotalWar = result.isTotalWar != 0 ? true : false;

		// 総力戦開始時の処理
		if (isTotalWar) {
			// 一回だけ通します.
			if (!m_bInitTotalWar) {
				// The guard makes the boss effect, the total-war UI and the gauges start only once
				// per scene, even when a join result arrives again after a reconnect.
				m_bInitTotalWar = true;
				InitBossSkillEffect(result.bossCharacterId);

				uiManager.InitTotalWarUI();
				uiManager.gvePointManager.SetCount(result.gveTotalPt);
				uiManager.gveRankManager.SetCount(result.npcRank);
				GPGaugeManager.instance.InitTotalWarUI();
			}
		}

		// フィールド情報.
		fieldStatus = new GvGFieldStatus(result);

		// サウンドチェック
		string bgmName = fieldStatus.bgm == null ? "bgm_4000" : fieldStatus.bgm;
		// When the field has no bgm name, "bgm_4000" is played.
		SoundManager.PlayBgm(bgmName);

		// 城情報.
		uiManager.ownGuildNameLabel.text = fieldStatus.ownGuildStatus.guildName;
		uiManager.rivalGuildNameLabel.text = fieldStatus.rivalGuildStatus.guildName;

		// GP
		uiManager.gpGaugeManager.SetGP(fieldStatus.ownGuildStatus.gp + this.ownAutoGP, fieldStatus.rivalGuildStatus.gp + this.rivalAutoGP);
		// 時間系
		uiManager.gvgRemainingTimer.StartTimer(fieldStatus.matchBeginTime, fieldStatus.matchEndTime, accessTime);
		// ヘルプの数字
		uiManager.unitCountManager.Init(
			fieldStatus.GetGuildStatus(GvGFieldStatus.GuildType.Own).GetRegularMembers(),
			fieldStatus.GetGuildStatus(GvGFieldStatus.GuildType.Rival).GetRegularMembers(),
			result.userID
		);
		// Capital
		uiManager.capitalGaugeManager.SetMaxHP(fieldStatus.ownGuildStatus.capitalStatus.maxHP, fieldStatus.rivalGuildStatus.capitalStatus.maxHP);
		// The max HP values are set first, so the HP values below are shown against the new
		// maxima.
		uiManager.capitalGaugeManager.SetHP(fieldStatus.ownGuildStatus.capitalStatus.hp, fieldStatus.rivalGuildStatus.capitalStatus.hp);
		uiManager.capitalGaugeManager.SetAccessTime(accessTime);
		uiManager.capitalGaugeManager.SetIconStatus(fieldStatus.ui_icon_own, fieldStatus.ui_icon_rival);

		// Awaking
		uiManager.ownStatusGaugeManager.SetAccessTime(accessTime);
		uiManager.ownStatusGaugeManager.SetIconStatus(result.ownUserStatus.ui_icon);
		// 目覚めウィンドウの刷新
		m_gvgAwakeSkillWindow.SetAccessTime(accessTime);

		// 自分のステータス.
		ownStatus = new MemberStatus(result.userID, result.userName, result.ownUserStatus, result.userItems, result.ownShipData, MemberStatus.MemberStatusUpdateType.Own);
		uiManager.ownStatusGaugeManager.SetMaxHP(ownStatus.maxHP);
		uiManager.ownStatusGaugeManager.SetMaxTP(ownStatus.maxTP);
		uiManager.ownStatusGaugeManager.SetHP(ownStatus.hp);
		uiManager.ownStatusGaugeManager.SetTP(ownStatus.tp);
		uiManager.UpdateAwakeSkillButton();

		// 初回ログイン演出
		if (GvGManager.instance.ownStatus.firstLogin == 1) {
			// Only runs when firstLogin is 1. FindObjectsOfTypeAll also finds inactive objects,
			// and the code assumes at least one GvGStartEffect exists; an empty array throws here.
			GvGStartEffect startEffect = Resources.FindObjectsOfTypeAll<GvGStartEffect>()[0];
			startEffect.gameObject.SetActive(true);
			startEffect.OwnGuildName = fieldStatus.ownGuildStatus.guildName;
			startEffect.RivalGuildName = fieldStatus.rivalGuildStatus.guildName;
		}

		// コンボ
		uiManager.comboCountManager.SetCount(ownStatus.role, fieldStatus.ownGuildStatus.attackComboStatus, fieldStatus.ownGuildStatus.supportComboStatus);
		// The chain bonus is applied only when the field's own guild matches the guild ID in the
		// result.
		if (fieldStatus.ownGuildStatus.guildID == result.ownGuildID) {
			uiManager.comboCountManager.SetChainComboBonus(result.comboBonus);
		}

		// The first join loads the ship models. Later joins, after a reconnect or for total war,
		// keep the loaded models and only reset their data.
		if (!guildShipManager.IsModelLoaded()) {
			// 船情報をセットする.
			guildShipManager.SetShipData(fieldStatus);
			BaseSingleton<GameWork>.Instance.my_ship_info.ShipName    = "ship000";
			BaseSingleton<GameWork>.Instance.my_ship_info = result.ownShipData.UpdateBattleShipInfo(BaseSingleton<GameWork>.Instance.my_ship_info);
			BaseSingleton<GameWork>.Instance.my_ship_info.now_hp = (int)result.ownShipData.HP;
			BaseSingleton<GameWork>.Instance.my_ship_info.max_hp = (int)result.ownShipData.HP;

			guildShipManager.LoadStart();
		} else {
			GvGFieldStatus fieldStatusNothing = new GvGFieldStatus(result);

			// 総力戦用に中身を調整する
			guildShipManager.ReSetShipData(fieldStatusNothing);
			// During the truce waiting and loading steps the ship objects are kept as they are, so
			// objReset only runs outside those steps.
			if (step != STEP.TRUCE && step != STEP.WAITING_START_TRUCE && step != STEP.LOADING_DATA_TRUCE) {
				guildShipManager.objReset();
			}

			// モードにあわせた活性状態に
			this.guildShipManager.setDefData(this.fieldStatus);
		}

		// 空
		if (skyManager == null) {
			skyManager = gameObject.AddComponent<SkyManager>();
		}

		// 総力戦用の空にする
		if (isTotalWar) {
			skyManager.InitTotalWarSky();
		}

		// skyID counts from 1 and 0 means no change. SetSkyFromID takes a 0-based index, so skyID
		// 3 becomes index 2.
		if (result.skyID > 0) {
			skyManager.SetSkyFromID(result.skyID - 1, result.skyAnimType);
		}

		// Truce takes priority. A sunk or stunned player who joins during a truce does not get a
		// revival countdown here.
		if (this.fieldStatus.truceInfoData != null && this.fieldStatus.truceInfoData.isTruce && 0 < this.fieldStatus.truceInfoData.restTruceTime) {
			// 休戦中
			this.truceManager.WaitingStartTruce(this.uiManager, false);
		} else {
			// 沈没中
			if (this.ownStatus.hp <= 0 || 0 < this.ownStatus.stunRestTime) {
				StartOwnShipCrashTime();
			}
		}

		// メンバー情報.
		uiManager.fieldStatusWindow.SetMyID(result.userID);
		uiManager.fieldStatusWindow.UpdateMemberStatus(fieldStatus);

		// 目覚めスキル:ゲージ、表示タイミング判定用
		if (result.ownGuildJson != null) {
			if (result.ownGuildJson.awakeingSkillReady != null) {
				MemberStatus actionMember = fieldStatus.GetMemberStatusByUserID(result.ownGuildJson.awakeingSkillReady.userID);
				ActionLogData log = new ActionLogData(result.ownGuildJson.awakeingSkillReady, actionMember);
				log.isOwnGuildLog = true;
				uiManager.chatAndActionLogController.AddActionLog(log);
			}

			if (m_gvgAwakeSkillWindow != null) {
				m_gvgAwakeSkillWindow.SetAwakeSkillResult(result.ownGuildJson.awakeingSkillReady, result.ownGuildJson.awakeingSkillEffected);
			}
		}
		if (result.rivalGuildJson != null) {
			if (result.rivalGuildJson.awakeingSkillReady != null) {
				MemberStatus actionMember = fieldStatus.GetMemberStatusByUserID(result.rivalGuildJson.awakeingSkillReady.userID);
				ActionLogData log = new ActionLogData(result.rivalGuildJson.awakeingSkillReady, actionMember);
				log.isOwnGuildLog = false;
				uiManager.chatAndActionLogController.AddActionLog(log);
			}

			if (m_gvgAwakeSkillWindow != null) {
				m_gvgAwakeSkillWindow.SetAwakeSkillResult(result.rivalGuildJson.awakeingSkillReady, result.rivalGuildJson.awakeingSkillEffected);
			}
		}
	}

	// フィールドステータスのUpdateをUIManagerごしに
	public void UpdateFieldStatus() {
		uiManager.fieldStatusWindow.UpdateMemberStatus(this.fieldStatus);
	}

	// 1.5秒ごとの通知.
	private void OnBattleJoinFeedReceived(object sender, BattleJoinFeedEventArgs e) {
		// Keys are user IDs. A key of -1 ends the whole handler, which skips any later entries and
		// the window update for this feed.
		foreach (KeyValuePair<int, UserStatusJson> entry in e.result.userStatus) {
			UserStatusJson userStatus = entry.Value;
			if (entry.Key == -1) {
				// 利用していないソースと判断.
				return;
			}
			// The lookup is used without a null check, so every key other than -1 must be a member
			// of the current fieldStatus.
			MemberStatus member = fieldStatus.GetMemberStatusByUserID(entry.Key);
			member.online = userStatus.online;
		}
		uiManager.fieldStatusWindow.UpdateMemberStatus(fieldStatus);
	}

	// スキル発動をサーバに伝える.
	public void EmitSkillExe(int characterID, int skillID) {
		if (gvgNetworkManager != null) {
			uiManager.nowLoadingWindowPanel.StartAnimating();
			gvgNetworkManager.EmitSkillExe(characterID, skillID);
		}
	}

	// スキルの結果.
	private void OnSkillExeResultReceived(object sender, SkillExeResultEventArgs e) {
		DebugUtils.Log("OnSkillExeResultReceived");

		// Results that arrive before the join result are dropped without stopping the loading
		// panel.
		if (fieldStatus == null) { // 本来はreturnは致命的なレベル.
			return;
		}
		// エラー.
		if (ShowErrorMessageWindow(e.result.result, e.result.type, e.result.message)) {
			uiManager.nowLoadingWindowPanel.StopAnimating();
			return;
		}
		SkillExeResult result = e.result;

		// Skill results are broadcast for every user, but the loading panel belongs only to this
		// player's own request.
		if (result.userID == ownStatus.userID) {
			uiManager.nowLoadingWindowPanel.StopAnimating();
		}

		// 総力戦の****Pt
		if (result.ownGuildID == fieldStatus.ownGuildStatus.guildID && isTotalWar) {
			uiManager.gvePointManager.SetCount(result.gveTotalPt);
		}

		// ログ.
		ActionLogData log = result.actionLogData;
		if (log != null) {
			log.isOwnGuildLog = result.ownGuildID == fieldStatus.ownGuildStatus.guildID;
			uiManager.chatAndActionLogController.AddActionLog(log);
		}

		// フィールド情報.
		fieldStatus = new GvGFieldStatus(result, fieldStatus);

		// GP
		uiManager.gpGaugeManager.SetGP(fieldStatus.ownGuildStatus.gp + this.ownAutoGP, fieldStatus.rivalGuildStatus.gp + this.rivalAutoGP);
		// コンボ
		uiManager.comboCountManager.SetCount(ownStatus.role, fieldStatus.ownGuildStatus.attackComboStatus, fieldStatus.ownGuildStatus.supportComboStatus);
		// Capital Icon
		uiManager.capitalGaugeManager.SetIconStatus(fieldStatus.ui_icon_own, fieldStatus.ui_icon_rival);
		// 自分のアイコン
		SkillEffectInfo ui_icon_own_skilled = null;
		if (result.ownUserStatus != null && result.ownUserStatus.ui_icon != null) {
			ui_icon_own_skilled = result.ownUserStatus.ui_icon;
		}
		uiManager.ownStatusGaugeManager.SetIconStatus(ui_icon_own_skilled);

		// コンボチェイン
		if (result.ownGuildID == fieldStatus.ownGuildStatus.guildID) {
			uiManager.comboCountManager.SetChainComboBonus(result.comboBonus);
		}

		// ヘルプの数字
		uiManager.unitCountManager.UpdateUnit(fieldStatus.GetGuildStatus(GvGFieldStatus.GuildType.Own).GetRegularMembers(), fieldStatus.GetGuildStatus(GvGFieldStatus.GuildType.Rival).GetRegularMembers());

		// isTruceStart is only set in the branch for other users' skills, so this player's own
		// skill never starts a truce here.
		bool isTruceStart = false; // 休戦開始フラグ

		bool is_cut_in_display = false; // カットイン表示を行うかどうか

		// 自分のステータス.
		if (result.userID == ownStatus.userID) { // 自分がスキルを発動した場合.
			ownStatus.UpdateUserStatus(result.ownUserStatus, MemberStatus.MemberStatusUpdateType.Own);
			uiManager.ownStatusGaugeManager.SetMaxHP(ownStatus.maxHP);
			uiManager.ownStatusGaugeManager.SetTP(ownStatus.tp);
			uiManager.ownStatusGaugeManager.SetHP(ownStatus.hp);
		}
		else { // 自分がスキルを発動した人，自分が攻撃を受けた場合
			// After another user's skill, this player's gauges are read from the rebuilt
			// fieldStatus, not from result.ownUserStatus.
			MemberStatus ownMemberStatus = fieldStatus.GetMemberStatusByUserID(ownStatus.userID);
			if (ownMemberStatus != null) {
				uiManager.ownStatusGaugeManager.SetMaxHP(ownMemberStatus.maxHP);
				uiManager.ownStatusGaugeManager.SetTP(ownMemberStatus.tp);
				uiManager.ownStatusGaugeManager.SetHP(ownMemberStatus.hp);
			}
			ownStatus.UpdateUserStatus(ownMemberStatus, MemberStatus.MemberStatusUpdateType.Rival);

			// 回復スキルなども持っているためHPは自動で設定
			uiManager.ownStatusGaugeManager.SetTP(ownMemberStatus.tp);

			// 休戦時間
			if (fieldStatus.truceInfoData != null && fieldStatus.truceInfoData.isTruce && 0 < fieldStatus.truceInfoData.restTruceTime
				&& step != STEP.TRUCE && step != STEP.WAITING_START_TRUCE) { // 休戦だった場合の処理
				// This is skipped when the step is already a truce step, so entering a truce is
				// triggered only once.
				isTruceStart = true;
			}
		}
		
		uiManager.UpdateAwakeSkillButton(); // 覚醒スキルボタないのアクティブをうまくやる
		// フィールドステータス.
		uiManager.fieldStatusWindow.UpdateMemberStatus(fieldStatus);
		// 船
		guildShipManager.UpdateShipHp(fieldStatus);

		// 完了の通知がくる前に演出を入れたりするタイプ
		if (GuildCameraManager.Instance.normalDemo != null) {

			// 総力戦個別演出
			if (this.isTotalWar && result.cutInFlag != 0) {
				// Either cut-in suppresses the normal skill motion below. That motion also needs
				// the ship to be finished.
				is_cut_in_display = true;
				// ボスのスキル演出を表示する
				this.EmitBossSkillEffect(result.skillExeResultJson.name);

				// HP is refreshed from ownStatus so that the gauge matches the value after the
				// boss hit.
				uiManager.ownStatusGaugeManager.SetHP(ownStatus.hp);
			}
			// 覚醒（Awaking：全体演出）
			if (result.skillExeResultJson.isAwakeSkill != 0) {
				is_cut_in_display = true;
				m_gvgAwakeSkillWindow.ExecAwakeSkill(result);
			}

			// マストが倒れている演出をしていない場合.
			if (guildShipManager.IsFinish() && is_cut_in_display == false) {
				skillManager.StartSkillMotion(e, performanceManager, uiManager);
			}
		}

		// 休戦に入ったらはじく
		if (isTruceStart == true) {
			// Returns before the crash check, so no revival countdown starts while the truce
			// begins.
			this.SetStep(GvGManager.STEP.WAITING_START_TRUCE);
			return;
		}

		// 休戦中にコマンドを発動した場合除く
		if (ownStatus != null && ownStatus.hp <= 0 && !isTruceStart) {
			// isTruceStart is always false at this point, because the true case returned above.
			StartOwnShipCrashTime();
		}
	}

	// 覚醒スキル発動
	public void EmitAwakeSkillExe(int characterID, int skillID, int skillLV) {
		if (gvgNetworkManager != null) {
			uiManager.nowLoadingWindowPanel.StartAnimating();
			gvgNetworkManager.EmitAwakeSkillExe(characterID, skillID, skillLV);
		}
	}

	// 覚醒スキルの結果.
	private void OnAwakeSkillExeResultReceived(object sender, AwakeSkillExeResultEventArgs e) {
		DebugUtils.Log("OnAwakeSkillExeResultReceived");

		if (fieldStatus == null) { // 本来はreturnは致命的なレベル.
			return;
		}
		// エラー.
		if (ShowErrorMessageWindow(e.result.result, e.result.type, e.result.message)) {
			uiManager.nowLoadingWindowPanel.StopAnimating();
			return;
		}
		AwakeSkillExeResult result = e.result;

		if (result.userID == ownStatus.userID) {
			uiManager.nowLoadingWindowPanel.StopAnimating();
		}

		// ログ.
		MemberStatus memberStatus = fieldStatus.GetMemberStatusByUserID(result.userID);
		ActionLogData log = new ActionLogData(result, memberStatus);
		log.isOwnGuildLog = result.guildID == fieldStatus.ownGuildStatus.guildID;
		uiManager.chatAndActionLogController.AddActionLog(log);

		if (m_gvgAwakeSkillWindow != null) {
			m_gvgAwakeSkillWindow.SetAwakeSkillResult(result);
		}
	}

	// アイテム使用をサーバに伝える.
	public void EmitUseItem(int itemID) {
		// サーバとの通信ができたら許可する
		if (gvgNetworkManager != null) {
			// 特別調整：休戦中であれば使えないようにしておく
			if (GvGManager.instance.step == GvGManager.STEP.TRUCE) {
				uiManager.ShowErrorOKCloseMessageWindow("休戦時間中です");
				return;
			}

			uiManager.nowLoadingWindowPanel.StartAnimating();
			gvgNetworkManager.EmitUseItem(itemID);
		}
	}

	// アイテムの結果.
	private void OnItemUseResultReceived(object sender, ItemUseResultEventArgs e) {
		DebugUtils.Log("OnItemUseResultReceived");

		if (fieldStatus == null) { // 本来はreturnは致命的なレベル.
			return;
		}
		// エラー
		if (ShowErrorMessageWindow(e.result.result, e.result.type, e.result.message)) {
			uiManager.nowLoadingWindowPanel.StopAnimating();
			return;
		}
		// After the error check, item results for other users are ignored, so only this player's
		// TP and stock change.
		if (e.result.userID != ownStatus.userID) {
			return;
		}
		uiManager.nowLoadingWindowPanel.StopAnimating();

		ItemUseResult result = e.result;

		// TP変更.
		long newTP = result.tp;
		// The difference is the new TP minus the old TP, so spending gives a negative value. For
		// example, 100 to 70 gives -30, which is passed to the motion.
		long usedTP = newTP - ownStatus.tp;
		ownStatus.tp = newTP;

		// アイテムが使われた場合、残量を変化させる
		foreach(ItemData item in ownStatus.items) {
			if (item.itemID == result.itemID) {
				item.num = result.num;
				item.rest = result.rest;
			}
		}

		// UI
		uiManager.ownStatusGaugeManager.SetTP(ownStatus.tp);
		uiManager.unitCountManager.UpdateUnit(fieldStatus.GetGuildStatus(GvGFieldStatus.GuildType.Own).GetRegularMembers(), fieldStatus.GetGuildStatus(GvGFieldStatus.GuildType.Rival).GetRegularMembers());
		uiManager.fieldStatusWindow.UpdateMemberStatus(fieldStatus);

		if (guildShipManager.IsFinish()) {
			itemManager.StartUseItemMotion(e, performanceManager, uiManager, usedTP);
		}

		uiManager.itemButtonCount.UpdateGvgItemLabel(ownStatus.items);
	}

	// SNSをサーバに伝える.
	public void EmitSNSUse() {
		// サーバとの通信ができたら許可する
		if (gvgNetworkManager != null) {
			uiManager.nowLoadingWindowPanel.StartAnimating();
			gvgNetworkManager.EmitSNSUse(1);
		}
	}

	// SNSの結果.
	private void OnSNSUseResultReceived(object sender, SNSUseResultEventArgs e) {
		DebugUtils.Log("OnSNSUseResultReceived");

		if (fieldStatus == null) { // 本来はreturnは致命的なレベル.
			return;
		}
		// エラー
		if (ShowErrorMessageWindow(e.snsResult.result, e.snsResult.type, e.snsResult.message)) {
			uiManager.nowLoadingWindowPanel.StopAnimating();
			return;
		}

		// 自分じゃなければスルー
		if (e.snsResult.userID != ownStatus.userID) { // 自分がアイテムを使ったか
			return;
		}
		uiManager.nowLoadingWindowPanel.StopAnimating();

		SNSUseResult result = e.snsResult;

		// TP変更.
		long newTP = result.tp;
		long usedTP = newTP - ownStatus.tp;
		ownStatus.tp = newTP;
		// Counts this player's SNS posts locally. The TP change follows the same rule as for
		// items.
		ownStatus.twitterCalled++;

		// UI
		uiManager.ownStatusGaugeManager.SetTP(ownStatus.tp);
		uiManager.fieldStatusWindow.UpdateMemberStatus(fieldStatus);

		// Unlike item use, this motion starts without waiting for the ships to finish.
		itemManager.StartUseItemMotion(e, performanceManager, uiManager, usedTP);
		uiManager.itemButtonCount.UpdateGvgItemLabel(ownStatus.items);
	}

	// 掲示板投稿サーバに伝える.
	public void EmitBBSPost(string message) {
		// サーバとの通信ができたら許可する
		if (gvgNetworkManager != null) {
			uiManager.nowLoadingWindowPanel.StartAnimating();
			gvgNetworkManager.EmitBBSPost(message);
		}
	}

	// 掲示板投稿の結果.
	private void OnBBSPostResultReceived(object sender, BBSPostResultEventArgs e) {
		DebugUtils.Log("OnBBSPostResultReceived");
		if (ShowErrorMessageWindow(e.result.result, e.result.type, e.result.message)) {
			uiManager.nowLoadingWindowPanel.StopAnimating();
			return;
		}

		BBSPostResult result = e.result;

		if (result.userID == ownStatus.userID) {
			uiManager.nowLoadingWindowPanel.StopAnimating();
		}

		ChatLogData log = new ChatLogData();
		log.SetChatData(result, ownStatus.userID);
		uiManager.chatAndActionLogController.AddChatLog(log);
		uiManager.fieldStatusWindow.UpdateMemberStatus(fieldStatus);

		if (fieldStatus != null) {
			// 自分じゃないか or 自分（デバッグ時）
			if (e.result.userID != ownStatus.userID || DebugConfig.GuildBattleSetting.is_disp_self_chat == true) {
				// チャットのキャットイン演出を付ける
				// 設定状態を取得
				if(GvGSetting.GetInstance().VisibilityGvGChatCutin){
					MemberStatus postMember = fieldStatus.GetMemberStatusByUserID(e.result.userID);
					// The poster is looked up without a null check, so the poster must be a member
					// of fieldStatus.
					uiManager.chatCutInAnimationManager.StartAnimation(log.userName, log.message, postMember.leaderID);
				}
			}
		}
	}

	// 掲示板取得をサーバに伝える.
	public void EmitBBSGet(int fromIndex = 0, int toIndex = 0) {
		// サーバとの通信ができたら許可する
		if (gvgNetworkManager != null) {
			uiManager.nowLoadingWindowPanel.StartAnimating();
			gvgNetworkManager.EmitBBSGet(fromIndex, toIndex);
		}
	}

	// 掲示板取得の結果.
	private void OnBBSGetResultReceived(object sender, BBSGetResultEventArgs e) {
		DebugUtils.Log("OnBBSGetResultReceived");
		if (ShowErrorMessageWindow(e.result.result, e.result.type, e.result.message)) {
			uiManager.nowLoadingWindowPanel.StopAnimating();
			return;
		}

		BBSGetResult result = e.result;

		if (result.userID == ownStatus.userID) {
			uiManager.nowLoadingWindowPanel.StopAnimating();
		}

		uiManager.fieldStatusWindow.UpdateMemberStatus(fieldStatus);
		uiManager.chatAndActionLogController.AddChatLogs(ownStatus.userID, result.messageList);
	}

	// 取得ログ取得をサーバに伝える.
	public void EmitLogGet(int fromIndex = 0, int toIndex = 0) {
		// サーバとの通信ができたら許可する
		if (gvgNetworkManager != null) {
			uiManager.nowLoadingWindowPanel.StartAnimating();
			gvgNetworkManager.EmitLogGet(fromIndex, toIndex);
		}
	}

	// 取得ログ取得の結果.
	private void OnLogGetResultReceived(object sender, LogGetResultEventArgs e) {
		DebugUtils.Log("OnLogGetResultReceived");
		if (ShowErrorMessageWindow(e.result.result, e.result.type, e.result.message)) {
			uiManager.nowLoadingWindowPanel.StopAnimating();
			return;
		}

		LogGetResult result = e.result;
		
		if (result.userID == ownStatus.userID) {
			uiManager.nowLoadingWindowPanel.StopAnimating();
		}

		uiManager.fieldStatusWindow.UpdateMemberStatus(fieldStatus);
		uiManager.chatAndActionLogController.AddActionLogs(fieldStatus.ownGuildStatus.guildID, result.logList);
	}

	// 復帰（起き上がり）をサーバに伝える.
	public void EmitWakeUp() {
		// サーバとの通信ができたら許可する
		if (gvgNetworkManager != null) {
			uiManager.nowLoadingWindowPanel.StartAnimating();
			gvgNetworkManager.EmitWakeUp();
		}
	}

	// 復帰の結果.
	private void OnWakeUpResultReceived(object sender, WakeUpResultEventArgs e) {
		DebugUtils.Log("OnWakeUpResultReceived");
		if (ShowErrorMessageWindow(e.result.result, e.result.type, e.result.message)) {
			uiManager.nowLoadingWindowPanel.StopAnimating();
			return;
		}

		WakeUpResult result = e.result;

		if (result.userID == ownStatus.userID) {
			uiManager.nowLoadingWindowPanel.StopAnimating();
		}

		// 体力変更.
		if (result.userID == ownStatus.userID) {
			ownStatus.hp = result.hp;
			uiManager.ownStatusGaugeManager.SetHP(ownStatus.hp);
			uiManager.WakeUpMe();
		}

		// 船画像Reload.
		guildShipManager.WakeUpReload(result.userID);

		// フィールド内.
		MemberStatus memberStatus = fieldStatus.GetMemberStatusByUserID(result.userID);
		if (memberStatus != null) {
			memberStatus.hp = result.hp;
		}
		uiManager.unitCountManager.UpdateUnit(fieldStatus.GetGuildStatus(GvGFieldStatus.GuildType.Own).GetRegularMembers(), fieldStatus.GetGuildStatus(GvGFieldStatus.GuildType.Rival).GetRegularMembers());
	}

	// フィールド情報をサーバに伝える.
	public void EmitBattleFieldStatusGet() {
		// サーバとの通信ができたら許可する
		if (gvgNetworkManager != null) {
			uiManager.nowLoadingWindowPanel.StartAnimating();
			gvgNetworkManager.EmitBattleFieldStatusGet();
		}
	}

	// 総力戦のスキル演出初期化
	public void InitBossSkillEffect(int chara_id) {
		gve_chara_id = chara_id;

		// エフェクトの生成ロード
		gve_boss_skill_effect_obj = ResourceLoader.Load<UnityEngine.Object>(
			"Prefabs/GuildBattle/BossSkillEffect"
			, true, false
		);
		if (gve_boss_skill_effect_obj == null) {
			DebugUtils.LogError("EmitBossSkillEffect_obj_unll");
			return;
		}

		StartCoroutine(LoadFullsizeImage(gve_chara_id));
	}

	// フルサイズ画像の取得・取得したTexture2Dは使い回す
	IEnumerator LoadFullsizeImage(int chara_id) {
		// The URL is built from the character ID. On a load error the texture stays null and the
		// cut-in plays without the character image.
		string url = EnvironmentConfig.ImageHostURL + "/character/fullsize/" + chara_id + ".png";

		using (WWW texturewww = new WWW(url)) {
			yield return texturewww;

			if (string.IsNullOrEmpty(texturewww.error)) {
				gve_boss_texture = texturewww.texture;
			} else {
				gve_boss_texture = null;
			}
		}
	}

	// 通常サーバ指示による動作
	public void EmitBossSkillEffect(string strSkillName) {
		// 総力戦用の演出依頼を受けて、備えていない場合止める
		if (skill_effect != null || gve_boss_skill_effect_obj == null) {
			return;
		}

		skill_effect = Instantiate(gve_boss_skill_effect_obj) as GameObject;

		// UICAMERA_PATH内に生成する
		GameObject root = GameObject.Find(UIManager.UICAMERA_PATH + "Frame");
		// Passing false keeps the prefab's local layout under the UI frame instead of its world
		// position.
		skill_effect.transform.SetParent(root.transform, false);

		// テクスチャが読み込まれているのであれば演出に差し込む
		if (null != gve_boss_texture) {
			GameObject chara_obj = skill_effect.transform.FindChild("BossChara_Image").gameObject;
			UITexture chara_texture = chara_obj.GetComponent<UITexture>();
			chara_texture.mainTexture = gve_boss_texture;
			chara_texture.mainTexture.wrapMode = TextureWrapMode.Clamp;

			// 影
			GameObject shadow_obj = skill_effect.transform.FindChild("BossChara_Shadow").gameObject;
			UITexture shadow_texture = shadow_obj.GetComponent<UITexture>();
			shadow_texture.mainTexture = gve_boss_texture;
			shadow_texture.mainTexture.wrapMode = TextureWrapMode.Clamp;
		}

		// ラベル置き換え
		GameObject skill_name_obj = skill_effect.transform.FindChild("Label_SkillName").gameObject;
		UILabel skill_label = skill_name_obj.GetComponent<UILabel>();
		skill_label.text = strSkillName;

		// 活性完了時の処理格納
		AnimFinDetection anim_fin_detection = skill_effect.GetComponent<AnimFinDetection>();
		// OnEffFin destroys the effect and clears skill_effect, which lets the next boss effect
		// play.
		anim_fin_detection.SetCallback((AnimFinDetection.OnFinish)OnEffFin);

		// ボイス鳴らす
		SoundManager.PlayVoice(
			gve_chara_id, SoundManager.VoiceType.LvUp, true, false
		);
	}

	// エフェクトの完了を検知して外す
	public void OnEffFin() {
		// Clearing the field reopens the guard in EmitBossSkillEffect.
		Destroy(skill_effect);
		skill_effect = null;
	}

	// フィールド情報の取得結果(途中参戦).
	private void OnBattleFieldStatusGetResultReceived(object sender, BattleFieldStatusGetResultEventArgs e) {
		DebugUtils.Log("OnBattleFieldStatusGetResultReceived");
		// Unlike the other handlers, the panel is stopped before the error check, so it also stops
		// on failure.
		uiManager.nowLoadingWindowPanel.StopAnimating();

		// エラー
		if (ShowErrorMessageWindow(e.result.result, e.result.type, e.result.message)) {
			return;
		}

		BattleFieldStatusGetResult result = e.result;

		// フィールド情報.
		fieldStatus = new GvGFieldStatus(result);

		// GP
		uiManager.gpGaugeManager.SetGP(fieldStatus.ownGuildStatus.gp + ownAutoGP, fieldStatus.rivalGuildStatus.gp + rivalAutoGP);
		// ヘルプの数字
		uiManager.unitCountManager.UpdateUnit(fieldStatus.GetGuildStatus(GvGFieldStatus.GuildType.Own).GetRegularMembers(), fieldStatus.GetGuildStatus(GvGFieldStatus.GuildType.Rival).GetRegularMembers());
		
		// Capital
		uiManager.capitalGaugeManager.SetHP(fieldStatus.ownGuildStatus.capitalStatus.hp, fieldStatus.rivalGuildStatus.capitalStatus.hp);

		// 自分のステータス.
		ownStatus = new MemberStatus(result.userID, result.userName, result.ownUserStatus, result.userItems, result.ownShipData, MemberStatus.MemberStatusUpdateType.Own);
		uiManager.ownStatusGaugeManager.SetHP(ownStatus.hp);
		uiManager.ownStatusGaugeManager.SetTP(ownStatus.tp);


		// コンボ
		uiManager.comboCountManager.SetCount(ownStatus.role, fieldStatus.ownGuildStatus.attackComboStatus, fieldStatus.ownGuildStatus.supportComboStatus);

		bool isTruceStart = false;
		// 休戦予定である場合の情報まわし
		// 休戦時間
		uiManager.fieldStatusWindow.UpdateMemberStatus(fieldStatus);
		if (fieldStatus.truceInfoData != null && fieldStatus.truceInfoData.isTruce && 0 < fieldStatus.truceInfoData.restTruceTime) {
			if (!isTotalWar) {
				// Outside total war the attack combo is reset locally when a truce is in progress.
				fieldStatus.ownGuildStatus.attackComboStatus.comboCount = 0;
			}
			uiManager.comboCountManager.SetCount(ownStatus.role,
				fieldStatus.ownGuildStatus.attackComboStatus,
				fieldStatus.ownGuildStatus.supportComboStatus);

			uiManager.fieldStatusWindow.UpdateMemberStatus(fieldStatus);

			// The truce entry only starts when the step is not already TRUCE.
			if (step != GvGManager.STEP.TRUCE) { // 入口の場合
				isTruceStart = true;
			}
		}else{

			// 沈没中
			if (ownStatus.hp <= 0
				|| 0 < ownStatus.stunRestTime) {
				StartOwnShipCrashTime();
			}
		}

		// Ship data is reset whether or not a truce is in progress.
		guildShipManager.ReSetShipData(fieldStatus);

		if (isTruceStart == true) {
			this.SetStep(GvGManager.STEP.WAITING_START_TRUCE);
			return;
		}
	}

	// メンテナンス通知(今回の対策はためうち)
	private void OnMaintenanceFeedReceived(object sender, MaintenanceFeedEventArgs e) {
		DebugUtils.Log("OnMaintenanceFeedReceived");
		MaintenanceFeed feed = e.feed;

		// リダイレクトURLを返す
		if(feed.redirect != null) {
			// 一度ちゃんとクローズする.
			GvGNetworkManager.instance.Close();

			// The redirect is a path appended to BaseURL. The socket is closed before the scene
			// changes.
			BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.BaseURL + feed.redirect;
			TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW, false);

		}
	}

	// 総力戦：残りHP通知(新NPC)
	private void OnNewNPCStatusReceived(object sender, NewNPCStatusEventArgs e) {
		DebugUtils.Log("OnNewNPCStatusReceived");

		// 総力戦以外で発生した事象はハネます
		if (!isTotalWar) { // 総力戦かどうか
			return;
		}

		NewNPCStatus result = e.result;
		uiManager.fieldStatusWindow.UpdateNewNPCStatus(result.MemberInfo);
		// The rival capital max HP is stored in fieldStatus as well, so later reads match the
		// gauge.
		fieldStatus.rivalGuildStatus.capitalStatus.maxHP = result.CapitalMaxHP;
		uiManager.capitalGaugeManager.SetRivalMaxHP(result.CapitalMaxHP);
		// 総力戦：ランキング通知の反映
		uiManager.gveRankManager.SetCount(result.npcRank);
	}

	// ownShipの沈没が始まる
	public void StartOwnShipCrashTime() {
		// 時間計算.
		uiManager.restTimeController.StartRevivalCountDown(ownStatus.stunRestTime);
	}
	
	//再接続する
	public void ReConnectBattle(){
		GuildCameraManager.Instance.ClearCamera();
		// Clearing fieldStatus makes the skill, item and SNS handlers drop results until the
		// rejoin result rebuilds it.
		fieldStatus = null;
		guildShipManager.ClearShips();
		uiManager.nowLoadingWindowPanel.StartAnimating();
		// The INIT setup that follows runs without changing step, so a truce step in progress is
		// kept.
		gvgNetworkManager.ReConnectToSocketIOBalancer();
		//BattleInfoを取得して、再度ボタン表示可能状態.
		SetStep(STEP.INIT, false);
	}

	// プロパティ
	public bool IsForceFinish() {
		return performanceManager.IsForceFinish;
	}
	public bool IsPerformance() {
		return performanceManager.IsPerformance();
	}
	public bool IsPerfoemanceFinished() {
		return performanceManager.IsFinished();
	}
	/// <summary>
	/// i indexes stunnedThisTimes. The result is true only when this player started the current
	/// performance and the index is in range.
	/// </summary>
	public bool IsRivalCrush(int i) {
		return performanceManager.srcMember != null
			&& performanceManager.srcMember.userID == instance.ownStatus.userID // 自分発動
			&& performanceManager.stunnedThisTimes != null
			&& performanceManager.stunnedThisTimes.Count > i
			&& performanceManager.stunnedThisTimes[i]; // 沈没しています
	}

	// ステップ設定.
	public void SetStep(STEP in_step, bool isUpdateStep = true) {

		// When isUpdateStep is false, the step's action runs but step keeps its old value. INIT
		// then receives that old step.
		if (isUpdateStep) step = in_step;

		switch (in_step) {
		case STEP.INIT:
			gvgInitializer.SetFieldInit(uiManager, step);
			break;
		case STEP.DEMO:
			break;
		case STEP.PERFORMANCE:
			gvgInitializer.NextDemo(performanceManager);
			break;
		case STEP.WAITING_START_TRUCE:
			gvgInitializer.Reset();
			truceManager.WaitingStartTruce(uiManager, true);
			m_gvgAwakeSkillWindow.Reset();
			break;
		case STEP.LOADING_DATA_TRUCE:
			truceManager.LoadingStartTruce(uiManager);
			break;

		case STEP.LOADING_INIT_TRUCE:
			gvgInitializer.LoadingInitTruce(uiManager);
			break;

		case STEP.TRUCE:
			truceManager.TruceEnd(uiManager);
			break;
		}
	}

	// エラーメッセージの表示.
	public bool ShowErrorMessageWindow(int result, int type, string message) {
		// A result of 0 means success. A non-zero result shows a window, and type 10 leads back to
		// home. Returning true tells the caller to stop.
		if (result != 0) {
			if (type == 10) {
				uiManager.ShowBackToHomeMessageWindow(message);
			} else {
				uiManager.ShowErrorOKCloseMessageWindow(message);
			}
			return true;
		}
		return false;
	}


	/// <summary>
	/// アクセス時間を各タイマーに反映する.
	/// </summary>
	/// <param name="accessTime">アクセス時間.</param>
	/// <param name="endTime">終了時間として扱うかどうか.</param>
	public void SetDiffTime(DateTime accessTime, bool endTime = false) {
		this.accessTime = accessTime;

		if (uiManager.restTimeController) {
			uiManager.restTimeController.SetDiffTime(accessTime);
		}

		if (uiManager.capitalGaugeManager != null) {
			uiManager.capitalGaugeManager.SetAccessTime(accessTime);
		}
		if (uiManager.ownStatusGaugeManager != null) {
			uiManager.ownStatusGaugeManager.SetAccessTime(accessTime);
		}
		if (m_gvgAwakeSkillWindow != null) {
			m_gvgAwakeSkillWindow.SetAccessTime(accessTime);
		}

		//残り時間.
		uiManager.gvgRemainingTimer.SetDiffTime(accessTime);
		// Truce timers are only adjusted in the TRUCE step. The timers above are updated in every
		// step.
		if (step != STEP.TRUCE) {
			return;
		}
		//休憩時間.

		if (endTime) {
			if (uiManager.truceTimeController) {
				uiManager.truceTimeController.SetEndTime();
			}

			if (uiManager.restTimeController) {
				uiManager.restTimeController.SetEndTime();
			}
		}
		else {
			if (uiManager.truceTimeController) {
				uiManager.truceTimeController.SetDiffTime(accessTime);
			}
		}
	}

	//再接続して、実は休憩時間だった際は、データ受信後にコールしないといけない.
	public void SetTruceTime() {
		// Skipped while accessTime still holds the default value, meaning no server time has been
		// received yet.
		if (truceManager != null
			&& uiManager != null
			&& !UserDataManager.IsDefaultDateTime(accessTime)) {
			truceManager.SetTruceTime(uiManager, accessTime);
		}
	}

	public bool IsPerformanceAndNotFinish() {
		// True while the ships are still busy or a performance is running.
		return !instance.guildShipManager.IsFinish() || instance.IsPerformance();
	}

	public bool AllowOtherUserCutin() {
		// Reads the player setting for showing cut-ins of enemies and sub members.
		return GvGSetting.GetInstance().VisibilityGvGEnemyAndSubCutin;
	}
}
