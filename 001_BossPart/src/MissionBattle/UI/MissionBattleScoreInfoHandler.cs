/*
 * Keeps the battle score and shows it as a ten-digit zero-padded label, e.g. 1234 as 0000001234.
 * Awake zeroes it, addScore adds to it and SetScore replaces it.
 */
using UnityEngine;

namespace MissionBattle.UI
{
	public class MissionBattleScoreInfoHandler : MonoBehaviour
	{
		public UILabel labelCountScore;

		private long nowCountScore {
			get;
			set;
		}
		
		private long prevCountScore {
			get;
			set;
		}

		private void Init() {
			nowCountScore = 0;
			labelCountScore.text = nowCountScore.ToString("D10");
		}

		private void Awake() {
			Init();
		}
		
		/// <summary>
		/// Nothing clamps the total, so a negative result shows with a sign, e.g. -0000000005.
		/// </summary>
		public void addScore(long addCountScore) {
			nowCountScore += addCountScore;
			labelCountScore.text = nowCountScore.ToString("D10");
		}

		public void SetScore(long score) {
			nowCountScore = score;
			labelCountScore.text = nowCountScore.ToString("D10");
		}
	}
}
