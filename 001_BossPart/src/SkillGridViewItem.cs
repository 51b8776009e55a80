using UnityEngine;

/// <summary>
/// One row of the guild battle skill list (GvGSkillWindow): icon, name, TP cost and remaining
/// uses of a skill, greyed when the current TP or the remaining uses do not allow it.
/// </summary>
public class SkillGridViewItem : MonoBehaviour
{
	private static readonly Color CanUseColor = Color.white;
	private static readonly Color CannotUseColor = Color.gray;

	private SkillData skillData;
	private long currentTP;

	public void SetNoSkillData()
	{
		skillData = null;
		name = "0";
		SetLabel("SkillNameLabel", GvGStrings.DontHaveSkill, CannotUseColor);
		SetLabel("TP/UseTPLabel", null, CannotUseColor);
		SetLabel("RestCount/RestCountLabel", null, CannotUseColor);
		GetSprite("Icon/IconBaseSprite").spriteName = "bg_0";
		GetSprite("Icon/IconSprite").spriteName = "no_skill";
		SetSelected(false);
	}

	public void SetSkillData(int index, SkillData skillData, long currentTP)
	{
		this.skillData = skillData;
		this.currentTP = currentTP;
		Color color = Usable() ? CanUseColor : CannotUseColor;
		SetLabel("SkillNameLabel", skillData.name, color);
		SetLabel("TP/UseTPLabel", skillData.tp.ToString(), color);
		int rest = skillData.GetRestUseNum();
		SetLabel("RestCount/RestCountLabel", (rest == int.MaxValue ? GvGStrings.Unlimited : rest.ToString()) + GvGStrings.RestCountSuffix, color);
		GetSprite("Icon/IconBaseSprite").spriteName = "bg_" + (skillData.element < 0 || 3 < skillData.element ? 0 : skillData.element);
		UISprite icon = GetSprite("Icon/IconSprite");
		icon.color = skillData.GetIconColor();
		icon.spriteName = "skill_" + skillData.iconID;
	}

	public void SetSelected(bool selected)
	{
		NGUITools.SetActive(transform.FindChild("SelectedSprite").gameObject, selected);
	}

	/// <summary>Enabled, affordable with the current TP and with uses left.</summary>
	public bool Usable()
	{
		return skillData != null && skillData.enabled && skillData.tp <= currentTP && skillData.GetRestUseNum() > 0;
	}

	private void SetLabel(string path, string text, Color color)
	{
		UILabel label = transform.FindChild(path).GetComponent<UILabel>();
		label.text = text;
		label.color = color;
		NGUITools.SetActive(label.gameObject, text != null);
	}

	private UISprite GetSprite(string path)
	{
		return transform.FindChild(path).GetComponent<UISprite>();
	}
}
