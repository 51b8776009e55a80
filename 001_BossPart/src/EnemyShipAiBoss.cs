/*
 * Drives a boss enemy through a step machine advanced once per frame in Update. It first flies to
 * a point beside the player ship. It then alternates between a defense step, where it spawns
 * target markers and obstacle shots during the player's turn, and an attack step, where it counts
 * down its attack turns and fires one bullet during the enemy's turn. Positions come from two
 * virtual calculators, so a subclass can move the boss without touching the step logic. IsFinish
 * and IsFinishShot let callers poll its progress, and Escape makes later positions drift away
 * along z.
 */
using UnityEngine;

public class EnemyShipAiBoss : EnemyShipAiBase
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

	/// <summary>
	/// Current step of the Update state machine; it changes at most once per frame, and END is
	/// forced whenever the ship is dead.
	/// </summary>
	private STEP step;
	/// <summary>
	/// Zero means the enemy has not yet spent its turn in this defense step; setting it to 1 makes
	/// the turn countdown run once per enemy phase, and IsFinishShot needs it above zero.
	/// </summary>
	private int shot_cnt;
	/// <summary>
	/// Seconds spent in MOVEING_PHASE; past 6 seconds the boss ends the approach even if it has not
	/// reached its target.
	/// </summary>
	private float move_timer;
	/// <summary>
	/// Last computed move target, kept between frames so MOVEING_PHASE can measure the remaining
	/// distance to it.
	/// </summary>
	private Vector3 ap = Vector3.zero;
	private ShotTargetNormalMissile shot_target_missile;
	private ShotTargetBullet shot_target_bullet;
	private int action_type;
	/// <summary>
	/// Phase angle in degrees for the z sway in CalcMoveTargetPositionTest, wrapped to stay within
	/// about -180 to 180.
	/// </summary>
	protected float angle_z;
	protected bool isEscape;  // 退却中か？
	/// <summary>
	/// Realtime clock value when Escape was called; GetEscapeValue measures elapsed time from it.
	/// </summary>
	protected float beginEscape; // 退却開始時の時間.

	public override void Awake()
	{
		base.Awake();

		is_coming_in = true;	// スイープ中。

		shot_cnt = 0;
		step = STEP.INIT;

		move_timer = 0.0f;
	}

	public override void Init(EnemyShipAiBase.AttackTurnInfo attack_turn_info, int swipe_count)
	{
		base.Init(attack_turn_info, swipe_count);
		// Pushes the starting attack-turn count to the ship so its display matches
		// attack_turn_info from the first frame.
		EnemyShipControl esc = gameObject.GetComponent<EnemyShipControl>();
		esc.SetAttackTurn(attack_turn_info.now_attack_turn);
	}

	protected virtual Vector3 CalcMoveTargetPosition()
	{
		Vector3 move_position = Vector3.zero;

		GameObject player = QuestBattleManager.Instance.player_ship;
		ShipControl psc = player.GetComponent<ShipControl>();
		psc.battle_ship_info.CalcBounds();

		EnemyShipControl esc = gameObject.GetComponent<EnemyShipControl>();
		esc.battle_ship_info.CalcBounds();

		Vector3 player_center_pos = psc.GetCollisionCenter();
		float player_enemy_size = 0.0f;
		float move_z = 0.0f;
		// The direction argument is always LEFT; only player_enemy_size is used here, and the side
		// is chosen below from AppearDirection.
		CalcBossBaseZ(QuestCameraManager.DIRECTION.LEFT, ref player_enemy_size, ref move_z);

		if	(	BaseSingleton<CameraWorkManager>.Instance.AppearDirection
			==	QuestCameraManager.DIRECTION.RIGHT
			)
		{
			move_position = player_center_pos;
			move_position.x += player_enemy_size;
			move_position.y = QuestCameraManager.Instance.main_camera.transform.position.y;
		}
		else if (BaseSingleton<CameraWorkManager>.Instance.AppearDirection
			== QuestCameraManager.DIRECTION.LEFT
			)
		{
			move_position = player_center_pos;
			move_position.x -= player_enemy_size;
			move_position.y = QuestCameraManager.Instance.main_camera.transform.position.y;
		}

		// If AppearDirection is neither RIGHT nor LEFT, neither branch runs and the target is the
		// world origin raised by this offset.
		move_position.y += MoveUpDownOffsetY();
		return move_position;
	}

	//-------------------------------------------------------------------
	/// @brief	ターゲット座標算出
	/// @param	なし
	/// @retval	なし
	//-------------------------------------------------------------------
	protected virtual Vector3 CalcMoveTargetPositionTest()
	{
		// Builds the same side position as CalcMoveTargetPosition, then adds a slow z sway and,
		// once escaping, the escape push; each call advances angle_z.
		Vector3 move_position = Vector3.zero;

		GameObject player = QuestBattleManager.Instance.player_ship;
		ShipControl psc = player.GetComponent<ShipControl>();
		psc.battle_ship_info.CalcBounds();

		EnemyShipControl esc = gameObject.GetComponent<EnemyShipControl>();
		esc.battle_ship_info.CalcBounds();

		Vector3 eb_size = esc.battle_ship_info.bounds.size;
		float enemy_size_z = eb_size.z;

		Vector3 player_center_pos = psc.GetCollisionCenter();
		float player_enemy_size = 0.0f;
		float move_z = 0.0f;
		CalcBossBaseZ(QuestCameraManager.DIRECTION.LEFT, ref player_enemy_size, ref move_z);

		if (BaseSingleton<CameraWorkManager>.Instance.AppearDirection
			== QuestCameraManager.DIRECTION.RIGHT
			)
		{
			move_position = player_center_pos;
			move_position.x += player_enemy_size;
			move_position.y = QuestCameraManager.Instance.main_camera.transform.position.y;
		}
		else if (BaseSingleton<CameraWorkManager>.Instance.AppearDirection
			== QuestCameraManager.DIRECTION.LEFT
			)
		{
			move_position = player_center_pos;
			move_position.x -= player_enemy_size;
			move_position.y = QuestCameraManager.Instance.main_camera.transform.position.y;
		}

		move_position.y += MoveUpDownOffsetY();

		// angle_z grows by 10 degrees per second, so one full sway takes 36 seconds; subtracting
		// 360 past 180 leaves the sine unchanged.
		angle_z += Time.deltaTime * 10.0f;
		if (angle_z > 180.0f)
			angle_z -= 360.0f;

		// The sway amplitude is a tenth of the boss depth: a boss 20 units deep moves between -2
		// and +2 on z.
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
		// A dead ship is switched to END before the switch runs, so nothing else happens on that
		// frame.
		EnemyShipControl esc = gameObject.GetComponent<EnemyShipControl>();
		if(esc.IsDead())
		{
			step = STEP.END;
		}

		switch (step)
		{
		case STEP.INIT:
			// INIT only advances, so the first move target is computed on the next frame.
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
				// The approach ends within 0.1 units of the target or after 6 seconds. On the
				// switching frame the target is still recomputed and Move is called.
				if (gap.magnitude < 0.1f || move_timer > 6.0f)
				{
					shot_cnt = 0;
					target_appear_time = TARGET_APPEAR_NORMAL_TIME;
					step = STEP.DEFENSE_PHASE;

					is_coming_in = false;	// スイープ終了。
				}
				ap = CalcMoveTargetPosition();
				Move(ap);
				move_timer += Time.deltaTime;
			}
			break;
			
		case STEP.DEFENSE_PHASE:
			{
				GameObject player = QuestBattleManager.Instance.player_ship;
				ShipControl psc = player.GetComponent<ShipControl>();
				if (psc.IsDead())
				{
					// While the player ship is dead the boss stays in this step without moving,
					// spawning markers or counting turns.
					break;
				}

				ap = CalcMoveTargetPositionTest();
				Move(ap);

				//---------------------------
				// プレイヤー側の攻撃ターン.
				//---------------------------
				if (BaseSingleton<BattleStepManager>.Instance.IsPlayerAttackPhase())
				{

					BaseSingleton<PlayerAttackStepManager>.Instance.StartCountDown();

					// ターゲットアイコンが表示されていない.
					if (ship_marker == null)
					{
						// Time toward the next marker builds up only while no marker exists.
						wait_appear += Time.deltaTime;
					}

					// ショットが１回も飛んで来ていなくて、出現時間.
					if (ship_marker == null && wait_appear > target_appear_time)
					{
						// After a marker appears, the next one waits TARGET_APPEAR_RUSH_TIME
						// during fever and TARGET_APPEAR_NORMAL_TIME otherwise.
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

					// Fires on the one frame whose span from shot_obst_timer to shot_obst_timer
					// plus deltaTime contains shot_obst_time: with timer 1.95, delta 0.1 and time
					// 2.0 it fires now and not on the next frame.
					if (shot_obst_timer <= shot_obst_time && shot_obst_time < shot_obst_timer + Time.deltaTime)
					{
						ShotObstacleBullet();
						ResetShotObstTime();
					}
					shot_obst_timer += Time.deltaTime;
				}

				//---------------------------
				// 敵側の攻撃ターン.
				//---------------------------
				if (BaseSingleton<BattleStepManager>.Instance.IsEnemyAttackPhase())	// バトルモード：敵
				{
					// 敵側の攻撃ターン.

					// 敵側のターンになったときにターゲットアイコンが表示されていたら消す.
					if (ship_marker != null)
					{
						// The marker is removed as soon as the enemy phase begins, so the player
						// can no longer target the boss during that phase.
						ship_marker.ClearAllMarker();
						GameObject.Destroy(ship_marker);
						ship_marker = null;

						// 乱射でアニメーションが止まっている対策。
						TouchManager.Instance.ResetLink();
					}

					// The decrement runs only while shot_cnt is zero, so each enemy phase spends
					// one turn: starting from 3, the first two phases skip to WAIT_CHANGE_PHASE
					// and the third fires.
					if (shot_cnt == 0)
					{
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
						// The ship's turn display is refreshed after either branch.
						esc.SetAttackTurn(attack_turn_info.now_attack_turn);
					}
				}

			}
			break;
			
		case STEP.ATTACK_PHASE:
			ap = CalcMoveTargetPositionTest();
			Move(ap);

			// Waits while any bullet, missile or obstacle shot reference is still set.
			if (shot_target_bullet != null
			|| shot_target_missile != null
			|| shot_obstacle_bullet != null
			)
			{
				break;
			}

			// After one more second with no marker, now_attack_turn is reset to the full
			// attack_turn so the countdown starts over.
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
			// Keeps following the sway path until the player's phase returns, then clears the
			// obstacle timer and shot_cnt so the next defense step starts fresh.
			ap = CalcMoveTargetPositionTest();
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
		// Registers a damage record for the enemy's attack, scaled by a critical rate fixed at 1
		// (250 attack gives 250 damage). It then fires one black target bullet tagged with that
		// record's id and keeps it so ATTACK_PHASE and IsFinishShot can wait on it.
		EnemyShipControl esc = gameObject.GetComponent<EnemyShipControl>();
		if (esc.IsDead())
		{
			return;
		}

		float cri_rate = 1.0f;

		long add_damage = (long)(esc.enemy_ship_info.attack * cri_rate);
		AttackDamageObject add = new AttackDamageObject(add_damage, gameObject, QuestBattleManager.Instance.player_ship);
		var id = AttackDamageManager.Instance.AddAttackDamageObject(add);

		shot_target_bullet = esc.ShotTargetBullet(1, QuestBattleManager.Instance.player_ship, AttackObject.TYPE.BULLET_NORMAL, TargetBulletBase.TARGET_COLOR.BLACK, 3, id, string.Empty, 1.0f);
	}

	//-------------------------------------------------------------------
	/// @brief	終了
	/// @param	なし
	/// @retval	なし
	//-------------------------------------------------------------------
	public override bool IsFinish()
	{
		// True once the ship has died, since Update switches to END then.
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
		// True only after the enemy has spent its turn, its bullet and missile references are
		// cleared, and it is either waiting for the phase change or dead.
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
		// The arrival positions are ignored; only the flag and the start time are recorded.
		isEscape = true;
		beginEscape = Time.realtimeSinceStartup;
	}

	protected float GetEscapeValue()
	{
		float sec = Time.realtimeSinceStartup - beginEscape;
		// Cube of elapsed seconds: 1 s gives 1 unit, 2 s gives 8 and 3 s gives 27 added to the
		// target z.
		return sec * sec * sec;
	}
}
