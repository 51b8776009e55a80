/*
 * Picks the direction the boss appears from and keeps the quest camera facing it. Start rolls one
 * of eight directions and aims the camera. BossBattleStepManager calls UpdateManager every frame
 * it is not held back. In NORMAL, UpdateManager reapplies that direction; in BOSS_OUT, it aims
 * between the first enemy ship and the player ship while backing the camera away. ChangeDirection
 * rerolls the direction and SetBossDirection fixes it to LEFT, and either one only takes effect on
 * the next aim.
 */
using UnityEngine;
using System.Linq;

namespace BossPart
{
	public class BossCameraWorkManager : BaseSingleton<BossCameraWorkManager>
	{
		public enum STEP{
			WAIT,			// 最初の待機
			NORMAL,			// プレイヤー操作
			BOSS_OUT,		// ボス離脱カメラ
		}

		public STEP step = STEP.NORMAL;

		/// <summary>ボスが出現してくる方向</summary>
		public BossQuestCameraManager.DIRECTION appearDirection;
		/// <summary>ボスが出現してくる方向を返す。</summary>
		public BossQuestCameraManager.DIRECTION AppearDirection{ get{ return appearDirection; } }

		/// <summary>
		/// Random.Range with int bounds excludes the maximum, so each of the eight entries can be
		/// chosen.
		/// </summary>
		BossQuestCameraManager.DIRECTION[] directions = {
			BossQuestCameraManager.DIRECTION.FRONT,
			BossQuestCameraManager.DIRECTION.BACK,
			BossQuestCameraManager.DIRECTION.RIGHT,
			BossQuestCameraManager.DIRECTION.LEFT,
			BossQuestCameraManager.DIRECTION.FRONT_UP,
			BossQuestCameraManager.DIRECTION.FRONT_DOWN,
			BossQuestCameraManager.DIRECTION.BACK_UP,
			BossQuestCameraManager.DIRECTION.BACK_DOWN
		};

		BossQuestCameraManager m_pQuestCameraMng;
		BossEnemyShipManager2 m_pEnemyShipMng2;
		BossQuestBattleManager m_pBattleMng;

		void Start()
		{
			m_pQuestCameraMng = BossQuestCameraManager.Instance;
			m_pEnemyShipMng2 = BossEnemyShipManager2.Instance;
			m_pBattleMng = BossQuestBattleManager.Instance;

			ChangeDirection();
			m_pQuestCameraMng.SetLookAt( AppearDirection, Vector3.zero, false);
		}

		public void UpdateManager()
		{
			switch( step )
			{
			case STEP.WAIT:
				break;
			case STEP.NORMAL:
				// The direction is not reapplied while the camera traces or shakes, so those modes
				// are not overridden.
				if( (step == STEP.NORMAL) && !m_pQuestCameraMng.IsTraceMode() && !m_pQuestCameraMng.is_shake )
				{
					m_pQuestCameraMng.SetLookAt( AppearDirection, Vector3.zero, false);
				}
				break;
			case STEP.BOSS_OUT:
				{
					if( step != STEP.BOSS_OUT )
					{
						return;
					}

					// Only the first enemy ship is used; with none the camera is left alone for
					// that frame.
					BossEnemyShipControl control = m_pEnemyShipMng2.EnemyShipControlList.FirstOrDefault();
					if( control == null )
					{
						return;
					}
					Vector3		   ball_pos	= control.GetCollisionCenter();

					//前方にいるプレイヤーのボスを見ながら下がっていく
					BossShipControl player_ship_ctrl	= m_pBattleMng.player_ship.GetComponent<BossShipControl>();
					Vector3 player_ship_pos				= player_ship_ctrl.GetCollisionCenter();		
					m_pQuestCameraMng.SetLookAt(BossQuestCameraManager.DIRECTION.FIX, (ball_pos+player_ship_pos)*0.5f, true);		
					GameObject pMainCamera				= m_pQuestCameraMng.main_camera;
					Vector3 camera_pos					= pMainCamera.transform.position;
					// Backs the camera along its own view axis at 3 units per second, e.g. 0.06
					// units in a 0.02 s frame.
					camera_pos -= pMainCamera.transform.forward * 3 * Time.deltaTime;
					pMainCamera.transform.position		= camera_pos;	
				}
				break;
			}
		}

		public void ChangeDirection()
		{
			appearDirection = directions[Random.Range(0,directions.Length)];
		}

		public void SetBossDirection()
		{
			appearDirection = BossQuestCameraManager.DIRECTION.LEFT;
		}
	}
}
