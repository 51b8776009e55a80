/*
 * Shared base for follower camera effects. Init takes the player ship from the player manager
 * singleton, caches its control and clears IsFinish, and it must run before the default position
 * helpers. Those helpers place the camera one ship height above and one ship depth behind,
 * measured from the origin or from the ship's collision centre. OnDestroy drops every reference
 * and clears the inherited instance field.
 */
using UnityEngine;

namespace MissionBattle.Follower
{
	public class FollowerCameraEffectBase : BaseSingleton<FollowerCameraEffectBase>
	{
		
		public bool IsFinish{ get; protected set; }
		[SerializeField]
		protected GameObject mainCamera;
		[SerializeField]
		protected GameObject subCamera;
		
		protected GameObject playerShip;
		protected FollowerPlayerShipControl shipControl;
		public virtual void Init()
		{
			playerShip = BaseSingleton<FollowerPlayerManager>.Instance.shipCtrl.shipObject;
			shipControl = playerShip.GetComponent<FollowerPlayerShipControl>();
			IsFinish = false;
		}
		
		public Vector3 GetDefaultCameraLocalPosition()
		{
			Vector3 pos = Vector3.zero;
			Vector3 size = shipControl.shipInfo.bounds.size;
			pos.y += size.y;
			pos.z -= size.z;
			return pos;
		}
		
		public Vector3 GetDefaultCameraWorldPosition()
		{
			Vector3 pos = shipControl.GetCollisionCenter();
			Vector3 size = shipControl.shipInfo.bounds.size;
			pos.y += size.y;
			pos.z -= size.z;
			return pos;
		}
		
		protected virtual void OnDestroy()
		{
			mainCamera = null;
			subCamera = null;
			playerShip = null;
			shipControl = null;
			instance = null;
		}
	}
}
