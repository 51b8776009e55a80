/*
 * Enemy AI that repeatedly picks a random move target, flies to it and fires one aimed bullet on
 * arrival, until the ship dies. Update runs a per-frame state machine. INIT sets an initial target
 * whose horizontal side follows the player and camera orientation. MOVE_PHASE draws a target from
 * the base list and starts moving. MOVEING_PHASE keeps re-aiming at the recalculated point until
 * the ship is within 0.1 units. IsFinish reports the END step, which the death check sets.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart
{
	public class BossEnemyShipAiHitAndAway : BossEnemyShipAiBase
	{
		enum STEP
		{
			INIT = 0,
			MOVE_PHASE,
			MOVEING_PHASE,
			SHOT_PHASE,
			END
		}

		STEP step;
		Vector3 ap = Vector3.zero;
		float move_timer;
		float shot_timer;
		int shot_cnt;

		public override void Awake()
		{
			base.Awake ();

			is_coming_in = true;
			shot_cnt = 0;
			shot_timer = 0.0f;
			step = STEP.INIT;
		}

		void Update()
		{
			BossEnemyShipControl pEnemyShipControl = gameObject.GetComponent<BossEnemyShipControl> ();
			// The death check runs before the switch, so END takes effect on the same frame the
			// ship dies and stays in force.
			if (pEnemyShipControl.IsDead ())
			{
				step = STEP.END;
			}

			UnityEngine.Camera      pMainCamera     = BossQuestCameraManager.Instance.cam_main;
			GameObject player = BossQuestBattleManager.Instance.player_ship;

			switch (step)
			{
			case STEP.INIT:
			{
				MoveTarget mt = new MoveTarget ();

				// The sign of the cross product's y component tells which side of the player the
				// camera looks from; zero or positive picks RIGHT.
				Vector3 dummy = Vector3.Cross (player.transform.forward, pMainCamera.transform.forward);
				if (dummy.y >= 0.0f)
				{
					mt.tx = TARGET_X.RIGHT;
				}
				else
				{
					mt.tx = TARGET_X.LEFT;
				}

				// Integer Random.Range excludes its maximum, so ty is one of the first three
				// TARGET_Y values and tz one of the first two.
				mt.ty = (TARGET_Y)(UnityEngine.Random.Range (0, 3));
				mt.tz = (TARGET_Z)(UnityEngine.Random.Range (0, 2));
				move_target = mt;
				
				move_timer = 100.0f;
				step = STEP.MOVE_PHASE;
			}
				break;

			case STEP.MOVE_PHASE:
			{					
				List<MoveTarget> prev_list = ListUpMoveTarget();

				// The list must not be empty: with zero entries Range returns 0 and the index read
				// throws.
				int r = UnityEngine.Random.Range (0, prev_list.Count);
				MoveTarget mt = prev_list[r];

				move_target = mt;
				DebugUtils.Log (move_target);

				move_timer = 0.0f;

				ap = CalcMoveTargetPosition (move_target);
				Move (ap, false);

				step = STEP.MOVEING_PHASE;
			}
				break;

			case STEP.MOVEING_PHASE:
			{
				// Arrival is tested against the previous frame's ap. On arrival the bullet fires
				// and the next frame picks a new target, while this frame still moves toward the
				// refreshed point.
				if ((ap - gameObject.transform.position).magnitude < 0.1f)
				{
					is_coming_in = false;
					ShotBullet();
					step = STEP.MOVE_PHASE;
				}
				ap = CalcMoveTargetPosition (move_target);
				Move (ap, false);
			}
				break;

			case STEP.SHOT_PHASE:
			{
					ap = CalcMoveTargetPosition (move_target);
					Move (ap, false);

					move_timer += Time.deltaTime;
					
					if (move_timer > shot_timer && shot_cnt == 0)
					{
						ShotBullet ();

						shot_cnt ++;
					}
					
					if (move_timer > 4.0f)
					{
						step = STEP.MOVE_PHASE;
					}
				}
				break;
				
			case STEP.END:
				break;
			}
		}

		void ShotBullet()
		{
			BossEnemyShipControl pEnemyShipControl = gameObject.GetComponent<BossEnemyShipControl> ();
			if (pEnemyShipControl.IsDead ())
			{
				return;
			}

			// One normal bullet aimed at the player with a random colour; the remaining arguments
			// are fixed.
			pEnemyShipControl.ShotTargetBullet (1, 
			                         BossQuestBattleManager.Instance.player_ship, 
			                         AttackObject.TYPE.BULLET_NORMAL, 
			                                    BossTargetBulletBase.GetRandomColor(),
			                                    3,
			                                    0,
			                                    string.Empty,
			                                    1.0f);
		}

		public override bool IsFinish()	
		{
			return step == STEP.END;
		}		

	}
}
