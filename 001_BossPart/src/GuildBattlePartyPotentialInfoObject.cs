/*
 * Copies a potential skill's name and description into two serialized UILabels, which must be
 * assigned in the inspector.
 */
using UnityEngine;

/// <summary>
/// ギルドバトルの編成を選ぶ画面のパーツ潜在スキル表示部のポップアップのみで使用するクラス
/// </summary>
public class GuildBattlePartyPotentialInfoObject : MonoBehaviour {
    [SerializeField] private UILabel skillNameLabel;
    [SerializeField] private UILabel skillValueLabel;

    /// <summary>
    /// 表示情報を設定する
    /// </summary>
    public void SetData(GuildBattlePartyPotentialInfo skill) {
        skillNameLabel.text = skill.SkillName;
        skillValueLabel.text = skill.SkillDescription;
    }
}
