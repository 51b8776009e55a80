/*
 * Test control that updates the score, CP and gold labels each time its test button is clicked.
 */
namespace MissionBattle.UI
{
    using MissionBattle;
    using UnityEngine;

    /// <summary>
    /// ポイント表示用スクリプト
    /// </summary>
    public class MissionBattlePointTestController : MonoBehaviour
    {
        /// <summary>
        /// テスト用ポイントボタン
        /// </summary>
        public UIButton btnPointTest = null;
        
        /// <summary>
        /// スコアのラベル
        /// </summary>
        public UILabel labelScore = null;

        /// <summary>
        /// CPのラベル
        /// </summary>
        public UILabel labelCP = null;

        /// <summary>
        /// Gのラベル
        /// </summary>
        public UILabel labelG = null;

        /// <summary>
        /// テスト用のスコア増減値
        /// </summary>
        public int valueUpScore = 1000;

        /// <summary>
        /// テスト用のCP増減値
        /// </summary>
        public int valueUpCP = 100;

        /// <summary>
        /// テスト用のゴールド増減値
        /// </summary>
        public int valueUpG = 100;

        public void Init()
        {

        }

        void Update()
        {
            // Adds onClickPointTest to the button's onClick list from Update, so this runs every
            // frame.
            EventDelegate.Add(this.btnPointTest.onClick, this.onClickPointTest);
        }

        public void onClickPointTest()
        {
            // ポイントラベルをテストボタンを押したら増やす
            this.valueUpScore++;
            // Each click raises the stored value by one, not by its size, and shows it
            // zero-padded; for example, the first click shows score 1001 as 0000001001.
            this.labelScore.text = this.valueUpScore.ToString("D10");

            this.valueUpCP++;
            // CP and gold use six digits; for example, 100 becomes 101 and shows as 000101.
            this.labelCP.text = this.valueUpCP.ToString("D6");

            this.valueUpG++;
            this.labelG.text = this.valueUpG.ToString("D6");
        }
    }
}
