/*
 * Drives a boss with the same turn-based step machine as the first boss, but this one circles
 * around the player instead of holding one side. INIT picks a random orbit direction and random y
 * and z scale rates. The approach sets move_angle to plus or minus 90 from the appearance side.
 * After that, DEFENSE_PHASE advances move_angle each frame, and CalcNomalMoveTargetPosition turns
 * it into a target around the player and aims the camera at that target. ShotBullet chooses
 * between a bullet and an upward or downward missile, depending on where the camera lies relative
 * to the boss.
 */
using UnityEngine;

public class EnemyShipAiBossII : EnemyShipAiBase
{
	private enum STEP
	{
		INIT = 0,
		MOVE_PHASE,
		MOVEING_PHASE,
		DEFENSE_PHASE,
		ATTACK_PHASE,
		WAIT_CHANGE_PHASE,
		END,
	};

	private STEP step;
	private int shot_cnt;
	private Vector3 ap = Vector3.zero;
	private ShotTargetNormalMissile shot_target_missile;
	private ShotTargetBullet shot_target_bullet;
	private int action_type;

	/// <summary>
	/// Z sway phase shared by both position calculators; each call to either one advances it.
	/// </summary>
	private float angle_z;

	// Ｚ軸の回転による、カメラの傾きを考慮した移動のための変数.
	private float move_angle;
	/// <summary>
	/// Orbit speed of plus or minus 7 degrees per second, chosen once in INIT.
	/// </summary>
	private float rot_speed;
	/// <summary>
	/// Scale on the y offset in the orbit calculation, random between 1.0 and 1.5.
	/// </summary>
	private float forward_rate;
	/// <summary>
	/// Scale on the z offset in the orbit calculation, random between 1.0 and 1.2.
	/// </summary>
	private float side_rate;
	private Vector3 camera_local_pos;

	private bool isEscape;  // 退却中か？
	private float beginEscape; // 退却開始時の時間.

	//-------------------------------------------------------------------
	/// @brief	初期化
	/// @param	なし
	/// @retval	なし
	//-------------------------------------------------------------------
	public override void Awake()
	{
		base.Awake();

		is_coming_in = true;	// スイープ中。

		shot_cnt = 0;
		step = STEP.INIT;
	}

	//-------------------------------------------------------------------
	/// @brief	初期化
	/// @param	なし
	/// @retval	なし
	//-------------------------------------------------------------------
	public override void Init(EnemyShipAiBase.AttackTurnInfo attack_turn_info, int swipe_count)
	{
		base.Init(attack_turn_info, swipe_count);
		// Pushes the starting attack-turn count to the ship so its display is correct from the
		// first frame.
		EnemyShipControl esc = gameObject.GetComponent<EnemyShipControl>();
		esc.SetAttackTurn(attack_turn_info.now_attack_turn);
	}

	//-------------------------------------------------------------------
	/// @brief	ターゲット座標算出
	/// @param	なし
	/// @retval	なし
	//-------------------------------------------------------------------
	private Vector3 CalcMoveTargetPosition()
	{
		// Approach target beside the player's collision centre, at camera height plus the up-down
		// offset, with the z sway added.
		Vector3 move_position = Vector3.zero;

		// プレイヤー船・敵船とターゲットHITサイズを算出しておく.
		GameObject player = QuestBattleManager.Instance.player_ship;
		ShipControl psc = player.GetComponent<ShipControl>();
		psc.battle_ship_info.CalcBounds();

		Vector3 pb_size = psc.battle_ship_info.bounds.size;
		float player_size_x = pb_size.x;

		EnemyShipControl esc = gameObject.GetComponent<EnemyShipControl>();
		esc.battle_ship_info.CalcBounds();

		Vector3 eb_size = esc.battle_ship_info.bounds.size;
		float enemy_size_x = eb_size.x;
		float enemy_size_z = eb_size.z;

		Vector3 player_center_pos = psc.GetCollisionCenter();

		if	(	BaseSingleton<CameraWorkManager>.Instance.AppearDirection
			==	QuestCameraManager.DIRECTION.RIGHT
			)
		{
			move_position = player_center_pos;
			// The gap is half the summed ship widths plus 5: widths of 10 and 30 give 20 + 5 = 25
			// units.
			move_position.x += (player_size_x + enemy_size_x) * 0.5f + 5.0f;
			move_position.y = QuestCameraManager.Instance.main_camera.transform.position.y;

			// Starting the orbit at +90 puts sin at 1 and cos at 0, which matches this side
			// offset; LEFT uses -90.
			move_angle = 90.0f;
		}
		else if (BaseSingleton<CameraWorkManager>.Instance.AppearDirection
			== QuestCameraManager.DIRECTION.LEFT
			)
		{
			move_position = player_center_pos;
			move_position.x -= (player_size_x + enemy_size_x) * 0.5f + 5.0f;
			move_position.y = QuestCameraManager.Instance.main_camera.transform.position.y;

			move_angle = -90.0f;
		}

		move_position.y += MoveUpDownOffsetY();

		angle_z += Time.deltaTime * 10.0f;
		if (angle_z > 180.0f)
			angle_z -= 360.0f;

		float move_z = Mathf.Sin(angle_z * Mathf.Deg2Rad) * enemy_size_z * 0.1f;
		move_position.z += move_z;

		return move_position;
	}

	//-------------------------------------------------------------------
	/// @brief	ターゲット座標算出
	/// @param	なし
	/// @retval	なし
	//-------------------------------------------------------------------
	private Vector3 CalcNomalMoveTargetPosition(Vector3 camera_pos)
	{
		// Orbit target: x is the player's x offset by the CalcBossBaseZ distance times
		// sin(move_angle), while y and z follow the given camera position plus offsets scaled by
		// cos(move_angle).
		Vector3 move_position = Vector3.zero;

		// プレイヤー船・敵船とターゲットHITサイズを算出しておく.
		GameObject player = QuestBattleManager.Instance.player_ship;
		ShipControl psc = player.GetComponent<ShipControl>();
		psc.battle_ship_info.CalcBounds();

		Vector3 pb_size = psc.battle_ship_info.bounds.size;
		float player_size_y = pb_size.y;
		float player_size_z = pb_size.z;

		// The player's height and depth are set to zero, so only the boss's own size feeds the y
		// and z offsets below.
		player_size_y = 0.0f;
		player_size_z = 0.0f;

		EnemyShipControl esc = gameObject.GetComponent<EnemyShipControl>();
		esc.battle_ship_info.CalcBounds();

		Vector3 eb_size = esc.battle_ship_info.bounds.size;
		float enemy_size_y = eb_size.y;
		float enemy_size_z = eb_size.z;

		Vector3 player_center_pos = psc.GetCollisionCenter();
		float player_enemy_size = 0.0f;
		float move_z = 0.0f;
		CalcBossBaseZ(QuestCameraManager.DIRECTION.LEFT, ref player_enemy_size, ref move_z);

		// At 90 degrees sin is 1 and cos is 0, so the boss sits fully to the +x side at the
		// camera's y and z. At 0 degrees it sits on the player's x; with a boss 10 units tall and
		// forward_rate 1.2, it sits 10 × 0.5 × 1.2 + 5 = 11 units above the camera.
		float sin = Mathf.Sin(move_angle * Mathf.Deg2Rad);
		float cos = Mathf.Cos(move_angle * Mathf.Deg2Rad);

		move_position = player_center_pos;
		move_position.x += player_enemy_size * sin;
		move_position.y = camera_pos.y + ((player_size_y + enemy_size_y) * 0.5f * forward_rate + 5.0f) * cos;
		move_position.z = camera_pos.z + ((player_size_z + enemy_size_z) * 0.5f * side_rate + 5.0f) * cos;

		QuestCameraManager cm = QuestCameraManager.Instance;
		// The camera is aimed at this point before the up-down offset and sway are added; Vector3
		// is passed by value, so the look target does not bob with them.
		cm.SetTraceMode(true);
		cm.SetLookAt(QuestCameraManager.DIRECTION.FIX, move_position, true);

		move_position.y += MoveUpDownOffsetY();

		angle_z += Time.deltaTime * 10.0f;
		if (angle_z > 180.0f)
			angle_z -= 360.0f;

		float move_z_add = Mathf.Sin(angle_z * Mathf.Deg2Rad) * enemy_size_z * 0.1f;
		move_position.z += move_z_add;

		if (isEscape)
		{
			move_position.z += GetEscapeValue();
		}
		return move_position;
	}

	//-------------------------------------------------------------------
	/// @brief	更新処理
	/// @param	なし
	/// @retval	なし
	//-------------------------------------------------------------------
	void Update()
	{
		EnemyShipControl esc = gameObject.GetComponent<EnemyShipControl>();
		if(esc.IsDead())
		{
			step = STEP.END;
		}

		switch (step)
		{
		case STEP.INIT:
			// The integer Random.Range excludes its upper bound, so this is an even choice between
			// the two orbit directions.
			if (Random.Range(0, 2) == 0)
				rot_speed = 7.0f;
			else
				rot_speed = -7.0f;

			// Float Random.Range includes both bounds.
			forward_rate = Random.Range(1.0f, 1.5f);
			side_rate = Random.Range(1.0f, 1.2f);

			step = STEP.MOVE_PHASE;
			break;

		case STEP.MOVE_PHASE:
			ap = CalcMoveTargetPosition();
			Move(ap);
			step = STEP.MOVEING_PHASE;
			break;

		case STEP.MOVEING_PHASE:
			{
				Vector3 gap = ap - esc.GetCollisionCenter();
				// Here the approach has no time limit; it ends only within 0.1 units of the
				// target.
				if (gap.magnitude < 0.1f)
				{
					shot_cnt = 0;
					target_appear_time = TARGET_APPEAR_NORMAL_TIME;
					step = STEP.DEFENSE_PHASE;

					is_coming_in = false;	// スイープ終了。
				}
				// From the second approach frame on, the target is the orbit point rather than the
				// side point set in MOVE_PHASE.
				ap = CalcNomalMoveTargetPosition(QuestCameraManager.Instance.main_camera.transform.position);
				Move(ap);
			}
			break;
			
		case STEP.DEFENSE_PHASE:
			{
				GameObject player = QuestBattleManager.Instance.player_ship;
				ShipControl psc = player.GetComponent<ShipControl>();
				if (psc.IsDead())
				{
					break;
				}

				// At 7 degrees per second a full orbit takes about 51 seconds; the two checks wrap
				// the angle back into range.
				move_angle += Time.deltaTime * rot_speed;
				if (move_angle > 180.0f)
					move_angle -= 360.0f;

				if (move_angle < -180.0f)
					move_angle += 360.0f;

				ap = CalcNomalMoveTargetPosition(QuestCameraManager.Instance.main_camera.transform.position);
				Move(ap);

				//---------------------------
				// バトルモード：プレイヤー側
				//---------------------------
				if (BaseSingleton<BattleStepManager>.Instance.IsPlayerAttackPhase())	// バトルモード：プレイヤー
				{

					BaseSingleton<PlayerAttackStepManager>.Instance.StartCountDown();

					// ターゲットアイコンが表示されていない.
					if (ship_marker == null)
					{
						wait_appear += Time.deltaTime;
					}

					// ショットが１回も飛んで来ていなくて、出現時間.
					if (ship_marker == null && wait_appear > target_appear_time)
					{
						AppearTarget();
						shot_cnt = 0;
						wait_appear = 0.0f;

						if(FeverGauge.Instance.IsFever())
						{
							target_appear_time = TARGET_APPEAR_RUSH_TIME;
						}
						else
						{
							target_appear_time = TARGET_APPEAR_NORMAL_TIME;
						}
					}

					if (shot_obst_timer <= shot_obst_time && shot_obst_time < shot_obst_timer + Time.deltaTime)
					{
						ShotObstacleBullet();
						ResetShotObstTime();
					}
					shot_obst_timer += Time.deltaTime;
				}

				//---------------------------
				// 敵側の攻撃ターン
				//---------------------------
				if (BaseSingleton<BattleStepManager>.Instance.IsEnemyAttackPhase())	// バトルモード：敵
				{
					if (ship_marker != null)
					{
						ship_marker.ClearAllMarker();
						GameObject.Destroy(ship_marker);
						ship_marker = null;

						// 乱射でアニメーションが止まっている対策。
						TouchManager.Instance.ResetLink();
					}

					// 敵側の攻撃ターン
					if (shot_cnt == 0)
					{
						// Same turn countdown as the defense step: only the phase in which
						// now_attack_turn reaches zero fires, and the others skip to
						// WAIT_CHANGE_PHASE.
						if (--attack_turn_info.now_attack_turn == 0)
						{
							ShotBullet();
							wait_appear = 0.0f;
							shot_cnt++;
							step = STEP.ATTACK_PHASE;
						}
						else	// ステップ1個スキップ。
						{
							shot_cnt++;
							step = STEP.WAIT_CHANGE_PHASE;
						}
						esc.SetAttackTurn(attack_turn_info.now_attack_turn);
					}
				}

			}
			break;
			
		case STEP.ATTACK_PHASE:
			ap = CalcNomalMoveTargetPosition(QuestCameraManager.Instance.main_camera.transform.position);
			Move(ap);

			// Waits while any bullet, missile or obstacle shot reference is still set, then needs
			// one markerless second before resetting the turn count.
			if (shot_target_bullet != null ||
				shot_target_missile != null ||
					shot_obstacle_bullet != null)
			{
				break;
			}
			wait_appear += Time.deltaTime;
			if (ship_marker == null && wait_appear > 1.0f)
			{
				// 敵側の攻撃ターンの完了.
				attack_turn_info.now_attack_turn = attack_turn_info.attack_turn;
				esc.SetAttackTurn(attack_turn_info.now_attack_turn);

				wait_appear = 0.0f;
				step = STEP.WAIT_CHANGE_PHASE;
			}
			break;
			
		case STEP.WAIT_CHANGE_PHASE:
			// Keeps orbiting until the player's phase returns, then clears the obstacle timer and
			// shot_cnt for a fresh defense step.
			ap = CalcNomalMoveTargetPosition(QuestCameraManager.Instance.main_camera.transform.position);
			Move(ap);

			//---------------------------
			// バトルモード：プレイヤー側
			//---------------------------
			if (BaseSingleton<BattleStepManager>.Instance.IsPlayerAttackPhase())
			{
				ResetShotObstTime();
				shot_cnt = 0;
				step = STEP.DEFENSE_PHASE;
			}
			break;
			
		case STEP.END:
			// 攻撃ターンの消化済みのEnemy.
			break;
		}

	}

	//-------------------------------------------------------------------
	/// @brief	ショット
	/// @param	なし
	/// @retval	なし
	//-------------------------------------------------------------------
	private void ShotBullet()
	{
		EnemyShipControl esc = gameObject.GetComponent<EnemyShipControl>();
		if (esc.IsDead())
		{
			return;
		}

		float cri_rate = 1.0f;

		long add_damage = (long)(esc.enemy_ship_info.attack * cri_rate);
		AttackDamageObject add = new AttackDamageObject(add_damage, gameObject, QuestBattleManager.Instance.player_ship);
		var id = AttackDamageManager.Instance.AddAttackDamageObject(add);
		// Direction from the boss to the camera, flattened onto the xy plane before normalising.
		Vector3 dir = (QuestCameraManager.Instance.main_camera.transform.position - esc.GetCollisionCenter());
		Vector3 view = dir;
		view.z = 0.0f;
		view.Normalize();

		// A y part below sin 45° in magnitude fires the black bullet. Otherwise a random-coloured
		// missile is fired, flagged true when the camera is above the boss: a direction of (2, 1)
		// gives y of about 0.45 and a bullet, while (1, 2) gives about 0.89 and an upward missile.
		if (Mathf.Abs(view.y) < Mathf.Sin(45.0f * Mathf.Deg2Rad))
		{
			shot_target_bullet = esc.ShotTargetBullet(1, QuestBattleManager.Instance.player_ship, AttackObject.TYPE.BULLET_NORMAL, TargetBulletBase.TARGET_COLOR.BLACK, 3, id, string.Empty, 1.0f);
		}
		else if (view.y > 0)
		{
			shot_target_missile = esc.ShotTargetMissile(1, QuestBattleManager.Instance.player_ship, AttackObject.TYPE.MISSILE_NORMAL, TargetBulletBase.GetRandomColor(), true, id);
		}
		else
		{
			shot_target_missile = esc.ShotTargetMissile(1, QuestBattleManager.Instance.player_ship, AttackObject.TYPE.MISSILE_NORMAL, TargetBulletBase.GetRandomColor(), false, id);
		}
	}

	//-------------------------------------------------------------------
	/// @brief	終了
	/// @param	なし
	/// @retval	なし
	//-------------------------------------------------------------------
	public override bool IsFinish()
	{
		return step == STEP.END;
	}

	//-------------------------------------------------------------------
	/// @brief	ショット終了
	/// @param	なし
	/// @retval	なし
	//-------------------------------------------------------------------
	public override bool IsFinishShot()
	{
		EnemyShipControl esc = gameObject.GetComponent<EnemyShipControl>();
		// True only after the turn is spent, both shot references are cleared, and the boss is
		// waiting for the phase change or dead.
		if (shot_cnt > 0
		&&	shot_target_bullet == null
		&&	shot_target_missile == null
		)
		{
			if(step == STEP.WAIT_CHANGE_PHASE || esc.IsDead())
			{
				return true;
			}
		}
		return false;
	}

	public override void Escape(Vector3[] arrivalScreenPos)
	{
		isEscape = true;
		beginEscape = Time.realtimeSinceStartup;
	}

	private float GetEscapeValue()
	{
		float sec = Time.realtimeSinceStartup - beginEscape;
		// Cube of the seconds since Escape, added to the orbit target's z each frame.
		return sec * sec * sec;
	}
}
