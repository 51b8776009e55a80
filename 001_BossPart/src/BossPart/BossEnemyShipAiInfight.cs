/*
 * Enemy AI that alternates between flying to a randomly chosen target and hovering there for a
 * four-second window, firing one aimed bullet at a random moment inside it. Update is a per-frame
 * state machine that uses the controller and manager references held by the base class. Arrival
 * within 0.1 units switches from moving to shooting, and the end of the window returns to choosing
 * a new target. Death sends the machine to END, which IsFinish reports.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart
{
	public class BossEnemyShipAiInfight : BossEnemyShipAiBase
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
			if ( m_pEnemyShipCtrl.IsDead ())
			{
				step = STEP.END;
			}

			switch (step)
			{
			case STEP.INIT:
			{
				MoveTarget mt = new MoveTarget ();
				
				Vector3 dummy = Vector3.Cross (m_pBattleMng.player_ship.transform.forward, m_pQuestCameraMng.cam_main.transform.forward);
				if (dummy.y >= 0.0f)
				{
					mt.tx = TARGET_X.RIGHT;
				}
				else
				{
					mt.tx = TARGET_X.LEFT;
				}
				
				mt.ty = (TARGET_Y)(UnityEngine.Random.Range (0, 3));
				mt.tz = (TARGET_Z)(UnityEngine.Random.Range (0, 2));
				move_target = mt;
				
				// MOVE_PHASE resets move_timer to zero before it is read again.
				move_timer = 100.0f;
				step = STEP.MOVE_PHASE;
			}
				break;
				
			case STEP.MOVE_PHASE:
			{
				
				List<MoveTarget> prev_list = ListUpMoveTarget();
				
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
				if ((ap - gameObject.transform.position).magnitude < 0.1f)
				{
					move_timer = 0.0f;
					shot_cnt = 0;
					is_coming_in = false;
					// The fire time is drawn from 0 to 3.5 seconds, always inside the 4-second
					// window. Example: a draw of 2.1 fires on the first frame past 2.1 s, and the
					// ship moves on once the window passes 4 s.
					shot_timer = UnityEngine.Random.Range (0.0f, 3.5f);
					step = STEP.SHOT_PHASE;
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
				
				// shot_cnt, cleared on arrival, limits each window to a single shot.
				if (move_timer > shot_timer && shot_cnt == 0)
				{
					ShotBullet ();
					
					shot_cnt ++;
				}
				
				// The ship keeps tracking its target throughout the window, so it hovers rather
				// than stops.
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
			if ( m_pEnemyShipCtrl.IsDead ())
			{
				return;
			}
			
			m_pEnemyShipCtrl.ShotTargetBullet (1, 
			                         m_pBattleMng.player_ship, 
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
