/*
 * Builds the player's ship for the follower battle. It loads the ship prefab from the mission
 * model's parts, attaches a FollowerPlayerShipControl, and sets the ship's stats from the model's
 * HP and attack values. InitComplete is the flag the follower battle manager polls before starting
 * the battle.
 */
using UnityEngine;
using System.Collections;
using MissionBattle.Follower;

namespace MissionBattle
{
	/// <summary>
	/// Follower player manager.
	/// </summary>
	public class FollowerPlayerManager : BaseSingleton<FollowerPlayerManager>
	{
		// FollowerBattleShipInfo.
		public FollowerBattleShipInfo fbsi;
		// FollowerPlayerShipControl.
		public FollowerPlayerShipControl shipCtrl;
		// LoadShipManager.
		[SerializeField]
		private LoadShipManager loadShip;
		// Init Complete.
		public bool InitComplete;
	
		public IEnumerator Init()
		{
			// Reset at the start so a poller cannot see the flag from an earlier run.
			InitComplete = false;
			MissionBattleWork missionBattleWork = BaseSingleton<MissionBattleWork>.Instance;
		
			// プレイヤーの現在HPはmodel.hpを参照。
			InitLoadShipManager(missionBattleWork.Model.my_ship_parts);
		
			if(fbsi == null || fbsi.obj_ship == null){
				DebugUtils.LogError("player ship is null.");
				// If no ship was loaded, the coroutine stops here and InitComplete stays false.
				yield break;
			}
		
			shipCtrl = fbsi.obj_ship.AddComponent<FollowerPlayerShipControl>();
			// The ship is set up as index 0, which is the index the ship control treats as the
			// player for missiles.
			shipCtrl.Init(0, fbsi, 0, 1.5f);
			
			// The model's HP is used both as the current HP and as the maximum HP.
			fbsi.InitShipStatus(missionBattleWork.Model.hp, missionBattleWork.Model.hp, missionBattleWork.Model.atatck, 0, BaseBattleShipInfo.DEFENSE_TYPE.ALL, Element.ELEMENT.GREEN);
			
			InitComplete = true;
			yield return null;
		}
		
		/// <summary>
		/// Inits the load ship manager.
		/// </summary>
		/// <param name="parts">Parts.</param>
		private void InitLoadShipManager(CommonShipData parts){
			parts.UpdateBattleShipInfo(loadShip);

			GameObject prefab = loadShip.LoadPrefab(AttackObject.PLAYER_SHIP_LAYER);
			if(prefab == null){
				// With no prefab, fbsi is not assigned here, and Init's null check handles that
				// case.
				return;
			}

			prefab.transform.parent = loadShip.gameObject.transform;
			prefab.transform.localPosition = Vector3.zero;
			
			// Rigidbodyを無効にする
			prefab.GetComponent<Rigidbody>().useGravity = false;
			
			// FollowerBattleShipInfo 取得
			fbsi = loadShip.shipInfo;
		}
		
		private void OnDestroy(){
			loadShip = null;
			fbsi = null;
			
			BaseSingleton<FollowerPlayerManager>.instance = null;
		}
	}
}
