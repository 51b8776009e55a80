/*
 * Fills the chest counts and earned points into a result or pause window's labels. Init looks up
 * fixed child paths under the window and reads chest counts from TreasureBox, showing 0 when no
 * TreasureBox exists, and point totals from MissionScoreBoard.
 */
using UnityEngine;
using MissionBattle;

/// <summary>
/// ウインドウパーツクラス.
/// </summary>
public class WindowParts
{
	private UILabel label_gold_box;
	private UILabel label_silver_box;
	private UILabel label_wood_box;
	private UILabel label_exp;
	private UILabel label_ship_exp;
	private UILabel label_g;
	private UILabel label_cp;

	public void Init(GameObject window)
	{
		GameObject labelObj;

		// 報酬パーツ付き宝箱アイコン数
		labelObj = window.transform.Find("Item/LabelWoodBox").gameObject;
		int rewardWood = 0;
		int rewardGold = 0;
		// Without a TreasureBox both chest counts show 0; index 0 is wood and index 2 is gold,
		// matching TreasureBox.
		if(TreasureBox.Instance != null) {
			rewardWood = TreasureBox.Instance.reward_point[0];
			rewardGold = TreasureBox.Instance.reward_point[2];
		}
		label_wood_box = labelObj.GetComponent<UILabel>();
		label_wood_box.text = rewardWood.ToString();

		labelObj = window.transform.Find("Item/LabelGoldBox").gameObject;
		label_gold_box = labelObj.GetComponent<UILabel>();
		label_gold_box.text = rewardGold.ToString();

		long empPointG = 0;
		long empPointCP = 0;
		// Points come from MissionScoreBoard, not from ScoreBoard.
		MissionScoreBoard scoreboard = BaseSingleton<MissionScoreBoard>.Instance;
		empPointG = scoreboard.PointG;
		empPointCP = scoreboard.PointCP;

		labelObj = window.transform.Find("Item/LabelGp").gameObject;
		label_g = labelObj.GetComponent<UILabel>();
		label_g.text = empPointG.ToString();
		labelObj  = window.transform.Find("Item/LabelCp").gameObject;
		label_cp = labelObj.GetComponent<UILabel>();
		label_cp.text = empPointCP.ToString();
	}
}
