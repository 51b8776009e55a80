/*
 * Keeps a static rolling log of recent messages and, in debug builds only, copies it each frame
 * into a GUIText found by name. AddMessage wraps each message into fixed-width chunks joined by
 * newlines, appends it, and drops the oldest entry once the list holds more than DISP_LINE
 * entries. The list and flag are static, so every caller shares one log, and messages added before
 * Start sets the flag are discarded.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/**
* デバッグ中、画面にデバッグ用ログを表示するためのクラス
* シーン中でこのクラスをAddComponentしておく
* 画面端に最大DISP_LINE行表示する。
* 各行はMAX_LINE_LENGTH文字で折り返す
*/
public class DebugConsole : MonoBehaviour {
	private const int MAX_LINE_LENGTH = 160;	// 改行なしの1行の最大文字数
	private const int DISP_LINE = 20;		// 表示する行
	private GUIText gui_text = null;

	static bool is_debug = false;

	static List< string > msg_list = new List<string>();

	// Use this for initialization
	void Start () {
		is_debug = UnityEngine.Debug.isDebugBuild; 
		GameObject consoleObject = GameObject.Find("DebugConsole");
		if (consoleObject != null) {
			gui_text = consoleObject.GetComponent<GUIText>();
			if (is_debug == false)
				gui_text.text = string.Empty;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(is_debug == false)
			return;
		if (gui_text != null && msg_list.Count > 0)
		{
			gui_text.text = null;
			for (int i = 0; i < msg_list.Count; ++i) {
				gui_text.text += msg_list[i] + "\n";
			}
		}
	}

	/// <summary>
	/// メッセージをクリアする
	/// </summary>
	public static void ClearMessage()
	{
		msg_list.Clear();
	}

	/// <summary>
	/// ログにメッセージを追加する
	/// </summary>
	/// <param name="msg">追加するメッセージ</param>
	public static void AddMessage(string msg)
	{
		if(is_debug == false)
			return;
		List<string> divMsgList = substringAtCount(msg, MAX_LINE_LENGTH);
		msg = string.Join("\n", divMsgList.ToArray());
		msg_list.Add(msg);
		// The limit counts messages, not wrapped lines, so one long message can still take several
		// screen lines.
		if (msg_list.Count > DISP_LINE) {
			msg_list.RemoveAt(0);
		}
	}

	/// <summary>
	/// 指定した文字数で文字列を分割
	/// </summary>
	/// <param name="source">元になる文字列</param>
	/// <param name="count">文字数</param>
	/// <returns></returns>
	private static List<string> substringAtCount(string source, int count)
	{
		List<string> lst = new List<string>();
		// Example: a 350-character message with count 160 gives ceiling(2.19) = 3 chunks of 160,
		// 160 and 30 characters.
		double divCount = System.Math.Ceiling((double)source.Length / (double)count);
		
		//count文字区切りでsourceの最後まで追加
		for (int i = 0; i < divCount; i++)
		{
			int start = count * i;
			if (start >= source.Length) { break; }
			if (start + count  > source.Length) {
				lst.Add(source.Substring(start));
			} else {
				lst.Add(source.Substring(start, count));
			}
		}
		
		return lst;
	}
}
