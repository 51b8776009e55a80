/*
 * Shows up to six ship plan piece slots. For each piece in the data, a positive count shows the
 * badge and its number at full colour, while zero or less hides the badge and dims the slot.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class DesignDrawings : MonoBehaviour
{
	public GameObject[] DesignDrawingList = new GameObject[6];

	public GameObject[] DesignDrawingBadgeList = new GameObject[6];

	public UILabel[] DesignDrawingBadgeLabelList = new UILabel[6];

	public AnimatedColor[] DesignDrawingAnimatedColorList = new AnimatedColor[6];

	public void SetDesignDrawingData(StageListModel.ShipPlanData DesignDrawingsData)
	{
		// One slot per list entry; slots beyond the list's count keep their previous state.
		int count = DesignDrawingsData.PieceDataList.Count;
		for (int i = 0; i < count; i++)
		{
			this.DesignDrawingBadgeList[i].SetActive(DesignDrawingsData.PieceDataList[i].Count > 0);
			this.DesignDrawingBadgeLabelList[i].transform.gameObject.SetActive(DesignDrawingsData.PieceDataList[i].Count > 0);
			if (DesignDrawingsData.PieceDataList[i].Count > 0)
			{
				this.DesignDrawingBadgeLabelList[i].text = DesignDrawingsData.PieceDataList[i].Count.ToString();
				this.DesignDrawingAnimatedColorList[i].color = new Color(1f, 1f, 1f);
			}
			else
			{
				// A count of zero or less dims the slot to 40% grey.
				this.DesignDrawingAnimatedColorList[i].color = new Color(0.4f, 0.4f, 0.4f);
			}
		}
	}
}
