/*
 * A follower task that starts a burst rush. The constructor caches the rush manager and the
 * character icon view controller, so those singletons must exist first. execute starts the rush,
 * registers the icon event and sets rushComplete to remove it. SendEvent queues the task during
 * the follower part; otherwise it starts the boss burst.
 */
using MissionBattle.Follower;
using BossPart;
using MissionBattle.UI;

namespace MissionBattle.Player { 
	public class BurstRush : IFollowerTask {
		private readonly FollowerRushModeManager rushManager;
		private readonly MissionBattleCharaIconViewController charaIconViewController;
		
		public BurstRush() {
			rushManager = BaseSingleton<FollowerRushModeManager>.Instance;
			MissionBattleFrameViewController battleFrameViewController = MissionBattleManager.Instance.mission_battle_frame_view_controller;
			charaIconViewController = battleFrameViewController.mb_ci_vc;
		}

		public void execute() {
			rushManager.StartBurstRush();
			charaIconViewController.RegisterBurstRushEvent();
			// Assignment replaces any earlier rushComplete callback.
			rushManager.rushComplete = charaIconViewController.RemoveBurstRushEvent;
		}

		public void SendEvent() {
			if(MissionBattleManager.Instance.IsFollwer) {
				FollowerEvent.FollowerEventQueue.Enqueue(this);
			}
			else {
				BossFeverGauge.Instance.SetBurstStart();	
			}
		}
	}
}
