/*
 * Shows the in-battle pause menu and owns the paused state while it is open. CreateWindow adds the
 * component, which runs Awake immediately and instantiates the window prefab into the static
 * window_item, then marks the battle paused, disables the pause button, fills the stage label and
 * opens the window. Start stops world time. The retire button stacks a RetireWindow on the same
 * object, the restart button resumes time, and the close callback undoes the pause flags, runs the
 * stored callback and destroys the component.
 */
using UnityEngine;
using MissionBattle;

public class PauseWindow : MessageWindow
{
	/// <summary>
	/// Static, so only one pause window's prefab instance is tracked at a time; CreateWindow relies
	/// on Awake having set it.
	/// </summary>
	static GameObject window_item = null;
	private RetireWindow retire_window;
	public delegate void Callback();
	/// <summary>選択時に呼ぶ処理.</summary>
	private static Callback mCallback;

    public static PauseWindow CreateWindow(GameObject add_game_object, string stageName = "", Callback callBack = null)
    {
        var window_component = add_game_object.AddComponent<PauseWindow>();

		BaseSingleton<MissionBattleManager>.Instance.IsPause = true;
		BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_m_vc.SetBtnPauseEnable(false);

        UILabel stage_label;
        // Overwrites the quest name that Awake wrote; with the default argument the label ends up
        // empty.
        var stage_label_tr = window_item.transform.FindChild("LabelStage");
        stage_label = stage_label_tr.GetComponent<UILabel>();
        stage_label.text = stageName;

        mCallback = callBack;
        window_component.Open();
        return window_component;
    }
    public override void Awake()
    {
        base.Awake();
		
		var prefab = ResourceLoader.Load<GameObject>("Prefabs/Quest/UI/PauseWindow");
		window_item = GameObject.Instantiate(prefab);
		prefab = null;
        WindowParts parts = new WindowParts();
		// Fills the reward and point labels of the freshly instantiated window from TreasureBox
		// and MissionScoreBoard.
		parts.Init(window_item);

		GameWork gameWorks = BaseSingleton<GameWork>.Instance;

		// クエスト名称
		var labelStage_game_object = window_item.transform.Find("LabelStage").gameObject;
		var labelStage = labelStage_game_object.GetComponent<UILabel>();
		labelStage.text = gameWorks.quest_battle_work.quest_name;
    }
    public override void Start()
    {
        Time.timeScale = WorldTimeManager.STOP_TIME;
		base.Start();
	}

	public override void Update()
    {
        base.Update();

        if (IsOpened() == true && retire_window == null)
        {
        }
    }
    public void Open()
    {
        var open_param = new OpenParam();
        // Positional arguments pair the Retire text with CallbackRight and the ReStart text with
        // CallbackLeft.
        open_param.Init(
            window_item,
            QuestBattleStrings.Retire,
            string.Empty,
            QuestBattleStrings.ReStart,
            string.Empty,
            new CallbackButton(CallbackRight),
            null,
            new CallbackButton(CallbackLeft),
            null,
            new CallbackButton(CallbackClose),
            500f,
            430
        );
        base.Open(open_param);
    }

    void CallbackLeft()
    {
        // While a RetireWindow is open the pause buttons are ignored, so only one retire dialog
        // can exist.
        if (retire_window != null)
        {
            return;
        }

        SoundManager.PlayDecideSound();
        DebugUtils.Log("left");
        Close();
		// Restores normal time that Start had stopped.
		Time.timeScale = 1.0f;
        if (QuestCameraManager.Instance)
        {
            QuestCameraManager.Instance.PauseShakeCamera(true);
        }
    }

    void CallbackRight()
    {
        if (retire_window != null)
        {
            return;
        }

        SoundManager.PlayDecideSound();
        DebugUtils.Log("right");
        // Sets the pause panel depth before the RetireWindow is added.
        message_window.GetComponent<UIPanel>().depth = 32766;

        retire_window = gameObject.AddComponent<RetireWindow>();
        retire_window.Open();
    }

    void CallbackClose()
    {
		BaseSingleton<MissionBattleManager>.Instance.IsPause = false;
		BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_m_vc.SetBtnPauseEnable(true);
		// Touch input for the boss part is re-enabled only in boss battles and only when a
		// BossTouchManager exists.
		if(BaseSingleton<MissionBattleManager>.Instance.IsBoss && BossPart.BossTouchManager.Instance != null) {
			BossPart.BossTouchManager.Instance.IsTouchEnable = true;
		}

        if (mCallback != null)
        {
            mCallback();
        }
        // Destroys only this component; the instantiated window_item is not destroyed here.
        Destroy(this);
    }
}
