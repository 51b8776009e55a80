/*
 * Runs a camera sequence for a missile volley. It first looks from beside the firing ship at the
 * average of its shot points. It then follows the average of the registered upper missiles until
 * enough have been registered and all are falling, and next rides above one missile as it drops
 * onto the target ship. Finally it holds the view briefly and sets is_finish. Start(ship, target)
 * must be called before Update, and missiles are added through RegistUpperMissile.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart
{
	public class BossMissileCamera : EffectCameraBase
	{
		/// <summary>
		/// Filled by RegistUpperMissile; nothing here removes entries.
		/// </summary>
		List<GameObject> upper_missile = new List<GameObject>();	// 上から撃つミサイルコンテナ
		private enum STEP
		{
			INIT = 0,
			LOOKUP_MISSILE,
			LOOK_DOWN,
			UPDATE,
			END,
		};
		private float timer;
		private float scale;
		private GameObject ship_obj;
		private GameObject target;
		private Vector3 cam_pos;
		private Vector3 look_at;
		private int shot_point_cnt;
		private GameObject on_missile_camera;
		private STEP step;

		public override void Awake()
		{
			base.Awake();
			step = STEP.INIT;
		}

		public override void Start()
		{
			base.Start();
		}

		public override void Update()
		{
			var camera = BossCameraManager.Get().MainCamera;
			float distance = 0f;
			timer += Time.deltaTime;

			// 戦艦の場所取得
			var col = ship_obj.GetComponent<CapsuleCollider>();
			// The camera sits off the firing ship's collision center by the capsule radius in x
			// and y, and by the length of the capsule's straight part in z.
			var shipCt = ship_obj.GetComponent<BossShipControl>();
			var col_center = shipCt.GetCollisionCenter();
			cam_pos = col_center;
			cam_pos.x += col.radius;
			cam_pos.y += col.radius;
			cam_pos.z += col.height - col.radius * 2.0f;
			

			switch (step)
			{
			case STEP.INIT:
				Vector3 sum_shot_point = Vector3.zero;
				var shipInfo = shipCt.battle_ship_info;

				// カメラを注視する場所調べ
				shot_point_cnt = 0;
				// The look point is the average of the non-null shot points in the first group.
				for (int i = 0; i < shipInfo.ShotPoint[0].Length; ++i)
				{
					if (shipInfo.ShotPoint[0][i] != null)
					{
						sum_shot_point += shipInfo.ShotPoint[0][i].transform.position;
						shot_point_cnt++;
					}
				}
				look_at = sum_shot_point / shot_point_cnt;
				camera.transform.position = cam_pos;
				BossCameraManager.Get().SetLookAt(look_at, false);
				on_missile_camera = null;
				step = STEP.LOOKUP_MISSILE;
				break;
				
			case STEP.LOOKUP_MISSILE:
				int cnt = 0;
				Vector3 sum = Vector3.zero;
				int down_cnt = 0;
				for (int i = 0; i < upper_missile.Count; ++i)
				{
					sum += upper_missile[i].transform.position;
					cnt++;
					// After the loop this holds the last registered missile, which LOOK_DOWN
					// follows.
					on_missile_camera = upper_missile[i].gameObject;
					var rig = upper_missile[i].GetComponent<Rigidbody>();
					if (rig.velocity.y < 0f)
					{
						down_cnt++;
					}
				}

				if (on_missile_camera == null)
				{
					DebugUtils.Log(on_missile_camera);
				}

				// Follows the missiles only once at least as many have been registered as there
				// are shot points, and moves on when every one has a downward velocity.
				if (cnt >= shot_point_cnt)
				{
					look_at = sum / cnt;
					if (down_cnt >= cnt)
					{
						step = STEP.LOOK_DOWN;
					}
				}
				camera.transform.position = cam_pos;
				BossCameraManager.Get().SetLookAt(look_at, false);
				break;
				
			case STEP.LOOK_DOWN:
				shipCt = target.gameObject.GetComponent<BossShipControl>();
				col = target.gameObject.GetComponent<CapsuleCollider>();
				bool is_end = false;
				if (on_missile_camera == null)
				{
					is_end = true;
				}
				else
				{
					// The dive ends when the missile is less than a capsule diameter above the
					// target's collision center, or when there is no missile to follow.
					distance = on_missile_camera.transform.position.y - shipCt.GetCollisionCenter().y;
					cam_pos = on_missile_camera.transform.position;
					cam_pos.y += col.height;
					look_at = shipCt.GetCollisionCenter();
					camera.transform.position = cam_pos;
					BossCameraManager.Get().SetLookAt(look_at, false);

					if (distance < col.radius + col.radius)
					{
						is_end = true;
					}
				}
				if (is_end)
				{
					timer = 0f;
					step = STEP.UPDATE;
				}
				break;
				
			case STEP.UPDATE:
				camera.transform.position = cam_pos;

				BossCameraManager.Get().SetLookAt(look_at, false);
				// Timer also advances at the top of Update, so in this step it gains two frame
				// times per frame and passes 0.2 after about 0.1 s.
				timer += Time.deltaTime;
				if (timer > 0.2f)
				{
					step = STEP.END;
					is_finish = true;
				}
				break;
				
			case STEP.END:
				break;
			}
		}

		/// <summary>
		/// Resets the sequence for a new firing ship and target; the registered missile list is
		/// kept.
		/// </summary>
		public void Start(GameObject ship_obj, GameObject target_ship)
		{
			this.ship_obj = ship_obj;
			target = target_ship;

			timer = 0f;
			step = STEP.INIT;
		}

		public void RegistUpperMissile(GameObject obj)
		{
			upper_missile.Add(obj);
		}
	}
}
