/*
 * Detail screen for one character. SetCharaInfo writes its stats, limit-break icons, rarity stars,
 * element and potential icons, and description. It also writes the quest and GvG skills with TP
 * cost and use counts at the current level, plus the retire confirmation text. It enables the
 * build-up and retire buttons through their colliders, depending on the character's state and the
 * calling screen. Update turns those collider flags into the buttons' visual state every frame. A
 * coroutine loads the full-size art and the retire icon.
 */
using UnityEngine;
using System.Collections;


public class CharaViewUI : MonoBehaviour {

	public cfFullSizeCharacter fullSizeChar;

	public UILabel chara_name_lbl;
	public UILabel lv_succession_num_lbl;
	public UILabel cost_lbl;
	public UILabel hp_lbl;
	public UILabel atk_lbl;
	public UISprite rare_sp;
	public UISprite element_sp;
	public UILabel chara_desc_lbl;
	public UILabel mission_skillname_lbl;
	public UILabel mission_skilldetail_lbl;

	public UILabel gvg_regular_skillname_lbl;
	public UILabel gvg_regular_skilltp_lbl;
	public UILabel gvg_regular_skilldetail_lbl;

	public UILabel gvg_support_skillname_lbl;
	public UILabel gvg_support_skilltp_lbl;
	public UILabel gvg_support_skilldetail_lbl;

	// for retiring popup
	public UITexture retiring_chara_image;
	public UILabel retiring_desc_lbl;
	public UILabel retiring_ct_lbl;
	public UISprite retiring_back;
	public UISprite retiring_element;

	[SerializeField] private UISprite spritePotential;
	[SerializeField] private UISprite spriteFavorite;
	public GameObject retiringPopup;
	public GameObject favoritePopup;

	public GameObject overIcon;
	
	public UIButton buildupBtn;
	public UIButton retireBtn;

	/// <summary>
	/// Holds the retire decision from the most recent SetCharaInfo call; it is false until that
	/// call runs.
	/// </summary>
	public bool IS_RETIRE_ENABLE { get { return this.isRetireEnable; } }
	private bool isRetireEnable;
	
	private TUserChar chara_info;
	// Update is called once per frame
	void Update () {
		// SetCharaInfo switches only the colliders; this keeps the button color in step. Normal is
		// restored only from Disabled, so hover or pressed states are not overwritten.
		if (! buildupBtn.GetComponent<Collider>().enabled) {
			buildupBtn.state = UIButtonColor.State.Disabled;
		}else{
			if(buildupBtn.state == UIButtonColor.State.Disabled)
				buildupBtn.state = UIButtonColor.State.Normal;
		}
		if (! retireBtn.GetComponent<Collider>().enabled) {
			retireBtn.state = UIButtonColor.State.Disabled;
		}else{
			if(retireBtn.state == UIButtonColor.State.Disabled)
				retireBtn.state = UIButtonColor.State.Normal;
		}
	}

	/// <summary>
	/// from names the calling screen: "BuildUp" turns off the build-up button, and only "CharaList"
	/// allows retiring.
	/// </summary>
	public void SetCharaInfo(TUserChar data, string from)
	{
		this.chara_info = data;
		
		chara_name_lbl.text = data.Name;
		lv_succession_num_lbl.text = data.Lv+"/"+data.NowMaxLv+"(+"+data.Plus+")";
		cost_lbl.text = data.Cost.ToString();
		hp_lbl.text = data.Hp.ToString();
		atk_lbl.text = data.Attack.ToString();

		// The first data.Rank children show "on". For example Rank 2 with four children gives on,
		// on, off, off. Children without a UISprite are skipped but still count toward the index.
		int overNum = overIcon.transform.childCount;
		for (int i = 0; i < overNum; i++) {
			UISprite spriteOverItem = overIcon.transform.GetChild (i).GetComponent<UISprite> ();

			if(spriteOverItem == null) continue;

			spriteOverItem.spriteName = "over_icon_" + ((i < data.Rank) ? "on" : "off");
		}

		rare_sp.enabled = true;
		rare_sp.spriteName = "icon_star0"+data.Rarity;
		// The star strip is 48 pixels per star, e.g. rarity 4 gives 192x54.
		rare_sp.SetDimensions(48*data.Rarity,54);
		element_sp.enabled = true;
		element_sp.spriteName = "type_icon_"+data.ElementInitial;

		if (data.HasCharPotential) {
			spritePotential.enabled = true;
			spritePotential.spriteName = "PotentialIcon_Lv0" + data.PotentialLv.ToString();
		} else {
			spritePotential.enabled = false;
		}

		// Places the element icon after an estimated name width of font size × character count +
		// 20, e.g. 24 × 5 + 20 = 140.
		float skillNameTmpW = chara_name_lbl.fontSize * data.Name.Length + 20;
		Vector3 iconTmpPos = element_sp.transform.localPosition;
		element_sp.transform.localPosition = new Vector3(skillNameTmpW,iconTmpPos.y,iconTmpPos.z);

		// Turns literal backslash-n sequences in the stored text into real line breaks.
		chara_desc_lbl.text = data.Description.Replace("\\n","\n");
		
		if (data.QuestSkill != null) {
			mission_skillname_lbl.text = data.QuestSkill.Name+" [abe4ff]Lv: [ffffff]"+data.QuestSkillLv+"/"+data.QuestSkill.MaxLevel;
			mission_skilldetail_lbl.text = data.QuestSkill.Description;
		} else {
			mission_skillname_lbl.text = "なし";
			mission_skilldetail_lbl.text = string.Empty;
		}	

		if (data.GvGRegularSkill != null) {
			gvg_regular_skillname_lbl.text = data.GvGRegularSkill.Name+" [abe4ff]Lv: [ffffff]"+data.GvGRegularSkillLv+"/"+data.GvGRegularSkill.MaxLevel;
			// TP cost and use count are looked up for the character's current skill level.
			gvg_regular_skilltp_lbl.text = "[abe4ff]消費TP: [ffffff]"+data.GvGRegularSkillUseTP(data.GvGRegularSkillLv)+" [abe4ff]使用回数: [ffffff]"+data.GvGRegularSkillMaxUseNum(data.GvGRegularSkillLv);
			gvg_regular_skilldetail_lbl.text = data.GvGRegularSkill.Description;
		} else {
			gvg_regular_skillname_lbl.text = "なし";
			gvg_regular_skilltp_lbl.text = string.Empty;
			gvg_regular_skilldetail_lbl.text = string.Empty;
		}

		if (data.GvGSupportSkill != null) {
			gvg_support_skillname_lbl.text = data.GvGSupportSkill.Name+" [abe4ff]Lv: [ffffff]"+data.GvGSupportSkillLv+"/"+data.GvGSupportSkill.MaxLevel;
			gvg_support_skilltp_lbl.text = "[abe4ff]消費TP: [ffffff]"+data.GvGSupportSkillUseTP(data.GvGSupportSkillLv)+" [abe4ff]使用回数: [ffffff]"+data.GvGSupportSkillMaxUseNum(data.GvGSupportSkillLv);
			gvg_support_skilldetail_lbl.text = data.GvGSupportSkill.Description;
		} else {
			gvg_support_skillname_lbl.text = "なし";
			gvg_support_skilltp_lbl.text = string.Empty;
			gvg_support_skilldetail_lbl.text = string.Empty;
		}

		retiring_desc_lbl.text = "[ffcc33]"+data.Name+"[ffffff]を\n引退させてもよろしいですか?";
		retiring_ct_lbl.text = "獲得: "+data.RetirenessCP+"CP";

		// Build-up is allowed only if not every level is maxed, the character has build-up CP, and
		// the caller is not the build-up screen.
		buildupBtn.GetComponent<Collider>().enabled = (data.IsMaxAllLv == false && data.HasBuildUpCP == true && from != "BuildUp");
		
		// Retiring needs all of these: the character is unused, not a GvG member, not the leader,
		// the user owns more than one character, and the caller is the character list.
		isRetireEnable = (data.Used == false && CharManager.instance.IsGvGMember(data) == false && BaseSingleton<UserDataManager>.Instance.UserChars.Count > 1 && from == "CharaList" && BaseSingleton<UserDataManager>.Instance.User.CheckLeaderChar(data.CharId) == false);
		retireBtn.GetComponent<Collider>().enabled = isRetireEnable;

		StartCoroutine(LoadCharaImage());
	}

	/// <summary>
	/// Reads chara_info from the last SetCharaInfo call, so it must be called after it.
	/// </summary>
	public void SetRetirePopup()
	{
		retiring_back.spriteName = "chara_back3" + chara_info.ElementInitial;
		retiring_element.spriteName = "type_icon_" + chara_info.ElementInitial;
	}

	public void SetFavoriteFlag(bool flag)
	{
		spriteFavorite.gameObject.SetActive(flag);
	}

	IEnumerator LoadCharaImage()
	{
		// The full-size art starts loading at once, using the potential effect level, and the
		// retire pop-up icon is set only after the frame ends.
		fullSizeChar.LoadTexture(this.chara_info.CharId, BaseSingleton<UserDataManager>.Instance.GetFullSizeCharPotentialEffectLv(this.chara_info.CharId));

		yield return new WaitForEndOfFrame();
		
        this.retiring_chara_image.mainTexture = ImagesPoolLoader.Instance.LoadImage(AssetBundlePath.CharacterTextureType.Icon, chara_info.CharId);
		
		// Frees assets no longer referenced, such as textures that earlier loads have replaced.
		Resources.UnloadUnusedAssets();
	}
}
