/*
 * Tracks a boss's alert level, which rises as its HP percentage falls, and serves per-level values
 * to other code. SetData turns BossAlertInfo rows into parallel lists indexed by level. Init needs
 * those lists: it picks the starting level from current HP, sets the attack turn time and
 * precomputes HP recovery amounts. Each frame, SetAlertLv checks whether HP dropped since the last
 * check and, if so, moves the level and updates the default attack time. The level-indexed
 * properties fall back to fixed defaults whenever the level lies outside a list, and TypeAction
 * applies the current level's special effect.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart
{
    public class BossAlert : MonoBehaviour
    {
        /// <summary>
        /// These are HP-percentage thresholds; the level is the first index whose threshold is
        /// below the current HP percentage.
        /// </summary>
        public List<float> lv_timing = null;
        public List<float> attack_time = null;
        public List<float> attackDamage = null;
        public List<float> chain_cut_speed = null;
        public List<float> chain_cut_interval = null;
        public List<float> chain_cut_rate = null;

        public List<int> sp_effect = null;
        public List<int> effect_value = null;
        public List<int> recover_value = null;
        BossEnemyShipControl esc = null;
        BossEnemyShipAiBase.AttackTurnInfo turn_info = null;
        /// <summary>
        /// This holds the HP seen at the last check, so SetAlertLv can skip frames where HP did not
        /// drop.
        /// </summary>
        private long oldHp;

        /// <summary>
        /// This can equal lv_timing.Count after Init when HP is at or below every threshold; the
        /// properties below then return their defaults.
        /// </summary>
        public int alert_now_level = 0;

        public enum PATTERN
        {
            SKILL_DOWN = 1,
            HP_RECOVER = 2,
        }

        private PATTERN bossPattern;

        // 現在のアラートレベルによる被ダメージ値
        public float AttackDamage
        {
            get
            {
                // The bounds check doubles as the fallback: a null list, a negative level or a
                // level past the end yields 1.0 instead of throwing. The properties below use the
                // same pattern with their own defaults.
                return (attackDamage != null && attackDamage.Count > alert_now_level && alert_now_level >= 0) ? attackDamage[alert_now_level] : 1.0f;
            }
        }

        // 現在のアラートレベルによる鎖の駒移動速度
        public float Chain_cut_speed
        {
            get
            {
                return (chain_cut_speed != null && chain_cut_speed.Count > alert_now_level && alert_now_level >= 0) ? chain_cut_speed[alert_now_level] : 1.0f;
            }
        }

        // 現在のアラートレベルによる鎖の駒移動時間
        public float Chain_cut_interval
        {
            get
            {
                return (chain_cut_interval != null && chain_cut_interval.Count > alert_now_level && alert_now_level >= 0) ? chain_cut_interval[alert_now_level] : 15.0f;
            }
        }

        public float Chain_cut_rate
        {
            get
            {
                return (chain_cut_rate != null && chain_cut_rate.Count > alert_now_level && alert_now_level >= 0) ? chain_cut_rate[alert_now_level] : 0.0f;
            }
        }

        public int Sp_effect
        {
            get
            {
                return (sp_effect != null && sp_effect.Count > alert_now_level && alert_now_level >= 0) ? sp_effect[alert_now_level] : 0;
            }
        }


        public int Effect_value
        {
            get
            {
                return (effect_value != null && effect_value.Count > alert_now_level && alert_now_level >= 0) ? effect_value[alert_now_level] : 0;
            }
        }

        public int Recover_value
        {
            get
            {
                return (recover_value != null && recover_value.Count > alert_now_level && alert_now_level >= 0) ? recover_value[alert_now_level] : 0;
            }
        }


        void Awake()
        {
        }

        public void SetData(List<BossAlertInfo> info)
        {
            // 基本値の設定

            // アラートレベルの初期化
            alert_now_level = 0;

            lv_timing = new List<float>();
            attack_time = new List<float>();
            attackDamage = new List<float>();
            chain_cut_speed = new List<float>();
            chain_cut_interval = new List<float>();
            chain_cut_rate = new List<float>();
            sp_effect = new List<int>();
            effect_value = new List<int>();
            recover_value = new List<int>();

            // first_flag lets exactly one row with lv_timing of 0 or less through, and the loop
            // stops at the second such row; timings 75, 50, 0, 0, 30 keep only 75, 50, 0.
            bool first_flag = false;
            for (int i = 0; i < info.Count; i++)
            {
                if (info[i].lv_timing <= 0)
                {
                    if (first_flag)
                    {
                        break;
                    }
                    first_flag = true;
                }

                lv_timing.Add(info[i].lv_timing);

                DebugUtils.Log("info[i].attack_time = " + info[i].attack_time);
                // Dividing by 100 and casting truncates, so 1550 becomes 15.
                int attack_time = (int)(info[i].attack_time / 100f);
                DebugUtils.Log("attack time = " + attack_time);
                this.attack_time.Add(attack_time);
                // Every level gets a damage multiplier of 1.0.
                attackDamage.Add(1.0f);
                // The value is scaled by 0.01, so 1500 becomes 15.0.
                chain_cut_interval.Add(info[i].chain_cut_interval * 0.01f);
                chain_cut_rate.Add(info[i].chain_cut_rate);
                sp_effect.Add(info[i].sp_effect);
                effect_value.Add(info[i].effect_value);

            }
        }

        // ボスのインスタンス作成時
        public void Init(BossEnemyShipControl esc, BossEnemyShipAiBase.AttackTurnInfo turn_info)
        {
            this.esc = esc;
            this.turn_info = turn_info;

            // This sets the baseline that SetAlertLv compares against.
            oldHp = esc.NowHP;

            // アラートレベルの設定
            float change_lv_point = (float)esc.NowHP / (float)esc.MaxHP * 100;
            int i = 0;
            // The loop stops at the first threshold below the HP percentage. With thresholds 75,
            // 50, 0, HP at 60% gives level 1 and 100% gives level 0. At 0% nothing matches because
            // 0 > 0 is false, so i runs to 3, equal to the count.
            for (; i < lv_timing.Count; i++)
            {
                if (change_lv_point > lv_timing[i])
                {
                    break;
                }
                continue;
            }
            alert_now_level = i;

            // SetAlertLevel receives a one-based level.
            esc.SetAlertLevel(alert_now_level + 1);
            if (attack_time.Count > 0)
            {
                DebugUtils.Log("BossPartsSkillManager.Get().Category201() = " + BossPartsSkillManager.Instance.Category201());
                // The first row's attack time is used here, plus the Category201 bonus, and
                // Now_attack_time is reset to match.
                turn_info.Def_attack_time = (attack_time[0]) + BossPartsSkillManager.Instance.Category201();
                turn_info.Now_attack_time = turn_info.Def_attack_time;
                DebugUtils.Log("attack_time [0] = " + attack_time[0]);
                DebugUtils.Log("turn_info.Def_attack_time = " + turn_info.Def_attack_time);
            }

            // アラートの効果の設定をしてスキル・HPの回復をする
            if (sp_effect != null)
            {
                // For sp_effect 2, recovery is effect_value percent of MaxHP, so MaxHP 10000 and
                // effect_value 20 give 2000; other effects store 0. Indexes already filled are
                // skipped, so a second Init keeps the first values.
                for (int i2 = 0; i2 < sp_effect.Count; i2++)
                {
                    // 既に登録済みである
                    if (recover_value.Count > i2)
                    {
                        continue;
                    }

                    if (sp_effect[i2] == 2)
                    {
                        recover_value.Add((int)(esc.MaxHP * (effect_value[i2] * 0.01f)));
                        continue;
                    }
                    else
                    {
                        recover_value.Add(0);
                        continue;
                    }
                }
            }
        }

        void Update()
        {
            SetAlertLv();
        }

        public void SetAlertLv()
        {
            if (esc == null || lv_timing == null)
            {
                // アラートレベルが作られていないので、変更処理を行うことが出来ない
                return;
            }

            // If HP rose or stayed the same, nothing changes; oldHp is updated only on a drop.
            if (oldHp <= esc.NowHP)
            {
                // アラートレベルが上がることはないので処理をしない
                return;
            }
            oldHp = esc.NowHP;

            SetNowLevel();

            // This clamps the level to the last row. With an empty lv_timing the clamp gives -1,
            // and the check below returns.
            if (alert_now_level >= lv_timing.Count)
            {
                alert_now_level = lv_timing.Count - 1;
            }
            if (alert_now_level < 0)
            {
                return;
            }
            // Only Def_attack_time changes here; Now_attack_time is left as it is.
            turn_info.Def_attack_time = (attack_time[alert_now_level]) + BossPartsSkillManager.Instance.Category201();
            DebugUtils.Log("attack_time [0] = " + attack_time[alert_now_level]);
            DebugUtils.Log("turn_info.Def_attack_time = " + turn_info.Def_attack_time);
        }

        /// <summary>
        /// 現在のアラートレベルを設定する
        /// </summary>
        private void SetNowLevel()
        {
            float change_lv_point = (float)esc.NowHP / (float)esc.MaxHP * 100;
            int i = 0;
            for (; i < lv_timing.Count; i++)
            {
                if (change_lv_point > lv_timing[i])
                {
                    break;
                }
                continue;
            }
            // The level is kept if it is unchanged, if HP is still above the first threshold, or
            // if the boss has 0 HP or less.
            if (alert_now_level == i || i == 0 || esc.NowHP <= 0)
            {
                // 前回と同じアラートレベルまでしか下がらない
                return;
            }
            alert_now_level = i;
            esc.SetAlertLevel(alert_now_level + 1);

        }

        /// <summary>
        /// 与えるダメージ「本来の攻撃力 * AlertLv毎の与えるダメージ」＝＝最終的な与えるダメージ
        /// </summary>
        /// <returns></returns>
        public long GetTotalDamage()
        {
            if (alert_now_level < 0)
            {
                return esc.enemy_ship_info.attack;
            }
            // The cast truncates the product; attack 1234 times 1.0 gives 1234.
            float damage = esc.enemy_ship_info.attack * AttackDamage;

            return (long)damage;
        }

        /// <summary>
        /// パターン別にアラートの効果を実行
        /// </summary>
        public void TypeAction()
        {
            // まだアラートレベルが移行していないならなにもしない
            if (alert_now_level < 0)
            {
                return;
            }

            // Sp_effect 1 adds Effect_value skill points and 2 recovers Recover_value HP. Any
            // other value does nothing, including the default 0 returned when the level is outside
            // the list.
            switch ((PATTERN)Sp_effect)
            {
                case PATTERN.SKILL_DOWN:			// スキル減少
                    BossHudManager.Instance.AddSkillPoint(Effect_value);
                    break;

                case PATTERN.HP_RECOVER:			// HP回復
                    esc.RecoveryHp(Recover_value);
                    break;

                default:
                    break;
            }
        }

    }
}
