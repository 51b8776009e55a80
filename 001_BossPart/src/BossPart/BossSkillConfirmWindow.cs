/*
 * Skill window built as a MessageWindow component added to a given object: either a Yes/No prompt
 * asking whether to fire the skill, or a description-only window. Awake turns off the battle frame
 * buttons, and opening either kind turns off boss touch input. Yes sets is_start_skill and closes.
 * No restores time, touch and the target marker, then closes. The close callback turns touch and
 * buttons back on and starts the skill through BossHudManager when is_start_skill is set.
 */
using UnityEngine;
using System.Linq.Expressions;

namespace BossPart{
public class BossSkillConfirmWindow : MessageWindow {

	/// <summary>
	/// Carries the Yes choice from CallbackYes to CallbackClose.
	/// </summary>
	bool is_start_skill = false;

	public static BossSkillConfirmWindow CreateWindow(GameObject add_game_object, string skill_name, string desc){
		// AddComponent runs Awake, turning the frame buttons off, before Open builds the window.
		BossSkillConfirmWindow window = add_game_object.AddComponent<BossSkillConfirmWindow>() as BossSkillConfirmWindow;
		window.Open(skill_name, desc);
		return window;
	}

	/// <summary>
	/// ダイスキルアイコンをタップしたときのウィンドウです
	/// </summary>
	/// <returns>The desc window.</returns>
	/// <param name="add_game_object">Add script.</param>
	public static BossSkillConfirmWindow CreateDescWindow(GameObject add_game_object, string skill_name, string desc){
		BossSkillConfirmWindow window = add_game_object.AddComponent<BossSkillConfirmWindow>();
		window.OpenDesc(skill_name, desc);
		return window;
	}


	public override void Awake ()
	{
		// Frame buttons go off before the base window sets up; CallbackClose turns them back on.
		MissionBattle.MissionBattleManager.Instance.mission_battle_frame_view_controller.ButtonEnable(false);

		base.Awake();
	}

	// Use this for initialization
	public override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	public override void Update () {
		base.Update();
	}


	public void OpenDesc(string skill_name, string desc){
		BossTouchManager.Instance.IsTouchEnable = false;

		// The description window has no button labels or button callbacks. It is wider and passes
		// CallbackNo as its last argument, so the same restore of time, touch and marker is handed
		// over as with No.
		string message = skill_name + "\n" + desc;

		 // 便利なのでInit使わなくてもOKにした
		 // 2列目に文字を渡すと2行あることになり、ウィンドウが大きくなる
		base.Open(
			message,	string.Empty,
			string.Empty,	string.Empty,
			string.Empty,		null,
			null,	null,
			null,	CallbackClose,
			685.7143f,
			200f,
			true,
			CallbackNo
			);
	}

	public void Open(string skill_name, string desc) {
		BossTouchManager.Instance.IsTouchEnable = false;

		// The prompt adds a blank line and the question asking whether to fire the skill, under
		// the description.
		string message = skill_name + "\n" + desc + "\n\n" + "発動しますか？";

		 // 便利なのでInit使わなくてもOKにした
		 // 2列目に文字を渡すと2行あることになり、ウィンドウが大きくなる
		base.Open(
			message,	SystemStrings.No,
			string.Empty,	SystemStrings.Yes,
			string.Empty,		CallbackNo,
			null,	CallbackYes,
			null,	CallbackClose,
			WINDOW_DEFAULT_SIZE_X,
			WINDOW_DEFAULT_SIZE_Y,
			false,
			null
			);
	}

	private void CallbackYes() {
		SoundManager.PlayDecideSound();

		DebugUtils.Log("left");
		Close();
	
		is_start_skill = true;
	}

	private void CallbackNo() {
		// Sets world time back to default and turns touch back on, undoing the stop set while the
		// window was up.
		WorldTimeManager.Instance.SetDefaultTime();
		BossTouchManager.Instance.IsTouchEnable = true;
		BossTouchManager.Instance.IsMarkerPause = false;

		// The target marker panel is shown again only while the boss is still alive.
		if(!BossQuestBattleManager.Instance.enemy_ship_manager.GetBossEnemy().IsDead()){
			BaseSingleton<BossTargetMarkManager>.Instance.target_mark_panel.SetActive(true);
		}

		SoundManager.PlayCancelSound();
		DebugUtils.Log("left");
		Close();

		is_start_skill = false;
	}

	private void CallbackClose() {
		BossTouchManager.Instance.IsTouchEnable = true;
		BossTouchManager.Instance.IsMarkerPause = false;

		// During a tutorial the pause button stays off, and the frame buttons return only when the
		// tutorial is not waiting for enemy movement.
		if((int)BaseSingleton<MissionBattleWork>.Instance.tutorial_type != 0){
			BaseSingleton<MissionBattle.MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_m_vc.SetBtnPauseEnable(false);
			if(!BaseSingleton<TutorialManager>.Instance.isEnemyMoveWait){
				BaseSingleton<MissionBattle.MissionBattleManager>.Instance.mission_battle_frame_view_controller.ButtonEnable(true);
			}
		}else{
			BaseSingleton<MissionBattle.MissionBattleManager>.Instance.mission_battle_frame_view_controller.ButtonEnable(true);
		}


		// The skill starts only when Yes set the flag; No and the description window leave it
		// false.
		if(is_start_skill){
			BossHudManager.Instance.StartSkill();
		}
	}
}

}
