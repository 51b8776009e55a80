/*
 * Hooks Unity's log callback while the component is enabled. Start registers HandleLog and
 * OnDisable clears the registration. The component also holds coroutines that close a
 * MessageWindowOk, go to the Top scene or quit, each after a short wait. FileLogOut appends text
 * to a log file under the temporary cache folder, and the file name is fixed by the first call in
 * the process.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// 例外発生時の処理
/// </summary>
public class RegisterExceptionCallback : MonoBehaviour
{
	
	private MessageWindowOk mw;
	
	private string message = "処理中にエラーが発生しました。"; //ダイアログに表示する文字
	
	static private string first_log_time;
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	void Start ()
	{
		//LogCallbackのメソッドを登録
		Application.RegisterLogCallback(HandleLog);
	}
	
	/// <summary>
	/// 破棄
	/// </summary>
	void OnDisable(){

		//LogCallbackの解除
		Application.RegisterLogCallback(null);
	}
	
	/// <summary>
	/// 例外ハンドル
	/// </summary>
	/// <param name="condition">メッセージ</param>
	/// <param name="stackTrace">スタックトレース</param>
	/// <param name="type">例外の種類</param>
	private void HandleLog(string condition, string stackTrace, LogType type){
	}
	
	/// <summary>
	/// ゲーム中断
	/// </summary>
	private void CallbackClose()
	{
		//メッセージウィンドウを閉じる
		if (mw != null) {
			mw.Close ();
		}
		
		// Cleared even when already null, so a second call skips Close.
		mw = null;

		// 表示させるウィンドウを初期化
		StartCoroutine(CloseWindow());
	}

	/// <summary>
	/// 表示させるウィンドウを初期化
	/// </summary>
	private IEnumerator CloseWindow(){
		// 0.5秒待機します
		yield return new WaitForSeconds(0.5f);
		NGUITools.Destroy(this.gameObject.GetComponent<MessageWindowOk>());
	}

	/// <summary>
	/// シーン遷移
	/// </summary>
	private IEnumerator MoveToTopScene(){
		// 0.5秒待機します
		yield return new WaitForSeconds(0.5f);
		NGUITools.Destroy(this.gameObject.GetComponent<MessageWindowOk>());
		
		// Waits one more frame after the Destroy before loading Top. This load calls Application
		// directly, so TFSceneManager's previous scene name is not updated.
		yield return null;
		// TopSceneへ
		Application.LoadLevelAsync("Top");
	}

	/// <summary>
	/// アプリケーション続行のため終了処理
	/// ※ ゲームをリスタートさせるとAssetBundleの機能が起動しないため終了とする。
	/// </summary>
	private IEnumerator ApplicationQuit() {
		yield return null;
		// 終了
		Application.Quit();	
	}

	//LOG書き出し用
	static private void FileLogOut(object obj) {
		try {
			// The timestamp is built once per process and kept in a static field, so every later
			// call appends to the same file. Its form is four-digit year, then two-digit month and
			// day, an underscore, and two-digit hour, minute and second.
			if( first_log_time == null ) {
				int year         = System.DateTime.Now.Year;
				int month        = System.DateTime.Now.Month;
				int day          = System.DateTime.Now.Day;
				int hour         = System.DateTime.Now.Hour;
				int minute       = System.DateTime.Now.Minute;
				int second       = System.DateTime.Now.Second;
				first_log_time   = string.Format("{0:D4}", year);
				first_log_time  += string.Format("{0:D2}", month);
				first_log_time  += string.Format("{0:D2}", day);
				first_log_time  += string.Format("_{0:D2}", hour);
				first_log_time  += string.Format("{0:D2}", minute);
				first_log_time  += string.Format("{0:D2}", second);
			}
			string path      = string.Empty;
			path             = Application.temporaryCachePath + "/Log";
			Directory.CreateDirectory(path);
			// The year, month and day folders come from the current time on each call. After
			// midnight the same file name is therefore written into a new day folder.
			// CreateDirectory does nothing for folders that already exist.
			string yeater_folder = string.Format("/{0:D4}", System.DateTime.Now.Year);
			Directory.CreateDirectory(path + yeater_folder);
			string month_folder = string.Format("/{0:D2}", System.DateTime.Now.Month);
			Directory.CreateDirectory(path + yeater_folder+month_folder);		
			string day_folder = string.Format("/{0:D2}", System.DateTime.Now.Day);
			Directory.CreateDirectory(path + yeater_folder+month_folder+day_folder);
			string filePath  = path + yeater_folder + month_folder + day_folder + "/" + first_log_time + ".txt";
			StreamWriter sw;
			if(!File.Exists(filePath)) {
				sw = File.CreateText(filePath);
			} else {
				sw = File.AppendText(filePath);
			}
			sw.WriteLine(obj);
			sw.Close();
		}
		catch {
		}
		finally {}
	}
}
