/*
 * Enemy AI that flies to a screen-space arrival point and stays there until the ship dies. There
 * it alternates between a defence step, which spawns targets and fires on timers, and a waiting
 * step. The arrival point is kept on the enemy controller in screen coordinates and converted to
 * world space each frame through the quest camera manager; a vertical bob is added after arrival.
 * Step changes follow the battle step manager's player attack phase flag and the attack-time
 * countdown in attack_turn_info. Escape moves the arrival point off screen with growing speed and
 * schedules the destruction of the ship's parent object.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart
{
	public class BossEnemyShipAiStay : BossEnemyShipAiBase
	{
		enum STEP
		{
			INIT = 0,
			MOVE_PHASE,
			MOVEING_PHASE,
			DEFENSE_PHASE,				//攻撃防御(防御側)フェーズ
			WAIT_CHANGE_PHASE,		//攻撃防御(防御側)フェーズ終了後の待機フェーズ
			WAIT_DISP_FINISH,
			END
		}

		enum EscapeDirecion
		{
			NONE,
			LEFT,
			RIGHT,
			UP
		}

		STEP step;
		Vector3 ap = Vector3.zero;
		int shot_cnt;
		/// <summary>
		/// While NONE, no escape is running; any other value makes OnEscape move the ship every
		/// frame.
		/// </summary>
		EscapeDirecion direction = EscapeDirecion.NONE;
		/// <summary>
		/// IsFinishShot needs this and shot_target_missile to be null before it reports a finished
		/// shot.
		/// </summary>
		BossShotTargetBullet shot_target_bullet;
		BossShotTargetNormalMissile shot_target_missile;
		BossBattleStepManager m_pBattleStepMng;
		BossBattlePhaseManager m_pBattlePhaseMng;
		/// <summary>
		/// Real-time start of the escape; it is measured with realtimeSinceStartup, so the escape
		/// curve ignores Time.timeScale.
		/// </summary>
		float startTime;
		public override void Awake()
		{
			base.Awake ();

			is_coming_in = true;
			shot_cnt = 0;
			step = STEP.INIT;
		}

		public void Init (Vector3 arrival_screen_pos ,BossEnemyShipAiBase.AttackTurnInfo attack_turn_info , int swipe_count ,List<BossAlertInfo> alertInfo)
		{
			base.Init (attack_turn_info, swipe_count, alertInfo);
		}

		public override void Start()
		{
			base.Start ();

			m_pBattlePhaseMng = BaseSingleton<BossBattlePhaseManager>.Instance;
			m_pBattleStepMng = BaseSingleton<BossBattleStepManager>.Instance;

			// The HP gauge stays hidden until the ship comes close to its arrival point.
			m_pEnemyShipCtrl.HpGaugeDisable ();
		}

		void Update()
		{
			// Escape movement runs before the update permit check, so an escaping ship keeps
			// moving even while updates are blocked.
			OnEscape ();
			if (!BaseSingleton<BossEnemyShipManager2>.Instance.isUpdatePermit)
			{
				return;
			}

			// A continue reset restarts the state machine from INIT, which hides the gauge again.
			if (is_continue_reset)
			{
				step = STEP.INIT;
				is_continue_reset = false;
			}

			if (m_pEnemyShipCtrl.IsDead ())
			{
				step = STEP.END;
			}

			switch (step)
			{
			case STEP.INIT:
				step = STEP.MOVE_PHASE;
				m_pEnemyShipCtrl.HpGaugeDisable ();
				break;
				
			case STEP.MOVE_PHASE:
				step = STEP.MOVEING_PHASE;
				break;
				
			case STEP.MOVEING_PHASE:
				{
					ap = CalcMoveTargetPosition (move_target);
					// The world target is the controller's screen-space arrival point converted
					// through the quest camera manager.
					ap = m_pQuestCameraMng.ScreenToWorldPoint (m_pEnemyShipCtrl.Arrival_point);
					Move (ap, false);

					if (is_coming_in)
					{
						// Within GAUGE_ENABLE_MAG of the arrival point, the first target appears
						// and the gauge is shown; this happens once, because is_coming_in is then
						// cleared.
						if ((ap - m_pEnemyShipCtrl.GetCollisionCenter ()).magnitude < BossEnemyShipAiBase.GAUGE_ENABLE_MAG)
						{
							is_coming_in = false;
							AppearTarget ();	
							m_pEnemyShipCtrl.HpGaugeEnable ();
						}
					}
					// Defence begins only after the ship is within 0.1 units and the phase manager
					// reports the boss coming in. amw is set so the next target appears after the
					// normal interval.
					if ((ap - m_pEnemyShipCtrl.GetCollisionCenter ()).magnitude < 0.1f && BaseSingleton<BossBattlePhaseManager>.Instance.IsBossCommingIn)
					{
						shot_cnt = 0;
						amw = TARGET_APPEAR_NORMAL_TIME;
						step = STEP.DEFENSE_PHASE;
					}
				}
				break;
				
			case STEP.DEFENSE_PHASE:
				{
					BossShipControl player_control = m_pBattleMng.player_ship.GetComponent<BossShipControl> ();
					// While the player is dead, the ship neither moves nor counts down.
					if(player_control.IsDead())
					{
						break;
					}
					
					ap = CalcMoveTargetPosition (move_target);
					ap = m_pQuestCameraMng.ScreenToWorldPoint (m_pEnemyShipCtrl.Arrival_point);
					ap.y += this.MoveUpDownOffsetY ();
					Move (ap, false);

					if (m_pBattleStepMng.IsPlayerAttackPhase())
					{
						BaseSingleton<BossPlayerAttackStepManager>.Instance.StartCountDown();
						
						// A new target is spawned only while none is shown. amv accumulates until
						// it exceeds amw; after each spawn the interval becomes the rush time
						// during fever or burst, and the normal time otherwise.
						if (ship_marker == null)
						{
							amv += Time.deltaTime;

							if (amv > amw)
							{
								AppearTarget ();
								shot_cnt = 0;
								amv = 0.0f;
								if (BossFeverGauge.Instance.IsFever () || BossFeverGauge.Instance.IsBurst ())
								{
									amw = TARGET_APPEAR_RUSH_TIME;
								}
								else
								{
									amw = TARGET_APPEAR_NORMAL_TIME;
								}
							}
						}	

						if (BaseSingleton<BossPlayerAttackStepManager>.Instance.TutorialCountStop == false)
						{
							// The tutorial can stop this countdown.
							attack_turn_info.Now_attack_time -= Time.deltaTime;
						}

						// When the attack time runs out, a rifle shot fires and the countdown
						// restarts from Def_attack_time. With a positive default, the run-out
						// check at the end of this case does not fire on that frame.
						if (attack_turn_info.Now_attack_time <= 0.0f)
						{
							ShotRifleBullet ();
							shot_cnt++;
							attack_turn_info.Now_attack_time = attack_turn_info.Def_attack_time;
						}
						else if (shot_obst_timer <= shot_obst_time && shot_obst_time < shot_obst_timer + Time.deltaTime)
						{
							ShotObstacleBullet ();
							ResetShotObstTime();
						}
		            
						shot_obst_timer += Time.deltaTime;
					}		
		            
					// Outside the player attack phase the attack time is decremented here;
					// reaching zero ends defence.
					if (!m_pBattleStepMng.IsPlayerAttackPhase())
					{
						attack_turn_info.Now_attack_time -= Time.deltaTime;
					}
		            
					// In the player attack phase a run-out has already been reset above, so the
					// switch to waiting comes from the countdown outside that phase, provided the
					// default is positive.
					if (attack_turn_info.Now_attack_time <= 0.0f)
					{
						attack_turn_info.Now_attack_time = attack_turn_info.Def_attack_time;
						step = STEP.WAIT_CHANGE_PHASE;
					}
				}
				break;
				
			case STEP.WAIT_CHANGE_PHASE:
				ap = m_pQuestCameraMng.ScreenToWorldPoint (m_pEnemyShipCtrl.Arrival_point);
				ap.y += this.MoveUpDownOffsetY ();
				Move (ap, false);
				// The next player attack phase resumes defence with the obstacle timer and shot
				// count cleared.
				if (m_pBattleStepMng.IsPlayerAttackPhase())
				{
					ResetShotObstTime ();
					shot_cnt = 0;
					step = STEP.DEFENSE_PHASE;
				}
		            
				break;
		              
			case STEP.END:
				break;
			}
		}
		
		void ShotBullet()
		{
			if (m_pEnemyShipCtrl.IsDead ())
			{
				return;
			}

			float power = 1.0f;
			// Damage is the ship's attack times a power factor of 1, registered with the attack
			// damage manager so that the shot carries its ID.
			long attack = (long)((float)m_pEnemyShipCtrl.enemy_ship_info.attack * power);
			
			GameObject target = m_pBattleMng.player_ship;
			AttackDamageObject aiao = new AttackDamageObject (attack, this.gameObject, target);
			int damageID = AttackDamageManager.Instance.AddAttackDamageObject (aiao);

			// The weapon depends on the appear direction. Down views fire a missile with the
			// boolean argument true, up views with false, and front and back views choose it at
			// random. Side views fire a black bullet, and any other direction asserts.
			BossQuestCameraManager.DIRECTION direction = m_pCameraWorkMng.AppearDirection;
			switch (direction)
			{
			case BossQuestCameraManager.DIRECTION.FRONT_DOWN:
			case BossQuestCameraManager.DIRECTION.BACK_DOWN:
				shot_target_missile = m_pEnemyShipCtrl.ShotTargetMissile (1, 
				                         target, 
				                         AttackObject.TYPE.MISSILE_NORMAL,
				                                                                     BossTargetBulletBase.GetRandomColor(),
				                                                              true, damageID);
				break;
			case BossQuestCameraManager.DIRECTION.FRONT_UP:
			case BossQuestCameraManager.DIRECTION.BACK_UP:
				shot_target_missile = m_pEnemyShipCtrl.ShotTargetMissile (1, 
				                         target, 
				                         AttackObject.TYPE.MISSILE_NORMAL,
				                                                          BossTargetBulletBase.GetRandomColor(),
				                                                          false, damageID);
				break;
			case BossQuestCameraManager.DIRECTION.FRONT:
			case BossQuestCameraManager.DIRECTION.BACK:
				{
					bool dummy = false;

					if (UnityEngine.Random.Range (0, 2) == 0)
					{
						dummy = true;
					}

					shot_target_missile = m_pEnemyShipCtrl.ShotTargetMissile (1, 
					                                                        target, 
					                                                        AttackObject.TYPE.MISSILE_NORMAL,
					                                                          BossTargetBulletBase.GetRandomColor(),
					                                                          dummy, damageID);

				}
				break;
			case BossQuestCameraManager.DIRECTION.RIGHT:
			case BossQuestCameraManager.DIRECTION.LEFT:
				shot_target_bullet = m_pEnemyShipCtrl.ShotTargetBullet (1, 
				                         target, 
				                         AttackObject.TYPE.BULLET_NORMAL,
				                                                         Element.ELEMENT.BLACK,
				                                                        3,
				                                                         damageID,
				                                                         string.Empty,
				                                                         1.0f);
				break;
			default:
				DebugUtils.Assert (false);
				break;
			}


		}
	
		/// <summary>
		/// The AI ends only when the ship is dead, whatever its step.
		/// </summary>
		public override bool IsFinish()
		{
			if (m_pEnemyShipCtrl.IsDead ())
			{
				return true;
			}
			return false;
		}

		public override bool IsFinishShot()
		{
			// A shot round counts as done once at least one shot has been fired, both tracked
			// shots are null and the AI is waiting between defence steps.
			if (shot_cnt > 0 &&
				shot_target_bullet == null && 
				shot_target_missile == null && 
				step == STEP.WAIT_CHANGE_PHASE)
			{
				return true;
			}
			return false;
		}

		public override void Escape(Vector3[] arrivalScreenPos)
		{
			startTime = Time.realtimeSinceStartup;
			// The parent object is destroyed after 8 seconds in the boss phase and 3 seconds
			// otherwise. startTime anchors the escape curve in OnEscape.
			float time = m_pBattlePhaseMng.IsBossPhase ? 8.0f : 3.0f;
			this.WaitThenCallbackRoutine(time,()=>{
				Destroy (gameObject.transform.parent.gameObject);
			});

			// With a single arrival point, the ship escapes upward, or sideways away from its
			// appear side: RIGHT escapes left and LEFT escapes right.
			if (arrivalScreenPos.Length == 1)
			{
				direction = EscapeDirecion.UP;
				if (m_pCameraWorkMng.AppearDirection == BossQuestCameraManager.DIRECTION.RIGHT)
				{
					direction = EscapeDirecion.LEFT;
				}
				else if (m_pCameraWorkMng.AppearDirection == BossQuestCameraManager.DIRECTION.LEFT)
				{
					direction = EscapeDirecion.RIGHT;
				}
			}
			else
			{
				// With several points, the index that matches this ship's arrival point picks the
				// direction: 0 left, 1 right, 2 up. Any other index, or no match, leaves the
				// direction unchanged.
				for (int i = 0;i < arrivalScreenPos.Length;i++)
				{
					if (m_pEnemyShipCtrl.Arrival_point == arrivalScreenPos[i])
					{
						switch (i)
						{
						case 0:	direction = EscapeDirecion.LEFT;	break;
						case 1:	direction = EscapeDirecion.RIGHT;	break;
						case 2:	direction = EscapeDirecion.UP;		break;
						}
					}
				}				
			}
		}

		private void OnEscape()
		{
			if (direction == EscapeDirecion.NONE)
			{
				return;
			}
			Vector3 pos = m_pEnemyShipCtrl.Arrival_point;
			// Each frame adds the cube of the elapsed real time to the stored arrival point and
			// writes it back, so the shifts add up. At 2 seconds elapsed a frame moves the point 8
			// units, and at 3 seconds 27 units.
			float elapsedTime = Time.realtimeSinceStartup - startTime;
			switch (direction)
			{
			case EscapeDirecion.LEFT:
                pos.x -= elapsedTime * elapsedTime * elapsedTime;
				break;
			case EscapeDirecion.RIGHT:
                pos.x += elapsedTime * elapsedTime * elapsedTime;
				break;
			case EscapeDirecion.UP:
                pos.y += elapsedTime * elapsedTime * elapsedTime;
				break;
			}
			m_pEnemyShipCtrl.Arrival_point = pos;
			ap = CalcMoveTargetPosition (move_target);
			ap = m_pQuestCameraMng.ScreenToWorldPoint (m_pEnemyShipCtrl.Arrival_point);
			Move (ap, false);
		}
	}
	
}
