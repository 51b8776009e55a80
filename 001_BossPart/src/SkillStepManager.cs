/*
 * Singleton step machine for the skill window at the start of the player's turn. INIT decides
 * whether to skip it: there is no skill-usable character or the battle is finished. CHECK then
 * goes straight to the tap phase or plays the skill_charge animation on the HUD panel until it
 * stops. The tap phase waits out a running quest skill, then the tap start. It hides the skill
 * board and sets PlayerAttackStepManager to MAIN_PHASE and the battle step to PHASE_PLAYER_ATTACK.
 * When skipped, this handoff happens on the first tap-phase update.
 */
using UnityEngine;

/// <summary>
/// スキルステップ管理クラス
/// </summary>
public class SkillStepManager : BaseSingleton<SkillStepManager>
{
    public STEP step;

    /// <summary>タップ開始をスルーするかどうか</summary>
    private bool isThroughTapScreen;

    /// <summary>スキル判定可能エフェクト</summary>
    private GameObject skillEnableAnimation;
    private Animation anim;

    public void UpdateManager()
    {
        switch(step)
        {
        case STEP.WAIT:
            break;

        case STEP.INIT_SKILL_ENABLE_PHASE:
            isThroughTapScreen = !HudManager.Instance.IsExistSkillUsableChara()
                || BaseSingleton<EnemyShipManager2>.Instance.IsBattleFinish;
            step = STEP.CHECK_SKILL_ENABLE_PHASE;
            break;

        case STEP.CHECK_SKILL_ENABLE_PHASE:
            CheckSkillEnablePhase();
            break;

        case STEP.UPDATE_SKILL_ENABLE_ANIMATION:
            UpdateSkillEnableAnimation();
            break;

        case STEP.PHASE_TAP_SCREEN:
            UpdateTapScreenPhase();
            break;
        }
    }

    public bool IsTouchStartPhase()
    {
        return step == STEP.PHASE_TAP_SCREEN;
    }

    private void CheckSkillEnablePhase()
    {
        if(isThroughTapScreen)
        {
            InitTapScreenPhase();
        }

        if(isThroughTapScreen)
        {
            step = STEP.PHASE_TAP_SCREEN;
            return;
        }

        // The prefab is loaded and instantiated each time the check runs without skipping.
        GameObject prefab = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/skill_charge");
        skillEnableAnimation = GameObject.Instantiate(prefab) as GameObject;
        SoundSetting.Instance.SetSeSound(skillEnableAnimation);
        skillEnableAnimation.transform.parent = HudManager.Instance.panel.transform;
        skillEnableAnimation.transform.localPosition = Vector3.zero;
        skillEnableAnimation.transform.localScale = Vector3.one;
        anim = skillEnableAnimation.GetComponent<Animation>();
        prefab = null;

        step = STEP.UPDATE_SKILL_ENABLE_ANIMATION;
    }

    /// <summary>
    /// スキル使用可能時のアニメーション
    /// </summary>
    private void UpdateSkillEnableAnimation()
    {
        // Polled each update. When the clip stops, the effect is destroyed and the tap phase is
        // set up.
        if(anim.isPlaying == false)
        {
            Destroy(skillEnableAnimation);
            skillEnableAnimation = null;
            anim = null;
            InitTapScreenPhase();
            step = STEP.PHASE_TAP_SCREEN;
        }
    }

    private void InitTapScreenPhase()
    {
        var hud_mng = HudManager.Instance;
        isThroughTapScreen = false;
        // Rechecked here because the animation may have played in between. If there is nothing to
        // tap, the tap phase is skipped.
        if (!hud_mng.IsExistSkillUsableChara() || BaseSingleton<EnemyShipManager2>.Instance.IsBattleFinish)
        {
            isThroughTapScreen = true;
            return;
        }
        hud_mng.SetTapStartEnable(true);
        hud_mng.DispSkillBoad(true);
    }
    protected void UpdateTapScreenPhase()
    {
        var hud_mng = HudManager.Instance;
        if (isThroughTapScreen)
        {
            isThroughTapScreen = false;
            step = STEP.WAIT;
            BaseSingleton<PlayerAttackStepManager>.Instance.step = PlayerAttackStepManager.STEP.MAIN_PHASE;
            BaseSingleton<BattleStepManager>.Instance.step = BattleStepManager.STEP.PHASE_PLAYER_ATTACK;
            return;
        }

        // Waits while a quest skill object is active.
        if (QuestBattleManager.Instance.quest_skill_base != null) {
            return;
        }
        
        if (BaseSingleton<EnemyShipManager2>.Instance.IsBattleFinish) {
            hud_mng.SetTapStartEnable(false);
            hud_mng.DispSkillBoad(false);
            step = STEP.WAIT;
            BaseSingleton<PlayerAttackStepManager>.Instance.step = PlayerAttackStepManager.STEP.MAIN_PHASE;
            BaseSingleton<BattleStepManager>.Instance.step = BattleStepManager.STEP.PHASE_PLAYER_ATTACK;
        }
        // Keeps waiting until the HUD reports a tap start.
        if (!hud_mng.IsTapStart()) {
            return;
        }
        hud_mng.SetTapStartEnable(false);
        hud_mng.DispSkillBoad(false);
        step = STEP.WAIT;
        BaseSingleton<PlayerAttackStepManager>.Instance.step = PlayerAttackStepManager.STEP.MAIN_PHASE;
        BaseSingleton<BattleStepManager>.Instance.step = BattleStepManager.STEP.PHASE_PLAYER_ATTACK;
    }

    public enum STEP
    {
        WAIT,                       // 何もしない
        INIT_SKILL_ENABLE_PHASE,    // スキル判定可能を確認
        CHECK_SKILL_ENABLE_PHASE,   // スキル判定可能を確認
        UPDATE_SKILL_ENABLE_ANIMATION,  // スキル判定可能アニメーション
        PHASE_TAP_SCREEN,           // タップスタートフェイズ
    }
}
