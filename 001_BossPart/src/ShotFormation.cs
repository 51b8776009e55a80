/*
 * Fires one volley of bullets from a formation of temporary shot points placed around the ship
 * this component sits on, then removes itself once every bullet it made is gone. Init stores the
 * shooter, target and formation and moves the step to UPDATE. Start needs the target from Init; it
 * builds the shot points for the chosen formation and works out each point's velocity and start
 * delay. Update fires each point once its delay has passed and destroys the temporary points after
 * the last shot. In END it polls the created bullets until all of them have been destroyed.
 */
using System;
using UnityEngine;

public class ShotFormation : MonoBehaviour
{
	/// <summary>
	/// Set by Init and read once in Start to choose how the shot points are laid out.
	/// </summary>
	public enum FORMATION_TYPE
	{
		LINE_3		= 0,
		LINE_4		= 1,
		LINE_5		= 2,
		BLOCK_3x2	= 3,
		BLOCK_4x2	= 4,
		CIRCLE		= 5,
		SPIRAL		= 6,

		/// <summary>
		/// MAX is a count, not a formation; SPIRAL and MAX have no case in Start, so they fire
		/// from temporary copies of the ship's own shot points.
		/// </summary>
		MAX		    = 7,
	}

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
	private FORMATION_TYPE	form_type;		// 陣形タイプ
	private STEP			step;			// ステップ
	private GameObject[]	shotPoint;		// 発射口
	/// <summary>
	/// Per-point delay in seconds, counted from the first UPDATE frame. Start fills it from a
	/// shuffled set of SHOT_INTERVAL multiples, so with an interval of 0 every entry is 0 and all
	/// points fire in the same frame.
	/// </summary>
	private float[]			shot_lag;		// 発射タイミング
	private bool[]			is_shot;		// 発射判定

	/// <summary>
	/// Per-point initial velocity, indexed like shotPoint; entries for null points stay zero and
	/// are never read.
	/// </summary>
	private Vector3[]		shot_vel;		// 初速度

	private int				ship_id;		// 発射者の船ID
	private TargetBulletBase.TARGET_COLOR target_color;
	/// <summary>
	/// Bullets created per point. END keeps the component alive until every entry compares equal to
	/// null, which Unity reports once the bullet object has been destroyed.
	/// </summary>
	private GameObject[]	bullet_obj;		// クリエイト弾
	private ShipControlBase m_pShipCtrlBase;
	private AttackObjectManager m_pAtkObjMng;
	private QuestCameraManager	m_pQuestCameraMng;
	private Camera				m_pMainCamera;

	/// <summary>
	/// Starts in INIT so Update does nothing until Init moves the step to UPDATE.
	/// </summary>
	private void Awake()
	{
		timer = 0.0f;
		step = STEP.INIT;
	}

	// 初期化
	public void Init( int index, GameObject target, AttackObject.TYPE bullet_type, int ship_id, TargetBulletBase.TARGET_COLOR target_color, FORMATION_TYPE form_type )
	{
		this.index		= index;
		this.target		= target;
		this.bullet_type= bullet_type;
		this.form_type	= form_type;
		this.ship_id	= ship_id;
		this.target_color = target_color;
		// Init has to run before Start, because Start reads target and form_type; setting UPDATE
		// here is what lets Update begin firing.
		step			= STEP.UPDATE;
	}

	// 開始
	private void Start()
	{
		// The main camera cached here orients every formation and every shot direction.
		m_pQuestCameraMng = QuestCameraManager.Instance;
		m_pMainCamera = m_pQuestCameraMng.cam_main;
		m_pAtkObjMng = AttackObjectManager.Instance;

		ShipControlBase shipCtrl = this.gameObject.GetComponent<ShipControlBase>();
		m_pShipCtrlBase = shipCtrl;


		// CheckSide picks which of the ship's own shot point sets is taken: ShotPoint[3] for a
		// positive result, otherwise ShotPoint[2].
		int side = ShipControlBase.CheckSide( this.gameObject, target );
		var targetShipBase = target.GetComponent<ShipControlBase>();
		var targetPos = targetShipBase.GetCollisionCenter();

		// Whatever is picked here is replaced by the switch below; SPIRAL fires from temporary
		// copies of it.
		if ( side > 0 ) {
			if ( shipCtrl != null ) {
				shotPoint = shipCtrl.battle_ship_info.ShotPoint[3];
			}
		} else {
			if ( shipCtrl != null ) {
				shotPoint = shipCtrl.battle_ship_info.ShotPoint[2];
			}
		}

		// The formations with a case are centred on the shooter's collision centre, and every
		// branch, including the copy, builds new GameObjects. The destroy loop in Update therefore
		// never touches the ship's own shot points.
		switch ( form_type ) {
		case FORMATION_TYPE.LINE_3:
			shotPoint = CreateShotPointLine( shipCtrl.GetCollisionCenter(), 3 );
			break;
		case FORMATION_TYPE.LINE_4:
			shotPoint = CreateShotPointLine( shipCtrl.GetCollisionCenter(), 4 );
			break;
		case FORMATION_TYPE.LINE_5:
			shotPoint = CreateShotPointLine( shipCtrl.GetCollisionCenter(), 5 );
			break;
		case FORMATION_TYPE.BLOCK_3x2:
			shotPoint = CreateShotPointBox( shipCtrl.GetCollisionCenter(), 3, 2 );
			break;
		case FORMATION_TYPE.BLOCK_4x2:
			shotPoint = CreateShotPointBox( shipCtrl.GetCollisionCenter(), 4, 2 );
			break;
		case FORMATION_TYPE.CIRCLE:
			shotPoint = CreateShotPointCircle( shipCtrl.GetCollisionCenter(), 6 );
			break;
		default:
			shotPoint = CreateShotPointCopy( shotPoint );
			break;
		}

		//--- 生成弾
		bullet_obj = new GameObject[shotPoint.Length];

		// 発射口の中心座標算出
		var centerPos = Vector3.zero;
		var addCount = 0;
		// Averages only the non-null points; addCount is also the number of delays generated
		// below.
		for ( int i = 0; i < shotPoint.Length; i++ ) {
			if ( shotPoint[i] != null ) {
				centerPos += shotPoint[i].transform.position;
				addCount++;
			}
		}
		centerPos = centerPos / addCount;
		var shipPos = centerPos;
		var direction = targetPos - shipPos;

		//--- 発射口から飛ばす弾の発射方向算出
		var camera = m_pMainCamera;
		var viewPos = camera.transform.position;
		var targetShipViewPos = camera.WorldToViewportPoint(shipPos);

		// 画面の端に近い座標を探す
		float viewLength = float.MaxValue;
		Vector3 viewPos2 = Vector3.zero;
		targetShipViewPos.z = 0.0f;
		// Divides viewport 0 to 0.9 into a 4 by 4 grid. Each cell is 0.9 / 4 = 0.225 wide, so the
		// cell centres sit at 0.1125, 0.3375, 0.5625 and 0.7875 on both axes.
		int VIEW_COLUMN = 4;
		int VIEW_ROW = 4;
		float colDistance = 0.9f / VIEW_COLUMN;
		float rowDistance = 0.9f / VIEW_ROW;
		// Keeps the cell centre closest to the volley centre's viewport position; z was zeroed
		// above, so only screen x and y count. A centre at (0.5, 0.5) picks (0.5625, 0.5625).
		// Because the test is a strict <, ties keep the earlier cell.
		for (var y = 0; y < VIEW_ROW; y++) {
			for (var x = 0; x < VIEW_COLUMN; x++) {
				Vector3 vPos = Vector3.zero;
				vPos.x = x * colDistance + colDistance * 0.5f;
				vPos.y = y * rowDistance + rowDistance * 0.5f;

				var dist = (targetShipViewPos - vPos).magnitude;
				if (dist < viewLength) {
					viewPos2 = vPos;
					viewLength = dist;
				}
			}
		}
		// Jitters the chosen height by up to 0.225 * 3.8 = 0.855 viewport units either way, so it
		// can fall outside the 0 to 1 range.
		viewPos2.y += UnityEngine.Random.Range(-rowDistance * 3.8f, rowDistance * 3.8f);

		// Using the near clip distance as z turns the viewport point into a world position on the
		// camera's near plane.
		viewPos2.z = camera.nearClipPlane;
		var viewPos3 = camera.ViewportToWorldPoint(viewPos2);
		viewPos = viewPos3;
		direction = viewPos - shipPos;



		// Speed in world units per second, shared by every bullet in the volley.
		const float BULLET_VEL = 7.0f;
		var bullet_vel_dir = direction.normalized;
		Vector3 bullet_vel = bullet_vel_dir * BULLET_VEL;
		shot_vel = new Vector3[shotPoint.Length];
		shot_lag = new float[shotPoint.Length];
		is_shot = new bool[shotPoint.Length];
		float[] lag = new float[addCount];
		// Each point's velocity aims at the spot on the near plane with the same viewport x and y
		// as the point itself. The bullets therefore fly toward the camera along their own view
		// ray and keep their screen position while closing in.
		for ( int j = 0; j < shotPoint.Length; ++j )
		{
			if ( shotPoint[j] != null ) {
				var forceViewPos = camera.WorldToViewportPoint(shotPoint[j].transform.position);
				forceViewPos.z = camera.nearClipPlane;
				var forcePos = camera.ViewportToWorldPoint(forceViewPos);
				direction = forcePos - shotPoint[j].transform.position;
				bullet_vel_dir = direction.normalized;
				bullet_vel = bullet_vel_dir * BULLET_VEL;
				shot_vel[j] = bullet_vel;
			}
			// lag has only addCount slots. When some points are null, the higher indices get no
			// delay here, and their shot_lag entries stay at the default 0 after the copy.
			if (j < addCount) {
				lag[j] = SHOT_INTERVAL * j;
			}
			is_shot[j] = false;
		}

		// The shuffle hands the delays to points in random order; shot_lag is indexed like
		// shotPoint, so entry j is the delay of point j.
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
			// Delays count from the first UPDATE frame, not from Init.
			timer += Time.deltaTime;
			bool isEnd = true;
			for ( int i = is_shot.Length, j = 0; j < i; ++j )
			{
				if ( is_shot[j] == false )
				{
					if ( timer >= shot_lag[j] )
					{
						// A null point is still marked as shot, so it cannot hold the volley open.
						if ( shotPoint[j] != null )
						{
							// The shooter's own hit object is the one entry in the ignore list
							// handed to the bullet.
							GameObject[] ignore = new GameObject[1];
							ignore[0] = m_pShipCtrlBase.battle_ship_info.hit_obj;
							bullet_obj[j] = CreateBullet( index, shotPoint[j].transform.position, shot_vel[j], bullet_type, ignore, ship_id, false, target_color );
						}
						is_shot[j] = true;
					}
				}

				if ( is_shot[j] == false )
				{
					isEnd = false;
				}
			}

			// Destroys the temporary points built in Start; the switch there replaced the ship's
			// own array, so those points are left alone.
			if ( isEnd )
			{
				for ( int i = 0; i < shotPoint.Length; ++i )
				{
					UnityEngine.Object.Destroy( shotPoint[i] );
					shotPoint[i] = null;
				}

				step = STEP.END;
			}
			break;
			
		//--- 終了
		case STEP.END:
			// Checks once per frame until every created bullet has been destroyed. A null point
			// leaves its slot null and does not delay this.
			bool isInvalid = false;
			for ( int i = 0; i < bullet_obj.Length; ++i )
			{
				if ( bullet_obj[i] != null )
				{
					isInvalid = true;
					break;
				}
			}

			if ( isInvalid == false )
			{
				// Removes only this component, not the ship's GameObject.
				UnityEngine.Object.Destroy( this );
			}
			break;
		}
	}

	// 弾作成
	private GameObject CreateBullet( int index, Vector3 pos, Vector3 vel, AttackObject.TYPE type, GameObject[] ignore_object, int ship_id, bool is_upper, TargetBulletBase.TARGET_COLOR target_color )
	{
		GameObject result = null;
		// Every bullet from a formation is created with 0 damage.
		int damage = 0;
		
		switch ( type )
		{
		// 通常弾
		case AttackObject.TYPE.BULLET_NORMAL:
			// Normal bullets are not parented under the attack object root and start with their
			// collider disabled, unlike the other types.
			result = UnityEngine.Object.Instantiate( m_pAtkObjMng.prefab_normal_bullet_enemy ) as GameObject;
			var normalBullet = result.AddComponent<TargetNormalBullet>();
			normalBullet.Init( index, ignore_object, ship_id, target_color, damage );
			normalBullet.SetColliderEnable( false );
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
			result = UnityEngine.Object.Instantiate( m_pAtkObjMng.prefab_normal_missile_enemy ) as GameObject;
			result.transform.parent = m_pAtkObjMng.attack_object.transform;
			var missile = result.AddComponent<TargetNormalMissile>();
			missile.Init( index, ignore_object, is_upper, ship_id, target_color, damage );
			break;


			
		default:
			break;
		}


		// Position and the 0.4 uniform scale are applied after the type switch, so they hold for
		// every type.
		result.transform.position		= pos;
		result.transform.localScale		= new Vector3( 0.4f, 0.4f, 0.4f );

		// 弾の尾をちょっと短くします。
		var trailRenderer = result.GetComponent<TrailRenderer>();
		// Both ends of the trail get the same 0.3 width.
		if( trailRenderer != null )
		{
			trailRenderer.startWidth = 0.3f;
			trailRenderer.endWidth	 = 0.3f;
		}

		Rigidbody rigidbody	= result.GetComponent<Rigidbody>();
		// Velocity is set only when the prefab carries a Rigidbody.
		if ( rigidbody != null )
		{
			rigidbody.velocity = vel;
		}

		return result;
	}

	// 直線状の発射口作成
	private GameObject[] CreateShotPointLine( Vector3 center, int point_num )
	{
		GameObject[] result = new GameObject[point_num];
		for ( int i = result.Length, j = 0; j < i; ++j )
		{
			result[j] = new GameObject( "ShotPoint" );
		}

		// Points are spread along the camera's right vector, 2 units apart and centred on center.
		// For 3 points size is 4, and the offsets -2, 0 and 2 put point 0 at center + 2·right,
		// point 1 at center and point 2 at center - 2·right.
		Vector3 right = m_pMainCamera.transform.right;
		float distance = 2.0f;

		float size = ( point_num - 1 ) * distance;
		for ( int i = 0; i < result.Length; ++i )
		{
			result[i].transform.position = center - right * ( -size * 0.5f + distance * i );
		}

		return result;
	}

	// 矩形状の発射口作成
	private GameObject[] CreateShotPointBox( Vector3 center, int width_num, int height_num )
	{
		GameObject[] result = new GameObject[width_num * height_num];
		for ( int i = result.Length, j = 0; j < i; ++j )
		{
			result[j] = new GameObject( "ShotPoint" );
		}

		Vector3 up = m_pMainCamera.transform.up;
		float distance = 2.0f;

		float size_v = ( height_num - 1 ) * distance;
		for ( int v = 0; v < height_num; ++v )
		{
			// Rows run along the camera's up vector, 2 units apart. With 2 rows size_v is 2, so
			// row 0 sits at center + up and row 1 at center - up. Point (v, i) is stored at
			// width_num * v + i, so 3x2 fills indices 0-2, then 3-5.
			Vector3 point_a = center - up * ( -size_v * 0.5f + distance * v );
			var line_points = CreateShotPointLine( point_a, width_num );
			for ( int i = 0; i < line_points.Length; ++i )
			{
				result[width_num * v + i].transform.position = line_points[i].transform.position;
			}
			
			// The line helper builds its own GameObjects; only their positions are copied, so
			// those objects are destroyed right away.
			for ( int i = 0; i < line_points.Length; ++i )
			{
				UnityEngine.Object.Destroy( line_points[i] );
			}
		}

		return result;
	}

	// 円状の発射口作成
	private GameObject[] CreateShotPointCircle( Vector3 center, int point_num )
	{
		GameObject[] result = new GameObject[point_num];
		for ( int i = 0; i < result.Length; ++i )
		{
			result[i] = new GameObject( "ShotPoint" );
		}

		Vector3 up = m_pMainCamera.transform.up;
		Vector3 right = m_pMainCamera.transform.right;
		float radius = 2.0f;
		// Points are evenly spaced on a radius-2 circle in the camera's right-up plane. With 6
		// points they sit 60 degrees apart: point 0 at center + 2·up, point 1 at about center +
		// 1.73·right + 1·up.
		float lagDeg = 360.0f / point_num;

		for ( int i = 0; i < result.Length; ++i )
		{
			float deg = lagDeg * i;
			float x = Mathf.Sin( deg * Mathf.Deg2Rad ) * radius;
			float y = Mathf.Cos( deg * Mathf.Deg2Rad ) * radius;
			result[i].transform.position = center + right * x + up * y;
		}

		return result;
	}

	// 船の発射口を複製した発射口作成
	private GameObject[] CreateShotPointCopy( GameObject[] src )
	{
		// Entries that are null in src stay null here, and Start and Update skip those slots.
		GameObject[] result = new GameObject[src.Length];
		for ( int i = 0; i < result.Length; ++i )
		{
			if ( src[i] != null )
			{
				result[i] = new GameObject( "ShotPoint" );
				result[i].transform.position = src[i].transform.position;
			}
		}

		return result;
	}
}
