/*
 * Fills the result card for a drawn character with single, current values. UpdateCharaInfo hides
 * every arrow and after label through HideAfterLabels and clears the after texts. It then writes
 * the name, level, cost, stats, rarity stars, element icon, description and three skill texts, and
 * picks a notice badge. The overload taking only an id does nothing.
 */
using UnityEngine;
using GachaUtil;

public class GachaCharTemplateUI : CharTemplateUI
{
	public UILabel			chara_name_lbl;
    public UILabel			cost_lbl;

    public UILabel			lv_lbl;
    public UILabel			hp_lbl;
    public UILabel			atk_lbl;
	
    public UILabel			lv_lbl_after;
    public UILabel			hp_lbl_after;
    public UILabel			atk_lbl_after;

    public UISprite			rare_sp;
    public UISprite			element_sp;
    
    public UILabel			chara_desc_lbl;
    public UILabel			mission_skill_lbl;
    public UILabel			gvg_regular_skill_lbl;
    public UILabel			gvg_support_skill_lbl;

    public UILabel			LV_Arrow;
    public UILabel			ATK_Arrow;
    public UILabel			HP_Arrow;
    public UISprite			notice_icon;
    
	// Use this for initialization
	void Start () {

    }
    
    // Update is called once per frame
    void Update () {
    
    }
    
    public override void UpdateCharaInfo(int chara_id)
    {
    }
    
    public override void UpdateCharaInfo(int chara_id, GachaResultModel.GachaResultDetail result)
    {
        HideAfterLabels();
        hp_lbl.text = result.hp.ToString();
        hp_lbl_after.text = result.hp.ToString();
		
		chara_name_lbl.text = result.name;
		// For example, lv 30, max_lv 50 and plus 1 give 30/50(+1).
		lv_lbl.text = result.lv.ToString() + "/" + result.max_lv + "(+" + result.plus + ")";
		cost_lbl.text = result.cost.ToString();
		hp_lbl.text = result.hp.ToString();
        // The after texts are cleared as well as hidden.
        hp_lbl_after.text = "";
		atk_lbl.text = result.attack.ToString();
        atk_lbl_after.text = "";

        int rarity = result.rarity;
        // The slot debug rarity overrides the real one for the stars and the stamp.
        if(GachaDebugController.is_slot_debug) {
            rarity = GachaDebugController.slot_rarity;
        }
        rare_sp.spriteName = "icon_star0" + rarity;
        // Each star is 48 wide, so rarity 3 gives 144 × 42.
        rare_sp.SetDimensions(48*rarity, 42);
        element_sp.spriteName = "type_icon_" + Utility.ElementInitial(result.element);
        // Places the element icon past the name by counting one font size per character: size 20
        // with 5 characters gives x = 120.
        float marginx = chara_name_lbl.fontSize * result.name.Length + 20;
        Vector3 myOffset = element_sp.transform.localPosition;
        element_sp.transform.localPosition = new Vector3(marginx, myOffset.y, myOffset.z);

		// Turns literal backslash-n sequences in the description into line breaks.
		chara_desc_lbl.text = result.description.Replace("\\n", "\n");

		// Skill texts use NGUI color tags, and a missing skill shows なし.
		if (result.IsExistQuestSkill)
		{
			GachaResultModel.GachaResultDetail.QuestSkill quest_skill = result.quest_skill;
			mission_skill_lbl.text = quest_skill.name;
			mission_skill_lbl.text += " [abe4ff]Lv: [ffffff]" + result.quest_skill_lv + "/" + quest_skill.max_lv + "\n";
			mission_skill_lbl.text += quest_skill.description;
		}
		else
		{
			mission_skill_lbl.text = "なし";
		}

		if (result.IsExistGvGRegularSkill)
		{
			GachaResultModel.GachaResultDetail.GvGRegularSkill skill = result.gvg_regular_skill;
			int skill_lv      = result.gvg_regular_skill_lv;
			int skill_tp      = result.gvg_regular_skill_tp;
			int skill_max_use = result.gvg_regular_skill_max_use_num;
			gvg_regular_skill_lbl.text = skill.name;
			gvg_regular_skill_lbl.text += " [abe4ff]Lv: [ffffff]" + skill_lv + "/" + skill.max_lv + "\n";
			gvg_regular_skill_lbl.text += " [abe4ff]消費TP: [ffffff]" + skill_tp + " [abe4ff]使用回数: [ffffff]" + skill_max_use + "\n";
			gvg_regular_skill_lbl.text += skill.description;
		}
		else
		{
			gvg_regular_skill_lbl.text = "なし";
		}

		if (result.IsExistGvGSupportSkill)
		{
			GachaResultModel.GachaResultDetail.GvGSupportSkill skill = result.gvg_support_skill;
			int skill_lv      = result.gvg_support_skill_lv;
			int skill_tp      = result.gvg_support_skill_tp;
			int skill_max_use = result.gvg_support_skill_max_use_num;
			gvg_support_skill_lbl.text = skill.name;
			gvg_support_skill_lbl.text += " [abe4ff]Lv: [ffffff]" + skill_lv + "/" + skill.max_lv + "\n";
			gvg_support_skill_lbl.text += " [abe4ff]消費TP: [ffffff]" + skill_tp + " [abe4ff]使用回数: [ffffff]" + skill_max_use + "\n";
			gvg_support_skill_lbl.text += skill.description;
		}
		else
		{
			gvg_support_skill_lbl.text = "なし";
		}
		
        ChangeStamp(rarity);
        
		// New takes priority over max, so a character that is both shows only the 100 × 40 new
		// badge.
		if (result.is_new)
		{
			notice_icon.gameObject.SetActive(true);
			notice_icon.spriteName = "new";
			notice_icon.SetDimensions(100,40);
		}
		else if (result.is_max)
		{
			notice_icon.gameObject.SetActive(true);
			notice_icon.spriteName = "max";
			notice_icon.SetDimensions(240,40);
		}
		else
		{
			notice_icon.gameObject.SetActive(false);
		}
    }
    /// <summary>
    /// Hides the three arrows and the three after labels, so only the single current values show.
    /// </summary>
    public void HideAfterLabels()
    {
        LV_Arrow.gameObject.SetActive(false);
        ATK_Arrow.gameObject.SetActive(false);
        HP_Arrow.gameObject.SetActive(false);
        lv_lbl_after.gameObject.SetActive(false);
        hp_lbl_after.gameObject.SetActive(false);
        atk_lbl_after.gameObject.SetActive(false);
    }
}
