/*
 * Popup panel for a stage's information. Its ranking button opens a weekly ranking web view for
 * the stored space, mission and stage IDs, and its close button plays the popup's close animation.
 */
using UnityEngine;

public class StageInformation : MonoBehaviour {

	public string spaceId;
	public string missionId;
	public string stageId;
	
	//情報タイトル
	public UILabel Label_InfoTitle;
	
	//情報詳細文
	public UILabel Label_InfoExplain;
	
	//ステージ成立条件
	public UILabel Label_StageCondition;
	
	//BOSS情報
	public UILabel Label_BossInfoExplain;
	
	//ランキングボタン
	public GameObject Button_Ranking;

	public BaseSceneManager basescenemanager;

	//自動出撃アイコン
	public UISprite autoModeSprite;
	//=================================
	//ランキングボタンクリック
	//=================================
	public void OnClickRanking()
	{
		SoundManager.PlaySelectSound();
		//ランキングWEBViewに遷移;
		BaseSingleton<MissionWork>.Instance.setWebview_Space_Id = spaceId;
		BaseSingleton<MissionWork>.Instance.setWebview_Mission_Id = missionId;

		// The URL is built on EnvironmentConfig.BaseURL and is also saved to
		// GameWork.simple_webview_url before the change to the web view scene.
		string webViewURL = EnvironmentConfig.BaseURL + string.Format("/mission/rankingWeekly?space_id={0}&mission_id={1}&stage_id={2}&method=4&space_id={3}&&mission_id={4}", spaceId,missionId,stageId,spaceId,missionId);

		//webview指定
		BaseSingleton<GameWork>.Instance.simple_webview_url = webViewURL;
		BaseSingleton<MissionWork>.Instance.MissionScenesBuf = MissionManager.instance.stackScenesStack.ToArray();

		foreach(BaseSceneManager.Scenes scenesData in BaseSingleton<MissionWork>.Instance.MissionScenesBuf) 
		{
			Debug.Log("■■■OnClickOK scenesData.name = " + scenesData.name);
		}

		MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, webViewURL, string.Empty,null);
		// Back navigation is disabled after the change to the web view scene has been started.
		basescenemanager.IsBackEnabled = false;
	}

	//=================================
	// 閉じる
	//=================================
	public void OnClickClose()
	{		
		SoundManager.PlayCancelSound();
		// 戻るボタン無効化
		basescenemanager.IsBackEnabled = true;
		this.gameObject.GetComponent<Animation>().Play("MissionSelect_PopUpWindow_Close");
	}
}
