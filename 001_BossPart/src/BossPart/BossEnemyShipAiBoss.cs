/*
 * Drives a boss enemy through a frame-by-frame step machine. It flies in beside the player, then
 * waits through the player's attack phase while counting down an attack timer, fires one targeted
 * bullet as the timer nears zero, and waits for the next player phase. Update reads shared
 * singletons and the base class's timers and markers each frame. Update has no case for WAIT, so
 * Init must be called before anything moves. Escape only changes what CalcMoveTargetPositionTest
 * adds to z.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart
{
	public class BossEnemyShipAiBoss : BossEnemyShipAiBase
	{
		private const float OBST_WAIT_TIME = 3.0f;
		private const float CAUTION_TIME = 3.0f;

		/// <summary>
		/// INIT reaches MOVE_PHASE through step++, so those two members must stay adjacent in this
		/// order.
		/// </summary>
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
		/// <summary>
		/// Shots in the current defense turn; the zero check limits the sound, turn increment and
		/// ShotBullet to one run per turn, and IsFinishShot needs it above zero.
		/// </summary>
		int shot_cnt;
		/// <summary>
		/// Seconds spent in MOVEING_PHASE; after 6 the approach ends even if the boss never came
		/// within 0.1 of its target.
		/// </summary>
		float move_timer;
		/// <summary>
		/// Last computed target; MOVEING_PHASE also measures the boss's distance to it.
		/// </summary>
		Vector3 ap = Vector3.zero;

		/// <summary>
		/// Bullet fired by ShotBullet; once it reads null (Unity's null for a destroyed object
		/// included), Update runs the queued after-action and IsFinishShot may report done.
		/// </summary>
		BossShotTargetBullet shot_target_bullet;

		public override void Awake()
		{
			base.Awake();
			is_coming_in = true;
			shot_cnt = 0;
			step = STEP.WAIT;
			move_timer = 0.0f;
		}
		public override void Start()
		{
			base.Start();
			ChangeAnimation();
		}

		//外部からの初期化
		public override void Init(AttackTurnInfo attack_turn_info, int swipe_count, List<BossAlertInfo> info )
		{
			base.Init(attack_turn_info, swipe_count, info );
			step = STEP.INIT;
		}

		/// <summary>
		/// Places the boss beside the player's collision center along x, by the depth from
		/// CalcBossBaseZ (always asked with LEFT), on the side named by AppearDirection, at camera
		/// height plus MoveUpDownOffsetY. Example: center x 0, depth 20, RIGHT gives x 20. For any
		/// other direction target_pos stays at the origin before the y offset.
		/// </summary>
		protected virtual Vector3 CalcMoveTargetPosition()
		{
			Vector3 target_pos = Vector3.zero;
			GameObject player = BossQuestBattleManager.Instance.player_ship;
			BossShipControl pCtl = player.GetComponent<BossShipControl>();
			pCtl.battle_ship_info.CalcBounds();

			m_pEnemyShipCtrl.battle_ship_info.CalcBounds();

			Vector3 player_center = pCtl.GetCollisionCenter();

			//ボスのおおよそのサイズ計算
			float boss_size_z = 0.0f;
			float boss_size_z_harf = 0.0f;
			CalcBossBaseZ(BossQuestCameraManager.DIRECTION.LEFT, ref boss_size_z, ref boss_size_z_harf);

			//登場位置によって左右に現れる
			switch (BaseSingleton<BossCameraWorkManager>.Instance.AppearDirection)
			{
			case BossQuestCameraManager.DIRECTION.RIGHT:
				target_pos = player_center;
				target_pos.x += boss_size_z;
				target_pos.y = BossQuestCameraManager.Instance.main_camera.transform.position.y;
				break;
			case BossQuestCameraManager.DIRECTION.LEFT:
				target_pos = player_center;
				target_pos.x -= boss_size_z;
				target_pos.y = BossQuestCameraManager.Instance.main_camera.transform.position.y;
				break;
			}
			target_pos.y += MoveUpDownOffsetY();
			return target_pos;
		}

		/// <summary>
		/// Same placement as CalcMoveTargetPosition plus a slow z sway and the escape push, used
		/// once the boss has arrived. Each call advances angle_z, so calling it twice in one frame
		/// doubles the sway speed.
		/// </summary>
		protected virtual Vector3 CalcMoveTargetPositionTest()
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

			//登場位置によって左右に現れる
			switch (BaseSingleton<BossCameraWorkManager>.Instance.AppearDirection)
			{
			case BossQuestCameraManager.DIRECTION.RIGHT:
				target_pos = player_center;
				target_pos.x += boss_size_z;
				target_pos.y = BossQuestCameraManager.Instance.main_camera.transform.position.y;
				break;
			case BossQuestCameraManager.DIRECTION.LEFT:
				target_pos = player_center;
				target_pos.x -= boss_size_z;
				target_pos.y = BossQuestCameraManager.Instance.main_camera.transform.position.y;
				break;
			}
			target_pos.y += MoveUpDownOffsetY();

			// angle_z climbs 10 degrees per second and wraps from above 180 back by 360, so one
			// sway cycle takes 36 seconds; amplitude is 10% of the collider depth, e.g. depth 30
			// gives plus or minus 3 on z.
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
			// The after-action is queued just before ShotBullet and run once, then cleared, after
			// the bullet is gone. This sits above the permit check, so it fires even while updates
			// are paused.
			if (shot_target_bullet == null )
			{
				if( m_pEnemyShipCtrl.SpecialAttackAfterAction != null )
				{
					m_pEnemyShipCtrl.SpecialAttackAfterAction();
					m_pEnemyShipCtrl.SpecialAttackAfterAction = null;
				}
			}

			if (!BaseSingleton<BossEnemyShipManager2>.Instance.isUpdatePermit)
				return;

			// A continue reset restarts the approach from INIT and clears the approach timer.
			if( is_continue_reset == true )
			{
                step = STEP.INIT;
				is_continue_reset = false;
				move_timer = 0.0f;
			}

			// Death removes any live bullet and forces END before the switch, so no phase runs
			// this frame.
			if (m_pEnemyShipCtrl.IsDead() == true)
			{
				if (shot_target_bullet != null )
				{
					GameObject.Destroy(shot_target_bullet);
				}
				step = BossEnemyShipAiBoss.STEP.END;
			}

			switch (step)
			{
			case BossEnemyShipAiBoss.STEP.INIT:
				// The alert is initialised only at level 0, so its state survives a restart.
				step++;
				if (alert.alert_now_level == 0)
				{
					alert.Init(m_pEnemyShipCtrl, attack_turn_info);
				}
				break;
			case BossEnemyShipAiBoss.STEP.MOVE_PHASE:
                // MOVE_PHASE lasts one frame in normal play. In a tutorial it repeats, holding
                // is_coming_in false, until isEnemyMoveWait clears. Outside a tutorial
                // is_coming_in is left as it is, so after a restart it may already be false and
                // the in-range marker appearance is skipped.
                ap = CalcMoveTargetPosition();
                Move(ap,false);
				//移動終わってる
				if (BaseSingleton<MissionBattleWork>.Instance.tutorial_type != MissionBattleWork.TUTORIAL_TYPE.NORMAL )
				{
					if (BaseSingleton<TutorialManager>.Instance.isEnemyMoveWait == false )
					{
						is_coming_in = true;
						step = BossEnemyShipAiBoss.STEP.MOVEING_PHASE;
					}
					else
					{
						is_coming_in = false;
					}
				}
				else
				{
					step = BossEnemyShipAiBoss.STEP.MOVEING_PHASE;
				}
				break;
			case BossEnemyShipAiBoss.STEP.MOVEING_PHASE:
				{
					ap = CalcMoveTargetPosition();
					Move(ap,false);
					move_timer += Time.deltaTime;
					// Coming within GAUGE_ENABLE_MAG shows the marker (through amu when set) once;
					// clearing is_coming_in stops it repeating.
					if (is_coming_in)
					{
						if ((ap - m_pEnemyShipCtrl.GetCollisionCenter()).magnitude < GAUGE_ENABLE_MAG)
						{
							is_coming_in = false;

							if( amu == null )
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
					// Arrival within 0.1, or 6 seconds, starts the defense turn with amw at the
					// normal interval; SetBossCommingIn is called here even if the in-range step
					// already called it.
					if ((ap - m_pEnemyShipCtrl.GetCollisionCenter()).magnitude < 0.1f ||
						move_timer > 6.0f)
					{
						shot_cnt = 0;
						amw = TARGET_APPEAR_NORMAL_TIME;

						is_coming_in = false;
						m_pEnemyShipCtrl.SetBossCommingIn();

						step = BossEnemyShipAiBoss.STEP.DEFENSE_PHASE;
					}
				}
				break;
			case BossEnemyShipAiBoss.STEP.DEFENSE_PHASE:
				{
					//死んでたら更新しない
					BossShipControl pCtl = BossQuestBattleManager.Instance.player_ship.GetComponent<BossShipControl>();
					// While the player is dead the whole step is skipped, freezing movement,
					// countdown and shots.
					if( pCtl.IsDead() == true )
					{
						break;
					}

					ap = CalcMoveTargetPositionTest();
					Move(ap,false);

					//チュートリアル中は止める
					if (BaseSingleton<BossBattleStepManager>.Instance.IsPlayerAttackPhase() == true )
					{
						// Marker appearance and obstacle shots only run during the player's attack
						// phase.
						BaseSingleton<BossPlayerAttackStepManager>.Instance.StartCountDown();

                        //ターゲット出現処理
                        if ( ship_marker == null)
                        {
							// amv counts seconds without a marker; in a tutorial it counts only
							// when TutorialManager exists and is not holding enemies.
							if( BaseSingleton<MissionBattleWork>.Instance.tutorial_type != MissionBattleWork.TUTORIAL_TYPE.NORMAL)
							{
								if( BaseSingleton<TutorialManager>.Instance != null )
								{
									if( BaseSingleton<TutorialManager>.Instance.isEnemyMoveWait == false )
									{
										amv += Time.deltaTime;
									}
								}
							}
							else
							{
								amv += Time.deltaTime;
							}
						}

						// Once amv passes amw a marker appears; the next interval is the rush time
						// during fever or burst, else the normal one.
						if( ship_marker == null && amv > amw )
						{
							if( amu == null )
							{
								AppearTarget();
							}
							else
							{
								AppearTarget(amu);
							}
							amv = 0.0f;
							if( BossFeverGauge.Instance.IsFever() || BossFeverGauge.Instance.IsBurst() )
							{
								amw = TARGET_APPEAR_RUSH_TIME;
							}
							else
							{
								amw = TARGET_APPEAR_NORMAL_TIME;
							}
						}

						// Fires on the single frame where shot_obst_timer crosses shot_obst_time:
						// with time 5, timer 4.98 and a 0.033 frame, 4.98 <= 5 < 5.013 holds. The
						// shot needs more than OBST_WAIT_TIME left, but ResetShotObstTime runs
						// either way.
						if( shot_obst_timer <= shot_obst_time && shot_obst_time < shot_obst_timer + Time.deltaTime )
						{
							//余裕があったら
							if( attack_turn_info.Now_attack_time > OBST_WAIT_TIME )
							{
								ShotObstacleBullet();
							}
							ResetShotObstTime();
						}
						shot_obst_timer += Time.deltaTime;
					}

					//ターゲット不在時間を省く
					if ( ship_marker != null && BaseSingleton<BossPlayerAttackStepManager>.Instance.TutorialCountStop == false)
					{
						// The attack timer runs only while a marker is shown and the tutorial is
						// not stopping the count; the caution animation is skipped on a raid once
						// turn_limit is at most CAUTION_TIME.
						attack_turn_info.Now_attack_time -= Time.deltaTime;

						//レイドイベント系 ファイナルアタックだったら警報鳴らさない
						if( mi.is_raid_event == true && mi.turn_limit <= CAUTION_TIME)
						{
						}
						// 残り時間が 近くなったら警告だす
						else if( attack_turn_info.Now_attack_time < CAUTION_TIME )
						{
							m_pEnemyShipCtrl.PlayCoutionAnim(CAUTION_TIME);
						}
						m_pEnemyShipCtrl.SetAttackTime(attack_turn_info.Now_attack_time, attack_turn_info.Def_attack_time);
					}

					// In the last second the boss shoots once: sound, turn count, bullet, with
					// alert.TypeAction queued for after the bullet is gone. A raid with turn_limit
					// of 1 or less makes no shot.
					if (attack_turn_info.Now_attack_time <= 1.0f)
					{
                        //攻撃するよメッセージ
                        if ( shot_cnt == 0 )
						{
							if( mi.is_raid_event == false || (mi.is_raid_event == true && mi.turn_limit > 1.0f ))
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

						// At zero RaidBossNextTurn is called, raid or not. When a raid's
						// turn_limit has run out, IsTurnOver is set to whether the boss lives, and
						// with enemies alive the player step becomes DESTROY_ALL_ENEMY; that break
						// leaves the switch, so the step stays DEFENSE_PHASE with the timer not
						// refilled.
						if (attack_turn_info.Now_attack_time <= 0.0f)
						{
							RaidBossNextTurn();
							if(mi.is_raid_event == true )
							{
								if( mi.turn_limit <= 0.0f )
								{
									//ターン終了
									BaseSingleton<BossBattlePhaseManager>.Instance.IsTurnOver = false;
									if( m_pEnemyShipCtrl.IsDead() == false )
									{
										BaseSingleton<BossBattlePhaseManager>.Instance.IsTurnOver = true;
									}

									
									if( m_pEnemyShipMng2.IsExistAlivalEnemy == true && mi.turn_limit <= 0.0f)
									{
										mi.turn_limit = 0.0f;
										BaseSingleton<BossPlayerAttackStepManager>.Instance.step = BossPlayerAttackStepManager.STEP.DESTROY_ALL_ENEMY;
										break;
									}
								}
							}

							// Otherwise the timer is refilled and the boss passes through
							// ATTACK_PHASE (one frame of movement) to WAIT_CHANGE_PHASE.
							attack_turn_info.Now_attack_time = attack_turn_info.Def_attack_time;
							m_pEnemyShipCtrl.SetResetTimeColor();
							step = BossEnemyShipAiBoss.STEP.ATTACK_PHASE;
						}
					}
				}
				break;
			case BossEnemyShipAiBoss.STEP.ATTACK_PHASE:
				ap = CalcMoveTargetPositionTest();
				Move(ap,false);
				step = BossEnemyShipAiBoss.STEP.WAIT_CHANGE_PHASE;
				break;
			// Keeps moving until the player's attack phase returns, then clears shot_cnt so the
			// next turn can shoot.
			case BossEnemyShipAiBoss.STEP.WAIT_CHANGE_PHASE:
				ap = CalcMoveTargetPositionTest();
				Move(ap,false);
				//動き終わってる　ターンチェンジ
				if (BaseSingleton<BossBattleStepManager>.Instance.IsPlayerAttackPhase() == true )
				{
					shot_cnt = 0;
					step = BossEnemyShipAiBoss.STEP.DEFENSE_PHASE;
				}
				break;
			case BossEnemyShipAiBoss.STEP.END:
				break;
			}
		}

		//当たり弾を打つ
		void ShotBullet()
		{
			//死んでたら撃たないで戻る
			if( m_pEnemyShipCtrl.IsDead() == true )
			{
				return;
			}

			// Damage comes from alert.GetTotalDamage and is registered with AttackDamageManager;
			// the returned id ties the bullet to that entry.
			AttackDamageObject attack_damage_object = new AttackDamageObject(alert.GetTotalDamage(), base.gameObject, BossQuestBattleManager.Instance.player_ship);
			int sid = AttackDamageManager.Instance.AddAttackDamageObject(attack_damage_object);

			shot_target_bullet = m_pEnemyShipCtrl.ShotTargetBullet(1, BossQuestBattleManager.Instance.player_ship, AttackObject.TYPE.BULLET_NORMAL, Element.ELEMENT.BLACK, 3, sid);
			BaseSingleton<BossEnemyShipManager2>.Instance.shot_bulletList.Add(shot_target_bullet);
		}

		public override bool IsFinish()
		{
			return step == STEP.END;
		}

		//通常弾を打ち終わっているか
		public override bool IsFinishShot()
		{
			// Done only after a shot whose bullet is gone, and only once the step reached
			// WAIT_CHANGE_PHASE or the boss is dead.
			if (shot_cnt > 0 && shot_target_bullet == null)
			{
				if (step == BossEnemyShipAiBoss.STEP.WAIT_CHANGE_PHASE || m_pEnemyShipCtrl.IsDead() == true)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Set by Escape and read by GetEscapeValue; angle_z is the sway phase.
		/// </summary>
		protected bool isEscape;
		protected float angle_z;
		protected float beginEscape;

		//逃走するよー
		public override void Escape(Vector3[] arrivalScreenPos)
		{
			// The screen positions passed in are not used; escaping only pushes the z target.
			isEscape = true;
			beginEscape = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// Cube of real seconds since Escape, unaffected by time scale: 2 s gives 8 units on z, 3 s
		/// gives 27, so the retreat speeds up.
		/// </summary>
		protected float GetEscapeValue()
		{
			float escapeTime = Time.realtimeSinceStartup - beginEscape;
			return escapeTime * escapeTime * escapeTime;
		}
	}
}
