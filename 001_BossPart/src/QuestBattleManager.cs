/*
 * Sets up and runs a quest battle scene and serves as its shared hub through the static Instance.
 * Awake sets the frame rate, registers the instance and turns off the SoundManager object's
 * AudioListener, which OnDestroy turns back on. Start may first rewrite the GameWork battle data
 * for a debug dummy battle or a tutorial, then builds the scene: step and tutorial components,
 * BGM, layer collisions, the player ship under the ShipBase000 anchor, the camera point, the
 * full-screen button and a fade window. Update scrolls the stage and opens the pause window when
 * OnApplicationPause has flagged a resume. ApplyDamage, StartSkill and IsSkillUsable serve other
 * battle code, and only one quest skill component can be active at a time.
 */
using UnityEngine;

public class QuestBattleManager : MonoBehaviour
{
	private static QuestBattleManager instance = null;
	/// <summary>
	/// Set in Awake, so it is null until this component has awoken; Get returns the same value.
	/// </summary>
	public static QuestBattleManager Instance { get{ return(instance); }}
	public static QuestBattleManager Get() { return Instance; }
	public SkyManager				sky_manager		= null;
	public AnimationManager			anim_manager		= null;
	public EnemyShipManager2		enemy_ship_manager	= null;
	public EffectManager			effect_manager		= null;
	public AttackObjectManager		attack_object_manager	= null;
	public TouchManager				touch_manager		= null;
	public QuestCameraManager		camera_manager		= null;
	public HudManager				hud_manager		= null;

	public SpriteAnimationManager	sprite_animation_manager	= null;

	public GameObject				stage			= null;
	public Vector3					stage_velocity		= Vector3.zero;

	public GameObject player_ship = null;

	private UILabel label_charge	= null;
	private const float MAX_CHARGE_TIMER = 2f;
	private UISlider charge_time	= null;
	private float charge_timer = 0f;

	private UILabel label_chain	= null;

	/// <summary>
	/// Start sets left_cam_pos to the camera point above the player ship, and right_cam_pos is the
	/// same point mirrored across x = 0, e.g. (3, 2, 5) becomes (-3, 2, 5).
	/// </summary>
	public Vector3 right_cam_pos = Vector3.zero;
	public Vector3 left_cam_pos = Vector3.zero;

	private UIButton btn_full_screen = null;
	/// <summary>
	/// Set by OnTapFullScreen and cleared by TapFullScreenEnable and at the end of Start;
	/// IsTapFullScreen reports it.
	/// </summary>
	private bool is_tap_full_screen = false;

	/// <summary>
	/// Holds the open pause window; IsPause is true exactly while it is non-null, and only
	/// CallbackClose clears it.
	/// </summary>
	private MessageWindow mw = null;

	/// <summary>
	/// Non-null while a quest skill component is attached; StartSkill refuses to start another and
	/// IsSkillUsable returns false while it is set.
	/// </summary>
	public QuestSkillBase quest_skill_base { get; private set; }

	/// <summary>
	/// Runs before Start, so other scene objects can reach Instance from their own Start.
	/// </summary>
	void Awake ()
	{
		Application.targetFrameRate = 60;

		instance = this;

		Initialize.Check();
		AtlasUtil.CheckAndSetAllMaterialTexture();
		GameObject	sound	= null;
		sound	= GameObject.Find( "SoundManager" );
		if( sound != null )
		{
			sound.GetComponent<AudioListener>().enabled	= false;
		}
	}

	/// <summary>
	/// Order matters here: the battle data is rewritten before the player ship reads its HP from
	/// it, and stage must be found before the fade window is parented to it.
	/// </summary>
	void Start()
	{
		GameWork	game	= BaseSingleton<GameWork>.Instance;
		if( game )
		{
			// The dummy battle is built only when the debug flag is on and the previous scene was
			// Initialize, i.e. the battle was launched directly.
			if( DebugConfig.QuestBattleSetting.is_create_dummy_battle_info &&
				TFSceneManager.GetPrevSceneName() == "Initialize" )
			{
				CreateDummyBattleInfo();
			}

			// Only the two tutorial types rewrite the battle data; any other type leaves GameWork
			// as it was prepared.
			switch( game.quest_battle_work.tutorial_type )
			{
			case QuestBattleWork.TUTORIAL_TYPE.SCENE_1:
				CreateBattleInfoTutorial1();
				break;
			case QuestBattleWork.TUTORIAL_TYPE.SCENE_2:
				CreateBattleInfoTutorial2();
				break;
			}
		}

		NguiSetting.ResizeScreen();	// 念のため画面をリサイズ

		gameObject.AddComponent<BattleStepManager>();

		switch( game.quest_battle_work.tutorial_type )
		{
		case QuestBattleWork.TUTORIAL_TYPE.SCENE_1:
			gameObject.AddComponent<TutorialScene01>();
			break;
		case QuestBattleWork.TUTORIAL_TYPE.SCENE_2:
			gameObject.AddComponent<TutorialScene02>();
			break;
		}

		// A null or empty stage BGM falls back to "bgm_2000".
		if( string.IsNullOrEmpty(game.quest_battle_work.stage_info.bgm) )
		{
			SoundManager.PlayBgm( "bgm_2000" );
		}
		else
		{
			SoundManager.PlayBgm( game.quest_battle_work.stage_info.bgm );
		}

		AttackObject.IgnoreCollisionLayer();
		// Enemy ships ignore collisions with each other and with the player ship layer.
		Physics.IgnoreLayerCollision( AttackObject.ENEMY_SHIP_LAYER, AttackObject.ENEMY_SHIP_LAYER );
		Physics.IgnoreLayerCollision( AttackObject.PLAYER_SHIP_LAYER, AttackObject.ENEMY_SHIP_LAYER );

		// ステージ情報設定
		stage	= GameObject.Find( "Stage" );	// stage_parent -> stage objectへ

		// With the debug flag off, stage_velocity stays zero and Update never moves the stage;
		// with it on, the stage moves 5 units per second along z.
		if( DebugConfig.QuestBattleSetting.is_stage_proceed)	// ステージ進行は無しが標準
		{
			stage_velocity.z = 5f;
		}

		// dummy中の情報を収集する.
		// 弾用に、ainをとる
		GameObject	pos_adjust		= null;
		pos_adjust = GameObject.Find( "ShipBase000/dummy000" );
		// Unity's Destroy is deferred to the end of the frame, so the object still exists for the
		// rest of Start.
		Destroy( pos_adjust );		// @@@暫定:見えないようにしているので、削除させてください.

		// ターゲットの数から、ターゲット登録の数が変えたいところだが、下記の軸合わせしているものを見て、新規に作ったほうがよさそうに感じる。

		// Transform は、ダミーのポジションに初期化している.
		pos_adjust = GameObject.Find( "ShipBase000" );

		// The ship is placed at the ShipBase000 pose and parented to it, so it follows that anchor
		// from then on.
		GameWork work	= BaseSingleton<GameWork>.Instance;
		work.my_ship_info.LoadPrefab(AttackObject.PLAYER_SHIP_LAYER);
		work.my_ship_info.obj_ship.transform.position = pos_adjust.transform.position;
		work.my_ship_info.obj_ship.transform.rotation = pos_adjust.transform.rotation;
		work.my_ship_info.obj_ship.transform.parent = pos_adjust.transform;
		player_ship = work.my_ship_info.obj_ship;
		player_ship.layer = AttackObject.PLAYER_SHIP_LAYER;
		
		Rigidbody rbd = work.my_ship_info.obj_ship.GetComponent<Rigidbody>();
		// Gravity is switched off so the ship's rigidbody does not fall away from its anchor.
		rbd.useGravity = false;
		
		pos_adjust = player_ship;
		ShipControl ship_ctrl = pos_adjust.AddComponent<ShipControl>();
		// HP is copied from my_ship_info after the dummy or tutorial setup above may have
		// overwritten it.
		ship_ctrl.Init( 0, work.my_ship_info, 0 , 1.5f );
		ship_ctrl.NowHP = work.my_ship_info.now_hp;
		ship_ctrl.MaxHP = work.my_ship_info.max_hp;

		// 目標点のセット
		pos_adjust = GameObject.Find( "Main Camera" );
		
		Vector3	ship_pos = ship_ctrl.GetCollisionCenter();
		
		CapsuleCollider	col	= (ship_ctrl.battle_ship_info.hit_obj.GetComponent<CapsuleCollider>());
		// The camera sits above the collision center by 1.5 capsule radii; with a radius of 2 that
		// is 3 units up.
		ship_pos.y += col.radius * 1.5f;
		pos_adjust.transform.position = ship_pos;
		left_cam_pos = ship_pos;
		right_cam_pos = left_cam_pos;
		right_cam_pos.x = -right_cam_pos.x;

		//----- フルスクリーン設定

		string	path	= string.Empty;
		path = HudManager.panel_path + "/ButtonFullScreen";
		pos_adjust = GameObject.Find( path );
		// Both the button component and its collider stay off until TapFullScreenEnable(true) is
		// called.
		btn_full_screen = pos_adjust.GetComponent<UIButton>();
		btn_full_screen.enabled = false;

		// フェードイン
		GameObject	prefab	= null;
		GameObject	clone	= null;
		// The fade window is created as a child of the stage at its local origin, so it moves with
		// the stage.
		prefab	= EffectManager.Instance.prefab_window;
		clone	= (GameObject)Instantiate( prefab );
		clone.transform.parent	= stage.transform;
		clone.transform.localPosition	= Vector3.zero;
		prefab	= null;	// つかいおわったらnull
		clone	= null;	// つかいおわったらnull

		is_tap_full_screen = false;

		//ターゲットパターンをアタッチ
		gameObject.AddComponent<TargetPattern>();
	}

	/// <summary>
	/// Stage movement uses deltaTime, so its speed does not depend on frame rate.
	/// </summary>
	void Update()
	{
		// ステージ進行度
		stage.transform.position += stage_velocity * Time.deltaTime;

		// OnApplicationPause only sets this flag; the pause window is opened here on the next
		// frame, and the flag is cleared so it opens once.
		if( is_focus_pause )
		{
			OnPause();
			is_focus_pause = false;
		}
	}

	/// <summary>
	/// Damage goes through three stages: a passive element rate, a passive cap, then an active
	/// damage reduction, each truncated to a whole number.
	/// </summary>
	public void ApplyDamage(
		Element.ELEMENT elem,
		long damage)
	{
		ShipControl ship_ctrl = player_ship.GetComponent<ShipControl>();

		// パッシブスキル
		float	skill_rate	= PartsSkillManager.Instance.Category101( elem );
		// For example 1000 damage with a rate of 0.8 becomes 800; if the cap is 500 it then
		// becomes 500.
		damage	= (long)(damage * skill_rate);

		float	limit_val	= PartsSkillManager.Instance.Category103();
		if( damage > limit_val )
		{
			damage = (long)limit_val;
		}
		
		// クエスト中の一時効果によるダメージ計算
		QuestSkillManager.DamageReduce	d_reduce	= QuestSkillManager.Instance.damage_reduce;
		// The reduction applies only while it has turns left and its element matches the hit, or
		// it is NOTHING or ALL; e.g. 800 at a rate of 0.5 becomes 400. Both branches apply the
		// damage exactly once.
		if( d_reduce.turn > 0 )
		{
			if( (elem == d_reduce.element) ||
				(d_reduce.element == Element.ELEMENT.NOTHING) ||
				(d_reduce.element == Element.ELEMENT.ALL ) )
			{
				damage	= (long)(damage * d_reduce.damage_rate);
			}
			ship_ctrl.ApplyDamage( damage );
		}
		else
		{
			ship_ctrl.ApplyDamage( damage );
		}
		// The camera shakes only when damage stays above zero after every reduction.
		if( damage > 0 )
		{
			camera_manager.ShakeCamera();
		}
	}

	private void OnQuit()
	{
		DebugUtils.Log( "OnQuit" );
	}

	// ポーズしてるかどうか
	public bool IsPause{
		get{
			// True while the pause window exists, from OnPause until CallbackClose.
			if( mw == null ){
				return( false );
			}
			return( true );
		}
	}

	// フルスクリーンボタンが押されたかどうか
	public bool IsTapFullScreen{
		get{
			return( is_tap_full_screen );
		}
	}

	// タッチ処理を有効にする
	public void TapFullScreenEnable( bool flag )
	{
		// The button and its BoxCollider are toggled together, and any earlier tap is cleared so
		// IsTapFullScreen starts false.
		btn_full_screen.enabled = flag;
		btn_full_screen.gameObject.GetComponent<BoxCollider>().enabled = flag;

		is_tap_full_screen = false;
	}

	// フルスクリーンタッチ
	private void OnTapFullScreen()
	{
		// The flag stays true until the next TapFullScreenEnable call.
		DebugUtils.Log( "OnTapFullScreen" );
		is_tap_full_screen = true;
	}


	//------------------------------------------------------
	// 制作アプリでは、RIRイベント時等に、アプリ終了するので、それ二器、リジューム時にポーズ画面が表示されるため、ストップしない実装とした.
	private void CallbackLeft()
	{
		DebugUtils.Log( "left" );
		// All three button callbacks only log and close the window; the pause state ends when
		// CallbackClose clears mw.
		mw.Close();
	}


	private void CallbackCenter()
	{
		DebugUtils.Log( "center" );
		mw.Close();
	}

	private void CallbackRight()
	{
		DebugUtils.Log( "right" );
		mw.Close();
	}


	private void CallbackClose()
	{
		DebugUtils.Log( "close" );
		// Clearing mw makes IsPause false and lets OnPause open a new window later.
		mw = null;
	}

	private void OnApplicationFocus( bool focusStatus )
	{
		DebugUtils.Log( "OnApplicationFocus:" + focusStatus );
	}

	private bool	is_focus_pause	= false;
	/// <summary>
	/// Nothing happens while the continue window or the skill confirmation window is open, during
	/// any tutorial, or while already paused.
	/// </summary>
	private void OnApplicationPause( bool pauseStatus )
	{
		DebugUtils.Log( "OnApplicationPause:" + pauseStatus );

		// ゲームオーバー中はスルー
		if( BaseSingleton<PlayerDeadStepManager>.Instance &&
			BaseSingleton<PlayerDeadStepManager>.Instance.IsOpenContinueWindow )
		{
			return;
		}

		// スキル発動番号保留中はスルー
		if( HudManager.Instance && HudManager.Instance.IsOpenSkillConfirmWindow() )
		{
			return;
		}

		// チュートリアル中はスルー
		if( BaseSingleton<GameWork>.Instance.quest_battle_work.tutorial_type != QuestBattleWork.TUTORIAL_TYPE.NORMAL )
		{
			return;
		}


		// ポーズ中はスルー
		if( IsPause ){
			return;
		}

		// The flag is true only on resume, when pauseStatus is false, so the pause window appears
		// on return rather than when leaving.
		is_focus_pause	= !pauseStatus;		// UpdateでOnPauseを呼ぶように変更
	}


	// OnApplicationFocus/OnApplicationPauseを両方つかうと、OnPauseが２回よばれるので、ガード
	private void OnPause()
	{
		DebugUtils.Log( "pause" );

		// Nothing is opened if a window already exists, or if there is no HUD manager or the HUD
		// does not allow pausing.
		if( mw ) {
			return;
		}
		
		// ポーズできない.
		if( (hud_manager == null) || (!(hud_manager.IsPauseEnable)) )
		{
			return;		// NG
		}

		// 開いてなかったら開く
		if( mw == null )
		{
			SoundManager.PlayDecideSound();

			// 引数のゲームオブジェクト > MonoBehaviourで指定
			mw	= PauseWindow.CreateWindow( gameObject,
				string.Empty, null );
		}
	}


	/// <summary>
	/// At most one skill runs at a time. Attack categories attach a component only for an enemy
	/// target with target_num 1 (single) or 99 (whole). Any other target leaves quest_skill_base
	/// null, so Init is skipped. Turn-based categories also set the skill icon.
	/// </summary>
	public void StartSkill( BattlePartyData bpd )
	{
		if( quest_skill_base != null )
		{
			return;
		}

		BattlePartyData.QuestSkillData	q_data	= bpd.quest_skill_data;
		switch( q_data.skill_category_id )
		{
		case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.HP_DOWN:
			quest_skill_base	= gameObject.AddComponent<QuestSkillEnemyHpDown>();
			break;

		case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK:
		case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK_CHANGE_ATK:
			if( q_data.target_type == BattlePartyData.QuestSkillData.TARGET_TYPE.ENEMY )
			{
				if( q_data.target_num == 1 )
				{
					quest_skill_base	= gameObject.AddComponent<QuestSkillElementAttackSimple>();
				}
				if( q_data.target_num == 99 )
				{
					quest_skill_base	= gameObject.AddComponent<QuestSkillElementAttackWhole>();
				}
			
			}
			break;

		case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK_HP_RECOVER:
			if( q_data.target_type == BattlePartyData.QuestSkillData.TARGET_TYPE.ENEMY )
			{
				if( q_data.target_num == 1 )
				{
					quest_skill_base	= gameObject.AddComponent<QuestSkillElementAttackSimple>();
				}
				if( q_data.target_num == 99 )
				{
					quest_skill_base	= gameObject.AddComponent<QuestSkillElementAttackWhole>();
				}
			}
			break;
		case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.HP_RECOVER_CHANGE_ATK:
			quest_skill_base	= gameObject.AddComponent<QuestSkillHpRecover>();
			break;

		case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.TURN_CHANGE_ATK:
			quest_skill_base	= gameObject.AddComponent<QuestSkillAttackUp>();
			QuestSkillManager.Instance.skill_icon.SetSkillIcon( q_data );
			break;
		case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.TURN_CHANGE_DMG:
			quest_skill_base	= gameObject.AddComponent<QuestSkillDamageReduce>();
			QuestSkillManager.Instance.skill_icon.SetSkillIcon( q_data );
			break;
		case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.CHANGE_TARGET:
			quest_skill_base	= gameObject.AddComponent<QuestSkillChangeTarget>();
			QuestSkillManager.Instance.skill_icon.SetSkillIcon( q_data );
			break;
		case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.EXTENSION_ATTACK_TIME:
			quest_skill_base	= gameObject.AddComponent<QuestSkillTimeExtension>();
			QuestSkillManager.Instance.skill_icon.SetSkillIcon( q_data );
			break;

		case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.FEVER_POINT_BONUS:
			quest_skill_base	= gameObject.AddComponent<QuestSkillFeverPointBonus>();
			QuestSkillManager.Instance.skill_icon.SetSkillIcon( q_data );
			break;
		default:
			// 攻撃以外だったらパススルーでスキル使用する。
			break;
		}

		// Init runs only when a component was attached; in every other case the call does nothing.
		if( quest_skill_base != null )
		{
			quest_skill_base.Init( bpd );
		}
	}

	// スキル発動できる状態かどうか
	public bool IsSkillUsable()
	{
		// 敵がなければスキル使えない
		bool	enemy_exist	= BaseSingleton<EnemyShipManager2>.Instance.IsExistAlivalEnemy;
		// In tutorials skill_enable stays true whatever the skill step phase; otherwise the skill
		// step must be in its touch-start phase.
		bool	skill_enable	= true;
		GameWork	work	= BaseSingleton<GameWork>.Instance;
		if( work.quest_battle_work.tutorial_type == QuestBattleWork.TUTORIAL_TYPE.NORMAL )
		{
			skill_enable	= BaseSingleton<SkillStepManager>.Instance.IsTouchStartPhase();
		}


		// All four conditions must hold: no active skill, not paused, a living enemy, and the
		// skill step allows it.
		if( ( quest_skill_base == null ) &&
			( IsPause == false ) &&
			( enemy_exist == true ) &&	// 敵がいなければスキル使えない
			( skill_enable == true ) )
		{
			return( true );
		}
		return( false );
	}

	public void BackQuestListPage( int quest_status )
	{
		GameWork	game	= BaseSingleton<GameWork>.Instance;
		// A null stage_id falls back to "1001"; the id "1" goes straight to the debug end page and
		// leaves the web history alone.
		string	stage_id	= "1001";
		if( game.quest_battle_work.stage_id != null )
		{
			stage_id	= game.quest_battle_work.stage_id;
		}

		if( game.quest_battle_work.stage_id == "1" )
		{
			game.simple_webview_url = EnvironmentConfig.DebugQuestEndURL;
			TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW, false);
			return;
		}

		game.simple_webview_url = EnvironmentConfig.BaseURL + "/quest/stage" + "?stage_id=" + stage_id;
		// This second assignment is the URL that is used; e.g. stage 1001 with status 2 gives
		// QuestAreaURL + "?stage_id=1001&tips_type=1&quest_status=2".
		game.simple_webview_url = EnvironmentConfig.QuestAreaURL + "?stage_id=" + stage_id + "&tips_type=1" + "&quest_status=" + quest_status;
		WebViewHistory.Instance.BackAndPeek();		// ２回Backしないとスキップしてトップぺーじに戻るので注意
		WebViewHistory.Instance.BackAndPeek();		// ２回Backしないとスキップしてトップぺーじに戻るので注意

		TFSceneManager.ChangeScene( TFSceneManager.SIMPLE_WEBVIEW , true);
	}

	// ダミーのバトル情報を作成
	private void CreateDummyBattleInfo()
	{
		// The three ship components are appended to enemy_ship_list without clearing it, and
		// ship_index values 0 to 2 refer to the ships in that order.
		GameWork	work	= BaseSingleton<GameWork>.Instance;

		// 自分
		work.my_ship_info.now_hp = DebugConfig.QuestBattleSetting.my_ship_max_hp;
		work.my_ship_info.max_hp = DebugConfig.QuestBattleSetting.my_ship_max_hp;

		// パーティーの設定
		{
			BattleShipInfo	battle_info	= null;

			// ボス一体、ボス以外二体
			for( int i = 0; i < 3; ++i )
			{
				battle_info = gameObject.AddComponent<BattleShipInfo>();
				work.quest_battle_work.enemy_ship_list.Add( battle_info );
				switch( i )
				{
				case 0:
					battle_info.SetStandardPartsName( "ship5001" );
					break;
				case 1:
					battle_info.SetStandardPartsName( "ship001" );
					break;
				case 2:
					battle_info.SetStandardPartsName( "ship020A" );
					break;
				}
			}
		}

		// 通常の敵情報
		EnemyShipInfo	enemy_a	= new EnemyShipInfo();
		enemy_a.now_hp		= DebugConfig.QuestBattleSetting.enemy_max_hp;
		enemy_a.max_hp		= DebugConfig.QuestBattleSetting.enemy_max_hp;
		enemy_a.element		= Element.ELEMENT.RED;
		enemy_a.ship_index	= 0;
		// With 99 revivals and a revival every turn, this enemy keeps returning for the whole
		// dummy battle.
		enemy_a.revive_cnt	= 99;	// 無限復活
		enemy_a.revive_turn	= 1;	// 毎ターン復活

		EnemyShipInfo	enemy_b	= new EnemyShipInfo();
		enemy_b.now_hp		= DebugConfig.QuestBattleSetting.enemy_max_hp;
		enemy_b.max_hp		= DebugConfig.QuestBattleSetting.enemy_max_hp;
		enemy_b.element		= Element.ELEMENT.RED;
		enemy_b.ship_index	= 2;
		enemy_b.revive_cnt	= 99;	// 無限復活
		enemy_b.revive_turn	= 1;	// 毎ターン復活

		// ボス情報
		EnemyShipInfo	boss	= new EnemyShipInfo();
		boss.now_hp			= DebugConfig.QuestBattleSetting.boss_max_hp;
		boss.max_hp			= DebugConfig.QuestBattleSetting.boss_max_hp;
		boss.ship_index		= 1;
		boss.is_boss		= true;

		// All three entries refer to the same enemy_a object, so a change made to one entry is
		// seen by all three.
		EnemyShipInfo[]	enemy_infos	= new EnemyShipInfo[]{ enemy_a, enemy_a, enemy_a };		// 通常の敵情報(順番ランダム)
		EnemyShipInfo[]	boss_infos	= new EnemyShipInfo[]{ boss };		// ボス


		// The phase list is replaced by one normal phase with one gold box, followed by a boss
		// phase with one wood box.
		work.quest_battle_work.battle_phase_list.Clear();
		work.quest_battle_work.battle_phase_list.Add( new BattlePhase( BattlePhase.AI_TYPE.STAY, BattlePhase.APPEAR_TYPE.NORMAL_RIGHT, 1.0f, enemy_infos, false ) );
		work.quest_battle_work.battle_phase_list[0].gold_box	= 1;

		BattlePhase phase = new BattlePhase( BattlePhase.AI_TYPE.STAY, BattlePhase.APPEAR_TYPE.NORMAL_RIGHT, 0f, boss_infos, true );
		work.quest_battle_work.battle_phase_list.Add( phase );	// ボス
		work.quest_battle_work.battle_phase_list[1].wood_box	= 1;

		work.quest_battle_work.crystal_num = 2;
	}

	// チュートリアル戦闘情報を作成
	private void CreateBattleInfoTutorial1()
	{
		// Replaces the phase list with two tutorial phases and fills in the party, giving player
		// HP 412.
		GameWork	work	= BaseSingleton<GameWork>.Instance;

		// 自分
		work.my_ship_info.now_hp = 412;
		work.my_ship_info.max_hp = 412;

		// パーティーの設定
		{
			BattleShipInfo	battle_info	= null;

			// ボス一体、ボス以外二体
			for( int i = 0; i < 3; ++i )
			{
				battle_info = gameObject.AddComponent<BattleShipInfo>();
				work.quest_battle_work.enemy_ship_list.Add( battle_info );
				switch( i )
				{
				case 0:
					battle_info.SetStandardPartsName( "ship5000" );
					break;
				case 1:
					battle_info.SetStandardPartsName( "ship5000" );
					break;
				case 2:
					battle_info.SetStandardPartsName( "ship020A" );
					break;
				}
			}
		}

		// 通常の敵情報
		EnemyShipInfo	enemy_a	= new EnemyShipInfo();
		enemy_a.swipe_count	= 9;
		enemy_a.now_hp			= 750;
		enemy_a.max_hp			= 750;
		enemy_a.attack			= 45;
		enemy_a.element		= Element.ELEMENT.BLUE;
		enemy_a.score			= 180;

		EnemyShipInfo[]	enemy_infos	= new EnemyShipInfo[]{ enemy_a };		// 通常の敵情報(順番ランダム)

		// Box counts are copied from the existing phases before the list is cleared, so the
		// rewards survive the rewrite.
		BattlePhase[]	battle_phase	= new BattlePhase[work.quest_battle_work.battle_phase_list.Count];
		for( int i = 0; i < battle_phase.Length; i++ )
		{
			battle_phase[i]	= new BattlePhase();
			battle_phase[i].gold_box	= work.quest_battle_work.battle_phase_list[i].gold_box;
			battle_phase[i].silver_box	= work.quest_battle_work.battle_phase_list[i].silver_box;
			battle_phase[i].wood_box	= work.quest_battle_work.battle_phase_list[i].wood_box;
		}

		BattlePhase[]	battle_phase_a	= new BattlePhase[2];
		for( int i = 0; i < battle_phase_a.Length; i++ )
		{
			battle_phase_a[i]	= new BattlePhase( BattlePhase.AI_TYPE.TUTORIAL, BattlePhase.APPEAR_TYPE.NORMAL_RIGHT, 1.5f, enemy_infos, false );
			// New phases take the boxes of the old phase at the same index; if there was only one
			// old phase, phase 1 keeps the defaults from the constructor.
			if( i < battle_phase.Length )
			{
				battle_phase_a[i].wood_box	= battle_phase[i].wood_box;
				battle_phase_a[i].silver_box	= battle_phase[i].silver_box;
				battle_phase_a[i].gold_box	= battle_phase[i].gold_box;
			}
		}

		work.quest_battle_work.battle_phase_list.Clear();
		work.quest_battle_work.battle_phase_list.Add( battle_phase_a[0] );
		work.quest_battle_work.battle_phase_list.Add( battle_phase_a[1] );

		// ４体が全員生存していく場合、チュートリアルのバトルパーティーデータはつくられていないから、ここでつくる
		if( TFSceneManager.GetPrevSceneName() == TFSceneManager.COMMUNICATION )
		{
			// Coming from the communication scene, only slots that already exist are adjusted;
			// battle_party_data must have at least five entries.
			for( int i = 0; i < 5; ++i )
			{
				BattlePartyData	bpd	= work.quest_battle_work.battle_party_data[i];
				if( bpd != null )
				{
					bpd.TotalAttack	        = 150;
					bpd.SkillPoint	= 100;
				}
			}
		}
		else
		{
			for( int i = 0; i < 5; ++i )
			{
				BattlePartyData	bpd	= work.quest_battle_work.battle_party_data[i];
				if( i < 4 )
				{
					if( bpd == null )
					{
						// This new party data is written back to the array slot.
						bpd	= new BattlePartyData();
						work.quest_battle_work.battle_party_data[i]	= bpd;
						// Empty slots 0 to 3 are filled, getting elements 1, 2, 3, 1 and 2000 HP;
						// slot 4 is skipped by the continue below.
						bpd.Element	= (i % 3) + 1;
						bpd.TotalHP	        = 2000;
						DebugUtils.Log( bpd.Element );
					}
				}
				else
				{
					continue;
				}

				bpd.TotalAttack	        = 150;
				bpd.SkillPoint	= 100;
			}
		}

		work.quest_battle_work.crystal_num = 2;
	}

	/// <summary>
	/// Sets player HP to 684, keeps one tutorial phase with the old first phase's boxes, and gives
	/// every party member a fixed attack, HP and skill value.
	/// </summary>
	private void CreateBattleInfoTutorial2()
	{
		GameWork	work	= BaseSingleton<GameWork>.Instance;

		// 自分
		work.my_ship_info.now_hp = 684;
		work.my_ship_info.max_hp = 684;

		// パーティーの設定
		{
			BattleShipInfo	battle_info	= null;

			// ボス一体、ボス以外二体
			for( int i = 0; i < 3; ++i )
			{
				battle_info = gameObject.AddComponent<BattleShipInfo>();
				work.quest_battle_work.enemy_ship_list.Add( battle_info );
				switch( i )
				{
				case 0:
					battle_info.SetStandardPartsName( "ship7003" );
					break;
				case 1:
					battle_info.SetStandardPartsName( "ship001" );
					break;
				case 2:
					battle_info.SetStandardPartsName( "ship020A" );
					break;
				}
			}
		}

		// 通常の敵情報
		EnemyShipInfo	enemy_a	= new EnemyShipInfo();
		enemy_a.swipe_count	= 9;
		enemy_a.now_hp			= 2500;
		enemy_a.max_hp			= 2500;
		enemy_a.attack			= 70;
		enemy_a.score			= 620;

		// The phase holds three references to one enemy_a object, so all three share the same
		// data.
		EnemyShipInfo[]	enemy_infos	= new EnemyShipInfo[]{ enemy_a, enemy_a, enemy_a };		// 通常の敵情報(順番ランダム)

		BattlePhase[]	battle_phase	= new BattlePhase[work.quest_battle_work.battle_phase_list.Count];
		for( int i = 0; i < battle_phase.Length; i++ )
		{
			battle_phase[i]	= new BattlePhase();
			battle_phase[i].gold_box	= work.quest_battle_work.battle_phase_list[i].gold_box;
			battle_phase[i].silver_box	= work.quest_battle_work.battle_phase_list[i].silver_box;
			battle_phase[i].wood_box	= work.quest_battle_work.battle_phase_list[i].wood_box;
		}

		BattlePhase[]	battle_phase_a	= new BattlePhase[1];
		for( int i = 0; i < battle_phase_a.Length; i++ )
		{
			battle_phase_a[i]	= new BattlePhase( BattlePhase.AI_TYPE.TUTORIAL, BattlePhase.APPEAR_TYPE.NORMAL_RIGHT, 1.5f, enemy_infos, false );
			if( i < battle_phase.Length )
			{
				battle_phase_a[i].wood_box	= battle_phase[i].wood_box;
				battle_phase_a[i].silver_box	= battle_phase[i].silver_box;
				battle_phase_a[i].gold_box	= battle_phase[i].gold_box;
			}
		}
		work.quest_battle_work.battle_phase_list.Clear();
		work.quest_battle_work.battle_phase_list.Add( battle_phase_a[0] );

		for( int i = 0; i < 5; ++i )
		{
			BattlePartyData	bpd	= work.quest_battle_work.battle_party_data[i];
			if( bpd != null )
			{
				bpd.TotalAttack        = 250;
				bpd.TotalHP            = 2000;
				bpd.SkillPoint = 100;
				bpd.quest_skill_data.value_1	= 1000000;
				// Slot 0 becomes a 5000 attack skill; StartSkill attaches a component for it only
				// if its existing target_type is ENEMY and its target_num is 1 or 99, since
				// neither is set here.
				if( i == 0 )
				{
					bpd.quest_skill_data.skill_category_id	= BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK;
					bpd.quest_skill_data.value_1	= 5000;
				}
			}
		}
		work.quest_battle_work.crystal_num = 2;
	}

	/// <summary>
	/// Turns the SoundManager listener back on, undoing the change made in Awake.
	/// </summary>
	void OnDestroy()
	{
		GameObject	sound	= null;
		sound	= GameObject.Find( "SoundManager" );
		if( sound != null )
		{
			sound.GetComponent<AudioListener>().enabled	= true;
		}
	}

}
