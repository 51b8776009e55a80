/// <summary>
/// イベントまとめクラス
/// </summary>
public class BattlePhaseFSMEvent : BaseFSMEvents
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public BattlePhaseFSMEvent()
	{
	}

	/// <summary>
	/// 初回のみWAITに遷移
	/// </summary>
    private void Start()
    {
		// Sends WAIT through the same SetNextWait path that other code can call later, so the
		// machine's first transition is WAIT.
		SetNextWait();
    }


	/// <summary>
	/// Each SetNext method passes one fixed event name to fsm.SendEvent. The compiler does not
	/// check these strings, so if an event is renamed in the state machine it must be renamed here
	/// as well.
	/// </summary>
	public void SetNextWait()
	{
		fsm.SendEvent("WAIT");
	}

	public void SetNextInit()
	{
		fsm.SendEvent("INIT");
	}

	public void SetNextMissionStart()
	{
		fsm.SendEvent("MISSION_START");
	}

	/// <summary>
	/// The method name says "Ship", but the event it sends is APPEAR_PLAYER_SHIP.
	/// </summary>
	public void SetNextAppearShip()
	{
		fsm.SendEvent("APPEAR_PLAYER_SHIP");
	}

	public void SetNextCommingIn()
	{
		fsm.SendEvent("ENEMY_COMMING_IN");
	}

	/// <summary>
	/// The method name and the event differ: it sends WAIT_FIRST_ENEMY_COMMING_IN, not a plain
	/// "first comming in" event.
	/// </summary>
	public void SetNextFirstCommingIn()
	{
		fsm.SendEvent("WAIT_FIRST_ENEMY_COMMING_IN");
	}

	public void SetNextBeforeBossStart()
	{
		fsm.SendEvent("BEFORE_BOSS_START");
	}

	public void SetNextBossStart()
	{
		fsm.SendEvent("BOSS_START");
	}

	public void SetNextCreateWorning()
	{
		fsm.SendEvent("CREATE_WORNING");
	}

	public void SetNextBossWait()
	{
		fsm.SendEvent("BOSS_WAIT");
	}

	public void SetNextBossIn()
	{
		fsm.SendEvent("BOSS_IN");
	}

	public void SetNextDestroyAllEnemy()
	{
		fsm.SendEvent("DESTROY_ALL_ENEMY");
	}

	public void SetNextCheckBossOut()
	{
		fsm.SendEvent("CHECK_BOSS_OUT");
	}

	public void SetNextBossOut()
	{
		fsm.SendEvent("BOSS_OUT");
	}

	public void SetNextNormalOut()
	{
		fsm.SendEvent("NORMAL_OUT");
	}

	public void SetNextCheckLastPhase()
	{
		fsm.SendEvent("CHECK_LAST_PHASE");
	}

	public void SetNextPhaseChange()
	{
		fsm.SendEvent("PHASE_CHANGE");
	}

	public void SetNextQuestEnd()
	{
		fsm.SendEvent("QUEST_END");
	}
}
