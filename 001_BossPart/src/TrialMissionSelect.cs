/*
 * On Start, raises the tutorial UI flag, loads the TutorialMissionSelect scene additively and
 * removes this component, leaving its GameObject in place.
 */
using UnityEngine;

/// <summary>
/// チュートリアルミッションセレクトシーン作成クラス
/// </summary>
public class TrialMissionSelect : MonoBehaviour {

	void Start () 
	{
        // チュートリアルUI表示フラグON
		TutorialMissionSelectManager.m_TutorialSw = true;

        // TutorialMissionSelectシーン読み込み
		TFSceneManager.LoadLevelAdditive("TutorialMissionSelect");

        // 自分自身であるTrialMissionSelect削除
		Destroy(this);
	}
}
