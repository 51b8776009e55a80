/*
 * Shows a two-digit enemy counter built from number sprites and ends the follower part when the
 * count reaches zero. SetCountEnemy and CutCountEnemy only move targetCountEnemy. Update then
 * steps nowCountEnemy one unit per frame towards it and redraws the digits through CreateDigit, so
 * the display counts up or down instead of jumping.
 */
namespace MissionBattle.UI
{
    using MissionBattle.Follower;
    using UnityEngine;

    public class FollowerEnemyInfoHandler : MonoBehaviour
    {
        /// <summary>
        /// 撃破数のラベル
        /// </summary>
        public UILabel labelCountEnemy = null;

        /// <summary>
        /// 1の位のスプライト.
        /// </summary>
        public UISprite spriteCountEnemy_01 = null;
        /// <summary>
        /// 10の位のスプライト.
        /// </summary>
        public UISprite spriteCountEnemy_10 = null;

        /// <summary>
        /// 現在の敵数
        /// </summary>
        [SerializeField]
        private int nowCountEnemy;

        /// <summary>
        /// 目標となる敵数
        /// </summary>
        [SerializeField]
        private int targetCountEnemy;

        /// <summary>
        /// スプライト名の接頭辞.
        /// </summary>
        private string prefixSpriteName = "num_chain_";

        /// <summary>
        /// 初期化ロジック.
        /// </summary>
        private void Init()
        {
            // Falls back to the zero digit sprite for either sprite whose name is unset.
            if(this.spriteCountEnemy_01.spriteName == null)
            {
                this.spriteCountEnemy_01.spriteName = this.prefixSpriteName + "0";
            }
            if(this.spriteCountEnemy_10.spriteName == null)
            {
                this.spriteCountEnemy_10.spriteName = this.prefixSpriteName + "0";
            }
        }

        void Update()
        {
            if (this.nowCountEnemy != this.targetCountEnemy)
            {
                var sub = this.targetCountEnemy - this.nowCountEnemy;
                // sub divided by its own absolute value is its sign, so the count moves by exactly
                // one each frame. For example, now 5 and target 2 give sub −3 and a step of −1,
                // reaching 2 after three frames.
                this.nowCountEnemy += sub / (int)Mathf.Sqrt(sub * sub);
                CreateDigit(this.nowCountEnemy);
            }
        }


        /// <summary>
        /// 敵数をセット
        /// </summary>
        /// <param name="countEnemy">敵数</param>
        public void SetCountEnemy(int countEnemy)
        {

            // Clear handling runs only when the target changes, so repeated calls with 0 do not
            // queue the clear task twice.
            if (this.targetCountEnemy != countEnemy)
            {

                // The target reaching zero, not the displayed count, triggers the clear, so the
                // digits may still be counting down. CutCountEnemy lowers the target without this
                // check, so reaching zero through it does not run this handling.
                if (countEnemy == 0)
                {
                    if (!MissionBattleManager.IsTutorial)
                    {
                        new FollowerPartClear().AddTask();
                    }
                    else
                    {
                        // Tutorial clears pick a task by tutorial type: a trial ends through
                        // TutorialTrialFinish, and any other type through FollowerTutorialClear.
                        if (BaseSingleton<FollowerTutorialManager>.Instance.tutorialType == MissionBattleWork.TUTORIAL_TYPE.TRIAL)
                        {
                            new TutorialTrialFinish().AddTask();
                        }
                        else
                        {
                            new FollowerTutorialClear().AddTask();
                        }
                    }

                    // Runs for both normal and tutorial clears, after the task has been added.
                    BaseSingleton<FollowerPlayerManager>.Instance.shipCtrl.PlayBundleScript("OnFollowerEnd");
                }
            }


            this.targetCountEnemy = countEnemy;
        }

        /// <summary>
        /// 敵全体を撃破
        /// </summary>
        /// <param name="cutCountEnemy">撃破数</param>
        public void CutCountEnemy(int cutCountEnemy)
        {
            this.targetCountEnemy -= cutCountEnemy;
        }

        /// <summary>
        /// 数字作成
        /// </summary>
        /// <param name="count"></param>
        public void CreateDigit(int count)
        {
            // The digit count comes from the decimal string length. For example, 7 sets tens to 0
            // and ones to 7, and 42 sets tens 4 and ones 2. Lengths above 2 fall to default and
            // leave both sprites unchanged.
            var digit = count.ToString().Length;

            switch (digit)
            {
                case 1:
                    this.spriteCountEnemy_10.spriteName = this.prefixSpriteName + "0";
                    this.spriteCountEnemy_01.spriteName = this.prefixSpriteName + count % 10;
                    break;
                case 2:
                    this.spriteCountEnemy_01.spriteName = this.prefixSpriteName + count % 10;
                    this.spriteCountEnemy_10.spriteName = this.prefixSpriteName + (count / 10) % 10;
                    break;
                default: break;
            }
        }
    }
}
