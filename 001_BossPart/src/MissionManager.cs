/*
 * Runs the mission scene's page flow and its shared header UI. On Start it finds the scene object
 * named "Scenes_" plus the current page name, passes page arguments only to SallySelect, and
 * installs that page. MissionDataEscape saves the back stack, current page included, into
 * MissionWork.MissionScenesBuf. Returning to World, Map or MissionList rebuilds the stack from
 * that buffer and then clears it. The class also drives the info count badge, the title and
 * message labels and the back action. A static instance is set in Awake and cleared in OnDestroy,
 * so other views reach it only while this object is alive.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MissionManager : BaseSceneManager
{
	public GameObject back_button;
	public GameObject menu_button;
	public GameObject tips_camera_map;
	public GameObject info_count;
	public GameObject mission_top_scene;

	/// <summary>
	/// タイトル別に設定する文言はこっちに記載
	/// </summary>
	public class TitleLabel
	{
		public static readonly string AIR_SPACE    = "空域選択";
		public static readonly string MAP          = "ミッション選択";
		public static readonly string SALLY_SELECT = "出撃部隊 選択";
		public static readonly string MISSON_RESULT   = "ミッションリザルト";
	}

	public class MessageLabel
	{
		public static readonly string AIR_SPACE    = "連盟から発せられたミッションを実行します。";
		public static readonly string MAP          = "連盟から発せられたミッションを実行します。";
		public static readonly string MISSON_LIST  = "出撃するミッションを選択してください。";
		public static readonly string SALLY_SELECT = "ミッションに出撃させる部隊を選択してください。";
		public static readonly string MISSON_RESULT   = string.Empty;
	}

	/// <summary>
	/// ミッションのページネームは全てここで管理。
	/// </summary>
	public class PageName
	{
		public static readonly string WORLD        = "World";
		public static readonly string MAP          = "Map";
		public static readonly string MISSON_LIST  = "MissionList";
		public static readonly string LIMIT_MISSION = "LimitMissionList";
		public static readonly string DROP         = "Drop";
		public static readonly string SALLY_SELECT = "SallySelect";
		public static readonly string MISSON_RESULT= "MissionResult";
		public static readonly string RAIDBOSS_ENCOUNT = "RaidbossEncounter";
		public static readonly string STORY        = "Story";
		public static readonly string STAGE_DROP = "StageDropList";
	}

	public bool webViewFlag = true;
	
	public static MissionManager instance { get; private set; }
	public string InfoCount { get; set; }
	private Color? infoCountLabelColor;

	public MapViewController mapViewController;
	public GameObject setGameObject;
	public ApRecoveryWindow apRecoveryWindow;

	public override void Awake()
	{
		base.Awake();
		// Back input stays off until Start has installed the first page.
		IsBackEnabled = false;
		SetBackAction();
		instance = this;
	}
	
	public override void Start () {
		MyPageSceneManager.Scene scene = MyPageSceneManager.GetCurrentScene();
		
		// Takes the first object whose name matches; if none matches, setGameObject keeps its
		// earlier value.
		for(int i = 0; i < scenes_obj_list.Count; ++i){
			if(scenes_obj_list[i].name == "Scenes_" + scene.pageName){
				setGameObject = scenes_obj_list[i];
				break;
			}
		}
		
		object[] args = null;
		// Only SallySelect receives its page arguments, copied into an array; every other page
		// starts with null args.
		if (scene.pageName.Equals("SallySelect") && scene.pageArgs != null) {
			int index = 0;
			args = new object[scene.pageArgs.Count];
			foreach(object pageArg in scene.pageArgs) {
				args[index] = pageArg;
				index++;
			}
		}
		
		SetSceneOnCurrent( new Scenes(scene.pageName, setGameObject, args) );
		base.Start();
		IsBackEnabled = true;
		// Runs after base.Start, so it overrides the category that SetSceneOnCurrent set.
		PageMoveCategory = MyPageSceneManager.PAGE_NAMES.World.ToString();
	}

	public override void SetSceneOnCurrent(Scenes scenes){
		
		PageMoveCategory = scenes.name;
		
		//ミッショントップへ戻る
		if(scenes.name.Equals(MyPageSceneManager.PAGE_NAMES.World.ToString())
		   || scenes.name.Equals(MyPageSceneManager.PAGE_NAMES.Map.ToString()) 
		   || scenes.name.Equals(MyPageSceneManager.PAGE_NAMES.MissionList.ToString())){
			
			// A buffer exists only after MissionDataEscape ran, so the old history is restored
			// once and then discarded.
			if(BaseSingleton<MissionWork>.Instance.MissionScenesBuf != null){
				stackScenesStack.Clear();
				
				// Stack.ToArray lists the top item first, so walking backwards and pushing
				// rebuilds the original order. For example, saved [C, B, A] is pushed A, B, C,
				// which leaves C on top again.
				for(int i = BaseSingleton<MissionWork>.Instance.MissionScenesBuf.Length-1; i >= 0; i--){
					BaseSingleton<MissionWork>.Instance.MissionScenesBuf[i].scene_obj = scenes_obj_list .Where ( obj => obj.name.Equals("Scenes_"+BaseSingleton<MissionWork>.Instance.MissionScenesBuf[i].name)).FirstOrDefault();
					// Skips entries with no matching scene object, the page being opened (so it is
					// not its own back target) and Story pages.
					if(BaseSingleton<MissionWork>.Instance.MissionScenesBuf[i].scene_obj != null 
					   && !BaseSingleton<MissionWork>.Instance.MissionScenesBuf[i].scene_obj.name.Equals("Scenes_"+PageMoveCategory)
					   && !BaseSingleton<MissionWork>.Instance.MissionScenesBuf[i].scene_obj.name.Equals("Scenes_Story")
					   ){
						stackScenesStack.Push(BaseSingleton<MissionWork>.Instance.MissionScenesBuf[i]);
					}
				}
				BaseSingleton<MissionWork>.Instance.MissionScenesBuf = null;
			}
			
			if(PageMoveCategory.Equals("Story")){
				scenes = stackScenesStack.Pop();
			}
		}
		
		base.SetSceneOnCurrent( scenes );
		
		DebugUtils.Log("==================MissionManager::SetSceneOnCurrent Close");
	}

	public static void MissionDataEscape(){
		if(TFSceneManager.loadedLevelName == MyPageSceneManager.SCENE_NAMES.Mission.ToString() || TFSceneManager.loadedLevelName == MyPageSceneManager.SCENE_NAMES.LimitMission.ToString()){
			// Pushing the current page first means the saved history includes the page the player
			// is on.
			instance.stackScenesStack.Push(instance.currentScenes);
			BaseSingleton<MissionWork>.Instance.MissionScenesBuf = instance.stackScenesStack.ToArray();
		}
	}
	
	public void SetBackBtnActivity(bool active)
	{
	}

	public void SetMenuBtnActivity(bool active)
	{
		menu_button.SetActive(active);
	}

	public void ModifySceneHistoryForResultMissionList()
	{
		MyPageSceneManager.PopScene();
		stackScenesStack.Clear();
		// First throws if no scene object name contains "Map".
		GameObject map_scene = scenes_obj_list.Where(obj => obj.name.Contains(PageName.MAP)).First();
		// After this, going back from the result leads only to the map.
		stackScenesStack.Push(new Scenes(PageName.MAP, map_scene, null));
	}

	public void ModifySceneHistoryForResultMap()
	{
		MyPageSceneManager.PopScene();
		MyPageSceneManager.PopScene();
		MyPageSceneManager.PopScene();

	}

	public IEnumerator TipsEnable()
	{
		// The one-second wait lets the page appear before the tip is checked.
		yield return new WaitForSeconds(1f);

		if (BaseSingleton<UserDataManager>.Instance.UserVisited == null) {
			yield break;
		}

		// The local flag is set to 1 only when the server call succeeds; errors are ignored, so
		// the tip can show again on a later visit.
		if (BaseSingleton<UserDataManager>.Instance.UserVisited.IsMission == 0) {
			tips_camera_map.SetActive(true);
			BaseSingleton<GameApiManager>.Instance.SetVisited (TUserVisited.KEY_IS_MISSION, res => {
				BaseSingleton<UserDataManager>.Instance.UserVisited.IsMission = 1;
			}, error => {
			});
		} 
	}

	public void SetInfomationCount()
	{
		// The badge is hidden for null, empty or "0".
		if (InfoCount == null
			|| InfoCount.Equals(string.Empty)
		   	|| InfoCount.Equals("0")){
			info_count.SetActive(false);
		}
		else {
			info_count.SetActive(true);
			UISprite sprite = info_count.transform.FindChild("Base").GetComponent<UISprite>();
			UILabel count_label = info_count.GetComponentInChildren<UILabel>();
			// The label's first color is cached once so it can be restored after the yellow
			// overflow style.
			if (infoCountLabelColor == null) {
				infoCountLabelColor = count_label.color;
			}
			
			if(count_label.name.Equals("Label_Request")){
				count_label.text = "申請";
			}else{
				count_label.text = string.Empty;
			}
			
			// Up to two characters are shown as they are, e.g. "42" on a 60-wide base; "120"
			// becomes yellow "99+" on an 85-wide base.
			if(InfoCount.Length <= 2){
				count_label.text += InfoCount;
				count_label.color = infoCountLabelColor.Value;
				sprite.SetDimensions(60, 40);
			}else{
				count_label.text += "99+";
				count_label.color = Color.yellow;
				sprite.SetDimensions(85, 40);
			}
		}
	}

	/// <summary>
	/// バックボタン処理 基本禁止 処理を書きたい場合は都度声かけて
	/// </summary>
	public void BackButtonOn ()
	{
		// Enables back navigation through OnBack; BackButtonOff turns it off again by clearing the
		// action.
		backAction = OnBack;
	}

	/// <summary>
	/// バックボタン処理 基本禁止 処理を書きたい場合は都度声かけて
	/// </summary>
	public void BackButtonOff ()
	{
		backAction = null;
	}

	public void SetTitle(string title)
	{
		titleLabel.text = title;
	}

	public void SetTitleMessage (string message)
	{
		messageLabel.text = message;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		tips_camera_map = null;
		mapViewController = null;
		setGameObject = null;
		instance = null;
	}
}
