/*
 * Sends skill requests and turns skill execution results into either a cut-in performance or a
 * direct number display. StartSkillMotion picks the acting guild's index and the effect ship, then
 * dispatches on the result's performance type to one of six collectors. Single-target collectors
 * fill point and dstShip; whole-target ones fill the parallel dstShipList and pointList.
 * SetDstShip is shared by all collectors and reads guildIndex, so StartSkillMotion must set it
 * before dispatching. The collected values then go to the inherited display callbacks, either at
 * once or later through the performance manager.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using GvG;

public class GvGSkillManager : GvGUseActionManager
{
    /// <summary>
    /// 0 when the acting user belongs to the own guild, 1 otherwise. It selects which capital
    /// SetDstShip looks up and is passed to telops and callbacks.
    /// </summary>
    int guildIndex;

    bool shouldStartEffect = false;

    /// <summary>
    /// Passed to SetDstShip, where only the two attack values change the lookup: regular members
    /// are then searched among rival ships.
    /// </summary>
    public enum SkillType
    {
            NOMAL_ATTACK,       //通常攻撃
            MULTI_ATTACK,       //全体攻撃
            NOMAL_RECOVERY,     //単体回復
            MULTI_RECOVERY,     //全体回復
            NOMAL_STATU,        //単体ステータス(補助スキル)
            MULTI_STATU,        //全体ステータス(補助スキル)
            NONE,               //NONE
    };

    /// <summary>
    /// Absolute value from the last effect a single-target collector read; for example, an effect
    /// value of -120 gives 120.
    /// </summary>
    public int point { get; private set; }
    public bool stunnedThisTime { get; private set; }
    public GameObject dstShip { get; private set; }
    /// <summary>
    /// dstShipList and pointList are parallel, so index i is one target and its number. isDeadList
    /// is filled only by MultiRecovery, with false for each target.
    /// </summary>
    public List<GameObject> dstShipList { get; private set; }
    public List<int> pointList { get; private set; }
    public List<bool> isDeadList { get; private set; }

    /// <summary>
    /// The lists are created once here, so the collectors can Clear and refill them for each
    /// result.
    /// </summary>
    void Awake()
    {
        this.dstShipList = new List<GameObject>();
        this.pointList = new List<int>();
        this.isDeadList = new List<bool>();

        this.enabled = false;
    }

    void Start()
    {

    }


    public void UseSkill(SkillData skillData, GvGUIManager in_uiManager)
    {
        uiManager = in_uiManager;
        // The window closes before the check, so it is closed even when the skill is refused.
        uiManager.CloseSkillWindow();

        if (IsUseSkill(uiManager))
        {
            GvGManager.instance.EmitSkillExe(skillData.characterID, skillData.skillID);
        }
    }

    public void UseAwakeSkill(SkillData skillData, GvGUIManager in_uiManager)
    {
        uiManager = in_uiManager;
        uiManager.CloseSkillWindow();

        if (IsUseSkill(uiManager))
        {
            // Same as UseSkill, except that the emit also carries the skill level.
            GvGManager.instance.EmitAwakeSkillExe(skillData.characterID, skillData.skillID, skillData.skillLevel);
        }
    }


    public bool IsUseSkill(GvGUIManager in_uiManager)
    {
        uiManager = in_uiManager;
        return IsUseCheck();
    }



    public void StartSkillMotion(SkillExeResultEventArgs e, GvG.GvGPerformanceManager performanceManager, GvGUIManager in_uiManager)
    {
        uiManager = in_uiManager;
        isWakeUpMe = false;
        isWaitingStartTruce = false;
        isStartOwnShipCrashTime = false;

        // 自分が受ける演出かどうか
        var performanceSituation = GetPerformanceSituation(GvGManager.instance.ownStatus.userID, e.result.userID, GvGManager.instance.fieldStatus.ownGuildStatus.guildID, e.result.ownGuildID);
        var dispFlag = GetPerformanceSituationCutinDisplay(e.result.skillExeResultJson.cutinType, performanceSituation);
        // A cut-in is considered only when the own user acted or is among the targets; otherwise
        // the display settings are not consulted.
        bool isMyCutin = (performanceSituation == PerformanceSituation.OWN) || e.result.skillExeResultJson.results.Exists(ret => ret.userID == GvGManager.instance.ownStatus.userID);
        var isDispCutin = isMyCutin && CheckCutinPerformanceDisplay(dispFlag, GvGManager.instance.AllowOtherUserCutin());

        this.enabled = true;

        // A running performance that allows force-finishing is ended so this result can replace
        // it.
        if (performanceManager != null && performanceManager.IsForceFinish && GvGManager.instance.IsPerformance())
        {
            performanceManager.ForceFinish();
        }

        var skillResults = e.result.skillExeResultJson;

        GvG.MemberStatus member = GvGManager.instance.fieldStatus.GetMemberStatusByUserID(e.result.userID);

        guildIndex = 0;
        GameObject effectTargetShip = null;
        GvG.MemberStatus memberStatusByUserID = GvGManager.instance.fieldStatus.GetMemberStatusByUserID(e.result.userID);
        // In the own guild, a support-role player gets an effect ship only for their own action;
        // in the rival guild, support-role actors get none. A null effect ship later forces the
        // performance to be skipped.
        if (GvGManager.instance.fieldStatus.ownGuildStatus.guildID == e.result.ownGuildID)
        {
            guildIndex = 0;
            if (GvGManager.instance.ownStatus.role == GvG.GuildStatus.SUPPORT_ROLE_ID)
            {
                if (GvGManager.instance.ownStatus.userID == e.result.userID)
                {
                    effectTargetShip = GvGManager.instance.guildShipManager.my_ship;
                }
            }
            else
            {
                effectTargetShip = GvGManager.instance.guildShipManager.GetMyGuildShipObjectByUserID(e.result.userID);
            }
        }
        else
        {
            guildIndex = 1;
            if (member.role != GvG.GuildStatus.SUPPORT_ROLE_ID)
            {
                effectTargetShip = GvGManager.instance.guildShipManager.GetRivalGuildShipObjectByUserID(e.result.userID);
            }
        }

        // typeError comes from the collector and pw_true marks the own user as the actor.
        // multiError is set for the three whole-target types and selects the list-based path
        // below.
        bool typeError = false;
        bool pw_true = false;
        bool multiError = false;
        List<bool> stunnedThisTimeList = new List<bool>();
        if (e.result.userID == GvGManager.instance.ownStatus.userID)
        {
            pw_true = true;
        }

        // Stored before dispatch because the display callbacks and the performance use this field.
        this.type = e.result.GetPerformanceType();

        switch (e.result.GetPerformanceType())
        {
            case PerformanceBase.PerformanceType.Attack:
                typeError = NomalAttack(e, out stunnedThisTimeList);
                break;
            case PerformanceBase.PerformanceType.Healing:
                typeError = NomalRecovery(e);
                break;
            case PerformanceBase.PerformanceType.AbilityUpDown:
                typeError = NomalStatu(e);
                break;
            case PerformanceBase.PerformanceType.AttackWhole:
                typeError = MultiAttack(e, out stunnedThisTimeList);
                multiError = true;
                break;
            case PerformanceBase.PerformanceType.HealingWhole:
                typeError = MultiRecovery(e);
                multiError = true;
                break;
            case PerformanceBase.PerformanceType.AbilityUpDownWhole:
                typeError = MultiStatu(e);
                multiError = true;
                break;
            // Item and unknown types have no collector here, so the method ends with the component
            // disabled and nothing shown.
            case PerformanceBase.PerformanceType.UseItem:
            case PerformanceBase.PerformanceType.NONE:
            default:
                DebugUtils.Log("NONE");
                typeError = true;
                break;
        }

        if (typeError)
        {
            DebugUtils.Log("is_error");
            this.enabled = false;
            return;
        }


        // 演出カットインを処理するかチェック
        bool skipPerformance = !isDispCutin || effectTargetShip == null || GvGManager.instance.IsPerformanceAndNotFinish();

        if (multiError == false)
        {
            if (skipPerformance)
            {
                if (type == PerformanceBase.PerformanceType.Attack)
                {
                    OnCallbackAttackDispNumber(type, guildIndex, dstShip, point, pw_true, stunnedThisTimeList);
                    // For attacks the numbers are shown with the attack callback; the cut-in is
                    // skipped as for the other types.
                    return;
                }
                else
                {
                    OnCallbackDispNumber(type, guildIndex, dstShip, point);
                    return;
                }
            }

            if (type == PerformanceBase.PerformanceType.Attack)
            {
                // The callback is handed to the performance manager, which calls it later instead
                // of it being called here.
                performanceManager.StartAttackTypePerformance(type, member, guildIndex, memberStatusByUserID.userName, skillResults, this, effectTargetShip, new PerformanceBase.CallbackAttackDispNumber(OnCallbackAttackDispNumber), pw_true, stunnedThisTimeList);
            }
            else
            {
                performanceManager.StartTypePerformance(type, member, guildIndex, memberStatusByUserID.userName, skillResults, this, effectTargetShip, new PerformanceBase.CallbackDispNumber(OnCallbackDispNumber));
            }
        }
        else
        {
            if (skipPerformance)
            {
                if (type == PerformanceBase.PerformanceType.AttackWhole)
                {
                    // ToArray hands the callback a copy, so the next result's Clear of the lists
                    // does not change it.
                    OnCallbackAttackDispNumberArray(type, guildIndex, dstShipList.ToArray(), pointList.ToArray(), pw_true, stunnedThisTimeList);
                    return;
                }
                else
                {
                    OnCallbackDispNumberArray(type, guildIndex, dstShipList.ToArray(), pointList.ToArray());
                    return;
                }
            }

            if (type == PerformanceBase.PerformanceType.AttackWhole)
            {
                performanceManager.StartAttackWholeTypePerformanceArray(type, member, guildIndex, memberStatusByUserID.userName, skillResults, this, effectTargetShip, new PerformanceBase.CallbackAttackDispNumberArray(OnCallbackAttackDispNumberArray), pw_true, stunnedThisTimeList);
            }
            else
            {
                performanceManager.StartTypePerformanceArray(type, member, guildIndex, memberStatusByUserID.userName, skillResults, this, effectTargetShip, new PerformanceBase.CallbackDispNumberArray(OnCallbackDispNumberArray));
            }
        }

        // Reached only after a performance was started; the skip and error paths return earlier
        // without calling UseResult.
        performanceManager.SetForceFinish(dispFlag);
        UseResult(this, true);

    }

    void OnDestroy()
    {

    }


    //通常攻撃
    bool NomalAttack(SkillExeResultEventArgs e, out List<bool> stunnedThisTimeList)
    {
        // dstShip is reset once, not per result, so a later result whose target is not found keeps
        // the earlier ship and its effects still count. The last effect with ID 1 sets point.
        // Example: result A (ship found) then result B (not found, effect ID 1, value -80) give
        // A's ship and a point of 80.
        this.point = 0;
        this.dstShip = null;
        this.stunnedThisTime = false;
        stunnedThisTimeList = new List<bool>();

        foreach (var e_result in e.result.skillExeResultJson.results)
        {

            // True when the own user is the actor or this target; the stun telop is then
            // suppressed.
            bool isInSameGuild = GvGManager.instance.ownStatus.userID == e.result.userID || GvGManager.instance.ownStatus.userID == e_result.userID;

            //攻撃対象の場所
            if (SetDstShip(e, e_result, SkillType.NOMAL_ATTACK, true) == false)
            {
                continue;
            }

            foreach (var effect in e_result.effects)
            {
                //対象の船が被撃墜状態にあるかと戦死フラグ
                if (e_result.role == GvG.GuildStatus.REGULAR_ROLE_ID && e_result.stunnedThisTime == true)
                {
                    // Checked once per effect, so a stunned regular target with two effects adds
                    // two list entries and two telops. Each entry is true only when the own user
                    // acted.
                    this.stunnedThisTime = true;

                    if (e.result.userID == GvGManager.instance.ownStatus.userID)
                    {
                        stunnedThisTimeList.Add(true);
                    }
                    else
                    {
                        stunnedThisTimeList.Add(false);
                    }

                    if (!isInSameGuild) { SetSituTelop(e); }
                }

                if (effect.effectID == 1)
                {
                    // Only effect ID 1 sets the displayed number.
                    this.point = (int)Mathf.Abs((float)effect.effectValue);
                }
            }
        }


        //演出対象の戦艦が無い時はエラー
        if (this.dstShip == null)
        {
            DebugUtils.Log("NomalAttackERROR!!!: dstShip == null");
            return true;
        }

        return false;
    }

    //全体攻撃
    bool MultiAttack(SkillExeResultEventArgs e, out List<bool> stunnedThisTimeList)
    {
        // Unlike NomalAttack, dstShip is reset for each result below. SetDstShip's return then
        // reflects only that result, so unmatched results are skipped instead of reusing a ship.
        dstShipList.Clear();
        pointList.Clear();
        stunnedThisTimeList = new List<bool>();

        foreach (var e_result in e.result.skillExeResultJson.results)
        {

            this.dstShip = null;
            bool isInSameGuild = GvGManager.instance.ownStatus.userID == e.result.userID || GvGManager.instance.ownStatus.userID == e_result.userID;

            //攻撃対象の場所
            if (SetDstShip(e, e_result, SkillType.MULTI_ATTACK, true) == false)
            {
                continue;
            }

            // This local shadows the property and starts at 0, so a target without an ID 1 effect
            // is listed with 0.
            int point = 0;
            foreach (var effect in e_result.effects)
            {
                //対象の船が被撃墜状態にあるかと戦死フラグ
                if (e_result.role == GvG.GuildStatus.REGULAR_ROLE_ID && e_result.stunnedThisTime == true)
                {
                    if (e.result.userID == GvGManager.instance.ownStatus.userID)
                    {
                        stunnedThisTimeList.Add(true);
                    }
                    else
                    {
                        stunnedThisTimeList.Add(false);
                    }

                    if (!isInSameGuild) { SetSituTelop(e); }
                }
                else
                {
                    // Here a non-stunned effect also adds false, so the stun list gets one entry
                    // per effect of each listed target.
                    stunnedThisTimeList.Add(false);
                }

                if (effect.effectID == 1)
                    point = (int)Mathf.Abs((float)effect.effectValue);
            }

            dstShipList.Add(this.dstShip);
            pointList.Add(point);
        }

        //演出対象の戦艦が無い時はエラー
        if (dstShipList.Count == 0 || pointList.Count == 0)
        {
            DebugUtils.Log("MultiAttackERROR!!!: dstShipList.Count = " + dstShipList.Count + " || pointList.Count = " + pointList.Count);
            return true;
        }

        return false;
    }

    //通常回復.
    bool NomalRecovery(SkillExeResultEventArgs e)
    {
        // No telop flag is passed; as in NomalAttack, the target keeps the last ship found across
        // results.
        this.dstShip = null;
        this.point = 0;
        foreach (var e_result in e.result.skillExeResultJson.results)
        {
            //回復対象の場所
            if (SetDstShip(e, e_result, SkillType.NOMAL_RECOVERY, false) == false)
            {
                continue;
            }

            foreach (var effect in e_result.effects)
            {
                if (effect.effectID == 1)
                {
                    this.point = (int)Mathf.Abs((float)effect.effectValue);
                }
            }
        }

        //演出対象の戦艦が無い時はエラー
        if (this.dstShip == null)
        {
            DebugUtils.Log("NomalRecoveryERROR!!!: dstShip = null");
            return true;
        }

        return false;
    }

    //全体回復
    bool MultiRecovery(SkillExeResultEventArgs e)
    {
        dstShipList.Clear();
        pointList.Clear();
        // isDeadList is rebuilt only here, and each recovered target is recorded as not dead.
        isDeadList.Clear();

        foreach (var e_result in e.result.skillExeResultJson.results)
        {

            //回復対象の場所
            this.dstShip = null;

            if (SetDstShip(e, e_result, SkillType.MULTI_RECOVERY, false) == false)
            {
                continue;
            }

            int point = 0;
            foreach (var effect in e_result.effects)
            {
                if (effect.effectID == 1)
                {
                    point = (int)Mathf.Abs((float)effect.effectValue);
                }
            }

            dstShipList.Add(dstShip);
            pointList.Add(point);
            isDeadList.Add(false);
        }

        //演出対象の戦艦が無い時はエラー
        if (dstShipList.Count == 0 || pointList.Count == 0)
        {
            DebugUtils.Log("MultiRecoveryERROR!!!: dstShipList.Count = " + dstShipList.Count + " || pointList.Count = " + pointList.Count);
            return true;
        }

        return false;
    }

    //補助スキル(単体)
    bool NomalStatu(SkillExeResultEventArgs e)
    {
        // Unlike the other collectors, every effect's value is taken whatever its ID, so the last
        // effect of the last matched result decides point.
        this.dstShip = null;
        this.point = 0;

        foreach (var e_result in e.result.skillExeResultJson.results)
        {
            //補助対象の場所
            if (SetDstShip(e, e_result, SkillType.NOMAL_STATU, false) == false)
            {
                continue;
            }

            foreach (var effect in e_result.effects)
            {
                this.point = (int)Mathf.Abs((float)effect.effectValue);
            }
        }

        //演出対象の戦艦かポイントが無い時はエラー
        if (this.dstShip == null)
        {
            DebugUtils.Log("NomalStatuERROR!!!: dstShip = null");
            return true;
        }

        return false;
    }

    //補助スキル(全体)
    bool MultiStatu(SkillExeResultEventArgs e)
    {
        dstShipList.Clear();
        pointList.Clear();

        foreach (var e_result in e.result.skillExeResultJson.results)
        {
            this.dstShip = null;
            //補助対象の場所
            if (SetDstShip(e, e_result, SkillType.MULTI_STATU, false) == false)
            {
                continue;
            }

            // The effect ID is ignored here as well, so each target's number comes from its last
            // effect.
            int point = 0;
            foreach (var effect in e_result.effects)
            {
                point = (int)Mathf.Abs((float)effect.effectValue);
            }

            dstShipList.Add(this.dstShip);
            pointList.Add(point);
        }

        //演出対象の戦艦かポイントが無い時はエラー
        if (dstShipList.Count == 0 || pointList.Count == 0 || dstShipList.Count != pointList.Count)
        {
            DebugUtils.Log("MultiStatuERROR!!!: dstShips.Count=" + dstShipList.Count + ", points.Count=" + pointList.Count);
            return true;
        }

        return false;
    }

    //演出表示対象の艦を取得する処理
    public bool SetDstShip(SkillExeResultEventArgs e, GvG.SkillExeResult.SkillExeResultJson.Result result, SkillType skillType, bool is_SetTelop = false)
    {
        // Resolves this result's ship by role: capitals by guildIndex, and regular members through
        // the rival lookup for attacks or the general lookup otherwise. The own user resolves to
        // my_ship; any other case resolves nothing.
        GameObject dstShip = null;

        //表示対象が敵拠点の場合
        if (result.role == GvG.GuildStatus.CAPITAL_ROLE_ID)
        {
            dstShip = GvGManager.instance.guildShipManager.GetCapitalObjectByGuildIndex(guildIndex);
            // For a capital hit, a telop is raised only when asked for and when the own user is
            // neither the actor nor this target.
            if (is_SetTelop && (GvGManager.instance.ownStatus.userID != e.result.userID && GvGManager.instance.ownStatus.userID != result.userID) == true)
            {
                SetSituTelop(e);
            }
        }
        //表示対象が指揮官
        else if (result.role == GvG.GuildStatus.REGULAR_ROLE_ID)
        {
            if (skillType == SkillType.NOMAL_ATTACK || skillType == SkillType.MULTI_ATTACK)
            {
                dstShip = GvGManager.instance.guildShipManager.GetRivalGuildShipObjectByUserID(result.userID);
            }
            else
            {
                dstShip = GvGManager.instance.guildShipManager.GetShipObjectByUserID(result.userID);
            }
        }
        //表示対象が自分
        else if (result.userID == GvGManager.instance.ownStatus.userID)
        {
            dstShip = GvGManager.instance.guildShipManager.my_ship;
        }

        // A found ship always replaces the field, but a miss writes only when the field is empty,
        // so an earlier target survives. The return value reports the field, not this lookup.
        if (this.dstShip == null || dstShip != null)
        {
            this.dstShip = dstShip;
        }

        //対象が上記以外の場合は発動できる対象がいない
        if (this.dstShip == null)
        {
            return false;
        }

        return true;
    }

    void SetSituTelop(SkillExeResultEventArgs e)
    {
        // The telop component is added each time; it is initialised only when the enemy and sub
        // cut-in visibility setting is on.
        SituationTelop sTelop = this.gameObject.AddComponent<SituationTelop>();

        if (GvGSetting.GetInstance().VisibilityGvGEnemyAndSubCutin)
        {
            sTelop.Init(guildIndex, uiManager.cutinPanel, GvGManager.instance.fieldStatus.GetMemberStatusByUserID(e.result.userID).leaderID, e.result.actionLogData.userName, e.result.actionLogData.GetTelopMessage());
        }
    }
}
