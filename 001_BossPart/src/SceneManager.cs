/*
 * Wraps Unity's scene loading with scene name constants and a record of the previous scene.
 * ChangeScene, ChangeSceneAsync, LoadLevelAsync and both BackToWebViewScene methods store
 * Application.loadedLevelName in prev_scene_name just before loading; LoadScene and
 * LoadLevelAdditive do not. Every change or back method calls ResetDataManagement first. For a
 * SimpleWebView target, the change methods push a web path built from MyPageSceneManager's
 * previous scene into WebViewHistory. The back methods instead read the top history entry into
 * GameWork's URL.
 */
using UnityEngine;
using System;


public class TFSceneManager
{
	//前画面の情報
	static private string prev_scene_name = string.Empty;
	
	/// <summary>
	/// 各シーン
	/// </summary>
	public static readonly string DOWNLOAD = "Download";
	public static readonly string COMMUNICATION = "Communication";
	
	/// <summary>
	/// シンプルWebView
	/// </summary>
	public static readonly string SIMPLE_WEBVIEW = "SimpleWebView";

	public static readonly string TOP = "Top";
	public static readonly string MYPAGE = "MyPage";
	public static readonly string MISSION = "Mission";
	public static readonly string WORLD = "World";
	public static readonly string LIMIT_MISSION = "LimitMission";
	public static readonly string LIMIT_MISSION_LIST = "LimitMissionList";
	public static readonly string CREW_MANAGEMENT_TOP = "CrewManagementTop";
	public static readonly string GACHA_TOP = "GachaTop";
	public static readonly string Story = "Story";

	/// <summary>
	/// 現在のシーン名
	/// </summary>
	public static string loadedLevelName
	{
		// Names the last loaded level, so it is read before a load to become the previous scene.
		get { return Application.loadedLevelName; }
	}

	/// <summary>
	/// シーン読み込み(Web履歴なし). The previous scene is left as it is: CheckServer loads Initialize
	/// with it, and Initialize reads an empty previous scene as the cold start.
	/// </summary>
	public static void LoadScene(string name)
	{
		Application.LoadLevel(name);
	}

	public static AsyncOperation LoadLevelAsync(string name)
	{
		// Read before the load call, while it still names the current scene.
		prev_scene_name = Application.loadedLevelName;
		return Application.LoadLevelAsync(name);
	}

	public static void LoadLevelAdditive(string name)
	{
		Application.LoadLevelAdditive(name);
	}
	
	/// <summary>
	/// シーン遷移
	/// </summary>
	public static void ChangeScene(string name, bool dont_check_webview=false)
	{
		DebugUtils.Log("■ChangeScene name=" + name);
		
		ResetDataManagement(name);
		
		if( dont_check_webview == false ){
			// Passing true skips the history push, even for a SimpleWebView target.
			CheckWebviewScene(name);
		}
		
		prev_scene_name = Application.loadedLevelName;
		Application.LoadLevel(name);
		
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// シーン遷移(非同期)
	/// </summary>
	public static AsyncOperation ChangeSceneAsync(string name)
	{
		DebugUtils.Log("■AsyncOperation ChangeSceneAsync name=" + name);
		
		ResetDataManagement(name);
		
		//シンプルWebView遷移時の設定
		CheckWebviewScene(name);
		
		prev_scene_name = Application.loadedLevelName;
		AsyncOperation loading = Application.LoadLevelAsync(name);
		// With allowSceneActivation set to true, the new scene activates as soon as loading
		// finishes.
		loading.priority = 0;
		loading.allowSceneActivation = true;
		
		return loading;
	}
	
	/// <summary>
	/// シンプルWebViewシーンに戻る
	/// </summary>
	public static void BackToWebViewScene()
	{
		// Called before simple_webview_url is replaced, so its log shows the URL from before this
		// step.
		ResetDataManagement(TFSceneManager.SIMPLE_WEBVIEW);
		
		//WebView遷移履歴生成時の設定
	    string url = WebViewHistory.Instance.Peek();
		// Builds the full URL from the top history entry. Unlike CheckWebviewScene, this adds no
		// new history set.
		BaseSingleton<GameWork>.Get().simple_webview_url = EnvironmentConfig.BaseURL + url;
		
		prev_scene_name = Application.loadedLevelName;
		Application.LoadLevel(TFSceneManager.SIMPLE_WEBVIEW);
		
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// シンプルWebViewシーンに戻る(非同期)
	/// </summary>
	public static AsyncOperation BackToWebViewSceneAsync()
	{
		ResetDataManagement(TFSceneManager.SIMPLE_WEBVIEW);
		
		//WebView遷移履歴生成時の設定
	    string url = WebViewHistory.Instance.Peek();
		BaseSingleton<GameWork>.Get().simple_webview_url = EnvironmentConfig.BaseURL + url;
		
		DebugUtils.Log("back url : " + url);
		
		prev_scene_name = Application.loadedLevelName;
		AsyncOperation loading = Application.LoadLevelAsync(TFSceneManager.SIMPLE_WEBVIEW);
		loading.priority = 0;
		loading.allowSceneActivation = true;
		
		return loading;
	}
	
	/// <summary>
	/// 前シーン名
	/// </summary>
	public static string GetPrevSceneName()
	{
		return prev_scene_name;
	}
	
	/// <summary>
	/// 前データ消去
	/// </summary>
	static private void ResetDataManagement(string name)
	{
		//マスターデータ未ロード時はインスタンス生成していないためスルー
		if( MasterDataManager.Instance == null || MasterDataManager.Instance.LoadComplete == false ){
			return;
		}

		//シンプルWebViewシーンに戻る場合はまだ前データが必要なのでスルー
		if( name.Equals(TFSceneManager.SIMPLE_WEBVIEW) == true ){
			string url = BaseSingleton<GameWork>.Get().simple_webview_url;
			DebugUtils.Log("ResetDataManagement : prev url : " + url);
		}
	}
	
	/// <summary>
	/// シンプルWebView遷移時のシーンをチェック
	/// </summary>
	static private void CheckWebviewScene(string name)
	{
		DebugUtils.Log("■CheckWebviewScene name=" + name);

		//シンプルWebView遷移への場合
		if( name.Equals(TFSceneManager.SIMPLE_WEBVIEW) == true ){
			
			//namePrevSceneからマイページ系遷移かどうかのチェック
			MyPageSceneManager.Scene scene = MyPageSceneManager.GetPrevScene();
			if( scene != null ){

				Debug.Log("■prev_scene.sceneName=" + scene.sceneName);
				Debug.Log("■prev_scene.pageName=" + scene.pageName);
				
				string param = MyPageSceneManager.GetWebPathFromScene(scene.sceneName, scene.pageName);
				if(param == "mission/stage"){
					// Example: space id 3 and mission id 12 give
					// "mission/stage?space_id=3&mission_id=12".
					param = param + "?space_id=" + BaseSingleton<MissionWork>.Instance.setWebview_Space_Id + "&mission_id=" + BaseSingleton<MissionWork>.Instance.setWebview_Mission_Id;
				}
				
				if( string.IsNullOrEmpty(param) ){
					//遷移なし
					return;
				}
				
				// Each forward change to SimpleWebView opens a new history set holding this one
				// path.
				WebViewHistory.Instance.AddNewHistorySet();
				WebViewHistory.Instance.Add(param);
			}
		}
	}
}
