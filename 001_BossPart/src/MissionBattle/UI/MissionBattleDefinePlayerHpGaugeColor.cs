/*
 * Recolors the HP gauge and its outline every frame by the gauge's fill amount. Four bands are
 * used: full (1 or more), above 0.5, above 0.2, and everything else. For example, 0.5 falls in the
 * third band and 0.2 in the last, because each lower bound is exclusive.
 */
using UnityEngine;

namespace MissionBattle.UI
{
    public class MissionBattleDefinePlayerHpGaugeColor : MonoBehaviour
    {
        public UISprite spriteGaugeHP;
        public UISprite spriteGaugeHPOutline;

        private Color colorHPMax = new Color(0f/255f, 150f/255f, 255f/255f);//MAX
        private Color colorHP99_51 = new Color(58f/255f, 255f/255f, 100f/255f);//99〜51
        private Color colorHP50_21 = new Color(255f/255f, 140f/255f, 0f/255f);//50〜21
        private Color colorHP20 = new Color(255f/255f, 70f/255f, 0f/255f);//20〜0

        void Update()
        {
            checkHPGauge();
        }

        public void checkHPGauge()
        {
            // The bands are checked from high to low, so each branch only has to test its lower
            // bound.
            if (spriteGaugeHP.fillAmount >= 1f)
            {
                //HP満タン
                spriteGaugeHP.color = colorHPMax;
                spriteGaugeHPOutline.color = colorHPMax;
            }
            else if (spriteGaugeHP.fillAmount < 1f && spriteGaugeHP.fillAmount > 0.5f)
            {
                //HP満タン未満最大99%から51%
                spriteGaugeHP.color = colorHP99_51;
                spriteGaugeHPOutline.color = colorHP99_51;
            }
            else if (spriteGaugeHP.fillAmount <= 0.5f && spriteGaugeHP.fillAmount > 0.2f)
            {
                //HPharf
                spriteGaugeHP.color = colorHP50_21;
                spriteGaugeHPOutline.color = colorHP50_21;
            }
            else
            {
                //HPまずい
                spriteGaugeHP.color = colorHP20;
                spriteGaugeHPOutline.color = colorHP20;
            }
        }
    }
}
