/*
 * Fills a skill window's name and effect labels from either skill type; ship passive skills are
 * always fully opaque, while guild battle skills are drawn at half alpha when inactive.
 */
using UnityEngine;

public class SkillWindowUI : MonoBehaviour
{
	/// <summary>	スキルの効果を表示するラベル
	public UILabel m_lblSkillData;
	
	/// <summary>	スキル名を表示するラベル
	public UILabel m_lblSkillName;

	public void SetParam( TUserShip.PassiveSkill skill )
	{
		this.m_lblSkillName.text = skill.Value.Name;
		this.m_lblSkillData.text = skill.Value.Description;
		this.GetComponent< UIWidget >().alpha = 1.0f;
	}

	public void SetParam( GuildBattlePartyPassiveSkillInfo skill )
	{
		this.m_lblSkillName.text = skill.SkillName;
		this.m_lblSkillData.text = skill.SkillDescription;
		this.GetComponent< UIWidget >().alpha = ( skill.IsActive ) ? 1.0f : 0.5f;
	}
}
