/*
 * Fires one volley of bullets or missiles straight at a target from the ship's own shot points,
 * then removes itself. Every shot shares one velocity. Init stores the shooter's settings and
 * enables UPDATE. Start picks the ship's shot point set for the side the target is on and derives
 * a velocity that covers the distance in 0.2 seconds. Update creates one shot per non-null point
 * once its delay has passed; with a zero interval, all of them fire in the first UPDATE frame.
 */
using System;
using UnityEngine;

public class ShotPlayerBullet : MonoBehaviour
{
	private enum STEP
	{
		INIT	= 0,	// 初期化
		UPDATE	= 1,	// 更新
		END		= 2,	// 終了
	}
	
	// 発射間隔
	private const float SHOT_INTERVAL  = 0.0f;
	
	private int				index;			// オブジェクト番号
	private GameObject		target;			// ターゲット
	private AttackObject.TYPE bullet_type;	// 弾の種類
	private float			timer;			// タイマー
	private STEP			step;			// ステップ
	private GameObject[]	shotPoint;		// 発射口
	private float[]			shot_lag;		// 発射タイミング
	private bool[]			is_shot;		// 発射判定
	private Vector3			shot_vel;		// 初速度
	private int				ship_id;		// 発射者の船ID
	private TargetBulletBase.TARGET_COLOR target_color;
	private int damage;						// 威力
	private ShipControlBase m_pShipCtrlBase;
	private AttackObjectManager m_pAtkObjMng;

	private void Awake()
	{
		timer = 0.0f;
		step = STEP.INIT;
	}

	// 初期化
	public void Init( int index, GameObject target, AttackObject.TYPE bullet_type, int ship_id, TargetBulletBase.TARGET_COLOR target_color, int bullet_num, int damage )
	{
		this.index = index;
		this.target = target;
		this.bullet_type = bullet_type;
		this.ship_id = ship_id;
		this.target_color = target_color;
		this.damage = damage;
		// Start reads target, so Init has to run before Start. The number of shots is the number
		// of non-null entries in the ship's chosen shot point set.
		step = STEP.UPDATE;
	}

	// 開始
	private void Start()
	{
		m_pAtkObjMng = AttackObjectManager.Instance;
		m_pShipCtrlBase = this.gameObject.GetComponent<ShipControlBase>();
		// Shot points come from ShipControl when it is present, otherwise from EnemyShipControl.
		ShipControl shipCtrl		= this.gameObject.GetComponent<ShipControl>();
		EnemyShipControl enemyShipCtrl = this.gameObject.GetComponent<EnemyShipControl>();


		int side = ShipControlBase.CheckSide( this.gameObject, target );
		var targetShipBase = target.GetComponent<ShipControlBase>();
		var targetPos = targetShipBase.GetCollisionCenter();
		
		// A positive CheckSide result selects ShotPoint[3], otherwise ShotPoint[2]. These arrays
		// belong to the ship and are not destroyed here.
		if ( side > 0 ) {
			if ( shipCtrl != null ) {
				shotPoint = shipCtrl.battle_ship_info.ShotPoint[3];
			} else {
				shotPoint = enemyShipCtrl.battle_ship_info.ShotPoint[3];
			}
		} else {
			if ( shipCtrl != null ) {
				shotPoint = shipCtrl.battle_ship_info.ShotPoint[2];
			} else {
				shotPoint = enemyShipCtrl.battle_ship_info.ShotPoint[2];
			}
		}
		
		// 発射口の中心座標算出
		var centerPos = Vector3.zero;
		var addCount = 0;
		for ( int i = 0; i < shotPoint.Length; i++ ) {
			if ( shotPoint[i] != null ) {
				centerPos += shotPoint[i].transform.position;
				addCount++;
			}
		}
		centerPos = centerPos / addCount;
		var shipPos = centerPos;
		var direction = targetPos - shipPos;
		var distance = direction.magnitude;
		
		float function_time = 0.2f;		// 飛んでいく時間
		// The speed makes a shot cover the centre-to-target distance in 0.2 seconds: a target 10
		// units away gives 50 units per second. Every point fires this same vector, so the shots
		// fly parallel instead of converging on the target.
		float bullet_vel_len = distance / function_time;
		Vector3 bullet_vel = direction.normalized * bullet_vel_len;
		shot_vel = bullet_vel;
		shot_lag = new float[shotPoint.Length];
		is_shot = new bool[shotPoint.Length];
		
		float[] lag = new float[addCount];
		for ( int i = 0; i < shotPoint.Length; ++i )
		{
			// With SHOT_INTERVAL at 0 every delay is 0; entries past addCount also stay 0 after
			// the copy.
			if (i < addCount) {
				lag[i] = SHOT_INTERVAL * i;
			}
			is_shot[i] = false;
		}
		
		lag = ArrayUtil.ShuffleArray<float>( lag );
		
		lag.CopyTo( shot_lag, 0 );
	}

	// 更新
	private void Update()
	{
		switch ( step )
		{
		//--- 初期化
		case STEP.INIT:
			break;
			
		//--- 更新
		case STEP.UPDATE:
			timer += Time.deltaTime;
			bool isEnd = true;
			for ( int i = is_shot.Length, j = 0; j < i; ++j )
			{
				if ( is_shot[j] == false )
				{
					if ( timer >= shot_lag[j] )
					{
						if ( shotPoint[j] != null )
						{
							GameObject[] ignore = new GameObject[1];
							ignore[0] = m_pShipCtrlBase.battle_ship_info.hit_obj;
							// The created shot is not kept, so the component does not wait for its
							// shots before ending.
							CreateBullet( index, shotPoint[j].transform.position, shot_vel, bullet_type, ignore, ship_id, false, target_color, damage );
						}
						is_shot[j] = true;
					}
				}
				
				if ( is_shot[j] == false )
				{
					isEnd = false;
				}
			}
			
			// Ends as soon as every point has fired, destroying only this component.
			if ( isEnd )
			{
				// 自殺
				UnityEngine.Object.Destroy( this );
				step = STEP.END;
			}
			break;
			
		//--- 終了
		case STEP.END:

			break;
		}
	}
	
	// 弾作成
	private GameObject CreateBullet( int index, Vector3 pos, Vector3 vel, AttackObject.TYPE type, GameObject[] ignore_object, int ship_id, bool is_upper, TargetBulletBase.TARGET_COLOR target_color, int damage )
	{
		GameObject result = null;

		switch ( type )
		{
		// 通常弾
		case AttackObject.TYPE.BULLET_NORMAL:
			// index 0 selects the player's prefab and bullet script; any other index uses the
			// enemy versions.
			if ( index == 0 )
			{
				// プレイヤー操作弾
				result = UnityEngine.Object.Instantiate( m_pAtkObjMng.prefab_normal_bullet_player ) as GameObject;
				var normalBullet = result.AddComponent<PlayerNormalBullet>();
				normalBullet.Init( index, ignore_object, ship_id, target_color, damage );
			}
			else
			{
				result = UnityEngine.Object.Instantiate( m_pAtkObjMng.prefab_normal_bullet_enemy ) as GameObject;
				var normalBullet = result.AddComponent<TargetNormalBullet>();
				normalBullet.Init( index, ignore_object, ship_id, target_color, damage );
			}
			break;

			// 赤属性弾
		case AttackObject.TYPE.BULLET_RED:
			result = UnityEngine.Object.Instantiate( m_pAtkObjMng.prefab_bullet_magic ) as GameObject;
			result.transform.parent = m_pAtkObjMng.attack_object.transform;
			var redBullet = result.AddComponent<RedBullet>();
			redBullet.Init( index, ignore_object, ship_id, target_color, damage );
			break;
		
		// 青属性弾
		case AttackObject.TYPE.BULLET_BLUE:
			result = UnityEngine.Object.Instantiate( m_pAtkObjMng.prefab_bullet_magic ) as GameObject;
			result.transform.parent = m_pAtkObjMng.attack_object.transform;
			var blueBullet = result.AddComponent<BlueBullet>();
			blueBullet.Init( index, ignore_object, ship_id, target_color, damage, string.Empty);
			break;
		
		// 緑属性弾
		case AttackObject.TYPE.BULLET_GREEN:
			result = UnityEngine.Object.Instantiate( m_pAtkObjMng.prefab_bullet_magic ) as GameObject;
			result.transform.parent = m_pAtkObjMng.attack_object.transform;
			var greenBullet = result.AddComponent<GreenBullet>();
			greenBullet.Init( index, ignore_object, ship_id, target_color, damage );
			break;

		// ミサイル
		case AttackObject.TYPE.MISSILE_NORMAL:
			// Both missile prefabs get the same NormalMissile script; only the prefab depends on
			// index.
			if ( index == 0 )
			{
				// プレイヤー操作ミサイル
				result = UnityEngine.Object.Instantiate( m_pAtkObjMng.prefab_normal_missile_player ) as GameObject;
			}
			else
			{
				result = UnityEngine.Object.Instantiate( m_pAtkObjMng.prefab_normal_missile_enemy ) as GameObject;
			}
			result.transform.parent = m_pAtkObjMng.attack_object.transform;
			var normalMissile = result.AddComponent<NormalMissile>();
			normalMissile.Init( index, ignore_object, is_upper, damage );
			break;
			
		default:
			break;
		}

		// Only position and velocity are set here; scale and trail keep the prefab's values.
		result.transform.position = pos;

		Rigidbody rigidbody = result.GetComponent<Rigidbody>();
		if ( rigidbody != null )
		{
			rigidbody.velocity = vel;
		}
		
		return result;
	}
}
