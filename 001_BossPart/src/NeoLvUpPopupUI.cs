using UnityEngine;

/// <summary>
/// The level-up popup of the mission result: a player half (level, cost, stamina) and a ship
/// half (level and corrections). NGUI colour markup shows the new values in yellow.
/// </summary>
public class NeoLvUpPopupUI : MonoBehaviour
{
	public GameObject user_popup;
	public GameObject ship_popup;

	public UILabel user_lv_lbl;
	public UILabel user_cost_lbl;
	public UILabel ap_message_lbl;

	public UILabel ship_name_sentence_lbl;
	public UILabel ship_lv_lbl;
	public UILabel hp_correction_lbl;
	public UILabel atk_correction_lbl;

	public void SetUserData(int before_lv, int after_lv, int before_cost, int after_cost)
	{
		user_lv_lbl.text = before_lv + " → [ffff00]" + after_lv;
		user_cost_lbl.text = before_cost + " → [ffff00]" + after_cost;
	}

	/// <summary>
	/// A level-up refills stamina: the message shows the stamina now.
	/// </summary>
	public void SetEnableApMessage(int now_ap)
	{
		ap_message_lbl.gameObject.SetActive(true);
		ap_message_lbl.text = "AP " + now_ap;
	}

	public void SetShipData(string ship_name, int before_lv, int after_lv, float before_hp, float after_hp, float before_atk, float after_atk)
	{
		ship_name_sentence_lbl.text = ship_name + "のLvがアップしました";
		ship_lv_lbl.text = before_lv + " → [ffff00]" + after_lv;
		hp_correction_lbl.text = before_hp + "% → [ffff00]" + after_hp + "%";
		atk_correction_lbl.text = before_atk + "% → [ffff00]" + after_atk + "%";
	}
}
