/*
 * Base behaviour for guild-battle actions that decides whether an action may be used and applies
 * its result after the performance. IsUseCheck gates use on the battle step, any running
 * performance and the network setting. Each OnCallback method copies server HP from the field
 * status into GuildShipControl, then calls OnFinishCallbackDispNumber. That method refreshes the
 * gauges, plays capital damage and at most one rival-crush banner, and sets at most one of three
 * follow-up flags. UseResult then reads those flags, changes the GvGManager step and disables the
 * component. The cut-in helpers read a per-situation display setting packed into one integer.
 */
using UnityEngine;

public class GvGUseActionManager : MonoBehaviour
{
	/// <summary>
	/// ON is implicitly 2, so the values 0 to 2 match the base-3 digits decoded by
	/// GetPerformanceSituationCutinDisplay.
	/// </summary>
	public enum CutinDisplayFlg
	{
		OFF = 0,
		ON_WITH_FLG = 1,
		ON,
	}

	/// <summary>
	/// NONE is excluded from the count of situations, so length below is 3.
	/// </summary>
	public enum PerformanceSituation
	{
		NONE = 0,
		ALLIANCE = 1,
		RIVAL = 2,
		OWN = 3
	}
	
	/// <summary>
	/// These three flags are set by OnFinishCallbackDispNumber and read by UseResult; after that
	/// method, at most one of them is true.
	/// </summary>
	public bool isWakeUpMe;
	public bool isWaitingStartTruce;
	public bool isStartOwnShipCrashTime;
	protected PerformanceBase.PerformanceType type;
	protected GvGUIManager	uiManager;

	/// <summary>
	/// Four names minus one gives 3, the base used to unpack cut-in flags.
	/// </summary>
	private int length = System.Enum.GetNames (typeof(PerformanceSituation)).Length - 1;

	protected bool IsUseCheck()
	{
		bool isPermitUse = true;
		// Use is allowed only in DEMO, during a forced finish, or in TRUCE once the truce has
		// started. Even then it is refused while a performance runs without a forced finish, or
		// when networking is switched off in the debug settings.
		if (GvGManager.instance.step != GvGManager.STEP.DEMO && !GvGManager.instance.IsForceFinish() &&
		    (GvGManager.instance.step != GvGManager.STEP.TRUCE || !uiManager.truceTimeController.GetTruceStart()))
		{
			isPermitUse = false;
		}
		else if (GvGManager.instance.IsPerformance() && !GvGManager.instance.IsForceFinish())
		{
			isPermitUse = false;
		}
		else if (!DebugConfig.GuildBattleSetting.is_valid_network) {
			isPermitUse = false;
		}
		return isPermitUse;
	}

	protected void UseResult(GvGUseActionManager act, bool is_skillResult = true)
	{
		// The step is first set to PERFORMANCE, and one of the flag branches may then replace it,
		// for example with WAITING_START_TRUCE.
		if (is_skillResult) {
			GuildCameraManager.Instance.normalDemo.Pause = true;
			GvGManager.instance.SetStep (GvGManager.STEP.PERFORMANCE, true);
		}
		// Flags are checked in priority order and read from act rather than this.
		if (act.isWaitingStartTruce) {
			GvGManager.instance.SetStep(GvGManager.STEP.WAITING_START_TRUCE, true);
		}
		else if (act.isStartOwnShipCrashTime)
		{
			GvGManager.instance.StartOwnShipCrashTime();
		}
		else if (act.isWakeUpMe)
		{
			uiManager.WakeUpMe();
		}
	}

	/// <summary>
	/// Raises the call back disp number event.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="index">Index.</param>
	/// <param name="shipObject">Ship object.</param>
	/// <param name="damagedNumber">Damaged number.</param>
	protected void OnCallbackDispNumber (PerformanceBase.PerformanceType type, int index, GameObject shipObject, int damagedNumber)
	{
		// An ID of -1 means the object is not a member ship, so the code then checks whether it is
		// the rival capital.
		int uID = GvGManager.instance.guildShipManager.GetUserIDByGameObject(shipObject);
		if (uID != -1)
		{
			GvG.MemberStatus status = GvGManager.instance.fieldStatus.GetMemberStatusByUserID(uID);
			if (status != null)
			{
				GuildShipControl guildShipControl = shipObject.GetComponent<GuildShipControl>();
				guildShipControl.NowHP = status.hp;
				if (type == PerformanceBase.PerformanceType.AttackWhole)
				{
					// Its return value replaces shipObject, so the finish step uses whatever
					// object comes back and is skipped if that is null.
					shipObject = PerformanceBase.ReloadShip (index, shipObject, true);
				}
			}
		}
		else if (GvGManager.instance.guildShipManager.IsRivalCapital(shipObject))
		{
			GuildShipControl guildShipControl = shipObject.GetComponent<GuildShipControl>();
			guildShipControl.NowHP = GvGManager.instance.fieldStatus.rivalGuildStatus.capitalStatus.hp;
		}
		if (shipObject != null)
		{
			OnFinishCallbackDispNumber(type, new GameObject[] {shipObject});
		}
		
		// Every path disables this component once the result has been applied.
		this.enabled = false;
	}

	/// <summary>
	/// Raises the call back atackt disp number event.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="index">Index.</param>
	/// <param name="shipObject">Ship object.</param>
	/// <param name="damagedNumber">Damaged number.</param>
	protected void OnCallbackAttackDispNumber (PerformanceBase.PerformanceType type, int index, GameObject shipObject, int damagedNumber, bool myUserActionFlg = true, System.Collections.Generic.List<bool> stunnedList = null)
	{
		// Same as OnCallbackDispNumber, but it passes the acting-user flag and stun list on to the
		// finish step.
		int uID = GvGManager.instance.guildShipManager.GetUserIDByGameObject(shipObject);
		if (uID != -1)
		{
			GvG.MemberStatus status = GvGManager.instance.fieldStatus.GetMemberStatusByUserID(uID);
			if (status != null)
			{
				GuildShipControl guildShipControl = shipObject.GetComponent<GuildShipControl>();
				guildShipControl.NowHP = status.hp;
				if (type == PerformanceBase.PerformanceType.AttackWhole)
				{
					shipObject = PerformanceBase.ReloadShip (index, shipObject, true);
				}
			}
		}
		else if (GvGManager.instance.guildShipManager.IsRivalCapital(shipObject))
		{
			GuildShipControl guildShipControl = shipObject.GetComponent<GuildShipControl>();
			guildShipControl.NowHP = GvGManager.instance.fieldStatus.rivalGuildStatus.capitalStatus.hp;
		}
		if (shipObject != null)
		{
			OnFinishCallbackDispNumber(type, new GameObject[] {shipObject}, myUserActionFlg,stunnedList);
		}
		
		this.enabled = false;
	}

	/// <summary>
	/// Raises the call back disp number array event.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="index">Index.</param>
	/// <param name="damagedShipObjects">Damaged ship objects.</param>
	/// <param name="damagedNumbers">Damaged numbers.</param>
	protected void OnCallbackDispNumberArray (PerformanceBase.PerformanceType type, int index, GameObject[] damagedShipObjects, int[] damagedNumbers)
	{
		for (int i = 0; i < damagedShipObjects.Length; i++)
		{
			GameObject shipObject = damagedShipObjects[i];
			int uID = GvGManager.instance.guildShipManager.GetUserIDByGameObject(shipObject);
			if (uID != -1)
			{
				GvG.MemberStatus status = GvGManager.instance.fieldStatus.GetMemberStatusByUserID(uID);
				if (status != null)
				{
					GuildShipControl guildShipControl = shipObject.GetComponent<GuildShipControl>();
					// Broken state is read before NowHP is overwritten. Reading it afterwards
					// would test the new HP, so a healed ship would not be relocated.
					bool isBreak = (guildShipControl.NowHP <= 0? true : false);
					guildShipControl.NowHP = status.hp;
					if (type == PerformanceBase.PerformanceType.HealingWhole && isBreak)
					{
						PerformanceBase.RelocationShip (shipObject, true);
					}
				}
			}
			else if (GvGManager.instance.guildShipManager.IsRivalCapital(shipObject))
			{
				GuildShipControl guildShipControl = shipObject.GetComponent<GuildShipControl>();
				guildShipControl.NowHP = GvGManager.instance.fieldStatus.rivalGuildStatus.capitalStatus.hp;
			}
		}

		// With an empty array the finish step, and so UseResult, never runs; the step stays as it
		// was, although the component is still disabled.
		if (damagedShipObjects.Length > 0)
		{
			OnFinishCallbackDispNumber(type, damagedShipObjects);
		}

		this.enabled = false;
	}

	/// <summary>
	/// Raises the call back attack disp number array event.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="index">Index.</param>
	/// <param name="damagedShipObjects">Damaged ship objects.</param>
	/// <param name="damagedNumbers">Damaged numbers.</param>
	protected void OnCallbackAttackDispNumberArray (PerformanceBase.PerformanceType type, int index, GameObject[] damagedShipObjects, int[] damagedNumbers, bool myUserActionFlg = true, System.Collections.Generic.List<bool> stunnedList = null)
	{
		for (int i = 0; i < damagedShipObjects.Length; i++)
		{
			GameObject shipObject = damagedShipObjects[i];
			int uID = GvGManager.instance.guildShipManager.GetUserIDByGameObject(shipObject);
			if (uID != -1)
			{
				GvG.MemberStatus status = GvGManager.instance.fieldStatus.GetMemberStatusByUserID(uID);
				if (status != null)
				{
					GuildShipControl guildShipControl = shipObject.GetComponent<GuildShipControl>();
					bool isBreak = (guildShipControl.NowHP <= 0? true : false);
					guildShipControl.NowHP = status.hp;
					// Relocates only a ship that was at zero HP before a whole-fleet heal.
					if (type == PerformanceBase.PerformanceType.HealingWhole && isBreak)
					{
						PerformanceBase.RelocationShip (shipObject,true);
					}
				}
			}
			else if (GvGManager.instance.guildShipManager.IsRivalCapital(shipObject))
			{
				GuildShipControl guildShipControl = shipObject.GetComponent<GuildShipControl>();
				guildShipControl.NowHP = GvGManager.instance.fieldStatus.rivalGuildStatus.capitalStatus.hp;
			}
		}
		
		if (damagedShipObjects.Length > 0)
		{
			OnFinishCallbackDispNumber(type, damagedShipObjects, myUserActionFlg, stunnedList);
		}
		
		this.enabled = false;
	}


	/// <summary>
	/// Raises the finish callback disp number event.
	/// Demoの後に呼ばれる
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="ships">Ships.</param>
	protected void OnFinishCallbackDispNumber (PerformanceBase.PerformanceType type
	                                         , GameObject[] ships, bool myUserActionFlg = true, System.Collections.Generic.List<bool> stunnedList = null)
	{
		// Limits the rival-crush banner to one per call, however many targets were stunned.
		bool playedRivalShipCrush = false;
		// The gauges come from global status rather than from the ships passed in, so they are
		// refreshed even for targets the loop skips.
		uiManager.ownStatusGaugeManager.SetHP(GvGManager.instance.ownStatus.hp);
		uiManager.capitalGaugeManager.SetHP(GvGManager.instance.fieldStatus.ownGuildStatus.capitalStatus.hp, GvGManager.instance.fieldStatus.rivalGuildStatus.capitalStatus.hp);
		for (int i = 0; i < ships.Length; i++)
		{
			if (GvGManager.instance.guildShipManager.IsOwnCapital(ships[i]))
			{
				// Index 0 is the own capital and 1 is the rival capital.
				CapitalIconEffect.instance.PlayDamage(0);
			}
			else if (GvGManager.instance.guildShipManager.IsRivalCapital(ships[i]))
			{
				CapitalIconEffect.instance.PlayDamage(1);
			}
			else if (type == PerformanceBase.PerformanceType.Attack
			    || type == PerformanceBase.PerformanceType.AttackWhole)
			{
				// stunnedList runs parallel to ships. A null or shorter list means no banner for
				// the missing entries, and banners only play for the local user's own action.
				if (myUserActionFlg && stunnedList != null && stunnedList.Count > i
				    && stunnedList[i])
				{
					if (!playedRivalShipCrush)
					{
						// A new BeltEffect component is added to this GameObject each time a
						// banner plays.
						BeltEffect effect = this.gameObject.AddComponent<BeltEffect>();
						effect.Init(BeltEffect.TYPE.RIVAL_SHIP_CRUSH, uiManager.mainPanel);
						playedRivalShipCrush = true;
					}
				}
			}
		}

		//「船を起動させる」演出をサボるフラグを初期化
		isWakeUpMe = false;
		//「演習時間待ち」演出をサボるフラグを初期化
		isWaitingStartTruce = false;
		//「艦沈没」演出をサボるフラグを初期化
		isStartOwnShipCrashTime = false;

		// A pending truce takes priority. If the step is already TRUCE, no flag is set, and
		// UseResult only sets the PERFORMANCE step.
		if (GvGManager.instance.fieldStatus.truceInfoData != null &&
		    GvGManager.instance.fieldStatus.truceInfoData.isTruce &&
		    GvGManager.instance.fieldStatus.truceInfoData.restTruceTime > 0.0f)
		{
			//休憩時間突入
			if (GvGManager.instance.step != GvGManager.STEP.TRUCE)
			{
				isWaitingStartTruce = true;
			}
		}
		else if (GvGManager.instance.ownStatus.hp <= 0 || GvGManager.instance.ownStatus.stunRestTime > 0)//自分の艦隊が全滅した
		{
			isStartOwnShipCrashTime = true;
		}
		else
		{
			isWakeUpMe = true;
		}

		// Uses the default is_skillResult of true, so the demo camera is paused and the step
		// changes.
		this.UseResult(this);
	}

	/// <summary>
	/// Gets the performance situation.
	/// </summary>
	/// <returns>The performance situation.</returns>
	/// <param name="ownUID">Own UI.</param>
	/// <param name="emitUID">Emit UI.</param>
	/// <param name="ownGID">Own GI.</param>
	/// <param name="emitGID">Emit GI.</param>
	public PerformanceSituation GetPerformanceSituation(int ownUID, int emitUID, int ownGID, int emitGID)
	{
		PerformanceSituation situation;
		// Users are compared first, so an action by this user is OWN even though the guilds also
		// match.
		if (ownUID == emitUID) {
			situation = PerformanceSituation.OWN;
		} else if (ownGID == emitGID) {
			situation = PerformanceSituation.ALLIANCE;
		} else {
			situation = PerformanceSituation.RIVAL;
		}
		return situation;
	}
	
	/// <summary>
	/// Gets the performance situation cutin display.
	/// </summary>
	/// <returns>The performance situation cutin display.</returns>
	/// <param name="cutinFlg">Cutin flg.</param>
	/// <param name="situation">Situation.</param>
	public CutinDisplayFlg GetPerformanceSituationCutinDisplay(int cutinFlg, PerformanceSituation situation)
	{
		// cutinFlg minus one holds one base-3 digit per situation, starting from ALLIANCE. For
		// example, 22 gives 21 = 2·9 + 1·3 + 0, so ALLIANCE → 0 (OFF), RIVAL → 21/3 = 7 % 3 = 1
		// (ON_WITH_FLG) and OWN → 21/9 = 2 (ON). NONE skips the loop and reads the same digit as
		// ALLIANCE. A cutinFlg of 0 gives -1, which is not one of the named values.
		int temp_situation = (int)situation;
		int temp_cutinFlg = cutinFlg - 1;
		
		for (int i = 1; i < temp_situation; i++) {
			temp_cutinFlg /= length;
		}
		temp_cutinFlg %= length;

		return (CutinDisplayFlg)System.Enum.Parse(typeof(CutinDisplayFlg), temp_cutinFlg.ToString());
	}

	/// <summary>
	/// Checks the cutin performance display.
	/// </summary>
	/// <returns><c>true</c>, if cutin performance display was checked, <c>false</c> otherwise.</returns>
	/// <param name="situationCutinDisplayFlg">Situation cutin display flg.</param>
	/// <param name="cutinSetting">If set to <c>true</c> cutin setting.</param>
	public bool CheckCutinPerformanceDisplay(CutinDisplayFlg situationCutinDisplayFlg, bool cutinSetting)
	{
		// ON always shows, ON_WITH_FLG shows only when the user's cut-in setting is on, and OFF
		// never shows.
		return situationCutinDisplayFlg == CutinDisplayFlg.ON || (situationCutinDisplayFlg == CutinDisplayFlg.ON_WITH_FLG && cutinSetting);
	}

}
