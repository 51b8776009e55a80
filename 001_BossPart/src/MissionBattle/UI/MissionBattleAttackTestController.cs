/*
 * Test control that, on each button click, raises the rush gauge, the burst rush gauge once rush
 * is full, and every skill gauge, each by a fixed step of 0.2.
 */
namespace MissionBattle.UI
{
    using UnityEngine;

    /// <summary>
    /// ゲージコントローラ
    /// </summary>
    public class MissionBattleAttackTestController : MonoBehaviour
    {
        /// <summary>
        /// テスト用の攻撃ボタン
        /// </summary>
        public UIButton btnAttackTest = null;

        /// <summary>
        /// ラッシュゲージのバー
        /// </summary>
        public UISprite spriteRushGaugeBar = null;

        /// <summary>
        /// バーストラッシュゲージのバー
        /// </summary>
        public UISprite spriteBurstRushGaugeBar = null;

        /// <summary>
        /// スキルゲージのバー
        /// </summary>
        public UISprite[] spriteSkillGaugeBar = null;

		void Update()
        {
            // Adds onClickAttackTest to the test button's onClick list; being in Update, this runs
            // every frame.
            EventDelegate.Add(this.btnAttackTest.onClick, this.onClickAttackTest);
        }

        public void onClickAttackTest()
        {
			// Rush comes first: the burst bar grows only on a click where the rush bar's fill is
			// exactly 1.0.
			if( this.spriteRushGaugeBar.fillAmount < 1.0f )
            {
				this.spriteRushGaugeBar.fillAmount += 0.2f;
			}
			else if(
				this.spriteRushGaugeBar.fillAmount == 1.0f &&
                this.spriteBurstRushGaugeBar.fillAmount < 1.0f)
            {
				this.spriteBurstRushGaugeBar.fillAmount += 0.2f;
			}

			// Every skill bar grows on each click, whichever rush or burst branch ran.
			for( int i = 0; i < this.spriteSkillGaugeBar.Length; i++ )
            {
				this.spriteSkillGaugeBar[i].fillAmount += 0.2f;
			}
        }
    }
}
