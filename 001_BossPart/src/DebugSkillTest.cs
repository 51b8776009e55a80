using UnityEngine;

/// <summary>
/// Debug menu of the guild battle: plays the attack performance of a skill effect from the first
/// own ship on the first rival ship, without a server action.
/// </summary>
public class DebugSkillTest : MonoBehaviour
{
	private const int DEBUG_DAMAGE = 100;

	private PerformanceAttack perf;

	public void Play(int effectNo)
	{
		GuildShipManager gsm = GuildShipManager.instance;
		if (gsm == null || gsm.my_guild_ship.Count == 0 || gsm.rival_guild_ship.Count == 0)
		{
			Debug.Log("DebugSkillTest: no ships");
			return;
		}
		if (perf != null)
		{
			Destroy(perf);
		}
		perf = gameObject.AddComponent<PerformanceAttack>();
		perf.Init(0, gsm.my_guild_ship[0], gsm.rival_guild_ship[0], DEBUG_DAMAGE, 0, "DebugSkillTest", "debug", effectNo.ToString());
	}
}
