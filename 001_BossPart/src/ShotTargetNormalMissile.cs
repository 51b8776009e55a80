/*
 * Fires one volley of gravity-arced missiles from the ship this component sits on, then removes
 * itself once every missile it spawned is gone. Init stores the shot parameters and must run
 * before Start, which reads them. Start picks an aim point from the camera's view of this ship,
 * computes one launch velocity per muzzle and gives each muzzle a shuffled launch delay. Update
 * spawns each muzzle's bullet once the running timer reaches its delay, and gives the bullet a
 * constant force that matches the gravity used in the velocity calculation. Slot 0 of the
 * two-element arrays holds the upper volley and slot 1 the lower one; each instance fills only the
 * slot that is_upper selects.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShotTargetNormalMissile : MonoBehaviour
{
	/// <summary>
	/// Stages of Update: INIT idles until Start, UPDATE fires the muzzles, CHECK_FINISH waits for
	/// the spawned bullets to disappear, and END does nothing.
	/// </summary>
	enum STEP
	{
		INIT = 0,
		UPDATE,
		CHECK_FINISH,
		END
	};

	private const float	SHOT_INTERVAL	= 0.1f;
	/// <summary>
	/// Vertical acceleration shared by CalcShotVel and the ConstantForce put on each bullet. The
	/// upper volley uses it as is and the lower volley uses its negation, so both places must agree
	/// or missiles will not arrive after arrival_time.
	/// </summary>
	private const float	GRAVITY			= -29.4f;

	/// <summary>
	/// Flight time in seconds that every launch velocity is solved for; together with GRAVITY it
	/// fixes each missile's arc.
	/// </summary>
	private const float arrival_time	= 1.0f;

	private int			index;
	private GameObject	target;
	private AttackObject.TYPE	missile_type;
	private string		effect_id;

	/// <summary>
	/// Seconds since step became UPDATE; compared against each muzzle's entry in shot_lag.
	/// </summary>
	private float		timer;

	/// <summary>
	/// Per-muzzle flag, indexed [volley][muzzle], set once that muzzle's turn has passed, whether
	/// or not it had a shot point.
	/// </summary>
	private bool[][]	is_shot		= new bool[2][];
	/// <summary>
	/// Launch delay per muzzle: the first N entries get a shuffle of 0, 0.1, 0.2 and so on, where N
	/// is the non-null muzzle count, and the rest stay 0.
	/// </summary>
	private float[][]	shot_lag	= new float[2][];
	private Vector3[][]	shot_vel	= new Vector3[2][];

	private GameObject[][] shotPoint = new GameObject[2][];

	private MissileCamera mc;

	private STEP		step;

	/// <summary>
	/// Every bullet spawned by this volley; CHECK_FINISH relies on Unity's null comparison becoming
	/// true once each bullet is destroyed.
	/// </summary>
	private List<GameObject> bullet_list = new List<GameObject>();

	private bool		is_upper;
	private TargetBulletBase.TARGET_COLOR target_color;
	private int			ado_id;

	private ShipControl			m_pShipCtrl;
	private EnemyShipControl	m_pEnemyShipCtrl;

	private Camera				m_pMainCamera;

	void Awake()
	{
		timer	= 0;
		step	= STEP.INIT;
	}

	/// <summary>
	/// Stores the volley parameters. Call it before Start runs, because Start reads index, target,
	/// missile_type and is_upper to build the volley.
	/// </summary>
	public void Init( int index, GameObject target, AttackObject.TYPE missile_type, bool is_upper, TargetBulletBase.TARGET_COLOR target_color, int ado_id, string effect_id)
	{
		this.index			= index;
		this.target			= target;
		this.missile_type	= missile_type;
		this.is_upper		= is_upper;
		this.target_color	= target_color;
		this.ado_id			= ado_id;
		this.effect_id		= effect_id;
	}

	void Start()
	{
		// Caches this object's ship controller and the main camera, which the Shot methods need,
		// then builds the one volley that is_upper selects.
		m_pShipCtrl 		= gameObject.GetComponent<ShipControl>();
		m_pEnemyShipCtrl	= gameObject.GetComponent<EnemyShipControl>();

		m_pMainCamera		= QuestCameraManager.Instance.cam_main;

		if( is_upper)
		{
			ShotUpperMissile( index, target, missile_type);
		}
		else
		{
			ShotDownerMissile( index, target, missile_type);
		}
		step = STEP.UPDATE;
	}

	/// <summary>
	/// 着弾時間を指定して速度ベクトルを求める
	/// </summary>
	/// <param name="shot_pos">弾の射出位置</param>
	/// <param name="target_pos">目標位置</param>
	/// <param name="gravity">重力加速度</param>
	/// <returns>初速度</returns>
	private Vector3 CalcShotVel( Vector3 shot_pos, Vector3 target_pos, float gravity)
	{
		// Solves for the launch velocity that reaches target_pos after arrival_time. Horizontal
		// speed is horizontal distance over t, and v0_y comes from s = s0 + v0_y·t + ½·g·t².
		// Example: both points at y 0, 10 units apart, t 1 and g -29.4 give a horizontal speed of
		// 10 and v0_y = (0 - 0 + 14.7) / 1 = 14.7.
		Vector3 a	= target_pos - shot_pos;
		// Height is zeroed so that a holds only the horizontal offset; height enters separately
		// through v0_y.
		a.y			= 0;

		float s0	= shot_pos.y;
		float s		= target_pos.y;
		float teta	= a.magnitude;
		float t		= arrival_time;

		float v0_xz	= teta / t;

		Vector3 vel	= a.normalized * v0_xz;

		float g		= gravity;
		float v0_y	= (s - s0 - 0.5f * g * t * t) / t;

		vel.y		= v0_y;

		return vel;
	}

	// 画面上の仮想ライン上の座標を割り出す処理
	private Vector3 CalcTargetPoint()
	{
		// Starts at the origin and takes the collision center of whichever ship controller exists;
		// if both exist, the EnemyShipControl value overwrites the other.
		Vector3 collision_center = Vector3.zero;
		if( m_pShipCtrl != null)
		{
			collision_center = m_pShipCtrl.GetCollisionCenter();
		}
		if( m_pEnemyShipCtrl != null)
		{
			collision_center = m_pEnemyShipCtrl.GetCollisionCenter();
		}

		// カメラの向きに応じて射撃目標をランダムで指定する
		Vector3 target_pos	= m_pMainCamera.WorldToViewportPoint( collision_center);
		float len_min		= float.MaxValue;
		Vector3 vec_min		= Vector3.zero;

		// Depth is dropped so the nearest-cell search below measures only screen x and y.
		target_pos.z		= 0;

		const int div_x		= 4;
		const int div_y		= 4;

		const float step_x	= 1.0f / (float)div_x;
		const float step_y	= 1.0f / (float)div_y;

		// Snaps the ship's viewport position to the nearest center of a 4×4 grid, whose centers
		// sit at 0.125, 0.375, 0.625 and 0.875 on each axis; for example, (0.3, 0.8) snaps to
		// (0.375, 0.875). The strict < keeps the first cell found when distances tie.
		for( int j=0; j < div_y; j++)
		{
			for( int i=0; i < div_x; i++)
			{
				Vector3 this_pos	= Vector3.zero;
				this_pos.x			= i * step_x + step_x * 0.5f;
				this_pos.y			= j * step_y + step_y * 0.5f;

				float len			= (target_pos - this_pos).magnitude;
				if( len < len_min)
				{
					vec_min		= this_pos;
					len_min		= len;
				}
			}
		}

		// Jitters y by up to ±0.95 viewport units (0.25 × 3.8), so from a center of 0.875 the aim
		// y lands anywhere from -0.075 to 1.825; x stays on the snapped column.
		vec_min.y	+= Random.Range( -step_y * 3.8f, step_y * 3.8f);
		// Places the point on the near clip plane, so the returned world position lies just in
		// front of the camera.
		vec_min.z	= m_pMainCamera.nearClipPlane;

		// その地点をワールド座標に変換
		Vector3 target	= m_pMainCamera.ViewportToWorldPoint( vec_min);

		return target;
	}

	/// <summary>
	/// 自分が味方の場合は　上に撃つ　場合のみ使用
	/// 敵が相手の場合は　下に撃つ　場合のみ使用
	/// </summary>
	private void ShotUpperMissile( int index, GameObject target, AttackObject.TYPE missile_type)
	{
		// The aim point comes from the camera grid; the target's capsule collider is used only
		// below, to spread impacts along z.
		Vector3 vPos		= CalcTargetPoint();

		Vector3 target_pos	= Vector3.zero;
		CapsuleCollider capsuleCollider = null;

		ShipControl scAlly	= target.GetComponent<ShipControl>();
		if( scAlly != null)
		{
			target_pos		= scAlly.GetCollisionCenter();
			capsuleCollider	= scAlly.battle_ship_info.GetCapsuleCollider();
		}

		EnemyShipControl scEnemy	= target.GetComponent<EnemyShipControl>();
		if( scEnemy != null)
		{
			target_pos		= scEnemy.GetCollisionCenter();
			capsuleCollider	= scEnemy.battle_ship_info.GetCapsuleCollider();
		}

		target_pos			= vPos;

		GameObject[] shot_point	= null;
		// The upper volley uses the ship's second shot point set; ShotDownerMissile uses the
		// first.
		int settingIndex		= 1;
		if( m_pShipCtrl != null)
		{
			shot_point			= m_pShipCtrl.battle_ship_info.ShotPoint[settingIndex];	// 弾発射口目標位置
		}
		if( m_pEnemyShipCtrl != null)
		{
			shot_point			= m_pEnemyShipCtrl.battle_ship_info.ShotPoint[settingIndex];	// 弾発射口目標位置
		}
		shotPoint[0]		= shot_point;

		// shot_point must be non-null here; a null entry inside it only means that muzzle never
		// fires.
		int shot_point_num			= shot_point.Length;		// 弾発射口の数
		shot_lag[0]					= new float[ shot_point_num];
		is_shot[0]					= new bool[ shot_point_num];

		int shot_point_count		= 0;
		for( int i=0; i < shot_point_num; i++)
		{
			if( shot_point[i] != null)
			{
				shot_point_count++;
			}
		}

		// The timings are sized by the count of non-null entries, but they are filled by position.
		// Every non-null slot gets a velocity at its own index.
		float[] shot_timing_list	= new float[ shot_point_count];// 0.1秒間隔でぶっ放すときのタイミング（0.1. 0.2, .....)

		shot_vel[0]					= new Vector3[ shot_point_num];	// 弾速度

		for( int i=0; i < shot_point_num; i++)
		{
			if( i < shot_point_count)
			{
				shot_timing_list[i]		= SHOT_INTERVAL * i;	// 0.1 0.2 0.3 ...
			}
			if( shot_point[i] != null)
			{
				// 着弾位置
				Vector3 impact_point = target_pos;
				// halfH is half the capsule's straight section (half the height minus the radius).
				// For example, height 6 and radius 1 give halfH 2, so each muzzle's impact z moves
				// randomly within ±2.
				float halfH = (capsuleCollider.height * 0.5f) - capsuleCollider.radius;
				float z_offset = Random.Range(-halfH, halfH);
				impact_point.z += z_offset;
				shot_vel[0][i] = CalcShotVel( shot_point[i].transform.position, impact_point, GRAVITY);
			}
			// Cleared for every slot, null muzzles included, so Update visits each one.
			is_shot[0][i]				= false;
		}

		// バラバラに
		shot_timing_list = ArrayUtil.ShuffleArray( shot_timing_list);
		shot_timing_list.CopyTo( shot_lag[0], 0);
	}

	/// <summary>
	/// 自分が敵の場合は　下に撃つ　場合のみ使用
	/// 相手が味方の場合は　上に撃つ　場合のみ使用
	/// </summary>
	private void ShotDownerMissile( int index, GameObject target, AttackObject.TYPE missile_type)
	{
		// Mirrors ShotUpperMissile, but with the first shot point set, array slot 1 and negated
		// gravity, so these missiles accelerate upward.
		Vector3 vPos		= CalcTargetPoint();

		Vector3 target_pos	= Vector3.zero;
		CapsuleCollider capsuleCollider = null;

		ShipControl scAlly	= target.GetComponent<ShipControl>();
		if( scAlly != null)
		{
			target_pos		= scAlly.GetCollisionCenter();
			capsuleCollider	= scAlly.battle_ship_info.GetCapsuleCollider();
		}

		EnemyShipControl scEnemy	= target.GetComponent<EnemyShipControl>();
		if( scEnemy != null)
		{
			target_pos		= scEnemy.GetCollisionCenter();
			capsuleCollider	= scEnemy.battle_ship_info.GetCapsuleCollider();
		}

		target_pos			= vPos;

		GameObject[] shot_point	= null;
		int settingIndex		= 0;
		if( m_pShipCtrl != null)
		{
			shot_point			= m_pShipCtrl.battle_ship_info.ShotPoint[settingIndex];	// 弾発射口目標位置
		}
		if( m_pEnemyShipCtrl != null)
		{
			shot_point			= m_pEnemyShipCtrl.battle_ship_info.ShotPoint[settingIndex];	// 弾発射口目標位置
		}
		shotPoint[1]		= shot_point;

		int shot_point_num			= shot_point.Length;		// 弾発射口の数
		shot_lag[1]					= new float[ shot_point_num];
		is_shot[1]					= new bool[ shot_point_num];

		int shot_point_count		= 0;
		for( int i=0; i < shot_point_num; i++)
		{
			if( shot_point[i] != null)
			{
				shot_point_count++;
			}
		}

		float[] shot_timing_list	= new float[ shot_point_count];	// 0.1秒間隔でぶっ放すときのタイミング（0.1. 0.2, .....)

		shot_vel[1]					= new Vector3[ shot_point_num];	// 弾速度
		for( int i=0; i < shot_point_num; i++)
		{
			if( i < shot_point_count)
			{
				shot_timing_list[i]	= SHOT_INTERVAL * i;
			}
			if( shot_point[i] != null)
			{
				// 着弾位置
				Vector3 impact_point = target_pos;
				float halfH = (capsuleCollider.height * 0.5f) - capsuleCollider.radius;
				float z_offset = Random.Range(-halfH, halfH);
				impact_point.z += z_offset;
				// Uses -GRAVITY; the lower branch of Update applies the same sign through
				// ConstantForce, so the solved arc holds.
				shot_vel[1][i] = CalcShotVel( shot_point[i].transform.position, impact_point, -GRAVITY);
			}
			is_shot[1][i]				= false;
		}

		// バラバラに
		shot_timing_list = ArrayUtil.ShuffleArray( shot_timing_list);
		shot_timing_list.CopyTo( shot_lag[1], 0);
	}

	void Update()
	{
		switch( step)
		{
		case STEP.INIT:
			break;
		case STEP.UPDATE:
			// The timer advances only in UPDATE, so delays count from the first frame after Start.
			timer	+= Time.deltaTime;

			// Stays true only if every slot's flag is set by the end of the loop.
			bool is_shot_fin= true;

			Vector3 gravity	= new Vector3(0,0,0);

			GameObject[]	shot_point;
			bool[]			is_shot;
			float[]			shot_lag;
			Vector3[]		shot_vel;

			int		shot_point_num;
			int		shot_point_count	= 0;

			if( is_upper)
			{
				shot_point	= shotPoint[0];
				shot_point_num	= shot_point.Length;
				for( int i=0; i < shot_point_num; i++)
				{
					if( shot_point[i] != null)
					{
						shot_point_count++;
					}
				}

				is_shot		= this.is_shot[0];
				shot_lag	= this.shot_lag[0];
				shot_vel	= this.shot_vel[0];

				shot_point_num	= is_shot.Length;
				for( int i=0; i < shot_point_num; i++)
				{
					if( is_shot[i] == false)
					{
						// Each slot fires once: its flag is set on the first frame where the timer
						// reaches its lag. A null muzzle is still flagged so it does not hold up
						// the finish.
						if( timer >= shot_lag[i])
						{
							if( shot_point[i] != null)
							{
								GameObject[] ignore_object = new GameObject[1];
								GameObject bullet_obj = null;

								if( m_pShipCtrl != null)
								{
									ignore_object[0]	= m_pShipCtrl.battle_ship_info.hit_obj;
									bullet_obj			= m_pShipCtrl.CreateBullet( index, shot_point[i].transform.position, shot_vel[i], missile_type, ignore_object, true, ado_id);
								}
								if( m_pEnemyShipCtrl != null)
								{
									ignore_object[0]	= m_pEnemyShipCtrl.battle_ship_info.hit_obj;
									bullet_obj			= m_pEnemyShipCtrl.CreateBullet( index, shot_point[i].transform.position, shot_vel[i], missile_type, ignore_object, true, target_color, ado_id, effect_id);
								}

								bullet_list.Add( bullet_obj);

								Rigidbody rb	= bullet_obj.GetComponent<Rigidbody>();
								ConstantForce cf= bullet_obj.GetComponent<ConstantForce>();
								// A force of mass × GRAVITY gives an acceleration of exactly
								// GRAVITY, matching what CalcShotVel assumed, so the missile
								// reaches its aim point after arrival_time.
								gravity.y		= rb.mass * GRAVITY;
								cf.force		= gravity;

								if( mc != null)
								{
									mc.RegistUpperMissile( bullet_obj);
								}
							}
							this.is_shot[0][i]	= true;
						}
					}

					if( this.is_shot[0][i] == false)
					{
						is_shot_fin	= false;
					}
				}
			}
			else
			{
				shot_point	= shotPoint[1];
				shot_point_num	= shot_point.Length;
				for( int i=0; i < shot_point_num; i++)
				{
					if( shot_point[i] != null)
					{
						shot_point_count++;
					}
				}

				is_shot		= this.is_shot[1];
				shot_lag	= this.shot_lag[1];
				shot_vel	= this.shot_vel[1];

				shot_point_num	= is_shot.Length;
				for( int i=0; i < shot_point_num; i++)
				{
					if( is_shot[i] == false)
					{
						if( timer >= shot_lag[i])
						{
							if( shot_point[i] != null)
							{
								GameObject[] ignore_object = new GameObject[1];
								GameObject bullet_obj = null;

								if( m_pShipCtrl != null)
								{
									ignore_object[0]	= m_pShipCtrl.battle_ship_info.hit_obj;
									bullet_obj			= m_pShipCtrl.CreateBullet( index, shot_point[i].transform.position, shot_vel[i], missile_type, ignore_object, false, ado_id);
								}
								if( m_pEnemyShipCtrl != null)
								{
									ignore_object[0]	= m_pEnemyShipCtrl.battle_ship_info.hit_obj;
									bullet_obj			= m_pEnemyShipCtrl.CreateBullet( index, shot_point[i].transform.position, shot_vel[i], missile_type, ignore_object, false, target_color, ado_id, "");
								}

								bullet_list.Add( bullet_obj);

								Rigidbody rb	= bullet_obj.GetComponent<Rigidbody>();
								ConstantForce cf= bullet_obj.GetComponent<ConstantForce>();
								// Negated to match the -GRAVITY used for the lower volley's
								// velocities.
								gravity.y		= rb.mass * -GRAVITY;
								cf.force		= gravity;
							}
							this.is_shot[1][i]	= true;
						}
					}

					if( is_shot[i] == false)
					{
						is_shot_fin	= false;
					}
				}
			}

			// Moves on only once every muzzle has had its turn.
			if( is_shot_fin == true)
			{
				step = STEP.CHECK_FINISH;
			}
			break;
		case STEP.CHECK_FINISH:
			// Waits while any spawned bullet still exists; destroyed bullets compare equal to
			// null.
			bool flag_exists = false;
			foreach( GameObject bullet in bullet_list)
			{
				if( bullet != null)
				{
					flag_exists = true;
					break;
				}
			}

			if( !flag_exists)
			{
				// Destroy(this) removes only this component; the ship's GameObject stays.
				Destroy( this);
				step = STEP.END;
			}
			break;
		case STEP.END:
			break;
		}
	}
}
