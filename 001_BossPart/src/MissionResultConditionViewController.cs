/*
 * Shows the drop-condition list for a finished stage, then leaves for the next page on a tap.
 * OnEnable takes a NewMissionResultModel from page_move_args[0] and deletes the grid's old rows. A
 * coroutine waits until those rows are gone, and then SetDropList builds one prefab row per
 * requirement and sets PressFlg. Update acts on a click only while PressFlg is true and MovingFlg
 * is false. PageMoveAction sets MovingFlg and goes to a web view, to a story scene, or to a page
 * chosen by the clear state, passing through RetryCheck when a retry is allowed.
 */
using UnityEngine;
using System;
using System.Collections;

public class MissionResultConditionViewController : BaseViewController {

	public GameObject  	menu_button;
	public GameObject 	TopObj;
	public GameObject 	iconobj;             
	public GameObject 	titleobj;
	public GameObject 	MessageBaseobj;
	public GameObject 	TitleBaseobj;	
	public GameObject 	ButtonBack;
	public UIGrid 		conditionGrid;
	/// <summary>
	/// OnEnable sets this from page_move_args[0], and every other method reads it, so OnEnable has
	/// to run before any of them.
	/// </summary>
	public NewMissionResultModel receiveMissionResultData;
	public UIScrollBar 	conditionBar;
	public string 		setItemString;
	public UILabel 		stageLabel;

	public BaseSceneManager basesceneManager;
	/// <summary>
	/// LoadPrefab loads this once and reuses it, and OnDestroy drops the reference.
	/// </summary>
	private GameObject 	prefabCondition;

	/// <summary>
	/// ChildDestroyEnd calls this once the grid has no children; OnEnable points it at SetDropList.
	/// </summary>
	private Action EndDestroy;

	//タップ制御
	private bool PressFlg;
	/// <summary>
	/// PageMoveAction sets this and only OnEnable clears it, so after the first tap every later tap
	/// is ignored until the view is enabled again.
	/// </summary>
	private bool MovingFlg;

	#region [ ViewController ]
	/// <summary>
	/// PressFlg stays false until SetDropList has built the list, so a click made while the list is
	/// loading does nothing.
	/// </summary>
	void Update()
	{
		//タップ検知
		if (Input.GetMouseButtonDown(0) && PressFlg)
		{
			if (MovingFlg == true)
			{
				//動いてる間は対処不要
				return;
			}

			Debug.Log("MissionResultConditionViewController Update");

			//画面遷移
			PageMoveAction();

		}
	}

	void PageMoveAction()
	{
		MovingFlg = true;

		if(!string.IsNullOrEmpty(receiveMissionResultData.result_next_url))
		{
			// The string.Empty adds nothing, so the url is just the base URL followed by
			// result_next_url.
			string url = EnvironmentConfig.BaseURL + string.Empty + receiveMissionResultData.result_next_url;

			// The url is stored in the shared GameWork instance and also passed to
			// ChangeSceneAsync.
			BaseSingleton<GameWork>.Instance.simple_webview_url = url;
			MyPageSceneManager.ChangeSceneAsync(
				TFSceneManager.SIMPLE_WEBVIEW,
				url,
				string.Empty,
				null
				);
			// Returning here skips both the clear-state routing and the story check.
			return;
		}

		//クリア状態によって遷移先を変更
		string pageName = string.Empty;
		// Only slots 2, 3, 11 and 12 are ever filled, and the rest stay null, so whoever receives
		// args relies on these positions.
		object[] args = new object[13];
		int sceneTransitionType = 0;
		// spaceClear is tested before missionClear, so when both flags are true the World or
		// LimitMissionList branch wins.
		if (receiveMissionResultData.MissionResultDataList.ResultDetailData.spaceClear)
		{
			Debug.Log("Goto World");
			// Inside the LimitMission scene, both clear cases go to LimitMissionList and fill no
			// args.
			if(TFSceneManager.loadedLevelName == MyPageSceneManager.SCENE_NAMES.LimitMission.ToString())
			{
				pageName = MyPageSceneManager.PAGE_NAMES.LimitMissionList.ToString();
			}
			else
			{
				pageName = MyPageSceneManager.PAGE_NAMES.World.ToString();
			}
		}
		else if (receiveMissionResultData.MissionResultDataList.ResultDetailData.missionClear)
		{
			Debug.Log("Goto Map");
			if(TFSceneManager.loadedLevelName == MyPageSceneManager.SCENE_NAMES.LimitMission.ToString())
			{
				pageName = MyPageSceneManager.PAGE_NAMES.LimitMissionList.ToString();
			}
			else
			{
				args[3] = receiveMissionResultData.MissionResultDataList.ResultDetailData.MissionInfoData.space_id.ToString();
				// This is the only place sceneTransitionType becomes 1; it is passed on only as
				// the last story argument.
				sceneTransitionType = 1;
				pageName = MyPageSceneManager.PAGE_NAMES.Map.ToString();
			}
			
		}
		else
		{
			// When neither flag is set, the player goes to MissionList with the mission id in slot
			// 2 and the space id in slot 3.
			args[2] = receiveMissionResultData.MissionResultDataList.ResultDetailData.MissionInfoData.id.ToString();
			args[3] = receiveMissionResultData.MissionResultDataList.ResultDetailData.MissionInfoData.space_id.ToString();
			pageName = MyPageSceneManager.PAGE_NAMES.MissionList.ToString();
		}
		int tmp; //int変換に成功した場合はストーリー用のページを開くようにする 
		// For example, "12" parses and opens the story route, while null, "" or "abc" fail and
		// follow the normal route.
		bool result = int.TryParse(receiveMissionResultData.story_id, out tmp);

		if (result == false)
		{
			// Retryボタンが押せるかチェック
			if (receiveMissionResultData.can_retry == true)
			{
				// 再挑戦可能ならRetryCheckをはさむ
				args[12] = pageName;
				// RetryCheck gets the model in slot 11 and the page it would have opened in slot
				// 12.
				args[11] = receiveMissionResultData;
				MissionManager.instance.ChangeScenes("RetryCheck", args);
			}
			else
			{
				MissionManager.instance.ChangeScenes(pageName, args);
			}
		}
		else
		{
			// The story scene reads these 13 entries by position: 0 null, 1 stage id, 2 mission
			// id, 3 space id, 4 null, 5 story_id, 6 and 7 the Story scene and page, 8 the current
			// level, 9 MissionResultItem1, 10 the current level, 11 pageName, 12
			// sceneTransitionType.
			var eventMissionStoryArgs = new System.Collections.Generic.List<System.Object>();
			eventMissionStoryArgs.Add(null);
			// With no SpaceInfoData, the mission and space ids come from StageInfoData; otherwise
			// they come from MissionInfoData and SpaceInfoData.
			if (receiveMissionResultData.MissionResultDataList.ResultDetailData.SpaceInfoData == null) {
				eventMissionStoryArgs.Add(receiveMissionResultData.MissionResultDataList.ResultDetailData.StageClearData.stage_id);
				eventMissionStoryArgs.Add(receiveMissionResultData.MissionResultDataList.ResultDetailData.StageInfoData.mission_id);
				eventMissionStoryArgs.Add(receiveMissionResultData.MissionResultDataList.ResultDetailData.StageInfoData.space_id);
			 }else{
				 eventMissionStoryArgs.Add(receiveMissionResultData.MissionResultDataList.ResultDetailData.StageClearData.stage_id);
				 eventMissionStoryArgs.Add(receiveMissionResultData.MissionResultDataList.ResultDetailData.MissionInfoData.id);
				 eventMissionStoryArgs.Add(receiveMissionResultData.MissionResultDataList.ResultDetailData.SpaceInfoData.id);
			 } 
			eventMissionStoryArgs.Add(null);
			eventMissionStoryArgs.Add(receiveMissionResultData.story_id);
			eventMissionStoryArgs.Add(MyPageSceneManager.SCENE_NAMES.Story.ToString());
			eventMissionStoryArgs.Add(MyPageSceneManager.PAGE_NAMES.Story.ToString());
			eventMissionStoryArgs.Add(TFSceneManager.loadedLevelName);
			eventMissionStoryArgs.Add(MyPageSceneManager.PAGE_NAMES.MissionResultItem1.ToString());
			eventMissionStoryArgs.Add(TFSceneManager.loadedLevelName);
			eventMissionStoryArgs.Add(pageName);
			eventMissionStoryArgs.Add(sceneTransitionType);
			
			// The story route never passes through RetryCheck, even when can_retry is true.
			MyPageSceneManager.ChangeSceneAsync(
				MyPageSceneManager.SCENE_NAMES.Story.ToString(),
				MyPageSceneManager.PAGE_NAMES.Story.ToString(),
				eventMissionStoryArgs
				);
		}
	}
	#endregion

	#region [ Function ]

	protected override void OnEnable()
	{
		//新ページ移動
		basesceneManager.IsBackEnabled = false;

		PressFlg = false;//タップ制御
		MovingFlg = false;
		
		base.OnEnable();

		// page_move_args[0] must be a NewMissionResultModel, because "as" gives null for any other
		// type.
		receiveMissionResultData = page_move_args[0] as NewMissionResultModel;

		LoadPrefab();

		// The loading indicator stays visible until the last step of SetDropList hides it.
		BaseSingleton<Loading>.Instance.SetActive(true);
		if (conditionGrid.gameObject.transform.IsChildOf(conditionGrid.gameObject.transform))
		{
			foreach (Transform n in conditionGrid.gameObject.transform)
			{
				// Destroy only takes effect at the end of the frame, so childCount does not drop
				// at once, and the list is built later by the coroutine rather than here.
				UnityEngine.Object.Destroy(n.gameObject);
			}
			//コルーチン
			EndDestroy = SetDropList;
			// Starting the coroutine by its string name only works while the method keeps the name
			// ChildDestroyEnd.
			StartCoroutine("ChildDestroyEnd");
			return;
		}
		else
		{
			SetDropList();
		}
	}

	public void LoadPrefab()
	{
		if (this.prefabCondition == null)
		{
			this.prefabCondition = ResourceLoader.Load<GameObject>("Prefabs/Mission/Prepare/Button_StageDrop_Condition", false, false);
		}
	}

	/// <summary>
	/// The loop checks the grid once per frame, at the end of the frame, until the deleted rows are
	/// really gone.
	/// </summary>
	IEnumerator ChildDestroyEnd()
	{
		//破棄完了待ち
		while(conditionGrid.gameObject.transform.childCount != 0){
			yield return new WaitForEndOfFrame();
		}
		
		//もうちょい待つ
		yield return 5;
		
		//コールバック
		EndDestroy();
	}

	public void 	SetDropList()
	{
		stageLabel.text = receiveMissionResultData.MissionResultDataList.ResultDetailData.StageInfoData.name;
		int conditionNum = receiveMissionResultData.Requirement_Drop_Condition_List.Count;
		conditionBar.gameObject.SetActive(true);

		// With zero requirements no rows are made, and the scrollbar is hidden further down.
		for(int i = 0; i < conditionNum; i++){
			var conditionObj = Instantiate(this.prefabCondition) as GameObject;

			// D2 pads the index to two digits, so i = 3 gives "Button_DropRequirementList03",
			// while 100 stays "100".
			conditionObj.name = "Button_DropRequirementList" + string.Format("{0:D2}", i);
			//親子設定
			conditionObj.transform.parent = conditionGrid.transform;
			conditionObj.transform.localScale = Vector3.one;
			
			//値設定
			StageDropConditionSetting conditionSetting = conditionObj.GetComponent<StageDropConditionSetting>();
			// The reward label set on the next line is overwritten later from setItemString.
			conditionSetting.Label_Condition.text = receiveMissionResultData.Requirement_Drop_Condition_List[i].Requirement;
			conditionSetting.Label_Reward.text = receiveMissionResultData.Requirement_Drop_Condition_List[i].Name;
			
			string rewardName = receiveMissionResultData.Requirement_Drop_Condition_List[i].Name;
			
			// setItemString starts as the raw name. This call may replace it, and it is then
			// copied into the reward label.
			setItemString = rewardName;
			ItemCategorySelector(receiveMissionResultData.Requirement_Drop_Condition_List[i].Item_Type,receiveMissionResultData.Requirement_Drop_Condition_List[i].Item_Id, conditionSetting.Texture_Reward,receiveMissionResultData.Requirement_Drop_Condition_List[i].Name,rewardName);
			conditionSetting.Label_Reward.text = setItemString;
			
			// Only item types 2 and 5 show the star row with the Rank value.
			if (receiveMissionResultData.Requirement_Drop_Condition_List[i].Item_Type == 2 || receiveMissionResultData.Requirement_Drop_Condition_List[i].Item_Type == 5)
			{
				conditionSetting.StarObj.SetActive(true);
				conditionSetting.Label_StarNum.text = receiveMissionResultData.Requirement_Drop_Condition_List[i].Rank.ToString();
			}
			else
			{
				conditionSetting.StarObj.SetActive(false);
			}
			
			// Any Clear_Flag above 0 shows the cleared sprite; 0 or a negative value shows the
			// uncleared one.
			if (receiveMissionResultData.Requirement_Drop_Condition_List[i].Clear_Flag > 0 )
			{
				conditionSetting.Sprite_Clear.spriteName = "missionselect_cleared_on";
			}
			else
			{
				conditionSetting.Sprite_Clear.spriteName = "missionselect_cleared_off";
			}
			conditionGrid.AddChild(conditionObj.transform);

		}
		conditionGrid.repositionNow = true;
		// The bar was already turned on above; it stays on only when there are more than 4 rows.
		if (receiveMissionResultData.Requirement_Drop_Condition_List.Count > 4)
		{
			conditionBar.gameObject.SetActive(true);
			conditionGrid.GetComponent<UIScrollView>().OnScrollBar();
		}
		else
		{
			conditionBar.gameObject.SetActive(false);
		}

		BaseSingleton<Loading>.Instance.SetActive(false);
		// Taps are accepted only from this point, after every row has been built.
		PressFlg = true;		
	}
	
	/// <summary>
	/// Sets the row's texture from the type and id, and for some types rewrites setItemString. For
	/// types 3, 4, 5, 6 and any unlisted type the text stays as it was, and type 6 or an unlisted
	/// type also leaves the texture unchanged. setText is only checked for being non-empty.
	/// </summary>
	public void ItemCategorySelector(int dropDataIdType,int dropDataId,UITexture setTexture,string itemName,string setText)
	{
		switch (dropDataIdType)
		{
			//Item
		case 1:
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/MyPage/Item/" + dropDataId, true, false);
			
			if( itemName != string.Empty && setText != string.Empty )
			{
				// For example, "Potion" becomes "Potion × 1".
				setItemString = itemName+ " × 1";
			}
			break;
			//Part
		case 2:
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/parts/" + dropDataId , true, false);

			// Unlike case 1, this case checks only itemName.
			if( itemName != string.Empty )
			{
				setItemString = itemName+ " × 1";
			}
			break;
			//Ship
		case 3:
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/ships/" + dropDataId , true, false);
			break;
		case 4:
			// Only the last digit of the id picks the file, so an id of 123 loads "4_3".
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/Mission/Item/4_" + (dropDataId % 10), true, false);
			break;

		case 5:
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>(AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, dropDataId), true, false);
			break;
		case 6:
			break;
			
		case 11:
			//Peroridcal_Exchange_Preferential
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/MyPage/Item/" + 11 , true, false);
			
			//今の表示はMyPage的なので、カテゴリのみとする
			if( itemName != string.Empty && setText != string.Empty )
			{
				// The id comes before the name with no separator, so id 3 and name "Pass" give
				// "3Pass".
				setItemString = dropDataId.ToString() + itemName;
			}
			break;
		case 12:
			//Personal_Connection
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/MyPage/Item/" + 12 , true, false);
			
			//今の表示はMyPage的なので、カテゴリのみとする
			if( itemName != string.Empty && setText != string.Empty )
			{
				setItemString = dropDataId.ToString() + itemName;
			}
			
			break;
		case 13:
			//Emmergency_Resupply
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/MyPage/Item/" + 13 , true, false);
			
			//今の表示はMyPage的なので、カテゴリのみとする
			if( itemName != string.Empty && setText != string.Empty )
			{
				setItemString = dropDataId.ToString() + itemName ;
			}
			
			break;
		case 14:
			//Stepup_Exchange_Preferential
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/MyPage/Item/" + 14 , true, false);
			
			//今の表示はMyPage的なので、カテゴリのみとする
			if( itemName != string.Empty && setText != string.Empty )
			{
				// Here the id follows the ×, so id 5 and name "Ticket" give "Ticket × 5".
				setItemString = itemName + " × " + dropDataId.ToString();
			}
			break;
		case 15:
			//Support_Money
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/MyPage/Item/" + 15 , true, false);
			
			//今の表示はMyPage的なので、カテゴリのみとする
			if( itemName != string.Empty && setText != string.Empty )
			{
				setItemString = itemName + " × " + dropDataId.ToString();
			}
			break;
		}
	}


	#endregion



	void OnDestroy()
	{
		prefabCondition = null;
	}

}
