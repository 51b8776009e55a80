/*
 * Keeps the navigation history as one static stack of Scene entries shared by every caller, and
 * maps web paths to scene and page name pairs. Forward moves go through PushScene, which records
 * the previous and current Scene before a load. Back moves pop the stack and reload whichever
 * Scene is then on top, either through TFSceneManager for the web view scene or through Unity
 * loading. The ChangeSceneTo helpers only choose names and hand them to ChangeSceneAsync, which
 * defers to CheckUpdateBundle; ChangeSceneAsyncMain is where the push and the async load happen.
 * PushSceneRemoveAndCheck prunes entries matching IgnoreStringArray, so later pops never land on
 * them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MyPageSceneManager
{
	/// <summary>
	/// Value type of the web path table; GetWebPathFromScene compares both strings with Equals, so
	/// they must be spelled exactly as the enum ToString output.
	/// </summary>
	public class ScenePageName
	{
		public string SceneName;
		public string PageName;

		public ScenePageName(string _scene_name, string _page_name)
		{
			SceneName = _scene_name;
			PageName = _page_name;
		}
	}

	/// <summary>
	/// The ToString() of each member is the scene string used everywhere below, so renaming a
	/// member changes the table values, the ignore list and the name passed to the loader.
	/// </summary>
	public enum SCENE_NAMES
	{
		//engine側と名称を合わせる = 頭文字大文字。簡潔。
		LogInBonus,
		MyPage,
		Mission,
		LimitMission,
		CrewManagementTop,
		GachaTop,
		Story,
		FlashBackStory,
		TutorialMissionSelect,
		TrialMissionSelect,
		QuestBattle,
		Board,
	}
	
	/// <summary>
	/// Page strings also come from ToString(); PAGE_NAMES.MyPage and SCENE_NAMES.MyPage both give
	/// "MyPage", and BackScene relies on this when it compares a page name against the scene enum.
	/// </summary>
	public enum PAGE_NAMES
	{
		LoginBonus,				//ログインボーナス
		MyPage,					//マイページ
		PreparationTop,			//支度トップ
		DockTop,				//ドックトップ
		Fleet,					//艦隊仕様トップ
		Profile,				//プロフィールトップ
		World,					//航路
		Map,					//地図
		MissionResult,			//任務結果
		MissionResultItem1,		//任務結果アイテムページ１
		MissionResultitem2,		//任務結果アイテムページ２
		MissionResultItemBonus,	//任務結果ボーナスアイテムページ
		MissionResultItemCondition,	//任務結果条件ページ
		LimitMissionList,		//期間限定任務リスト
		MissionList,			//任務リスト
		SallySelect,			//出撃艦隊編成
		Drop,					//ドロップ画面
		LimitMission,			//期間限定任務
		CrewManagementTop,		//艦船管理トップ
		CharaList,				//艦船リスト
		Formation,				//編成
		PartyGvG,				//艦隊対戦設定
		BuildUp,				//強化
		Compose,			//強化(合成)
		PartyQuest,				//艦隊レイド設定
		ShipListGvG,			//艦隊対戦設定(艦船リスト表示)
		SkillList,				//スキルリスト
		Gacha_Top,				// 酒場トップ
        Story,
        FlashBackStory,         //回想録
        Board,
	}
	
	/// <summary>
	/// Matched by substring against sceneName + pageName, joined with no separator. For example,
	/// ("LimitMission", "MissionResult") gives "LimitMissionMissionResult", which also contains the
	/// Mission entry "MissionMissionResult". The "QuestBattle" entry alone drops any Scene whose
	/// joined text contains it. The URL entries are built once, when the class is initialized, from
	/// the EnvironmentConfig values at that moment.
	/// </summary>
	public static string[] IgnoreStringArray = {
		SCENE_NAMES.Story.ToString() +PAGE_NAMES.Story.ToString(),
		SCENE_NAMES.QuestBattle.ToString(),
		SCENE_NAMES.Mission.ToString() +PAGE_NAMES.MissionResultItem1.ToString(),
		SCENE_NAMES.Mission.ToString() +PAGE_NAMES.MissionResultItemBonus.ToString(),
		SCENE_NAMES.Mission.ToString() +PAGE_NAMES.MissionResult.ToString(),
		SCENE_NAMES.Mission.ToString() +PAGE_NAMES.MissionResultItemCondition.ToString(),
		SCENE_NAMES.LimitMission.ToString() + PAGE_NAMES.MissionResultItem1.ToString(), 
		SCENE_NAMES.LimitMission.ToString() + PAGE_NAMES.MissionResultItemBonus.ToString(),
		SCENE_NAMES.LimitMission.ToString() +PAGE_NAMES.MissionResult.ToString(),
		SCENE_NAMES.LimitMission.ToString() +PAGE_NAMES.MissionResultItemCondition.ToString(),
		//イベントツアーページ
		TFSceneManager.SIMPLE_WEBVIEW + EnvironmentConfig.BaseURL + "/mission/index?method=1",
		TFSceneManager.SIMPLE_WEBVIEW + EnvironmentConfig.FlashBackPageURL,
		TFSceneManager.SIMPLE_WEBVIEW + EnvironmentConfig.BaseURL + "/mission/rankingWeekly",
	};

	/// <summary>
	/// One history entry; no constructor leaves beforeUrl or pageArgs null, and a null or empty url
	/// becomes string.Empty.
	/// </summary>
	public class Scene
	{
		public string sceneName;
		public string pageName;
		public string beforeUrl;
		public List<object> pageArgs;
		public Scene(string sceneName, string pageName, List<object> pageArgs = null)
		{
			this.sceneName = sceneName;
			this.pageName = pageName;
			this.beforeUrl = string.Empty;
			this.pageArgs = (pageArgs != null) ? (pageArgs) : (new List<object>());
		}

		public Scene(string sceneName, string pageName, string url = null, List<object> pageArgs = null)
		{
			this.sceneName = sceneName;
			this.pageName = pageName;
			this.beforeUrl = (!string.IsNullOrEmpty(url)) ? url : string.Empty;
			this.pageArgs = (pageArgs != null) ? (pageArgs) : (new List<object>());
		}

		public Scene()
		{
			this.sceneName = string.Empty;
			this.pageName = string.Empty;
			this.beforeUrl = string.Empty;
			this.pageArgs = new List<object>();
		}	
	}
	
	/// <summary>
	/// The top of the stack is the newest entry. currentScene is normally that top, but
	/// PushSceneCheck and PushSceneRemoveAndCheck change the stack without updating currentScene or
	/// prevScene.
	/// </summary>
	public static Stack<Scene> sceneStack = new Stack<Scene>();
	public static Scene currentScene = null;
	public static Scene prevScene = null;

	private class IgnoreMoveScene
	{
		public string from;
		public string to;
	}


	// ページ名の情報
	// [pageAction]CrewmanagementTop等の特殊なデータを使う場合にはページ名とWEBパスの紐付けをこちらにDictonaryで実装してください。
	private static Dictionary<string,ScenePageName> web_path_scene_rels = new Dictionary<string,ScenePageName>()
	{
		{"mypage/loginBonus", 		new ScenePageName(SCENE_NAMES.LogInBonus.ToString(), PAGE_NAMES.LoginBonus.ToString())},
		{"mypage/index", 			new ScenePageName(SCENE_NAMES.MyPage.ToString(), PAGE_NAMES.MyPage.ToString())},
		{"mypage/voyage", 			new ScenePageName(SCENE_NAMES.MyPage.ToString(), PAGE_NAMES.PreparationTop.ToString())},
		{"dock/index",				new ScenePageName(SCENE_NAMES.MyPage.ToString(), PAGE_NAMES.DockTop.ToString())},
		{"guild/index",				new ScenePageName(SCENE_NAMES.MyPage.ToString(), PAGE_NAMES.Fleet.ToString())},
		{"profile/index",			new ScenePageName(SCENE_NAMES.MyPage.ToString(), PAGE_NAMES.Profile.ToString())},
		{"quest/stage", 			new ScenePageName(SCENE_NAMES.Mission.ToString(), PAGE_NAMES.Map.ToString())},
		{"quest/stage2", 			new ScenePageName(SCENE_NAMES.LimitMission.ToString(), PAGE_NAMES.LimitMissionList.ToString())},
		{"quest/end", 				new ScenePageName(SCENE_NAMES.Mission.ToString(), PAGE_NAMES.MissionResult.ToString())},
		{"mission/airspace",		new ScenePageName(SCENE_NAMES.Mission.ToString(), PAGE_NAMES.World.ToString())},
		{"mission/sp_mission", 		new ScenePageName(SCENE_NAMES.LimitMission.ToString(), PAGE_NAMES.LimitMissionList.ToString())},
		{"mission/normal_mission",	new ScenePageName(SCENE_NAMES.Mission.ToString(), PAGE_NAMES.Map.ToString())},
		{"mission/stage",			new ScenePageName(SCENE_NAMES.Mission.ToString(), PAGE_NAMES.MissionList.ToString())},
		{"mission/sp_stage",		new ScenePageName(SCENE_NAMES.LimitMission.ToString(), PAGE_NAMES.MissionList.ToString())},
		{"mission/trial",			new ScenePageName(SCENE_NAMES.TrialMissionSelect.ToString(), PAGE_NAMES.World.ToString())},
		{"limitmission/limitmissionlist", new ScenePageName(SCENE_NAMES.LimitMission.ToString(), PAGE_NAMES.LimitMissionList.ToString())},
		{"mission/party",			new ScenePageName(SCENE_NAMES.Mission.ToString(), PAGE_NAMES.SallySelect.ToString())},
		{"gacha/index",				new ScenePageName(SCENE_NAMES.GachaTop.ToString(), PAGE_NAMES.Gacha_Top.ToString())},
		{"gacha/executeCrystalGacha",	new ScenePageName(string.Empty, string.Empty)},
		{"gacha/executeTicketGacha",	new ScenePageName(string.Empty, string.Empty)},
		{"gacha/executePointGacha",	new ScenePageName(string.Empty, string.Empty)},
		{"char/index",				new ScenePageName(SCENE_NAMES.CrewManagementTop.ToString(), PAGE_NAMES.CrewManagementTop.ToString())},
		{"char/selectShip",			new ScenePageName(SCENE_NAMES.CrewManagementTop.ToString(), PAGE_NAMES.Formation.ToString())},
		{"char/partyGvg",			new ScenePageName(SCENE_NAMES.CrewManagementTop.ToString(), PAGE_NAMES.PartyGvG.ToString())},
		{"buildup/index",			new ScenePageName(SCENE_NAMES.CrewManagementTop.ToString(), PAGE_NAMES.BuildUp.ToString())},
		{"buildup/charCompose",		new ScenePageName(SCENE_NAMES.CrewManagementTop.ToString(), PAGE_NAMES.Compose.ToString())},
		{"item/selectChar",			new ScenePageName(SCENE_NAMES.CrewManagementTop.ToString(), PAGE_NAMES.CharaList.ToString())},
		{"mission/story",			new ScenePageName(SCENE_NAMES.Story.ToString(), PAGE_NAMES.Story.ToString())},
		//汎用バックで使用する。webpath→scene
		{"/mission/sp_mission", 	new ScenePageName(SCENE_NAMES.LimitMission.ToString(), PAGE_NAMES.LimitMissionList.ToString())},
		{"/mission/normal_mission",	new ScenePageName(SCENE_NAMES.Mission.ToString(), PAGE_NAMES.Map.ToString())},
		{"guild/board",	new ScenePageName(SCENE_NAMES.Board.ToString(), PAGE_NAMES.Board.ToString())},
		{"profile/board",	new ScenePageName(SCENE_NAMES.Board.ToString(), PAGE_NAMES.Board.ToString())},
	};
	/// <summary>
	/// Lookups by key throw KeyNotFoundException when the path is not registered;
	/// MissionListSceneNames uses "mission/stage", the mission list entry of the table above.
	/// </summary>
	public static Dictionary<string, ScenePageName> WebPathSceneRels{get{return web_path_scene_rels;}}

	/// <summary>
	/// These properties return the ScenePageName instance stored in the table, not a copy, so
	/// assigning its fields changes the table for every caller.
	/// </summary>
	public static ScenePageName MypageSceneNames{get{return web_path_scene_rels["mypage/index"];}}
	public static ScenePageName PreparationTopSceneNames{get{return web_path_scene_rels["mypage/voyage"];}}
	public static ScenePageName GuildTopSceneNames{get{return web_path_scene_rels["guild/index"];}}
	public static ScenePageName DockTopSceneNames{get{return web_path_scene_rels["dock/index"];}}
	public static ScenePageName WorldSceneNames{get{return web_path_scene_rels["mission/airspace"];}}
	public static ScenePageName MissionPartySceneNames{get{return web_path_scene_rels["mission/party"];}}
	public static ScenePageName MissionListSceneNames{get{return web_path_scene_rels["mission/stage"];}}
	public static ScenePageName MissionResultSceneNames{get{return web_path_scene_rels["quest/end"];}}
	public static ScenePageName CrewTopSceneNames{get{return web_path_scene_rels["char/index"];}}
	public static ScenePageName GachaSceneNames{get{return web_path_scene_rels["gacha/index"];}}
	public static ScenePageName LimitMissionSceneNames{get{return web_path_scene_rels["quest/stage2"];}}

	/// WEBパスの取得
	/// "MyPage" + "QuestTop" 等の組み合わせを入れると登録されているweb_pathでreturn
	public static string GetWebPathFromScene(string scene_name, string page_name)
	{
		//艦船管理の特殊なページ
		string[] search_for = new string[]{PAGE_NAMES.PartyQuest.ToString(), PAGE_NAMES.ShipListGvG.ToString(), PAGE_NAMES.SkillList.ToString()};
		// For CrewManagementTop, the PartyQuest, ShipListGvG and SkillList pages have no table
		// entry and fall back to the crew top page, so (CrewManagementTop, SkillList) returns
		// "char/index".
		if(scene_name.Equals(SCENE_NAMES.CrewManagementTop.ToString()) && search_for.Contains(page_name))
		{
			page_name = PAGE_NAMES.CrewManagementTop.ToString();
		}

		// Linear scan over the table. Several keys share a pair; Mission/Map, for example, sits
		// under "quest/stage", "mission/normal_mission" and "/mission/normal_mission". The first
		// match the dictionary enumerates is returned, and no match gives string.Empty.
		var result = web_path_scene_rels.Where((p) => {return (p.Value.SceneName.Equals(scene_name) && p.Value.PageName.Equals(page_name));});
		var web_path = (result.Count() > 0) ? result.First().Key : string.Empty;
		return web_path;
	}

	/// Engine/JSから呼ばれるため、pushされてなければPushするのみ
	public static void PushSceneCheck(string check_scene_name, string check_page_name, string url = null, List<object> pageArgs = null)
	{
		// With an empty stack nothing is pushed, so this only adds on top of an existing history.
		if(sceneStack.Count == 0)
		{
			return;
		}

		// First() enumerates a Stack from the top, so this is the newest entry. A new Scene is
		// pushed only when its scene or page differs from that entry, which prevents an immediate
		// duplicate.
		Scene firstScene = sceneStack.First();		// push前にチェック
		if((firstScene.sceneName != check_scene_name) ||
		   (firstScene.pageName != check_page_name))
		{
			Scene scene = new Scene(check_scene_name, check_page_name, url, pageArgs);
			sceneStack.Push(scene);
		}
	}

	/// 無駄なシーン削除機能
	public static void PushSceneRemoveAndCheck()
	{
		DebugUtils.Log("PushSceneRemoveAndCheck");
		//一旦値を複製
		List<Scene> tmpSceneList = new List<Scene>();
		List<Scene> dstList = new List<Scene>();
		// Stack enumeration runs top to bottom, so tmpSceneList[0] is the newest entry.
		foreach(var push_scene in sceneStack)
		{
			{
				tmpSceneList.Add(push_scene);
			}
		}


		foreach(var push_scene in tmpSceneList)
		{
			int i;
			for(i=0;i<IgnoreStringArray.Length;i++)
			{
				DebugUtils.Log("**************FirstScene.sceneName=" + push_scene.sceneName);
				DebugUtils.Log("**************FirstScene.pageName=" + push_scene.pageName);
				DebugUtils.Log("**************IgnoreStringArray[i]=" + IgnoreStringArray[i]);
				string findString= push_scene.sceneName + push_scene.pageName;
				DebugUtils.Log("**************SceneStack findString=" + findString);
				if(findString.IndexOf(IgnoreStringArray[i]) >= 0)
				{
					DebugUtils.Log("**************SceneMatch");
					break;
				}
			}
			// i reaches the array length only when no ignore entry matched, so only unmatched
			// Scenes are kept, still in top-to-bottom order.
			if(i == IgnoreStringArray.Length)
			{
				DebugUtils.Log("===========dest scene = " + push_scene.sceneName + " : " + push_scene.pageName);
				dstList.Add(push_scene);
			}
		}


		sceneStack.Clear();
		// Pushing from the last (oldest) kept entry back to the first restores the original order,
		// with the newest kept Scene on top. Example: top-to-bottom [MissionResult, Map, MyPage]
		// keeps [Map, MyPage], then pushes MyPage and then Map.
		for(int i=(dstList.Count-1);i>=0;i--)
		{
			DebugUtils.Log("**************dst scene,page=" + dstList[i].sceneName + ","+ dstList[i].pageName);
			sceneStack.Push(dstList[i]);
		}
	}
	
	/// シーンをロードする
	public static void LoadScene (string sceneName)
	{
		// Does not touch the scene stack; callers push before calling this.
		TFSceneManager.LoadScene(sceneName);

		// シーン切り替え完了のタイミングで不要なアセットをアンロードする
		Resources.UnloadUnusedAssets();
	}
	
	//非推奨
	private static AsyncOperation LoadSceneAsync (string sceneName)
	{
        //ローディングシーン
		var res = TFSceneManager.LoadLevelAsync("Load");
        // Loads the "Load" loading scene at priority 0 and lets it activate as soon as loading
        // finishes; the caller can track progress through the returned operation.
        res.priority = 0;
        res.allowSceneActivation = true;
        return res;
	}
	
	public static void PushScene(string sceneName, string pageName, string url="", List<object> args = null)
	{
		foreach(Scene s in sceneStack)
		{
			DebugUtils.Log("■All PUSH BEF sceneStack PageName=" + s.pageName);
			DebugUtils.Log("■All PUSH BEF sceneStack SceneName=" + s.sceneName);
		}
		// prevScene takes the old current entry, which is null on the very first push.
		prevScene = currentScene;
		currentScene = new Scene(sceneName, pageName, url, args);
		sceneStack.Push(currentScene);
	}
	
	public static Scene PopScene()
	{
		// Moves the top entry into prevScene and makes the entry below it current. This throws
		// InvalidOperationException when the stack is empty, and also when it holds one entry,
		// because Peek then finds nothing. The back methods guard against this with Count <= 1.
		prevScene = sceneStack.Pop();
		return currentScene = sceneStack.Peek();
	}

	public static void ChangeScene(string sceneName, string pageName, List<object> args = null)
	{
		DebugUtils.Log("■ChangeScene PageName=" + pageName);
		DebugUtils.Log("■ChangeScene SceneName=" + sceneName);

		// Pushed before the load starts, so currentScene already holds this entry and its args
		// when the load call runs; beforeUrl is always empty on this path.
		PushScene(sceneName, pageName, string.Empty, args);

		// The web view scene goes through TFSceneManager.ChangeScene with false; every other scene
		// goes through LoadScene, which also unloads unused assets.
		if(sceneName.Equals(TFSceneManager.SIMPLE_WEBVIEW))
		{
			TFSceneManager.ChangeScene(sceneName, false);
		}
		else
		{
			LoadScene(sceneName);
		}
	}
	
	public static AsyncOperation ChangeSceneAsync(string sceneName, string pageName, string beforeUrl = "", List<object> args = null)
	{
        DebugUtils.Log("■AsyncOperation ChangeSceneAsync sceneName : " + sceneName);
        DebugUtils.Log("■AsyncOperation ChangeSceneAsync pageName : " + pageName);

		// The stack is not changed here; the push happens only in ChangeSceneAsyncMain.
		return CheckUpdateBundle.Instance.ChangeSceneAsync(sceneName, pageName, beforeUrl, args);
	}
	
	
	/// チェック時に呼び出される 実際のメイン画面遷移用
	public static AsyncOperation ChangeSceneAsyncMain(string sceneName, string pageName,string beforeUrl = "", List<object> args = null)
	{
		PushScene(sceneName, pageName, beforeUrl, args);
		
		// The web view uses TFSceneManager's async change; other scenes return the operation from
		// LoadSceneAsync.
		if(sceneName.Equals(TFSceneManager.SIMPLE_WEBVIEW))
		{
            DebugUtils.Log("■sceneName.Equals(TFSceneManager.SIMPLE_WEBVIEW) sceneName : " + sceneName);
			return TFSceneManager.ChangeSceneAsync(sceneName);            
		}
		else
		{
            DebugUtils.Log("■sceneName : " + sceneName);
            return LoadSceneAsync(sceneName);
        }
	}
	
	public static AsyncOperation ChangeSceneAsync(string sceneName, string pageName, List<object> args)
	{
        DebugUtils.Log("■ChangeSceneAsync sceneName " + sceneName);
        DebugUtils.Log("■ChangeSceneAsync pageName " + pageName);
		// Calls that pass a List as the third argument, such as ChangeSceneToMissionResult,
		// resolve to this overload, which supplies an empty beforeUrl.
		return ChangeSceneAsync(sceneName, pageName, string.Empty, args);
	}
	
	public static void BackScene()
	{
		DebugUtils.Log("■BackScene : currentScene.sceneName : " + currentScene.sceneName);

		if (sceneStack.Count <= 1) // スタックが1つの場合はすでにゲームの最初
		{
			DebugUtils.Log("if (sceneStack.Count <= 1) : BackScene skip.");
			return;
		}

        // On the MyPage page nothing is popped, so going back from MyPage reloads MyPage itself.
        // Example: top-to-bottom [Map, MyPage], called from Map, pops to MyPage and loads it;
        // calling again stays on MyPage.
        if(currentScene.pageName != SCENE_NAMES.MyPage.ToString()) {
			PopScene();
        }
        
		// currentScene is now the entry after any pop, so the scene loaded is the one below the
		// page being left.
		if(currentScene.sceneName.Equals(TFSceneManager.SIMPLE_WEBVIEW))
		{
			TFSceneManager.BackToWebViewScene();			
		}
		else
		{
			LoadScene(currentScene.sceneName);
		}
	}
	
	/// <summary>
	/// Same steps as BackScene, but it returns the load operation, or null when there is nothing to
	/// go back to, so callers must check for null.
	/// </summary>
	public static AsyncOperation BackSceneAsync()
	{
		if (sceneStack.Count <= 1) // スタックが1つの場合はすでにゲームの最初
		{
			DebugUtils.Log("if (sceneStack.Count <= 1) : BackSceneAsync skip.");
			return null;
		}
		if(currentScene.pageName != SCENE_NAMES.MyPage.ToString())
		{
			PopScene();
		}
		if(currentScene.sceneName.Equals(TFSceneManager.SIMPLE_WEBVIEW))
		{
			return TFSceneManager.BackToWebViewSceneAsync();
		}
		else
		{
            return LoadSceneAsync(currentScene.sceneName);
		}
	}
	
	public static Scene GetCurrentScene()
	{
		return currentScene;
	}
	
	/// <summary>
	/// Null until at least two pushes or one pop have happened.
	/// </summary>
	public static Scene GetPrevScene()
	{
		return prevScene;
	}

	
	public static void ChangeSceneToLoginBonus()
	{
		// Like the other ChangeSceneTo helpers, this ignores the returned AsyncOperation.
		ChangeSceneAsync(SCENE_NAMES.LogInBonus.ToString(), PAGE_NAMES.LoginBonus.ToString());
	}
	
	public static void ChangeSceneToMyPage(string beforeUrl = "")
	{
		ChangeSceneAsync(SCENE_NAMES.MyPage.ToString(), PAGE_NAMES.MyPage.ToString(), beforeUrl);
	}
	
	public static void ChangeSceneToPreparationTop()
	{
		ChangeSceneAsync(SCENE_NAMES.MyPage.ToString(), PAGE_NAMES.PreparationTop.ToString());
	}
	
	public static void ChangeSceneToDockTop()
	{
		ChangeSceneAsync(SCENE_NAMES.MyPage.ToString(), PAGE_NAMES.DockTop.ToString());
	}
	
	public static void ChangeSceneToGuildTop()
	{
		ChangeSceneAsync(SCENE_NAMES.MyPage.ToString(), PAGE_NAMES.Fleet.ToString());
	}
	
	/// TutorialMissionSelect、TrialMissionSelect、QuestBattle専用
	public static void ChangeSceneToMap(string sceneName, string pageName, string url="", List<object> args = null)
	{
		// Replaces the whole history and sets currentScene without touching prevScene or loading
		// any scene.
		sceneStack.Clear ();
		currentScene = new Scene(sceneName, pageName, url, args);
		sceneStack.Push (currentScene);   // バトル後「次へ」で期間限定任務チュートリアルに戻るため先に積んでおく
		// The same Scene instance fills both slots. A later PopScene removes one and Peek returns
		// the other instead of throwing, and BackScene's Count <= 1 guard lets it proceed.
		sceneStack.Push (currentScene);
	}

	/// エント用任務リストに飛ばす
	public static void ChangeSceneToMissionList()
	{
        // The URL is written to GameWork for the web view and is also used as the page name, so
        // the pushed entry reads SIMPLE_WEBVIEW + URL and matches the first web entry of
        // IgnoreStringArray.
        string url = EnvironmentConfig.BaseURL + "/mission/index?method=1";

        GameWork.Instance.simple_webview_url = url;
		ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, url);
	}
	
	public static void ChangeSceneToUsePotentialItem()
	{
		// "UsePotentialItem" travels as pageArgs; passing a List as the third argument selects the
		// three-parameter ChangeSceneAsync.
		ChangeSceneAsync(SCENE_NAMES.CrewManagementTop.ToString(), PAGE_NAMES.CharaList.ToString(), new List<object>{"UsePotentialItem"});
	}

	public static void ChangeSceneToLimitMissionList()
	{
		ChangeSceneAsync(SCENE_NAMES.LimitMission.ToString(), PAGE_NAMES.LimitMissionList.ToString());
	}

	public static void ChangeSceneToMissionResult(List<object> args)
	{
		Debug.Log("Mission       :::: " +SCENE_NAMES.Mission.ToString());
		Debug.Log("MissionResult :::: " +PAGE_NAMES.MissionResult.ToString());
		ChangeSceneAsync(SCENE_NAMES.Mission.ToString(), PAGE_NAMES.MissionResult.ToString(), args);
	}

	public static void ChangeSceneToCrewTop()
	{
		ChangeSceneAsync(SCENE_NAMES.CrewManagementTop.ToString(), PAGE_NAMES.CrewManagementTop.ToString());
	}
	

	public static void ChangeSceneToPartyMake()
	{
		ChangeSceneAsync(SCENE_NAMES.CrewManagementTop.ToString(), PAGE_NAMES.Formation.ToString());
	}

    public static void ChangeSceneToGachaTop()
    {
        ChangeSceneAsync(SCENE_NAMES.GachaTop.ToString(), PAGE_NAMES.Gacha_Top.ToString());
    }
}
