/*
 * Sets up and runs a two-ship boss battle scene as a Unity component. Start adds the helper
 * managers to this object, places the own ship and the rival from the MissionBattleWork singleton,
 * attaches a BossShipControl to each and finds the HUD labels. Only then does it set is_init. Each
 * later Update refreshes the HP labels and the countdown and steps INIT, WAIT_MATCHING, BATTLE,
 * END; once either ship has been dead for over five seconds the scene changes to a web view. Slot
 * 0 of ship and ship_ctrl holds the own ship and slot 1 the rival, and other classes reach both
 * through the static Instance.
 */
using UnityEngine;

namespace BossPart
{
	/// <summary>
	/// ボス戦シーンマネージャー.
	/// </summary>
	public class BossBattleSceneManager : MonoBehaviour
	{
		/// <summary>
		/// インスタンス.
		/// </summary>
		private static BossBattleSceneManager battle_scene_manager;
		/// <summary>
		/// 行動.
		/// </summary>
		private enum STEP
		{
			INIT,				// 初期化.
			WAIT_MATCHING,		// マッチング待ち.
			BATTLE,				// バトルシーン.
			END,				// 終了.
		};

		/// <summary>
		/// アタックオブジェクトマネージャー.
		/// </summary>
		public BossAttackObjectManager attack_object_manager;
		/// <summary>
		/// エフェクトマネージャー.
		/// </summary>
		public BossEffectManager effect_manager;
		/// <summary>
		/// カメラ演出、コントロール
		/// </summary>
		public BossCameraManager camera_manager;
		/// <summary>
		/// アニメーションマネージャー(ReplayData用？)
		/// </summary>
		public AnimationManager anim_manager;
		/// <summary>
		/// 空のマネージャー
		/// </summary>
		public SkyManager sky_manager;
		/// <summary>
		/// 船の入力判定
		/// </summary>
		public BossShipControl[] ship_ctrl;
		/// <summary>
		/// 船のゲームオブジェクト
		/// </summary>
		public GameObject[] ship;
		/// <summary>
		/// 現在の行動.
		/// </summary>
		private STEP step;
		/// <summary>
		/// プレイヤー名表示用ラベル(HPも含む)
		/// </summary>
		private UILabel[] label;
		/// <summary>
		/// 制限時間表示用ラベル
		/// </summary>
		private UILabel timer_label;
		/// <summary>
		/// 残り時間.
		/// </summary>
		private float game_timer = 60.0f;

		private GameObject stage;
		public Vector3 stage_velocity;

		/// <summary>
		/// 弾発射時間加算用.
		/// </summary>
		private float my_bullet_time = 1.0f;
		/// <summary>
		/// ミサイル発射時間加算用.
		/// </summary>
		private float my_missile_time;
		/// <summary>
		/// 魔素弾発射時間加算用.
		/// </summary>
		private float my_magic_time;
		/// <summary>
		/// 戦闘不能状態時間加算用
		/// </summary>
		private float dead_timer;
		/// <summary>
		/// 初期化済み.
		/// </summary>
		private bool is_init;

		/// <summary>
		/// インスタンスのアクセサ.
		/// </summary>
		/// <value>The instance.</value>
		public static BossBattleSceneManager Instance
		{
			// Instance is null until Start assigns it and again after OnDestroy, so code in other
			// components' Awake that runs before this Start sees null.
			get
			{
				return battle_scene_manager;
			}
		}

		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake()
		{
			Initialize.Check();
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start()
		{
			// フレームレート最大値設定.
			Application.targetFrameRate = 30;
			Screen.orientation = ScreenOrientation.LandscapeRight;

			// 空を非表示.
			GameObject sky = GameObject.Find("Sphere");
			// GameObject.Find returns null when no active object named Sphere exists, and
			// SetActive would then throw, so the scene must contain it.
			sky.SetActive(false);

			//デバッグシーンでステージを移動させる
			if(DebugConfig.QuestBattleSetting.is_stage_proceed)
			{
				stage = GameObject.Find("Stage");
				stage_velocity.z = 5;
				// In the debug setting the stage is tweened linearly along z by stage_velocity.z *
				// 1000, which is 5000 units with z set to 5.
				iTween.MoveBy(stage,iTween.Hash("z",stage_velocity.z * 1000,"easetype",iTween.EaseType.linear,"loopType",iTween.LoopType.none,"Time",1000));
			}

			/// 初期化処理.
			battle_scene_manager = this.gameObject.GetComponent<BossBattleSceneManager>();
			// The managers are added after the static instance is assigned. Their Awake runs
			// inside AddComponent, but their Start runs after this method returns, when ship and
			// ship_ctrl are already filled; BossCameraManager.Start relies on that.
			attack_object_manager = this.gameObject.AddComponent<BossAttackObjectManager>();
			effect_manager = this.gameObject.AddComponent<BossEffectManager>();
			camera_manager = this.gameObject.AddComponent<BossCameraManager>();
			anim_manager = this.gameObject.AddComponent<AnimationManager>();
			sky_manager = this.gameObject.AddComponent<SkyManager>();

			// ダミーを削除.
			GameObject dummy = GameObject.Find ("ShipBase000/dummy000");
			Destroy (dummy);
			
			// 自分のプレイヤー配置.
			GameObject ship_base = GameObject.Find ("ShipBase00" + GetMyIndex ().ToString ());
			BaseSingleton<MissionBattleWork>.Instance.boss_my_ship_info.LoadPrefab (27);
			BaseSingleton<MissionBattleWork>.Instance.boss_my_ship_info.obj_ship.transform.position = ship_base.transform.position;
			BaseSingleton<MissionBattleWork>.Instance.boss_my_ship_info.obj_ship.transform.rotation = ship_base.transform.rotation;
			BaseSingleton<MissionBattleWork>.Instance.boss_my_ship_info.obj_ship.transform.parent = ship_base.transform;
			

			ship_base = GameObject.Find ("ShipBase00" + GetRivalIndex ().ToString ());
			/// 敵の配置
			Transform pos_marker = GameObject.Find("PosMarker").transform;
			BaseSingleton<MissionBattleWork>.Instance.boss_rival_ship_info.LoadPrefab (28);	
			BaseSingleton<MissionBattleWork>.Instance.boss_rival_ship_info.obj_ship.transform.position = pos_marker.transform.position;
			BaseSingleton<MissionBattleWork>.Instance.boss_rival_ship_info.obj_ship.transform.rotation = pos_marker.transform.rotation;
			BaseSingleton<MissionBattleWork>.Instance.boss_rival_ship_info.obj_ship.transform.parent = pos_marker.transform;

			// 船のコントロール処理.
			ship_ctrl = new BossShipControl[2];
			ship = new GameObject[2];
			ship [0] = BaseSingleton<MissionBattleWork>.Instance.boss_my_ship_info.obj_ship;
			ship_ctrl [0] = ship [0].AddComponent<BossShipControl> ();
			// Slot 0 gets the own ship info and slot 1 the rival's; the two Init calls differ in
			// index and in the sign of the last argument.
			ship_ctrl [0].Init (0, BaseSingleton<MissionBattleWork>.Instance.boss_my_ship_info, 0, 1.5f);

			
			ship [1] = BaseSingleton<MissionBattleWork>.Instance.boss_rival_ship_info.obj_ship;
			ship_ctrl [1] = ship [1].AddComponent<BossShipControl> ();
			ship_ctrl [1].Init (1, BaseSingleton<MissionBattleWork>.Instance.boss_rival_ship_info, 1, -1.5f);

			ship_ctrl[1].IsPlayer = false;

			// HPラベルを参照
			label = new UILabel[2];
			 GameObject go = GameObject.Find (UIManager.UIFRAME_PATH+"Panel/LeftHP");
			 if (go != null) 
			 {
				label [0] = go.GetComponent<UILabel> ();
			}
			 
			 go = GameObject.Find (UIManager.UIFRAME_PATH+"Panel/RightHP");
			 if (go != null) 
			 {
				label [1] = go.GetComponent<UILabel> ();
			 }
			 

			// hpラベルを更新する.
			UpdateHp ();

			 // 制限時間ラベルを検索
			 go = GameObject.Find (UIManager.UIFRAME_PATH+"Panel/Timer");
			 if (go != null) 
			 {
				timer_label = go.GetComponent<UILabel> ();
			 }

			// リソースを解放する.
			Resources.UnloadUnusedAssets ();
			// is_init is set only after this cleanup, so Update waits until every reference above
			// is assigned.
			System.GC.Collect ();

			// 初期化出来た.
			is_init = true;
		}

		/// <summary>
		/// 制限時間ラベル更新.
		/// </summary>
		private void UpdateGameTimer ()
		{
			if (timer_label != null) {
				// The label shows the value before this frame's decrement, truncated toward zero,
				// so 59.97 displays as 59.
				timer_label.text = ((int)game_timer).ToString();
			}

			game_timer -= Time.deltaTime;
			// The timer is clamped at zero, and reaching zero does not by itself end the battle:
			// Update ends it only on a dead ship.
			if (game_timer < 0.0f) {
				game_timer = 0.0f;
			}
		}

		 /// <summary>
		/// hpラベルを更新する.
		/// </summary>
		private void UpdateHp()
		{
			 string hp_text = string.Empty;
			 // label[0] shows the own ship and label[1] the rival: the name on one line and
			 // now/max HP on the next, for example 80/100.
			 if (GetMyIndex () >= 0 && label [0] != null)
			 {
				hp_text = ship_ctrl[0].UserName + "\n";
				hp_text += ship_ctrl[0].NowHP + "/" + ship_ctrl[0].MaxHP;
				label [0].text = hp_text;
			 }
			 if (GetRivalIndex () >= 0 && label [1] != null) 
			 {
				hp_text = ship_ctrl[1].UserName + "\n";
				hp_text += ship_ctrl[1].NowHP + "/" + ship_ctrl[1].MaxHP;
				label [1].text = hp_text;
			 }
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update()
		{
			// Update does nothing until Start has finished, because UpdateHp reads ship_ctrl and
			// label.
			if (!is_init) {
				return;
			}
			// HP更新.
			UpdateHp ();
			// タイマー更新.
			UpdateGameTimer ();

			// No matching is done in this class, so WAIT_MATCHING moves straight on to BATTLE.
			switch (step) {
			case STEP.INIT:
				step = STEP.WAIT_MATCHING;
				break;
			case STEP.WAIT_MATCHING:
				step = STEP.BATTLE;
				break;
			case STEP.BATTLE:
				// 戦闘中.
				
				AnalyzeRecvMsg ();

				//片方の体力が0になったら終了シーケンス開始.
				if (ship_ctrl[0].IsDead() || ship_ctrl[1].IsDead()) {
					// dead_timer grows only while a ship is dead and is never reset. After more
					// than 5 s, about 150 frames at 30 fps, the scene change is requested, and
					// step moves to END so the request is made once.
					dead_timer += Time.deltaTime;
					if(dead_timer > 5.0f){
					    FinishScene ();
						step = STEP.END;
					}
				}

				break;
			case STEP.END:
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// プレイヤー船のAI.
		/// 呼んだら弾を発射する.
		/// </summary>
		private void ThinkPlayer()
		{
			// All three accumulators grow on every call. my_bullet_time starts at 1.0 and fires
			// past 2 s, so the first bullet comes about 1 s after the first call and then every 2
			// s.
			my_bullet_time += Time.deltaTime;
			my_missile_time += Time.deltaTime;
			my_magic_time += Time.deltaTime;
			if (this.my_bullet_time > 2.0f) 
			{
				ship_ctrl[GetMyIndex()].ShotBullet(GetMyIndex(), ship[GetRivalIndex()], AttackObject.TYPE.BULLET_NORMAL, 3);
				this.my_bullet_time = 0.0f;
			}

			/// ミサイルを発射.
			if (my_missile_time > 4.5f) {
				// A missile fires each time 4.5 s has accumulated; both kinds of shot go from the
				// own ship toward the rival's GameObject.
				ship_ctrl[GetMyIndex()].ShotMissile(GetMyIndex(), ship[GetRivalIndex()], AttackObject.TYPE.MISSILE_NORMAL, 1.5f);
				my_missile_time = 0.0f;
			}


		}

		private bool AnalyzeRecvMsg ()
		{
			return false;
		}



		private void ParseBattleAttack (string json_msg)
		{
		}

		private void ParseBattleDefense (string json_msg)
		{
		}

		private void ParseBattleResult (string json_msg)
		{
		}


		/// <summary>
		/// 自分のIDを取得.
		/// </summary>
		public int GetMyNetId ()
		{
			return -1;
		}

		/// <summary>
		/// 自分のIndexを取得
		/// </summary>
		/// <returns>The my index.</returns>
		public int GetMyIndex ()
		{
			// Net IDs of zero or below map to index 0; with GetMyNetId returning -1, the own index
			// is 0 and the rival index is 1.
			if (GetMyNetId () <= 0) {
				return 0;
			}
			return GetMyNetId ();
		}

		/// <summary>
		/// ライバルのIndex取得.
		/// 基本的に0と1しか居ないので、自分がネットIDが0なら相手は1.
		/// 自分がネットIDが1なら相手は0
		/// </summary>
		public int GetRivalIndex ()
		{
			// The rival index is the complement of GetMyIndex only for net IDs 0 and 1; any ID
			// above 1 still gives a rival of 0.
			if (GetMyNetId () <= 0) {
				return 1;
			}
			return 0;
		}

	
		/// <summary>
		/// シーンを終了する.
		/// </summary>
		public void FinishScene ()
		{
			BaseSingleton<GameWork>.Instance.simple_webview_url = GameWork.my_page;
			TFSceneManager.ChangeScene (TFSceneManager.SIMPLE_WEBVIEW, false);
		}

		
		void OnDestroy ()
		{
			// Clearing the static reference makes Instance return null after this object is
			// destroyed, rather than a destroyed component.
			battle_scene_manager = null;
		}
	}
}
