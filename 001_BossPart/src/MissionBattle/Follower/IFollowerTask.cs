namespace MissionBattle.Follower
{
	/// <summary>
	/// One step of the follower battle, queued on FollowerEvent.FollowerEventQueue and run by
	/// FollowerManager when it drains the queue.
	/// </summary>
	public interface IFollowerTask
	{
		void execute();
	}
}
