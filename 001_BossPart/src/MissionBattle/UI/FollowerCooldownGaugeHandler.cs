/*
 * Animates a cooldown gauge sprite from empty towards a capped fill over completionTime seconds,
 * driven by Unity's per-frame Update. Begin resets the gauge and restarts it, optionally with a
 * target ratio at which filling halts early. Without a target it runs to the end, marks isComplete
 * and raises Complete once. Stop and isFinish work together so a restart only takes effect after
 * Update has seen the stopped state, and SetEmpty freezes the gauge.
 */
namespace MissionBattle.UI
{
    using UnityEngine;

    /// <summary>
    /// 護衛ゲージ
    /// </summary>
    public class FollowerCooldownGaugeHandler : MonoBehaviour
    {
        /// <summary>
        /// ゲージのスプライト.
        /// </summary>
        public UISprite spriteGaugeCooldown = null;

        /// <summary>
        /// 現在の経過時間.
        /// </summary>
        private float currentTime = 0.0f;

        /// <summary>
        /// ゲージが満タンになるまでの時間.
        /// </summary>
        private float completionTime = 1.5f;

        /// <summary>
        /// 満タンの時のゲージ量.
        /// </summary>
        public float maxValueCooldownGauge = 0.5f;

        /// <summary>
        /// ゲージがたまり切ったフラグ.
        /// </summary>
        public bool isComplete = false;

        /// <summary>
        /// ストップしているフラグ.
        /// </summary>
        private bool isStop = true;

        /// <summary>
        /// 中断ができるフラグ.
        /// </summary>
        private bool isFinish = true;

        /// <summary>
        /// 空フラグ
        /// </summary>
        public bool isEmpty = false;

        /// <summary>
        /// 目標のバー量
        /// </summary>
        private float targetValue = float.MaxValue;


        /// <summary>
        /// 完了時のデリゲート.
        /// </summary>
        public delegate void CompleteDelegate();

        /// <summary>
        /// 完了時のイベント.
        /// </summary>
        public event CompleteDelegate Complete;

        /// <summary>
        /// 初期化ロジック.
        /// </summary>
        public void Init()
        {
            this.spriteGaugeCooldown.color = Color.white;

            Begin();
        }

        /// <summary>
        /// リセット.
        /// </summary>
        public void Reset()
        {
            this.currentTime = 0.0f;
            this.isComplete = false;

            // isStop and targetValue are left as they are, so Reset alone neither starts nor stops
            // the gauge.
            this.spriteGaugeCooldown.fillAmount = 0.0f;
        }

        /// <summary>
        /// 空にセット
        /// </summary>
        public void SetEmpty()
        {
            // isEmpty makes Update return before any other check, so the gauge stops advancing and
            // isFinish is no longer updated.
            this.isEmpty = true;
        }

        public void SetColor(Color col)
        {
            this.spriteGaugeCooldown.color = col;
        }

        /// <summary>
        /// 開始.
        /// </summary>
        public void Begin()
        {
            Reset();

            // isFinish is true only before the first run or after an Update frame has run while
            // stopped. So a Begin right after Stop in the same frame resets the gauge but leaves
            // it stopped.
            if (this.isFinish)
            {
                this.isStop = false;
            }
        }

        /// <summary>
        /// 満タンまで回復
        /// </summary>
        public void SetFull()
        {
            // Uses maxValueCooldownGauge (0.5 by default) as the target for percent. With the
            // defaults, filling halts once 0.75 s of the 1.5 s run have passed, and the fill is
            // then set to the full cap.
            this.Begin(this.maxValueCooldownGauge);
        }

        /// <summary>
        /// 目標値まで回復(100%=1.0f)
        /// </summary>
        /// <param name="ratio">投入量</param>
        public void Begin(float ratio)
        {
            // The target is set before Begin, which does not touch it. ratio is compared with
            // elapsed time over completionTime, not with the displayed fill; for example, 0.4 with
            // 1.5 s halts after 0.6 s.
            this.targetValue = ratio;
            this.Begin();
        }

        /// <summary>
        /// 中断.
        /// </summary>
        public void Stop()
        {
            // Takes effect on the next Update, which also sets isFinish so Begin can restart
            // afterwards.
            this.isStop = true;
        }

        /// <summary>
        /// 更新処理.
        /// </summary>
        private void Update()
        {
            if (this.isEmpty)
            {
                return;
            }

            if (this.isStop)
            {
                this.isFinish = true;
                return;
            }

            // Marks the gauge as running, which keeps Begin from clearing isStop until a stop has
            // been observed.
            this.isFinish = false;

            this.UpdateCoolGauge();
        }

        /// <summary>
        /// クールダウンゲージを更新します.
        /// </summary>
        private void UpdateCoolGauge()
        {
            // Once complete, the gauge holds its last fill until Begin resets it and clears
            // isComplete.
            if (this.isComplete) {
                return;
            }

            this.currentTime += Time.deltaTime;

            // Fraction of completionTime elapsed, clamped to 0..1; for example, 0.9 s of 1.5 s
            // gives 0.6.
            var percent = Mathf.Clamp01(this.currentTime / this.completionTime);
            
            //目標値を通り過ぎた
            if (percent >= this.targetValue)
            {
                // Reaching a target snaps the fill to the full cap rather than to the target
                // ratio. It then clears the target and stops, without setting isComplete or
                // raising Complete.
                percent = 1.0f;
                this.targetValue = float.MaxValue;
                this.isStop = true;  //ストップ状態
            }
            else if (percent >= 1.0f)
            {
                // Reached only with no target set (targetValue is float.MaxValue), and Complete
                // fires once because isComplete blocks later updates. The fill is percent times
                // maxValueCooldownGauge, so the default cap shows at most 0.5 of the sprite.
                isComplete = true;
                percent = 1.0f;
                if (this.Complete != null)
                {
                    this.Complete();
                }
            }

            //強制キャップ(ゲージの最大)
            this.spriteGaugeCooldown.fillAmount = percent * this.maxValueCooldownGauge;
        }
    }
}
