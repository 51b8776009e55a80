/*
 * Runs a boss that, after flying in beside the player, orbits its target point by turning
 * move_angle at a random 7 degrees per second either way, while counting down an attack timer and
 * firing one shot per turn. The shot is a bullet or a missile depending on where the camera lies
 * from the boss. Update steps a machine fed by shared singletons and base-class state each frame.
 * CalcNomalMoveTargetPosition also keeps the camera tracing and looking at the orbit point.
 * SetSkillWait parks the machine in WAIT and restores the saved step.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart
{
	public class BossEnemyShipAiBossII : BossEnemyShipAiBase
	{
		private const float OBST_WAIT_TIME = 3.0f;
		private const float CAUTION_TIME = 3.0f;

		private enum STEP
		{
			WAIT = 0,
			INIT,
			MOVE_PHASE,
			MOVEING_PHASE,
			DEFENSE_PHASE,
			ATTACK_PHASE,
			WAIT_CHANGE_PHASE,
			END,
		}

		STEP step;
		int shot_cnt;
		Vector3 ap = Vector3.zero;
		float move_timer;

		/// <summary>
		/// Missile fired when the camera lies steeply above or below; like the bullet, it must be
		/// gone before the after-action runs or IsFinishShot reports done.
		/// </summary>
		BossShotTargetNormalMissile shot_target_missile;
		BossShotTargetBullet shot_target_bullet;
		int action_type;

		// クォータービュー座標計算用データ
		float angle_z;
		/// <summary>
		/// Orbit angle in degrees, kept within -180 to 180; CalcMoveTargetPosition seeds it at 90
		/// or -90, and INIT picks rot_speed, forward_rate and side_rate at random.
		/// </summary>
		float move_angle;
		float rot_speed;
		float forward_rate;
		float side_rate;
		Vector3 camera_local_pos;

		public override void Awake()
		{
			base.Awake();
			is_coming_in = true;
			shot_cnt = 0;
			step = STEP.WAIT;
			// The raid checks in Update read mi.
			mi = BaseSingleton<MissionBattleWork>.Instance.Model.mission_info;
		}

		//外部からの初期化
		public override void Init(AttackTurnInfo attack_turn_info, int swipe_count, List<BossAlertInfo> alertInfo)
		{
			base.Init(attack_turn_info, swipe_count, alertInfo);
			// Leaving WAIT lets Update roll the orbit direction and rates in INIT.
			step = STEP.INIT;
		}
		/// <summary>
		/// Entry target: beside the player by half the summed x widths plus 5 (player 4, boss 10
		/// gives 12), on the AppearDirection side, at camera height plus MoveUpDownOffsetY. It
		/// seeds move_angle so the orbit starts from that side and advances the angle_z sway.
		/// </summary>
		Vector3 CalcMoveTargetPosition()
		{
			Vector3 target_pos = Vector3.zero;
			GameObject player = BossQuestBattleManager.Instance.player_ship;
			BossShipControl pCtl = player.GetComponent<BossShipControl>();
			pCtl.battle_ship_info.CalcBounds();
			float player_size_x = pCtl.battle_ship_info.bounds.size.x;

			m_pEnemyShipCtrl.battle_ship_info.CalcBounds();
			float boss_size_x = m_pEnemyShipCtrl.battle_ship_info.bounds.size.x;
			float boss_collider_size_z = m_pEnemyShipCtrl.battle_ship_info.bounds.size.z;

			// プレイヤーの当たり判定の中心を取りにいく
			Vector3 player_center = pCtl.GetCollisionCenter();

			//登場位置によって左右に現れる
			switch (BaseSingleton<BossCameraWorkManager>.Instance.AppearDirection)
			{
			case BossQuestCameraManager.DIRECTION.RIGHT:
				target_pos = player_center;
				target_pos.x += (player_size_x + boss_size_x) * 0.5f + 5.0f;
				target_pos.y = BossQuestCameraManager.Instance.main_camera.transform.position.y;
				move_angle = 90;
				break;
			case BossQuestCameraManager.DIRECTION.LEFT:
				target_pos = player_center;
				target_pos.x -= (player_size_x + boss_size_x) * 0.5f + 5.0f;
				target_pos.y = BossQuestCameraManager.Instance.main_camera.transform.position.y;
				move_angle = -90;
				break;
			}
			target_pos.y += MoveUpDownOffsetY();

			angle_z += Time.deltaTime * 10.0f;
			if (angle_z > 180.0f)
			{
				angle_z -= 360.0f;
			}

			float offset_z = Mathf.Sin(angle_z * Mathf.Deg2Rad) * boss_collider_size_z * 0.1f;
			target_pos.z += offset_z;

			return target_pos;
		}

		/// <summary>
		/// Orbit target: x is player_center.x plus boss depth times sin(move_angle); y and z are
		/// the camera's plus (depth*0.5*rate+5)*cos(move_angle), forward_rate for y and side_rate
		/// for z. Example: depth 20 at angle 90 gives x +20 with y and z at the camera; angle 0
		/// with forward_rate 1.2 gives y 17 above the camera.
		/// </summary>
		Vector3 CalcNomalMoveTargetPosition(Vector3 camera_pos)
		{
			Vector3 target_pos = Vector3.zero;
			GameObject player = BossQuestBattleManager.Instance.player_ship;
			BossShipControl pCtl = player.GetComponent<BossShipControl>();
			pCtl.battle_ship_info.CalcBounds();

			m_pEnemyShipCtrl.battle_ship_info.CalcBounds();
			float boss_collider_size_z = m_pEnemyShipCtrl.battle_ship_info.bounds.size.z;

			// プレイヤーの当たり判定の中心を取りにいく
			Vector3 player_center = pCtl.GetCollisionCenter();

			//ボスのおおよそのサイズ計算
			float boss_size_z = 0.0f;
			float boss_size_z_harf = 0.0f;
			CalcBossBaseZ(BossQuestCameraManager.DIRECTION.LEFT, ref boss_size_z, ref boss_size_z_harf);

			float sinMove = Mathf.Sin(move_angle * Mathf.Deg2Rad);
			float cosMove = Mathf.Cos(move_angle * Mathf.Deg2Rad);

			float rate = boss_size_z;

			target_pos = player_center;
			target_pos.x += boss_size_z * sinMove;
			target_pos.y = camera_pos.y + ((rate * 0.5f * forward_rate + 5.0f) * cosMove);
			target_pos.z = camera_pos.z + ((rate * 0.5f * side_rate + 5.0f) * cosMove);

			// Each call sets trace mode and aims the camera at the orbit point before the bob,
			// sway and escape are added, so the camera follows the path and not the bob.
			BossQuestCameraManager camera = BossQuestCameraManager.Instance;
			camera.SetTraceMode(true);
			camera.SetLookAt(BossQuestCameraManager.DIRECTION.FIX, target_pos, true);

			target_pos.y += MoveUpDownOffsetY();

			angle_z += Time.deltaTime * 10.0f;
			if (angle_z > 180.0f)
			{
				angle_z -= 360.0f;
			}

			float offset_z = Mathf.Sin(angle_z * Mathf.Deg2Rad) * boss_collider_size_z * 0.1f;
			target_pos.z += offset_z;

			if( isEscape == true )
			{
				target_pos.z += GetEscapeValue();
			}

			return target_pos;
		}

		// 更新
		void Update()
		{
			// Both bullet and missile must be gone before the queued alert.TypeAction runs once
			// and is cleared.
			if (shot_target_bullet == null && shot_target_missile == null)
			{
				if (m_pEnemyShipCtrl.SpecialAttackAfterAction != null)
				{
					m_pEnemyShipCtrl.SpecialAttackAfterAction();
					m_pEnemyShipCtrl.SpecialAttackAfterAction = null;
				}
			}

			// WAIT ignores the permit, so a boss parked by SetSkillWait keeps following its orbit
			// point.
			if (!BaseSingleton<BossEnemyShipManager2>.Instance.isUpdatePermit && step != STEP.WAIT)
				return;

			// move_timer is cleared in INIT.
			if (is_continue_reset == true)
			{
				step = STEP.INIT;
				is_continue_reset = false;
			}

			if (m_pEnemyShipCtrl.IsDead() == true)
			{
				if (shot_target_bullet != null)
				{
					GameObject.Destroy(shot_target_bullet);
				}
				if (shot_target_missile != null)
				{
					GameObject.Destroy(shot_target_missile);
				}
				step = BossEnemyShipAiBossII.STEP.END;
			}

			switch (step)
			{
			case STEP.INIT:
				// Random.Range(0, 2) yields 0 or 1 for the direction; the float ranges give
				// forward_rate between 1.0 and 1.5 and side_rate between 1.0 and 1.2.
				if (alert.alert_now_level == 0)
				{
					alert.Init(m_pEnemyShipCtrl, attack_turn_info);
				}

				// 時計回り、反時計回りをランダムで決める
				if (Random.Range(0, 2) == 0)
				{
					rot_speed = 7;
				}
				else
				{
					rot_speed = -7;
				}

				forward_rate = Random.Range(1.0f, 1.5f);
				side_rate = Random.Range(1.0f, 1.2f);

				move_timer = 0.0f;
				step = STEP.MOVE_PHASE;
				break;
			case STEP.MOVE_PHASE:
                // The entry target computed here also seeds move_angle; in a tutorial this phase
                // repeats until isEnemyMoveWait clears.
                ap = CalcMoveTargetPosition();
                Move(ap,false);
				//移動終わってる
				if (BaseSingleton<MissionBattleWork>.Instance.tutorial_type != MissionBattleWork.TUTORIAL_TYPE.NORMAL)
				{
					if (BaseSingleton<TutorialManager>.Instance.isEnemyMoveWait == false )
					{
						is_coming_in = true;
						step = STEP.MOVEING_PHASE;
					}
					else
					{
						is_coming_in = false;
					}
				}
				else
				{
					step = STEP.MOVEING_PHASE;
				}
				break;
			case STEP.MOVEING_PHASE:
				// Only the first arrival check uses the entry target; after that ap is the orbit
				// point computed below.
				if (is_coming_in)
				{
					if ((ap - m_pEnemyShipCtrl.GetCollisionCenter()).magnitude < GAUGE_ENABLE_MAG)
					{
						is_coming_in = false;

						if (amu == null)
						{
							AppearTarget();
						}
						else
						{
							AppearTarget(amu);
						}

						m_pEnemyShipCtrl.SetBossCommingIn();
					}
				}
				// Arrival is checked against the previous frame's target before ap is recomputed
				// below. There is no timeout here, unlike the approach in BossEnemyShipAiBoss.
				// The target moves with the stage each frame (5 units/s, 0.17 per frame at 30 fps),
				// so arrival within 0.1 of last frame's target may never come; leave the approach
				// after 6 seconds as BossEnemyShipAiBoss does.
				move_timer += Time.deltaTime;
				if ((ap - m_pEnemyShipCtrl.GetCollisionCenter()).magnitude < 0.1f || move_timer > 6.0f)
				{
					shot_cnt = 0;
					amw = TARGET_APPEAR_NORMAL_TIME;

					step = STEP.DEFENSE_PHASE;
					m_pEnemyShipCtrl.SetBossCommingIn();
					is_coming_in = false;
				}
				ap = CalcNomalMoveTargetPosition(BossQuestCameraManager.Instance.main_camera.transform.position);
				Move(ap,false);
				break;
			case STEP.DEFENSE_PHASE:
				{
					//死んでたら更新しない
					BossShipControl pCtl = BossQuestBattleManager.Instance.player_ship.GetComponent<BossShipControl>();
					// With the player dead the step is skipped, freezing the orbit and timer.
					if (pCtl.IsDead() == true)
					{
						break;
					}

					// At 7 degrees per second a full orbit takes about 51 seconds.
					move_angle += Time.deltaTime * rot_speed;
					if (move_angle > 180)
					{
						move_angle -= 360;
					}
					if (move_angle < -180)
					{
						move_angle += 360;
					}

					ap = CalcNomalMoveTargetPosition(BossQuestCameraManager.Instance.main_camera.transform.position);
					Move(ap,false);

					//チュートリアル中は止める
					if (BaseSingleton<BossBattleStepManager>.Instance.IsPlayerAttackPhase() == true)
					{
						BaseSingleton<BossPlayerAttackStepManager>.Instance.StartCountDown();

						//ターゲット出現処理
						if (ship_marker == null)
						{
							// Unlike BossEnemyShipAiBoss, amv counts in tutorials too.
							amv += Time.deltaTime;
						}

						if (ship_marker == null && amv > amw)
						{
							if (amu == null)
							{
								AppearTarget();
							}
							else
							{
								AppearTarget(amu);
							}
							amv = 0.0f;
							if (BossFeverGauge.Instance.IsFever() || BossFeverGauge.Instance.IsBurst())
							{
								amw = TARGET_APPEAR_RUSH_TIME;
							}
							else
							{
								amw = TARGET_APPEAR_NORMAL_TIME;
							}
						}

						// Obstacle shot on the frame the timer crosses shot_obst_time, only with
						// more than OBST_WAIT_TIME left; the reset runs either way.
						if (shot_obst_timer <= shot_obst_time && shot_obst_time < shot_obst_timer + Time.deltaTime)
						{
							//余裕があったら
							if (attack_turn_info.Now_attack_time > OBST_WAIT_TIME)
							{
								ShotObstacleBullet();
							}
							ResetShotObstTime();
						}
						shot_obst_timer += Time.deltaTime;
					}

					//ターゲット不在時間を省く
					if (BaseSingleton<BossPlayerAttackStepManager>.Instance.TutorialCountStop == false)
					{
						// Here the attack timer runs whether or not a marker is shown.
						attack_turn_info.Now_attack_time -= Time.deltaTime;

						//レイドイベント系 ファイナルアタックだったら警報鳴らさない
						if (mi.is_raid_event == true && mi.turn_limit <= CAUTION_TIME)
						{
						}
						// 残り時間が 近くなったら警告だす
						else if (attack_turn_info.Now_attack_time < CAUTION_TIME)
						{
							m_pEnemyShipCtrl.PlayCoutionAnim(CAUTION_TIME);
						}
						m_pEnemyShipCtrl.SetAttackTime(attack_turn_info.Now_attack_time, attack_turn_info.Def_attack_time);
					}

					// In the last second one shot per turn, only while alive and not on a raid
					// with turn_limit of 1 or less.
					if (attack_turn_info.Now_attack_time <= 1.0f)
					{
						//単発で攻撃ならして撃つ
						if (shot_cnt == 0 && m_pEnemyShipCtrl.IsDead() == false)
						{
							if (mi.is_raid_event == false || (mi.is_raid_event == true && mi.turn_limit > 1.0f))
							{
								SoundManager.PlaySound("se_1030", true);
								m_pEnemyShipCtrl.SpecialAttackAfterAction = () =>
								 {
									 alert.TypeAction();
								 };
								BaseSingleton<BossBattlePhaseManager>.Instance.turn++;
								ShotBullet();
								shot_cnt++;
							}
						}

						if (attack_turn_info.Now_attack_time <= 0.0f)
						{
							// RaidBossNextTurn is called only for raids here. IsTurnOver and
							// DESTROY_ALL_ENEMY are set only when raid turns are used up and
							// enemies live; the break then leaves the switch with the step still
							// DEFENSE_PHASE and the timer not refilled.
							if (mi.is_raid_event == true)
							{
								RaidBossNextTurn();
								if (mi.turn_limit <= 0.0f)
								{
									if ( m_pEnemyShipMng2.IsExistAlivalEnemy == true && mi.turn_limit <= 0.0f)
									{
										//ターン終了
										BaseSingleton<BossBattlePhaseManager>.Instance.IsTurnOver = false;
										if (m_pEnemyShipCtrl.IsDead() == false)
										{
											BaseSingleton<BossBattlePhaseManager>.Instance.IsTurnOver = true;
										}
										mi.turn_limit = 0.0f;
										BaseSingleton<BossPlayerAttackStepManager>.Instance.step = BossPlayerAttackStepManager.STEP.DESTROY_ALL_ENEMY;
										break;
									}
								}
							}

							// Refill the timer and pass through ATTACK_PHASE to WAIT_CHANGE_PHASE.
							attack_turn_info.Now_attack_time = attack_turn_info.Def_attack_time;
							m_pEnemyShipCtrl.SetResetTimeColor();
							step = STEP.ATTACK_PHASE;
						}
					}
				}
				break;
			case STEP.ATTACK_PHASE:
				ap = CalcNomalMoveTargetPosition(BossQuestCameraManager.Instance.main_camera.transform.position);
				Move(ap,false);
				step = STEP.WAIT_CHANGE_PHASE;
				break;
			case STEP.WAIT_CHANGE_PHASE:
				ap = CalcNomalMoveTargetPosition(BossQuestCameraManager.Instance.main_camera.transform.position);
				Move(ap,false);
				//動き終わってる　ターンチェンジ
				if (BaseSingleton<BossBattleStepManager>.Instance.IsPlayerAttackPhase() == true)
				{
					shot_cnt = 0;
					step = STEP.DEFENSE_PHASE;
				}
				break;
			case STEP.WAIT:
				// WAIT follows the orbit point but does not advance move_angle.
				ap = CalcNomalMoveTargetPosition(BossQuestCameraManager.Instance.main_camera.transform.position);
				Move(ap,false);
				break;
			case STEP.END:
				break;
			}
		}

		STEP oldStep;
		/// <summary>
		/// Repeated calls with the same flag are ignored, so oldStep never becomes WAIT. A wait
		/// requested while already in WAIT (before Init) keeps the old oldStep, and if death moved
		/// the step to END, releasing does nothing.
		/// </summary>
		public void SetSkillWait(bool isWait)
		{
			if (isWait == true)
			{
				if (step == STEP.WAIT)
				{
					return;
				}
				oldStep = step;
				step = STEP.WAIT;
			}
			else
			{
				if (step != STEP.WAIT)
				{
					return;
				}
				step = oldStep;
			}
		}

		void ShotBullet()
		{
			//死んでたら撃たないで戻る
			if( m_pEnemyShipCtrl.IsDead() == true )
			{
				return;
			}

			AttackDamageObject attack_damage_object = new AttackDamageObject(alert.GetTotalDamage(), base.gameObject, BossQuestBattleManager.Instance.player_ship);
			int sid = AttackDamageManager.Instance.AddAttackDamageObject(attack_damage_object);

			// Picks the weapon from the direction to the camera in the xy-plane: a y part under
			// sin 45 degrees (about 0.707) fires a bullet, else a missile whose flag is true when
			// the camera is above. Example: (3,4) normalises to (0.6,0.8), giving a missile with
			// true.
			Vector3 dir = BossQuestCameraManager.Instance.main_camera.transform.position - m_pEnemyShipCtrl.GetCollisionCenter();
			Vector3 dir_z = dir;
			dir_z.z = 0;
			dir_z.Normalize();

			if( Mathf.Abs(dir_z.y) < Mathf.Sin(45.0f * Mathf.Deg2Rad))
			{
				shot_target_bullet = m_pEnemyShipCtrl.ShotTargetBullet(1, BossQuestBattleManager.Instance.player_ship, AttackObject.TYPE.BULLET_NORMAL, Element.ELEMENT.BLACK, 3, sid);
				BaseSingleton<BossEnemyShipManager2>.Instance.shot_bulletList.Add(shot_target_bullet);
			}
			else
			{
				if( dir_z.y > 0 )
				{
					shot_target_missile = m_pEnemyShipCtrl.ShotTargetMissile(1, BossQuestBattleManager.Instance.player_ship, AttackObject.TYPE.MISSILE_NORMAL, BossTargetBulletBase.GetRandomColor(), true, sid);
				}
				else
				{
					shot_target_missile = m_pEnemyShipCtrl.ShotTargetMissile(1, BossQuestBattleManager.Instance.player_ship, AttackObject.TYPE.MISSILE_NORMAL, BossTargetBulletBase.GetRandomColor(), false, sid);
				}
				BaseSingleton<BossEnemyShipManager2>.Instance.shot_missileList.Add(shot_target_missile);
			}
		}

		public override bool IsFinish()
		{
			return step == STEP.END;
		}

		//通常弾を打ち終わっているか
		public override bool IsFinishShot()
		{
			// Done only after this turn's shot, with bullet and missile both gone, once in
			// WAIT_CHANGE_PHASE or dead.
			if (shot_cnt > 0
				&& shot_target_bullet == null
				&& shot_target_missile == null)
			{
				if (step == BossEnemyShipAiBossII.STEP.WAIT_CHANGE_PHASE || m_pEnemyShipCtrl.IsDead() == true)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Set by Escape and read by GetEscapeValue to push the orbit point along z.
		/// </summary>
		bool isEscape;
		float beginEscape;

		//逃走するよー
		public override void Escape(Vector3[] arrivalScreenPos)
		{
			isEscape = true;
			beginEscape = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// Cube of real seconds since Escape, unaffected by time scale: 2 s adds 8 to z.
		/// </summary>
		float GetEscapeValue()
		{
			float escapeTime = Time.realtimeSinceStartup - beginEscape;
			return escapeTime * escapeTime * escapeTime;
		}
	}
}
