/*
 * Flies an enemy ship across the screen once and fires at the player on the way. The ship is
 * placed behind a point just off one viewport edge and flies to it. It then heads to a point far
 * past the opposite edge and finishes on arrival. The side comes from how the player faces
 * relative to the camera, the depth from CalcBaseZ, and the height at random. Separately from the
 * step, every frame checks whether the ship's viewport x has crossed a random threshold inside the
 * inner screen area, and fires once when it has. Start must run before Update, since it seeds
 * shot_vp and prev_vp.
 */
using UnityEngine;
using System;

//------------------------------------------------------------------------------
/// <summary>
/// 敵挙動:すれ違い
/// </summary>
//------------------------------------------------------------------------------
public class EnemyShipAiSlip : EnemyShipAiBase
{
	enum STEP
	{
		INIT,
		STEP_SHIP_IN,
		STEP_SHIP_SLIP,
		STEP_SHIP_OUT,
		END,
	};
    STEP step;
	int shot_cnt;
	float shot_vp;
	Vector3 prev_vp;

    //--------------------------------------------------------------------------
	public override void Awake()
	{
		base.Awake ();
		is_coming_in = true;
		shot_cnt = 0;
		step = STEP.INIT;
	}

    //--------------------------------------------------------------------------
	public override void Start()
	{
		base.Start ();

		// 省略していると狙われた瞬間に発射する
		shot_vp = UnityEngine.Random.Range( 0.1f, 0.9f );
		// Seeding prev_vp gives the first crossing test a previous position to compare against.
		prev_vp = m_pMainCamera.WorldToViewportPoint( gameObject.transform.position );
	}

	Vector3 ap = Vector3.zero;
	Vector3 vp = Vector3.zero;
	void Update () 
	{
        if (m_pEnemyShipCtrl.IsDead()) {
            // 死亡
            step = STEP.END;
        }

		Camera camera = m_pMainCamera;
		GameObject player_ship = m_pBattleMng.player_ship;

		Vector3 cp = camera.WorldToViewportPoint( gameObject.transform.position );
		// Shots are only considered while the ship is inside the middle 80% of the viewport on
		// both axes.
		if( ( cp.x >= 0.1f && cp.x <= 0.9f ) && ( cp.y >= 0.1f && cp.y <= 0.9f ) )
		{
			// The product is zero or negative when the previous and current x lie on opposite
			// sides of shot_vp. For example, with shot_vp 0.5, prev 0.45 and cp 0.52, m is -0.05 ×
			// 0.02 = -0.001, so the ship fires.
			float m = ( prev_vp.x - shot_vp ) * ( cp.x - shot_vp );
			if( shot_cnt == 0 && m <= 0.0f )
			{
				ShotBullet();
				shot_cnt ++;
			}
		}
		// prev_vp updates even outside the inner area, so a crossing is measured between
		// consecutive frames only.
		prev_vp = cp;

		Vector3 c = Vector3.zero;
		switch (step) {
		case STEP.INIT:
			MaxVelocity = new Vector3(10.0f, 10.0f, 15.0f);
			{
				float z1 = 0.0f;
				float z2 = 0.0f;
				CalcBaseZ( ref z1, ref z2);
				
				c = Vector3.Cross( player_ship.transform.forward , camera.transform.forward );
				if( c.y >= 0.0f )
				{
					// Viewport x runs from 0 to 1, so 1.1 lies just past the right edge and -0.1
					// just past the left edge.
					vp.x = 1.1f;
				}
				else
				{
					vp.x = -0.1f;
				}
				vp.y = UnityEngine.Random.Range( 0.1f, 0.9f );

				if( UnityEngine.Random.Range( 0, 2 ) == 0 )
				{
					// The viewport z passed to ViewportToWorldPoint is the distance from the
					// camera in world units.
					vp.z = z1;
				}
				else
				{
					vp.z = z2;
				}
				
				ap = camera.ViewportToWorldPoint( vp );

				Vector3 fap = ap;
				// The ship starts 10 units behind the entry point along the player's forward, so
				// its first leg moves forward to the edge point.
				fap -= player_ship.transform.forward * 10.0f;
				
				gameObject.transform.position = fap;
			}
			step = STEP.STEP_SHIP_IN;
			break;
		case STEP.STEP_SHIP_IN:
			if( ( ap - gameObject.transform.position ).magnitude < 0.1f )
			{
				float z1 = 0.0f;
				float z2 = 0.0f;
				CalcBaseZ( ref z1, ref z2 );

				c = Vector3.Cross( player_ship.transform.forward , camera.transform.forward );
				if( c.y >= 0.0f )
				{
					// The exit point lies on the side opposite the entry and much farther out:
					// -1.3 after entering at 1.1, and 2.3 after entering at -0.1.
					vp.x = -1.3f;
				}
				else
				{
					vp.x = 2.3f;
				}
				vp.y = UnityEngine.Random.Range( 0.1f, 0.9f );

				if( UnityEngine.Random.Range( 0, 2 ) == 0 )
				{
					vp.z = z1;

				}
				else
				{
					vp.z = z2;
				}
				ap = camera.ViewportToWorldPoint( vp );

				step = STEP.STEP_SHIP_OUT;
			}
			break;
		case STEP.STEP_SHIP_OUT:
		{
			// The exit point is re-projected every frame so it follows the moving camera.
			ap = camera.ViewportToWorldPoint( vp );

			if( ( ap - gameObject.transform.position ).magnitude < 0.1f )
			{
				is_coming_in = false;
				step = STEP.END;
			}
		}
			break;
		case STEP.END:
			break;
		}

		// Move runs after every step, END included, so the ship keeps steering toward the last ap.
		Move( ap, false );
	}

	void ShotBullet()
	{
        if (m_pEnemyShipCtrl.IsDead()) {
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
