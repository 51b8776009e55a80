/*
 * A stage row on the mission list. SetIconView picks which of the drop and information buttons
 * show, and stores the type for the ranking button. The start button compares the AP cost in useAp
 * with MissionWork's current AP, then either opens the AP recovery window or moves to the sortie
 * party selection page. The information button fills the StageInformation popup, and the drop
 * button looks up the stage data and opens the stage drop page. Each handler takes the stage id
 * from the clicked object's name with "Button_MissionList" removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class StageListButton : MonoBehaviour
{
    public string SpaceID;
	public string MissionID;
	public UILabel stageName;
	public UISprite stageNo_1;
	public UISprite stageNo_10;
	public GameObject stageEX;
	
	public UISprite clearSprite;
    public UISprite crossBornSprite;
    public UILabel useAp;

	public UILabel campaign;
	
	public GameObject dropBtn;
	public GameObject informationBtn;
	
	public UISprite dropBtnSprite;
	
	public GameObject missionBtnGO;
	public GameObject iconDropObj; 
	public GameObject iconInformationObj; 
	
	public UILabel dropCntLabel;
	
	public GameObject apPopupObj;

	//	インフォメーション
	public bool autoFlag;
	public string informationExplain;
	public string informationCondition;
	
	public int informationBossEleMent;

	public BaseSceneManager basescenemanager;

    public string story_id;

	private int iconViewTypeValue;

	public void OnClickStartButton(GameObject obj)
	{
		SoundManager.PlaySelectSound();

		// int.Parse throws unless the label text is a plain integer, so useAp must hold only the
		// AP number.
		int ap = int.Parse (useAp.text);
		// When AP is short, back is turned off while the recovery window is open, and both
		// callbacks turn it on again; no scene change happens on this path.
		if (BaseSingleton<MissionWork>.Instance.ApNowCnt < ap) 
		{
			MissionManager.instance.apRecoveryWindow.Open(
				BaseSingleton<MissionWork>.Instance.ApNowCnt,
				BaseSingleton<MissionWork>.Instance.ApRecoveryCnt,
				BaseSingleton<MissionWork>.Instance.CrystalCnt,
				(currentAp, maxAp, itemOrCrystal) => 
				{ // ok function
					var missionListObj = GameObject.Find("Scenes_MissionList"); 
					var missionList = missionListObj.GetComponent<MissionListViewController>();
					missionList.apGaugeLabel.text = ColorDefine.SetApCol(currentAp) + "/" + maxAp;
					
					// The gauge width follows the AP ratio, capped at full: 30 of 60 AP gives 0.5
					// and a width of 135, while 70 of 60 is capped at 270.
					float per = (float)currentAp / maxAp;
				
					if(per > 1f){ per = 1f; }
					missionList.apGauge.SetDimensions((int)(270f * per),16);

					// An itemOrCrystal of 1 spends a recovery item; any other value spends a
					// crystal. Only the matching MissionWork count is lowered by one.
					if(itemOrCrystal == 1)
					{
						BaseSingleton<MissionWork>.Instance.ApRecoveryCnt -= 1;
					}
					else
					{
						BaseSingleton<MissionWork>.Instance.CrystalCnt -= 1;
					}
					
					BaseSingleton<MissionWork>.Instance.ApNowCnt = currentAp;

					basescenemanager.IsBackEnabled = true;
				},
				() => 
				{ // cancel function;
					basescenemanager.IsBackEnabled = true;
				}
			);
			
			basescenemanager.IsBackEnabled = false;
            return;
		}

        // Sends the return page, the clicked object, the stage id, the space and mission ids and
        // the story id to the sally select page; an object named "Button_MissionList12" gives
        // stage id "12".
        MissionManager.instance.ChangeScenes(MissionManager.PageName.SALLY_SELECT.ToString(),
			new object[]
			{
				MissionManager.PageName.MISSON_LIST.ToString(),
				obj,
				obj.name.Replace("Button_MissionList", string.Empty),
				SpaceID,
				MissionID,
                this.story_id
            }
		);
		return;
	}
	
	public void OnClickInformationButton(GameObject obj)
	{
		SoundManager.PlaySelectSound();

		var missionListObj = GameObject.Find("Scenes_MissionList");
		var missionList = missionListObj.GetComponent<MissionListViewController>();
        var stageInfo = missionList.popUpWindow.gameObject.GetComponent<StageInformation>();
		stageInfo.basescenemanager = this.basescenemanager;

		stageInfo.Label_InfoExplain.text = informationExplain;
		stageInfo.Label_StageCondition.text = informationCondition;
		
		stageInfo.autoModeSprite.spriteName = autoFlag ? "auto_on" : "auto_off";
		string strTemp = string.Empty;

		// Elements 1, 2 and 3 set the boss label's text and a pure red, green or blue colour; any
		// other value leaves the label's previous text and colour.
		if (informationBossEleMent == 1) 
		{
			strTemp = "赤属性";
			stageInfo.Label_BossInfoExplain.text =  strTemp;
			stageInfo.Label_BossInfoExplain.color = new Color(1.0f,0.0f,0.0f);
		} 
		else if (informationBossEleMent == 2) 
		{
			strTemp = "緑属性";
			stageInfo.Label_BossInfoExplain.text =  strTemp;
			stageInfo.Label_BossInfoExplain.color = new Color(0.0f,1.0f,0.0f);
		} 
		else if (informationBossEleMent == 3) 
		{
			strTemp = "青属性";
			stageInfo.Label_BossInfoExplain.text =  strTemp;
			stageInfo.Label_BossInfoExplain.color = new Color(0.0f,0.0f,1.0f);
		}

		var stageId = obj.name.Replace("Button_MissionList", string.Empty);
		stageInfo.spaceId = this.SpaceID;
		stageInfo.stageId = stageId;
		stageInfo.missionId = this.MissionID;

	
		// The ranking button is hidden for icon types 0, 3 and 5 and shown for every other value,
		// including values the SetIconView switch does not handle.
		if (iconViewTypeValue == 3||
			iconViewTypeValue == 5|| //limitBCMission対応
			iconViewTypeValue == 0) 
		{
			stageInfo.Button_Ranking.SetActive(false);
		}
		else
		{
			stageInfo.Button_Ranking.SetActive(true);
		}

		basescenemanager.IsBackEnabled = false;
		missionListObj.GetComponent<MissionListViewController>().BackGround.SetActive(true);
		missionListObj.GetComponent<MissionListViewController>().popUpWindow.SetActive(true);
		missionListObj.GetComponent<MissionListViewController>().popUpWindow.GetComponent<Animation>().Play("MissionSelect_PopUpWindow_Open");
	}
	
	public void OnClickDropButton(GameObject obj){
		SoundManager.PlaySelectSound();

		string stageId = obj.name.Replace("Button_MissionList", string.Empty);

		// If no displayed stage matches the id, this empty StageData is what gets passed on.
		StageListModel.StageData targetStageData = new StageListModel.StageData();
		GameObject missionListObj 						   = GameObject.Find("Scenes_MissionList");
		List<StageListModel.StageData> dislist = missionListObj.GetComponent<MissionListViewController>().displayStageListData.StageDataList;

		for(int i = 0; i < dislist.Count; i++)
		{
			// Ids are compared as strings, so Id 12 matches "12" but not "012".
			if(dislist[i].Id.ToString() == stageId)
			{
				targetStageData = dislist[i];

				break;
			}
		}
	
		MissionManager.instance.ChangeScenes(MissionManager.PageName.STAGE_DROP.ToString(),
		new object[]{
			MissionManager.PageName.MISSON_LIST.ToString(),
			obj,
			targetStageData
		});
	}
	
	public void SetIconView(int iconViewType)
	{
		iconViewTypeValue = iconViewType;
		// Types 1 and 5 show both buttons, 4 shows only drop, 2 and 3 show only information, and 0
		// shows neither. Any other value leaves both buttons unchanged but is still stored.
		switch(iconViewType)
		{
			case 0:
				dropBtn.SetActive(false);
				informationBtn.SetActive(false);
				break;
			case 1:case 5: //limitBCMission対応
				dropBtn.SetActive(true);
				informationBtn.SetActive(true);
				break;
			case 4:
				dropBtn.SetActive(true);
				informationBtn.SetActive(false);
				break;
			case 2:case 3:
				dropBtn.SetActive(false);
				informationBtn.SetActive(true);
				break;
		}
	}
}
