/*
 * Drives a hovering enemy ship through alternating player and enemy attack phases, for tutorial
 * use. It flies to a screen position and bobs there, spawning target markers during player phases.
 * During enemy phases it counts down a turn counter and fires a missile or bullet when the count
 * reaches zero. Unlike EnemyShipAiStay it has no escape or obstacle bullets, and it looks up
 * components and singletons on every call. A preset marker layout can be supplied through
 * SetTargetPattern. IsMoving lets callers tell whether the ship is still approaching.
 */
using UnityEngine;
using System;

//------------------------------------------------------------------------------
/// <summary>
/// 敵挙動:そこにいる
/// </summary>
//------------------------------------------------------------------------------
public class EnemyShipAiTutorial : EnemyShipAiBase
{
	enum STEP
	{
		INIT,
		MOVE_PHASE,
		MOVEING_PHASE,
		DEFENSE_PHASE,
		ATTACK_PHASE,
		WAIT_CHANGE_PHASE,
		END,
	};
	STEP step;
	int shot_cnt;                   // @note 撃った回数
	/// <summary>
	/// A timer kept here, separate from the base class's wait_appear, that measures time since the
	/// last marker appeared.
	/// </summary>
	float wait_appear_data;
	ShotTargetBullet shot_target_bullet;
	ShotTargetNormalMissile shot_target_missile;

	Vector3 arrival_screen_pos;

	/// <summary>
	/// Null means markers appear through the parameterless AppearTarget.
	/// </summary>
	int[][] target_pattern;

	float target_appear_time_data;

	//--------------------------------------------------------------------------
	public override void Awake()
	{
		base.Awake ();
		is_coming_in = true;
		is_coming_in = true;
		shot_cnt = 0;
		step = STEP.INIT;

		target_appear_time_data = TARGET_APPEAR_NORMAL_TIME;
	}
	
	//--------------------------------------------------------------------------
	public void Init(Vector3 arrival_screen_pos,  AttackTurnInfo attack_turn_info, int swipe_count)
	{
		base.Init( attack_turn_info , swipe_count );
		this.arrival_screen_pos = arrival_screen_pos;

		EnemyShipControl enemy_ship_control = gameObject.GetComponent<EnemyShipControl>();
		// The turn counter is pushed to the ship control as soon as Init runs, before the first
		// Update.
		enemy_ship_control.SetAttackTurn( attack_turn_info.now_attack_turn );
	}
	
	Vector3 ap = Vector3.zero;
	void Update () 
	{
		EnemyShipControl enemy_ship_control = gameObject.GetComponent<EnemyShipControl>();
		if( enemy_ship_control.IsDead() )
		{
			// 死亡していたら
			step = STEP.END;
		}

		switch( step )
		{
		case STEP.INIT:
			step = STEP.MOVE_PHASE;
			break;
		case STEP.MOVE_PHASE:
			step = STEP.MOVEING_PHASE;
			break;
		case STEP.MOVEING_PHASE:
			ap = CalcMoveTargetPosition( move_target );

			ap = QuestCameraManager.Instance.ScreenToWorldPoint(arrival_screen_pos);
			Move( ap, false );
			
			Vector3 d = ( ap - enemy_ship_control.GetCollisionCenter() );
			if( d.magnitude < 0.1f )
			{
				is_coming_in = false;
				
				shot_cnt = 0;
				// Starting at 10 makes the first marker appear at once, provided
				// target_appear_time_data is under 10 seconds.
				wait_appear_data = 10.0f;
				
				target_appear_time_data = TARGET_APPEAR_NORMAL_TIME;
				
				step = STEP.DEFENSE_PHASE;
				
				is_coming_in = false;
			}
			break;
		case STEP.DEFENSE_PHASE:
			//撃ってくるまで出さない
			ShipControl player_ship_control = QuestBattleManager.Instance.player_ship.GetComponent<ShipControl>();
			if( player_ship_control.IsDead() )
			{
				break;
			}
			
			ap = CalcMoveTargetPosition( move_target );
			
			ap = QuestCameraManager.Instance.ScreenToWorldPoint(arrival_screen_pos);
			ap.y += MoveUpDownOffsetY();
			Move( ap, false );
			
			if( BaseSingleton<BattleStepManager>.Instance.IsPlayerAttackPhase() )
			{
				BaseSingleton<PlayerAttackStepManager>.Instance.StartCountDown();
				
				if( ship_marker == null )
				{
					wait_appear_data += Time.deltaTime;
					if( wait_appear_data > target_appear_time_data )
					{
						// A preset pattern, when set, is used for every marker in place of the
						// default layout.
						if(target_pattern == null)
						{
							AppearTarget();
						}
						else
						{
							AppearTarget(target_pattern);
						}
						
						shot_cnt = 0;
						wait_appear_data = 0.0f;
						
						if (FeverGauge.Instance.IsFever())
						{
							target_appear_time_data = TARGET_APPEAR_RUSH_TIME;
						}
						else
						{
							target_appear_time_data = TARGET_APPEAR_NORMAL_TIME;
						}
					}
				}
			}
			
			if( BaseSingleton<BattleStepManager>.Instance.IsEnemyAttackPhase() )
			{
				if( ship_marker != null )
				{
					ship_marker.ClearAllMarker();
					Destroy( ship_marker );
					ship_marker = null;
					TouchManager.Instance.ResetLink();
				}
				// One decrement per enemy phase. shot_cnt is reset in WAIT_CHANGE_PHASE when the
				// player phase returns.
				if( shot_cnt == 0 )
				{
					// This is a pre-decrement, so a counter of 1 shoots in the first enemy phase,
					// and 3 shoots in the third.
					if( ( -- attack_turn_info.now_attack_turn ) == 0 )
					{
						ShotBullet();
						wait_appear_data = 0.0f;
						shot_cnt ++;
						step = STEP.ATTACK_PHASE;
					}
					else
					{
						shot_cnt ++;
						step = STEP.WAIT_CHANGE_PHASE;
					}
					
					enemy_ship_control.SetAttackTurn( attack_turn_info.now_attack_turn );
				}
			}
			break;
		case STEP.ATTACK_PHASE:
			// Only the bullet and the missile are waited for here.
			if( shot_target_bullet != null ||
			   shot_target_missile != null )
			{
				break;
			}
			wait_appear_data += Time.deltaTime;
			if( ship_marker == null && wait_appear_data > 1.0f )
			{
				attack_turn_info.now_attack_turn = attack_turn_info.attack_turn;
				enemy_ship_control.SetAttackTurn( attack_turn_info.now_attack_turn );
				wait_appear_data = 0.0f;
				step = STEP.WAIT_CHANGE_PHASE;
			}
			break;
		case STEP.WAIT_CHANGE_PHASE:
			// Move is not called in this step. The ship only waits for the next player phase.
			if( BaseSingleton<BattleStepManager>.Instance.IsPlayerAttackPhase() )
			{
				shot_cnt = 0;
				step = STEP.DEFENSE_PHASE;
			}
			break;
		case STEP.END:
			break;
		}
	}
	
	//------------------------------------------------------------------------------
	void ShotBullet()
	{
		EnemyShipControl enemy_ship_control = gameObject.GetComponent<EnemyShipControl>();
		if( enemy_ship_control.IsDead() )
		{
			return;
		}
		
		float attack_damage_rate = 1.0f;
		
		// 攻撃力の割合
		long damage = (long)( enemy_ship_control.enemy_ship_info.attack * attack_damage_rate );
		
		AttackDamageObject attack_damage_object = new AttackDamageObject( damage , gameObject , QuestBattleManager.Instance.player_ship);
		int attack_damage_id = AttackDamageManager.Instance.AddAttackDamageObject( attack_damage_object  );
		
		// The appear direction picks the projectile. The down views pass true, the up views pass
		// false, front and back choose at random, and the side views fire a black bullet.
		switch (BaseSingleton<CameraWorkManager>.Instance.AppearDirection) {
		case QuestCameraManager.DIRECTION.FRONT_DOWN:
		case QuestCameraManager.DIRECTION.BACK_DOWN:
			shot_target_missile = enemy_ship_control.ShotTargetMissile( 1, QuestBattleManager.Instance.player_ship , AttackObject.TYPE.MISSILE_NORMAL, TargetBulletBase.GetRandomColor(), true, attack_damage_id );
			break;
		case QuestCameraManager.DIRECTION.FRONT_UP:
		case QuestCameraManager.DIRECTION.BACK_UP:
			shot_target_missile = enemy_ship_control.ShotTargetMissile( 1, QuestBattleManager.Instance.player_ship , AttackObject.TYPE.MISSILE_NORMAL, TargetBulletBase.GetRandomColor(), false, attack_damage_id );
			break;
		case QuestCameraManager.DIRECTION.FRONT:
		case QuestCameraManager.DIRECTION.BACK:
		{
			bool vert_right = false;
			if( UnityEngine.Random.Range(0, 2) == 0 )
			{
				vert_right = true;
			}
			shot_target_missile = enemy_ship_control.ShotTargetMissile( 1, QuestBattleManager.Instance.player_ship , AttackObject.TYPE.MISSILE_NORMAL, TargetBulletBase.GetRandomColor(), vert_right, attack_damage_id );
		}
			break;
		case QuestCameraManager.DIRECTION.RIGHT:
		case QuestCameraManager.DIRECTION.LEFT:
			shot_target_bullet = enemy_ship_control.ShotTargetBullet( 1, QuestBattleManager.Instance.player_ship , AttackObject.TYPE.BULLET_NORMAL, TargetBulletBase.TARGET_COLOR.BLACK, 3, attack_damage_id, string.Empty, 1.0F);
			break;
		default:
			DebugUtils.Assert( false );
			break;
		}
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

	//--------------------------------------------------------------------------
	public override bool IsFinishShot()
	{
		// True once the enemy turn has been taken, no bullet or missile remains, and the ship
		// waits for the next player phase.
		if( shot_cnt > 0 &&
		   shot_target_bullet == null &&
		   shot_target_missile == null &&
		   step == STEP.WAIT_CHANGE_PHASE )
		{
			return true;
		}
		return false;
	}
	
	public void SetTargetPattern(int[][] target_pattern)
	{
		this.target_pattern = target_pattern;
	}
	
	public bool IsMoving()
	{
		switch(step)
		{
		// Covers the steps before the ship first reaches its screen position.
		case STEP.INIT: case STEP.MOVE_PHASE: case STEP.MOVEING_PHASE:
			return true;
			
		default:
			return false;
		}
	}
}
