/*
 * Base for bullets that stay idle until a subclass calls the protected Init. After that, each
 * frame they check whether they are still in view, flag themselves for removal and, for
 * BULLET_NORMAL, pin their velocity. When a bullet leaves the viewport, is hit or becomes
 * invisible, CheckMyShipDamage applies the attack's stored damage through the battle manager at
 * most once, or, for jammer bullets, plays a hit effect and calls the touch manager's Unlink. It
 * then unregisters and destroys the bullet. OnCollisionEnter only marks the hit and plays impact
 * feedback; removal happens in the next Update.
 */
using UnityEngine;
using System.Collections.Generic;


//====================================================================
/// <summary>
/// ターゲットバレットの基底クラス
/// </summary>
public abstract class TargetBulletBase : AttackObject {

	/// <summary>
	/// GetRandomColor returns MAX as one of its results, not only as a count.
	/// </summary>
	public enum TARGET_COLOR
	{
		RED = 0,
		BLUE,
		GREEN,
		BLACK,

		MAX
	};

	public static Color target_fire_color = new Color( 0.9568627f, 0.08235294f, 0.08235294f);
	public static Color target_wind_color = new Color( 0.1098039f, 0.6705883f, 0);
	public static Color target_water_color = new Color( 0, 0.3019608f, 1);
	public static Color target_black_color = new Color32(0, 0, 0, 0);

	public TARGET_COLOR TargetColor
	{
		get{ return target_color;}
		set{ target_color = value;}
	}

	protected TARGET_COLOR	target_color;
	protected bool			is_destroy;

	public int				ship_id;				/// 弾を発射したシップのID

	private bool			is_init;
	private bool			is_hit;
	private bool			is_mark_on;				/// ターゲットマークにロックオンされているか

	private Vector3			init_vel;				/// ターゲットマークのロックオン時に速度を戻すための変数

	public TargetMark		target_mark;			//描画の為にパブリック変数にしておく

	private SphereCollider	m_pSphereCollider;

	protected QuestCameraManager	m_pQuestCameraMng;
	protected AttackObjectManager	m_pAtkObjMng;
	protected EffectManager			m_pEffectMng;
	protected SoundManager			m_pSoundMng;
	protected AttackDamageManager	m_pAtkDmgMng;
	protected QuestBattleManager	m_pBattleMng;
	protected TouchManager			m_pTouchMng;

	//==============================================
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="_index"></param>
	/// <param name="_type"></param>
	/// <param name="ignore_object"></param>
	/// <param name="ship_id"></param>
	protected void Init(int _index, TYPE _type, GameObject[] ignore_object, int ship_id, TARGET_COLOR target_color, int ado_id)
	{
		// Runs the base AttackObject Init first, then sets is_init, which is what lets Update and
		// OnCollisionEnter start working.
		Init( _index, _type, ignore_object, ado_id);

		is_hit			= false;
		is_init			= true;
		this.ship_id	= ship_id;
		this.target_color	= target_color;
	}
	
	//==============================================
	/// <summary>
	/// 起動
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		is_destroy = false;
	}

	protected bool IsInit(){
		return this.is_init;
	}

	protected bool IsHit()
	{
		return is_hit;
	}

	/// <summary>
	/// Fetches the SphereCollider on first use and caches it; does nothing if the object has none.
	/// </summary>
	public virtual void SetColliderEnable( bool enable)
	{
		if( m_pSphereCollider == null)
		{
			m_pSphereCollider = gameObject.GetComponent<SphereCollider>();
		}
		if( m_pSphereCollider != null)
		{
			m_pSphereCollider.enabled = enable;
		}
	}

	protected void SetHit()
	{
		is_hit = true;
	}

	//==============================================
	/// <summary>
	/// 開始
	/// </summary>
	public override void Start()
	{
		base.Start();

		m_pQuestCameraMng	= QuestCameraManager.Instance;
		m_pAtkObjMng		= AttackObjectManager.Instance;
		m_pEffectMng		= EffectManager.Instance;
		m_pAtkDmgMng		= AttackDamageManager.Instance;
		m_pBattleMng		= QuestBattleManager.Instance;
		m_pTouchMng			= TouchManager.Instance;

		// Captures the velocity set before the first frame. Update scales this saved value, so
		// velocity changes made elsewhere later do not change the base.
		init_vel	= gameObject.GetComponent<Rigidbody>().velocity;
	}

	//==============================================
	/// <summary>
	/// 更新
	/// </summary>
	public override void Update()
	{
		if(!is_init)
			return;						//クエスト開始の処理がきて初期化されたら本格的に動かす

		//親クラス
		base.Update();

		Vector3 screen_pos = gameObject.transform.position;
		screen_pos.y += 0.325f;

		// プレイヤとの距離を判定する
		Vector3 screen_point	= m_pQuestCameraMng.WorldToScreenPoint( gameObject.transform.position, true);
		// Runs the off-screen check every frame. It may already destroy the bullet, but Unity's
		// Destroy takes effect at the end of the frame, so the rest of Update still runs.
		CheckMyShipDamage( false);

		// A z below -5 from the camera manager flags the bullet, and it is removed further down in
		// this same Update.
		if( screen_point.z < -5.0f)	// たまに発射音だけ残るので
		{
			is_destroy = true;
		}

		if( is_destroy)
		{
			DestroyBullet();
		}

		// For BULLET_NORMAL the velocity is rewritten every frame, so the bullet moves at 4× its
		// starting velocity unless marked, and forces cannot build up speed across frames.
		if (type == TYPE.BULLET_NORMAL)
		{
			if (is_mark_on == false)
			{
				//ロックオンされてなかったら速度を上げる（タップの時に早く感じさせるため）
				gameObject.GetComponent<Rigidbody>().velocity = init_vel * 4.0f;
			}
			else
			{
				//ロックオンされたら弾の通常速度に戻す
				gameObject.GetComponent<Rigidbody>().velocity = init_vel;
			}
		}

		if( is_hit)
		{
			// Passing true forces the destroy path, so a hit bullet applies its damage before
			// removal; clearing is_init stops any further Update or collision work.
			CheckMyShipDamage( true);
			m_pAtkObjMng.Remove(gameObject);
			Destroy(gameObject);
			is_init = false;
		}
	}

	public virtual void Destroy()
	{
		is_destroy = true;
	}

	// 弾オブジェクトを破棄する
	private void DestroyBullet()
	{
		m_pTouchMng.Unlink( gameObject);
		m_pAtkObjMng.Remove(gameObject);

		Destroy( gameObject);
	}

	// 射線内に当てはまらない弾は消去する
	private void CheckMyShipDamage( bool is_force_hit)
	{
		// Bullets with index 0 are never checked or destroyed here.
		if( index == 0)
		{
			return;
		}

		Camera	main_cam	= this.m_pQuestCameraMng.cam_main;

		Vector3 viewport_pos	= main_cam.WorldToViewportPoint( gameObject.transform.position);

		bool is_target_destroy	= is_force_hit;
		// Being outside 0–1 on viewport x or y, or less than 1 unit in front of the camera (z < 1,
		// which includes positions behind it), counts as leaving the line of fire.
		if( viewport_pos.x < 0
		||  viewport_pos.x > 1
		||  viewport_pos.y < 0
		||  viewport_pos.y > 1
		||  viewport_pos.z < 1
		)
		{
			// 射線外であるので消去する
			is_target_destroy	= true;
		}

		if( is_target_destroy)
		{
			// ジャミング弾だったら
			Transform jammer_transform	= gameObject.transform.FindChild( "jammer_loop(Clone)");
			if( jammer_transform)
			{

				GameObject jammer_prefab	= m_pAtkObjMng.prf_jammer_hit;
				GameObject jammer_effect	= (GameObject)Instantiate( jammer_prefab);
				jammer_effect.transform.position	= gameObject.transform.position;
				float time_hit				= m_pEffectMng.GetParticleLifeTime( jammer_effect);
				Destroy( jammer_effect, time_hit);

				SoundManager.PlaySound("se_1036");
			}
			else
			{
				SoundManager.PlaySound("se_damage");
			}

			//射線にかかっていない場合は攻撃判定コンポーネントを止める
			if( gameObject.GetComponent<Collider>().enabled == true)
			{
				// The enabled collider works as a once-only guard: it is disabled at the end of
				// this block, so a later call, from OnBecameInvisible or the hit path, skips the
				// damage.
				AttackDamageObject ado	= m_pAtkDmgMng.SearchAttackDamageObject( ado_id);

				if( ado != null)
				{
					EnemyShipControl shipCtrl	= ado.src.GetComponent<EnemyShipControl>();
					if( jammer_transform == null)
					{
						// Only non-jammer bullets apply damage, using the source enemy ship's
						// element; the damage record is deleted either way, so it cannot apply
						// twice.
						m_pBattleMng.ApplyDamage( shipCtrl.enemy_ship_info.element, ado.damage);
					}
					m_pAtkDmgMng.DeleteAttackDamageObject( ado_id);

					if( jammer_transform)
					{
						// With more than one link, a break animation is placed on the HUD panel at
						// the last linked mark's position and destroyed after the animation's
						// length.
						if( m_pTouchMng.GetLinkNum() > 1)
						{
							List<GameObject> touch_object_list	= m_pTouchMng.ObjList;
							GameObject touch_object				= touch_object_list[touch_object_list.Count - 1];
							TargetMark edge_target_mark			= touch_object.GetComponent<TargetMark>();

							Vector3 breaked_pos				= edge_target_mark.target_mark.transform.localPosition;
							GameObject target_break_prefab	= m_pEffectMng.prf_target_break;
							GameObject target_break			= (GameObject)Instantiate( target_break_prefab);
							target_break.transform.parent	= HudManager.Instance.panel.transform;
							target_break.transform.localScale	= Vector3.one;
							target_break.transform.localPosition= breaked_pos;
							Animation anim			= target_break.GetComponent<Animation>();
							float lifetime			= anim["target_break"].length;
							Destroy( target_break, lifetime);
						}

						m_pTouchMng.Unlink( null);
					}
				}

				gameObject.GetComponent<Collider>().enabled = false;
			}

			// 自分を消去する
			DestroyBullet();
		}
	}

	private void OnBecameInvisible()
	{
		// Leaving every camera's view runs the damage check and then destroys the bullet in any
		// case.
		CheckMyShipDamage( false);
		DestroyBullet();
	}

	// クリックされた　← タッチするとは限らないからやめとく
	private void OnClick()
	{}

	// ぶつかった
	protected virtual void OnCollisionEnter( Collision collision)
	{
		if( !IsInit())
		{
			return;
		}

		ShipControl shipCtrl = collision.gameObject.GetComponent<ShipControl>();
		if( shipCtrl != null)
		{
			// 自機だったら爆発はしない
		}

		// Any collision after Init marks a hit; the bullet is removed on the next Update.
		is_hit = true;
		if( collision.contacts.Length > 0)
		{
			ContactPoint cp	= collision.contacts[0];
			Vector3 point	= cp.point;

			// Casts back along the contact normal, from 10 units outside, against the struck
			// collider to get a point on its surface; if the ray misses, the raw contact point is
			// kept.
			Ray ray;
			ray				= new Ray();
			ray.direction	= cp.normal * -1;
			ray.origin		= cp.point + cp.normal * 10;
			
			RaycastHit rhit;
			if( collision.collider.Raycast( ray, out rhit, 10))
			{
				point = rhit.point;
			}

			EnemyShipControl enemy_shipCtrl = collision.gameObject.GetComponent<EnemyShipControl>();
			// Impact effect and sound play only against enemy ships; PlayImpactEffect is empty
			// here for subclasses to fill.
			if( enemy_shipCtrl != null)
			{
				PlayImpactEffect( point);
				SoundManager.Play3DSound("se_1008", point);
			}		
		}
	}

	protected virtual void PlayImpactEffect( Vector3 point)
	{}

	public static TARGET_COLOR GetRandomColor()
	{
		// Returns MAX 60% of the time (0–5 out of 0–9). Otherwise it picks RED, BLUE, GREEN or
		// BLACK at 10% each, because Random.Range's int upper bound is exclusive.
		int rand = Random.Range( 0, 10);
		if( rand < 6)
		{
			return TARGET_COLOR.MAX;
		}

		rand = Random.Range( 0, 4);
		return (TARGET_COLOR)rand;
	}

	public virtual void OnDestroy()
	{
	}

	public virtual void MarkTouchDisable()
	{
		// Needs target_mark to be set; turning tap off through SetTapEnable also gives the mark
		// its locked look.
		target_mark.SetTapEnable( false);
	}
}
