/*
 * Asks the player to confirm a skill before it fires. CreateWindow adds and opens the component;
 * Awake disables the HUD pause button while the dialog is up. Yes and No record the choice and
 * close the window, and the close callback restores the pause button, except in tutorials, then
 * starts the skill only when Yes was chosen.
 */
using UnityEngine;

public class SkillConfirmWindow : MessageWindow
{
	private bool is_start_skill;

	public static SkillConfirmWindow CreateWindow(GameObject add_game_object, string skill_name, string desc)
	{
		var window_component = add_game_object.AddComponent<SkillConfirmWindow>();
		
		window_component.Open(skill_name, desc);
		return window_component;
	}
	
	public override void Awake()
	{
		HudManager.Instance.SetPauseEnable(false);
		
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void Update()
	{
		base.Update();
	}

	public void Open(string skill_name, string desc)
	{
		// The message is the skill name, its description, a blank line and the confirmation
		// question.
		string message = skill_name + "\n" + desc + "\n\n" + "発動しますか？";

		base.Open(message,
		          SystemStrings.No,
		          string.Empty,
		          SystemStrings.Yes,
		          string.Empty,
		          new CallbackButton(CallbackNo),
		          null,
		          new CallbackButton (CallbackYes),
		          null,
		          new CallbackButton (CallbackClose),
		          WINDOW_DEFAULT_SIZE_X,
		          WINDOW_DEFAULT_SIZE_Y,
		          false);
	}
	
	void CallbackYes()
	{
		SoundManager.PlayDecideSound();
		DebugUtils.Log("left");
		Close();
		is_start_skill = true;
	}

	void CallbackNo()
	{
		SoundManager.PlayCancelSound();
		DebugUtils.Log("left");
		Close();
		is_start_skill = false;
	}

	void CallbackClose()
	{
		// Pause is re-enabled and then disabled again when the tutorial type is anything but
		// NORMAL.
		HudManager.Instance.SetPauseEnable(true);
		var gameWorks = BaseSingleton<GameWork>.Instance;
		if(gameWorks.quest_battle_work.tutorial_type != QuestBattleWork.TUTORIAL_TYPE.NORMAL)
		{
			HudManager.Instance.SetPauseEnable(false);
		}

		// Reads the flag set by CallbackYes or CallbackNo.
		if(is_start_skill)
		{
			HudManager.Instance.StartSkill();
		}
	}
}
