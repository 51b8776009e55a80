/*
 * Describes one passive skill for display. It is built either from master data, where the caller
 * supplies the type and active state, or from a parsed dictionary with "skill_name",
 * "skill_description", "skill_id", "active" and an optional "skill_type". The type is Ship or
 * Parts, and Parts is used whenever no type is given.
 */
using System.Collections.Generic;

/// <summary>
/// ギルドバトルの pvp_history_party.xml
/// </summary>
public class GuildBattlePartyPassiveSkillInfo
{
    /// <summary>
    /// パッシブスキルのタイプ
    /// </summary>
    public enum PassiveSkillType {
        /// <summary> 船パッシブ </summary>
        Ship = 1,
        /// <summary> パーツパッシブ </summary>
        Parts = 2,
    }

    private int skillId = -1;
    private bool isActive = true;
    private string skillName = string.Empty;
    private string skillDescription = string.Empty;
    private PassiveSkillType skillType = PassiveSkillType.Parts;

    /// <summary> スキルID </summary>
    public int SkillId {
        get { return skillId; }
    }

    /// <summary> スキルが有効かどうか </summary>
    public bool IsActive {
        get { return isActive; }
    }
    
    /// <summary> スキル名 </summary>
    public string SkillName {
        get { return skillName; }
    }
    
    /// <summary> スキル詳細 </summary>
    public string SkillDescription {
        get { return skillDescription; }
    }
    
    /// <summary> スキル種類 </summary>
    public PassiveSkillType SkillType {
        get { return skillType; }
    }

    /// <summary>
    /// masterdataから作成する
    /// </summary>
    public GuildBattlePartyPassiveSkillInfo(MPassiveSkillGuild mSkill, PassiveSkillType type, bool active) {
        skillName = mSkill.Name;
        skillDescription = mSkill.Description;
        skillId = mSkill.SkillId;
        isActive = active;
        skillType = type;
    }

    /// <summary>
    /// xmlデータから作成する
    /// </summary>
    public GuildBattlePartyPassiveSkillInfo(Dictionary<string, object> data) {
        skillName = data.GetObject<string>("skill_name");
        skillDescription = data.GetObject<string>("skill_description");
        skillId = data.GetObject<int>("skill_id");
        // The skill is active only when "active" is exactly 1.
        isActive = data.GetObject<int>("active") == 1;

        if (data.ContainsKey("skill_type")) {
            // The integer is cast without checking, so a value other than 1 or 2 is stored as an
            // undefined PassiveSkillType.
            skillType = (PassiveSkillType)data.GetObject<int>("skill_type");
        } else {
            skillType = PassiveSkillType.Parts;
        }
    }
}
