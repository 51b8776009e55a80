/*
 * Fills two side-by-side panels for a GvG character swap and adds a pop-up showing one character's
 * potential levels. SetCharaInfo writes each panel's labels and sprites from its TUserChar, or
 * blanks the panel when that character is null. When both characters are present, it appends a
 * colored difference to the second panel's HP, attack and cost labels. It then starts
 * LoadCharaImages on view_con to set portraits and backgrounds after the frame ends. Holding
 * either potential button fills the pop-up from that button's panel and positions it. An animator
 * bool opens the pop-up, and releasing the button clears the bool.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CharaSwitchingGvGUI : MonoBehaviour {
	
	public CharaListViewController view_con;
	public CharaUIProperty[] chara_ui = new CharaUIProperty[2];

	/// <summary>
	/// Y values for the upper and lower skill rows; SetCharaInfo takes the lower one for the
	/// support skill only when a regular skill exists.
	/// </summary>
	private const int POS_SKILL_NAME_TOP_Y = -98;//スキル名の上位置Y
	private const int POS_SKILL_NAME_BOTTOM_Y = -154;//スキル名の下位置Y

	//===========================================================
	//á潜在ガシャ所有有効フラグ設定
	[SerializeField] UISprite awakeningFrame;
	[SerializeField] UILabel labelAwakeningSkill;
	[SerializeField] UILabel labelAwakeningSkillLv;
	[SerializeField] UILabel labelAwakeningDescription;
	/// <summary>
	/// One panel per potential level 1 to 4; SetPotentialPopup fills panel i from CharPotential(i +
	/// 1).
	/// </summary>
	[SerializeField] private PanelPotentialSkill[] panelPotential = new PanelPotentialSkill[4];
	/// <summary>
	/// Index matches chara_ui: SetPotentialInfo and SetPositionPotential use the pressed button's
	/// index to pick the character and the bubble side.
	/// </summary>
	[SerializeField] private HoldPressButton[] buttonPotential = new HoldPressButton[2];
	//â潜在ガシャ所有有効フラグ設定


	// Use this for initialization
	void Start () {

		// Registers the hold and release callbacks; every slot of buttonPotential must be assigned
		// in the inspector or this throws on start.
		for(int i=0;i<buttonPotential.Length;i++)
		{
			buttonPotential[i].SetActionHoldPress(OnHoldPress);
			buttonPotential[i].SetActionRelease(OnRelease);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public GameObject mainContent;
	public UISprite blackBase;

	//===========================================================
	//á潜在ガシャ所有有効フラグ設定
	[SerializeField] private Animator animatorPopup = null;
	[SerializeField] private GameObject popupPotentialBubble;//ポッペンバブルオブジェクト
	[SerializeField] private GameObject bubbleTriangle;//バブルオブジェクト

	private static Dictionary<string, int> abl;
	//â潜在ガシャ所有有効フラグ設定

	[Serializable]
	public class CharaUIProperty {
		public UITexture chara_image;
		public UISprite rare_sp;
		public UISprite chara_back_image;
		public UILabel chara_name_lbl;
		public UILabel lv_succession_num_lbl;
		public UILabel cost_lbl;
		public UILabel hp_lbl;
		public UILabel atk_lbl;
		public UILabel regular_skill_lbl;
		public UILabel support_skill_lbl;
		public GameObject regular_skill_obj;
		public GameObject support_skill_obj;
		public UISprite element_image;
		[HideInInspector] public TUserChar chara_info;

		//===========================================================
		//á潜在ガシャ所有有効フラグ設定
		public UILabel labelPotentialLv;
		public UISprite spritePotentialIcon;
		public UIButton detaiedButton;
		//â潜在ガシャ所有有効フラグ設定
	}


	/// <summary>
	/// Either argument may be null; a null slot is shown as empty and gets no difference marks.
	/// </summary>
	public void SetCharaInfo(TUserChar chara1,TUserChar chara2)
	{
		List<TUserChar> chara_list = new TUserChar[] { chara1 , chara2 }.ToList();
		
		// Fixed at two because chara_ui and chara_list both hold exactly two entries.
		for(int i = 0; i < 2;i++) 
		{
			CharaUIProperty ui = chara_ui[i];
			var chara_info = chara_list [i];
			ui.chara_info = chara_info;
			if (chara_info != null) 
			{
				ui.chara_name_lbl.text = chara_info.Name;
				// For example Lv 40, NowMaxLv 60 and Plus 3 give "40/60(+3)".
				ui.lv_succession_num_lbl.text = chara_info.Lv+"/"+chara_info.NowMaxLv+"(+"+chara_info.Plus+")";
				ui.cost_lbl.text = chara_info.Cost.ToString();
				ui.hp_lbl.text = chara_info.Hp.ToString();
				ui.atk_lbl.text = chara_info.Attack.ToString();
				// Rarity 5 gives "chara_rank05"; the "0" is fixed, so only one-digit rarities give
				// two-digit names.
				ui.rare_sp.spriteName = "chara_rank0"+chara_info.Rarity;
				ui.rare_sp.gameObject.SetActive(true);
				ui.element_image.spriteName = "type_icon_"+chara_info.ElementInitial;
				ui.element_image.gameObject.SetActive(true);

				// Starts at the upper row and moves to the lower row once a regular skill takes
				// the upper one.
				int skill_name_y = POS_SKILL_NAME_TOP_Y;
				if(chara_info.GvGRegularSkill != null)
				{
					ui.regular_skill_obj.SetActive(true);
					Vector3 skill_name_pos = ui.regular_skill_obj.transform.localPosition;
					skill_name_pos.y = skill_name_y;
					ui.regular_skill_lbl.text = chara_info.GvGRegularSkill.Name;
					// The level text is appended right after the name with no space, e.g.
					// "NameLV:3/10".
					ui.regular_skill_lbl.text += "LV:"+chara_info.GvGRegularSkillLv+"/"+chara_info.GvGRegularSkill.MaxLevel;
					skill_name_y = POS_SKILL_NAME_BOTTOM_Y;
				}
				else
				{
					ui.regular_skill_obj.SetActive(true);
					ui.regular_skill_lbl.text = "なし";
				}
				if(chara_info.GvGSupportSkill != null)
				{
					ui.support_skill_obj.SetActive(true);
					Vector3 skill_name_pos = ui.support_skill_obj.transform.localPosition;
					skill_name_pos.y = skill_name_y;
					ui.support_skill_lbl.text = chara_info.GvGSupportSkill.Name;
					ui.support_skill_lbl.text += "LV:"+chara_info.GvGSupportSkillLv+"/"+chara_info.GvGSupportSkill.MaxLevel;
				}
				else
				{
					ui.support_skill_obj.SetActive(true);
					ui.support_skill_lbl.text = "なし";
				}

				//===========================================================
				//á潜在ガシャ所有有効フラグ設定
				if (chara_info.HasCharPotential) {
					ui.spritePotentialIcon.gameObject.SetActive(true);
					ui.spritePotentialIcon.enabled = true;
					ui.spritePotentialIcon.spriteName = "PotentialIcon_Lv0" + chara_info.PotentialLv.ToString();
					ui.labelPotentialLv.text = chara_info.PotentialLv.ToString() + "/" + 4.ToString();
					ui.detaiedButton.isEnabled = true;
				} else {
					ui.spritePotentialIcon.enabled = false;
					ui.labelPotentialLv.text        = "--";
					ui.detaiedButton.isEnabled = false;
				}
				//â潜在ガシャ所有有効フラグ設定
			} 
			else {
				// Empty slot: text labels are cleared, rarity and element are hidden, and both
				// skill rows stay active and read "なし".
				ui.chara_name_lbl.text = string.Empty;
				ui.lv_succession_num_lbl.text = string.Empty;
				ui.cost_lbl.text = string.Empty;
				ui.hp_lbl.text = string.Empty;
				ui.atk_lbl.text = string.Empty;
				ui.rare_sp.gameObject.SetActive(false);
				ui.regular_skill_lbl.text = "なし";
				ui.support_skill_lbl.text = "なし";
				ui.element_image.spriteName = string.Empty;
				ui.element_image.gameObject.SetActive(false);
				ui.regular_skill_obj.SetActive(true);

				{
					Vector3 skill_name_pos = ui.regular_skill_obj.transform.localPosition;
					ui.regular_skill_obj.transform.localPosition = skill_name_pos;
				}
				
				{
					Vector3 skill_name_pos = ui.support_skill_obj.transform.localPosition;
					ui.support_skill_obj.transform.localPosition = skill_name_pos;
				}
				ui.regular_skill_obj.SetActive(true);
				ui.support_skill_obj.SetActive(true);


				//===========================================================
				//á潜在ガシャ所有有効フラグ設定
				ui.spritePotentialIcon.gameObject.SetActive (false);
				ui.labelPotentialLv.text        = "--";
				ui.detaiedButton.isEnabled = false;
				//â潜在ガシャ所有有効フラグ設定
			}
		}


		// The differences are shown only when both characters are present.
		if (chara_list[0] != null && chara_list[1] != null) {
			// The difference goes only on the second panel, and the label is widened to 230x20 so
			// the appended suffix fits.
			if (chara_list[0].Hp != chara_list[1].Hp)
			{
				chara_ui[1].hp_lbl.text += GetFluctuationString(chara_list[0].Hp,chara_list[1].Hp);
				chara_ui[1].hp_lbl.SetDimensions(230,20);
			}
			
			if (chara_list[0].Attack != chara_list[1].Attack)
			{
				chara_ui[1].atk_lbl.text += GetFluctuationString(chara_list[0].Attack,chara_list[1].Attack);
				chara_ui[1].atk_lbl.SetDimensions(230,20);
			}
			
			if (chara_list[0].Cost != chara_list[1].Cost) {
				chara_ui[1].cost_lbl.text += GetFluctuationString(chara_list[0].Cost,chara_list[1].Cost);
				chara_ui[1].cost_lbl.SetDimensions(230,20);
			}
		}
		

		// The coroutine runs on view_con's GameObject, so that object must be active when this is
		// called.
		view_con.StartCoroutine(LoadCharaImages());
	}


	/// <summary>
	/// Returns an NGUI color-tagged suffix of p2 - p1. For example p1 1200 and p2 1500 give
	/// "[FFD900](+300)", and p1 1500 and p2 1200 give "[FF207F](-300)", where the minus comes from
	/// the negative number.
	/// </summary>
	private string GetFluctuationString(int p1,int p2)
	{
		return ((p1 > p2) ? "[FF207F](" : "[FFD900](+")+(p2-p1)+")";
	}

	private IEnumerator LoadCharaImages()
	{
		// Portraits are set only after the current frame has finished rendering.
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < 2; i++) 
		{
			var ui = chara_ui[i];
			if (ui.chara_info != null) {
				ui.chara_back_image.spriteName = "_Blank_Radius";
				ui.chara_image.mainTexture = ImagesPoolLoader.Instance.LoadImage(AssetBundlePath.CharacterTextureType.Icon, ui.chara_info.CharId);
				// Only "r", "g" and "b" change the background tint; any other element keeps the
				// previous color.
				switch (ui.chara_info.ElementInitial)
				{
				case "r":
					ui.chara_back_image.color = ColorDefine.MissionPartyFormationElementRed;
					break;
				case "g":
					ui.chara_back_image.color = ColorDefine.MissionPartyFormationElementGreen;
					break;
				case "b":
					ui.chara_back_image.color = ColorDefine.MissionPartyFormationElementBlue;
					break;
				}
				ui.chara_image.gameObject.SetActive(true);
			}
			else {
				ui.chara_image.gameObject.SetActive(false);
				// An empty slot hides the portrait and shows the "empty00" frame.
				ui.chara_back_image.spriteName = "empty00";
			}
		}
	}



//===========================================================
//á潜在ガシャ所有有効フラグ設定
	private void OnHoldPress()
	{
		// Hold callbacks can repeat while the button is held, so the bool makes only the first one
		// after a release fill and place the pop-up.
		if (animatorPopup.GetBool("buttonPotentialLV_Release") == false)
		{
			SetPotentialInfo();
			SetPositionPotential();
			animatorPopup.SetBool("buttonPotentialLV_Release", true);
		}
	}


	private void OnRelease()
	{
		// Clearing the bool closes the pop-up and lets the next hold fill it again.
		animatorPopup.SetBool("buttonPotentialLV_Release", false);
	}


	/// <summary>
	/// Left button: bubble at x -20 and tail at (-122.5, -408). Right button: bubble at x +20 and
	/// tail at (301.5, -408). If neither button is pressed, both keep their positions.
	/// </summary>
	private void SetPositionPotential()
	{
		int offsetX = 20;
		float bubbleX = -122.5f;
		float bubbleX2 = 301.5f;
		int bubbleY = 408;
		
		if (buttonPotential[0].pressed == true)
		{
			Vector3 popupPotentialBubblePosition = new Vector3(-offsetX, 0f, 0f);
			Vector3 bubbleTrianglePosition       = new Vector3(bubbleX, -bubbleY, 0f);
			popupPotentialBubble.transform.localPosition = popupPotentialBubblePosition;
			bubbleTriangle.transform.localPosition       = bubbleTrianglePosition;
		}
		else if (buttonPotential[1].pressed == true)
		{
			Vector3 popupPotentialBubblePosition = new Vector3(offsetX, 0f, 0f);
			Vector3 bubbleTrianglePosition       = new Vector3(bubbleX2, -bubbleY, 0f);
			popupPotentialBubble.transform.localPosition = popupPotentialBubblePosition;
			bubbleTriangle.transform.localPosition       = bubbleTrianglePosition;
		}
	}


	private void SetPotentialInfo()
	{
		// If both buttons report pressed, the first one wins.
		if (buttonPotential[0].pressed == true)
		{
			SetPotentialPopup(0);
		}
		else if (buttonPotential[1].pressed == true)
		{
			SetPotentialPopup(1);
		}
	}


	/// <summary>
	/// Every panel is first drawn locked (silver, alpha 0.588), then panels with i &lt; PotentialLv
	/// are switched to gold. For example level 2 unlocks panels 0 and 1. If the chosen slot has a
	/// null chara_info, this throws.
	/// </summary>
	private void SetPotentialPopup(int index)
	{
		Color lockColor      = new Color(1f, 1f, 1f, 0.588f);
		Color openColor      = new Color(1f, 1f, 1f, 1f);
		
		for (int i = 0; i < panelPotential.Length; i++)
		{
			panelPotential[i].SpriteBackground.spriteName = "Frame_Potential_W02";
			panelPotential[i].SpriteBackground.color      = lockColor;
			panelPotential[i].SpriteLvText.spriteName     = "Text_PotentialLV" + FormatValue(i + 1) + "_Silver";
			panelPotential[i].LabelDescription.text       = chara_ui[index].chara_info.CharPotential(i + 1).Description;
			
			if (i < chara_ui[index].chara_info.PotentialLv)
			{
				panelPotential[i].SpriteBackground.spriteName = "Frame_Potential_G02";
				panelPotential[i].SpriteBackground.color      = openColor;
				panelPotential[i].SpriteLvText.spriteName     = "Text_PotentialLV" + FormatValue(i + 1) + "_Gold";
			}
		}
		

		
		if (chara_ui[index].chara_info.HasGvgAwakeningSkill)
		{
			awakeningFrame.spriteName        = "Frame_Potential_G02";
			labelAwakeningSkill.text        = chara_ui[index].chara_info.GvgAwakeningSkill.Name;
			// The awakening skill is labelled one level above the potential level, e.g.
			// PotentialLv 4 shows "LV5".
			labelAwakeningSkillLv.text      = "LV" + (chara_ui[index].chara_info.PotentialLv + 1);
			labelAwakeningDescription.text = chara_ui[index].chara_info.GvgAwakeningSkill.Description;
		}
		else
		{
			awakeningFrame.spriteName        = "Frame_Potential_W02";
			labelAwakeningSkill.text        = "秘奥義を所持してません";
			labelAwakeningSkillLv.text      = string.Empty;
			labelAwakeningDescription.text = string.Empty;
		}
	}


	/// <summary>
	/// Pads to two digits, e.g. 3 becomes "03", to build names such as "Text_PotentialLV03_Gold".
	/// </summary>
	private string FormatValue(int value)
	{
		return string.Format("{0:D2}", value);
	}
//â潜在ガシャ所有有効フラグ設定

	public void OnClosePopup()
	{
		// Looks up the pop-up child by name and plays its close clip; a renamed child makes Find
		// return null.
		Animation animation = transform.Find("Popup_GvGCrewShift").GetComponent<Animation>();
		animation.Play("Myself_GvGShift_Close");
	}
}
