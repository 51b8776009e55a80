/*
 * Controls the menu preparation top screen. Start registers the Title object with an
 * AnimFinishedRedraw component. OnEnable sets the back action, starts waiting for master data and
 * requests the badge count, passing infoCount on to MenuSceneManager. OnClick plays the select
 * sound, pushes the current scene when a scene manager is set, and routes to the crew screen or
 * the dock scene based on the pressed button's name.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;

public class MenuPreparationTopViewController : BaseViewController 
{
	public BaseSceneManager baseSceneManager;

	private AnimFinishedRedraw finishRedraw;

	/// <summary>
	/// 当MonoBehavior初始化时
	/// </summary>
	private void Aeake()
	{
		base.Awake();
	}
	
	private void Start()
	{
		GameObject title = GameObject.Find("TopCamera/Top/MainPanel/Anchor_TopLeft/Title");

		// Reuses an existing component or adds one, then registers the title as its own redraw
		// target.
		finishRedraw = title.GetComponent<AnimFinishedRedraw>();
		if(finishRedraw == null)
		{
			finishRedraw = title.AddComponent<AnimFinishedRedraw>();
		}

		title.GetComponent<AnimFinishedRedraw>().AddRedrawTarget(title);
	}

	protected override string DefaultBGM { get { return "bgm_1003";} }

	/// <summary>
	/// 当场景显示时
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		MenuSceneManager.instance.SetBackAction();

		#region BGM鸣动代码
		if(DefaultBGM == null)
			SoundManager.PlayBgm("bgm_1001");	//bgm_1001

		#endregion

		// SetInfo only yields until master data finishes loading and does nothing after that.
		StartCoroutine(SetInfo());

		//バッヂ数を取得する
		BaseSingleton< GameApiManager >.Instance.GetBadgeCount(
			// リザルトでバッヂ数を取得
			( json ) => {
			// When infoCount is present, it is stored as a string and the badge is refreshed; a
			// missing key leaves the old count unchanged.
			var j = ((JsonWrapper)json).Dic;

			if( j.ContainsKey( "infoCount" ) ) {
				MenuSceneManager.instance.infoCnt = j.GetObject<int>( "infoCount", false ).ToString();
				MenuSceneManager.instance.SetInfoEventCnt();
			}

			return;
		},
			// リザルトでエラー
			( error ) => {
			Debug.LogError( error );
		}
			);
	}
	
	private IEnumerator SetInfo()
	{   
		while(!MasterDataManager.Instance.LoadComplete)
		{
			yield return null;
		}
	}

	public void OnClick()
	{
		SoundManager.PlaySelectSound();
		
		// Removes the "Button_" prefix, so "Button_DockTop" becomes "DockTop".
		string name = NGuiEventsToPlaymakerFsmEvents.currentTouch.current.name.Replace("Button_", string.Empty);

		//必要に応じて現在のシーン情報をスタックにつむ
		if(baseSceneManager != null)
		{
			// The scene is pushed before the switch, so it is pushed even for a name the switch
			// does not handle.
			MyPageSceneManager.PushSceneCheck(TFSceneManager.loadedLevelName, baseSceneManager.PageMoveCategory, string.Empty, null);
		}
		
		switch(name)
		{
		// 「艤装管理」
		case "CrewManagementTop":
			MyPageSceneManager.ChangeSceneToCrewTop();
			break;

		// 「艤装工廠」
		case "DockTop":	
			MenuSceneManager.instance.PageMoveCategory = name;
			MenuSceneManager.instance.ChangeScenes(name);
			break;
		}
	}
	
	/// <summary>
	/// Shows the loading screen only when the touched button is CrewManagementTop.
	/// </summary>
	private void LoadingOn()
	{
		if(NGuiEventsToPlaymakerFsmEvents.currentTouch.current.name.Replace("Button_",string.Empty).Equals("CrewManagementTop")){
			BaseSingleton<Loading>.Instance.SetActive(true);
		}
	}
}
