/*
 * Holds two camera sequences built on BossCameraEffectBase, each a step machine driven from Update
 * that sets is_finish once it reaches END. BossCameraPhaseChange puts the main camera at a random
 * diagonal spot ahead of the player ship and holds it there while the ship passes or until a
 * full-screen tap. Unless the sequence is limited to the ship pass, it then sweeps the camera over
 * the ship while fading the ship out. BossCameraPlayerDead plays the same pass on the sub camera,
 * breaks the ship and scatters smoke once its HP is zero. Both record NowHP in Start and write it
 * back at END.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart
{
	public class BossCameraPhaseChange : BossCameraEffectBase
	{
		enum STEP
		{
			INIT,
			SE_BEFORE_SHIP_IN,
			SHIP_IN,
			SE_BEFORE_CAMERA_IN,
			CAMERA_IN,
			END,
		}
		STEP step;

		Vector3 world_camera_pos;
		float ship_length;
		float break_parts_timer;
		/// <summary>
		/// Start overwrites this with the ship's current HP; the pass never lets now_hp fall below
		/// it.
		/// </summary>
		long target_hp = 10;
		long save_now_hp;
		float now_hp;

		bool is_ship_in_only;

		BossQuestCameraManager m_pQuestCameraMng;
		BossQuestBattleManager m_pBattleMng;

		// 以下カメラのinに使用
		float camera_move_time;
		float total_time;

		protected override void Start()
		{
			m_pQuestCameraMng = BossQuestCameraManager.Instance;
			m_pBattleMng = BossQuestBattleManager.Instance;

			Vector3 player_ship_pos = player_ship.transform.localPosition;
			BossShipControl ship_ctrl = player_ship.GetComponent<BossShipControl>();
			m_pShipCtrl = ship_ctrl;

			// The capsule size gives the camera offset and ship length, and the bounds centre
			// lifts the start and look point from the ship's pivot to its body.
			CapsuleCollider pCapsuleCollider		= ship_ctrl.battle_ship_info.GetCapsuleCollider();
			ship_ctrl.battle_ship_info.CalcBounds();
			Vector3		   ship_collision_offset	= ship_ctrl.battle_ship_info.bounds.center;/// キャラの中心

			ship_ctrl.SetAlpha(1f, 0);
			save_now_hp = ship_ctrl.NowHP;
			now_hp = ship_ctrl.NowHP;
			target_hp = ship_ctrl.NowHP;

			// Ship length is the capsule height plus both end caps, e.g. height 4 and radius 1
			// give 6.
			ship_length = pCapsuleCollider.height + (pCapsuleCollider.radius * 2);

			Vector3 source = player_ship_pos + ship_collision_offset;

			// Each axis is flipped by a coin toss, so the camera lands on one of four diagonal
			// corners; with radius 1 and length 6 the offset is (±2, ±2, +12) from the ship
			// centre.
			if( Random.Range(0,2) == 0 )
			{
				source.x += pCapsuleCollider.radius * 2;
			}
			else
			{
				source.x -= pCapsuleCollider.radius * 2;
			}
			
			if( Random.Range(0,2) == 0 )
			{
				source.y += pCapsuleCollider.radius * 2;
			}
			else
			{
				source.y -= pCapsuleCollider.radius * 2;
			}

			source.z += ship_length * 2;

			main_camera.transform.localPosition = source;
			main_camera.transform.LookAt( player_ship_pos + ship_collision_offset );
			// The world position is kept so UpdateShipIn can pin the camera to it every frame
			// while the ship moves.
			world_camera_pos = main_camera.transform.position;

			m_pBattleMng.TapFullScreenEnable(true);
	
			step = STEP.SE_BEFORE_SHIP_IN;
			break_parts_timer = 0;
		}

		bool UpdateShipIn()
		{
			main_camera.transform.position = world_camera_pos;

			Vector3 ship_coliision_center	= m_pShipCtrl.GetCollisionCenter();
			m_pQuestCameraMng.SetLookAt( BossQuestCameraManager.DIRECTION.FIX, ship_coliision_center, true);

			bool	 is_skip = false;///< 船自体の移動が終わるか、またはTapが入ったらスキップ

			Vector3	rDistance			= ship_coliision_center - main_camera.transform.position;
			// rDistance points from camera to ship, so a positive dot with the ship's forward
			// means the ship is past the camera and heading away; it must also be more than two
			// ship lengths off.
			if( (Vector3.Dot( player_ship.transform.forward, rDistance ) > 0) && (rDistance.magnitude > ship_length * 2) ) {
				is_skip = true;
			}
			if( m_pBattleMng.IsTapFullScreen ) {
				is_skip = true;
			}

			if( is_skip ){
				m_pBattleMng.TapFullScreenEnable(false);
			}

			// Drains a fifth of MaxHP per second, truncated each frame: MaxHP 1000 at 0.02 s takes
			// 4, but MaxHP 100 at 0.016 s takes 0.
			now_hp -= (int)((float)(m_pShipCtrl.MaxHP)/5.0f * Time.deltaTime);
			if( now_hp <= target_hp )
			{
				now_hp = target_hp;				
			}

			m_pShipCtrl.NowHP = (int)now_hp;

			break_parts_timer += Time.deltaTime;
		
			return is_skip;
		}

		void UpdateCameraInInit()
		{
			// Resets both timers and runs one unsmoothed frame so the camera snaps to the sweep's
			// start pose; that frame already adds its deltaTime.
			camera_move_time = 0;
			total_time = 0;

			UpdateCameraIn(false);
		}

		bool UpdateCameraIn(bool is_smooth)
		{
			// Bounds are recomputed every frame so the path follows the ship as it moves.
			m_pShipCtrl.battle_ship_info.CalcBounds();
			Vector3 center = m_pShipCtrl.battle_ship_info.bounds.center;

			Vector3 source = center;			
			Vector3 box_size = m_pShipCtrl.battle_ship_info.bounds.size;
			// The camera starts one bounds height above and one depth behind the centre, then
			// moves to half a height above it while the look point slides from the centre to one
			// depth ahead.
			source.y += box_size.y;
			source.z -= box_size.z;

			Vector3 to = center;
			to.y += (m_pShipCtrl.battle_ship_info.bounds.size.y * 0.5f);

			Vector3 to2 = center;
			to2.y += box_size.y * 0.5f;
			to2.z += box_size.z;

			// 戦艦を見ながら回転してくる
			float MOVE_TIME = 1.0f;
			
			total_time += Time.deltaTime;
			camera_move_time += Time.deltaTime;
			
			if( camera_move_time >= MOVE_TIME )
			{
				camera_move_time = MOVE_TIME;
			}
			
			float normalized_time = camera_move_time / MOVE_TIME;

			Vector3 next_pos = ( to - source ) * normalized_time + source;
			Vector3 lookat = ( to2 - center ) * normalized_time + center;
			main_camera.transform.position = next_pos;

			m_pQuestCameraMng.SetLookAt( BossQuestCameraManager.DIRECTION.FIX, lookat, is_smooth);

			bool is_finished	= false;
			float alpha = 1.0f;
			// The ship stays opaque for the first half, then fades linearly, e.g. normalized 0.75
			// gives alpha 0.5.
			if( normalized_time > 0.5f )
			{
				alpha = 1.0f - ( (normalized_time-0.5f) / 0.5f );

				// The exact comparison holds because camera_move_time is assigned MOVE_TIME itself
				// when clamped.
				if( camera_move_time == MOVE_TIME )
				{
					alpha = 0;
					is_finished = true;
				}

				m_pShipCtrl.SetAlpha( alpha, 0 );
			}

			return is_finished;
		}

		void Update()
		{
			switch( this.step)
			{
			case STEP.INIT:

				break;
			// Each sound step plays its sound on one frame only and moves on.
			case STEP.SE_BEFORE_SHIP_IN:
				SoundManager.PlaySound( "se_wind_lefttoright", false );
				step = STEP.SHIP_IN;		
				break;
			case STEP.SHIP_IN:
				if( UpdateShipIn() )
				{
					// SetShipInOnly(true) ends the sequence after the pass and skips the sweep and
					// fade.
					if( is_ship_in_only )
					{
						step = STEP.END;
					}
					else
					{
						UpdateCameraInInit();
						step = STEP.SE_BEFORE_CAMERA_IN;
					}
				}
				break;
			case STEP.SE_BEFORE_CAMERA_IN:
				SoundManager.PlaySound( "se_wind_front", false );
				step = STEP.CAMERA_IN;		
				break;
			case STEP.CAMERA_IN:
				if( UpdateCameraIn(true) )
				{
					step = STEP.END;
				}
				break;
			// END stays active, so the HP restore and is_finish are repeated every frame after the
			// sequence ends.
			case STEP.END:
				BossShipControl ship_ctrl = player_ship.GetComponent<BossShipControl>();
				ship_ctrl.NowHP = save_now_hp;

				is_finish = true;
				break;
			}
		}

		public void SetShipInOnly( bool flag )
		{
			is_ship_in_only = flag;
		}
	}

	public class BossCameraPlayerDead : BossCameraEffectBase
	{
		enum STEP
		{
			INIT,
			SHIP_IN,
			CAMERA_IN,
			END,
		}
		STEP step;
		
		Vector3 world_camera_pos;
		float ship_length;
		long target_hp = 10;
		long save_now_hp;
		float now_hp;
		float exp_timer;
		CameraControl sub_cam_ctrl;

		
		// 以下カメラのinに使用
		float camera_move_time;
		float total_time;

		List<GameObject> explosive_obj = new List<GameObject>();

		protected override void Start()
		{
			sub_cam_ctrl = sub_camera.GetComponent<CameraControl>();
			Vector3 player_ship_pos = player_ship.transform.localPosition;
			BossShipControl ship_ctrl = player_ship.GetComponent<BossShipControl>();
			
			CapsuleCollider pCapsuleCollider		= ship_ctrl.battle_ship_info.GetCapsuleCollider();
			ship_ctrl.battle_ship_info.CalcBounds();
			Vector3		   ship_collision_offset	= ship_ctrl.battle_ship_info.bounds.center;/// キャラの中心
			
			ship_ctrl.SetAlpha(1f, 0);
			save_now_hp = ship_ctrl.NowHP;
			now_hp = ship_ctrl.NowHP;
			target_hp = ship_ctrl.NowHP;
			
			ship_length = pCapsuleCollider.height + (pCapsuleCollider.radius * 2);
			
			// Unlike the phase change, the bounds centre is not added here, so the corner is
			// measured from the ship's pivot.
			Vector3 source = player_ship_pos;

			if( Random.Range(0,2) == 0 )
			{
				source.x += pCapsuleCollider.radius * 2;
			}
			else
			{
				source.x -= pCapsuleCollider.radius * 2;
			}
			
			if( Random.Range(0,2) == 0 )
			{
				source.y += pCapsuleCollider.radius * 2;
			}
			else
			{
				source.y -= pCapsuleCollider.radius * 2;
			}

			source.z += ship_length * 2;

			// Rendering moves to the sub camera here and is only handed back on the first END
			// frame.
			BossQuestCameraManager.Instance.ChangeSubCamera(true);
			sub_camera.transform.localPosition = source;
			sub_cam_ctrl.SetLookAt( player_ship_pos + ship_collision_offset, false );
			world_camera_pos = sub_camera.transform.position;
			
			BossQuestBattleManager.Instance.TapFullScreenEnable(true);

			step = STEP.SHIP_IN;
			exp_timer = 0;

			// se_crush is played once, with true as its second argument.
			SoundManager.PlaySound("se_crush", true );
		}

		bool UpdateShipIn()
		{
			sub_camera.transform.position = world_camera_pos;

			BossShipControl ship_ctrl = player_ship.GetComponent<BossShipControl>();
			Vector3 ship_coliision_center	= ship_ctrl.GetCollisionCenter();

			Vector3 look_at = ship_coliision_center;
			sub_camera.transform.LookAt(look_at);
			sub_cam_ctrl.SetLookAt(look_at, true);
			
			bool	 is_skip = false;///< 船自体の移動が終わるか、またはTapが入ったらスキップ			
			Vector3	rDistance			= ship_coliision_center - sub_camera.transform.position;
			if( (Vector3.Dot( player_ship.transform.forward, rDistance ) > 0) && (rDistance.magnitude > ship_length * 2) ) {
				is_skip = true;
			}
			if( BossQuestBattleManager.Instance.IsTapFullScreen ) {
				is_skip = true;
			}
			
			if( is_skip ){
				BossQuestBattleManager.Instance.TapFullScreenEnable(false);
			}
			
			now_hp -= (int)((float)(ship_ctrl.MaxHP)/5.0f * Time.deltaTime);
			if( now_hp <= target_hp )
			{
				now_hp = target_hp;				
			}
			
			ship_ctrl.NowHP = (int)now_hp;

			// BreakPin is called on every frame the HP is at or below zero, not once.
			if( now_hp <= 0 ) {
				ship_ctrl.BreakPin();
			}
			return is_skip;
		}

		void UpdateCameraInInit()
		{
			camera_move_time = 0;
			total_time = 0;
			
			UpdateCameraIn(false);
		}
		
		bool UpdateCameraIn(bool is_smooth)
		{
			BossShipControl ship_ctrl = player_ship.GetComponent<BossShipControl>();
			// The ship's world position is added to the bounds centre, and bounds are not
			// recalculated here.
			Vector3 center = player_ship.transform.position + ship_ctrl.battle_ship_info.bounds.center;

			Vector3 source = center;			
			source.y += ship_ctrl.battle_ship_info.bounds.size.y;
			source.z -= ship_ctrl.battle_ship_info.bounds.size.z;
			
			Vector3 to = center;
			to.y += (ship_ctrl.battle_ship_info.bounds.size.y * 0.5f);

			Vector3 to2 = center;
			to2.y += ship_ctrl.battle_ship_info.bounds.size.y * 0.5f;
			to2.z += ship_ctrl.battle_ship_info.bounds.size.z;
			
			// 戦艦を見ながら回転してくる
			float MOVE_TIME = 1.0f;
			
			total_time += Time.deltaTime;
			camera_move_time += Time.deltaTime;
			
			if( camera_move_time >= MOVE_TIME )
			{
				camera_move_time = MOVE_TIME;
			}
			
			float normalized_time = camera_move_time / MOVE_TIME;
			
			Vector3 next_pos = ( to - source ) * normalized_time + source;
			Vector3 lookat = ( to2 - center ) * normalized_time + center;
			sub_camera.transform.position = next_pos;
			sub_cam_ctrl.SetLookAt( lookat, is_smooth);
			
			bool is_finished	= false;
			float alpha = 1.0f;
			if( normalized_time > 0.5f )
			{
				alpha = 1.0f - ( (normalized_time-0.5f) / 0.5f );
				
				if( camera_move_time == MOVE_TIME )
				{
					alpha = 0;
					is_finished = true;
				}

				ship_ctrl.SetAlpha( alpha, 0 );
			}
			
			return is_finished;
		}

		void Update()
		{
			BossShipControl ship_ctrl = player_ship.GetComponent<BossShipControl>();
			switch( this.step)
			{
			case STEP.INIT:
				
				break;
				
			case STEP.SHIP_IN:
				// While HP is zero, a big smoke effect appears every second or so within one unit
				// on each axis of the ship, and each one is kept so OnDestroy can remove it.
				if( now_hp <= 0 )
				{
					exp_timer += Time.deltaTime;
					if( exp_timer > 1.0f )
					{
						exp_timer = 0;

						GameObject explosive = (GameObject)Object.Instantiate(BossEffectManager.Instance.prefab_explosive_smoke_big);
						explosive_obj.Add(explosive);
						Vector3 pos = player_ship.transform.position;
						pos.x += Random.Range( -1.0f, 1.0f );
						pos.y += Random.Range( -1.0f, 1.0f );
						pos.z += Random.Range( -1.0f, 1.0f );
						explosive.transform.position = pos;
					}
				}

				if( UpdateShipIn() )
				{
					step = STEP.END;
				}
				break;

			case STEP.END:
				{
					// The is_finish guard makes the camera switch back and the HP restore happen
					// once, although END runs every frame.
					if( !is_finish )
					{
						BossQuestCameraManager.Instance.ChangeSubCamera(false);
						ship_ctrl = player_ship.GetComponent<BossShipControl>();
						ship_ctrl.NowHP = save_now_hp;
					}
					
					is_finish = true;
					break;
				}
				
			}
		}

		void OnDestroy()
		{
			foreach( GameObject explosive in explosive_obj )
			{
				Destroy( explosive );
			}
			explosive_obj.Clear();
		}
	}

}
