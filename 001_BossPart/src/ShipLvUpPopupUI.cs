/*
 * Fills the ship level-up popup with the ship name sentence and before → after pairs for level, HP
 * and attack. NGUI's [ffff00] colour tag colours each after value, so levels 4 and 5 read "4 → 5"
 * with the 5 coloured.
 */
using UnityEngine;

public class ShipLvUpPopupUI : MonoBehaviour {
    public UILabel ship_name_sentence_lbl;
    public UILabel lv_lbl;
    public UILabel hp_correction_lbl;
    public UILabel atk_correction_lbl;

    public void SetData(string ship_name,
                        int before_lv, int after_lv,
                        int before_hp, int after_hp,
                        int before_atk, int after_atk
        )
    {
        ship_name_sentence_lbl.text = ship_name + "のLvがアップしました";

        lv_lbl.text = before_lv + " → [ffff00]" + after_lv;
        
        hp_correction_lbl.text = before_hp + " → [ffff00]" + after_hp;

        atk_correction_lbl.text = before_atk + " → [ffff00]" + after_atk;

    }
}
