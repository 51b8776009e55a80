/*
 * Turns an item choice into a server request and an item-use result into the recovery display.
 * UseItem and IsUseItem store the UI manager for the inherited IsUseCheck. StartUseItemMotion
 * either hands the result to the performance manager, which later calls OnCallbackDispNumber, or
 * shows the number at once through DispCureNumber. DispCureNumber picks one follow-up flag and
 * passes control to UseResult.
 */
using UnityEngine;


public class GvGItemManager : GvGUseActionManager
{

    void Start()
    {
        // Stays disabled until StartUseItemMotion enables it.
        this.enabled = false;
    }


    public void UseItem(ItemData itemData, GvGUIManager in_uiManager)
    {
        uiManager = in_uiManager;
        // The item window closes even when the use check then fails.
        uiManager.CloseItemWindow();

        if (IsUseItem(uiManager))
        {
            // The free item goes through the SNS use event; every other item is sent by its item
            // ID.
            if (itemData.isFreeItem == true)
            {
                GvGManager.instance.EmitSNSUse();
            }
            else
            {
                GvGManager.instance.EmitUseItem(itemData.itemID);
            }
        }
    }


    public bool IsUseItem(GvGUIManager in_uiManager)
    {
        uiManager = in_uiManager;
        return IsUseCheck();
    }



    public void StartUseItemMotion(ItemUseResultEventArgs e, GvG.GvGPerformanceManager performanceManager, GvGUIManager in_uiManager, long recoveredTP)
    {
        uiManager = in_uiManager;
        // Follow-up flags are cleared first so state from an earlier result does not leak into
        // this one.
        isWakeUpMe = false;
        isWaitingStartTruce = false;
        isStartOwnShipCrashTime = false;
        this.enabled = true;

        GvG.MemberStatus member = GvGManager.instance.fieldStatus.GetMemberStatusByUserID(e.result.userID);

        string itemName = null;
        var dispFlag = GetPerformanceSituationCutinDisplay(e.result.cutinType, PerformanceSituation.OWN);
        var isDispCutin = CheckCutinPerformanceDisplay(dispFlag, GvGManager.instance.AllowOtherUserCutin());

        // A running performance that allows force-finishing is ended so this result can replace
        // it.
        if (performanceManager != null && performanceManager.IsForceFinish && GvGManager.instance.IsPerformance())
        {
            performanceManager.ForceFinish();
        }

        // Free-item results arrive as SNSUseResultEventArgs, matched by exact type, and get the
        // fixed name; other results look up the owned item by ID.
        if (e.GetType() == typeof(SNSUseResultEventArgs))
            itemName = GvGStrings.RecoveryFreeItemName;
        else
            itemName = GvGManager.instance.ownStatus.GetItemDataByItemID(e.result.itemID).name;

        GameObject dstShip = GvGManager.instance.guildShipManager.GetMyGuildShipObjectByUserID(e.result.userID);
        // Falls back to the player's own ship when the user's ship is not found.
        if (dstShip == null)
        {
            dstShip = GvGManager.instance.guildShipManager.my_ship;
        }

        // The number is shown directly, with no step change, when there is no performance manager,
        // the cut-in is hidden, the ships are not ready or another performance is running.
        if (performanceManager == null || !isDispCutin || !GvGManager.instance.guildShipManager.IsFinish() || GvGManager.instance.IsPerformance())
        {
            DispCureNumber((int)recoveredTP);
            return;
        }

        performanceManager.StartUseItem(member, 0, member.userName, GvGManager.instance.ownStatus.leaderID, itemName, (int)recoveredTP, dstShip, new PerformanceBase.CallbackDispNumber(OnCallbackDispNumber));
        performanceManager.SetForceFinish(dispFlag);
        // The camera demo is paused and the step set to PERFORMANCE; the component is disabled
        // while the performance drives the flow.
        GuildCameraManager.Instance.normalDemo.Pause = true;
        GvGManager.instance.SetStep(GvGManager.STEP.PERFORMANCE, true);
        this.enabled = false;
    }


    public void DispCureNumber(int disp_number)
    {
        isWakeUpMe = false;
        isWaitingStartTruce = false;
        isStartOwnShipCrashTime = false;
        // Exactly one flag is set, checked in this order: an active truce with time left, then the
        // own ship down (hp 0 or less, or still stunned), else a normal wake-up.
        if (GvGManager.instance.fieldStatus.truceInfoData != null && GvGManager.instance.fieldStatus.truceInfoData.isTruce == true && 0.0f < GvGManager.instance.fieldStatus.truceInfoData.restTruceTime)
        {
            isWaitingStartTruce = true;
        }
        else if (GvGManager.instance.ownStatus.hp <= 0 || 0 < GvGManager.instance.ownStatus.stunRestTime)
        {
            isStartOwnShipCrashTime = true;
        }
        else
        {
            isWakeUpMe = true;
        }
        UseResult(this, false);
    }


}
