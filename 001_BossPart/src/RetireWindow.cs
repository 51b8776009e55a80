/*
 * Confirmation dialog shown over the pause menu before retiring from a mission. Awake instantiates
 * its own prefab, Start stops world time, and Open wires the Yes and No buttons. Yes ends the
 * mission as a loss once, No closes the dialog, and the close callback removes the component.
 */
using MissionBattle;
using UnityEngine;

public class RetireWindow : MessageWindow
{
    private GameObject window_item;
	private bool isTouch;
	public override void Awake()
	{
		base.Awake();

		var window_prefab = ResourceLoader.Load<GameObject>("Prefabs/Quest/UI/RetireWindow");
		window_item = GameObject.Instantiate(window_prefab);
		window_prefab = null;
	}

	public override void Start()
	{
		Time.timeScale = WorldTimeManager.STOP_TIME;
		base.Start();
	}

    public override void Update()
    {
        base.Update();

        if (IsOpened() == true)
        {
        }
    }

	public void Open()
	{
		var open_param = new OpenParam();
		open_param.Init(
		    window_item,
		    SystemStrings.No,
		    string.Empty,
		    SystemStrings.Yes,
			string.Empty,
		    new CallbackButton(CallbackRight),
		    null,
		    new CallbackButton(CallbackLeft),
			null,
		    new CallbackButton(CallbackClose),
		    450f,
		    350
		);
		base.Open(open_param);
	}

    void CallbackLeft()
    {
		DebugUtils.Log("left");
		// isTouch guards against repeated taps so MissionLoseEnd runs only once per dialog.
		if(isTouch){
			return;
		}
		isTouch = true;
		
		SoundManager.PlayDecideSound();
		MissionPageUtil.MissionLoseEnd(2);
    }

    void CallbackRight()
    {
		SoundManager.PlayCancelSound();
        DebugUtils.Log("right");
        Close();
    }

    void CallbackClose()
    {
        // Destroying the component clears PauseWindow's retire_window reference, which lets its
        // buttons respond again.
        Destroy(this);
    }
}
