/*
 * Holds the treasure chest counts for the boss battle and mirrors them into the on-screen wood and
 * gold chest handlers. The static Instance is set in Awake and cleared in OnDestroy, so other code
 * such as WindowParts must handle null. Start finds both handlers under the UI frame and Update
 * pushes the counts every frame.
 */
using UnityEngine;
using MissionBattle.UI;

public class TreasureBox : MonoBehaviour
{
    private BossTreasureHandler wood;
    private BossTreasureHandler gold;

	static TreasureBox instance;

	public static TreasureBox Instance {
		get { return TreasureBox.instance; }
	}

	/// <summary>
	/// Three slots: index 0 feeds the wood chest and index 2 the gold chest; index 1 is not read in
	/// this file.
	/// </summary>
	public int[] reward_point;

    void Awake ()
    {
		TreasureBox.instance = this;
    }

	// Use this for initialization
	void Start ()
    {
		this.reward_point = new int[3];

		var path = (UIManager.UIFRAME_PATH + "MainPanel/AnchorTopRight/TreasureBox");
		wood = GameObject.Find (path + "/Wood").GetComponent<BossTreasureHandler>();
		gold = GameObject.Find (path + "/Gold").GetComponent<BossTreasureHandler>();

		this.UpdatePoint ();
	}

	void Update()
	{
		UpdatePoint ();
	}

	private void UpdatePoint()
	{
		// Only positive counts are pushed, so a handler keeps its previous value when the count is
		// 0.
		if (this.reward_point [0] > 0 && wood != null) {
			wood.rewardPoint = this.reward_point [0];
		}
		if (this.reward_point [2] > 0 && gold != null) {
			gold.rewardPoint = this.reward_point [2];
		}
	}

	public GameObject GetWood()
	{
		return (wood != null) ? wood.gameObject : null;
	}

	public GameObject GetGold()
	{
		return (gold != null) ? gold.gameObject : null;
	}

	void OnDestroy()
	{
		TreasureBox.instance = null;
	}
}
