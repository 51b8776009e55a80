/*
 * Keeps an enemy ship hovering at a fixed screen position through the battle's alternating player
 * and enemy attack phases. It flies to arrival_screen_pos and then bobs there. During player
 * phases it spawns a target marker on a timer and fires obstacle bullets. During enemy phases it
 * clears the marker and counts down attack_turn_info.now_attack_turn, shooting once the count
 * reaches zero. ATTACK_PHASE waits for its projectiles to clear before refilling the counter, and
 * WAIT_CHANGE_PHASE waits for the next player phase. Escape sets a direction and a destroy
 * deadline; from then on OnEscape pushes arrival_screen_pos further off the screen every frame.
 */
using UnityEngine;
using System;

//------------------------------------------------------------------------------
/// <summary>
/// 敵挙動:そこにいる
/// </summary>
//------------------------------------------------------------------------------
public class EnemyShipAiStay : EnemyShipAiBase
{
    /// <summary>
    /// NONE means no escape is under way, so OnEscape leaves the position alone.
    /// </summary>
    enum EscapeDirecion
    {
        NONE,
        LEFT,
        RIGHT,
        UP
    }

    // ステップ
    enum STEP
    {
        INIT,
        MOVE_PHASE,
        MOVEING_PHASE,
        DEFENSE_PHASE,
        ATTACK_PHASE,
        WAIT_CHANGE_PHASE,
        WAIT_DISP_FINISH,
        END,
    };
    STEP step;
    int shot_cnt;                   // @note 撃った回数
	ShotTargetBullet shot_target_bullet;
	ShotTargetNormalMissile shot_target_missile;
	/// <summary>
	/// A screen position, converted to a world point every frame. Escape and OnEscape overwrite it
	/// to move the ship away.
	/// </summary>
	public Vector3 arrival_screen_pos;

    private EscapeDirecion direction;
	
    //--------------------------------------------------------------------------
	public override void Awake()
	{
		base.Awake ();
		is_coming_in = true;
		shot_cnt = 0;
		step = STEP.INIT;
	}
	
    //--------------------------------------------------------------------------
	public void Init(Vector3 arrival_screen_pos,  AttackTurnInfo attack_turn_info, int swipe_count)
	{
		base.Init( attack_turn_info , swipe_count );
		this.arrival_screen_pos = arrival_screen_pos;
	}

    //--------------------------------------------------------------------------
    BattlePhaseManager m_pBattlePhaseMng;
    BattleStepManager m_pBattleStepMng;
    /// <summary>
    /// Set by Escape with realtimeSinceStartup, so the escape timing ignores Time.timeScale.
    /// </summary>
    float startTime;

    public override void Start()
    {
        base.Start();

        m_pBattlePhaseMng = BaseSingleton<BattlePhaseManager>.Instance;
        m_pBattleStepMng = BaseSingleton<BattleStepManager>.Instance;
        // Start reads attack_turn_info, so it must already be set by the time Start runs.
        m_pEnemyShipCtrl.SetAttackTurn(attack_turn_info.now_attack_turn);
    }


    Vector3 ap = Vector3.zero;
	void Update () 
	{
        if (m_pEnemyShipCtrl.IsDead()) {
            // 死亡
            step = STEP.END;
        }
        // OnEscape runs before the switch, so the shifted screen position is used in the same
        // frame.
        OnEscape();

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
			ap = m_pQuestCameraMng.ScreenToWorldPoint( arrival_screen_pos );

		
			Move( ap, false );

			// Arrival is measured from the collision center, not from the transform position.
			Vector3 d = ( ap - m_pEnemyShipCtrl.GetCollisionCenter() );
            if (d.magnitude < 0.1f)
            {
                shot_cnt = 0;
				// Starting at 10 lets the first marker appear at once in the first player phase,
				// provided target_appear_time is under 10 seconds.
				wait_appear = 10.0F;

				target_appear_time = TARGET_APPEAR_NORMAL_TIME;

				step = STEP.DEFENSE_PHASE;
		
				is_coming_in = false;
			}
			break;
		case STEP.DEFENSE_PHASE:
				//撃ってくるまで出さない
				if( m_pBattleMng.player_ship.GetComponent<ShipControl>().IsDead() )
				{
					// While the player ship is dead, this ship neither moves nor acts.
					break;
				}


				ap = CalcMoveTargetPosition( move_target );

				ap = m_pQuestCameraMng.ScreenToWorldPoint(arrival_screen_pos);
                ap.y += MoveUpDownOffsetY();
				Move( ap, false );

				if( m_pBattleStepMng.IsPlayerAttackPhase() )
				{
                    BaseSingleton<PlayerAttackStepManager>.Instance.StartCountDown();

					// The appear timer only runs while no marker exists, so markers never stack.
					if( ship_marker == null )
					{
						wait_appear += Time.deltaTime;
						if( wait_appear > target_appear_time )
						{
							AppearTarget();

							shot_cnt = 0;
							wait_appear = 0.0f;

							if (FeverGauge.Instance.IsFever())
							{
								target_appear_time = TARGET_APPEAR_RUSH_TIME;
							}
							else
							{
								target_appear_time = TARGET_APPEAR_NORMAL_TIME;
							}
						}
					}

					// The condition is true only on the frame where the timer steps across
					// shot_obst_time. For example, with timer 2.98, deltaTime 0.033 and time 3.0,
					// the check 2.98 ≤ 3.0 < 3.013 passes and the obstacle bullet fires once.
					if( shot_obst_timer <= shot_obst_time && shot_obst_time < shot_obst_timer + Time.deltaTime )
					{
						ShotObstacleBullet();
						ResetShotObstTime();
					}
					shot_obst_timer += Time.deltaTime;
				}

				if( m_pBattleStepMng.IsEnemyAttackPhase() )
				{
					if( ship_marker != null )
					{
						ship_marker.ClearAllMarker();
						Destroy( ship_marker );
						ship_marker = null;
						TouchManager.Instance.ResetLink();
					}

					// shot_cnt allows only one decrement per enemy phase. It goes back to 0 when
					// the next player phase begins.
					if( shot_cnt == 0 )
					{
					 	// This is a pre-decrement. Starting from 2, the first enemy phase leaves 1
					 	// and only waits, and the next reaches 0 and shoots.
					 	if( ( -- attack_turn_info.now_attack_turn ) == 0 )
						{
						 	ShotBullet();
							wait_appear = 0.0f;
							shot_cnt ++;
							step = STEP.ATTACK_PHASE;
						}
						else
						{
							shot_cnt ++;
							step = STEP.WAIT_CHANGE_PHASE;
						}

						m_pEnemyShipCtrl.SetAttackTurn( attack_turn_info.now_attack_turn );
					}
				}
			break;
		case STEP.ATTACK_PHASE:
			// The ship waits until the bullet, the missile and the obstacle bullet have all gone.
			if( shot_target_bullet != null ||
				shot_target_missile != null ||
				shot_obstacle_bullet != null )
			{
				break;
			}
			wait_appear += Time.deltaTime;
			// After one clear second with no marker, the turn counter is refilled from attack_turn
			// for the next cycle.
			if( ship_marker == null && wait_appear > 1.0f )
			{
				attack_turn_info.now_attack_turn = attack_turn_info.attack_turn;
				m_pEnemyShipCtrl.SetAttackTurn( attack_turn_info.now_attack_turn );
				wait_appear = 0.0f;
				step = STEP.WAIT_CHANGE_PHASE;
			}
			break;
		case STEP.WAIT_CHANGE_PHASE:
			ap = m_pQuestCameraMng.ScreenToWorldPoint(arrival_screen_pos);
            ap.y += MoveUpDownOffsetY();
			Move( ap, false );

			if( m_pBattleStepMng.IsPlayerAttackPhase() )
			{
                ResetShotObstTime(); // 攻撃フェイズに入ったら障害弾発射の時間をリセット 
				shot_cnt = 0;
				step = STEP.DEFENSE_PHASE;
			}
			break;
		case STEP.END:
            break;
		}
	}

    //--------------------------------------------------------------------------
	void ShotBullet()
	{
        if (m_pEnemyShipCtrl.IsDead())
        {
            // 死亡
            return;
        }

		float attack_damage_rate = 1.0f;

		// 攻撃力の割合
		long damage = (long)( m_pEnemyShipCtrl.enemy_ship_info.attack * attack_damage_rate );

        GameObject pTarget = m_pBattleMng.player_ship;
		AttackDamageObject attack_damage_object = new AttackDamageObject( damage , gameObject , pTarget );
		// The returned id ties the fired projectile to the registered damage record.
		int attack_damage_id = AttackDamageManager.Instance.AddAttackDamageObject( attack_damage_object );
		
		// The camera's appear direction selects the projectile. The down views pass true, the up
		// views pass false, front and back pass true or false at random, and the side views fire a
		// black bullet.
		switch (m_pCameraWorkMng.AppearDirection) {
		case QuestCameraManager.DIRECTION.FRONT_DOWN:
		case QuestCameraManager.DIRECTION.BACK_DOWN:
			shot_target_missile = m_pEnemyShipCtrl.ShotTargetMissile( 1, pTarget , AttackObject.TYPE.MISSILE_NORMAL, TargetBulletBase.GetRandomColor(), true, attack_damage_id );
			break;
		case QuestCameraManager.DIRECTION.FRONT_UP:
		case QuestCameraManager.DIRECTION.BACK_UP:
			shot_target_missile = m_pEnemyShipCtrl.ShotTargetMissile( 1, pTarget , AttackObject.TYPE.MISSILE_NORMAL, TargetBulletBase.GetRandomColor(), false, attack_damage_id );
			break;
		case QuestCameraManager.DIRECTION.FRONT:
		case QuestCameraManager.DIRECTION.BACK:
			{
				bool vert_right = false;
				if( UnityEngine.Random.Range(0, 2) == 0 )
				{
					vert_right = true;
				}
				shot_target_missile = m_pEnemyShipCtrl.ShotTargetMissile( 1, pTarget , AttackObject.TYPE.MISSILE_NORMAL, TargetBulletBase.GetRandomColor(), vert_right, attack_damage_id );
			}
			break;
		case QuestCameraManager.DIRECTION.RIGHT:
		case QuestCameraManager.DIRECTION.LEFT:
			shot_target_bullet = m_pEnemyShipCtrl.ShotTargetBullet( 1, pTarget , AttackObject.TYPE.BULLET_NORMAL, TargetBulletBase.TARGET_COLOR.BLACK, 3, attack_damage_id, string.Empty, 1.0f);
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
		// True once this ship has taken its enemy turn and its bullet and missile are gone. It
		// does not check the obstacle bullet.
		if( shot_cnt > 0 &&
			shot_target_bullet == null &&
			shot_target_missile == null &&
			step == STEP.WAIT_CHANGE_PHASE )
		{
			return true;
		}
		return false;
	}

    public override void Escape(Vector3[] arrivalScreenPos)
    {
        startTime = Time.realtimeSinceStartup;

        // The parent object is destroyed 8 seconds after the call in a boss phase, and 3 seconds
        // after it otherwise.
        float destime = m_pBattlePhaseMng.IsBossPhase ? 8 : 3;
        this.WaitThenCallbackRoutine(destime, () =>
        {
            Destroy(this.gameObject.transform.parent.gameObject);
        });

        // With a single arrival position the ship leaves upward, except in the side views. There
        // it leaves toward the side opposite the appear direction.
        if (arrivalScreenPos.Length == 1)
        {
            this.direction = EscapeDirecion.UP;
            if (m_pCameraWorkMng.AppearDirection == QuestCameraManager.DIRECTION.RIGHT)
            {
                this.direction = EscapeDirecion.LEFT;
            }
            else if (m_pCameraWorkMng.AppearDirection == QuestCameraManager.DIRECTION.LEFT)
            {
                this.direction = EscapeDirecion.RIGHT;
            }
        }
        else
        {
            for (int i = 0; i < arrivalScreenPos.Length; ++i)
            {
                // Vector3 == compares approximately. If no entry matches, or the match is past
                // index 2, direction keeps its previous value.
                if (this.arrival_screen_pos == arrivalScreenPos[i])
                {
                    switch (i)
                    {
                        case 0: this.direction = EscapeDirecion.LEFT; break;
                        case 1: this.direction = EscapeDirecion.RIGHT; break;
                        case 2: this.direction = EscapeDirecion.UP; break;
                    }
                }
            }
        }
    }

    private void OnEscape()
    {
        if (direction == EscapeDirecion.NONE) {
            return;
        }
        Vector3 pos = arrival_screen_pos;

        // Each frame adds the cube of the elapsed seconds to the position already shifted, so the
        // offsets accumulate. At 60 frames a second, the total after 2 seconds is about 60 × 2⁴ /
        // 4 = 240 screen units.
        float time = Time.realtimeSinceStartup - startTime;

        switch (this.direction)
        {
            case EscapeDirecion.LEFT: pos.x -= time * time * time; break;
            case EscapeDirecion.RIGHT: pos.x += time * time * time;  break;
            case EscapeDirecion.UP: pos.y += time * time * time;  break;
        }

        this.arrival_screen_pos = pos;
    }
}
