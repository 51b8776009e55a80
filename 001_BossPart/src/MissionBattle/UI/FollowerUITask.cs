/*
 * Base for UI changes run as queued tasks. The constructor takes the battle frame view controller
 * from MissionBattleManager, SendEvent puts the task on FollowerEvent.FollowerEventQueue, and each
 * subclass's execute applies its change.
 */
using UnityEngine;
using MissionBattle.Follower;


namespace MissionBattle.UI
{
    /// <summary>
    /// UIタスクで共通となる処理を記載するための基底クラス
    /// </summary>
    public abstract class FollowerUITask : IFollowerTask
    {

        /// <summary>
        /// FEBのキャンバスバインドコンポーネント
        /// </summary>
        protected MissionBattleFrameViewController missionBattleFrameViewController;

        public FollowerUITask()
        {
            missionBattleFrameViewController = BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller;
        }

        public void SendEvent()
        {
            FollowerEvent.FollowerEventQueue.Enqueue(this);
        }

        public abstract void execute();
    }
}
