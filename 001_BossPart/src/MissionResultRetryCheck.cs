using UnityEngine;

/// <summary>
/// Post-mission screen that either sends the player back to mission select or lets them retry the
/// stage, checking AP first and routing to the AP recovery window or the sortie confirmation.
/// </summary>
public class MissionResultRetryCheck : BaseViewController
{
	[SerializeField]
	private MissionListViewController missionListObject;
	[SerializeField]
	private MissionSallyComfirmWindow sallyConfirmWindow;
	[SerializeField]
	private UILabel missionNameLabel;

	[SerializeField]
	private UILabel currentApLabel;

	[SerializeField]
	private UILabel stageAp;

	public MissionResultRetryCheck()
	{
	}

	void SetCurrentApLabel(int ap)
	{
		currentApLabel.text = "現在のAP " + ap;
	}

	protected override  void OnEnable ()
	{
		// Slot 11 of page_move_args must hold the mission result model; the cast throws if it
		// holds another type.
		NewMissionResultModel model = (NewMissionResultModel)page_move_args [11];
		// When retry is not allowed the screen leaves at once; otherwise the shared AP count is
		// seeded from the model so the check in OnRetryButton compares against it.
		if (!model.can_retry) {
			PageToMissionSelect();
		} else {
			BaseSingleton<MissionWork>.Instance.ApNowCnt = model.user_current_ap;
			missionNameLabel.text = model.MissionResultDataList.ResultDetailData.StageInfoData.name;
			SetCurrentApLabel(BaseSingleton<MissionWork>.Instance.ApNowCnt);
			
			stageAp.text = "消費AP " + model.MissionResultDataList.ResultDetailData.StageInfoData.use_ap;
			
			//結果ウィンドウ音
			SoundManager.PlayResultWindow();
		}
	}
	
	private void PageToMissionSelect()
	{
		// Re-enables the top bar's menu button, title message and back button before the scene
		// change; each FindChild path must exist or the .gameObject access throws.
		GameObject topCamera = GameObject.Find("TopCamera");
		GameObject topNextObj = topCamera.transform.FindChild ("Top").gameObject;
		
		GameObject menuButton = topNextObj.transform.FindChild("MainPanel/Anchor_TopRight/Menu_Button").gameObject;
		menuButton.SetActive(true);
		
		GameObject titleObj    = topNextObj.transform.FindChild("MainPanel/Anchor_TopLeft/Title").gameObject;
		GameObject titleMessageObj = titleObj.transform.FindChild("Message_base").gameObject;
		titleMessageObj.SetActive(true);
		
		GameObject titleScreenObj = titleObj.transform.FindChild ("Title_base").gameObject;
		GameObject titleButtonObj = titleScreenObj.transform.FindChild("Button_back").gameObject;
		titleButtonObj.SetActive(true);
		titleButtonObj.SetActive(true);
		
		// Slot 12 holds the name of the scene to load, and the whole argument array is passed on
		// to it.
		var nextSceneName = (string)page_move_args[12];
		MissionManager.instance.ChangeScenes (nextSceneName, page_move_args);
	}

	public void OnMittionSeletButton ()
	{
		SoundManager.PlaySelectSound ();
		PageToMissionSelect ();
	}

	void OnConfirmOk ()
	{
		SoundManager.PlaySelectSound ();
		// Builds the connect URL from the values stored in MissionBattleWork, then opens the
		// simple web view scene.
		BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.BaseURL + "/mission/connect?space_id=" + BaseSingleton<MissionBattleWork>.Instance.space_id
			+ "&mission_id=" + BaseSingleton<MissionBattleWork>.Instance.mission_id + "&stage_id=" + BaseSingleton<MissionBattleWork>.Instance.stage_id
			+ "&party_id=" + BaseSingleton<MissionBattleWork>.Instance.party_id + "&tutorial_type=0"
			+ "&user_boss_id=" + BaseSingleton<MissionBattleWork>.Instance.user_boss_id;
		
		TFSceneManager.ChangeScene (TFSceneManager.SIMPLE_WEBVIEW, false);
	}

	public void OnRetryButton ()
	{
		SoundManager.PlaySelectSound();
		NewMissionResultModel model = (NewMissionResultModel) page_move_args[11];
		var useAp = model.MissionResultDataList.ResultDetailData.StageInfoData.use_ap;
		// Example: with 5 AP and a stage costing 10, the recovery window opens instead of the
		// sortie confirmation.
		if (BaseSingleton<MissionWork>.Instance.ApNowCnt < useAp){
			//AP不足ウィンドウに移行
			MissionManager.instance.apRecoveryWindow.Open (
				BaseSingleton<MissionWork>.Instance.ApNowCnt,
				BaseSingleton<MissionWork>.Instance.ApRecoveryCnt,
				BaseSingleton<MissionWork>.Instance.CrystalCnt,
				(int currentAp, int  maxAp, int itemOrCrystal) => {
					// Runs after a recovery and refreshes both the mission list gauge and this
					// screen's AP label.
					missionListObject.apGaugeLabel.text = ColorDefine.SetApCol (currentAp) + "/" + maxAp;
					
					// Example: 150 of 100 AP gives 1.5, clamped to 1, so the gauge is at most 270
					// wide; 50 of 100 gives 135.
					var apGageScale = (float)currentAp / (float)maxAp;
					if(apGageScale >1) {
						apGageScale=1;
					}
					missionListObject.apGauge.SetDimensions ((int)(270f * apGageScale),16);
					// A value of 1 means a recovery item was spent; any other value is counted as
					// a crystal.
					if(itemOrCrystal ==1) {
						BaseSingleton<MissionWork>.Instance.ApRecoveryCnt--;
					}else{
						BaseSingleton<MissionWork>.Instance.CrystalCnt--;
					}
					
					
					// Stores the new AP so a second Retry press compares against the recovered
					// amount.
					BaseSingleton<MissionWork>.Instance.ApNowCnt = currentAp;
					SetCurrentApLabel(BaseSingleton<MissionWork>.Instance.ApNowCnt);
				}, () => {}
			);
		} else {
			// With enough AP the party is shown with argument 0 and confirmation opens; OK runs
			// OnConfirmOk, and the second callback is null.
			sallyConfirmWindow.SetPartyData(BaseSingleton<MissionBattleWork>.Instance.partyData, 0);
			sallyConfirmWindow.Open (OnConfirmOk,null);
		}
	}
}
