/*
 * Drives the main camera for a ranged shot. Start stores the shooting ship and its target and
 * calls Init, which places the camera beside the ship and aims it at the average position of the
 * ship's shot points. Update waits until Shot has been called once per counted shot point. It then
 * slides the look point along the camera-to-target direction and, after a short pan, sets the base
 * class's is_finish flag.
 */
using UnityEngine;
using System;

namespace BossPart {
	/// <summary>
	/// 遠距離＆正面の武器使用時のカメラ
	/// 基本狩猟時と同じものはできるだけこちらへ
	/// </summary>
	public class BossNormalBulletCamera : EffectCameraBase {
		private enum STEP {
			INIT,
			WAIT_SHOT,
			LOOK_TARGET,
			UPDATE,
			END,
		}
		private float timer;					//!< タイマ
		private float scale;					//!< 拡大率

		private GameObject ship_obj;			//!< 自分
		private GameObject target;				//!< ターゲット
		private Vector3 cam_pos;				//!< カメラの場所
		private Vector3 look_at;				//!< 注視点
		private int shot_point_cnt;
		private int my_bullet;
		private Vector3 cam_vel;

		private STEP step;

		public override void Awake() {
			base.Awake();
			
			// Until Start(GameObject, GameObject) runs, the step stays at INIT, where Update does
			// nothing.
			step = STEP.INIT;
		}
		public override void Start() {
			base.Start();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void Init() {
			var cam = BossCameraManager.Get().MainCamera;

			var cap		= ship_obj.GetComponent<CapsuleCollider>();
			var ship_ctrl = ship_obj.GetComponent<BossShipControl>();
			var ship_pos = ship_ctrl.GetCollisionCenter();

			//!< カメラの場所を決める
			cam_pos = ship_pos;
			// The camera moves two capsule radii along x toward the world origin's side of the
			// ship, then one radius along z and two along y. Each of those two offsets has a
			// random sign, and since Random.Range(0,10) yields 0 to 9, each sign is a 50/50 pick.
			if( ship_pos.x > 0 ) {
				cam_pos.x -= cap.radius * 2;
			} else {
				cam_pos.x += cap.radius * 2;
			}
			if( UnityEngine.Random.Range(0,10) < 5 ) {
				cam_pos.z += cap.radius * 1;
			} else {
				cam_pos.z -= cap.radius * 1;
			}
			if( UnityEngine.Random.Range(0,10) < 5 ) {
				cam_pos.y += cap.radius * 2;
			} else {
				cam_pos.y -= cap.radius * 2;
			}

			Vector3 look_at_pos = Vector3.zero;

			var info = ship_ctrl.battle_ship_info;
			shot_point_cnt = 0;
			int side = 2;
			// A positive CheckSide selects shot point set 3, otherwise set 2. Only non-null
			// entries are counted, so shot_point_cnt is also the number of Shot calls that
			// WAIT_SHOT waits for.
			if( BossShipControlBase.CheckSide(ship_obj, target) > 0 ) {
				side = 3;	//!< 自機が敵側
			} else {
				side = 2;	//!< 自機が味方側
			}
			for( int i=0; i<info.ShotPoint[side].Length; ++i ) {
				if( info.ShotPoint[side][i] != null ) {
					look_at_pos += info.ShotPoint[side][i].transform.position;
					shot_point_cnt += 1;
				}
			}
			look_at = look_at_pos / shot_point_cnt;

			cam.transform.up = Vector3.up;
			cam.transform.position = cam_pos;
			BossCameraManager.Get().SetLookAt( look_at, false );

			my_bullet = 0;

			step = STEP.WAIT_SHOT;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public override void Update() {
			var cam = BossCameraManager.Get().MainCamera;

			switch( step ) {
			case STEP.INIT:
				break;
			case STEP.WAIT_SHOT:
				//!< 射撃するまで待つ
				if( my_bullet >= (shot_point_cnt) ) {
					timer = 0;
					step = STEP.LOOK_TARGET;

					// The pan speed is chosen so the look point would cover the gap between the
					// shot-point centre and the target in 0.3 s; a 6-unit gap gives 20 units per
					// second. The direction is camera-to-target, because scaling that offset by 10
					// and adding cam_pos back before subtracting it leaves only the direction.
					var target_ctrl = target.gameObject.GetComponent<BossShipControl>();
					var vel			= target_ctrl.GetCollisionCenter() - cam_pos;
					vel *= 10.0f;
					vel += cam_pos;
					cam_vel = (target_ctrl.GetCollisionCenter() - look_at) / 0.3f;
					var mag = cam_vel.magnitude;
					cam_vel = ( vel - cam_pos ).normalized * mag;
					timer = 0;
				}
				break;
			case STEP.LOOK_TARGET:
					//!< パーツの位置から相手まで平行に見る
				cam.transform.position = cam_pos;
				timer += Time.deltaTime;
				cam.transform.LookAt( look_at + cam_vel * timer );

				step = STEP.UPDATE;
				break;
			case STEP.UPDATE:
				cam.transform.position = cam_pos;
				timer += Time.deltaTime;
				BossCameraManager.Get().SetLookAt( look_at + cam_vel * timer, true );

				// The timer gains deltaTime twice per UPDATE frame, so the 1.5 threshold is
				// reached after about 0.75 s of real time.
				timer += Time.deltaTime;
				if( timer > 1.5f ) {
					step = STEP.END;
					is_finish = true;
				}
				break;
			case STEP.END:
				break;
			}
		}

		/// <summary>
		/// スタート
		/// </summary>
		/// <param name="ship_obj">自分</param>
		/// <param name="target_ship">相手なのだ</param>
		public void Start(GameObject ship_obj, GameObject target_ship) {
			this.ship_obj  = ship_obj;
			target = target_ship;
			timer = 0;
			
			step = STEP.WAIT_SHOT;

			Init();
		}

		/// <summary>
		/// 射撃
		/// </summary>
		public void Shot() {
			// Counts fired bullets against shot_point_cnt; Init resets the count to 0.
			++my_bullet;
		}
	}
}
