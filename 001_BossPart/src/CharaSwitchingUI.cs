/*
 * Fills two side-by-side panels for a quest-party character swap, showing stats and the quest
 * skill. An optional caution line reports that the second character belongs to another unit, and
 * the stat rows shift to make room for it. The second panel's HP, attack and cost labels get a
 * colored difference against the first panel, or against zero when the first slot is empty.
 * Portraits and element backgrounds are set by a coroutine run on view_con after the frame ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CharaSwitchingUI : MonoBehaviour {
	
	public CharaListViewController view_con;
	public GameObject mainContent;
	public GameObject[] charaStats;
	public UISprite blackBase;
	public UILabel cautionLabel;
	public CharaUIProperty[] chara_ui = new CharaUIProperty[2];

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	[System.Serializable]
	public class CharaUIProperty {
		public UITexture chara_image;
		public UISprite rare_sp;
		public UISprite chara_back_image;
		public UILabel chara_name_lbl;
		public UILabel lv_succession_num_lbl;
		public UILabel cost_lbl;
		public UILabel hp_lbl;
		public UILabel atk_lbl;
		public UILabel mission_skill_lbl;
		public UISprite element_image;
		[HideInInspector] public TUserChar chara_info;
	}

	/// <summary>
	/// chara1 and chara2 may be null, but with caution set chara2 must be non-null because its Name
	/// is read.
	/// </summary>
	public void SetCharaInfo(TUserChar chara1, TUserChar chara2, bool caution = false)
	{
		List<TUserChar> chara_list = new TUserChar[] { chara1 , chara2 }.ToList();

		if(caution)
		{
			cautionLabel.text = chara2.Name + "は他部隊に所属しています";
			cautionLabel.gameObject.SetActive(true);
			Vector3 tmpCaution;

            // Each stat row keeps its x but moves to y -12 with the caution line, or to y 2
            // without it; z is reset to 0 in both cases.
            for(int i = 0; i < charaStats.Length; i++)
            {
                tmpCaution = charaStats[i].transform.localPosition;
                charaStats[i].transform.localPosition = new Vector3(tmpCaution.x, -12, 0); 
            }
		}
		else
		{
			cautionLabel.gameObject.SetActive(false);
			Vector3 tmpPos;
			for(int i = 0; i < charaStats.Length; i++)
			{
				tmpPos = charaStats[i].transform.localPosition;
				charaStats[i].transform.localPosition = new Vector3(tmpPos.x, 2, 0);
			}
		}

		for(int i = 0; i < 2; i++) 
		{
			CharaUIProperty ui = chara_ui[i];
			var chara_info = chara_list[i];
			ui.chara_info = chara_info;
			if (chara_info != null)
			{
				ui.chara_name_lbl.text = chara_info.Name;
				ui.lv_succession_num_lbl.text = chara_info.Lv+"/"+chara_info.NowMaxLv+"(+"+chara_info.Plus+")";
				ui.cost_lbl.text = chara_info.Cost.ToString();
			
				ui.hp_lbl.text = chara_info.Hp.ToString();
				
				ui.atk_lbl.text = chara_info.Attack.ToString();
				ui.rare_sp.spriteName = "chara_rank0"+chara_info.Rarity;
				ui.rare_sp.gameObject.SetActive(true);
				ui.element_image.spriteName = "type_icon_"+chara_info.ElementInitial;
				ui.element_image.gameObject.SetActive(true);
				
				if(chara_info.QuestSkill != null) 
				{
					ui.mission_skill_lbl.text = chara_info.QuestSkill.Name;
					// Quest skills use "Lv:", whereas the GvG screen uses "LV:".
					ui.mission_skill_lbl.text += "Lv:"+chara_info.QuestSkillLv+"/"+chara_info.QuestSkill.MaxLevel;
				}
				else {
					ui.mission_skill_lbl.text = "なし";
				}
			}
			else {
				ui.chara_name_lbl.text = string.Empty;
				ui.lv_succession_num_lbl.text = string.Empty;
				ui.cost_lbl.text = string.Empty;
				ui.hp_lbl.text = string.Empty;
				ui.atk_lbl.text = string.Empty;
				ui.rare_sp.gameObject.SetActive(false);
				ui.mission_skill_lbl.text = "なし";
			}
		}

		// With both characters present, only changed stats get a suffix. With only the second
		// present, the else branch compares against zero, so Hp 1500 shows as
		// "1500[FFD900](+1500)".
		if (chara_list[0] != null && chara_list[1] != null) {
			if(chara_list[0].Hp != chara_list[1].Hp)
			{
				chara_ui[1].hp_lbl.text += GetFluctuationString(chara_list[0].Hp,chara_list[1].Hp);
			}

			if (chara_list[0].Attack != chara_list[1].Attack) {
				chara_ui[1].atk_lbl.text += GetFluctuationString(chara_list[0].Attack,chara_list[1].Attack);
			}

			if (chara_list[0].Cost != chara_list[1].Cost) {
				chara_ui[1].cost_lbl.text += GetFluctuationString(chara_list[0].Cost,chara_list[1].Cost);
			}
		}
		else if (chara_list[1] != null)
        {
			// This branch runs only when the incoming character is present.
			chara_ui[1].hp_lbl.text += GetFluctuationString(0,chara_list[1].Hp);
			chara_ui[1].atk_lbl.text += GetFluctuationString(0, chara_list[1].Attack);
			chara_ui[1].cost_lbl.text += GetFluctuationString(0, chara_list[1].Cost);
        }
		// The three labels are widened every time, whether or not a suffix was added.
		chara_ui[1].hp_lbl.SetDimensions(230,20);
		chara_ui[1].atk_lbl.SetDimensions(230,20);
		chara_ui[1].cost_lbl.SetDimensions(230,20);
		view_con.StartCoroutine(LoadCharaImages());
	}
	
	
	/// <summary>
	/// Same format as in the GvG panel: the sign comes from p2 - p1 and the color from which value
	/// is larger.
	/// </summary>
	private string GetFluctuationString(int p1,int p2)
	{
		return ((p1 > p2) ? "[FF207F](" : "[FFD900](+")+(p2-p1)+")";
	}
	
	private IEnumerator LoadCharaImages()
	{
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < 2; i++) 
		{
			var ui = chara_ui[i];
			if (ui.chara_info != null) {
				ui.chara_image.mainTexture = ImagesPoolLoader.Instance.LoadImage(AssetBundlePath.CharacterTextureType.Icon, ui.chara_info.CharId);
				// The background name is built from the element letter, e.g. "r" gives
				// "chara_back3r".
				ui.chara_back_image.spriteName = "chara_back3"+ui.chara_info.ElementInitial;
				ui.chara_image.gameObject.SetActive(true);
			}
			else {
				ui.chara_image.gameObject.SetActive(false);
				ui.chara_back_image.spriteName = "empty00";
				// For an empty slot, the element icon is hidden only at this point, after the
				// frame ends.
				ui.element_image.gameObject.SetActive(false);
			}
		}
	}
}
