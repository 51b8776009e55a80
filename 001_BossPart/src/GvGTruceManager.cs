/*
 * A MonoBehaviour that drives the truce phase of GvG through three stages: waiting for the truce
 * start, loading once it has started, and ending. An outside call starts each stage, and Update
 * then retries it every frame until its wait condition is met. Each stage method sets its flag and
 * enables the component, returns early while waiting, and on completion clears the flag and
 * advances GvGManager's step: to LOADING_DATA_TRUCE or LOADING_INIT_TRUCE, then TRUCE, then INIT.
 * Update disables the component once no flag is set.
 */
using UnityEngine;
using System;
using GvG;

public class GvGTruceManager : MonoBehaviour
{
	private bool isWaitingStart;
	private bool isWaitLoginStatu;
	private bool isLoadingStart;
	private bool isTruceEnd;

	private GvGUIManager uiManager;

	// Awake
	private void Awake()
	{
		// Starts disabled; only the stage methods enable it.
		enabled = false;
	}

	// Update
	private void Update()
	{
		// Runs one stage per frame in fixed priority: waiting first, then loading, then ending.
		if (isWaitingStart) {
			WaitingStartTruce ( uiManager, isWaitLoginStatu );
		} else if (isLoadingStart) {
			LoadingStartTruce ( uiManager );
		} else if (isTruceEnd) {
			TruceEnd ( uiManager );
		} else {
			enabled = false;
		}
	}

	/// <summary>
	/// With notTruceLogin true, the method waits until the step is WAITING_START_TRUCE and the
	/// performance has finished, then plays the crush effect and clears ships before moving to
	/// LOADING_DATA_TRUCE. With false, it skips the wait and the clear and moves to
	/// LOADING_INIT_TRUCE. The countdown stop and window closing below repeat on every retried
	/// frame.
	/// </summary>
	public void WaitingStartTruce(GvGUIManager in_uiManager, bool notTruceLogin = true)
	{
		isWaitingStart =  true;
		isWaitLoginStatu = notTruceLogin;
		enabled = true;
		uiManager = in_uiManager;
		uiManager.restTimeController.StopRevivalCountDown() ;
		uiManager.CloseAllWindow() ;
		if (isWaitLoginStatu) {
			if (GvGManager.instance.step != GvGManager.STEP.WAITING_START_TRUCE ||
			    !GvGManager.instance.IsPerfoemanceFinished()) {
				return;
			}
			uiManager.truceTimeController.StartCrushEffect(GvGManager.instance.fieldStatus.ownGuildStatus.capitalStatus.hp);
		}
		// Remaining seconds come only from the Minutes, Seconds and Milliseconds components; for
		// example, 2 min 3 s 500 ms gives 123.5.
		TimeSpan restTime = GvGManager.instance.fieldStatus.truceInfoData.restEndTime - DateTime.Now;
		float minute = restTime.Minutes;
		float sec = restTime.Seconds;
		float millsec = restTime.Milliseconds;
		GvGManager.instance.fieldStatus.truceInfoData.restTruceTime
			= ((float)minute * 60f) + sec + (millsec / (float)1000);
		StartTruceTime(uiManager,
			GvGManager.instance.fieldStatus.truceInfoData.restTruceTime,
			GvGManager.instance.accessTime,
			isWaitLoginStatu);
		// The attack combo is zeroed before the combo display is refreshed, so the counter shows 0
		// for the truce.
		GvGManager.instance.fieldStatus.ownGuildStatus.attackComboStatus.comboCount = 0;
		uiManager.comboCountManager.SetCount(GvGManager.instance.ownStatus.role,
                                           GvGManager.instance.fieldStatus.ownGuildStatus.attackComboStatus,
                                           GvGManager.instance.fieldStatus.ownGuildStatus.supportComboStatus);
		isWaitingStart =  false;
		if (isWaitLoginStatu) {
			GvGManager.instance.SetStep (GvGManager.STEP.LOADING_DATA_TRUCE,true);
			uiManager.fieldStatusWindow.UpdateMemberStatus (GvGManager.instance.fieldStatus);
			GvGManager.instance.isStartTruceAnimating = true;
		} else {
			GvGManager.instance.SetStep (GvGManager.STEP.LOADING_INIT_TRUCE,true);
		}
	}

	/// <summary>
	/// Waits until the truce controller reports a start. If isStartTruceAnimating is set, the first
	/// such frame only starts the loading animation and clears the flag, so the ship reset,
	/// field-status request and gauge setup happen on a later frame.
	/// </summary>
	public void LoadingStartTruce(GvGUIManager in_uiManager)
	{
		uiManager = in_uiManager;
		isLoadingStart = true;
		enabled = true;
		if (!uiManager.truceTimeController.GetTruceStart()) {
			return;
		}
		if (GvGManager.instance.isStartTruceAnimating) {
			uiManager.nowLoadingWindowPanel.StartAnimating();
			GvGManager.instance.isStartTruceAnimating = false;
			return;
		}
		GvGManager.instance.guildShipManager.ReSetShipData (GvGManager.instance.fieldStatus);
		GvGManager.instance.guildShipManager.objReset ();
		GvGManager.instance.EmitBattleFieldStatusGet();
		uiManager.capitalGaugeManager.SetMaxHP (GvGManager.instance.fieldStatus.ownGuildStatus.capitalStatus.maxHP, GvGManager.instance.fieldStatus.rivalGuildStatus.capitalStatus.maxHP);
		// Both gauges are filled with max HP as the current HP, so each capital shows full.
		uiManager.capitalGaugeManager.SetHP (GvGManager.instance.fieldStatus.ownGuildStatus.capitalStatus.maxHP, GvGManager.instance.fieldStatus.rivalGuildStatus.capitalStatus.maxHP);
		uiManager.SetEnableButtonTruceTime (false);
		isLoadingStart = false;
		uiManager = in_uiManager;
		GvGManager.instance.SetStep (GvGManager.STEP.TRUCE,true);
	}

	/// <summary>
	/// Waits while the controller still reports a truce. It then clears isTruce when truce data
	/// exists, triggers a rank change only when a rank manager exists, re-enables the truce button
	/// and returns the step to INIT.
	/// </summary>
	public void TruceEnd(GvGUIManager in_uiManager)
	{
		isTruceEnd = true;
		enabled = true;
		uiManager = in_uiManager;
		if (uiManager.truceTimeController.IsTruce()) {
			return;
		}
		if (GvGManager.instance.fieldStatus.truceInfoData != null) {
			GvGManager.instance.fieldStatus.truceInfoData.isTruce = false;
		}

		if (null != uiManager.gveRankManager) {
			uiManager.gveRankManager.EmitRankChange ();
		}

		uiManager.SetEnableButtonTruceTime (true);
		uiManager.CloseAllWindow ();
		uiManager.WakeUpMe ();
		isTruceEnd = false;
		GvGManager.instance.SetStep (GvGManager.STEP.INIT,true);
	}

	/// <summary>
	/// Ships are cleared only when isGsmClear is true; StartTruce receives the rest time and the
	/// time elapsed since accessTime.
	/// </summary>
	public void StartTruceTime (GvGUIManager uiManager, float restTime, DateTime accessTime, bool isGsmClear)
	{
		GuildCameraManager.Instance.ClearCamera ();
		if (isGsmClear) {
			GvGManager.instance.guildShipManager.ClearShips ();
		}
		uiManager.restTimeController.StopRevivalCountDown ();
		uiManager.truceTimeController.StartTruce (restTime, DateTime.Now - accessTime);
	}

	/// <summary>
	/// Recomputes the rest time the same way as WaitingStartTruce and passes it to SetEndTime; it
	/// does nothing when the controller is null.
	/// </summary>
	public void SetTruceTime (GvGUIManager uiManager, DateTime accessTime)
	{
		if (uiManager.truceTimeController == null) {
			return;
		}
		TimeSpan restTime = GvGManager.instance.fieldStatus.truceInfoData.restEndTime - DateTime.Now;
		float minute = restTime.Minutes;
		float sec = restTime.Seconds;
		float millsec = restTime.Milliseconds;
		GvGManager.instance.fieldStatus.truceInfoData.restTruceTime
			= ((float)minute * 60f) + sec + (millsec / (float)1000);
		uiManager.truceTimeController.SetEndTime (GvGManager.instance.fieldStatus.truceInfoData.restTruceTime, DateTime.Now - accessTime);
	}

}
