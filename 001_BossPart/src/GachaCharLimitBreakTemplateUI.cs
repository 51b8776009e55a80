/*
 * Fills the limit-break result card from one GachaResultModel detail and shows each stat before
 * and after the break side by side. UpdateCharaInfo first makes every arrow and after label
 * visible through ShowAfterLabels and writes all texts. It then hides all arrows and after labels
 * when the character was already at max without breaking, and hides the HP and attack pairs when
 * the pre-break plus is 99 or more. The overload taking only an id does nothing.
 */
using UnityEngine;
using GachaUtil;

public class GachaCharLimitBreakTemplateUI : CharTemplateUI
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
        // Before-values come from after_limit_break and after-values from the detail itself; both
        // sides of the level row show result.lv.
        GachaResultModel.GachaResultDetail.AfterLimitBreak after = result.after_limit_break;
		ShowAfterLabels();
		
        chara_name_lbl.text = result.name;
		// For example, lv 40, before_max_lv 50, before_plus 2, max_lv 55 and plus 3 give 40/50(+2)
		// before and 40/55(+3) after.
		lv_lbl_after.text = result.lv+"/"+after.max_lv+"(+"+after.plus+")";
        lv_lbl.text = result.lv+"/"+result.after_limit_break.before_max_lv+"(+"+after.before_plus+")";
        cost_lbl.text = result.cost.ToString();
        
        hp_lbl.text = after.before_hp.ToString();
		hp_lbl_after.text = result.hp.ToString();
        atk_lbl.text = after.before_attack.ToString();
		atk_lbl_after.text = result.attack.ToString();
		
        int rarity = result.rarity;
        // The slot debug rarity overrides the real one for both the stars and the stamp.
        if(GachaDebugController.is_slot_debug) {
            rarity = GachaDebugController.slot_rarity;
        }
        rare_sp.spriteName = "icon_star0" + rarity;
        // Each star is 48 wide, so rarity 5 gives 240 × 42.
        rare_sp.SetDimensions(48*rarity, 42);
        element_sp.spriteName = "type_icon_" + Utility.ElementInitial(result.element);
        // Places the element icon past the name by counting one font size per character: size 24
        // with 6 characters gives x = 164.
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
        
		if (result.is_max)
		{
			notice_icon.gameObject.SetActive(true);
			notice_icon.spriteName = "max";
			notice_icon.SetDimensions(240,40);
		}
		else
		{
			notice_icon.gameObject.SetActive(false);
		}
		// At max and not broken, nothing changes, so all arrows and after labels are hidden;
		// otherwise all are shown.
		if (result.is_max && !result.IsBreak) {
			ATK_Arrow.gameObject.SetActive(false);
			HP_Arrow.gameObject.SetActive(false);
			LV_Arrow.gameObject.SetActive(false);
			atk_lbl_after.gameObject.SetActive(false);
			hp_lbl_after.gameObject.SetActive(false);
			lv_lbl_after.gameObject.SetActive(false);
		} else {
			ATK_Arrow.gameObject.SetActive(true);
			HP_Arrow.gameObject.SetActive(true);
			LV_Arrow.gameObject.SetActive(true);
			atk_lbl_after.gameObject.SetActive(true);
			hp_lbl_after.gameObject.SetActive(true);
			lv_lbl_after.gameObject.SetActive(true);
		}
		// This runs last, so it overrides the block above. At a pre-break plus of 99 or more, the
		// HP and attack pairs collapse to the current value, while the level pair stays.
		if (result.after_limit_break.before_plus >= 99) {
			ATK_Arrow.gameObject.SetActive(false);
			HP_Arrow.gameObject.SetActive(false);
			atk_lbl_after.gameObject.SetActive(false);
			hp_lbl_after.gameObject.SetActive(false);
			hp_lbl.text  = result.hp.ToString();
			atk_lbl.text = result.attack.ToString();
		}
    }
	/// <summary>
	/// Makes all six after-side widgets visible again, undoing any hiding left over from a previous
	/// call.
	/// </summary>
	public void ShowAfterLabels()
	{
		LV_Arrow.gameObject.SetActive(true);
		ATK_Arrow.gameObject.SetActive(true);
		HP_Arrow.gameObject.SetActive(true);
		lv_lbl_after.gameObject.SetActive(true);
		hp_lbl_after.gameObject.SetActive(true);
		atk_lbl_after.gameObject.SetActive(true);
	}
}
