/*
 * A follower task that starts a normal rush. The constructor caches the rush manager and the
 * character icon view controller, so both must already exist. execute starts the rush, registers
 * the icon event and sets rushComplete to remove it. SendEvent queues the task in the follower
 * part; otherwise it starts boss fever.
 */
using MissionBattle.Follower;
using BossPart;
using MissionBattle.UI;

namespace MissionBattle.Player { 
	public class Rush : IFollowerTask {
		private readonly FollowerRushModeManager rushManager;
		private readonly MissionBattleCharaIconViewController charaIconViewController;

		public Rush() {
			rushManager = BaseSingleton<FollowerRushModeManager>.Instance;
			MissionBattleFrameViewController battleFrameViewController = MissionBattleManager.Instance.mission_battle_frame_view_controller;
			charaIconViewController = battleFrameViewController.mb_ci_vc;
		}

		public void execute() {
			rushManager.StartRush();
			charaIconViewController.RegisterRushEvent();
			// Assignment replaces any earlier rushComplete callback.
			rushManager.rushComplete = charaIconViewController.RemoveRushEvent;
		}

		public void SendEvent() {
			if(MissionBattleManager.Instance.IsFollwer) {
				FollowerEvent.FollowerEventQueue.Enqueue(this);
			}
			else {
				BossFeverGauge.Instance.SetFeverStart();
				
			}
		}
	}
}
