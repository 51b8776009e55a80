/*
 * Reuses the first boss's step machine and escape handling, and overrides only where the boss
 * stands. Both position calculators place it beside the player's collision centre at camera
 * height, offset on x by the move_z distance from CalcBossBaseZ. Neither override adds a sway, so
 * the boss holds a fixed side point, which the escape push starts moving along z once Escape is
 * called.
 */
using UnityEngine;

public class EnemyShipAiBossIII : EnemyShipAiBoss
{
    protected override Vector3 CalcMoveTargetPosition()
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
		// The direction argument is always LEFT; only move_z is used, and the side it is applied
		// on comes from AppearDirection below.
		CalcBossBaseZ(QuestCameraManager.DIRECTION.LEFT, ref player_enemy_size, ref move_z);
		
		if	(	BaseSingleton<CameraWorkManager>.Instance.AppearDirection
			==	QuestCameraManager.DIRECTION.RIGHT
			)
		{
			move_position = player_center_pos;
			move_position.x += move_z;
			move_position.y = QuestCameraManager.Instance.main_camera.transform.position.y;
		}
		else if (BaseSingleton<CameraWorkManager>.Instance.AppearDirection
			== QuestCameraManager.DIRECTION.LEFT
			)
		{
			move_position = player_center_pos;
			move_position.x -= move_z;
			move_position.y = QuestCameraManager.Instance.main_camera.transform.position.y;
		}
		
		// For an appearance direction other than RIGHT or LEFT, the target stays at the origin
		// raised by this offset.
		move_position.y += MoveUpDownOffsetY();
		
		return move_position;
	}

	//-------------------------------------------------------------------
	/// @brief	ターゲット座標算出
	/// @param	なし
	/// @retval	なし
	//-------------------------------------------------------------------
	protected override Vector3 CalcMoveTargetPositionTest()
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
		CalcBossBaseZ(QuestCameraManager.DIRECTION.LEFT, ref player_enemy_size, ref move_z);
		
		if	(	BaseSingleton<CameraWorkManager>.Instance.AppearDirection
			==	QuestCameraManager.DIRECTION.RIGHT
			)
		{
			move_position = player_center_pos;
			move_position.x += move_z;
			move_position.y = QuestCameraManager.Instance.main_camera.transform.position.y;
		}
		else if (BaseSingleton<CameraWorkManager>.Instance.AppearDirection
			== QuestCameraManager.DIRECTION.LEFT
			)
		{
			move_position = player_center_pos;
			move_position.x -= move_z;
			move_position.y = QuestCameraManager.Instance.main_camera.transform.position.y;
		}
		
		move_position.y += MoveUpDownOffsetY();
		
		// With no sway term, z changes only through this push, which grows with the cube of the
		// seconds since Escape.
		if (isEscape)
		{
			move_position.z += GetEscapeValue();
		}
		return move_position;
	}
}
