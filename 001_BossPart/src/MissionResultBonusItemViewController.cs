/*
 * Shows the rewards screen after a mission: OnEnable reads a NewMissionResultModel from
 * page_move_args, SetDropItemData fills the area name, score and drop slots, and SetDataEnd starts
 * a popup sequence. The sequence runs from new characters to ship-plan pieces to a final state. It
 * is driven by get_state plus sceneChangeFlg: CheckPopUpAnimation opens the next popup, each open
 * coroutine sets an open state and re-arms the flag, and a click in Update starts the matching
 * close coroutine, which moves the state on and calls CheckPopUpAnimation again. A click in the
 * final state picks the next scene from the clear flags, drop conditions, result URL, story id and
 * retry option. A second path of touch handlers drives a PlayMaker FSM from result_model.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Assertions;

/// <summary>
/// Popup state is a single int compared with ==, so only one popup is ever treated as current; the
/// touch-event handlers keep their own cursor (chara_drop_index) separate from dropCharIndex.
/// </summary>
public class MissionResultBonusItemViewController : BaseViewController
{
    /// <summary>
    /// Receives the string events sent by the OnTouch handlers; it is not used by the get_state
    /// popup path.
    /// </summary>
    [SerializeField]
    public PlayMakerFSM fsm;

	public GameObject menu_button;
	public GameObject TopObj;
	public GameObject iconobj;
	public GameObject titleobj;
	public GameObject MessageBaseobj;
	public GameObject TitleBaseobj;
	public GameObject ButtonBack;


    //--popup--
	private const int OFFSET_STATE=0;
	/// <summary>
	/// The state values come in open/closed pairs per popup type, with OFFSET_STATE as the start;
	/// Update only acts on the open states and on SHIP_GET_STATE_END.
	/// </summary>
	private const int ChARA_GET_STATE=1;
	private const int ChARA_GET_STATE_END=2;
	private const int SHIP_PLAN_GET_STATE=3;
	private const int SHIP_PLAN_GET_STATE_END=4;
    private const int SHIP_GET_STATE=5;
    private const int SHIP_GET_STATE_END=6;
    private const int EFFECT_END_STATE = 7;

	/// <summary>
	/// Current popup step; written by SetDataEnd, CheckPopUpAnimation and the popup coroutines,
	/// read by Update to choose what a click does.
	/// </summary>
	private int get_state;


  public UILabel area_name_lbl;
  public UILabel score_lbl;
  public UILabel no_item_notice_label;
  public FirstClearPopupUI first_clear_popupui;
  public GainCharaPopupUI chara_popupui;
  public GainShipPlanPopupUI ship_plan_popupui;
  public ShipPlanCompletePopupUI ship_plan_complete_popupui;

  public GameObject first_Clear_PopupObj;
  public GameObject chara_PopupObj;
  public GameObject ship_Plan_PopupObj;
  public GameObject ship_Plan_Complete_PopupObj;

  /// <summary>
  /// Drop slots are filled in order from index 0, one slot per displayed item, so categories 14 and
  /// 15 can take several slots from one drop entry.
  /// </summary>
  public ResultDopItemUI[] drop_item_uis = new ResultDopItemUI[10];

	/// <summary>
	/// Set in OnEnable from page_move_args[0]; every label, popup and navigation decision below
	/// reads from it.
	/// </summary>
	public NewMissionResultModel receiveMissionResultData;
	public List<MChar> dropCharList;
	public List<MShipPlanPiece> dropShipPlanPieceList;

    public GameObject PopUpGameObject;


    // 画面遷移用クラス
    public BaseSceneManager basesceneManager;

	/// <summary>
	/// Position in dropCharList of the next character to show; reset to 0 in OnEnable and advanced
	/// after each character popup opens.
	/// </summary>
	int dropCharIndex=0;

  /// <summary>
  /// Gates clicks in Update: cleared as soon as a click is accepted, so one click advances one
  /// step, and set again when a popup has opened or the sequence has reached its end.
  /// </summary>
  bool sceneChangeFlg;

	private MissionResultModel result_model;

	/// <summary>
	/// Cursor into result_model.CharaDrops for the FSM touch path, advanced after each character
	/// image is loaded.
	/// </summary>
	private int chara_drop_index;

    /// <summary>
    /// Walks RequirementDropDataList once and fills drop_item_uis slot by slot, then hands over to
    /// SetDataEnd so the popup sequence always starts, even with no drops.
    /// </summary>
    public void SetDropItemData()
    {
		//--基本情報の加工--
      area_name_lbl.text = receiveMissionResultData.MissionResultDataList.ResultDetailData.StageInfoData.name;
      score_lbl.text = receiveMissionResultData.MissionResultDataList.ResultDetailData.StageClearData.score.ToString();

      // The "no item" notice shows only when the drop list is empty.
      no_item_notice_label.gameObject.SetActive(receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList.Count <= 0);

      if (receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList.Count > 0)
      {
          int Req_loopmax = receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList.Count;
          // Next free slot index; it advances separately from i because one entry can fill several
          // slots.
          int drop_item_loopmax = 0;
          for (int i = 0; i < Req_loopmax; i++)
          {
              int drop_category = receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList[i].drop_category;

              switch (drop_category)
              {
                  // For categories 14 and 15 item_id is used as a repeat count, not an id: an
                  // entry with item_id 3 fills three slots, each showing the sprite named by the
                  // category number, with no count label.
                  case 14:
                  case 15:
                      int loopnum = receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList[i].item_id;
                      for (int loopCnt = 0; loopCnt < loopnum; loopCnt++)
                      {
                          drop_item_uis[drop_item_loopmax].base_img.gameObject.SetActive(true);
						  drop_item_uis[drop_item_loopmax].item_img_sp.gameObject.SetActive(false);
						  drop_item_uis[drop_item_loopmax].item_img_texture.gameObject.SetActive(false);
						  drop_item_uis[drop_item_loopmax].item_img_sp.spriteName = receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList[i].drop_category.ToString();
						  drop_item_uis[drop_item_loopmax].item_img_sp.gameObject.SetActive(true);

                          //--窓--
						  drop_item_uis[drop_item_loopmax].base_img.spriteName = "GetItem_Base";
                          drop_item_loopmax++;
                      }
                      break;
                  default:
                      // Every other category fills exactly one slot; both image children are
                      // hidden first so only the one chosen below is visible.
                      drop_item_uis[drop_item_loopmax].base_img.gameObject.SetActive(true);
                      drop_item_uis[drop_item_loopmax].item_img_sp.gameObject.SetActive(false);
                      drop_item_uis[drop_item_loopmax].item_img_texture.gameObject.SetActive(false);

                      switch (drop_category)
                      {
                          case 4:
                              // Only the last digit of item_id picks the sprite: item_id 1237
                              // gives 1237 % 10 = 7, so the sprite is "4_7".
                              drop_item_uis[drop_item_loopmax].item_img_sp.spriteName = "4_" + (receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList[i].item_id % 10).ToString();
                              drop_item_uis[drop_item_loopmax].item_img_sp.gameObject.SetActive(true);
                              break;
                          case 1:
                            Debug.Log(receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList[i].item_id.ToString());
                              drop_item_uis[drop_item_loopmax].item_img_sp.spriteName = receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList[i].item_id.ToString();
                              drop_item_uis[drop_item_loopmax].item_img_sp.gameObject.SetActive(true);
                              break;
                          case 2:
                            Debug.Log(receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList[i].item_id.ToString());
                              // Category 2 uses a loaded texture instead of an atlas sprite, so
                              // item_img_texture is shown rather than item_img_sp.
                              drop_item_uis[drop_item_loopmax].item_img_texture.mainTexture = ResourceLoader.Load<Texture>("Textures/parts/" + receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList[i].item_id.ToString(), true, false);
                              drop_item_uis[drop_item_loopmax].item_img_texture.gameObject.SetActive(true);
                              break;
                          default:
                              Debug.Log(receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList[i].item_id.ToString());
							  drop_item_uis[drop_item_loopmax].item_img_sp.spriteName = receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList[i].drop_category.ToString();
							  drop_item_uis[drop_item_loopmax].item_img_sp.gameObject.SetActive(true);
                              break;
                      }

                      //--窓--
					  drop_item_uis[drop_item_loopmax].base_img.spriteName = "GetItem_Base";

                      //--数字入ってる--
					  drop_item_uis[drop_item_loopmax].price_num_label.gameObject.SetActive(false);
                      // The count label was hidden just above and is shown only for these
                      // categories, where item_id holds the amount to display, e.g. item_id 500
                      // for category 13 shows "500".
                      switch (drop_category)
                      {
                          case 13:
                              int dropCoinnum = receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList[i].item_id;
							  drop_item_uis[drop_item_loopmax].price_num_label.text = dropCoinnum.ToString();
							  drop_item_uis[drop_item_loopmax].price_num_label.gameObject.SetActive(true);
                              break;
                          case 11:
                              int dropExpnum = receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList[i].item_id;
                              drop_item_uis[drop_item_loopmax].price_num_label.text = dropExpnum.ToString();
                              drop_item_uis[drop_item_loopmax].price_num_label.gameObject.SetActive(true);
                              break;
                          case 12:
                              int dropfriendnum = receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList[i].item_id;
                              drop_item_uis[drop_item_loopmax].price_num_label.text = dropfriendnum.ToString();
                              drop_item_uis[drop_item_loopmax].price_num_label.gameObject.SetActive(true);
                              break;
                          case 14:
                              int dropresourcesnum = receiveMissionResultData.MissionResultDataList.ResultDetailData.RequirementDropDataList[i].item_id;
                              drop_item_uis[drop_item_loopmax].price_num_label.text = dropresourcesnum.ToString();
                              drop_item_uis[drop_item_loopmax].price_num_label.gameObject.SetActive(true);
                              break;
                      }

                      // Advances to the next slot after this single-slot entry.
                      ++drop_item_loopmax;
                      break;
              }
          }
      }
      // Runs whether or not any drops were present.
      SetDataEnd();
    }

	/// <summary>
	/// SetDataEnd
	/// 最後に呼ばればこの後は自動で演出が走る（プレイバックのため）
	/// </summary>
	void SetDataEnd()
	{
		// Restarts the popup state machine from the beginning before it is evaluated.
		get_state = OFFSET_STATE;
		CheckPopUpAnimation ();
	}


void Update()
{
	//--プレイバックでの切り替え
	if(Input.GetMouseButtonDown(0) && sceneChangeFlg) {
		// Cleared first so further clicks are ignored until a coroutine re-arms the flag.
		sceneChangeFlg = false;
// Called on every accepted click, before the state is checked.
MyPageSceneManager.PushSceneRemoveAndCheck();
// Each open state starts its close coroutine; the close coroutines move the state on and call
// CheckPopUpAnimation, which opens the next popup or reaches the end.
if(get_state == ChARA_GET_STATE){
StartCoroutine("CharaGetPopUpAnimationEnd");
} else if(get_state == SHIP_PLAN_GET_STATE){
StartCoroutine(ShipPlanGetPopUpAnimationEnd(PopUpGameObject, "Popup_GainPlan_Close"));
} else if (get_state == SHIP_GET_STATE) {
			if (receiveMissionResultData.MissionResultDataList.ResultDetailData.ShipRewardData != null) {
				StartCoroutine ("ShipGetPopUpAnimationEnd");
			}

		} else if (get_state == SHIP_GET_STATE_END) {

			// Navigation away from the result happens only when there are no requirement drop
			// conditions and no uncleared conditions; otherwise the condition page is shown (else
			// branch below).
			if (receiveMissionResultData.Requirement_Drop_Condition_List.Count == 0 && receiveMissionResultData.NotClearDropConditionCnt == 0) {
				//--移動先のページ用にパラメータを用意する--
				object[] page_move_args = new object[13];

				string next_page=String.Empty;

				int story_id;
				bool isStory;

				int rerurn_id = 0;

				// Picks the destination: a space clear returns to the world or the limited-mission
				// list, a mission clear to the map (or limited list) with the space id, and
				// anything else to the mission list with mission and space ids in slots 2 and 3.
				if(receiveMissionResultData.MissionResultDataList.ResultDetailData.spaceClear) {
					if (TFSceneManager.loadedLevelName == MyPageSceneManager.SCENE_NAMES.LimitMission.ToString ()) {
						next_page = MyPageSceneManager.PAGE_NAMES.LimitMissionList.ToString ();
                    } else {
                      next_page = MyPageSceneManager.PAGE_NAMES.World.ToString();
                    }
				}
				else if(receiveMissionResultData.MissionResultDataList.ResultDetailData.missionClear) {
					if (TFSceneManager.loadedLevelName == MyPageSceneManager.SCENE_NAMES.LimitMission.ToString ()) {
						next_page = MyPageSceneManager.PAGE_NAMES.LimitMissionList.ToString ();
					} else {
						// rerurn_id 1 is passed on to the story scene as the where-to-return value
						// in the story branch below.
						page_move_args [3] = receiveMissionResultData.MissionResultDataList.ResultDetailData.MissionInfoData.space_id.ToString ();
						rerurn_id = 1;


						next_page = MyPageSceneManager.PAGE_NAMES.Map.ToString ();
					}
				}
				else {
					// Slots 2 and 3 carry the mission id and space id as strings for the mission
					// list page.
					page_move_args[2]=receiveMissionResultData.MissionResultDataList.ResultDetailData.MissionInfoData.id.ToString();
					page_move_args[3]=receiveMissionResultData.MissionResultDataList.ResultDetailData.MissionInfoData.space_id.ToString();
					next_page = MyPageSceneManager.PAGE_NAMES.MissionList.ToString();
				}
				//--リザルト後に遷移するURLが存在している場合、webviewに飛ばす--
				if(! string.IsNullOrEmpty(receiveMissionResultData.result_next_url)) {
					// The relative result URL is appended to EnvironmentConfig.BaseURL and also
					// stored in GameWork before the web view scene is loaded, so the web view
					// branch skips the story and retry handling.
					string result_url = EnvironmentConfig.BaseURL+string.Empty+receiveMissionResultData.result_next_url;
					BaseSingleton<GameWork>.Instance.simple_webview_url = result_url;
					MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW ,result_url,string.Empty, null);
				}
				else {
				//--ストーリーの文字列をストーリーフラグに変換する--
				if(! int.TryParse(receiveMissionResultData.story_id, out story_id)) {
					// A story_id that does not parse as an int, including null or empty, means
					// there is no story to play.
					isStory = false;
				}
				else {
					isStory=true;
				}

				//--ストーリーがない場合
				if(! isStory) {
				// Looks up the top bar by hierarchy path under the "TopCamera" object and
				// re-enables the menu button, message base and back button before leaving this
				// screen.
				GameObject Maincam=GameObject.Find("TopCamera");
				TopObj = Maincam.transform.FindChild("Top").gameObject;
				menu_button = TopObj.transform.FindChild("MainPanel/Anchor_TopRight/Menu_Button").gameObject;
				menu_button.SetActive(true);
				titleobj = TopObj.transform.FindChild("MainPanel/Anchor_TopLeft/Title").gameObject;

				MessageBaseobj = titleobj.transform.FindChild("Message_base").gameObject;
				MessageBaseobj.SetActive(true);
				TitleBaseobj = titleobj.transform.FindChild("Title_base").gameObject;
				ButtonBack= TitleBaseobj.transform.FindChild("Button_back").gameObject;
				ButtonBack.SetActive(true);

					// With retry allowed, the destination page and the result model are passed in
					// slots 12 and 11 so RetryCheck can go on to next_page or retry.
					if (receiveMissionResultData.can_retry) {
						page_move_args[12] = next_page;
						page_move_args[11] = receiveMissionResultData;
						MissionManager.instance.ChangeScenes("RetryCheck", page_move_args);
					}
					else {
				//--画面の遷移--
MissionManager.instance.ChangeScenes(next_page,page_move_args);
					}
			}
			else {
				// Argument list for the story scene: stage, mission, space and story ids, the
				// story scene and page it is entered from, this scene and page, the destination
				// scene and page chosen above, and rerurn_id.
				List<object> storyArgsArry=new List<object> ();
				
				storyArgsArry.Add(null);
				
				storyArgsArry.Add(receiveMissionResultData.MissionResultDataList.ResultDetailData.StageClearData.stage_id);//stageID
				
				storyArgsArry.Add(receiveMissionResultData.MissionResultDataList.ResultDetailData.StageInfoData.mission_id);//missionID
				
				storyArgsArry.Add(receiveMissionResultData.MissionResultDataList.ResultDetailData.StageInfoData.space_id);//spaceID
				
				storyArgsArry.Add(null);
				
				storyArgsArry.Add(receiveMissionResultData.story_id);//ストーリーID

// The return target is the currently loaded scene with next_page, so after the story the player
// reaches the same destination as without a story.
storyArgsArry.Add(MyPageSceneManager.SCENE_NAMES.Story.ToString());	// 遷移元SCEEN
storyArgsArry.Add(MyPageSceneManager.PAGE_NAMES.Story.ToString());	// 遷移元PAGE
storyArgsArry.Add(TFSceneManager.loadedLevelName);	// 元のSCEEN
storyArgsArry.Add(MyPageSceneManager.PAGE_NAMES.MissionResultItem1.ToString());	// 元のPAGE

storyArgsArry.Add(TFSceneManager.loadedLevelName);	// 遷移先SCEEN
storyArgsArry.Add(next_page);	// 遷移先PAGE
storyArgsArry.Add(rerurn_id);	// どこから着て、どこに戻るか

                MyPageSceneManager.ChangeSceneAsync(MyPageSceneManager.SCENE_NAMES.Story.ToString(),MyPageSceneManager.PAGE_NAMES.Story.ToString(), storyArgsArry);
			}
				}
			}
			else {
				// page_move_args in the next line is the inherited field, since the local array of
				// the same name belongs to the other branch.
				object[] page_condition_move_args = new object[1];
				// Slot 0 of the inherited args gets the same result model, and the condition page
				// receives it as its only argument.
				page_move_args [0] = receiveMissionResultData;
				page_condition_move_args [0] = receiveMissionResultData;
				string next_page = MyPageSceneManager.PAGE_NAMES.MissionResultItemCondition.ToString ();
				MissionManager.instance.ChangeScenes (next_page, page_condition_move_args);
			}
		}
	}
}

	/// <summary>
	/// Each block falls through to the next only when its state was advanced: if the character
	/// popup starts, get_state stays OFFSET_STATE and the ship-plan block is skipped until
	/// CharaGetPopUpAnimationEnd calls back here with ChARA_GET_STATE_END.
	/// </summary>
	void CheckPopUpAnimation()
	{
		//--ポップアップ演出を始める処理
		if (get_state == OFFSET_STATE) {
			// A null list and an empty list both skip straight to the ship-plan step.
			if (dropCharList != null)
			{
				if (dropCharList.Count > 0)
				{
					chara_PopupObj.SetActive(true);
		            SoundManager.PlayResultWindow();
					StartCoroutine("CharaGetPopUpAnimation");
				}
				else
				{
					get_state = ChARA_GET_STATE_END;
				}
			}
			else
			{
				get_state = ChARA_GET_STATE_END;
			}
		}

		// Same pattern for ship-plan pieces; starting the popup leaves the state at
		// ChARA_GET_STATE_END so the final block does not run yet.
		if (get_state == ChARA_GET_STATE_END) {
			if (dropShipPlanPieceList != null)
			{
				if (dropShipPlanPieceList.Count > 0)
				{
					ship_Plan_PopupObj.SetActive(true);
		            SoundManager.PlayResultWindow();
					StartCoroutine("ShipPlanGetPopUpAnimation");
				}
				else
				{
					get_state = SHIP_PLAN_GET_STATE_END;
				}
			}
			else
			{
				get_state = SHIP_PLAN_GET_STATE_END;
			}
		}

		// With both popups done or skipped, the state jumps to SHIP_GET_STATE_END and the flag is
		// armed, so the next click runs the navigation branch in Update.
		if (get_state == SHIP_PLAN_GET_STATE_END) {
            get_state = SHIP_GET_STATE_END;
            sceneChangeFlg = true;
        }
	}

    /// <summary>
    /// Starts the named clip and yields a frame at a time while the Animation component is not yet
    /// playing, so the caller resumes once playback has begun.
    /// </summary>
    IEnumerator AnimationPlayeEnd(GameObject AnimeObj , string animeName)
    {
        AnimeObj.GetComponent<Animation>().Play(animeName);

        while (!AnimeObj.GetComponent<Animation>().isPlaying)
        {
            yield return 2;
        }
    }

	/// <summary>
	/// 新規キャラの表示
	/// </summary>
	IEnumerator CharaGetPopUpAnimation()
	{
		// Shows the icon texture of the character at dropCharIndex, built from AssetBundlePath
		// with the character's ToString value.
		chara_popupui.GetComponent<GainCharaPopupUI>().chara_image.mainTexture = ResourceLoader.Load<Texture2D>(AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, dropCharList[dropCharIndex].ToString()), true, false);
        yield return base.StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_GainChara_Open"));

        // Advances the cursor only after the open animation, then enters the open state and
        // re-arms clicks.
        dropCharIndex++;
		get_state = ChARA_GET_STATE;
		sceneChangeFlg = true;
	}

	/// <summary>
	/// After the close animation, either returns to CheckPopUpAnimation when every dropped
	/// character has been shown, or reopens the same popup for the next one; e.g. with two
	/// characters the popup opens twice before the ship-plan step.
	/// </summary>
	IEnumerator CharaGetPopUpAnimationEnd(){
		yield return base.StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_GainChara_Close"));
		get_state = ChARA_GET_STATE_END;
		chara_PopupObj.SetActive(false);
		SoundManager.PlayResultWindow();
		if (dropCharIndex >= dropCharList.Count)
        {
			CheckPopUpAnimation();
		}
		else
        {
			chara_PopupObj.SetActive(true);
			SoundManager.PlayResultWindow();
			StartCoroutine("CharaGetPopUpAnimation");
		}
	}

	/// <summary>
	/// ShipPlanGetPopUpAnimation
	/// 設計図・船を表示させるポップアップ
	/// </summary>
	/// <returns>The plan pop up animation.</returns>
	IEnumerator ShipPlanGetPopUpAnimation()
	{
		// One piece slot per plan sprite; slot i reads the dictionary key (i + 1) as a string, so
		// slot 0 uses "1", and that key must exist in the piece data.
		int loopcnt = ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().plan_img_sp.Length;
		for (int i = 0; i < loopcnt; i++)
		{
			NewMissionResultModel.PlanPieceDetail getPieceData = receiveMissionResultData.MissionResultDataList.ResultDetailData.ShipPlanDataList.piece[(i + 1).ToString()];
			if (getPieceData.count > 0)
			{
				// Owned pieces are drawn at full white with a count badge.
				ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().plan_img_sp[i].GetComponent<AnimatedColor>().color = new Color(1f, 1f, 1f);
				ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().num_lbl[i].text = getPieceData.count.ToString();
				ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().num_lbl[i].gameObject.SetActive(true);
				ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().num_bg_sp[i].gameObject.SetActive(true);
			}
			else
			{
				// Pieces with a count of zero are dimmed to 0.4 grey and their count label and
				// background are hidden.
				ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().plan_img_sp[i].GetComponent<AnimatedColor>().color = new Color(0.4f, 0.4f, 0.4f);
				ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().num_lbl[i].gameObject.SetActive(false);
				ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().num_bg_sp[i].gameObject.SetActive(false);
			}
		}
		
		// The completion label follows shipPlanCompleteFlg of the result.
		ship_Plan_PopupObj.GetComponent<GainShipPlanPopupUI>().plan_complete_lbl.gameObject.SetActive(
				receiveMissionResultData.MissionResultDataList.ResultDetailData.shipPlanCompleteFlg
			);

		yield return base.StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_GainPlan_Open"));
		get_state = SHIP_PLAN_GET_STATE;
		sceneChangeFlg = true;
	}

	/// <summary>
	/// Plays the given clip directly, then plays the close clip again on PopUpGameObject through
	/// AnimationPlayeEnd before hiding the popup and returning to CheckPopUpAnimation, which then
	/// moves on to the final state.
	/// </summary>
	IEnumerator ShipPlanGetPopUpAnimationEnd(GameObject AnimeObj , string animeName)
	{
		//popupが下がる
        AnimeObj.GetComponent<Animation>().Play(animeName);

        yield return base.StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_GainPlan_Close"));
        get_state = SHIP_PLAN_GET_STATE_END;
        ship_Plan_PopupObj.SetActive(false);
		SoundManager.PlayResultWindow();

        CheckPopUpAnimation();
	}

	/// <summary>
	/// Loads the ship image from "Textures/ships/" plus the reward id and sets the name sentence
	/// only after the open animation has started; it ends in SHIP_GET_STATE.
	/// </summary>
	IEnumerator ShipGetPopUpAnimation()
	{
		
		ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().ship_image.mainTexture = ResourceLoader.Load<Texture2D>("Textures/ships/" + receiveMissionResultData.MissionResultDataList.ResultDetailData.ShipRewardData.id, true, false);
		yield return base.StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_PlanComp_Open"));
		ship_Plan_Complete_PopupObj.GetComponent<ShipPlanCompletePopupUI>().ship_name_sentence_lbl.text = "「" + receiveMissionResultData.MissionResultDataList.ResultDetailData.ShipRewardData.name + "」を造船しました";

		dropCharIndex++;
		get_state = SHIP_GET_STATE;
	}

	/// <summary>
	/// Closes the ship popup and sets SHIP_GET_STATE_END, the state Update uses for navigation; it
	/// does not re-arm sceneChangeFlg itself.
	/// </summary>
	IEnumerator ShipGetPopUpAnimationEnd(GameObject AnimeObj , string animeName)
	{
		AnimeObj.GetComponent<Animation>().Play(animeName);

		yield return base.StartCoroutine(AnimationPlayeEnd(PopUpGameObject, "Popup_PlanComp_Close"));
		get_state = SHIP_GET_STATE_END;
		ship_Plan_Complete_PopupObj.SetActive (false);
		SoundManager.PlayResultWindow ();
	}

    // Use this for initialization
    void Start () {
	}

	/// <summary>
	/// Defers fully to the base class, which stores the arguments that OnEnable reads.
	/// </summary>
	public override void SetPageMoveArgs(object[]args)
	{
		base.SetPageMoveArgs(args);
	}


	void Init()
	{
	}

	#region touch event

	/// <summary>
	/// FSM path: opens the first-clear popup when result_model has first rewards, otherwise moves
	/// to the next step.
	/// </summary>
	void OnTouchIdle()
	{
		if (result_model.FirstRewards.Count > 0)
		{
			fsm.SendEvent("OpenFirstClear");
		}
		else
		{
			fsm.SendEvent("GO_NEXT");
		}
	}

	/// <summary>
	/// Opens the first character popup and advances chara_drop_index, so OnTouchGainChara continues
	/// from the second drop.
	/// </summary>
	void OnTouchFirstClear()
	{
		if (result_model.CharaDrops.Count > 0)
		{
			fsm.SendEvent("OpenGainChara");
			chara_popupui.LoadCharaImage(result_model.CharaDrops[chara_drop_index].QuestDrop.Char.Id);
			chara_drop_index++;
		}
		else
		{
			fsm.SendEvent("GO_NEXT");
		}
	}

	/// <summary>
	/// Keeps reopening the character popup until every drop has been shown, then offers the ship
	/// plan if any, otherwise moves on.
	/// </summary>
	void OnTouchGainChara()
	{
		if (chara_drop_index < result_model.CharaDrops.Count)
		{
			fsm.SendEvent("OpenGainChara");
			chara_popupui.LoadCharaImage(result_model.CharaDrops[chara_drop_index].QuestDrop.Char.Id);
			chara_drop_index++;
		}
		else if (result_model.ShipPlans.Count > 0)
		{
			fsm.SendEvent("OpenGainPlan");
		}
		else
		{
			fsm.SendEvent("GO_NEXT");
		}
	}

	/// <summary>
	/// The plan-complete popup is offered only when a ship completion reward exists.
	/// </summary>
	void OnTouchGainPlan()
	{
		if (result_model.ShipCompReward != null)
		{
			fsm.SendEvent("OpenPlanComp");
		}
		else
		{
			fsm.SendEvent("GO_NEXT");
		}
	}
	#endregion

	/// <summary>
	/// Passes result_model as the single argument to the next result page; subclasses may override.
	/// </summary>
	protected virtual void OnNextPage()
	{
		MissionManager.instance.ChangeScenes("MissionResultItem2", new object[] { result_model });
	}

	/// <summary>
	/// Disables the back action while results are shown, then resets the character cursor and
	/// rebuilds the screen on each enable.
	/// </summary>
	protected override void OnEnable()
	{
		basesceneManager.IsBackEnabled = false;

		base.OnEnable();

        dropCharIndex = 0;

        // The as cast yields null instead of throwing if slot 0 holds another type.
        receiveMissionResultData = page_move_args[0] as NewMissionResultModel;

        SetDropItemData();

		// Armed after SetDropItemData, so it is true even while the first popup is still opening.
		sceneChangeFlg = true;
	}

	/// <summary>
	/// Fills the labels and popups from result_model instead of receiveMissionResultData; here the
	/// notice label is toggled with enabled rather than SetActive.
	/// </summary>
	void ApplyResultData()
	{
		area_name_lbl.text = result_model.QuestArea.Name;
		score_lbl.text = result_model.Score.ToString();
		no_item_notice_label.enabled = (result_model.QuestDrops.Count == 0);

		first_clear_popupui.SetData(result_model);
		ship_plan_popupui.SetData(result_model);
		ship_plan_complete_popupui.SetData(result_model);
	}

}
