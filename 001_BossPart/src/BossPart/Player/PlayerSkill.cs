/*
 * Entry points for skill button presses. In boss mode, PlayerSkill passes the press to the HUD
 * unless the player ship is dead, and PlayerSkillDesc passes it to the HUD's description handler.
 * Outside boss mode, both do nothing.
 */
using UnityEngine;

namespace BossPart.Player
{
	public class PlayerSkill 
	{
		public void execute(BattlePartyData bpd)
		{	
			if(BaseSingleton<MissionBattle.MissionBattleManager>.Instance.IsBoss) {

				// Only the skill press checks for a dead ship; the description press is always
				// forwarded.
				if(BossQuestBattleManager.Instance.PlayerShip.IsDead()) {
					return;
				}
				BossHudManager.Instance.OnPressSkill(bpd);
			} else {
				//Challenge用
			}
		}
	}

	public class PlayerSkillDesc
	{
		public void execute(BattlePartyData bpd)
		{	
			if(BaseSingleton<MissionBattle.MissionBattleManager>.Instance.IsBoss) {
				
				BossHudManager.Instance.OnPressDesc(bpd);
			} else {
				//Challenge用
			}
		}
	}
}
