/*
 * Runs the boss quest battle scene. Start optionally builds debug or tutorial battle data, then
 * builds the player's ship from the shared MissionBattleWork data and places it and the camera;
 * Update then scrolls the stage every frame. Awake publishes the singleton and adds the step
 * manager, so other components reach this manager through Instance. During battle, ApplyDamage
 * scales and caps incoming damage, hands it to the player's BossShipControl, and drives sound,
 * voice, screen and camera feedback. OnDestroy clears the singleton and re-enables the sound
 * manager's AudioListener.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart
{
	public class BossQuestBattleManager : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake and cleared in OnDestroy, so Instance is null before Awake and after the
		/// object is destroyed.
		/// </summary>
		private static BossQuestBattleManager					instance					= null;							// BossBattleManagerのインスタンス

		/// <summary>
		/// Found in Start by the object name "ImageEffectPanel"; ApplyDamage uses it for the damage
		/// flash, so ApplyDamage must not run before Start.
		/// </summary>
		private BattleScreenEff									effectViewCtl;
		/// <summary>
		/// Start overwrites this with BossEnemyShipManager2.Instance, so any value set in the
		/// inspector is replaced.
		/// </summary>
		public BossEnemyShipManager2							enemy_ship_manager;
		public BossTouchManager									touch_manager;
		public BossQuestCameraManager							camera_manager;
		public BossHudManager									hud_manager;
		/// <summary>
		/// Start replaces this with the ship object loaded into boss_my_ship_info; ApplyDamage and
		/// ChainRecoveryHp fetch BossShipControl from it.
		/// </summary>
		public GameObject										player_ship;
		/// <summary>
		/// Cache for PlayerShip, filled on first access.
		/// </summary>
		private BossShipControl									playerShip					= null;							// 自機の戦闘パーツ
		/// <summary>
		/// Static and public, so it is shared by every instance and can be changed from outside;
		/// ChainRecoveryHp passes it unchanged to RecoveryHp.
		/// </summary>
		public static long RECOVER_HP = 10;						// スキルコマンド発動時の回復量

		/// <summary>
		/// Only read and written through UseSkillCount; this class never changes it on its own.
		/// </summary>
		private int												useSkillCount;

		/// <summary>
		/// Start sets left_cam_pos to the computed camera start and right_cam_pos to its mirror
		/// across x = 0, so left (3, 5, 0) gives right (-3, 5, 0).
		/// </summary>
		public Vector3 right_cam_pos;
		public Vector3 left_cam_pos;

		private UIButton btn_full_screen;
		/// <summary>
		/// Set to true by the button's OnTapFullScreen message; Start and TapFullScreenEnable reset
		/// it to false.
		/// </summary>
		private bool is_tap_full_screen;

		/// <summary>
		/// Unity runs every Awake before any Start, so other components can use Instance in their
		/// Start.
		/// </summary>
		private void Awake() {
			Application.targetFrameRate = 60;
			instance = this;
			AtlasUtil.CheckAndSetAllMaterialTexture();
			this.gameObject.AddComponent<BossBattleStepManager>();
		}

		/// <summary>
		/// インスタンスを取得
		/// </summary>
		public static BossQuestBattleManager Instance {
			get {
				return instance;
			}
		}
		public static BossQuestBattleManager Get() { return Instance; }
		
		/// <summary>
		/// 戦闘に出ている自機のインスタンスを取得
		/// </summary>
		public BossShipControl PlayerShip {
			get {
				// Only the first lookup is cached. If player_ship is reassigned afterwards, the
				// component from the earlier object is still returned.
				if (playerShip == null) {
					playerShip = player_ship.GetComponent<BossShipControl>();
				}
				return playerShip;
			}
		}

		/// <summary>
		/// クエの総スキル発動回数
		/// </summary>
		public int UseSkillCount {
			get { return useSkillCount; }
			set { useSkillCount = value; }
		}

		// Use this for initialization
		void Start()
		{
			// gw is used only as an existence check, through Unity's object-to-bool conversion.
			var gw = GameWork.Instance;
			this.enemy_ship_manager = BossEnemyShipManager2.Instance;

			// デバッグ用対戦シーン直読みなら戦闘情報を作る
			if( gw && DebugConfig.QuestBattleSetting.is_create_dummy_battle_info && TFSceneManager.GetPrevSceneName() == "Initialize" ) {
				// Runs only when the debug flag is on and the scene was entered straight from
				// Initialize. A tutorial case below then rebuilds the same lists.
				this.CreateDummyBattleInfo();
			}
			
			NguiSetting.ResizeScreen();

			MissionBattleWork work = MissionBattleWork.Instance;
			// The tutorial cases clear and replace the enemy and phase data and attach a scene
			// script. TRIAL reuses the tutorial 2 data with BossTutorialScene03. Other types keep
			// the data already in MissionBattleWork.
			switch( work.tutorial_type ){
			case MissionBattleWork.TUTORIAL_TYPE.SCENE_1:		// チュートリアルバトル1回目
				this.CreateBattleInfoTutorial1();
				this.gameObject.AddComponent<BossTutorialScene01>();
				break;
			case MissionBattleWork.TUTORIAL_TYPE.SCENE_2:		// チュートリアルバトル2回目
				this.CreateBattleInfoTutorial2();
				this.gameObject.AddComponent<BossTutorialScene02>();
				break;
			case MissionBattleWork.TUTORIAL_TYPE.TRIAL:			// 勝率UP試練
				this.CreateBattleInfoTutorial2();
				this.gameObject.AddComponent<BossTutorialScene03>();
				break;
			}
			// Falls back to "bgm_2000" when the stage BGM name is null or empty.
			if( string.IsNullOrEmpty(MissionBattleWork.Instance.Model.stage_info.bgm) ) {
				SoundManager.PlayBgm( "bgm_2000" );
			}
			else {
				SoundManager.PlayBgm( MissionBattleWork.Instance.Model.stage_info.bgm );
			}

			AttackObject.IgnoreCollisionLayer();

			// レイヤ設定によって障害物による味方の弾の退避を行わない。
			Physics.IgnoreLayerCollision( AttackObject.ENEMY_SHIP_LAYER, AttackObject.ENEMY_SHIP_LAYER );
			Physics.IgnoreLayerCollision( AttackObject.PLAYER_SHIP_LAYER, AttackObject.ENEMY_SHIP_LAYER );

			// Update moves this stage by stage_velocity every frame, so Update depends on these
			// assignments having run.
			this.stage = MissionBattle.MissionBattleManager.Instance.stage;
			this.stage_velocity = MissionBattle.MissionBattleManager.Instance.stage_velocity;

			// 自機生成
			var ship = GameObject.Find("ShipBase");
			string core_parts_template_for_blank = null;
			Transform follower_parts_obj = null;
			
			// The first body part ID names a child of ShipBase. If the list is empty or its first
			// entry is null, follower_parts_obj stays null and the else branch runs.
			List<string> parts_list = work.Model.my_ship_parts.BodyPartsIDs;
			if( parts_list.Count > 0 && parts_list[0] != null ) {// ボディ
				core_parts_template_for_blank = parts_list[0];
				follower_parts_obj = ship.transform.FindChild(core_parts_template_for_blank);
			}
			
			// In the follower case, any previous BossBattleShipInfo is destroyed. A new one is
			// added to the found child, filled from that child's BaseBattleShipInfo and updated
			// from the parts model, then stored as the current ship info.
			if( follower_parts_obj != null && work.Model.ExistFollowerPart ) {
				if( work.boss_my_ship_info != null ) {
					GameObject.Destroy( work.boss_my_ship_info );
					work.boss_my_ship_info = null;
				}
				var follower = follower_parts_obj.gameObject.AddComponent<BossBattleShipInfo>();
				var follower_info = follower_parts_obj.GetComponent<MissionBattle.BaseBattleShipInfo>();
				follower.CopyData( follower_info );
				
				MissionBattleModel model = MissionBattleWork.Instance.Model;
				model.my_ship_parts.UpdateBattleShipInfo(follower);
				work.boss_my_ship_info = follower;
			}
			else {
				// プレイヤーの戦闘パーツ設定
				work.boss_my_ship_info.ShipName = parts_list[0];
				// Otherwise the existing ship info is named after the first body part, loads its
				// prefab on the player layer, and takes attack and HP from the model, so current
				// and max HP start equal.
				MissionBattleWork.Instance.Model.my_ship_parts.UpdateBattleShipInfo( work.boss_my_ship_info );
				work.boss_my_ship_info.LoadPrefab( AttackObject.PLAYER_SHIP_LAYER );
				work.boss_my_ship_info.attack = MissionBattleWork.Instance.Model.atatck;
				work.boss_my_ship_info.max_hp = MissionBattleWork.Instance.Model.hp;
				work.boss_my_ship_info.now_hp = MissionBattleWork.Instance.Model.hp;
			}

			// 位置、回転、親を設定して上げなければならない。
			work.boss_my_ship_info.obj_ship.transform.position = ship.transform.position;
			work.boss_my_ship_info.obj_ship.transform.rotation = ship.transform.rotation;
			// Position and rotation are copied first, so the ship lands on ShipBase's pose before
			// being parented to it.
			work.boss_my_ship_info.obj_ship.transform.parent = ship.transform;
			
			// From here player_ship is the loaded ship. PlayerShip, if first read after this,
			// returns the BossShipControl added below.
			this.player_ship = work.boss_my_ship_info.obj_ship;
			player_ship.layer = AttackObject.PLAYER_SHIP_LAYER;
			Rigidbody rb = work.boss_my_ship_info.obj_ship.GetComponent<Rigidbody>();
			// Gravity is off so the rigidbody does not drop the ship out of place.
			rb.useGravity = false;
			
			var gameObject = player_ship;
			var cont = gameObject.AddComponent<BossShipControl>();
			cont.Init(0, work.boss_my_ship_info, 0, 1.5f);
			
			// コライダーに設定されているHPを加味する。
			cont.NowHP = (work.boss_my_ship_info.now_hp);
			// HP is assigned after Init, so the ship info's values win over anything Init may have
			// set.
			cont.MaxHP = (work.boss_my_ship_info.max_hp);
			
			// 自機コライダの基底Y値をカメラ初期座標とする。
			gameObject = GameObject.Find("MainCamera");
			// The camera starts at the collider centre, raised by 1.5 capsule radii: a centre y of
			// 2 and a radius of 1 give a camera y of 3.5.
			Vector3 v = cont.GetCollisionCenter();
			CapsuleCollider col = cont.battle_ship_info.hit_obj.GetComponent<CapsuleCollider>();
			v.y += col.radius * 1.5f;
			gameObject.transform.position = v;
			
			// カメラ座標を記録しておき、パーツ切り替えの視点位置を計算する。
			left_cam_pos = v;
			right_cam_pos = left_cam_pos;
			right_cam_pos.x = -right_cam_pos.x;

			var object_path = BossHudManager.panel_path;

			gameObject = GameObject.Find(object_path + "/ButtonFullScreen");
			// The button starts disabled; TapFullScreenEnable turns it on later.
			btn_full_screen = gameObject.GetComponent<UIButton>();
			btn_full_screen.enabled = false;
			is_tap_full_screen = false;

			var obj = this.gameObject.AddComponent<TargetPattern>();

			effectViewCtl = GameObject.Find("ImageEffectPanel").GetComponent<BattleScreenEff>();

		}

		/// <summary>
		/// 毎フレーム更新
		/// </summary>
		void Update() {
			// Scaling by deltaTime makes the scroll frame-rate independent: a velocity of (0, 0,
			// -2) moves the stage 2 units per second, about 0.033 per frame at 60 fps.
			stage.transform.position += this.stage_velocity * Time.deltaTime;
		}

		/// <summary>
		/// 自機にダメージを与える
		/// </summary>
		/// <param name="damage">ダメージ</param>
		public void ApplyDamage( int effectType, Element.ELEMENT elem, long damage ) {

			// Damage is adjusted in order: element rate, then the cap, then an active damage
			// reduction. Only the final value reaches the ship.
			BossShipControl ship = player_ship.GetComponent<BossShipControl>();

			// Multiplying and casting to long truncates, so 101 damage at rate 0.75 gives 75.
			float rate = BossPartsSkillManager.Instance.Category101( elem );

			damage = (long)( damage * rate );

			var max_damage = BossPartsSkillManager.Instance.Category103();
			// The cap applies after the element rate, so a high rate cannot push damage past
			// Category103's maximum.
			if( damage > max_damage ) damage = (long)max_damage;

			BossQuestSkillManager.DamageReduce dr = BossQuestSkillManager.Instance.damage_reduce;
			// A reduction applies only while its timer is above zero, and only when its element
			// matches the attack, is 0, or is ALL.
			if( dr.time > 0f ) {
				if( elem == dr.element || dr.element == 0 || dr.element == Element.ELEMENT.ALL ) {
					damage = (long)( damage * dr.damage_rate );
				}
				ship.ApplyDamage( damage );
			} else {
				ship.ApplyDamage( damage );
			}

			// Effects play only when the final damage is positive, so damage reduced to 0 is
			// silent.
			if( damage > 0 ){
				SoundManager.PlaySound( "se_damage", true );
				
				// effectType 0 plays a damage or death voice, the screen flash and a full shake.
				// Any other value plays a half shake, and a death voice only when the ship died,
				// after stopping every other voice.
				if(effectType == 0){// あたった

					if ( !ship.IsDead() ) {
						MissionBattle.MissionBattleManager.Instance.OnPlayVoice( SoundManager.VoiceType.Damage );
					}else{
						MissionBattle.MissionBattleManager.Instance.OnPlayVoice( SoundManager.VoiceType.IsDead );
					}
					effectViewCtl.SetDamageStart();
					camera_manager.ShakeCamera();
				}else{
					
					if ( ship.IsDead() ) {
						SoundManager.StopAllVoice();
						MissionBattle.MissionBattleManager.Instance.OnPlayVoice( SoundManager.VoiceType.IsDead );
					}
					camera_manager.HalfShakeCamera();
				}
				
			}

		}



		// 戦闘復帰スキルコマンド発動
		public void ChainRecoveryHp() {
			// Looked up on each call rather than through the PlayerShip cache.
			BossShipControl ship = player_ship.GetComponent<BossShipControl>();
			ship.RecoveryHp( BossQuestBattleManager.RECOVER_HP );
		}

		/// <summary>
		/// 戦闘を終了する（BossTitleScreenより）
		/// </summary>
		void OnQuit() {
			DebugUtils.Log( "OnQuit" );
		}

		// フルスクリーンボタンが押せるか
		public bool IsTapFullScreen {
			get {
				return is_tap_full_screen;
			}
		}

		// フルスクリーンボタンが押せるようにする
		public void TapFullScreenEnable( bool enable ) {
			// The BoxCollider is switched together with the UIButton so the button can only be
			// tapped when it is enabled. Clearing the flag stops a tap made before this call from
			// counting.
			btn_full_screen.enabled = enable;
			btn_full_screen.gameObject.GetComponent<BoxCollider>().enabled = enable;
			is_tap_full_screen = false;
		}

		/// <summary>
		/// フルスクリーンボタンが押された
		/// </summary>
		void OnTapFullScreen() {
			DebugUtils.Log( "OnTapFullScreen" );
			// Callers poll IsTapFullScreen to see that this message arrived.
			is_tap_full_screen = true;
		}

		// ゲームのフォーカスを失った時(ホームボタンを押した時など（現在、何もしない：2015/06/11）)
		void OnApplicationFocus( bool focusStatus ) {
			DebugUtils.Log( "OnApplicationFocus:" + focusStatus );
		}

		// アプリケーションが一時停止状態になった時
		void OnApplicationPause( bool pauseStatus ) {
			DebugUtils.Log( "OnApplicationPause:" + pauseStatus );
			// Both checks use Unity's object-to-bool conversion, so a missing manager simply skips
			// its check.
			if( BossPlayerDeadStepManager.Instance && BossPlayerDeadStepManager.Instance.IsOpenContinueWindow ) return;
			if( BossHudManager.Instance && BossHudManager.Instance.IsOpenSkillConfirmWindow() ) return;

			MissionBattleWork work = MissionBattleWork.Instance;
			switch( work.tutorial_type ){
			case MissionBattleWork.TUTORIAL_TYPE.SCENE_1:// チュートリアルバトル1回目
				return;
			}
		}


		/// <summary>
		/// スキル発動開始
		/// </summary>
		public void StartSkill(BattlePartyData bpd) {
			// クエスト前に振っていたスキル効果を発動
			BossQuestSkillManager.Instance.SetSkillBase( bpd );
		}

		
		/// <summary>
		/// スキル発動するとき、条件を満たしているか判定する
		/// </summary>
		/// <returns></returns>
		public bool IsSkillUsable() {
			// Skills are refused while the battle is paused, when no enemy is alive, or once the
			// boss is defeated.
			bool	result				= true;

			bool isExistAlivalEnemy		= BossEnemyShipManager2.Instance.IsExistAlivalEnemy;

			if( MissionBattle.MissionBattleManager.Instance.IsPause || isExistAlivalEnemy == false || BossEnemyShipManager2.Instance.DefeatBossEnemy ) {
				result = false;
			}
			return result;
		}

		// クエストエリア画面へ戻る
		public void BackQuestListPage( int quest_status ) {

			var gw = GameWork.Instance;

			// "1001" is used only when no stage_id is stored.
			string area_id = "1001";
			
			if( MissionBattleWork.Instance.stage_id != null ) {
				area_id = MissionBattleWork.Instance.stage_id;
			}
			// For stage_id "1" the scene changes to the debug quest-end URL, with no history
			// changes and false as the last ChangeScene argument.
			if( MissionBattleWork.Instance.stage_id == "1") {//べっ甲のパーツごり押し時間稼ぎイベント中の特例
				gw.simple_webview_url = EnvironmentConfig.DebugQuestEndURL;
				TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW, false);
			}else{
				gw.simple_webview_url = EnvironmentConfig.BaseURL+"/quest/stage?stage_id="+area_id.ToString();
				// The final URL carries stage_id, tips_type=1 and the given quest_status.
				gw.simple_webview_url = EnvironmentConfig.QuestAreaURL + "?stage_id=" + area_id.ToString() + "&tips_type=1&quest_status=" + quest_status.ToString();

				MissionInfo mission = MissionBattleWork.Instance.Model.mission_info;
				// In a raid event, the accumulated add_damage is encrypted and appended as
				// "param", then reset to 0 so a later return starts from zero.
				if( mission.is_raid_event ) {
					string param = Encryptor.Encrypt( Encryptor.key, Encryptor.iv, mission.add_damage.ToString() );
					gw.simple_webview_url += "&param=" + param;
					mission.add_damage = 0;
				}

				// Two web view history entries are popped before the scene change.
				WebViewHistory.Instance.BackAndPeek();
				WebViewHistory.Instance.BackAndPeek();
				TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW, true);
			}

		}
		#region デバッグメソッド

		/// <summary>
		/// Debug data: three enemy parts and three enemies. ship_index maps each enemy to a part: 0
		/// is the boss part, 1 and 2 are the escorts.
		/// </summary>
		private void CreateDummyBattleInfo() {
			GameWork gw = GameWork.Instance;
			MissionBattleWork work = MissionBattleWork.Instance;
			
			// 敵パーツ
			work.boss_enemy_ship_list.Clear();


			work.boss_my_ship_info.now_hp = DebugConfig.QuestBattleSetting.my_ship_max_hp;
			work.boss_my_ship_info.max_hp = DebugConfig.QuestBattleSetting.my_ship_max_hp;

			for(int i=0; i<3; i++) {
				BossBattleShipInfo info = this.gameObject.AddComponent<BossBattleShipInfo>();
				work.boss_enemy_ship_list.Add(info);
				switch(i) {
					case 0:// ボス
						info.SetStandardPartsName("ship036");
						break;
					case 1:// 取り巻き（赤）
						info.SetStandardPartsName("ship5001");
						break;
					case 2:// 取り巻き（赤）２体目
						info.SetStandardPartsName("ship5001");
						break;
				}
			}
			// 敵データ
			EnemyShipInfo info1 = new EnemyShipInfo();
			info1.now_hp = DebugConfig.QuestBattleSetting.enemy_max_hp;
			info1.max_hp = DebugConfig.QuestBattleSetting.enemy_max_hp;
			info1.element = Element.ELEMENT.RED;
			info1.ship_index = 1;
			// The escorts get a revive count of 1000000, with revive times of 10 and 2 seconds.
			info1.revive_cnt = 1000000;
			info1.revive_time = 10f;

			EnemyShipInfo info2 = new EnemyShipInfo();
			info2.now_hp = DebugConfig.QuestBattleSetting.enemy_max_hp;
			info2.max_hp = DebugConfig.QuestBattleSetting.enemy_max_hp;
			info2.element = Element.ELEMENT.RED;
			info2.ship_index = 2;
			info2.revive_cnt = 1000000;
			info2.revive_time = 2f;

			EnemyShipInfo info3 = new EnemyShipInfo();
			info3.now_hp = DebugConfig.QuestBattleSetting.boss_max_hp;
			info3.max_hp = DebugConfig.QuestBattleSetting.boss_max_hp;
			info3.ship_index = 0;
			info3.is_boss = true;

			EnemyShipInfo [] enemy_info = {info3, info1, info2};

			// 実質１フェイズしかないが、まぁいいか
			work.Model.boss_phase_list.Clear();
			// One phase holds all three enemies: the boss first, then the two escorts.
			BattlePhase phase = new BattlePhase(BattlePhase.AI_TYPE.STAY, BattlePhase.APPEAR_TYPE.NORMAL_RIGHT, 0f, enemy_info, true);
			phase.enemy_enter_condition = 100;
			phase.enemy_revive_condition = 0;
			phase.battle_end_condition = 2;
			phase.has_lesser_enemies = true;

			work.boss_battle_phase_list.Add( phase );
			work.boss_battle_phase_list[0].gold_box = 1;// デバッグのが使う

			// boundsSize adds up the z size of the part each enemy uses, picked through its
			// ship_index.
			for( int i = 0 ; i < enemy_info.Length ; ++i ){
				BossBattleShipInfo bsi = work.boss_enemy_ship_list[enemy_info[i].ship_index];
				phase.boundsSize += bsi.bounds.size.z;
			}
			Debug.Log( "bp.boundsSize = " + phase.boundsSize );
			
			gw.quest_battle_work.crystal_num = 2;

		}



		#endregion

		// チュートリアル１バトル用データ
		private void CreateBattleInfoTutorial1() {
			GameWork gw = GameWork.Instance;
			MissionBattleWork work = MissionBattleWork.Instance;
			
			// 敵パーツ
			work.boss_enemy_ship_list.Clear();

			// Tutorial 1 fixes the player's HP at 412.
			work.boss_my_ship_info.now_hp = 412;
			work.boss_my_ship_info.max_hp = 412;

			for(int i=0; i<3; i++) {
				BossBattleShipInfo info = this.gameObject.AddComponent<BossBattleShipInfo>();
				work.boss_enemy_ship_list.Add(info);
				switch(i) {
					case 0:// ボス
						info.SetStandardPartsName("ship001");
						break;
					case 1:// 取り巻き（赤）
						info.SetStandardPartsName("ship5005");
						break;
					case 2:// 取り巻き（赤）２体目
						info.SetStandardPartsName("ship5009");
						break;
				}
			}
			// 敵データ
			EnemyShipInfo info1 = new EnemyShipInfo();
			// Only one enemy is used, the boss, with a single alert filled with tutorial boss
			// data.
			info1.swipe_count = 9;
			info1.now_hp = 1000;
			info1.max_hp = 1000;
			info1.attack = 100;
			info1.element = Element.ELEMENT.RED;
			info1.score = 0;

			info1.is_boss = true;
			info1.alertInfo.Add( new BossAlertInfo() );
			info1.alertInfo[0].SetTutorialBossData();

			EnemyShipInfo [] enemy_info = {info1};

			// bp has length 1, so the check inside the next loop is true for the single phase,
			// which gets SetDropCount(0, 0, 0).
			BattlePhase[] bp = new BattlePhase[1];
			for(int i=0; i<bp.Length; i++) {
				bp[i] = new BattlePhase();
			}

			BattlePhase[] phase = new BattlePhase[1];
			for(int i=0; i<phase.Length; i++) {
				phase[i] = new BattlePhase(BattlePhase.AI_TYPE.TUTORIAL, BattlePhase.APPEAR_TYPE.NORMAL_RIGHT, 1.5f, enemy_info, true);
				if(i < bp.Length) {
					phase[i].SetDropCount(0, 0, 0);
				}
			}

			work.boss_battle_phase_list.Clear();
			work.boss_battle_phase_list.Add( phase[0] );

			var count = work.Model.battle_party_data.Length;
			// Coming from the COMMUNICATION scene, only existing party entries are changed.
			// Otherwise empty slots 0 to 3 are filled with new members whose element cycles as (i
			// % 3) + 1, so slots 0 to 3 get 1, 2, 3, 1; slots from 4 on are skipped.
			if( TFSceneManager.GetPrevSceneName() == TFSceneManager.COMMUNICATION ) {
				for( int i = 0 ; i < count ; i++ ) {
					var bpd = work.Model.battle_party_data[i];
					if( bpd == null ) continue;
					bpd.TotalAttack = 150;
					bpd.SkillPoint = 100;
				}
			}else {
				for( int i = 0 ; i < count ; i++ ) {
					var bpd = work.Model.battle_party_data[i];
					if( i < 4 ) {
						if( bpd == null ) {
							bpd = new BattlePartyData();
							work.Model.battle_party_data[i] = bpd;
							bpd.Element = ( i % 3 ) + 1;
							bpd.TotalHP = 2000;
							DebugUtils.Log( bpd.Element );
						}
					}else {
						continue;
					}
					bpd.TotalAttack = 150;
					bpd.SkillPoint = 100;
				}
			}

			gw.quest_battle_work.crystal_num = 2;

		}

		// チュートリアル2バトル用データ
		private void CreateBattleInfoTutorial2() {
			GameWork gw = GameWork.Instance;
			MissionBattleWork work = MissionBattleWork.Instance;
			
			// 敵パーツ
			work.boss_enemy_ship_list.Clear();
			
			// Tutorial 2 fixes the player's HP at 684.
			work.boss_my_ship_info.now_hp = 684;
			work.boss_my_ship_info.max_hp = 684;
			
			for(int i=0; i<3; i++) {
				BossBattleShipInfo info = this.gameObject.AddComponent<BossBattleShipInfo>();
				work.boss_enemy_ship_list.Add(info);
				switch(i) {
					case 0:// ボス
						info.SetStandardPartsName("ship001");
						break;
					case 1:// 取り巻き（赤）
						info.SetStandardPartsName("ship5005");
						break;
					case 2:// 取り巻き（赤）２体目
						info.SetStandardPartsName("ship5009");
						break;
				}
			}
			// 敵データ
			EnemyShipInfo info1 = new EnemyShipInfo();
			info1.ship_index = 0;
			info1.element = Element.ELEMENT.RED;
			info1.max_hp = 3000;
			info1.now_hp = 3000;
			info1.attack = 200;
			info1.score = 0;
			info1.is_boss = true;
			info1.alertInfo.Add( new BossAlertInfo() );
			info1.alertInfo[0].SetTutorialBossData();

			EnemyShipInfo info2 = new EnemyShipInfo();
			info2.now_hp = 1000;
			info2.max_hp = 1000;
			info2.attack = 50;
			info2.element = Element.ELEMENT.GREEN;
			info2.ship_index = 1;
			info2.revive_cnt = 0;
			info2.revive_time = 0.1f;

			info2.alertInfo.Add( new BossAlertInfo() );
			info2.alertInfo[0].SetTutorialEnemyData();

			EnemyShipInfo info3 = new EnemyShipInfo();
			info3.now_hp = 1000;
			info3.max_hp = 1000;
			info3.attack = 50;
			info3.element = Element.ELEMENT.BLUE;
			info3.ship_index = 2;
			info3.revive_cnt = 0;
			info3.revive_time = 0.1f;
			info3.alertInfo.Add( new BossAlertInfo() );
			info3.alertInfo[0].SetTutorialEnemyData();


			// Boss, green escort and blue escort, with ship_index 0, 1 and 2 pointing at the three
			// parts added above.
			EnemyShipInfo [] enemy_info = {info1,info2,info3};

			BattlePhase[] bp = new BattlePhase[1];
			for(int i=0; i<bp.Length; i++) {
				bp[i] = new BattlePhase();
			}
			
			BattlePhase[] phase = new BattlePhase[1];
			for(int i=0; i<phase.Length; i++) {
				phase[i] = new BattlePhase(BattlePhase.AI_TYPE.TUTORIAL, BattlePhase.APPEAR_TYPE.NORMAL_RIGHT, 1.5f, enemy_info, true);
				phase[i].enemy_enter_condition = 100;
				phase[i].enemy_revive_condition = 1;
				phase[i].battle_end_condition = 2;
				phase[i].has_lesser_enemies = true;
				phase[i].is_boss = true;
				if(i < bp.Length) {
					phase[i].SetDropCount(0, 0, 0);
				}
			}
			
			work.boss_battle_phase_list.Clear();
			work.boss_battle_phase_list.Add( phase[0] );
			

			var count = work.Model.battle_party_data.Length;
			for( int i = 0 ; i < count ; i++ ) {
				var bpd = work.Model.battle_party_data[i];
				if( bpd == null )continue;
				bpd.TotalAttack = 250;
				bpd.TotalHP = 2000;
				bpd.SkillPoint = 100;
				bpd.quest_skill_data.value_1 = 500;// 攻撃スキルで３体を一撃死させるため、仕方なくダメージ補正
				// The first party member becomes an attack skill with value 5000, replacing the
				// 500 set just before.
				if( i == 0 ) {
					bpd.quest_skill_data.skill_category_id = BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK;
					bpd.quest_skill_data.value_1 = 5000;
				}
			}

			gw.quest_battle_work.crystal_num = 2;
			
		}

		// 破棄時にUnityによって呼び出される
		void OnDestroy() {
			// SoundManagerのAudioListenerを有効にする
			GameObject sound_manager = GameObject.Find( "SoundManager" );
			if( sound_manager != null ) {
				// The sound manager's listener is switched back on when this battle object goes
				// away.
				sound_manager.GetComponent<AudioListener>().enabled = true;
			}

			// Clearing the singleton makes Instance return null once the battle is destroyed.
			instance = null;
		}

		/// <summary>
		/// Assigned in Start from MissionBattleManager; Update moves this stage by stage_velocity.
		/// </summary>
		public GameObject	stage;
		public Vector3		stage_velocity;
	}
}
