/*
 * Holds the follower part's mission battle tuning values as compile-time constants, which are all
 * floats except the int RUSH_POINT; nothing here computes with them.
 */
namespace MissionBattle.Follower {
	public class Param {
		//===MISSIONBATTLE用===
		public const float MIN = 0F;
		/// <summary>
		/// The two random bounds give a band from 0.9 to 1.1, which is 10% either side of 1.
		/// </summary>
		public const float PLAYER_ATTACK_MIN_RAND = 0.9F;
		public const float PLAYER_ATTACK_MAX_RAND = 1.1F;
		public const float PLAYER_ATTACK_COEF = 0.25F;
		
		public const float PLAYER_ATTACK_HIGH_COMPATIBLE = 4f;
		public const float PLAYER_ATTACK_DEF_COMPATIBLE = 1f;
		public const float PLAYER_ATTACK_LOW_COMPATIBLE = 0.5f;
		
		public const float RUSH_COEF = 1.2f;
		public const float BURST_RUSH_COEF = 2.2f;
		
		public const float SKILL_HIGH_COMPATIBLE = 1.2f;
		public const float SKILL_DEF_COMPATIBLE = 1f;
		
		public const int RUSH_POINT = 10;
		
		public const float SKILL_CHAIN_COEF = 3f;
		public const float RUSH_CHAIN_COEF = 5f;
		/// <summary>
		/// CHAIN_MAX is a float like the chain coefficients, while MissionBattleManager counts
		/// chains as ints.
		/// </summary>
		public const float CHAIN_MAX = 3f;
		//===MISSIONBATTLE用===
		
	}
}
