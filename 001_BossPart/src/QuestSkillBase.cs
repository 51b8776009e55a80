/*
 * Base for skill components: Awake hides the skill board and blocks tap start and pause, Init
 * stores the party member's data, StartCutin adds a SkillCutin whose removal IsFinishCutin
 * detects, and FinishSkill gives the HUD back. Unity calls Awake, Start and Update by name, so
 * subclasses override these virtuals and must call the base versions. CalcDamage turns the skill's
 * values into damage against one enemy ship.
 */
using UnityEngine;

/// <summary>
/// スキル制御用の継承ベースクラス
/// </summary>
public class QuestSkillBase : MonoBehaviour
{
    protected const float PAUSE_TIME = 0.00001f;

    private SkillCutin  skill_cutin;

    protected BattlePartyData           battle_party_data;
    protected int                       skill_id;

    /// <summary>
    /// カメラ視点固定用
    /// </summary>
    protected QuestSkillMyShipCamera    my_ship_camera = null;

    /// <summary>
    /// スキル終了時にポーズ状態を解除しない
    /// </summary>
    private bool    is_ignore_finish_skill = false;

    /// <summary>
    /// 継承先の初期化を明示的に呼び出してください
    /// </summary>
    public virtual void Awake()
    {
        // These three HUD changes last until FinishSkill undoes them.
        HudManager.Instance.DispSkillBoad(false);
        HudManager.Instance.SetTapStartEnable(false);
        HudManager.Instance.SetPauseEnable(false);      
    }
    
    /// <summary>
    /// 初期化(ActiveQuestSkill内で実行してください)
    /// </summary>
    public void Init(BattlePartyData battle_party_data)
    {
        // Must run before Start, since StartCutin and CalcDamage read battle_party_data.
        this.battle_party_data = battle_party_data;
        this.skill_id = battle_party_data.SkillId;
    }

    /// <summary>
    /// スキル終了時にポーズ状態を解除しないようにする
    /// </summary>
    public void SetIgnoreFinishSkill()
    {
        // Skips only the pause and tap-start restore in FinishSkill; the skill board and HP gauge
        // are still brought back.
        is_ignore_finish_skill = true;
    }

    /// <summary>
    /// スキル終了
    /// </summary>
    protected void FinishSkill()
    {
        // The skill board and enemy HP gauge come back only while the battle is still going.
        if(!BaseSingleton<EnemyShipManager2>.Instance.IsBattleFinish)
        {
            HudManager.Instance.DispSkillBoad(true);
            BaseSingleton<EnemyShipManager2>.Instance.SwitchHpGaugeBarActivity(true);
        }

        if (is_ignore_finish_skill)
        {
            return;
        }

        // Pause is re-enabled even after the battle has finished; tap start is not.
        HudManager.Instance.SetPauseEnable(true);

        if(!BaseSingleton<EnemyShipManager2>.Instance.IsBattleFinish)
        {
            HudManager.Instance.SetTapStartEnable(true);
        }

    }

    /// <summary>
    /// 継承先の初期化を明示的に呼び出してください
    /// </summary>
    public virtual void Start()
    {
    }
    
    /// <summary>
    /// 継承先の更新を明示的に呼び出してください
    /// </summary>
    public virtual void Update()
    {
    }

    /// <summary>
    /// スキルカットイン開始
    /// </summary>
    protected void  StartCutin()
    {
        // Each call adds a new SkillCutin; IsFinishCutin treats that component's removal as the
        // end of the cut-in.
        skill_cutin  = gameObject.AddComponent<SkillCutin>();
        skill_cutin.Init( battle_party_data.CharaId, battle_party_data.quest_skill_data.skill_name );

        SoundManager.PlaySound( "se_1013", true );
    }

    /// <summary>
    /// スキルカットイン終了チェック
    /// </summary>
    /// <returns>trueなら終了</returns>
    protected bool  IsFinishCutin()
    {
        // Unity's null check is also true for a destroyed component, so this reports true once the
        // cut-in is gone, and also when StartCutin was never called.
        if( skill_cutin == null )
        {
            return  true;
        }
        return  false;
    }

    /// <summary>
    /// スキルダメージ計算
    /// </summary>
    /// <returns>ダメージ値</returns>
    protected int   CalcDamage(EnemyShipControl esc)
    {
        Element.ELEMENT my_element = Element.GetElement( battle_party_data.quest_skill_data.element );
        // Coefficient of the skill's element against the enemy ship's element, used by both
        // branches.
        float   element_coef    = QuestBattleDamageCalculator.GetElementCoef( my_element, esc.enemy_ship_info.element );
        int     damage          = 0;

        switch(battle_party_data.quest_skill_data.skill_category_id)
        {
        case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK:
            {
                // ATTACK treats value_1 as flat damage, scaled and truncated: 1000 with
                // coefficients 1.5 and 1.2 gives 1800, which skill defense then reduces.
                float   skill_coef  = QuestBattleDamageCalculator.GetSkillCoef( battle_party_data );
                damage              = battle_party_data.quest_skill_data.value_1;
                damage              = (int)( damage * element_coef * skill_coef );
                damage              = (int)QuestBattleDamageCalculator.CalcReducedDamage( esc.enemy_ship_info, EnemyShipInfo.DEFENSE_TYPE.SKILL, damage );
            }
            break;

        case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK_CHANGE_ATK:
        case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK_HP_RECOVER:
            {
                // Elements other than red, green and blue leave the colour at MAX.
                TargetMark.COLOR target_color   = TargetMark.COLOR.MAX;
                switch( my_element )
                {
                case Element.ELEMENT.RED:       target_color    = TargetMark.COLOR.RED;     break;
                case Element.ELEMENT.GREEN:     target_color    = TargetMark.COLOR.GREEN;   break;
                case Element.ELEMENT.BLUE:      target_color    = TargetMark.COLOR.BLUE;    break;
                }

                // In these categories value_1 is a percentage multiplier, so 150 becomes 1.5.
                float   magnification = (float)battle_party_data.quest_skill_data.value_1 * 0.01f;
                damage = (int)QuestBattleDamageCalculator.CalcDamage( target_color, 0, esc.enemy_ship_info, battle_party_data, magnification );
                damage = (int)QuestBattleDamageCalculator.CalcReducedDamage( esc.enemy_ship_info, EnemyShipInfo.DEFENSE_TYPE.SKILL, damage );
            }
            break;
        }

        // Any other category returns 0.
        return  damage;
    }
}
