/*
 * Holds one potential skill parsed from a dictionary, taking its name from "label" and its
 * description from "value".
 */
using System.Collections.Generic;

/// <summary>
/// ギルドバトルの pvp_history_party.xml
/// </summary>
public class GuildBattlePartyPotentialInfo
{
    private string skillName = string.Empty;
    private string skillDescription = string.Empty;

    /// <summary> スキル名 </summary>
    public string SkillName {
        get { return skillName; }
    }
    
    /// <summary> スキル詳細 </summary>
    public string SkillDescription {
        get { return skillDescription; }
    }

    /// <summary>
    /// xmlデータからパースする
    /// </summary>
    public GuildBattlePartyPotentialInfo(Dictionary<string, object> data) {
        skillName = data.GetObject<string>("label");
        skillDescription = data.GetObject<string>("value");
    }
}
