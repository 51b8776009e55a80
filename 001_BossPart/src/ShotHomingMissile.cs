/*
 * Fires a spread of homing missiles from the ship this component sits on at one enemy ship, in two
 * groups. The upper group starts climbing and falls onto the target under downward acceleration;
 * the lower group starts dropping and rises under upward acceleration. Init takes one colour per
 * missile, so the colour array's length sets the missile count. Start looks up the target and
 * builds both groups' temporary shot points, launch velocities, aim offsets and shuffled delays.
 * Update fires each point through the ship's CreateHomingMissile once its delay passes, then
 * destroys the shot points and itself without waiting for the missiles.
 */
using System;
using UnityEngine;

/*
 *  自機用のブラスタを敵船に発射
 */
public class ShotHomingMissile : MonoBehaviour
{
	private enum STEP
	{
		INIT	= 0,	// 初期化
		UPDATE	= 1,	// 更新
		END		= 2,	// 終了
	}
	// 発射間隔
	private const float SHOT_INTERVAL  = 0.1f;
	
	// 重力
	private const float GRAVITY = -98.0f;

	private AttackObject.TYPE				missile_type;
	private int								bullet_num;
	private int								target_ship_id;
	private float							timer;
	private STEP							step;
	private int ado_id;

	// 変更点
	private float[][]						shot_lag = new float[2][];				// 発射タイミング
	private bool[][]						is_shot = new bool[2][];				// 発射判定
	private Vector3[][]						shot_vel = new Vector3[2][];			// 初速度
	private Vector3[][]						target_offset = new Vector3[2][];		// ターゲットのずれ
	private GameObject[][]					shotPoint = new GameObject[2][];		// 発射口
	private TargetMark.COLOR[] target_color;
	private ShipControl m_pShipCtrl;
	/// <summary>
	/// Advances once per missile fired across both groups, so colours are handed out in firing
	/// order rather than by shot point index. It reaches bullet_num after the last shot.
	/// </summary>
	private int target_color_count;

	private void Awake()
	{
		timer = 0.0f;
		step = STEP.INIT;
	}

	// 初期化
	public void Init( int target_ship_id, TargetMark.COLOR[] target_color, int ado_id )
	{
		this.target_ship_id = target_ship_id;
		missile_type		= AttackObject.TYPE.MISSILE_HOMING;
		this.target_color = target_color;
		// The missile count is the colour count. An empty array means no missiles, and the
		// component removes itself on its first UPDATE frame.
		bullet_num			= target_color.Length;
		this.ado_id = ado_id;
	}

	// 開始
	private void Start()
	{
		m_pShipCtrl = this.gameObject.GetComponent<ShipControl>();

		int index = 0;
		EnemyShip enemyShip =BaseSingleton<EnemyShipManager2>.Instance.SearchEnemeyShip(target_ship_id);
		if ( enemyShip != null ) {
			GameObject target = enemyShip.ship;
			// Splits the count with the odd missile going up: 5 missiles give 3 upper and 2 lower,
			// and 1 missile gives 1 upper and 0 lower.
			int upper_num = ( bullet_num + 1 ) / 2;
			int downer_num = bullet_num - upper_num;
			ShotUpperMissile( index, target, missile_type, upper_num );
			ShotDownerMissile( index, target, missile_type, downer_num );
		}
		
		// If the target ship is not found, nothing is fired and the component removes itself.
		if ( enemyShip == null ) {
			UnityEngine.Object.Destroy( this );
			// Destroy is deferred to the end of the frame, so END is set to stop this frame's
			// Update from reading the arrays that Start never filled.
			step = STEP.END;
			return;
		}
		step = STEP.UPDATE;
	}

	// 発射速度算出
	private Vector3 CalcShotVel( Vector3 shot_pos, Vector3 target_pos, float gravity )
	{
		// マーカーとターゲットの距離
		Vector3 distance = target_pos - shot_pos;
		// Only the horizontal part of the gap sets the horizontal speed; height is handled
		// separately.
		distance.y = 0.0f;
		
		// マーカーの高さ
		float marker_height = shot_pos.y;

		// ターゲットの高さ
		float target_height = target_pos.y;

		// マーカーとターゲットの水平距離
		float length = distance.magnitude;

		// ミサイルが着弾するまでの時間
		float time = 1.0f;

		// ミサイルが水平に移動する速度
		float vel_h_len = length / time;
		// With a flight time of 1 second, the horizontal speed equals the horizontal distance: a
		// target 12 units away gives 12 units per second.
		Vector3 vel_h = distance.normalized * vel_h_len;
		
		// ミサイルが垂直に移動する速度
		float vel_v_len = gravity;		// 加速度x秒
		// Solves height = v·t + ½·g·t² for the starting vertical speed. With gravity -98 and t =
		// 1, a target level with the shot point gives vel_y = 49: the missile rises and falls back
		// to the same height after 1 second. With +98 it gives -49, dipping and coming back up.
		float vel_y = ( target_height - marker_height - 0.5f * vel_v_len * time * time ) / time;
		
		
		vel_h.y = vel_y;
		
		return vel_h;
	}

	// 船の頭上から目標に向けてミサイルを放つ
	private void ShotUpperMissile( int index, GameObject target, AttackObject.TYPE missile_type, int shot_num )
	{
		// 自分の船の情報
		var shipCtrl = this.gameObject.GetComponent<ShipControl>();

		// 目標の情報
		Vector3 target_pos = Vector3.zero;
		CapsuleCollider target_col = null;
		ShipControlBase targetShipBase = target.GetComponent<ShipControlBase>();
		if ( targetShipBase != null ) {
			target_pos = targetShipBase.GetCollisionCenter();
			target_col = targetShipBase.battle_ship_info.GetCapsuleCollider();
		}
		
		GameObject[] shotPointArray = new GameObject[shot_num];

		Vector3 center = shipCtrl.GetCollisionCenter();
		// Shot points are spaced 3 units along the camera's right vector, alternating sides with
		// growing distance: i = 0 at the centre, 1 at -3, 2 at +6, 3 at -9. The lower group uses
		// the same placement.
		Vector3 right = QuestCameraManager.Instance.main_camera.transform.right * 3.0f;

		for ( int i = 0; i < shotPointArray.Length; ++i )
		{
			shotPointArray[i] = new GameObject( "ShotPoint" );

			Vector3 pointLeft = center;
			if ( ( i & 1 ) == 0 ) {
				pointLeft += right * i;
			} else {
				pointLeft -= right * i;
			}
			shotPointArray[i].transform.position = pointLeft;
		}
		shotPoint[0] = shotPointArray;
				
		//--- 変更点
		shot_lag[0] = new float[shotPointArray.Length];
		is_shot[0] = new bool[shotPointArray.Length];
		// Every point was just created, so shot_point_count equals shot_num.
		int shot_point_count = 0;
		for ( int i = 0; i < shotPointArray.Length; ++i )
		{
			if ( shotPointArray[i] != null ) {
				shot_point_count++;
			}
		}
		float[] lag = new float[shot_point_count];
		shot_vel[0] = new Vector3[shot_point_count];
		target_offset[0] = new Vector3[shot_point_count];
		for ( int i = 0; i < shotPointArray.Length; ++i )
		{
			if (i < shot_point_count) {
				lag[i] = SHOT_INTERVAL * i;
				Vector3 target_pos_offset = target_pos;
				// Picks a random aim shift along world z within the straight part of the target's
				// capsule, half the height minus the radius either side. A height of 10 and radius
				// of 2 give a shift between -3 and 3.
				Vector3 distance = target_col.height * 0.5f * Vector3.up;
				float offset = UnityEngine.Random.Range(-distance.y + target_col.radius, distance.y - target_col.radius);
				target_pos_offset.z += offset;
				// The same z shift is kept separately so it can be handed to the missile when it
				// is fired.
				target_offset[0][i] = Vector3.zero;
				target_offset[0][i].z = offset;
				// The upper group's velocity is solved for -98, the downward acceleration Update
				// gives these missiles.
				shot_vel[0][i] = CalcShotVel( shotPointArray[i].transform.position, target_pos_offset, GRAVITY );
			}
			is_shot[0][i] = false;
		}

		// Delays are 0.1 seconds apart and shuffled, so the launch order within a group is random;
		// 3 points get 0, 0.1 and 0.2 in some order.
		lag = ArrayUtil.ShuffleArray<float>( lag );


		lag.CopyTo( shot_lag[0], 0 );
	}

	// 船の下から目標に向けてミサイルを放つ
	private void ShotDownerMissile( int index, GameObject target, AttackObject.TYPE missile_type, int shot_num )
	{
		// 自分の船の情報
		var shipCtrl = this.gameObject.GetComponent<ShipControl>();

		// 目標の情報
		Vector3 target_pos = Vector3.zero;
		CapsuleCollider target_col = null;
		ShipControlBase targetShipBase = target.GetComponent<ShipControlBase>();
		if ( targetShipBase != null ) {
			target_pos = targetShipBase.GetCollisionCenter();
			target_col = targetShipBase.battle_ship_info.GetCapsuleCollider();
		}
		
		GameObject[] shotPointArray = new GameObject[shot_num];

		Vector3 center = shipCtrl.GetCollisionCenter();
		Vector3 right = QuestCameraManager.Instance.main_camera.transform.right * 3.0f;

		for ( int i = 0; i < shotPointArray.Length; ++i )
		{
			shotPointArray[i] = new GameObject( "ShotPoint" );

			Vector3 pointLeft = center;
			if ( ( i & 1 ) == 0 ) {
				pointLeft += right * i;
			} else {
				pointLeft -= right * i;
			}
			shotPointArray[i].transform.position = pointLeft;
		}
		// The lower group fills slot 1 of each paired array.
		shotPoint[1] = shotPointArray;

		//--- 変更点
		shot_lag[1] = new float[shotPointArray.Length];
		is_shot[1] = new bool[shotPointArray.Length];
		int shot_point_count = 0;
		for ( int i = 0; i < shotPointArray.Length; ++i )
		{
			if ( shotPointArray[i] != null ) {
				shot_point_count++;
			}
		}
		float[] lag = new float[shot_point_count];
		shot_vel[1] = new Vector3[shot_point_count];
		target_offset[1] = new Vector3[shot_point_count];
		for ( int i = 0; i < shotPointArray.Length; ++i )
		{
			if (i < shot_point_count) {
				lag[i] = SHOT_INTERVAL * i;
				Vector3 target_pos_offset = target_pos;
				Vector3 distance = target_col.height * 0.5f * Vector3.up;
				float offset = UnityEngine.Random.Range(-distance.y + target_col.radius, distance.y - target_col.radius);
				target_pos_offset.z += offset;
				target_offset[1][i] = Vector3.zero;
				target_offset[1][i].z = offset;
				// Same as the upper group except the acceleration is +98, matching the upward
				// force Update gives these missiles.
				shot_vel[1][i] = CalcShotVel( shotPointArray[i].transform.position, target_pos_offset, -GRAVITY );

			}
			is_shot[1][i] = false;
		}
		
		lag = ArrayUtil.ShuffleArray<float>( lag );
		
		lag.CopyTo( shot_lag[1], 0 );
	}

	// 更新
	private void Update()
	{
		int index = 0;
		switch ( step )
		{
		//--- 初期化
		case STEP.INIT:
			break;
			
		//--- 更新
		case STEP.UPDATE:
			// Both groups share one timer, so their delays run side by side from the first UPDATE
			// frame.
			timer += Time.deltaTime;
			
			bool isEnd = true;
			Vector3 force = new Vector3(0, 0, 0);
			
			// 上のミサイル
			for ( int i = is_shot[0].Length, j = 0; j < i; ++j )
			{
				if ( is_shot[0][j] == false )
				{
					if ( timer >= shot_lag[0][j] )
					{
						if ( shotPoint[0][j] != null )
						{
							// true marks the upper group for CreateHomingMissile, and the colour
							// is the next unused entry, not the one at index j.
							GameObject missle = m_pShipCtrl.CreateHomingMissile( index, shotPoint[0][j].transform.position, shot_vel[0][j], target_offset[0][j], target_ship_id, true, ado_id, target_color[target_color_count]);
							target_color_count++;

							Rigidbody rigidbody	= missle.GetComponent<Rigidbody>();
							ConstantForce constfrc  = missle.GetComponent<ConstantForce>();
							// A force of mass × -98 gives an acceleration of -98, the value
							// CalcShotVel assumed for this group.
							force.y = rigidbody.mass * GRAVITY;
							constfrc.force = force;

							if( bullet_num > 1 )
							{
								SoundManager.Play3DSound( "se_1035", shotPoint[0][j].transform.position,true );//ﾐｻｲﾙ2発以上の場合の効果音
							}
							else
							{
								SoundManager.Play3DSound( "se_1031", shotPoint[0][j].transform.position,true );//ﾐｻｲﾙ1発の場合の効果音
							}
						}
						is_shot[0][j] = true;
					}
				}
				
				if ( is_shot[0][j] == false )
				{
					isEnd = false;
				}
			}
			
			// 下のミサイル
			for ( int i = is_shot[1].Length, j = 0; j < i; ++j )
			{
				if ( is_shot[1][j] == false )
				{
					if ( timer >= shot_lag[1][j] )
					{
						if ( shotPoint[1][j] != null )
						{
							GameObject missle = m_pShipCtrl.CreateHomingMissile( index, shotPoint[1][j].transform.position, shot_vel[1][j], target_offset[1][j], target_ship_id, false, ado_id, target_color[target_color_count]);
							target_color_count++;

							Rigidbody rigidbody = missle.GetComponent<Rigidbody>();
							ConstantForce constfrc  = missle.GetComponent<ConstantForce>();
							// The lower group gets mass × +98, matching the +98 its launch
							// velocity was solved with.
							force.y = rigidbody.mass * -GRAVITY;
							constfrc.force = force;
							
							if( bullet_num > 1 )
							{
								SoundManager.Play3DSound( "se_1035", shotPoint[1][j].transform.position,true );//ﾐｻｲﾙ2発以上の場合の効果音
							}
							else
							{
								SoundManager.Play3DSound( "se_1031", shotPoint[1][j].transform.position,true );//ﾐｻｲﾙ1発の場合の効果音
							}
						}
						is_shot[1][j] = true;
					}
				}
				
				if ( is_shot[1][j] == false )
				{
					isEnd = false;
				}
			}
			
			if ( isEnd )
			{
				// Only the temporary shot points and this component are removed; missiles already
				// fired carry on on their own.
				for ( int i = 0; i < 2; ++i )
				{
					for ( int j = 0; j < shotPoint[i].Length; j++) {
						UnityEngine.Object.Destroy( shotPoint[i][j] );
					}
				}
				
				UnityEngine.Object.Destroy( this );
				step = STEP.END;
			}
			break;
		//--- 終了
		case STEP.END:
			break;
		}
	}

}
