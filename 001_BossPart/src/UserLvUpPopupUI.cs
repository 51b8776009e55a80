/*
 * Shows the player's level and cost before and after a level-up, each as "before → after" with
 * NGUI's [ffff00] tag colouring the after value.
 */
using UnityEngine;

public class UserLvUpPopupUI : MonoBehaviour {
    public UILabel lv_lbl;
    public UILabel cost_lbl;

    public void SetData(int before_lv, int after_lv,
                        int before_cost, int after_cost
        )
    {
        lv_lbl.text = before_lv + " → [ffff00]" + after_lv;
        
        cost_lbl.text = before_cost + " → [ffff00]" + after_cost;

    }
}
