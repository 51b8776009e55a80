/*
 * Enemy AI that makes one fast pass across the screen and then finishes. It is placed behind a
 * point just off one screen edge, flies to that point, then heads for a point well past the
 * opposite edge and ends on arrival. All points are chosen in viewport space and converted with
 * the main camera, and their depth is randomly the base z or the area z. Separately from the
 * steps, Update fires one bullet on the first frame that the ship, inside the central viewport
 * box, crosses a random vertical viewport line chosen in Start.
 */
using UnityEngine;

namespace BossPart
{
	public class BossEnemyShipAiSlip : BossEnemyShipAiBase
	{
		enum STEP
		{
			INIT = 0,
			STEP_SHIP_IN,
			STEP_SHIP_SLIP,
			STEP_SHIP_OUT,
			END
		}

		STEP step;
		Vector3 ap = Vector3.zero;
		Vector3 vp = Vector3.zero;
		int shot_cnt;
		float shot_vp;
		Vector3 prev_vp;

		public override void Awake()
		{
			base.Awake ();

			is_coming_in = true;
			shot_cnt = 0;
			step = STEP.INIT;
		}

		public override void Start ()
		{
			base.Start ();
			shot_vp = UnityEngine.Random.Range (0.1f, 0.9f);
			// Seeds the previous viewport position so that the first crossing test compares
			// against the spawn point.
			prev_vp = m_pMainCamera.WorldToViewportPoint(gameObject.transform.position);
		}

		void Update()
		{
			if ( m_pEnemyShipCtrl.IsDead ())
			{
				step = STEP.END;
			}

			UnityEngine.Camera      pMainCamera     = m_pMainCamera;
			GameObject player = m_pBattleMng.player_ship;

			Vector3 now_vp = pMainCamera.WorldToViewportPoint(gameObject.transform.position);
			// Only frames with the ship inside the 0.1 to 0.9 viewport box can trigger the shot.
			if (now_vp.x >= 0.1f && now_vp.x <= 0.9f && now_vp.y >= 0.1f && now_vp.y <= 0.9f)
			{
				// The product is zero or negative when the previous and current x lie on opposite
				// sides of shot_vp or on it. Example: shot_vp 0.4, previous 0.45, now 0.38 gives
				// 0.05 × -0.02 = -0.001, so the bullet fires.
				float left = (prev_vp.x - shot_vp) * (now_vp.x - shot_vp);
				if (shot_cnt == 0 && left <= 0.0f)
				{
					ShotBullet();
					shot_cnt ++;
				}
			}
			prev_vp = now_vp;

			Vector3 dummy = Vector3.zero;
			
			switch (step)
			{
			case STEP.INIT:
				{
					// Velocity limits for this pass, with the largest limit on z.
					MaxVelocity = new Vector3 (10.0f, 10.0f, 15.0f);

					float def_z = 0.0f;
					float area_z = 0.0f;
					this.CalcBaseZ (ref def_z, ref area_z);

					dummy = Vector3.Cross (player.transform.forward, pMainCamera.transform.forward);
					if (dummy.y >= 0.0f)
					{
						vp.x = 1.1f;
					}
					else
					{
						vp.x = -0.1f;
					}

					vp.y = UnityEngine.Random.Range (0.1f, 0.9f);
					if (UnityEngine.Random.Range (0, 2) == 0)
					{
						vp.z = def_z;
					}
					else
					{
						vp.z = area_z;
					}

					ap = pMainCamera.ViewportToWorldPoint (vp);
					Vector3 temp = ap;
					// The ship starts 10 units behind the entry point along the player's forward
					// direction, then flies to it.
					temp -= player.transform.forward * 10.0f;
					gameObject.transform.position = temp;
					step = STEP.STEP_SHIP_IN;
				}
				break;
				
			case STEP.STEP_SHIP_IN:
				{
					// On reaching the entry point the exit lies on the opposite side: an entry at
					// x 1.1 exits at -1.3, and an entry at -0.1 exits at 2.3.
					if ((ap - gameObject.transform.position).magnitude < 0.1f)
					{
						float def_z = 0.0f;
						float area_z = 0.0f;
						this.CalcBaseZ (ref def_z, ref area_z);

						dummy = Vector3.Cross (player.transform.forward, pMainCamera.transform.forward);
						if (dummy.y >= 0.0f)
						{
							vp.x = -1.3f;
						}
						else
						{
							vp.x = 2.3f;
						}
						
						vp.y = UnityEngine.Random.Range (0.1f, 0.9f);
						if (UnityEngine.Random.Range (0, 2) == 0)
						{
							vp.z = def_z;
						}
						else
						{
							vp.z = area_z;
						}
						
						ap = pMainCamera.ViewportToWorldPoint (vp);
						step = STEP.STEP_SHIP_OUT;
					}
				}
				break;
				
			case STEP.STEP_SHIP_OUT:
				{
					// The exit point is recomputed every frame from the stored viewport
					// coordinates, so it follows camera motion.
					ap = pMainCamera.ViewportToWorldPoint(vp);
					if ((ap - gameObject.transform.position).magnitude < 0.1f)
					{
						is_coming_in = false;
						step = STEP.END;
					}
				}
				break;
				
			case STEP.END:
				break;
			}
			
			// Move is issued after the switch on every frame, END included, toward the latest ap.
			Move (ap, false);
		}

		void ShotBullet()
		{
			if (m_pEnemyShipCtrl.IsDead ())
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
