/*
 * Accumulates a mission's score, plus gold and CP points split between the follower and boss
 * parts. It also keeps damage totals, the enemy count and survival seconds. Its static methods
 * forward drop and gauge calculations to FollowerScoreBoard or BossScoreBoard, or to
 * Element.GetCoef with fixed arguments 0.5, 2 and 1. A per-item drop flag table of "0"/"1" strings
 * is built by InitDropItemGetFlagTbl, set by UpdateDropItemGetFlagTbl and exported as CSV.
 */
using UnityEngine;
using BossPart;
using MissionBattle.Follower;

namespace MissionBattle {
	public class MissionScoreBoard : BaseSingleton<MissionScoreBoard> {

		public long Score;
		public long FollowerPointG;
		public long FollowerPointCP;
		public long BossPointG;
		public long BossPointCP;

		/// <summary>
		/// Combined totals are computed on each read from the follower and boss fields.
		/// </summary>
		public long PointG {
			get { return FollowerPointG + BossPointG; }
		}

		public long PointCP {
			get { return FollowerPointCP + BossPointCP; }
		}

		// ダメージ割合カウント用
		public long TotalFollowerDamage;
		public long TotalBossDamage;

		public long enemyCount;
		// 生き残った時間
		public long FollowerSec;
		public long BossSec;

		public static long FollowerCalcDropCP(int cp, float targetDispToDeadTime, float targetDispToAttackTime, float compTimingPer, float limitPer, float minusForMinPer) {
			return FollowerScoreBoard.DropCPPointCalculator(cp, targetDispToDeadTime, targetDispToAttackTime, compTimingPer, limitPer, minusForMinPer );
		}

		public static long BossCalcDropCP(BossEnemyShipControl esc) {
			return BossScoreBoard.DropCPPointCalculator(esc);
		}

		public static long FollowerCalcDropGold(int gold, float targetDispToDeadTime, float targetDispToAttackTime, float compTimingPer, float limitPer, float minusForMinPer) {
			return FollowerScoreBoard.DropGoldPointCalculator(gold, targetDispToDeadTime, targetDispToAttackTime,compTimingPer,limitPer,minusForMinPer);
		}

		public static long BossCalcDropGold(BossEnemyShipControl esc) {
			return BossScoreBoard.DropGoldPointCalculator(esc);
		}

		public static long FollowerCalcDropScore(long score, float targetDispToDeadTime, float targetDispToAttackTime) {
			return FollowerScoreBoard.DropScorePointCalculator(score, targetDispToDeadTime, targetDispToAttackTime);
		}

		public static long BossCalcDropScore(long damage, BossEnemyShipControl esc) {
			return BossScoreBoard.DropScorePointCalculator(damage, esc);
		}

		public static long DamageCalcDropScore(long damage) {
			// Halves the damage and rounds down, so 7 becomes 3.
			return Mathf.FloorToInt( damage / 2f);
		}

		public void AddScore(long add_score) {
			this.Score += add_score;
		}
		
		public void AddFollowerPointG(long add_pointG) {
			this.FollowerPointG += add_pointG;
		}
		
		public void AddFollowerPointCP(long add_pointCP) {
			this.FollowerPointCP += add_pointCP;
		}
		
		public void AddBossPointG(long add_pointG) {
			this.BossPointG += add_pointG;
		}
		
		public void AddBossPointCP(long add_pointCP) {
			this.BossPointCP += add_pointCP;
		}

		private string[] _dropItemGetFlagTbl;
		
		public void InitDropItemGetFlagTbl(int tblCnt)
		{
			// A zero or negative count returns early and leaves any earlier table, or null, in
			// place.
			if (tblCnt <= 0) { return; }
			
			string[] table = new string[tblCnt];
			for (var i = 0; i < table.Length; i++) {
				table[i] = "0";
			}
			
			_dropItemGetFlagTbl = table;
		}
		
		public void UpdateDropItemGetFlagTbl(int index)
		{
			// Needs a table from InitDropItemGetFlagTbl with index inside its length.
			_dropItemGetFlagTbl[index] = "1";
		}
		
		public bool IsUpdatedDropItemGetFlagTbl(int index)
		{
			// A missing table or an index at or past the end both give false.
			if (_dropItemGetFlagTbl != null && index < _dropItemGetFlagTbl.Length) 
			{
				if (_dropItemGetFlagTbl[index] == "1") {
					return true;
				}
			}
			return false;
		}
		
		public string GetDropItemGetFlagCsv()
		{
			// string[] => string
			if (_dropItemGetFlagTbl != null) {
				// With three items and only the second obtained, this returns "0,1,0"; it returns
				// null when no table exists.
				return string.Join(",", _dropItemGetFlagTbl);
			}
			return null;
		}
		
		public string GetDropItemGetBattleNumCsv()
		{
			// Flags "0,1,1" produce "2,3", using 1-based positions; the result stays empty when
			// there is no table or nothing was obtained.
			string result = string.Empty;

			// string[] => string
			if(_dropItemGetFlagTbl != null) {
				// Unused tail entries stay null, so only the first cnt entries are joined into
				// the result.
				string[] table = new string[_dropItemGetFlagTbl.Length];
				int cnt = 0;
				for (int i=0; i<_dropItemGetFlagTbl.Length; i++) {
					if (_dropItemGetFlagTbl[i] == "1") {
						table[cnt] = (i+1).ToString();
						cnt++;
					}
				}
				result = string.Join(",", table, 0, cnt);
			}

			return result;
		}
		
		public static int SkillGaugeCalculator(float skillPoint, Element.ELEMENT attackElement, Element.ELEMENT targetElement)
		{
			return FollowerScoreBoard.SkillGaugeCalculator(skillPoint, attackElement, targetElement);
		}
		
		public static int SkillGaugeChainBonusCalculator(int chain_num)
		{
			return FollowerScoreBoard.SkillGaugeChainBonusCalculator(chain_num);
		}
		
		public static int RushGaugeCalculator()
		{
			return FollowerScoreBoard.RushGaugeCalculator();
		}
		
		public static int RushGaugeChainBonusCalculator(int chain_num)
		{
			return FollowerScoreBoard.RushGaugeChainBonusCalculator(chain_num);
		}
		
		public static float GetElementCoef(Element.ELEMENT self_elem, Element.ELEMENT enemy_elem)
		{
			// Both coefficient getters pass the same arguments, so they currently return equal
			// values.
			return Element.GetCoef(self_elem, enemy_elem, 0.5f, 2f, 1f);
		}
		
		public static float GetSkillPointUpCoef(Element.ELEMENT self_elem, Element.ELEMENT enemy_elem)
		{
			return Element.GetCoef(self_elem, enemy_elem, 0.5f, 2f, 1f);
		}

        void OnDestroy() {
			// Clears the shared singleton field so later static access finds null instead of a
			// destroyed object.
			MissionBattle.MissionScoreBoard.instance = null;
		}
	}
}
