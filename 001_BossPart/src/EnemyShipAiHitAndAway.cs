/*
 * Moves a small enemy in hit-and-away fashion: it picks a slot around the player, flies there and
 * fires one target bullet on arrival. It then picks another slot at once, repeating until the ship
 * dies. The first slot's x side depends on how the player faces relative to the camera, and later
 * slots are drawn at random from ListUpMoveTarget. Positions and movement come from the base class
 * through move_target.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyShipAiHitAndAway : EnemyShipAiBase
{
	private enum STEP
	{
		INIT = 0,
		MOVE_PHASE,
		MOVEING_PHASE,
		SHOT_PHASE,
		END,
	};

	private STEP step;
	private float move_timer;
	private float shot_timer;
	private int shot_cnt;
	private Vector3 ap = Vector3.zero;

	//-------------------------------------------------------------------
	/// @brief	初期化
	/// @param	なし
	/// @retval	なし
	//-------------------------------------------------------------------
	public override void Awake()
	{
		base.Awake();

		is_coming_in = true;	// スイープ中。

		shot_cnt = 0;
		shot_timer = 0.0f;

		step = STEP.INIT;
	}

	//-------------------------------------------------------------------
	/// @brief	更新処理
	/// @param	なし
	/// @retval	なし
	//-------------------------------------------------------------------
	void Update()
	{
		EnemyShipControl esc = gameObject.GetComponent<EnemyShipControl>();
		if(esc.IsDead())
		{
			step = STEP.END;
		}

		Camera cam = QuestCameraManager.Instance.cam_main;
		GameObject player = QuestBattleManager.Instance.player_ship;
		switch (step)
		{
		case STEP.INIT:
			MoveTarget mt = new MoveTarget();

			// The y of this cross product gives the turning side from the player's heading to the
			// camera's: a player forward of (0,0,1) and a camera forward of (1,0,0) give y = 1, so
			// the slot is RIGHT.
			Vector3 n = Vector3.Cross(player.transform.forward, cam.transform.forward);
			if(n.y >= 0.0f)
			{
				mt.tx = TARGET_X.RIGHT;
			}
			else
			{
				mt.tx = TARGET_X.LEFT;
			}
			// The integer Random.Range excludes its upper bound, so ty is cast from 0, 1 or 2 and
			// tz from 0 or 1.
			mt.ty = (TARGET_Y)Random.Range(0, 3);
			mt.tz = (TARGET_Z)Random.Range(0, 2);

			move_target = mt;

			move_timer = 100.0f;

			step = STEP.MOVE_PHASE;
			break;

		case STEP.MOVE_PHASE:
			{
				List<MoveTarget> lists =  ListUpMoveTarget();
				
				// ListUpMoveTarget must return at least one slot for this index to be valid; each
				// slot is equally likely.
				int i = Random.Range(0, lists.Count);
				mt = lists[i];
				
				move_target = mt;
				
				DebugUtils.Log(move_target);
				
				move_timer = 0.0f;
				
				ap = CalcMoveTargetPosition(move_target);
				Move(ap);
				step = STEP.MOVEING_PHASE;
				break;
			}
		case STEP.MOVEING_PHASE:
			// Arrival is checked against the transform position within 0.1 units. On arrival the
			// bullet fires, and the next frame picks a new slot, while this frame still moves
			// toward the old one.
			if((ap - gameObject.transform.position).magnitude < 0.1f)
			{
				is_coming_in = false;	// スイープ終了。

				// 弾発射.
				ShotBullet();
				step = STEP.MOVE_PHASE;
			}
			ap = CalcMoveTargetPosition(move_target);
			Move(ap);
			break;

		case STEP.SHOT_PHASE:
			ap = CalcMoveTargetPosition(move_target);
			Move(ap);
			move_timer += Time.deltaTime;
			if(move_timer > shot_timer && shot_cnt == 0)
			{
				ShotBullet();
				shot_cnt++;
			}
			if(move_timer > 4.0f)
			{
				step = STEP.MOVE_PHASE;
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
		EnemyShipControl esc = gameObject.GetComponent<EnemyShipControl>();
		if (esc.IsDead())
		{
			return;
		}

		// Passes 0 as the damage id and keeps no reference to the returned bullet, so nothing here
		// waits on it.
		esc.ShotTargetBullet(1, QuestBattleManager.Instance.player_ship, AttackObject.TYPE.BULLET_NORMAL, TargetBulletBase.GetRandomColor(), 3, 0, string.Empty, 1.0f);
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
}
