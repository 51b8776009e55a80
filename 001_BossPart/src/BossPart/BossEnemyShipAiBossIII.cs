/*
 * Boss movement variant that places its move target a fixed lateral distance from the player's
 * collision centre and holds it at the main camera's height plus a vertical bob. The side is
 * chosen from the camera work manager's appear direction. Both ships' bounds are recalculated
 * before the player's centre is read. The test variant performs the same calculation and, while
 * escaping, also shifts the target along z.
 */
using UnityEngine;

namespace BossPart
{
	public class BossEnemyShipAiBossIII : BossEnemyShipAiBoss
	{
		public override void Awake()
		{
			base.Awake ();
		}

		public override void Start()
		{
			base.Start ();
			// Runs once per object, after the base Start has finished its own setup.
			ChangeAnimation ();
		}

		protected override Vector3 CalcMoveTargetPosition ()
		{
			Vector3 ap = Vector3.zero;
			
			GameObject player = BossQuestBattleManager.Instance.player_ship;
			BossShipControl player_control = player.GetComponent<BossShipControl> ();
			player_control.battle_ship_info.CalcBounds ();
			
			BossEnemyShipControl pEnemyShipControl = gameObject.GetComponent<BossEnemyShipControl> ();
			pEnemyShipControl.battle_ship_info.CalcBounds ();

			Vector3 target_position = player_control.GetCollisionCenter ();

			float def_z = 0.0f;
			float area_z = 0.0f;
			// The base z values are computed for the LEFT direction whatever the appear direction
			// is; only area_z feeds the offset below.
			this.CalcBossBaseZ (BossQuestCameraManager.DIRECTION.LEFT, ref def_z, ref area_z);

			// Any direction other than RIGHT or LEFT leaves ap at Vector3.zero, so the result is
			// then only the vertical bob. Example: player centre x = 5 with area_z = 3 gives x = 8
			// for RIGHT and x = 2 for LEFT.
			switch (BaseSingleton<BossCameraWorkManager>.Instance.AppearDirection)
			{
			case BossQuestCameraManager.DIRECTION.RIGHT:
				ap = target_position;
				ap.x += area_z;
				ap.y = BossQuestCameraManager.Instance.main_camera.transform.position.y;
				break;
			case BossQuestCameraManager.DIRECTION.LEFT:
				ap = target_position;
				ap.x -= area_z;
				ap.y = BossQuestCameraManager.Instance.main_camera.transform.position.y;
				break;
			}
			
			ap.y += MoveUpDownOffsetY ();
			return ap;
		}

		protected override Vector3 CalcMoveTargetPositionTest ()
		{
			Vector3 ap = Vector3.zero;
			
			GameObject player = BossQuestBattleManager.Instance.player_ship;
			BossShipControl player_control = player.GetComponent<BossShipControl> ();
			player_control.battle_ship_info.CalcBounds ();
			
			BossEnemyShipControl pEnemyShipControl = gameObject.GetComponent<BossEnemyShipControl> ();
			pEnemyShipControl.battle_ship_info.CalcBounds ();
			
			Vector3 target_position = player_control.GetCollisionCenter ();
			
			float def_z = 0.0f;
			float area_z = 0.0f;
			this.CalcBossBaseZ (BossQuestCameraManager.DIRECTION.LEFT, ref def_z, ref area_z);
			
			switch (BaseSingleton<BossCameraWorkManager>.Instance.AppearDirection)
			{
			case BossQuestCameraManager.DIRECTION.RIGHT:
				ap = target_position;
				ap.x += area_z;
				ap.y = BossQuestCameraManager.Instance.main_camera.transform.position.y;
				break;
			case BossQuestCameraManager.DIRECTION.LEFT:
				ap = target_position;
				ap.x -= area_z;
				ap.y = BossQuestCameraManager.Instance.main_camera.transform.position.y;
				break;
			}
			
			ap.y += MoveUpDownOffsetY ();
			// Outside an escape this returns the same point as CalcMoveTargetPosition.
			if (this.isEscape)
			{
				ap.z += GetEscapeValue ();
			}
			return ap;
		}
	}
}
