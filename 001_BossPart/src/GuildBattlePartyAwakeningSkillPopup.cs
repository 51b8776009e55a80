/*
 * Fills a popup describing a character's guild-battle awakening skill and moves it next to that
 * character. SetData activates the object, moves it to the character's PopupPosition anchor, and
 * writes the skill's name, description, level over max level, and execution and effect durations.
 */
using UnityEngine;

public class GuildBattlePartyAwakeningSkillPopup :MonoBehaviour
{
	[SerializeField]
	private UILabel skillNameLabel;
	[SerializeField]
	private UILabel skillDescriptionLabel;
	[SerializeField]
	private UILabel skillLvLabel;
	[SerializeField]
	private UILabel skillTimeLabel;
	[SerializeField]
	private UILabel skillValueTimeLabel;

	private static readonly string TIME_UNIT = "秒";
	private static readonly string NONE_TIME = "--";

	/// <summary>
	/// データ.
	/// </summary>
	/// <param name="c">C.</param>
	public void SetData(GuildBattlePartySelectMemberAwakeningChar c){

		gameObject.SetActive (true);

		this.transform.position = c.PopupPosition.transform.position;

		MGvgAwakeningSkill gvgSkill = c.UserChar.GvgAwakeningSkill;

		// 技名.
		skillNameLabel.text = gvgSkill.Name;

		// 技説明.
		skillDescriptionLabel.text = gvgSkill.Description;

		// 最大Lv.
		int lv = c.UserChar.PotentialLv + 1;
		// The displayed level is PotentialLv plus one, so a PotentialLv of 0 shows as 1/MaxLv; the
		// same lv is passed to both duration lookups below.
		skillLvLabel.text = lv + "/" + gvgSkill.MaxLv;

		// 発動時間.
		int week_up_time = c.UserChar.GetGvgAwakeningSkillExecuteTime(lv);
		// A duration of zero or less shows "--"; otherwise the seconds unit is appended, so 5
		// becomes "5秒". The effect duration below follows the same rule.
		skillTimeLabel.text = ( week_up_time > 0 )? week_up_time + TIME_UNIT : NONE_TIME;

		// 持続時間.
		int week_effected_time = c.UserChar.GetGvgAwakeningSkillEffectedTime(lv);
		skillValueTimeLabel.text = ( week_effected_time > 0 )? week_effected_time + TIME_UNIT : NONE_TIME;
	}
}
