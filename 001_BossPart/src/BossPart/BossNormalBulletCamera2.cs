/*
 * Runs a ranged-shot camera sequence. Start stores the shooter and target and calls Init, which
 * puts the camera within a capsule radius of the world origin and aims it at the average of the
 * shooter's shot points. Update waits until Shot has been called once per counted point. It then
 * pans the look point along the camera-to-target direction through the camera manager and sets
 * is_finish when the pan ends.
 */
using UnityEngine;
using System;

namespace BossPart {
	/// <summary>
	/// 遠距離＆正面の武器使用時のカメラ
	/// 基本狩猟時と同じものはできるだけこちらへ
	/// </summary>
	public class BossNormalBulletCamera2 : EffectCameraBase {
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
		private int shot_point_cnt;				//!< 弾発射の射撃ポイント数
		private int my_bullet;
		private Vector3 cam_vel;

		private STEP step;

		public override void Awake() {
			base.Awake();
			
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

			//!< カメラの場所を決める
			cam_pos = Vector3.zero;
			if( UnityEngine.Random.Range(0,10) < 5 ) {
				cam_pos.z += cap.radius;
			} else {
				cam_pos.z -= cap.radius;
			}
			if( UnityEngine.Random.Range(0,10) < 5 ) {
				cam_pos.y += cap.radius * 1.0f;
			} else {
				cam_pos.y -= cap.radius * 1.0f;
			}

			Vector3 look_at_pos = Vector3.zero;

			var info = ship_ctrl.battle_ship_info;
			shot_point_cnt = 0;
			int side = 2;
			// Shot point set 3 is used when CheckSide is positive, otherwise set 2. Null entries
			// are skipped, and the count of the rest is the number of Shot calls to wait for.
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
					
					// The speed lets the look point cross the gap between the shot-point centre
					// and the target in 0.3 s; a 3-unit gap gives 10 units per second. The
					// direction is camera-to-target, since the ×10 scaling cancels out in the
					// normalize.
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
				// Unlike the UPDATE step, this single frame is where the pan starts, one deltaTime
				// in.
				BossCameraManager.Get().SetLookAt( look_at + cam_vel * timer, true );
				
				step = STEP.UPDATE;
				break;
			case STEP.UPDATE:
				cam.transform.position = cam_pos;
				timer += Time.deltaTime;
				BossCameraManager.Get().SetLookAt( look_at + cam_vel * timer, true );

				// A second deltaTime is added each frame, so timer passes 1.5 after roughly 0.75 s
				// of real time.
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
			// Init resets this to 0, so only calls made after Start count toward shot_point_cnt.
			++my_bullet;
		}
	}
}
