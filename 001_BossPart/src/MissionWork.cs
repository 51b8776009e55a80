/*
 * Holds mission-screen state as a singleton component: plain public fields with zero, false or
 * null defaults, read and written by other scenes, with no methods or checks of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionWork : BaseSingleton<MissionWork>
{
	/// <summary>
	/// Holds untyped objects, so readers must cast each element back.
	/// </summary>
	public List<System.Object> MoveWorkObjList = new List<System.Object>();

	public int     TotalStageCount_Work=0;
	public BaseSceneManager.Scenes[] MissionScenesBuf;

	//その他の画面から戻る際のBACK用
	public int     MaxApNowCnt=0;
	public int     ApNowCnt=0;
	public int     ApRecoveryCnt=0;
	public int     CrystalCnt=0;
	public bool    IsMaxApCheck=false;
    // Work画面遷移用
	public string  SceneString;
	public string  PageString;

	// 遷移前の workSpaceId を保存、同じワークスペース以外の遷移がある場合は間違っているのでエラー処理をする
	public string setWebview_Space_Id;
	public string setWebview_Mission_Id;

	// workSpaceIdの取得用
	public string workSpaceId;

	// 戻るボタンを押下した際のURLを取得するworkspace
	public string backUrl;

	//MapScene移動でカウントするやつ
	public int mapStartFlagCount=0;
}
