/*
 * Computes how much damage a tap attack deals to an enemy ship. CalcDamage picks one route: a
 * single party member's damage when one is given, otherwise a party total in fever, in burst
 * (fever maths with attack × 2.2) or in normal play. The party routes sum each character's
 * element-gated damage and add a random floor of 5–11. They then scale by link count and subtract
 * the enemy's defense, never dropping below 1. Character damage multiplies in buffs from
 * BossQuestSkillManager and part-skill factors from BossPartsSkillManager, so both must be live
 * during a battle.
 */
using UnityEngine;

namespace BossPart
{
    /**
     * クエストのダメージ計算
     */
    public class BossQuestBattleDamageCalculator
    {
        /// <summary>
        /// The float Random.Range includes both ends, so LOWEST_MAX_DAMAGE + 1 makes the floor any
        /// value from 5 to 11.
        /// </summary>
        private const float LOWEST_MIN_DAMAGE = 5.0f;
        private const float LOWEST_MAX_DAMAGE = 10.0f;
        private const float BURST_RATIO = 2.2f;

        /**
         * ダメージ計算
         */
        public static long CalcDamage(Element.ELEMENT tmc, int link_num, EnemyShipInfo esi, BattlePartyData bpd, float atk_ratio = 1.0f)
        {
            if( bpd != null )
            {
                // When a party member is passed, only that character's damage is returned, with no
                // floor, link scaling or defense, and no fever check.
                return (long)CalcCharaDamage( tmc, link_num, esi.element,  bpd, atk_ratio );
            }
            // Fever is tested before burst, so fever wins if both report true.
            if( BossFeverGauge.Instance.IsFever() )
            {
                // フィーバー
                return CalcFeverDamage( link_num, esi, atk_ratio );
            }

            if( BossFeverGauge.Instance.IsBurst() )
            {
                // バースト
                return CalcFeverDamage( link_num, esi, atk_ratio * BURST_RATIO);
            }

            return CalcNormalDamage( tmc, link_num, esi, atk_ratio );
        }

        /**
         * ダメージ軽減計算
         */
        public static float CalcReducedDamage( EnemyShipInfo esi, EnemyShipInfo.DEFENSE_TYPE attack, float damage )
        {
            int defense = 0;

            // Defense counts when the enemy defends against ALL, or when the enemy's defense_type
            // name contains the attack type's name as text. Example: damage 120 against defense 30
            // gives 90, and damage 20 gives 1. Negative defense counts as 0.
            if( esi.defense_type == EnemyShipInfo.DEFENSE_TYPE.ALL )
            {
                defense = esi.defense;
            }
            else if( esi.defense_type.ToString().Contains( attack.ToString()))
            {
                defense = esi.defense;
            }

            defense = Mathf.Max( defense, 0);

            return Mathf.Max(damage -= defense, 1 );            
        }        

        /**
         * パーティーのダメージ計算
         */
        private static float CalcCharaDamage(
            Element.ELEMENT tmc, int link_num, 
            Element.ELEMENT enemy_elem,
            BattlePartyData bpd, float atk_ratio)
        {
            float dmg = 0;
            // Category1 is evaluated before the element check below, so its rolls and fire_rate
            // drops happen for every character, even one that ends up contributing 0.
            float attack_coef = BossPartsSkillManager.Instance.Category1(Element.GetElement(bpd.Element));

            float player_dmg = 0;

            int chr_element = 0;

            // タップ時のエレメント
            switch (tmc)
            {
            case Element.ELEMENT.RED:
                chr_element = 1;
                break;
            
            case Element.ELEMENT.GREEN:
                chr_element = 2;
                break;
            
            case Element.ELEMENT.BLUE:
                chr_element = 3;
                break;            
            }           

            // A character contributes only when its element matches the tap or when the tap
            // element is MAX, which the fever route passes so that every character hits.
            if( bpd.Element == chr_element || tmc == Element.ELEMENT.MAX )
            {
                // タップ時のエレメントとキャラのエレメントが一致！
                // もしくはフィーバー時。

                player_dmg = bpd.TotalAttack * atk_ratio * attack_coef ;

                // Product truncated to long. Example: TotalAttack 1000, atk_ratio 1, Category1
                // 1.2, skill buff 1.5, element 2 and Category2 1 give 3600.
                dmg = (long)(player_dmg
                             * GetSkillCoef(bpd)
                             * GetElementCoef( Element.GetElement( bpd.Element), enemy_elem)
                             * BossPartsSkillManager.Instance.Category2()
                             );                
            }

            return dmg;            
        }

        /**
         * 通常時ダメージ計算
         */
        private static long CalcNormalDamage( Element.ELEMENT tmc, int link_num, EnemyShipInfo esi, float atk_ratio )
        {
            float dmg = 0;
            var party_data = BaseSingleton<MissionBattleWork>.Instance.Model.battle_party_data;
            foreach( BattlePartyData bpd in party_data )
            {
                if( bpd != null)
                {
                    dmg += CalcCharaDamage( tmc, link_num, esi.element, bpd, atk_ratio);                    
                }
            }
            // The random floor is added once per hit, not once per character.
            dmg += CalcLowestDamage();
            dmg = CalcFinalDamage(dmg, link_num);
            dmg = CalcReducedDamage( esi, EnemyShipInfo.DEFENSE_TYPE.NORMAL, dmg );

            return (long)dmg;
        }

        /**
         * フィーバー時のダメージ計算
         */
        private static long CalcFeverDamage( int link_num, EnemyShipInfo esi, float atk_ratio )
        {
            float dmg = 0;
            var party_data = BaseSingleton<MissionBattleWork>.Instance.Model.battle_party_data;
            foreach( BattlePartyData bpd in party_data )
            {
                if( bpd != null)
                {
                    dmg += CalcCharaDamage( Element.ELEMENT.MAX, link_num , esi.element, bpd, atk_ratio);
                }
            }
            dmg += CalcLowestDamage();
            dmg = CalcFinalDamage(dmg, link_num);
            dmg = CalcReducedDamage( esi, EnemyShipInfo.DEFENSE_TYPE.RUSH, dmg );

            return (long)dmg;
        }

        /**
         * 最低ダメージ計算
         */
        private static float CalcLowestDamage()
        {
            float dmg = 0;

            dmg = Random.Range(LOWEST_MIN_DAMAGE, LOWEST_MAX_DAMAGE + 1);
            
            return dmg;
        }

        /**
         * 最終ダメージ計算
         */
        private static float CalcFinalDamage(float dmg, int link_num)
        {
            // Example: dmg 100 with link_num 5 gives (500 + 4^1.5 × 100 × 0.2) × 0.1 = (500 + 160)
            // × 0.1 = 66. With link_num 1 the bonus term is 0 and the result is dmg × 0.1.
            float final_dmg = ((dmg * link_num) + (Mathf.Pow((link_num - 1), 1.5f))*dmg*0.2f ) * 0.1f;

            return final_dmg;
        }

        /**
         * 属性による倍率を計算
         */
        public static float GetElementCoef(Element.ELEMENT self_elem, Element.ELEMENT enemy_elem)
        {
            float coef = 1.0f;

            // Neutral (1.0) when the elements are equal, or when the attacker is ALL or MAX.
            if( self_elem == enemy_elem )
            {
                return coef;
            }
            if( self_elem == Element.ELEMENT.ALL )
            {
                return coef;
            }
            if( self_elem == Element.ELEMENT.MAX )
            {
                return coef; // 属性勝ち有利を消し
            }

            // Cycle: RED beats GREEN, GREEN beats BLUE and BLUE beats RED, for 2.0. Any other
            // enemy element, including the weaker colour, gives 0.5.
            switch (self_elem)
            {
                // 赤は緑に強い
                case Element.ELEMENT.RED:
                    if( enemy_elem == Element.ELEMENT.GREEN)
                    {
                        coef = 2.0f;
                    }
                    else
                    {
                        coef = 0.5f;
                    }
                    break;

                // 緑は青に強い
                case Element.ELEMENT.GREEN:
                    if( enemy_elem == Element.ELEMENT.BLUE)
                    {
                        coef = 2.0f;
                    }
                    else
                    {
                        coef = 0.5f;
                    }
                    break;

                // 青は赤に強い
                case Element.ELEMENT.BLUE:
                    if( enemy_elem == Element.ELEMENT.RED)
                    {
                        coef = 2.0f;
                    }
                    else
                    {
                        coef = 0.5f;
                    }
                    break;

                default:
                    // Any other attacker element triggers the assert and leaves the factor at 1.0.
                    DebugUtils.Assert( false );
                    break;
            }

            return coef;
        }

        /**
         * スキルによる倍率を計算
         */
        public static float GetSkillCoef( BattlePartyData battle_party_data)
        {
            // An active attack_up buff (time > 0) for the character's element or ALL replaces the
            // factor with its rate rather than adding to it. Otherwise the factor is 1.0.
            float coef = 1.0f;
            var ins = BossQuestSkillManager.Instance;

            if( ins.attack_up.time > 0)
            {
                if( ins.attack_up.element == Element.GetElement( battle_party_data.Element) || 
                    ins.attack_up.element == Element.ELEMENT.ALL)
                {
                    coef = ins.attack_up.rate;
                }
            }

            return coef;    
        }
    }
}
