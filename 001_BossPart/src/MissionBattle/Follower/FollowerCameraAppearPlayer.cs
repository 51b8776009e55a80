/*
 * Plays a player-ship entrance. Init places the camera ahead of the ship at a random diagonal
 * offset, and Update then steps through a sound, a fixed-camera shot that ends once the ship has
 * passed, a second sound, and a one-second camera move that fades the ship out. Each sound step
 * lasts one frame, and IsFinish is set once the END step is reached.
 */
using UnityEngine;

namespace MissionBattle.Follower
{
	public class FollowerCameraAppearPlayer : FollowerCameraEffectBase
	{
		private enum STEP
		{
			INIT,
			SE_BEFORE_SHIP_IN,
			SHIP_IN,
			SE_BEFORE_CAMERA_IN,
			CAMERA_IN,
			END,
		}
		private STEP step;
		private Vector3 cameraWorldPosition;
		private float shipLength;
		private MissionCameraManager cameraManager;
		private float cameraMoveTime;
		private float totalTime;
		
		void Update()
		{
			switch(step)
			{
			// INIT waits until Init() moves the step on.
			case STEP.INIT:
				break;
			case STEP.SE_BEFORE_SHIP_IN:
				SoundManager.PlaySound("se_wind_righttoleft", false);
				step = STEP.SHIP_IN;
				break;
			case STEP.SHIP_IN:
				if(UpdateShipIn())
				{
					UpdateCameraInInit();
					step = STEP.SE_BEFORE_CAMERA_IN;
				}
				break;
			case STEP.SE_BEFORE_CAMERA_IN:
				SoundManager.PlaySound("se_wind_front", false);
				step = STEP.CAMERA_IN;
				break;
			case STEP.CAMERA_IN:
				if(UpdateCameraIn(true))
				{
					step = STEP.END;
				}
				break;
			case STEP.END:
				IsFinish = true;
				break;
			}
		}
		
		public override void Init()
		{
			base.Init();
			cameraManager = MissionCameraManager.Get();
			Vector3 pos = playerShip.transform.localPosition;
			FollowerPlayerShipControl ctrl = playerShip.GetComponent<FollowerPlayerShipControl>();
			CapsuleCollider cap = ctrl.shipInfo.hit_obj.GetComponent<CapsuleCollider>();
			Vector3 center = ctrl.shipInfo.bounds.center;
			shipControl = ctrl;
			// Full ship length is the capsule height plus both radii, so height 4 and radius 1
			// give 6.
			shipLength = cap.height + cap.radius * 2;
			Vector3 cameraTemp = pos + center;
			if (Random.Range(0, 2) == 0) {
				cameraTemp.x += cap.radius * 2;
			}
			else {
				cameraTemp.x -= cap.radius * 2;
			}
			if (Random.Range(0, 2) == 0) {
				cameraTemp.y += cap.radius * 2;
			}
			else {
				cameraTemp.y -= cap.radius * 2;
			}
			// The camera sits two ship lengths ahead along local z, so the ship flies past it.
			cameraTemp.z += shipLength * 2;
			mainCamera.transform.localPosition = cameraTemp;
			mainCamera.transform.LookAt(pos + center);
			cameraWorldPosition = mainCamera.transform.position;
			step = STEP.SE_BEFORE_SHIP_IN;
		}
		
		private bool UpdateShipIn()
		{
			mainCamera.transform.position = cameraWorldPosition;
			
			Vector3 lookAtPos = shipControl.GetCollisionCenter();
			cameraManager.SetLookAt(MissionCameraManager.DIRECTION.FIX, lookAtPos, true);
			
			bool isEnd = false;
			Vector3 diff = lookAtPos - mainCamera.transform.position;
			// Ends when the camera lies behind the ship along its forward direction and more than
			// two ship lengths away.
			if(Vector3.Dot(playerShip.transform.forward, diff) > 0 && diff.magnitude > shipLength * 2)
			{
				isEnd = true;
			}
			return isEnd;
		}
		private void UpdateCameraInInit()
		{
			cameraMoveTime = 0;
			totalTime = 0;
			// The timers are reset first so the move starts at its from-position, and this first
			// frame sets the look target without smoothing.
			UpdateCameraIn(false);
		}
		private bool UpdateCameraIn(bool is_smooth)
		{
			Vector3 pos = playerShip.transform.position + shipControl.shipInfo.bounds.center;
			Vector3 fromPos = pos;
			Vector3 size = shipControl.shipInfo.bounds.size;
			fromPos.y += size.y;
			fromPos.z -= size.z;
			Vector3 toPos = pos;
			toPos.y += size.y * 0.5f;
			Vector3 lookAtPos = pos;
			lookAtPos.y += size.y * 0.5f;
			lookAtPos.z += size.z;
			const float MaxCameraMoveTime = 1f;
			totalTime += Time.deltaTime;
			cameraMoveTime += Time.deltaTime;
			if(cameraMoveTime >= MaxCameraMoveTime)
			{
				cameraMoveTime = MaxCameraMoveTime;
			}
			float lerpTime = cameraMoveTime / MaxCameraMoveTime;
			// The camera moves from one ship height above and one ship depth behind the bounds
			// centre down to half height at the centre, while the look target slides from the
			// centre to one depth ahead.
			Vector3 cameraPos = (toPos - fromPos) * lerpTime + fromPos;
			Vector3 look = (lookAtPos - pos) * lerpTime + pos;
			mainCamera.transform.position = cameraPos;
			cameraManager.SetLookAt(MissionCameraManager.DIRECTION.FIX, look, is_smooth);
			
			bool isEnd = false;
			float alpha = 1f;
			if(lerpTime > 0.5f)
			{
				// Alpha stays 1 for the first half and then falls linearly, so lerpTime 0.75 gives
				// 0.5; the clamped end forces 0 and finishes.
				alpha = 1f - ((lerpTime - 0.5f) / 0.5f);
				if(cameraMoveTime == MaxCameraMoveTime)
				{
					alpha = 0f;
					isEnd = true;
				}
				shipControl.SetAlpha(alpha, 0f);
			}
			
			return isEnd;
		}
		protected override void OnDestroy ()
		{
			cameraManager = null;
			base.OnDestroy();
		}
	}
}
