/*
 * Fills the potential panel on the detail screen. CreatePanel runs once and builds four
 * PotentialPanel entries in the grid. SetData then fills the awakening-skill block, the potential
 * icon and level, and each panel. For a character without a potential, SetData changes nothing, so
 * the widgets keep whatever they last showed.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaPage_DetailedPotential : MonoBehaviour {

	[SerializeField]
	private UILabel lblAwakeSkillName;
	[SerializeField]
	private GameObject goAwakeSkillLv;
	[SerializeField]
	private GameObject goExecuteTime;
	[SerializeField]
	private GameObject goEffectTime;
	[SerializeField]
	private UILabel lblDescription;
	[SerializeField]
	private GameObject goDontHaveAwakeSkill;

	[SerializeField]
	private UISprite iconPotential;
	[SerializeField]
	private UILabel lblPotentialLv;
	[SerializeField]
	private UIScrollView potentialScrollView;
	[SerializeField]
	private UIGrid potentialGrid;

	private List<PotentialPanel> listPotentialPanel = null;

	public void CreatePanel() {
		listPotentialPanel = new List<PotentialPanel>();
		// Four panels, matching the fixed maximum of 4 shown in the potential level label.
		for (int i = 0; i < 4; i++) {
			listPotentialPanel.Add(PotentialPanel.Create(potentialGrid, i));
		}
		
		potentialGrid.repositionNow = true;
	}

	public void SetData(GachaPage_ResultModel.GachaChar charInfo) {
		if (charInfo.MChar.HasCharPotential) {
			SetAwakeSkillInfo(charInfo);
			
			SetPotentialInfo(charInfo);
		}
	}

	private void SetAwakeSkillInfo(GachaPage_ResultModel.GachaChar charInfo) {
		if (charInfo.MChar.HasGvgAwakeningSkill) {
			goDontHaveAwakeSkill.SetActive(false);
			goAwakeSkillLv.SetActive(true);
			goExecuteTime.SetActive(true);
			goEffectTime.SetActive(true);

			UILabel lblAwakeSkillLv = goAwakeSkillLv.transform.Find("Label_Value").GetComponent<UILabel>();
			UILabel lblExecuteTime = goExecuteTime.transform.Find("Label_Value").GetComponent<UILabel>();
			UILabel lblEffectTime = goEffectTime.transform.Find("Label_Value").GetComponent<UILabel>();

			// The skill level is one above PotentialLv, so potential 0 shows level 1 and potential
			// 4 shows level 5.
			int _awakeSkillLv = charInfo.PotentialLv + 1;


			lblAwakeSkillName.text = charInfo.MChar.GvgAwakeningSkill.Name;
			lblAwakeSkillLv.text = _awakeSkillLv.ToString();
			// A time of zero or less shows as --. A positive time gets the seconds suffix, so 10
			// becomes 10秒.
			if (charInfo.MChar.GvgAwakeningSkill.GetExecuteTime(_awakeSkillLv) > 0) {
				lblExecuteTime.text = charInfo.MChar.GvgAwakeningSkill.GetExecuteTime(_awakeSkillLv) + "秒";
			} else {
				lblExecuteTime.text = "--";
			}
			if (charInfo.MChar.GvgAwakeningSkill.GetEffectedTime(_awakeSkillLv) > 0) {
				lblEffectTime.text = charInfo.MChar.GvgAwakeningSkill.GetEffectedTime(_awakeSkillLv) + "秒";
			} else {
				lblEffectTime.text = "--";
			}

			lblDescription.text = charInfo.MChar.GvgAwakeningSkill.Description;
		} else {
			// Without the skill, the name and description are cleared and the level and time rows
			// are hidden.
			goDontHaveAwakeSkill.SetActive(true);

			lblAwakeSkillName.text = null;
			goAwakeSkillLv.SetActive(false);
			goExecuteTime.SetActive(false);
			goEffectTime.SetActive(false);
			lblDescription.text = null;
		}
	}

	private void SetPotentialInfo(GachaPage_ResultModel.GachaChar charInfo) {
		// Resets the scroll view to its start for each character.
		potentialScrollView.SetDragAmount(0f, 0f, false);

		// Potential level 3 gives sprite PotentialIcon_Lv03 and label 3/4.
		iconPotential.spriteName = string.Format("PotentialIcon_Lv{0:D2}", charInfo.PotentialLv);
		lblPotentialLv.text = string.Format("{0}/{1}", charInfo.PotentialLv, 4);

		// Each panel receives its own index and the character, and fills itself.
		for (int i = 0; i < listPotentialPanel.Count; i++) {
			listPotentialPanel[i].SetPanelInfo(i, charInfo);
		}

	}
}
