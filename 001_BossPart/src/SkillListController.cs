/*
 * Loads the skill window prefab, then passes the first argument to it as either a ship or a guild
 * battle party info; any other type is ignored.
 */
using UnityEngine;

public class SkillListController : BaseViewController
{
    public SkillWindowBaseUI m_clsSkillWindowBaseUI;

    public override void SetPageMoveArgs(object[] args)
    {
        m_clsSkillWindowBaseUI.LoadPrefab();
        if (args[0] is TUserShip)
        {
            m_clsSkillWindowBaseUI.SetParam( (TUserShip)args[0] );
        }
        else if (args[0] is GuildBattlePartyPartyInfo)
        {
            m_clsSkillWindowBaseUI.SetParam((GuildBattlePartyPartyInfo)args[0]);
        }
    }
}
