/*
 * Applies the player's part skills during a quest battle, with each public CategoryN method
 * handling one skill_category_id. Awake publishes the component as a static instance and OnDestroy
 * clears it. Start caches the battle manager and the battle work, which every category method
 * needs. Each method walks my_ship_skill_list, keeps the entries of its category, and gates each
 * one with IsSkillOk: a random roll against fire_rate, then an HP or fever condition. It then
 * combines the rate fields into a multiplier, a sum, an extreme value or an HP heal. Every skill
 * that takes effect has its fire_rate lowered by UpdateFireRate, so repeated calls grow less
 * likely to trigger it.
 */
using System;
using UnityEngine;

namespace BossPart
{
    /**
     * クエスト用パーツスキルマネージャ
     */
    public class BossPartsSkillManager : MonoBehaviour {
        /// <summary>
        /// Set by the most recently awakened instance and reset to null in OnDestroy, so callers
        /// see null once this component is gone.
        /// </summary>
        private static BossPartsSkillManager instance;        
        /// <summary>
        /// Becomes true once Category302 has gathered a positive heal ratio. From then on
        /// Category302 returns at once for the life of this component.
        /// </summary>
        private bool is_use_skill_302;        
        private BossQuestBattleManager m_pBattleMng = null;
        private MissionBattleWork m_pBattleWork = null;
        public static BossPartsSkillManager Instance{
            get{
                return instance;
            }
        }
        
        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            // The category methods read these two fields, so they must not be called before Start
            // has run.
            m_pBattleMng = BossQuestBattleManager.Instance;
            m_pBattleWork = BaseSingleton<MissionBattleWork>.Instance;
        }

        /**
         * 発動率を更新
         */
        private void UpdateFireRate( PartsSkillInfo psi )
        {
            // Each time a skill takes effect, its chance drops by fire_rate_2, with a floor of 1.
            // Example: fire_rate 30 and fire_rate_2 10 go 30 → 20 → 10 → 1, then stay at 1.
            psi.fire_rate -= psi.fire_rate_2;
            if( psi.fire_rate < 1 )
            {
                psi.fire_rate = 1;
            }
        }

        /**
         * スキルが発動状態か
         */
        private bool IsSkillOk( PartsSkillInfo psi )
        {
            // 確率発動
            int rand_num = UnityEngine.Random.Range(0,100);
            // The roll is 0..99 and passes when it is at most fire_rate. So fire_rate 30 passes on
            // 31 of 100 rolls, and fire_rate 99 or more always passes.
            if( rand_num > psi.fire_rate )
            {
                return false;
            }

            // 条件設定なし
            if( psi.condition_id == 0 )
            {
                // Condition id 0 fails even after a winning roll. Only ids 1, 2 and 3 can return
                // true, and any other id falls through to false.
                return false;
            }

            // プレイヤーシップのHP比
            var player_ship_control = m_pBattleMng.player_ship.GetComponent<BossShipControl>();            
            // The HP ratio is compared with condition_value as a percentage. Example:
            // condition_value 50 becomes 0.5, so id 1 needs HP of at least half and id 2 needs HP
            // of at most half.
            float player_hp_ratio = player_ship_control.GetHpRatio();

            // HP以上
            if( psi.condition_id == 1)
            {
                if( player_hp_ratio >= psi.condition_value*0.01f )
                {
                    return true;
                }
            }
            // HP以下
            else if( psi.condition_id == 2)
            {
                if( player_hp_ratio <= psi.condition_value*0.01f )
                {
                    return true;
                }
            }
            else if( psi.condition_id == 3)
            {
                // フィーバー
                if( BossFeverGauge.Instance.IsFever() ||      
                    BossFeverGauge.Instance.IsBurst() )
                {
                    return true;
                }
            }

            return false;
        }

        /**
         * 属性有利時の攻撃力アップ
         */
        public float Category1( Element.ELEMENT player_elem )
        {
            // Additive multiplier: each active, matching skill adds skill_rate_2 percent. Example:
            // two skills at 20 and 15 give 1.35. With none it stays at 1.0.
            float skill_coef = 1.0f;           

            foreach( var skill in m_pBattleWork.Model.my_ship_skill_list )
            {
                // 対象スキル。
                if( skill.skill_category_id == 1 )
                {
                    // スキル発動条件
                    if( IsSkillOk( skill) == false)
                    {
                        continue;
                    }

                    // IsSkillOk has already rolled by this point. A skill whose element does not
                    // match keeps its fire_rate unchanged, because UpdateFireRate runs only inside
                    // the match branch.
                    Element.ELEMENT elem = Element.GetElement( skill.skill_rate_3 );

                    // ALLまたはプレイヤーの属性と一致する場合
                    if( elem == Element.ELEMENT.NOTHING ||
                        elem == Element.ELEMENT.ALL ||
                        elem == player_elem
                        )
                    {
                        skill_coef += skill.skill_rate_2 * 0.01f;
                        UpdateFireRate( skill );
                    }
                }
            }

            return skill_coef;
        }

        /**
         * フィーバー時の攻撃力アップ
         */
        public float Category2()
        {
            float skill_coef = 1.0f;
 
            foreach( var skill in m_pBattleWork.Model.my_ship_skill_list )
            {
                // 対象スキル。
                if( skill.skill_category_id == 2 )
                {
                    // スキル発動条件
                    if( IsSkillOk( skill) == false)
                    {
                        continue;
                    }

                    // Same additive rule as Category1, but it reads skill_rate_1 and has no
                    // element filter. Example: 10 and 25 give 1.35.
                    skill_coef += skill.skill_rate_1 * 0.01f;
                    UpdateFireRate( skill );
                }
            }

            return skill_coef;           
        }

        /**
         * ダメージ減少
         */
        public float Category101( Element.ELEMENT elem )
        {
            // Multiplier that starts at 1.0 and drops by skill_rate_1 percent for each active
            // skill whose skill_rate_2 equals the element's integer value or is 99.
            float skill_coef = 1.0f;
 
            foreach( var skill in m_pBattleWork.Model.my_ship_skill_list )
            {
                // 対象スキル。
                if( skill.skill_category_id == 101 )
                {
                    // スキル発動条件
                    if( IsSkillOk( skill) == false)
                    {
                        continue;
                    }

                    // ALLまたは属性と一致する場合
                    if( skill.skill_rate_2 != (int) elem &&
                        skill.skill_rate_2 != 99) // 99 = ALL
                    {
                        continue;
                    }

                    // A reduction is applied only while the current multiplier is larger than it,
                    // so the value stays above zero. Example: skills at 30 then 80 give 1.0 → 0.7,
                    // and the 80 is then skipped with its fire_rate unchanged.
                    if( skill_coef > skill.skill_rate_1*0.01f )
                    {
                        skill_coef -= skill.skill_rate_1 * 0.01f;

                        if( skill_coef < 0 )
                        {
                            skill_coef = 0;
                        }

                        UpdateFireRate( skill );
                    }
                }
            }

            return skill_coef;
        }

        /**
         * インパクト急速リチャージ
         */
        public float Category102()
        {
            // Returns the largest skill_rate_1 among active skills, or 0 when none is active. The
            // rates are not summed, despite the variable name.
            float sum = 0;
 
            foreach( var skill in m_pBattleWork.Model.my_ship_skill_list )
            {
                // 対象スキル。
                if( skill.skill_category_id == 102 )
                {
                    // スキル発動条件
                    if( IsSkillOk( skill ) == false)
                    {
                        continue;
                    }

                    // 現在いちばん大きい効果と比較
                    if( sum < skill.skill_rate_1 )
                    {
                        // 最も効果が大きいスキルの場合のみ適用。
                        sum = skill.skill_rate_1;
                        // fire_rate drops each time a skill raises the running maximum. Example:
                        // rates 10, 30, 20 in list order return 30, but both the 10 and the 30 are
                        // lowered.
                        UpdateFireRate( skill );
                    }
                }
            }

            return sum;
        }

        /**
         * インパクトチャージ速度UP
         */
        public float Category103()
        {
            // Mirror of Category102 that keeps the smallest skill_rate_1. When no skill of this
            // category is active it returns float.MaxValue.
            float sum = float.MaxValue;
 
            foreach( var skill in m_pBattleWork.Model.my_ship_skill_list )
            {
                // 対象スキル。
                if( skill.skill_category_id == 103 )
                {
                    // スキル発動条件
                    if( IsSkillOk( skill) == false)
                    {
                        continue;
                    }

                    // 現在いちばん大きい効果と比較
                    if( sum > skill.skill_rate_1 )
                    {
                        // 最も効果が大きいスキルの場合のみ適用。
                        sum = skill.skill_rate_1;
                        UpdateFireRate( skill );
                    }
                }
            }

            return sum;
        }

        /**
         * SPゲージ増加
         */
        public float Category201()
        {
            float sp_val = 0;
 
            foreach( var skill in m_pBattleWork.Model.my_ship_skill_list )
            {
                // 対象スキル。
                if( skill.skill_category_id == 201 )
                {
                    // スキル発動条件
                    if( IsSkillOk( skill) == false)
                    {
                        continue;
                    }

                    // Sums skill_rate_1 as fractions, starting from 0. Example: 15 and 5 give 0.2,
                    // and 0 is returned when nothing triggers.
                    sp_val += skill.skill_rate_1*0.01f;
                    UpdateFireRate( skill );
                }
            }

            return sp_val;
        }
        
        /**
         * スコアゲージ増加
         */
        public float Category202()
        {
            float score_val = 0;

            foreach( var skill in m_pBattleWork.Model.my_ship_skill_list )
            {
                // 対象スキル。
                if( skill.skill_category_id == 202 )
                {
                    // スキル発動条件
                    if( IsSkillOk( skill) == false)
                    {
                        continue;
                    }

                    // Unlike Category201, the raw skill_rate_1 values are summed without the 0.01
                    // scaling.
                    score_val += skill.skill_rate_1;
                    UpdateFireRate( skill );
                }
            }

            return score_val;
        }
        /**
         * HP回復
         */
        public void Category301( int link_num )
        {
            float rec_ratio = 0.0f;
 
            foreach( var skill in m_pBattleWork.Model.my_ship_skill_list )
            {
                // 対象スキル。
                if( skill.skill_category_id == 301 )
                {
                    // スキル発動条件
                    if( IsSkillOk( skill) == false)
                    {
                        continue;
                    }

                    // skill_rate_2 is the minimum link count. Example: a skill with rate_2 5 is
                    // skipped for link_num 4, after IsSkillOk has already rolled for it.
                    if( link_num < skill.skill_rate_2 )
                    {
                        continue;
                    }
                    
                    rec_ratio += skill.skill_rate_1 * 0.01f;
                    UpdateFireRate( skill );
                }
            }

            var player_ship_control = m_pBattleMng.player_ship.GetComponent<BossShipControl>();            
            // Heals MaxHP × the summed ratio, truncated to long. Example: MaxHP 5000 with skills
            // at 10 and 5 heals 750. RecoveryHp is still called with 0 when nothing triggered.
            player_ship_control.RecoveryHp( (long)(player_ship_control.MaxHP * rec_ratio));            
        }
        
        /**
         * 特殊勝利時HP回復
         */
        public void Category302()
        {
            if( is_use_skill_302)
            {
                return;
            }

            float rec_ratio = 0.0f;
            long score = MissionBattle.MissionScoreBoard.Instance.Score;

            foreach( var skill in m_pBattleWork.Model.my_ship_skill_list )
            {
                // 対象スキル。
                if( skill.skill_category_id == 302 )
                {
                    // スキル発動条件
                    if( IsSkillOk( skill) == false)
                    {
                        continue;
                    }

                    // skill_rate_2 is the minimum mission score that this skill needs.
                    if( score < skill.skill_rate_2 )
                    {
                        continue;
                    }
                    
                    rec_ratio += skill.skill_rate_1 * 0.01f;
                    UpdateFireRate( skill );
                }
            }

            // The one-shot flag is set only on a positive total, so a call where every roll fails
            // leaves later calls free to try again.
            if( rec_ratio > 0 )
            {
                is_use_skill_302 = true;
            }

            var player_ship_control = m_pBattleMng.player_ship.GetComponent<BossShipControl>();            
            player_ship_control.RecoveryHp( (long)(player_ship_control.MaxHP * rec_ratio));            
        }



        void OnDestroy()
        {
            instance = null;
        }
    }
}
