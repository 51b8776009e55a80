/*
 * Runs the opening camera sequence for the player ship as a step machine that advances in Update.
 * Start places the main camera beside the ship at a random corner, two capsule radii off in x and
 * y and two ship lengths along z, then enables full-screen tap. In SHIP_IN the camera stays fixed
 * while it tracks the ship, until the ship has passed far enough or a tap or the debug skip
 * arrives. CAMERA_IN then moves the camera toward the ship over one second while fading the ship
 * out. END sets is_finish, which callers read through IsFinish.
 */
using UnityEngine;

public class CameraAppearPlayer : CameraEffectBase
{
	//==============================
	// enum定義
	//==============================
	enum STEP
	{
		INIT = 0,

		SE_BEFORE_SHIP_IN,
		SHIP_IN,

		SE_BEFORE_CAMERA_IN,
		CAMERA_IN,

		END,
	}

	//==============================
	// private変数
	//==============================
	STEP step;
	Vector3 world_camera_pos;
	float ship_length;

	QuestCameraManager m_pQuestCameraMng;
	ShipControl m_pShipCtrl;
	QuestBattleManager m_pBattleMng;

	// カメラの移動時間
	float camera_move_time;
	// 全体の経過時間
	float total_time;

	//==============================
	// 初期化
	//==============================
	void Start ()
	{
		m_pQuestCameraMng = QuestCameraManager.Instance;
		m_pBattleMng = QuestBattleManager.Instance;

		Vector3 player_pos = player_ship.transform.localPosition;
		ShipControl shipCtrl = player_ship.GetComponent<ShipControl>();
		CapsuleCollider cc = shipCtrl.battle_ship_info.GetCapsuleCollider();
		Vector3 center = shipCtrl.battle_ship_info.bounds.center;
		m_pShipCtrl = shipCtrl;
		// Adds the capsule diameter to its height, so height 4 and radius 1 give 6; the start
		// offset and the pass distance below both scale with this value.
		ship_length = cc.height + cc.radius * 2.0f;
		Vector3 camera_pos = player_pos + center;

		// 船の横のどっち側から始まるか
		if (Random.Range(0, 2) == 0)
		{
			// The integer Random.Range excludes its upper bound, so 0 and 1 each choose a side
			// with equal chance.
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
		main_camera.transform.localPosition = camera_pos;
		main_camera.transform.LookAt(player_pos + center);

		// Captured once, so that UpdateShipIn can pin the camera to this world point on every
		// frame while the ship moves.
		world_camera_pos = main_camera.transform.position;

		// 画面タップを受け付ける
		m_pBattleMng.TapFullScreenEnable (true);

		step = STEP.SE_BEFORE_SHIP_IN;
	}


	//==============================
	// 船イン関数
	//==============================
	/// <summary>
	/// 船のインの更新関数
	/// </summary>
	/// <returns>true:終了, false:続行</returns>
	bool UpdateShipIn ()
	{
		// カメラ座標を固定する
		main_camera.transform.position = world_camera_pos;

		// 船の位置と、向きベクトルを求める
		Vector3 _shipPos = m_pShipCtrl.GetCollisionCenter();

		// 船の方向を見る
		m_pQuestCameraMng.SetLookAt(QuestCameraManager.DIRECTION.FIX, _shipPos, true);

		// 船が半分くらい左横に来たら次へ進む
		bool is_go_next = false;
		Vector3 camera_dir = _shipPos - main_camera.transform.position;
		// A positive dot means the ship lies ahead of the camera along the ship's own forward
		// axis, that is, it has passed; it must also be farther than two ship lengths away, which
		// is 12 units for a length of 6.
		if (Vector3.Dot(player_ship.transform.forward, camera_dir) > 0.0f)
		{
			// カメラから見た船の距離で判定する
			if (camera_dir.magnitude > (ship_length * 2.0f))
			{
				is_go_next = true;
			}
		}
		// 画面タップ対応
		if (m_pBattleMng.IsTapFullScreen)
		{
			// A tap skips the rest of the wait.
			is_go_next = true;
		}

		// 演出カット対応
		if (DebugConfig.QuestBattleSetting.is_appear_effect_cut)
		{
			// The debug setting skips the wait without any tap.
			is_go_next = true;
		}

		// 次に進む
		if (is_go_next)
		{
			// 画面タップを受け付けない
			m_pBattleMng.TapFullScreenEnable (false);
		}

		// True on exactly the frame that leaves this step; tap input is switched off on that same
		// frame.
		return is_go_next;
	}

	//==============================
	// カメライン関数
	//==============================
	void UpdateCameraInInit ()
	{
		camera_move_time = 0.0f;
		total_time = 0.0f;
		// The first pose is applied with smoothing off, so the camera snaps into place; this call
		// also adds one frame of time.
		UpdateCameraIn (false);
	}

	/// <summary>
	/// カメライン更新
	/// </summary>
	/// <returns>true:終了, false:続行</returns>
	/// <param name="is_smooth">true:滑らかに補完する</param>
	bool UpdateCameraIn (bool is_smooth)
	{
		// Offsets the ship's transform position by the bounds centre, and this point anchors every
		// path below.
		Vector3 player_pos = player_ship.transform.position + m_pShipCtrl.battle_ship_info.bounds.center;

		// カメラの開始地点と終了地点作成
		Vector3 _mainCameraStartPos = player_pos;
		_mainCameraStartPos.y += m_pShipCtrl.battle_ship_info.bounds.size.y;
		_mainCameraStartPos.z -= m_pShipCtrl.battle_ship_info.bounds.size.z;

		Vector3 _mainCameraLookAt_end = player_pos;
		_mainCameraLookAt_end.y += m_pShipCtrl.battle_ship_info.bounds.size.y * 0.5f;

		Vector3 _mainCameraLookAtStartPos = player_pos;
		_mainCameraLookAtStartPos.y += m_pShipCtrl.battle_ship_info.bounds.size.y * 0.5f;
		_mainCameraLookAtStartPos.z += m_pShipCtrl.battle_ship_info.bounds.size.z;

		// The move lasts one second, and camera_move_time is clamped to it, so t2 runs from 0 to
		// 1.
		float move_end_time = 1.0f;

		total_time += Time.deltaTime;
		camera_move_time += Time.deltaTime;
		if (camera_move_time >= move_end_time)
		{
			camera_move_time = move_end_time;
		}

		// 線形補間の計算
		float t2 = camera_move_time / move_end_time;
		// カメラと注視点の直線補間を計算
		Vector3 main_pos = (_mainCameraLookAt_end - _mainCameraStartPos) * t2 + _mainCameraStartPos;
		// The camera slides from one bounds height up and one depth back toward half height at the
		// ship; the look point slides from the centre to one bounds depth in +z.
		Vector3 look_at = (_mainCameraLookAtStartPos - player_pos) * t2 + player_pos;
		main_camera.transform.position = main_pos;
		m_pQuestCameraMng.SetLookAt(QuestCameraManager.DIRECTION.FIX, look_at, is_smooth);

		// 船のアルファ値を変化させる
		bool is_move_end = false;
		float alpha = 1.0f;
		if (t2 > 0.5f)
		{
			// Alpha stays 1 for the first half, then falls linearly: t2 = 0.75 gives 0.5.
			alpha = 1.0f - (t2-0.5f) / 0.5f;
			// Exact equality holds because the clamp assigns move_end_time itself, so the last
			// frame forces alpha to 0 and ends the step.
			if(camera_move_time == move_end_time)
			{
				alpha = 0.0f;
				is_move_end = true;
			}
			m_pShipCtrl.SetAlpha (alpha, 0.0f);
		}
		return is_move_end;
	}

	//==============================
	// 更新
	//==============================
	//--------------------
	// 更新
	//--------------------
	void Update ()
	{
		switch (step)
		{
			case STEP.INIT:
				break;

			case STEP.SE_BEFORE_SHIP_IN:
				// Each sound step plays once and moves on in the same frame, so the sound starts
				// one frame before its motion.
				SoundManager.PlaySound ("se_wind_righttoleft", false);
				step = STEP.SHIP_IN;
				break;

			case STEP.SHIP_IN:
				if (UpdateShipIn())
				{
					// カメラの初期化処理
					UpdateCameraInInit();
					step = STEP.SE_BEFORE_CAMERA_IN;
				}
				break;

			case STEP.SE_BEFORE_CAMERA_IN:
				SoundManager.PlaySound ("se_wind_front", false);
				step = STEP.CAMERA_IN;
				break;

			case STEP.CAMERA_IN:
				if (UpdateCameraIn(true))
				{
					step = STEP.END;
				}
				break;

			case STEP.END:
				// END is terminal, and is_finish is set again on every later frame.
				is_finish = true;
				break;
		}
	}
}
