/*
 * Queued task that applies an enemy ship's attack to the player ship when the event queue runs it.
 * It subtracts the attack, plays a sound and a voice, refreshes the HP gauge, sends a chain event
 * and queues tutorial tasks. When the player dies with crystals left, the manager step goes to
 * WAIT and the callback receives the retry panel. With none left, the pin breaks, the death camera
 * starts and the follower part ends.
 */
using System;
using UnityEngine;

namespace MissionBattle.Follower.Player
{
	public class PlayerDamage : IFollowerTask
	{
        private GameObject mTargetObj;
        private FollowerShipControlBase mShipControl;
		private Action<object> mCallback = null;

        /// <summary>
        /// The shipControl argument is the attacker; its shipInfo.attack is the damage taken.
        /// </summary>
        public PlayerDamage(GameObject targetObj, FollowerEnemyShipControl shipControl, Action<object> callback)
		{
			mTargetObj = targetObj;
			mShipControl = shipControl;
			mCallback = callback;
		}

		public void execute()
		{
            DamageAction();
		}

		public void AddTask()
		{
            FollowerEvent.FollowerEventQueue.Enqueue(this);
		}

        private void DamageAction()
        {
            FollowerPlayerShipControl targetControl = mTargetObj.GetComponent<FollowerPlayerShipControl>();
            // A ship that is already dead takes no further damage, sound or events.
            if (targetControl.IsDead())
            {
                return;
            }

            // The full attack stat is applied; the NowHP setter stops HP at 0.
            long damage = mShipControl.shipInfo.attack;
            targetControl.NowHP -= damage;
            SoundManager.PlaySound("se_1047", true);
            // The death voice plays only when this hit kills and no crystals remain; a death with
            // crystals left uses the damage voice.
            if (targetControl.IsDead() && BaseSingleton<MissionBattleWork>.Instance.Model.crystal == 0)
            {
                SoundManager.StopAllVoice();
                BaseSingleton<MissionBattleManager>.Instance.OnPlayVoice(SoundManager.VoiceType.IsDead);
            }
            else
            {
                BaseSingleton<MissionBattleManager>.Instance.OnPlayVoice(SoundManager.VoiceType.Damage);
            }
            new UI.HPGaugeHandler(targetControl).SendEvent();

            new UI.ChainNumHandler(false).SendEvent();

            if (targetControl.IsDead())
            {
                PlayerIsDead(targetControl);
            }

            // In the tutorial, the player-damage step is queued until the tutorial manager's
            // IsPlayerDamage flag is set, and every hit in scene 2 also queues a TutorialNeverDie
            // task.
            if (MissionBattleManager.IsTutorial && !BaseSingleton<FollowerTutorialManager>.Instance.IsPlayerDamage)
            {
                new TutorialPlayerDamage().AddTask();
            }

            if (MissionBattleManager.IsTutorial && BaseSingleton<FollowerTutorialManager>.Instance.tutorialType == MissionBattleWork.TUTORIAL_TYPE.SCENE_2)
            {
                new TutorialNeverDie(targetControl).AddTask();
            }

        }

        private void PlayerIsDead(FollowerPlayerShipControl targetControl)
        {
            GameObject retryUI = BaseSingleton<FollowerRushModeManager>.Instance.mainPanel;
            // Live bullets are disabled and target markers hidden before either outcome.
            BaseSingleton<FollowerEnemyAttackManager>.Instance.GetAttackObjPool().DisableActiveBullet();
            BaseSingleton<FollowerEnemyManager>.Instance.SetAllMarkerActive(false);

            int crystal = BaseSingleton<MissionBattleWork>.Instance.Model.crystal;

            // クリスタルがあればはじめから
            if(crystal > 0)
            {
                // フォロワーマネジャーのときと、チュートリアルのときでステップをかえる
                if (BaseSingleton<FollowerManager>.Instance != null)
                {
                    BaseSingleton<FollowerManager>.Instance.step = FollowerManager.STEP.WAIT;
                }
                else
                {
                    BaseSingleton<FollowerTutorialManager>.Instance.step = FollowerTutorialManager.STEP.WAIT;
                }

                if (mCallback != null)
                {
                    // The callback receives the rush mode manager's mainPanel as an object.
                    mCallback(retryUI);
                }
            }
            else
            {
                targetControl.NowHP = 0;
                targetControl.BreakPin();
                BaseSingleton<FollowerCameraManager>.Instance.BeginPlayerDeadCameraWork(targetControl.gameObject);
                if (BaseSingleton<FollowerManager>.Instance != null)
                {
                    // With crystals exhausted, FollowerPartDeadEnd is called with 5.0f; when
                    // FollowerManager is null, this step is skipped.
                    BaseSingleton<FollowerManager>.Instance.FollowerPartDeadEnd(5.0f);
                }
            }
        }
	}
}
