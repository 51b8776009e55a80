/*
 * Captures every message Unity sends to the application log callback and keeps it in a list. A
 * toggle button shows the list full-screen in a scroll view. The single instance is created on
 * first use by Instance or CreateDebugLogScreenViewer. Its Awake keeps the object across scene
 * loads and registers OnLogCallBack, so capture starts from then on. SetAddLogFlag pauses or
 * resumes capture.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// デバッグ用ログビュワー
/// Debug.Log()  
/// Debug.LogWarning() 
/// Debug.LogError()
/// などを画面上で見れるようにする
/// 
/// スマートフォンなどで使えるとすごく助かります
/// </summary>
public class DebugLogScreenViewer : MonoBehaviour
{
	private static DebugLogScreenViewer instance;
	
	public static DebugLogScreenViewer Instance
	{
		get
		{
			if(instance == null)
			{
				CreateDebugLogScreenViewer();
			}
			
			return instance;
		}
	}
	
	/// <summary>
	/// ログ用データ
	/// </summary>
	private class LogData
	{
		public string logStr;			// ログ文字
		public string stackTrace;		//StackTrace
		public LogType logType;			// ログタイプ
	}
	
	private List<LogData> logList = new List<LogData>();			// ログ保存用リスト
	
	private bool isLogShow = false;									// ログを画面上に表示する
	private bool isAddLog = true;									// ログを追加するかどうか
	private bool isViewNormal = false;								// 通常ログを表示するかどうか
	private bool isViewError = true;								// エラーログを表示するかどうか
	private bool isViewWarning = false;								// 警告ログを表示するかどうか
	
	
	private Vector2 scrollPos = Vector2.zero;						// スクロール用
	
	public static void SetAddLogFlag(bool flag){
		DebugLogScreenViewer.Instance.isAddLog = flag;
	}
	
	/// <summary>
	/// インスタンス生成
	/// </summary>
	public static void CreateDebugLogScreenViewer()
	{
		// インスタンスが入っていたらなにもしない
		if(instance != null)
		{
			return ;
		}
		
		GameObject go = new GameObject("DebugLogScreenViewr");
		instance = go.AddComponent<DebugLogScreenViewer>();
	}
	
	/// <summary>
	/// コールバック
	/// </summary>
	void OnLogCallBack(string logStr, string stackTrace, LogType type)
	{
		// While capture is paused, messages are dropped and not queued, so nothing logged during
		// the pause appears later.
		if(isAddLog == false)
		{
			return ;
		}
		
		// データ作成
		LogData data = new LogData();
		data.logStr = logStr;
		data.stackTrace = stackTrace;
		data.logType = type;
		
		logList.Add(data);
	}
	
	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
		
		// コールバック設定	
		Application.RegisterLogCallback(new Application.LogCallback(OnLogCallBack));
	}
	

	void OnGUI()
	{
		if(GUI.Button(new Rect(Screen.width - 100,Screen.height - 60, 100, 60) , "LogView"))
		{
			// Initialize's enabled flag is set from the state before the toggle: opening the view
			// disables it, and closing the view enables it again.
			Initialize.Get().enabled = isLogShow;
			isLogShow = !isLogShow;
		}
		
		if(GUI.Button(new Rect(Screen.width - 100, Screen.height - 130, 100, 60) , "Delete"))
		{
			// Entries are removed only here; otherwise the list keeps growing while capture is on.
			logList.Clear();
		}
		
		// ログ表示がオフだったら何もしない
		if(isLogShow == false)
		{
			return ;
		}
		
		GUI.Box(new Rect(0 , 0 , Screen.width , Screen.height) , string.Empty);
		
		scrollPos = GUILayout.BeginScrollView(scrollPos);
		// Every entry is drawn whatever its log type, with the message first and then its stack
		// trace.
		for(int i = 0 ; i < logList.Count ; i++)
		{
			GUILayout.Label(logList[i].logStr);
			GUILayout.Label(logList[i].stackTrace);
			
			
		}
		GUILayout.EndScrollView();
	}
}
