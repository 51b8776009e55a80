/*
 * Queued task that switches the cooldown-gauge character icons on or off. The frame view
 * controller is captured at construction; AddTask puts the task on FollowerEvent's queue, and the
 * toggle happens when that queue calls execute.
 */
using MissionBattle.UI;

namespace MissionBattle.Follower.Player
{
	public class EnablePlayerAttack : IFollowerTask
	{
		private MissionBattleFrameViewController missionBattleFrameViewController;
		private bool mActive;

		public EnablePlayerAttack( bool active )
		{
			missionBattleFrameViewController = BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller;
			mActive = active;
		}

		public void execute()
		{
			missionBattleFrameViewController.SwitchCooldownGaugeCharaIconActive( mActive );
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
}
