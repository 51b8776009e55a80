/*
 * Switches the battle between the follower and boss parts. Each change sets the two flags to
 * opposite values, swaps the main UI, updates the cooldown gauge and swaps which scene objects are
 * active. It also toggles the camera collider through MissionBattleManager. A change to the boss
 * part also resets rush effects, starts an alpha animation on fbsi and notifies
 * MissionAutoManager.
 */
using UnityEngine;
using System.Collections.Generic;
using MissionBattle.Follower;
using MissionBattle.UI;

namespace MissionBattle {
	public class PartChanger : MonoBehaviour {

		bool isFollwer;
		bool isBoss;

		[SerializeField] MissionBattleMainViewController mb_mv_vc; 
		[SerializeField] MissionBattleCharaIconViewController mb_ci_vc;

		[SerializeField] List<GameObject> scene_obj_follower_list = new List<GameObject>();	//Followerパートで必要なオブジェクトたち
		[SerializeField] List<GameObject> scene_obj_boss_list = new List<GameObject>();  //Bossパートで必要なオブジェクトたち

		public bool IsFollwer {
			get{ return isFollwer; }
		}

		public bool IsBoss {
			get{ return isBoss; }
		}
		
		// フォロワーパートに変わるよー
		public void ChangeFollower() {
			isFollwer = true;
			isBoss = false;
			mb_mv_vc.ChangeFollowerUI();
			mb_ci_vc.ResetCooldownGauge();
			// Deactivating the old list before activating the new one means an object in both
			// lists ends up active.
			Change(scene_obj_boss_list, false);
			Change(scene_obj_follower_list, true);
			// The camera collider is off during the follower part and on during the boss part.
			MissionBattleManager.Instance.CameraColliderEnable(false);
		}

		// ボスパートに変わるよー
		public void ChangeBoss() {
			// The rush and player managers may not exist, so each is null-checked before use.
			if(FollowerRushModeManager.Instance != null){
				FollowerRushModeManager.Instance.ResetRushEffect();
			}

			isFollwer = false;
			isBoss = true;
            mb_mv_vc.ChangeBossUI();
			mb_ci_vc.SetFullCooldownGauge();
			Change(scene_obj_follower_list, false);
			Change(scene_obj_boss_list, true);
			MissionBattleManager.Instance.CameraColliderEnable(true);
			if(FollowerPlayerManager.Instance != null && FollowerPlayerManager.Instance.fbsi != null) {
				FollowerPlayerManager.Instance.fbsi.SetAlphaAnimation(0f, 3f);
			}
			MissionAutoManager.OnPartChanged();//もしもオートだったらパーツ変更後のなにかしらを実行
		}

		private void Change(List<GameObject> obj_list, bool flg) {
			obj_list.Each((GameObject obj, int i)=>{
				obj.SetActive(flg);
			});
		}

	}
}
