/*
 * Runs an enemy ship through a per-frame state machine. It picks a screen-relative slot, flies
 * there, and fires one bullet at the player after a random delay. After four seconds it picks a
 * new slot. Update is the only driver: step carries the state between frames, and ap holds the
 * world point that the moving and shooting steps both steer toward. Death forces END, which
 * IsFinish reports.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//------------------------------------------------------------------------------
/// <summary>
/// 敵挙動:撃ち合い
/// </summary>
//------------------------------------------------------------------------------
public class EnemyShipAiInfight : EnemyShipAiBase
{
	enum STEP
	{
		INIT,
		MOVE_PHASE,
		MOVEING_PHASE,
		SHOT_PHASE,
		END,
	};
    STEP step;
	float move_timer;
	float shot_timer;
	int shot_cnt;

    //--------------------------------------------------------------------------
	public override void Awake()
	{
		base.Awake ();

		is_coming_in = true;
		shot_cnt = 0;
		shot_timer = 0.0f;
		step = STEP.INIT;
	}

	/// <summary>
	/// World position from CalcMoveTargetPosition. It is recomputed every frame because the slot is
	/// relative to the moving camera.
	/// </summary>
	Vector3 ap = Vector3.zero;
	void Update () 
	{
        if (m_pEnemyShipCtrl.IsDead())
        {
            // 死亡
            step = STEP.END;
        }

		Camera camera = m_pQuestCameraMng.cam_main;

		MoveTarget next_target = new MoveTarget ();
		switch (step) {
		case STEP.INIT:
		{
			// The sign of the cross product's y tells which way the player faces relative to the
			// camera, and that picks the right or left slot.
			Vector3 cross = Vector3.Cross( m_pBattleMng.player_ship.transform.forward , camera.transform.forward );
			if( cross.y >= 0.0f )
			{
				next_target.tx = EnemyShipAiBase.TARGET_X.RIGHT;
			}
			else
			{
				next_target.tx = EnemyShipAiBase.TARGET_X.LEFT;
			}
			
			// The integer Random.Range excludes its maximum, so ty is drawn from 0, 1 or 2 and tz
			// from 0 or 1.
			next_target.ty = ( EnemyShipAiBase.TARGET_Y )UnityEngine.Random.Range( 0, 3 );
			next_target.tz = ( EnemyShipAiBase.TARGET_Z )UnityEngine.Random.Range( 0, 2 );
			move_target = next_target;

			move_timer = 100.0f;

			step = STEP.MOVE_PHASE;
		}
			break;
		case STEP.MOVE_PHASE:
		{
			List<MoveTarget> list = ListUpMoveTarget ();
			// ListUpMoveTarget must return at least one entry, because an index into an empty list
			// throws.
			int select = UnityEngine.Random.Range( 0, list.Count );
			next_target = list[ select ];
			move_target = next_target;
			DebugUtils.Log( move_target );

			move_timer = 0.0f;

			ap = CalcMoveTargetPosition( move_target );
			Move( ap , false );

			step = STEP.MOVEING_PHASE;
		}
			break;
		case STEP.MOVEING_PHASE:
			// The ship counts as arrived within 0.1 world units of the target.
			if( ( ap - gameObject.transform.position ).magnitude < 0.1f )
			{
				move_timer = 0.0f;
				shot_cnt = 0;
				is_coming_in = false;
				// The float Random.Range includes both ends, so the shot delay is 0 to 3.5
				// seconds. That is always under the 4-second stay, so the one shot fires before
				// the ship moves on.
				shot_timer = UnityEngine.Random.Range( 0.0f, 3.5f );
				step = STEP.SHOT_PHASE;
			}
			ap = CalcMoveTargetPosition( move_target );
			Move( ap , false );
			break;
		case STEP.SHOT_PHASE:
			ap = CalcMoveTargetPosition( move_target );
			Move( ap , false );
			move_timer += Time.deltaTime;

			// shot_cnt limits the ship to one bullet per stay. For example, with shot_timer 2.0 it
			// fires on the first frame where move_timer passes 2.0, then leaves once move_timer
			// passes 4.0.
			if( move_timer > shot_timer
			&& shot_cnt == 0 )
			{
				ShotBullet();
				shot_cnt ++;
			}

			if( move_timer > 4.0f )
			{
				step = STEP.MOVE_PHASE;
			}

			break;
		case STEP.END:
			break;
		}
	}

	void ShotBullet()
	{
        // Death can happen between scheduling and firing, so it is checked again here.
        if (m_pEnemyShipCtrl.IsDead())
        {
            // 死亡していたら
            return;
        }
        m_pEnemyShipCtrl.ShotTargetBullet( 1 , m_pBattleMng.player_ship, AttackObject.TYPE.BULLET_NORMAL,
                                                             TargetBulletBase.GetRandomColor(), 3, 0, string.Empty, 1.0f);
	}

    //--------------------------------------------------------------------------
	public override bool IsFinish()
	{
		if( step == STEP.END )
		{
			return true;
		}
		return false;
	}
}
