/*
 * Plays the player-death camera sequence on the sub camera. Start switches to the sub camera and
 * places it at a random corner beside the ship. It also saves the HP, enables tap and plays the
 * crash sound. SHIP_IN holds the camera in place while it tracks the ship and drains the displayed
 * HP. Once the displayed HP reaches 0, it calls BreakPin and spawns a large smoke effect about
 * once per second. SHIP_IN goes straight to END, which switches back to the main camera and
 * restores the HP once; OnDestroy destroys the smoke objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraPlayerDead : CameraEffectBase
{
	//==============================
	// enum定義
	//==============================
	enum STEP
	{
		INIT = 0,

		SHIP_IN,
		CAMERA_IN,

		END,
	}

	//==============================
	// private変数
	//==============================
	STEP step;
	Vector3 world_camera_pos;
	float ship_length;

	long save_now_hp;

	float now_hp;						// ゲージ演出で使う
	/// <summary>
	/// The initializer is overwritten in Start.
	/// </summary>
	long target_hp = 10L;				// ゲージ演出で使う(仮)

	float exp_timer;
	CameraControl sub_cam_ctrl;

	// カメラの移動時間
	float camera_move_time;
	// 全体の経過時間
	float total_time;

	/// <summary>
	/// The smoke instances are not parented to anything, so they are tracked here and destroyed in
	/// OnDestroy.
	/// </summary>
	List<GameObject> explosive_obj = new List<GameObject> ();

	//==============================
	// 初期化
	//==============================
	void Start ()
	{
		// サブカメラにもカメラコントローラのコンポーネント設定
		sub_cam_ctrl = sub_camera.GetComponent<CameraControl>();

		Vector3 player_pos = player_ship.transform.localPosition;
		ShipControl shipCtrl = player_ship.GetComponent<ShipControl>();
		CapsuleCollider cc = shipCtrl.battle_ship_info.GetCapsuleCollider();

        shipCtrl.battle_ship_info.CalcBounds();
        Vector3 center = shipCtrl.battle_ship_info.bounds.center;
        // Forced opaque, because the CAMERA_IN steps in these sequences leave the ship at alpha 0.
        shipCtrl.SetAlpha (1.0f, 0.0f);

		save_now_hp = shipCtrl.NowHP;
		now_hp = shipCtrl.NowHP;				// ゲージ演出で使う
		// target_hp equals the current HP, so the drain clamps straight back to it and now_hp
		// reaches 0 only when the HP is already 0.
		target_hp = shipCtrl.NowHP;				// ゲージ演出で使う(仮)

		ship_length = cc.height + cc.radius * 2.0f;
		Vector3 camera_pos = player_pos + center;

		// 船の横のどっち側から始まるか
		if (Random.Range(0, 2) == 0)
		{
			// The integer Random.Range returns 0 or 1, which picks a side with equal chance.
			camera_pos.x += cc.radius * 2.0f;
		}
		else
		{
			camera_pos.x -= cc.radius * 2.0f;
		}
		// 船の上のどっち側から始まるか
		if (Random.Range(0, 2) == 0)
		{
			camera_pos.y += cc.radius * 2.0f;
		}
		else
		{
			camera_pos.y -= cc.radius * 2.0f;
		}
		// カメラ用
		camera_pos.z += ship_length * 2.0f;

		// サブカメラを有効にする
		QuestCameraManager.Instance.ChangeSubCamera (true);

		// Positioned after the switch to the sub camera, in the ship-relative local space of the
		// main sequences.
		sub_camera.transform.localPosition = camera_pos;
		// Snaps without smoothing, so the first frame already faces the ship.
		sub_cam_ctrl.SetLookAt(player_pos + center, false);

		// Captured so that UpdateShipIn can pin the sub camera to this world point.
		world_camera_pos = sub_camera.transform.position;

		// 画面タップを受け付ける
		QuestBattleManager.Instance.TapFullScreenEnable (true);

		step = STEP.SHIP_IN;

		exp_timer = 0.0f;

		//爆発SEを再生
		SoundManager.PlaySound("se_crush",true);
	}

	//==============================
	// 船イン関数F_
	//==============================
	/// <summary>
	/// 船のインの更新関数F_
	/// </summary>
	/// <returns>true:終了, false:続行</returns>
	bool UpdateShipIn()
	{
		// カメラ座標を固定する
		sub_camera.transform.position = world_camera_pos;

		// 船の位置と、向きベクトルを求める
		ShipControl player_ship_ctrl = player_ship.GetComponent<ShipControl>();
		Vector3 ship_pos = player_ship_ctrl.GetCollisionCenter();
		Vector3 player_look = ship_pos;

		// 船の方向を見る
		sub_camera.transform.LookAt(player_look);
		// Snaps through LookAt and also sets the smoothing target to the same point, so
		// CameraControl's slerp makes no extra turn that frame.
		sub_cam_ctrl.SetLookAt(player_look, true);

		// 船が半分くらい左横に来たら次へ進む
		bool is_go_next = false;
		Vector3 camera_dir = ship_pos - sub_camera.transform.position;
		// The ship counts as passed once it lies ahead along its own forward axis and farther than
		// two ship lengths away.
		if (Vector3.Dot(player_ship.transform.forward, camera_dir) > 0.0f)
		{
			// カメラから見た船の距離で判定する
			if (camera_dir.magnitude > (ship_length * 2.0f))
			{
				is_go_next = true;
			}
		}
		// 画面タップ対応
		if (QuestBattleManager.Instance.IsTapFullScreen)
		{
			is_go_next = true;
		}

		// 次に進む
		if (is_go_next)
		{
			// 画面タップを受け付けない
			QuestBattleManager.Instance.TapFullScreenEnable (false);
		}
		// Truncated drain of a fifth of max HP per second, clamped at target_hp.
		now_hp -= (int)(player_ship_ctrl.MaxHP / 5.0f * Time.deltaTime);
		if (now_hp <= target_hp)
		{
			now_hp = target_hp;
		}
		player_ship_ctrl.NowHP = (int)now_hp;
		if (now_hp <= 0)
		{
			// Called again on every frame while now_hp stays at or below 0.
			player_ship_ctrl.BreakPin ();
		}

		return is_go_next;
	}

	//==============================
	// カメライン関数F_
	//==============================
	void UpdateCameraInInit()
	{
		camera_move_time = 0.0f;
		total_time = 0.0f;
		UpdateCameraIn (false);
	}

	/// <summary>
	/// カメラのインの更新
	/// </summary>
	/// <returns>trueなら終了</returns>
	bool UpdateCameraIn(bool is_smooth)
	{
		ShipControl player_ship_ctrl = player_ship.GetComponent<ShipControl>();
		// Same one-second move and fade as the other sequences, but it drives the sub camera
		// through CameraControl.
		Vector3 player_pos = player_ship.transform.position + player_ship_ctrl.battle_ship_info.bounds.center;

		// カメラの開始地点と終了地点作成
		Vector3 _mainCameraStartPos = player_pos;
		_mainCameraStartPos.y += player_ship_ctrl.battle_ship_info.bounds.size.y;
		_mainCameraStartPos.z -= player_ship_ctrl.battle_ship_info.bounds.size.z;

		Vector3 _mainCameraLookAt_end = player_pos;
		_mainCameraLookAt_end.y += player_ship_ctrl.battle_ship_info.bounds.size.y * 0.5f;

		Vector3 _mainCameraLookAtStartPos = player_pos;
		_mainCameraLookAtStartPos.y += player_ship_ctrl.battle_ship_info.bounds.size.y * 0.5f;
		_mainCameraLookAtStartPos.z += player_ship_ctrl.battle_ship_info.bounds.size.z;

		float move_end_time = 1.0f;

		total_time += Time.deltaTime;
		camera_move_time += Time.deltaTime;
		if (camera_move_time >= move_end_time)
		{
			camera_move_time = move_end_time;
		}

		// 線形補間F_の計算
		float t2 = camera_move_time / move_end_time;
		// カメラと注視点の直線補間F_を計算
		Vector3 main_pos = (_mainCameraLookAt_end - _mainCameraStartPos) * t2 + _mainCameraStartPos;
		Vector3 look_at = (_mainCameraLookAtStartPos - player_pos) * t2 + player_pos;
		sub_camera.transform.position = main_pos;
		sub_cam_ctrl.SetLookAt(look_at, is_smooth);

		// 船のアルファ値を変化させる
		bool is_end = false;
		float alpha = 1.0f;
		if (t2 > 0.5f)
		{
			alpha = 1.0f - (t2-0.5f) / 0.5f;
			// Exact equality holds because the clamp assigns move_end_time itself.
			if(camera_move_time == move_end_time)
			{
				alpha = 0.0f;
				is_end = true;
			}
			player_ship_ctrl.SetAlpha (alpha, 0.0f);
		}
		return is_end;
	}

	//==============================
	// 更新
	//==============================
	//--------------------
	// 更新
	//--------------------
	void Update()
	{
		ShipControl player_ship_ctrl = player_ship.GetComponent<ShipControl>();

		switch (step)
		{
			case STEP.INIT:
				break;

			case STEP.SHIP_IN:
				// ダメージ判定
				if (now_hp <= 0)
				{
					exp_timer += Time.deltaTime;
					// The first smoke appears after just over a second, then roughly one per
					// second; the timer only advances while now_hp is at or below 0.
					if (exp_timer > 1.0f)
                    {
                        exp_timer = 0.0f;
                        GameObject _obj = GameObject.Instantiate(EffectManager.Instance.prefab_explosive_smoke_big) as GameObject;
                        explosive_obj.Add (_obj);

                        Vector3 _position = player_ship.transform.position;
						// Each axis gets a uniform offset in [-1, 1] around the ship's position.
						_position.x += Random.Range(-1.0f, 1.0f);
						_position.y += Random.Range(-1.0f, 1.0f);
						_position.z += Random.Range(-1.0f, 1.0f);
						_obj.transform.position = _position;
					}
				}

				// SHIP_IN moves straight to END when done.
				if (UpdateShipIn())
				{
					step = STEP.END;
				}
				break;

			case STEP.END:
				// The guard makes the camera switch and the HP restore run once; later frames only
				// set the flag.
				if (is_finish == false)
				{
					// サブカメラを無効にする
					QuestCameraManager.Instance.ChangeSubCamera (false);

					// NowHP を戻す
					player_ship_ctrl = player_ship.GetComponent<ShipControl>();
					player_ship_ctrl.NowHP = save_now_hp;
				}
				is_finish = true;
				break;
		}
	}

	void OnDestroy ()
	{
		// Destroys every smoke spawned in SHIP_IN when this component is destroyed, then empties
		// the list.
		foreach (GameObject _obj in explosive_obj)
		{
			GameObject.Destroy (_obj);
		}
		explosive_obj.Clear();
	}
}
