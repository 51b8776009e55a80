/*
 * Static formulas that turn battle results into integer rewards and gauge amounts. Drop points for
 * CP or gold shrink when a target died late relative to its attack time, score comes from damage
 * or from timing, and the skill and rush gauges get chain bonuses. Each method floors its float
 * result, and the class holds no state.
 */
using UnityEngine;

namespace MissionBattle.Follower
{
    public class FollowerScoreBoard
    {
        public static long DropCPPointCalculator(int cp, float targetDispToDeadTime, float targetDispToAttackTime,
            float compTimingPer, float limitPer, float minusForMinPer)
        {
            return DropCalculator(cp, targetDispToDeadTime, targetDispToAttackTime, compTimingPer, limitPer, minusForMinPer);
        }
        public static long DropGoldPointCalculator(int gold, float targetDispToDeadTime, float targetDispToAttackTime,
            float compTimingPer, float limitPer, float minusForMinPer)
        {
            return DropCalculator(gold, targetDispToDeadTime, targetDispToAttackTime, compTimingPer, limitPer, minusForMinPer);
        }

        private static long DropCalculator(int point, float targetDispToDeadTime, float targetDispToAttackTime,
            float compTimingPer, float limitPer, float minusForMinPer)
        {
            // If dead time divided by attack time reaches compTimingPer, the full point is kept;
            // otherwise the multiplier is 1 + minusForMinPer × floor(attack − dead), clamped to
            // [limitPer, 1]. Example: point 100, dead 3, attack 10, compTimingPer 0.5 gives a
            // ratio of 0.3; with minusForMinPer −0.05 the multiplier is 1 − 0.35 = 0.65, so the
            // result is 65.
            return Mathf.FloorToInt((point * (targetDispToDeadTime / targetDispToAttackTime >= compTimingPer ?
                1.0f : Mathf.Clamp(1.0f + minusForMinPer * Mathf.Floor(targetDispToAttackTime - targetDispToDeadTime), limitPer, 1.0f))));
        }

        public static long DamegeScorePointCalculator(long damage)
        {
            // Half the damage, floored: 7 becomes 3.
            return Mathf.FloorToInt(damage / 2.0f);
        }

        public static long DropScorePointCalculator(long score, float targetDispToDeadTime, float targetDispToAttackTime)
        {
            // The +1 keeps the divisor above zero when dead time is 0. Example: score 100, attack
            // 4, dead 3 gives 4/4 = 1 and returns 100; with dead 0 it returns 400.
            float tmp_time_mult = targetDispToAttackTime / (targetDispToDeadTime + 1.0f);
            float tmp_score = (float)score * tmp_time_mult;
            return Mathf.FloorToInt(tmp_score);
        }

        /// <summary>
        /// ゲージ増加量計算
        /// </summary>
        public static int SkillGaugeCalculator(float skillPoint, Element.ELEMENT attackElement, Element.ELEMENT targetElement)
        {
            // Element.GetCoef picks one of the three given coefficients from the two elements; the
            // skill point is scaled by it and floored.
            float gaugeCoef = Element.GetCoef(attackElement, targetElement, 1.0f, 1.2f, 1.0f);
            return Mathf.FloorToInt(skillPoint * gaugeCoef);
        }
        /// <summary>
        /// スキルゲージの連鎖ボーナスを計算する
        /// </summary>
        public static int SkillGaugeChainBonusCalculator(int chain_num)
        {
            float ratio = 0.0f;

            // Chain 0 or below gives 0; 1–2 give 1, 3–5 give 2, and 6 or more are clamped to 3
            // (chain 9 would be 4).
            if (1 <= chain_num)
            {
                ratio = Mathf.Clamp(Mathf.FloorToInt(chain_num / 3.0f) + 1, 0, 3);
            }
            else
            {
                ratio = 0.0f;
            }

            return (int)ratio;
        }

        public static int RushGaugeCalculator()
        {
            return 10;
        }
        public static int RushGaugeChainBonusCalculator(int chain_num)
        {
            // No lower guard here: chain 0–4 gives 1, 5–9 gives 2 and 10 or more clamps to 3;
            // chain −1 floors to −1 and gives 0.
            float ratio = Mathf.Clamp(Mathf.FloorToInt(chain_num / 5.0f) + 1, 0, 3);
            return (int)ratio;
        }
    }
}
