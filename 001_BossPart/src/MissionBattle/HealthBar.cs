/*
 * Drives an HP gauge made of two fill sprites. hpMain follows the current HP quickly, and hpDamage
 * trails behind after a delay to show recent damage. Init sets the values and the element color,
 * SetHp only records a new value, and Update compares it each frame with the last value shown,
 * starting LeanTween animations. When HP is recovered, both fills rise together.
 */
using MissionBattle;
using UnityEngine;

namespace MissionBattle
{
    /// <summary>
    /// HealthBar用Script
    /// 背景のハゲの部分とHPバーの赤いゲージが増減する
    /// </summary>
    public class HealthBar : MonoBehaviour
    {
        //カラーチェンジでGCアロケーションが増加してしまうので、static readonlyで事前計算
        private static readonly Color colorRed = new Color(1.0f, 0.333333343f, 0.627451003f);
        private static readonly Color colorGreen = new Color(0.0f, 1.0f, 0.196078435f);
        private static readonly Color colorBlue = new Color(0.0f, 0.686274529f, 1.0f);
        [SerializeField] private UISprite hpMain;
        [SerializeField] private UISprite hpDamage;
        [SerializeField] private UISprite hpGaugeOutline;
        [SerializeField] private Animator damageAnim;

        private float nowHp;
        private float maxHp;
        /// <summary>
        /// mainHp is the last value the main gauge was sent to. It starts at 0, so the first Update
        /// after Init with positive HP plays the recovery animation up from empty.
        /// </summary>
        private float mainHp;
        private float damageHp;
        /// <summary>
        /// Id of the pending damage tween. It is 0 until the first hit.
        /// </summary>
        private int prevTweenId;

        private void Update()
        {
            CheckEnemyHp();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(long nowHp, long maxHp, Element.ELEMENT element)
        {
            this.nowHp = nowHp;
            this.maxHp = maxHp;
            float value = (float)nowHp / maxHp;
            hpMain.fillAmount = value;
            // The Animator on this object replaces whatever was assigned in the serialized field.
            damageAnim = gameObject.GetComponent<Animator>();
            hpMain.spriteName = "gauge_skill";
            switch (element)
            {
                case Element.ELEMENT.RED:
                    hpMain.color = colorRed;
                    break;
                case Element.ELEMENT.GREEN:
                    hpMain.color = colorGreen;
                    break;
                case Element.ELEMENT.BLUE:
                    hpMain.color = colorBlue;
                    break;
                default:
                    hpMain.color = colorRed;
                    break;
            }
            hpGaugeOutline.color = Color.white;
        }

        /// <summary>
        /// HPバーの状態を更新
        /// </summary>
        private void CheckEnemyHp()
        {
            if (mainHp > nowHp)
            {
                // On damage, the main gauge drops over 0.2 seconds. The pending trailing tween is
                // cancelled, and a new one starts from the current damageHp after 0.8 seconds, so
                // repeated hits restart the trail instead of stacking.
                LeanTween.value(gameObject, OnUpdateHpMainGauge, mainHp, nowHp, 0.2f);
                if (prevTweenId != 0)
                {
                    LeanTween.cancel(gameObject, prevTweenId);
                }
                LTDescr tweenDescr = LeanTween.value(gameObject, OnUpdateHpDamageGauge, damageHp, nowHp, 0.3f);
                tweenDescr.setDelay(0.8f);
                prevTweenId = tweenDescr.id;
                // The damage animation stays on until the trailing gauge reaches nowHp.
                damageAnim.enabled = true;
                mainHp = nowHp;
            }
            else if (mainHp < nowHp)
            {
                // On recovery, both fills rise over 0.3 seconds and damageHp jumps straight to the
                // target.
                LeanTween.value(gameObject, OnUpdateHpGaugeRecover, mainHp, nowHp, 0.3f);
                damageAnim.enabled = false;
                mainHp = nowHp;
                damageHp = nowHp;
            }
        }

        /// <summary>
        /// メインのHPゲージを再生
        /// </summary>
        /// <param name="newvalue"></param>
        private void OnUpdateHpMainGauge(float newvalue)
        {
            float ratio = newvalue / maxHp;
            hpMain.fillAmount = ratio;
        }

        /// <summary>
        /// ダメージゲージの再生
        /// </summary>
        /// <param name="newvalue"></param>
        private void OnUpdateHpDamageGauge(float newvalue)
        {
            damageHp = newvalue;
            float ratio = newvalue / maxHp;
            hpDamage.fillAmount = ratio;
            // The damage animation is switched off once the trailing value reaches the current HP.
            if (newvalue == nowHp)
            {
                damageAnim.enabled = false;
            }
        }

        /// <summary>
        /// HPが回復した場合のゲージ再生
        /// </summary>
        /// <param name="newvalue"></param>
        private void OnUpdateHpGaugeRecover(float newvalue)
        {
            float ratio = newvalue / maxHp;
            hpMain.fillAmount = ratio;
            hpDamage.fillAmount = ratio;
        }

        private void SetHealthBarSize(float resize)
        {
            gameObject.transform.localScale = new Vector3(resize, resize, resize);
        }

        public void SetHp(long hp)
        {
            // Only records the value. The gauge reacts on the next Update.
            nowHp = hp;
        }

        public void SetMaxHp(long hp)
        {
            // Affects only fill ratios calculated after this call.
            maxHp = hp;
        }
    }

}
