/*
 * Shows or clears the base character slot of the compose screen. SetCharaInfo stores the character
 * in the inherited crew_info, writes name, level, stats, rank and three skill names, swaps the
 * empty placeholder for the icon and picks element-based frame and type sprites. UnsetChara
 * reverses each of these and sets crew_info back to null.
 */
using UnityEngine;

public class ComposeBaseCharaUI : BaseComposeCharaUI
{
	public UITexture chara_image;
	public UISprite empty_sp;
	public UISprite chara_frame_sp;
	public UISprite chara_element;
	public UILabel chara_name_lbl;
	public UILabel lv_succession_num_lbl;
	public UISprite lv_caption_sp;
	public UILabel cost_lbl;
	public UILabel hp_lbl;
	public UILabel atk_lbl;
	public UISprite rare_sp;
	public UILabel mission_skill_lbl;
    public UILabel gvg_regular_skill_lbl;
    public UILabel gvg_support_skill_lbl;

    public void SetCharaInfo(TUserChar data)
    {
        crew_info = data;

        chara_name_lbl.text = data.Name;

        // Level shows current level, cap and bonus, e.g. Lv 12, NowMaxLv 40, Plus 3 gives "12/40
        // (+3)".
        lv_succession_num_lbl.text = data.Lv + "/" + data.NowMaxLv + " (+" + data.Plus + ")";

        lv_caption_sp.enabled = true;

        hp_lbl.text = data.Hp.ToString();
        atk_lbl.text = data.Attack.ToString();
        cost_lbl.text = data.Cost.ToString();


        if (!rare_sp.enabled)
        {
            rare_sp.enabled = true;
        }
        rare_sp.spriteName = "chara_rank0" + data.Rarity;

        // Each skill label falls back to "なし" (none) when that skill is null, so a character
        // without GvG skills still fills all three labels.
        if (data.QuestSkill != null)
        {
            mission_skill_lbl.text = data.QuestSkill.Name;
        }
        else
        {
            mission_skill_lbl.text = "なし";
        }

        if (data.GvGRegularSkill != null)
        {
            gvg_regular_skill_lbl.text = data.GvGRegularSkill.Name;
        }
        else
        {
            gvg_regular_skill_lbl.text = "なし";
        }

        if (data.GvGSupportSkill != null)
        {
            gvg_support_skill_lbl.text = data.GvGSupportSkill.Name;
        }
        else
        {
            gvg_support_skill_lbl.text = "なし";
        }


        chara_image.gameObject.SetActive(true);

        empty_sp.gameObject.SetActive(false);

        // The frame sprite appends the element initial to "chara_back6", e.g. "r" gives
        // "chara_back6r".
        chara_frame_sp.spriteName = "chara_back6" + crew_info.ElementInitial;

        chara_element.spriteName = "type_icon_" + crew_info.ElementInitial;

        chara_image.mainTexture =
            BaseSingleton<ImagesPoolLoader>.Instance.
            LoadImage(AssetBundlePath.CharacterTextureType.Icon, crew_info.CharId);
    }
	public void UnsetChara()
	{
		crew_info = null;
		
		chara_name_lbl.text = string.Empty;
		
		lv_succession_num_lbl.text = string.Empty;

		lv_caption_sp.enabled = false;
		
		hp_lbl.text = string.Empty;
		atk_lbl.text =	string.Empty;
		cost_lbl.text = string.Empty;
		
		rare_sp.enabled = false;
		// The rank sprite is hidden and reset to rank 1 so it holds a known name until the next
		// SetCharaInfo.
		rare_sp.spriteName = "chara_rank01";
	
		mission_skill_lbl.text = string.Empty;

	    gvg_regular_skill_lbl.text = string.Empty;

	    gvg_support_skill_lbl.text = string.Empty;

		chara_image.gameObject.SetActive(false);


		// The empty placeholder returns in place of the icon, and the frame goes back to the plain
		// window background.
		empty_sp.gameObject.SetActive(true);

		chara_frame_sp.spriteName = "WindowFlat_Background";
		chara_element.spriteName = string.Empty;
	}
}
