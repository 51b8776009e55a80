/*
 * Swings the main camera around a ship in the camera parent's local space during a melee attack.
 * Start derives the orbit centre, random phases, swing rates and radii from the ship's collision
 * capsule. Each Update advances the phases and, unless SetUpdate(false) paused it, writes the
 * local position and a look point offset by the parent's world position. GetPos and ResetCamera
 * turn the same cam_pos into world space by adding the parent position.
 */
using UnityEngine;
using System;

namespace BossPart {
	/// <summary>
	/// 近接武器使用時のカメラ
	/// 基本狩猟時と同じものはできるだけこちらへ
	/// </summary>
	public class BossNormalCamera : EffectCameraBase {
		private enum STEP {
			INIT,
			UPDATE,
			END,
		}

		private Vector3 center;
		private Vector3 cam_pos;
		private Vector3 look_at;
		private Vector3 amplitude;
		private float angle_xz;
		private float angle_y;
		private float reriod_xz;
		private float reriod_y;

		private bool is_update = true;

		private STEP step;

		public override void Awake() {
			base.Awake();
			
			step = STEP.INIT;
		}
		public override void Start() {
			base.Start();
		}

		/// <summary>
		/// 更新
		/// </summary>
		public override void Update() {
			var qcm = BossCameraManager.Get();
			var cam = qcm.MainCamera;

			switch( step ) {
			case STEP.INIT:
				qcm.SetLookAt( look_at, false );
				step = STEP.UPDATE;
				break;
			case STEP.UPDATE:
				// The horizontal phase passes through a sine to give angle_z between -180 and 0
				// degrees, so the camera sweeps back and forth over a half circle where x never
				// exceeds center.x. For example, angle_xz 90 gives z = center.z + amplitude.z, and
				// -90 gives z = center.z - amplitude.z. The height follows a full sine on angle_y.
				angle_xz += reriod_xz * Time.deltaTime;
				angle_xz = ClampAngle( angle_xz );

				var angle_z = Mathf.Sin( angle_xz * Mathf.Deg2Rad ) * 90.0f - 90.0f;
				angle_y += reriod_y * Time.deltaTime;
				angle_y = ClampAngle( angle_y );
				cam_pos.x = center.x + Mathf.Sin( angle_z * Mathf.Deg2Rad ) * amplitude.x;
				cam_pos.z = center.z + Mathf.Cos( angle_z * Mathf.Deg2Rad ) * amplitude.z;
				cam_pos.y = center.y + Mathf.Sin( angle_y * Mathf.Deg2Rad ) * amplitude.y;
				
				// While paused, the phases still advance, so resuming jumps to the current point
				// of the path.
				if( is_update ) {
					cam.transform.localPosition = cam_pos;
					qcm.SetLookAt( look_at + cam.transform.parent.position, true );
				}
				
				break;
			case STEP.END:
				break;
			}
		}

		/// <summary>
		/// スタート
		/// </summary>
		/// <param name="my_ship">自分</param>
		public void Start(GameObject my_ship, Vector3 look_at, float scale) {
			var ship_ctrl	= my_ship.GetComponent<BossShipControl>();
			var cap		= ship_ctrl.gameObject.GetComponent<CapsuleCollider>();
			center		= ship_ctrl.GetCollisionCenter();
			this.look_at = look_at;
			angle_xz = UnityEngine.Random.Range( -180.0f, 180.0f );
			angle_y = UnityEngine.Random.Range( -180.0f, 180.0f );
			// Rates come out at 9 to 11 degrees per second horizontally and 7 to 9 vertically.
			// With capsule radius 3, the camera swings 13 units across and 6 up and down.
			reriod_xz = 10.0f + UnityEngine.Random.Range( -1.0f, 1.0f );
			reriod_y  = 8.0f +  UnityEngine.Random.Range( -1.0f, 1.0f );
			var d = 10 + cap.radius;
			amplitude = new Vector3( d, cap.radius * 2, d );
			BossCameraManager.Get().SetLookAt( look_at, false );

			step = STEP.INIT;
		}

		/// <summary>
		/// 動かすか
		/// </summary>
		public void SetUpdate(bool enable) {
			is_update = enable;
		}

		//! 角度を制限する
		private float ClampAngle( float angle ) {
			// C# % keeps the sign, so the result is folded into -180..180: 190 becomes -170 and
			// -370 becomes -10.
			angle = angle % 360.0f;
			if( angle > 180.0f ) angle -= 360.0f;
			if( angle < -180.0f ) angle += 360.0f;
			return angle;
		}
		
		/// <summary>
		/// カメラの座標を返す
		/// </summary>
		public Vector3 GetPos() {
			var cam = BossCameraManager.Get().MainCamera;
			return cam_pos + cam.transform.parent.position;
		}

		public void ResetCamera() {
			var qcm = BossCameraManager.Get();
			var cam = qcm.MainCamera;
			// With look_at cleared, the camera aims straight at its parent's position.
			look_at = Vector3.zero;
			cam.transform.position = cam_pos + cam.transform.parent.position;
			qcm.SetLookAt( look_at + cam.transform.parent.position, false );
		}
	}
}
