/*
 * Fills and animates the status block of the detail screen: name, icons, before/after stats and a
 * paged set of skill descriptions. SetStatus hands the character to the nested CharStatus and to
 * the three skill page views, and writes a placeholder wherever a skill is missing. The skill
 * pages sit in a scroll view that UICenterOnChild centres. RepositionSkillPage jumps straight to
 * the default page, and the next/prev handlers move the centre. Update reads back which page is
 * centred and refreshes the arrows and page lamps. The order of listSkillPage defines the page
 * indices, which also name the Lamp children.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaPage_DetailedStatus : MonoBehaviour {

	// Status
	[System.Serializable]
	public class CharStatus {

		[SerializeField]
		private UILabel lblCharName;
		[SerializeField]
		private UISprite iconElement;
		[SerializeField]
		private UISprite iconNotice;
		[SerializeField]
		private UISprite iconRarity;
		[SerializeField]
		private UILabel lblCost;

		[SerializeField]
		private BeforeAfter lv;
		[SerializeField]
		private BeforeAfter hp;
		[SerializeField]
		private BeforeAfter atk;

		/// <summary>
		/// Current values are always written. After values and arrows appear only for IsBreak, and
		/// the after level keeps CurrentLv while showing the new max and plus.
		/// </summary>
		public void SetCharStatus(GachaPage_ResultModel.GachaChar charInfo) {
			lblCharName.text = charInfo.MChar.Name;
			SetIconNotice(charInfo);
			iconElement.spriteName = GetCharElement(charInfo.MChar.Element);
			iconRarity.spriteName = string.Format("icon_star{0:D2}", charInfo.MChar.Rarity);
			// The star icon is 48 wide per star, so rarity 5 gives 240.
			iconRarity.width = RARITY_ICON_WIDTH * charInfo.MChar.Rarity;
			lblCost.text = charInfo.MChar.Cost.ToString();

			// current
			lv.LblCurrentValue.text = string.Format("{0}/{1}(+{2})", charInfo.CurrentLv, charInfo.CurrentMaxLv, charInfo.CurrentPlus);
			hp.LblCurrentValue.text = string.Format("{0}", charInfo.CurrentHp);
			atk.LblCurrentValue.text = string.Format("{0}", charInfo.CurrentAtk);

			// after
			if (charInfo.IsBreak) {
				// キャラクターが限界突破してるなら
				SetActiveAfterStatus(true);
				lv.LblAfterValue.text = string.Format("{0}/{1}(+{2})", charInfo.CurrentLv, charInfo.AfterMaxLv, charInfo.AfterPlus);
				hp.LblAfterValue.text = string.Format("{0}", charInfo.AfterHp);
				atk.LblAfterValue.text = string.Format("{0}", charInfo.AfterAtk);
			} else {
				SetActiveAfterStatus(false);
			}
		}
		
		private void SetActiveAfterStatus(bool isActive) {
			lv.LblAfterValue.gameObject.SetActive(isActive);
			hp.LblAfterValue.gameObject.SetActive(isActive);
			atk.LblAfterValue.gameObject.SetActive(isActive);

			lv.Arrow.SetActive(isActive);
			hp.Arrow.SetActive(isActive);
			atk.Arrow.SetActive(isActive);
		}

		private void SetIconNotice(GachaPage_ResultModel.GachaChar charInfo) {
			// IsNew wins over IsBreak, which wins over IsMax. With none of them, spriteName
			// becomes null and resizing is skipped.
			string iconName = null;

			// アイコン画像差し替え
			if (charInfo.IsNew) {
				iconName = "new";
			} else if (charInfo.IsBreak) {
				iconName = "over_icon_none";
			} else if (charInfo.IsMax) {
				iconName = "max";
			}
			iconNotice.spriteName = iconName;
			if (iconName == null) {
				return;
			}

			// スプライトの画像サイズに合わせる
			UISpriteData _spriteData = iconNotice.atlas.GetSprite(iconName);
			iconNotice.width = _spriteData.width;
			iconNotice.height = _spriteData.height;
		}
		
		/// <summary>
		/// Elements 1 to 3 map to three type icons. Any other value is reported to GachaManager as
		/// an error and yields null.
		/// </summary>
		private string GetCharElement(int element) {
			switch (element) {
			case 1:
				return "type_icon_r";
			case 2:
				return "type_icon_g";
			case 3:
				return "type_icon_b";
			default:
				GachaManager.OnError("GachaPage_Detailed. element warning. element is " + element, GachaErrorType.Error);
				return null;
			}
		}
		
		/// <summary>
		/// One stat row made of a current label, an after label and an arrow; SetActiveAfterStatus
		/// toggles the after label and arrow together.
		/// </summary>
		[System.Serializable]
		public class BeforeAfter {
			
			[SerializeField]
			private UILabel lblCurrentValue;
			[SerializeField]
			private UILabel lblAfterValue;
			[SerializeField]
			private GameObject arrow;
			
			public UILabel LblCurrentValue {
				get {
					return lblCurrentValue;
				}
			}
			
			public UILabel LblAfterValue {
				get {
					return lblAfterValue;
				}
			}
			
			public GameObject Arrow {
				get {
					return arrow;
				}
			}
		}
	}


	// SkillPage
	[System.Serializable]
	public class SkillPage {
		
		[SerializeField]
		private UILabel lblSkillName;
		[SerializeField]
		private UILabel lblSkillDescription;

		/// <summary>
		/// The name line holds the name and LV current/max in color markup, so level 2 of 5 reads
		/// as the name followed by LV: 2/5.
		/// </summary>
		public void SetSkillPage(string skillName, int skillLv, int maxSkillLv, string skillDescription) {
			lblSkillName.text = string.Format("{0} [abe4ff]LV[-]: [ffffff]{1}/{2}[-]", 
			                         skillName, 
			                         skillLv, 
			                         maxSkillLv);

			lblSkillDescription.text = skillDescription;
		}

		/// <summary>
		/// Placeholder for a missing skill. It is virtual so GvgSkillPage also clears its TP line.
		/// </summary>
		public virtual void SetSkillPage() {
			lblSkillName.text = "なし";
			lblSkillDescription.text = null;
		}
	}

	[System.Serializable]
	public class GvgSkillPage : SkillPage {

		[SerializeField]
		private UILabel lblSkillTpCost;

		/// <summary>
		/// Fills the shared name and description first, then a line with the TP cost and use count.
		/// </summary>
		public void SetSkillPage(string skillName, int skillLv, int maxSkillLv, string skillDescription, int tpCost, int skillCount) {
			SetSkillPage(skillName, skillLv, maxSkillLv, skillDescription);

			lblSkillTpCost.text = string.Format("[abe4ff]消費TP: [-][ffffff]{0} [abe4ff]使用回数: [ffffff]{1}[-]", 
			                           tpCost, 
			                           skillCount);
		}

		public override void SetSkillPage() {
			base.SetSkillPage();
			
			lblSkillTpCost.text = null;
		}
	}


	// ★のアイコンの幅
	private static readonly int RARITY_ICON_WIDTH = 48;

	// デフォルトで表示するSkillPageのIndex
	private static readonly int DEFAULT_SKILL_PAGE_INDEX = 1;


	[SerializeField]
	private CharStatus status;

	public CharStatus Status {
		get {
			return status;
		}
	}

	[SerializeField]
	private UILabel lblCharDescription;

	public UILabel LblCharDescription {
		get {
			return lblCharDescription;
		}
	}

	[SerializeField]
	private SkillPage missionSkill;

	public SkillPage MissionSkill {
		get {
			return missionSkill;
		}
	}

	[SerializeField]
	private GvgSkillPage regularSkill;

	public GvgSkillPage RegularSkill {
		get {
			return regularSkill;
		}
	}

	[SerializeField]
	private GvgSkillPage supportSkill;

	public GvgSkillPage SupportSkill {
		get {
			return supportSkill;
		}
	}

	[SerializeField]
	private UICenterOnChild centerOnChild = null;

	/// <summary>
	/// Written by the next/prev handlers, and overwritten from the centred page by
	/// UpdateSkillPageIndex every frame.
	/// </summary>
	private int skillPageIndex = 0;

	[SerializeField]
	private List<Transform> listSkillPage = null;

	/// <summary>
	/// Clamped into 0..Count-1, so pressing next on the last page centres on that same page again.
	/// </summary>
	private int SkillPageIndex {
		get {
			return skillPageIndex;
		}
		set {
			skillPageIndex = value;
			
			if (skillPageIndex < 0) {
				skillPageIndex = 0;
			} else if (skillPageIndex > listSkillPage.Count - 1) {
				skillPageIndex = listSkillPage.Count - 1;
			}
		}
	}
	
	
	// ================
	// MonoBehaviour
	// ================
	void Update () {
		// Reading the centred page every frame keeps the index correct after a drag as well as
		// after a button press.
		UpdateSkillPageIndex();
	}


	// ================
	// Public Methods
	// ================
	public void SetStatus(GachaPage_ResultModel.GachaChar charInfo) {
		status.SetCharStatus(charInfo);
		lblCharDescription.text = charInfo.MChar.Description;
		if (charInfo.MChar.HasQuestSkill) {
			// missionSkill
			missionSkill.SetSkillPage(charInfo.MChar.QuestSkill.Name,
			                          charInfo.MissionSkillLv,
			                          charInfo.MChar.QuestSkill.MaxLevel,
			                          charInfo.MChar.QuestSkill.Description);
		} else {
			missionSkill.SetSkillPage();
		}

		if (charInfo.MChar.HasGvGRegularSkill) {
			// regularSkill
			regularSkill.SetSkillPage(charInfo.MChar.GvGRegularSkill.Name,
			                          charInfo.GvgRegularSkillLv,
			                          charInfo.MChar.GvGRegularSkill.MaxLevel,
			                          charInfo.MChar.GvGRegularSkill.Description,
			                          charInfo.GvgRegularSkillTpCost,
			                          charInfo.GvgRegularSkillUseCount);
		} else {
			regularSkill.SetSkillPage();
		}
		
		if (charInfo.MChar.HasGvGSupportSkill) {
			// supportSkill
			supportSkill.SetSkillPage(charInfo.MChar.GvGSupportSkill.Name,
			                          charInfo.GvgSupportSkillLv,
			                          charInfo.MChar.GvGSupportSkill.MaxLevel,
			                          charInfo.MChar.GvGSupportSkill.Description,
			                          charInfo.GvgSupportSkillTpCost,
			                          charInfo.GvgSupportSkillUseCount);
		} else {
			supportSkill.SetSkillPage();
		}
		
	}

	/// <summary>
	/// Moves the panel left by one width per page index and shifts the clip offset by the same
	/// amount, so the default page is in view at once. With a 500-wide panel that is x -500 and
	/// clip offset 500.
	/// </summary>
	public void RepositionSkillPage() {
		skillPageIndex = DEFAULT_SKILL_PAGE_INDEX;

		UIPanel _skillPanel = transform.Find("SkillPage/ScrollView").GetComponent<UIPanel>();
		_skillPanel.transform.localPosition = new Vector3(-_skillPanel.width * DEFAULT_SKILL_PAGE_INDEX, _skillPanel.transform.localPosition.y, 0f);
		_skillPanel.clipOffset = new Vector2(_skillPanel.width * DEFAULT_SKILL_PAGE_INDEX, 0f);
	}
	
	public void OnNextSkillPage() {

		SkillPageIndex++;
		// Centres on the clamped page; Update then reads the centred object back.
		centerOnChild.CenterOn(listSkillPage[skillPageIndex]);
	}
	
	public void OnPrevSkillPage() {

		SkillPageIndex--;
		centerOnChild.CenterOn(listSkillPage[skillPageIndex]);
	}

	public void UpdateSkillPageIndex() {
		// With no centred object yet, the arrows and lamps keep their current state.
		if (centerOnChild.centeredObject == null) {
			return;
		}
		
		// If the centred object is not in listSkillPage, the index stays as it was.
		for (int i = 0; i < listSkillPage.Count; i++) {
			if (centerOnChild.centeredObject.transform == listSkillPage[i]) {
				skillPageIndex = i;
				break;
			}
		}
		
		SetActiveArrowImage();
		SetLampImage();
	}

	public void PlayAnim() {
		Animation anim = GetComponent<Animation>();
		anim.Play("GachaResultStatus_Open");
	}


	// =================
	// Private Methods
	// =================
	private void SetActiveArrowImage() {
		Transform modelParent = transform.Find("SkillPage/Arrow");

		// The first page shows only the right arrow, the last page only the left, and middle pages
		// show both. With a single page, the first branch wins.
		if (skillPageIndex <= 0) {
			modelParent.Find("RightArrow").gameObject.SetActive(true);
			modelParent.Find("LeftArrow").gameObject.SetActive(false);
		} else if (skillPageIndex >= listSkillPage.Count - 1) {
			modelParent.Find("RightArrow").gameObject.SetActive(false);
			modelParent.Find("LeftArrow").gameObject.SetActive(true);
		} else {
			modelParent.Find("RightArrow").gameObject.SetActive(true);
			modelParent.Find("LeftArrow").gameObject.SetActive(true);
		}
	}

	private void SetLampImage() {
		for (int i = 0; i < listSkillPage.Count; i++) {
			// Lamps are found by index as Lamp0, Lamp1 and so on, one for each entry in
			// listSkillPage.
			UISprite lamp = transform.Find("SkillPage/Lamp/Lamp" + i).GetComponent<UISprite>();
			
			// The centred page's lamp gets page_lanp01 and every other lamp gets page_lanp00.
			if (i == skillPageIndex) {
				lamp.spriteName = "page_lanp01";
			} else {
				lamp.spriteName = "page_lanp00";
			}
		}
	}
}
