/*
 * Follower task run for a boss part change. It is queued with AddTask. Its execute hides every
 * enemy marker and starts the part-change camera work with the boss swap as that work's callback.
 * It then destroys the pooled enemy objects, spawns smoke and, in tutorials, may switch off the
 * scene 1 tutorial.
 */
using UnityEngine;
using MissionBattle.Follower;

namespace MissionBattle.Follower
{
	public class PartChange : IFollowerTask
	{
		private FollowerPlayerShipControl mShipControl = null;

		public PartChange (FollowerPlayerShipControl shipControl)
		{
			mShipControl = shipControl;
		}

		public void execute ()
		{
			//撃破されたボスに対するタスクは不要
			BaseSingleton<FollowerEnemyManager>.Instance.SetAllMarkerActive(false);

			// ChangeBoss is passed as the camera callback rather than called inline, so the swap
			// is tied to the camera work.
			BaseSingleton<FollowerCameraManager>.Instance.ChangeBossPartCameraWork(mShipControl, () => {
				BaseSingleton<MissionBattleManager>.Instance.part_changer.ChangeBoss();
			});

			//先に前のパーツメッシュを破壊
			BaseSingleton<FollowerEnemyManager>.Instance.FollowerEnemyPoolObjectDestroy();

			//敵機発生時にやられ時に出した煙を出す
			BossPart.BossEffectManager.Instance.CreateExlosiveSmokeSmall();
			//撃破したのがBOSSで、且つチュートリアルの場合は
			if (MissionBattleManager.IsTutorial) {
				// Outside tutorial scene 2, the scene 1 tutorial display is switched off.
				if (BaseSingleton<FollowerTutorialManager>.Instance.tutorialType != MissionBattleWork.TUTORIAL_TYPE.SCENE_2) {
					FollowerTutorialScene1.Instance.SelfActiveOff ();
				}
			}
		}

		public void AddTask ()
		{
			FollowerEvent.FollowerEventQueue.Enqueue (this);
		}
	}
}
