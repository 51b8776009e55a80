/*
 * Computes the damage the party deals to the enemy manager's current target. It takes a quarter of
 * total attack, scales it by the element coefficient and the rush or burst multiplier, and
 * subtracts defense where the defense type applies. The result is floored, randomized by ±10%,
 * truncated, and never below 1.
 */
using System;
using System.Linq;
using UnityEngine;

namespace MissionBattle.Follower.Player
{
	public class CulcDamage
	{
		public CulcDamage()
		{

		}

		public static long CalcEnemyDamage(BattlePartyData bpd, FollowerEnemyManager fem)
		{
			FollowerRushModeManager rmm = BaseSingleton<FollowerRushModeManager>.Instance;
            FollowerEnemyShipControl targetControl = fem.TargetShipControl;

			Element.ELEMENT player_elem = Element.GetElement(bpd.Element);
			Element.ELEMENT enemy_elem = targetControl.shipInfo.element;
			float element_coef = Element.GetCoef(player_elem, enemy_elem, 0.5f, 4.0f, 1.0f);

			// Burst is checked before rush: 2.2 for burst, 1.2 for rush, 1.0 otherwise.
			float rushCoef = rmm.IsBurst ? 2.2f : rmm.IsRush ? 1.2f : 1.0f;

			float result = 0;

			result += bpd.TotalAttack * 0.25f;
			result *= element_coef * rushCoef;


			BaseBattleShipInfo.DEFENSE_TYPE playerState = rmm.IsBurst || rmm.IsRush ? BaseBattleShipInfo.DEFENSE_TYPE.RUSH : BaseBattleShipInfo.DEFENSE_TYPE.NORMAL;
			long calcDef = 0;
			// Defense counts when the enemy's type is NORMAL, or when its enum name contains the
			// player's state name (RUSH while rushing or bursting, NORMAL otherwise); in every
			// other case it is 0.
			if(targetControl.shipInfo.defense_type == BaseBattleShipInfo.DEFENSE_TYPE.NORMAL)
			{
				calcDef = targetControl.shipInfo.defense;
			}
			else if(targetControl.shipInfo.defense_type.ToString().Contains(playerState.ToString()))
			{
				calcDef = targetControl.shipInfo.defense;
			}

			result -= calcDef;

			// Example: attack 400 gives 100; at ×1 with defense 30 that is 70, and the random
			// factor yields roughly 63–77 after truncation. Zero or negative results become 1.
			long D_result = (long)(Mathf.Floor(result) * UnityEngine.Random.Range(0.9f,1.1f));

			if (D_result <= 0)
			{
				D_result = 1;
			}

			return D_result;
		}
	}
}
