/*
 * Fills a six-slot ship plan popup from a mission result. Each plan with a positive count shows
 * that count; the others are greyed out with their number and its background hidden. The
 * completion label appears only when at least six plans have a count.
 */
using UnityEngine;

public class GainShipPlanPopupUI : MonoBehaviour
{
	public UILabel plan_complete_lbl;

	public GameObject[] ship_plan_objs = new GameObject[6];

	public UISprite[] plan_img_sp = new UISprite[6];

	public UILabel[] num_lbl = new UILabel[6];

	public UISprite[] num_bg_sp = new UISprite[6];

	public void SetData(MissionResultModel result_model)
	{
		this.plan_complete_lbl.enabled = false;
		int plan_cnt = 0;
        // Each passes the element index into the slot arrays and updates plan_cnt through the
        // closure.
        result_model.ShipPlans.Each(delegate(MissionResultModel.ShipPlanData data, int i)
        {
            if (data.Count > 0)
            {
                this.num_lbl[i].text = data.Count.ToString();
                plan_cnt++;
            }
            else
            {
                this.plan_img_sp[i].color = Color.gray;
                this.num_lbl[i].enabled = false;
                this.num_bg_sp[i].enabled = false;
            }
        });
		if (plan_cnt >= 6)
		{
			this.plan_complete_lbl.enabled = true;
		}
	}
}
