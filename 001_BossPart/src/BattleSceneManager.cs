/*
 * Runs one battle scene between two ships. Start places the player ship and a rival ship at scene
 * anchors, adds the attack, effect, camera, animation and sky managers to this object, and wires
 * the HP and timer labels; it sets is_init only after all of that. Update then refreshes HP and
 * the countdown each frame and steps through its states. Once either ship has been dead for more
 * than five seconds in total, it calls FinishScene, which hands off to a web view scene. Other
 * components reach this manager through the static Instance, which OnDestroy clears.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;


public class BattleSceneManager : MonoBehaviour
{ 
	#region VARIABLE

	//インスタンス
	static private BattleSceneManager battle_scene_manager;
	public AttackObjectManager attack_object_manager;
	public EffectManager effect_manager;
	public CameraManager camera_manager;
	public AnimationManager anim_manager;
	public SkyManager sky_manager;

	private enum STEP
	{
		INIT = 0,
		WAIT_MATCHING,
		BATTLE,
		END,
	}

	private STEP step = STEP.INIT;

	//プレイヤー
	public ShipControl[] ship_ctrl;
	public GameObject[] ship;
	private UILabel[] label;
	private UILabel timer_label;

	//ゲームのタイマー
	private float game_timer = 60f;
	//自機の射撃間隔
	private float my_bullet_time = 1f;


	//ステージ
	private GameObject stage;
	public Vector3 stage_velocity;

    /// <summary>
    /// Seconds accumulated on frames where either ship is dead. It is never reset, so the scene
    /// ends once the total passes five seconds.
    /// </summary>
    private float dead_timer;
	/// <summary>
	/// Set as the last step of Start. Update returns early until then, so it never reads ship_ctrl
	/// or the labels before they exist.
	/// </summary>
	private bool is_init = false;

	private float my_missile_time;
	private float my_magic_time;

	#endregion

	#region PROPERTY

	static public BattleSceneManager Instance {
		get { return battle_scene_manager; }
	}

	#endregion

	#region DELEGATE


	#endregion

	#region EVENT
	private void Awake() {
		Initialize.Check();
	}

	private void Start()
	{
		Application.targetFrameRate = 30;

		Screen.orientation = ScreenOrientation.LandscapeRight;

		//手動で消す
		GameObject sphere = GameObject.Find("Sphere");
		sphere.SetActive(false);

		if(DebugConfig.QuestBattleSetting.is_stage_proceed)
		{
			//ステージの移動
			stage = GameObject.Find("Stage");
			stage_velocity.z = 5f;
			// Moves the stage linearly by 5 × 1000 = 5000 units along z over 1000 seconds, which
			// is stage_velocity.z units per second.
			iTween.MoveBy(stage, iTween.Hash("z", stage_velocity.z * 1000f, "easetype", iTween.EaseType.linear, "loopType", iTween.LoopType.none, "Time", 1000));
		}

		// GetComponent on this object returns this very component. Instance is set before the
		// managers are added, so their Awake can already read it.
		battle_scene_manager = this.gameObject.GetComponent<BattleSceneManager>();

		// AddComponent runs each manager's Awake immediately, but its Start runs later, before its
		// first Update. That is why CameraManager.Start can read ship and ship_ctrl, which are
		// filled in further down.
		attack_object_manager = this.gameObject.AddComponent<AttackObjectManager>();
		effect_manager = this.gameObject.AddComponent<EffectManager>();
		camera_manager = this.gameObject.AddComponent<CameraManager>();
		anim_manager = this.gameObject.AddComponent<AnimationManager>();
		sky_manager = this.gameObject.AddComponent<SkyManager>();

		GameWork gamework = GameWork.Instance;

		//自機の配置
		GameObject pos_obj;
		pos_obj = GameObject.Find("ShipBase000/dummy000");
		GameObject.Destroy(pos_obj);

		// Anchors are named by index. With GetMyIndex returning 0 this finds "ShipBase000", and
		// the rival is placed at "ShipBase001".
		pos_obj = GameObject.Find("ShipBase00" + GetMyIndex());
		gamework.my_ship_info.LoadPrefab(AttackObject.PLAYER_SHIP_LAYER);//my_shipはdummyはつけない
		gamework.my_ship_info.obj_ship.transform.position = pos_obj.transform.position;
		gamework.my_ship_info.obj_ship.transform.rotation = pos_obj.transform.rotation;
		gamework.my_ship_info.obj_ship.transform.parent = pos_obj.transform;

		//相手の配置
		pos_obj = GameObject.Find("ShipBase00" + GetRivalIndex());
		// Picks a rival model name from "ship000" to "ship014", because the integer Random.Range
		// excludes its upper bound of 15.
		gamework.rival_ship_info.SetDummyPartsName("ship" + UnityEngine.Random.Range(0, 15).ToString("d3"));
		gamework.rival_ship_info.LoadPrefab(AttackObject.ENEMY_SHIP_LAYER);
		gamework.rival_ship_info.obj_ship.transform.position = pos_obj.transform.position;
		gamework.rival_ship_info.obj_ship.transform.rotation = pos_obj.transform.rotation;
		gamework.rival_ship_info.obj_ship.transform.parent = pos_obj.transform;

		// Slot 0 always holds the player ship and slot 1 the rival, regardless of anchor indices.
		// UpdateHp and BulletBase index these arrays directly by 0 and 1.
		ship_ctrl = new ShipControl[2];
		ship = new GameObject[2];

		//自キャラ
		ship[0] = gamework.my_ship_info.obj_ship;
		ship_ctrl[0] = ship[0].AddComponent<ShipControl>();
		ship_ctrl[0].Init(0, gamework.my_ship_info, 0, 1.5f);

		//敵キャラ
		ship[1] = gamework.rival_ship_info.obj_ship;
		ship_ctrl[1] = ship[1].AddComponent<ShipControl>();
		ship_ctrl[1].Init(1, gamework.rival_ship_info, 1, -1.5f);

		label = new UILabel[2];

		GameObject hp_label = GameObject.Find(UIManager.UIFRAME_PATH + "Panel/LeftHP");

		if (hp_label != null)
		{
			label[0] = hp_label.GetComponent<UILabel>();
		}

		hp_label = GameObject.Find(UIManager.UIFRAME_PATH + "Panel/RightHP");

		if (hp_label != null)
		{
			label[1] = hp_label.GetComponent<UILabel>();
		}
		UpdateHp();

		GameObject timer_obj = GameObject.Find(UIManager.UIFRAME_PATH + "Panel/Timer");
		if (timer_obj != null)
		{
			timer_label = timer_obj.GetComponent<UILabel>();
		}

		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		is_init = true;
	}

	private void UpdateGameTimer()
	{
		if(timer_label != null)
		{
			// Shows whole seconds before subtracting this frame's time, truncating, so 59.7
			// displays as 59.
			timer_label.text = ((int)(game_timer)).ToString();
		}

		game_timer -= Time.deltaTime;
		if(game_timer < 0f)
		{
			game_timer = 0f;
		}
	}

	private void UpdateHp()
	{
		string hp_text = string.Empty;
		//HP表示
		if(GetMyIndex() >= 0 && label[0] != null)
		{
			hp_text = ship_ctrl[0].UserName + "\n";
			hp_text += ship_ctrl[0].NowHP + "/" + ship_ctrl[0].MaxHP;
			label[0].text = hp_text;
		}

		if (GetRivalIndex() >= 0 && label[1] != null)
		{
			hp_text = ship_ctrl[1].UserName + "\n";
			hp_text += ship_ctrl[1].NowHP + "/" + ship_ctrl[1].MaxHP;
			label[1].text = hp_text;
		}
	}

	/// <summary>
	/// Step moves from INIT to WAIT_MATCHING after one frame and to BATTLE on the next,
	/// where the death check below runs.
	/// </summary>
	private void Update()
	{
		if (is_init == false)
		{
			return;
		}

		UpdateHp();
		UpdateGameTimer();


		switch (step)
		{
			case STEP.INIT:
				step = STEP.WAIT_MATCHING;
				break;

			case STEP.WAIT_MATCHING:
				step = STEP.BATTLE;
				break;

			case STEP.BATTLE:

				//mediaserverからの受け取りメッセージ
				AnalyzeRecvMsg();

				//デバッグ用サーバーを使っている時は自分のネットIDがありえないくらい大きい数値になる
				if (DebugConfig.is_use_local_server == false && GetMyNetId() < 0)
				{
				}

				// The scene change is delayed: dead_timer grows only on frames where a ship is
				// dead. Switching to END stops further FinishScene calls, because END does
				// nothing.
				if (ship_ctrl[0].IsDead() || ship_ctrl[1].IsDead())
				{
                    dead_timer += Time.deltaTime;
                    if(dead_timer > 5f)
                    {
                        FinishScene();
                        step = STEP.END;
                    }
				}

				if (game_timer <= 0f)
				{
				}

				break;
            case STEP.END:
                break;
        }
    }

	private void ThinkPlayer()
	{
		my_bullet_time += Time.deltaTime;
		my_missile_time += Time.deltaTime;
		my_magic_time += Time.deltaTime;

		if (my_bullet_time > 2f)
		{
			ship_ctrl[GetMyIndex()].ShotBullet(GetMyIndex(), ship[GetRivalIndex()], AttackObject.TYPE.BULLET_NORMAL, 3);
			my_bullet_time = 0f;
		}

		if (my_missile_time > 4.5f)
		{
			ship_ctrl[GetMyIndex()].ShotMissile(GetMyIndex(), ship[GetRivalIndex()], AttackObject.TYPE.MISSILE_NORMAL, 1.5f);
			my_missile_time = 0f;
		}
	}
	private bool AnalyzeRecvMsg()
	{
		return false;
	}

	private void ParseBattleAttack(string json_msg)
	{
	}

	private void ParseBattleDefense(string json_msg)
	{
	}

	private void ParseBattleResult(string json_msg)
	{
	}

	///自分のネットIDを取得
	public int GetMyNetId()
	{
		return -1;
	}
	///自分のIndexを取得
	public int GetMyIndex()
	{
		// GetMyNetId returns -1 as written, so this yields 0. A positive net ID would be used
		// directly as the index.
		if (GetMyNetId() <= 0)
		{
			return 0;
		}
		else
		{
			return GetMyNetId();
		}
	}

	///相手のIndexを取得
	public int GetRivalIndex()
	{
		// Mirrors GetMyIndex: a net ID of zero or less puts the rival in slot 1, otherwise in slot
		// 0.
		if (GetMyNetId() <= 0)
		{
			return 1;
		}
		else
		{
			return 0;
		}
	}

	public void FinishScene()
	{
		//ネットワークバトルだったら対戦結果シーンへ(シミュレーション結果保存は送ってくる)
		GameWork gamework = GameWork.Instance;
		gamework.simple_webview_url = GameWork.my_page;
		TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW, false);
	}
	private void OnDestroy()
	{
		// Clears the static handle so nothing reaches a destroyed manager through Instance.
		battle_scene_manager = null;
	}

	#endregion

	#region PRIVATE_METHOD




	#endregion
}
