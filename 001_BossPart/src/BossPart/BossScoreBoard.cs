/*
 * Static calculators for what a hit on a boss enemy ship yields. Score is half the damage, plus a
 * bonus on a kill scaled by the boss's remaining attack time and the elapsed turn count. Gold and
 * CP are read from the ship's info, falling back to 1000 if reading them throws.
 */
using UnityEngine;
using System.Linq.Expressions;
using System;

namespace BossPart{ 
	public class BossScoreBoard{

		public static long DropScorePointCalculator(long damage, BossEnemyShipControl esc) {
			// 攻撃ターンに応じて得られるスコアが変化する
			float tmpRatio = 1.0f;			// 残り時間割合 敵は被ダメージを受けると攻撃時間がリセットされる

			// 敵が現在の攻撃ターンに移ってからのスコア獲得を計算
			long tmpDamageScore = (long)(damage * 0.5f);	// 与ダメージ

			// The ratio is the boss's now/default attack time and stays 1 when no boss is found;
			// half the damage is scored either way.
			if(BossEnemyShipManager2.Instance!=null
				&& BossEnemyShipManager2.Instance.GetBossEnemy()!=null
			){
				tmpRatio = BossEnemyShipManager2.Instance.GetBossEnemy().GetComponent<BossEnemyShipAiBase>().attack_turn_info.Now_attack_time;
				tmpRatio = tmpRatio / BossEnemyShipManager2.Instance.GetBossEnemy().GetComponent<BossEnemyShipAiBase>().attack_turn_info.Def_attack_time;
			}

			if(esc.IsDead()){
				// 倒されたときのみ経過ターン数(残り時間割合分)に応じて得られるスコアが変化する
				int tmpTurn = BossBattlePhaseManager.Instance.turn;	// 経過ターン数
				// Example: ratio 0.5 at turn 1 gives 5.5; at turn 3, 5.5/2.25 ≈ 2.44; at turn 6 it
				// is about 0.72, which is raised to 1 below.
				float tmpRatio2 = (tmpRatio + 5.0f) / (float)System.Math.Pow( 1.5, (tmpTurn-1) );

				if(tmpRatio2 < 1.0f){
					tmpRatio2 = 1.0f;
				}

				int tmpPoint = 1000;
				// Any exception while reading the score, such as a null enemy_ship_info, falls
				// back to 1000. Example: damage 200, score 1000 and a factor of 5.5 give 100 +
				// 5500 = 5600.
				try{
					tmpPoint = esc.enemy_ship_info.score;
				}catch(System.Exception e){
					DebugUtils.Log(e.ToString());
					tmpPoint = 1000;
				}

				// 敵スコアを足す
				tmpDamageScore += (long)(tmpPoint * tmpRatio2);
				DebugUtils.Log("score:"+tmpDamageScore.ToString());
			}

			return tmpDamageScore;
		}

		public static long DropGoldPointCalculator(BossEnemyShipControl esc) {
			int tmpPointG = 1000;
			try{
				tmpPointG = esc.enemy_ship_info.gold;
			}catch(System.Exception e){
				DebugUtils.Log(e.ToString());
				tmpPointG = 1000;
			}
			DebugUtils.Log("tmpPointG:"+tmpPointG);
			return tmpPointG;
		}

		/// <summary>
		/// Same fallback to 1000 as gold, reading cp instead.
		/// </summary>
		public static long DropCPPointCalculator(BossEnemyShipControl esc) {
			int tmpPointCP = 1000;
			try{
				tmpPointCP = esc.enemy_ship_info.cp;
			}catch(System.Exception e){
				DebugUtils.Log(e.ToString());
				tmpPointCP = 1000;
			}
			DebugUtils.Log("tmpPointCP:"+tmpPointCP);
			return tmpPointCP;
		}
	}
}
