/*
 * Chooses which scene event a battle tutorial's PlayMaker FSM receives. Start maps tutorial type
 * SCENE_1 to TUTO_MARK with behaviour TutorialScene01, and SCENE_2 to TUTO_NOMAL with
 * TutorialScene02. Other types keep TUTO_MARK and leave BehaviorName unchanged. The public methods
 * forward scene, last-enemy and finish events to the FSM.
 */
using UnityEngine;

public class TutorialSceneFSMEvent : BaseFSMEvents
{
	private const string TUTO_MARK_SCENE = "TUTO_MARK";
	private const string TUTO_NOMAL_SCENE = "TUTO_NOMAL";
	private const string TUTO_EXPLAIN_SCENE = "TUTO_EXPLAIN";
	
	string sceneName = TUTO_MARK_SCENE;
	
	/**
	 *  開始
	 */
	void Start()
	{
		switch (BaseSingleton<MissionBattleWork>.Instance.tutorial_type) {
		case MissionBattleWork.TUTORIAL_TYPE.SCENE_1:
			//マーカ
			sceneName = TUTO_MARK_SCENE;
			fsm.FsmVariables.GetFsmString("BehaviorName").Value = "TutorialScene01";
			break;
		case MissionBattleWork.TUTORIAL_TYPE.SCENE_2:
			//通常
			sceneName = TUTO_NOMAL_SCENE;
			fsm.FsmVariables.GetFsmString("BehaviorName").Value = "TutorialScene02";
			break;
		default:
		    break;
	   }
	}
	
	/// <summary>
	/// 敵スポーン
	/// </summary>
	public void GoSceneEvent()
	{
		fsm.SendEvent(sceneName);
	}
	
	/// <summary>
	/// チュートリアルの最後の敵がスポーンした
	/// </summary>
	public void LastEnemyEvent()
	{
		fsm.SendEvent("LAST_ENEMY");
	}
	
	/// <summary>
	/// ラストの敵が死んだら
	/// </summary>
	public void SetNextFinish()
	{
		fsm.SendEvent("LAST");
	}
}
