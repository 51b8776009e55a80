/*
 * Drives automatic play in a mission battle through one MonoBehaviour instance that most static
 * members reach via Instance, so Awake must run before they are used. Each frame Update checks the
 * play state and the pause state. In the follower part it fires party characters in turn. In the
 * boss part it picks a target colour and publishes a touch point that other code reads through
 * IsTouchScreen and BossTouchPoint. The mode and game speed are restored from PlayerPrefs in Start
 * and saved in OnDestroy, and the mode-switch UI follows the AutoMode and CanAutoPlay setters.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MissionBattle.UI;

/// <summary>
/// オート操作を管理。
/// 指示に応じて自動的にショットしたり、
/// フェーバー中に自動的にターゲットの敵をタッチしたり、
/// スキル操作したり。
/// </summary>
public class MissionAutoManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; a later instance destroys its own GameObject in Awake,
    /// leaving this one in place.
    /// </summary>
    private static MissionAutoManager instance = null;
	public static MissionAutoManager Instance { get { return instance; } }

	/// <summary>オートモード</summary>
	public static MissionAutoMode AutoMode
	{
		get
		{
			return Instance.autoMode;
		}
		// Setting the mode also refreshes the slide button and its blink, and decides whether auto
		// keeps running after being switched off: going from an auto mode to a non-auto mode
		// outside the follower part arms autoModeOffReservation, and every other change disarms
		// it.
		set
		{
			bool before = IsAutoMode;

			Instance.autoMode = value;

			// 無効な場合は非表示
			Instance.slideButtonActiveBlink.SetActive( IsAutoMode );
			Instance.slideButton.SetIndex( (int)AutoMode , false );

			// オートが切れた場合は次のフォロワー終了まで持ち越し
			if( before == true && IsAutoMode == false && IsFollower == false )
			{
				// IsAutoPlay keeps returning true while this is set, so a touch sequence already
				// under way finishes. Example: auto is switched off while currentTouchColor is
				// RED; touches continue until a scan finds no RED marker, the colour becomes
				// NOTHING and the next UpdateBoss clears the flag.
				Instance.autoModeOffReservation = true;
			}
			else
			{
				Instance.autoModeOffReservation = false;
			}
		}
	} 

	private MissionAutoMode autoMode;
	/// <summary>
	/// Stays true after a boss touch until a later scan finds no matching marker; it is not reset
	/// each frame.
	/// </summary>
	private bool isTouchScreen = false;
	private bool autoModeOffReservation = false;

	/// <summary>自動操作を行うべきか</summary>
	public static bool IsAutoPlay
	{
		// CanAutoPlay is checked first, so a stage without auto permission blocks even a pending
		// off reservation.
		get
		{
			// 条件を満たさないオートはオートではない
			if( CanAutoPlay == false )
				return false;

			// 終了明けまで持ち越していたら終了まで自動操作
			if( Instance.autoModeOffReservation == true )
				return true;

			return IsAutoMode;
		}
	}

	public static bool IsAutoMode
	{
		get
		{
			return ( AutoMode == MissionAutoMode.Auto ) || ( AutoMode == MissionAutoMode.Auto_UsedSkill );
		}
	}

	public static bool IsUsedSkill
	{
		// True only in Auto_UsedSkill on a stage that allows auto; UpdateBoss uses it to let auto
		// play fire skills.
		get
		{
			if( CanAutoPlay == false )
				return false;

			return AutoMode == MissionAutoMode.Auto_UsedSkill;
		}
	}

	public static bool IsGamePause
	{
		get
		{
			return BaseSingleton<MissionBattle.MissionBattleManager>.Instance.IsPause;
		}
	}

	public static bool IsFollower
	{
		get
		{
			return BaseSingleton<MissionBattle.MissionBattleManager>.Instance.IsFollwer;
		}
	}

	public static Vector3 BossTouchPoint
	{
		get
		{
			return Instance.bossTouchPoint;
		}
	}
	public static bool IsTouchScreen
	{
		get
		{
			return Instance.isTouchScreen;
		}
	}

	[SerializeField] private Camera camera2D;
	[SerializeField] private SlideButton slideButton = null;			// モード切り替えボタン
	[SerializeField] private GameObject slideButtonActiveBlink = null;	// モード切り替え光る
	/// <summary>
	/// Read in turn by the follower shooter and scanned in order for skills; it must hold at least
	/// one entry, because NextFollowerShotChar takes the index modulo its length.
	/// </summary>
	[SerializeField] private MissionBattleCharaIconHandler[] charIcons =									// キャラアイコン
		new MissionBattleCharaIconHandler[ 1 ];
	[SerializeField] private MissionBattleRushGaugeHandler rushGauge = null;							// ラッシュゲージ
	[SerializeField] private UIWidget grayoutTargetWidget = null;										// グレーアウト対象
	[SerializeField] private UISprite autoModeDisableSprite = null;										// オート使用不能スプライト

    /// <summary>
    /// Shared by auto skill use and OnUseSkill, so any skill use delays the next auto skill by
    /// three seconds of scaled time.
    /// </summary>
    private const float BOSS_SKILL_COOL_TIME = 3f;		// ボススキルのクールタイム
    
	/// <summary>
	/// Filled through AddEnemyShipMarker; UpdateBoss only ever searches the first entry's
	/// mark_list.
	/// </summary>
	private List<BossPart.BossShipMarker> shipMarkerList = new List<BossPart.BossShipMarker>();
	private List<BossPart.BossTargetNormalBullet> enemyShotList = new List<BossPart.BossTargetNormalBullet>();
    private Vector3 bossTouchPoint = Vector3.zero;

    private const float FOLLOWER_SHOT_COOL_TIME = 0.5f;	// フォロワー時のショットのクールタイム
    private int followerShotCharIndex = 0;
    /// <summary>
    /// Accumulates scaled time; UpdateFollower subtracts one interval per shot so the remainder
    /// carries over.
    /// </summary>
    private float followerShotCoolTime = 0f;

    /// <summary>
    /// Counted down every boss frame with no floor; any value at or below zero allows an auto
    /// skill.
    /// </summary>
    private float skillCoolTime = 0f;					// スキルのクールタイム

    private const float TARGET_TOUCH_COOL_TIME = 0.15f;	// ターゲットのクールタイム（通常時）
    private const float RUSH_TARGET_TOUCH_COOL_TIME = 0.15f;	// ターゲットのクールタイム（ラッシュ・バーストゲット時）
    /// <summary>
    /// Counts down between touches once a colour is held; reloaded when a target is found, when a
    /// burst rush starts, and topped up after each touch interval.
    /// </summary>
    private float targetTouchCoolTime = 0f;
    /// <summary>
    /// NOTHING means no target is held and UpdateBoss scans for one; any other value makes
    /// UpdateBoss touch markers of that colour on each interval.
    /// </summary>
    private Element.ELEMENT currentTouchColor = Element.ELEMENT.NOTHING;		// 現在のタッチすべきカラー

	private bool _canAutoPlay = false;
	public static bool CanAutoPlay
	{
		get { return Instance._canAutoPlay; }
		// Also drives the greyed-out look: alpha 1 with the disable sprite hidden when allowed,
		// alpha 0.5 with it shown otherwise. Disabling slideButton makes the up and down handlers
		// return early.
		set
		{
			Instance._canAutoPlay = value;
			Instance.grayoutTargetWidget.alpha = CanAutoPlay ? 1.0f : 0.5f;	// グレーアウト
			Instance.autoModeDisableSprite.gameObject.SetActive( ! CanAutoPlay );
			Instance.slideButton.enabled = CanAutoPlay;
		}
	}

	/// <summary>モード保存キー</summary>
	private static readonly string PREFS_KEY_AUTOMODE = "MissionAutoMode";
	/// <summary>
	/// Both keys are written in OnDestroy and read in Start, so the mode and the speed carry into
	/// the next battle.
	/// </summary>
	private static readonly string PREFS_KEY_GAMESPEED = "MissionGameSpeed";

	/// <summary>オートモード切替用スライドボタン押下開始時処理</summary>
	private void OnSlideButtonSlideStart()
	{
		// 光エフェクトを消す
		slideButtonActiveBlink.SetActive( false );
	}

	/// <summary>
	/// Duplicates are ignored, so a marker added twice appears once; removing an absent marker does
	/// nothing.
	/// </summary>
	public static void AddEnemyShipMarker( BossPart.BossShipMarker target )
	{
		if( Instance.shipMarkerList.Contains( target ) )
			return;

		Instance.shipMarkerList.Add( target );
	}
	public static void RemoveEnemyShipMarker( BossPart.BossShipMarker target )
	{
		Instance.shipMarkerList.Remove( target );
	}
    /// <summary>
    /// Same duplicate rule as the marker list, applied to shots.
    /// </summary>
    public static void AddEnemyShot(BossPart.BossTargetNormalBullet shot)
    {
        if (Instance.enemyShotList.Contains(shot))
            return;

        Instance.enemyShotList.Add(shot);
    }
    public static void RemoveEnemyShot(BossPart.BossTargetNormalBullet shot)
    {
        Instance.enemyShotList.Remove(shot);
    }
    /// <summary>オート変更上ボタン押下時イベント</summary>
    public void OnModeChangeUpButton()
	{
		// 触れなければ何もできない
		if( slideButton.enabled == false )
			return;

		// 光エフェクトを消す
		slideButtonActiveBlink.SetActive( false );

		slideButton.SetIndex( (int)AutoMode + 1 , true );
	}

	/// <summary>オート変更下ボタン押下時イベント</summary>
	public void OnModeChangeDownButton()
	{
		// 触れなければ何もできない
		if( slideButton.enabled == false )
			return;

		// 光エフェクトを消す
		slideButtonActiveBlink.SetActive( false );

		slideButton.SetIndex( (int)AutoMode - 1 , true );
	}

	private void NextFollowerShotChar()
	{
		// Wraps round the icons; with three icons, index 2 advances to (2 + 1) % 3 = 0.
		followerShotCharIndex = ( followerShotCharIndex + 1 ) % charIcons.Length;
	}

	/// <summary>
	/// Fires the current icon only when its shot gauge is full and then moves on; a gauge that is
	/// not full is retried on the next interval. Icons without Bpd are skipped by recursing on the
	/// next index.
	/// </summary>
	private void ShotFollower()
	{
		var chara = charIcons[followerShotCharIndex];

		// 装着していなかったら次へ移行してリトライ
		if( chara.Bpd == null )
		{
			NextFollowerShotChar();
			ShotFollower();
			return;
		}

		if( chara.IsShotGaugeComplete == true )
		{
			chara.ExecutePlayerAttack();
			NextFollowerShotChar();
		}
	}

	/// <summary>スキル使用時</summary>
	public static void OnUseSkill( BattlePartyData battlePartyData )
	{
		// Restarts the shared skill cool time, so UpdateBoss waits three seconds before using an
		// auto skill.
		Instance.skillCoolTime = BOSS_SKILL_COOL_TIME;

		// スキルゲージを０にする
		BaseSingleton<MissionBattle.MissionBattleManager>.Instance.mission_battle_frame_view_controller.ResetSkillGauge( battlePartyData );
	}

    /// <summary>パーツ切り替え時</summary>
    public static void OnPartChanged()
	{
	}
    /// <summary>
    /// スライドボタンで操作した場合に呼ばれるコールバック
    /// </summary>
    private void OnSelectMode(int mode)
    {
        AutoMode = (MissionAutoMode)mode;
    }

    /// <summary>
    /// Restores timeScale to 1 because GameSpeed writes the global Time.timeScale, which would
    /// otherwise carry into whatever runs next.
    /// </summary>
    private void OnDestroy()
	{
		// モード保存
		PlayerPrefs.SetInt( PREFS_KEY_AUTOMODE , (int)AutoMode );
		PlayerPrefs.SetFloat( PREFS_KEY_GAMESPEED , GameSpeed );
		Time.timeScale = 1.0f;
	}

	/// <summary>初期化</summary>
	void Awake()
	{
        // A second manager destroys its whole GameObject and leaves the existing instance
        // untouched.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;

		// ┣ モード変更用スライドボタン
		{
			// Selections made on the slide button arrive in OnSelectMode and pass through the
			// AutoMode setter, which refreshes the button and the off reservation.
			slideButton.OnSelect = OnSelectMode;
		}
	}

	/// <summary>
	/// Runs after Awake, so Instance is set before the static setters below use it. The saved mode
	/// defaults to 0 and the saved speed defaults to 1.0.
	/// </summary>
	void Start()
	{
		// 条件を満たさないオートは出来ない
		CanAutoPlay = BaseSingleton<MissionBattleWork>.Instance.Model.stage_info.auto_flg;

		// モード読み込み
		{
			AutoMode = (MissionAutoMode)PlayerPrefs.GetInt( PREFS_KEY_AUTOMODE , 0 );
		}

		// ゲームスピード読み込み
		{
			// Goes through the GameSpeed setter, so Time.timeScale takes the saved value at once.
			GameSpeed = PlayerPrefs.GetFloat( PREFS_KEY_GAMESPEED , 1.0f );
		}

		// ┣ モード変更用スライドボタン
		{
			slideButton.OnSlideStart = OnSlideButtonSlideStart;
			slideButton.SetIndex( (int)AutoMode , false );
		}

	}

	/// <summary>
	/// Attempts at most one shot per frame, every FOLLOWER_SHOT_COOL_TIME of scaled time. Example:
	/// 0.3 accumulated plus a 0.25 frame gives 0.55, so one shot is attempted and 0.05 carries
	/// over.
	/// </summary>
	private void UpdateFollower()
	{
		followerShotCoolTime += Time.deltaTime;
		if( followerShotCoolTime >= FOLLOWER_SHOT_COOL_TIME )
		{
			followerShotCoolTime -= FOLLOWER_SHOT_COOL_TIME;
			ShotFollower();
		}
	}
	/// <summary>
	/// Works as a small state machine on currentTouchColor. With NOTHING it may fire a skill, or
	/// else it takes the colour of the first live, tappable marker. With a colour held it touches a
	/// marker of that colour, or any marker during rush or burst, every TargetTouchCoolTime, and
	/// drops the colour when no such marker remains.
	/// </summary>
	private void UpdateBoss()
	{
		// オートOFF明けまで待っていてタッチ色が無しになっていたら
		// 予約をOFFにする
		if( autoModeOffReservation == true && currentTouchColor == Element.ELEMENT.NOTHING )
		{
			autoModeOffReservation = false;
		}

		// スキルのクールタイムを更新
		skillCoolTime -= Time.deltaTime;

        // With no marker registered nothing below runs, though the skill cool time has already
        // advanced this frame.
        if (shipMarkerList.Count <= 0 )
        {
            return;
        }

		// バーストゲットしてたら使う
		if( IsRushOrBurst == false && rushGauge.IsBurstMax == true )
		{
			rushGauge.ExecuteBurstRush();

			// ラッシュに切り替わったタイミングでクールタイム初期化
			targetTouchCoolTime = TargetTouchCoolTime;
		}

		// ターゲットを見つけて無い場合は面探査
		if( currentTouchColor == Element.ELEMENT.NOTHING )
		{
			// スキルもこっちに持ってくる
			if( IsUsedSkill == true )
			{
				// 次タッチする時間になったらスキルが使用可能か調査
				if( IsRushOrBurst == false )
				{
					// The first icon in order with a full skill gauge and a Bpd fires its skill;
					// the return skips the target search for that frame.
					if( skillCoolTime <= 0f )
					{
						// スキル使用
						for( int i = 0 ; i < charIcons.Length ; ++ i )
						{
							if( charIcons[i].IsSkillGaugeComplete() == true )
							{
								if( charIcons[i].Bpd == null )
									continue;

								var pskill = new BossPart.Player.PlayerSkill();
								pskill.execute( charIcons[i].Bpd );
								// クールタイムの初期化
								skillCoolTime = BOSS_SKILL_COOL_TIME;

								return;
							}
						}
					}
				}
			}
			
			// ターゲットマーカーを探して
            for ( int i = 0; i < shipMarkerList[0].mark_list.Count; i++ )
            {
                var target = shipMarkerList[0].mark_list[i].GetComponent<BossPart.BossTargetMark>();

				if( target.IsTapEnable() == false )
					continue;

				if( target.IsAlive() == false )
					continue;

				// あったらタッチすべき色を登録して抜ける
				currentTouchColor = target.marker_color;

				// ターゲットを見つけたタイミングでタッチ
				targetTouchCoolTime = TargetTouchCoolTime;

				break;
            }
        }
		// ターゲットが見つかってる上での操作
		else
		{
			targetTouchCoolTime -= Time.deltaTime;

			// 次タッチする時間になったら対象のターゲットがタッチ可能物どうか判定してタッチする
			if( targetTouchCoolTime <= 0f )
			{
				// もう一度現在のクールタイムを足してタッチまでの時間を加算
                targetTouchCoolTime += TargetTouchCoolTime;
				
				bool isTouch = false;

				for( int i = 0 ; i < shipMarkerList[0].mark_list.Count ; ++ i )
				{
					var target = shipMarkerList[0].mark_list[i].GetComponent<BossPart.BossTargetMark>();
					
					if( target.IsAlive() == false )
						continue;

					if( target.IsTapEnable() == false )
						continue;

					// 見つかったターゲットが欲しい色だったり、フィーバーだったりしたらタッチする
					if( currentTouchColor == target.marker_color ||
						IsRushOrBurst == true )
					{
						// The marker's world position is converted through camera2D into screen
						// coordinates; the flag and the point stay set for readers until a later
						// scan finds nothing.
						isTouchScreen = true;
						bossTouchPoint = this.camera2D.WorldToScreenPoint( target.gameObject.transform.position );
						isTouch = true;
						break;
					}
				}

				// タッチしなかったら対象を外す
				if( isTouch == false )
				{
					// No marker of the held colour is left, so the target is dropped and the next
					// frame scans again.
					isTouchScreen = false;
					currentTouchColor = Element.ELEMENT.NOTHING;
				}
			}
		}
	}

	public static bool IsRushOrBurst
	{
		get
		{
			// A missing fever gauge counts as neither rush nor burst.
			if( BossPart.BossFeverGauge.Instance == null )
				return false;

			return BossPart.BossFeverGauge.Instance.IsBurst() || BossPart.BossFeverGauge.Instance.IsFever();
		}
	}

	private float TargetTouchCoolTime
	{
        // 通常時	0.15f
		// フィーバー	0.15f
		get
		{
			if( IsRushOrBurst == true )
			{
				return RUSH_TARGET_TOUCH_COOL_TIME;
			}
			else
			{
				return TARGET_TOUCH_COOL_TIME;
			}
		}
	}
	/// <summary>
	/// ゲーム速度
	/// </summary>
	public float GameSpeed
	{
		get{ return gameSpeed; }
		// All cool times here use Time.deltaTime, so they scale with this value: at 2.0 the 0.5
		// follower interval passes in 0.25 real seconds.
		set
		{
			gameSpeed = value;
			// Unityのディルタータイムに速度をかけて速度を変更
			Time.timeScale = gameSpeed;
		}
	}
	/// <summary>ゲームのスピード</summary>
	private float gameSpeed = 1f;

    private void Update()
    {
        // The off reservation can keep IsAutoPlay true after the mode is switched off; pause stops
        // both parts, and IsFollower decides which part is driven.
        if (IsAutoPlay == false)
            return;

		if( IsGamePause == true )
			return;

		if( IsFollower == true )
		{
			UpdateFollower();
		}
		else
		{
			UpdateBoss();
		}
    }
}
