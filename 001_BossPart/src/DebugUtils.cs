/*
 * Logging helpers for debug builds. Each log call formats a line with the time, the kind, and the
 * caller's file and line, writes it to the Unity console, and appends it to a per-session text
 * file under the temporary cache path. The class also reports the memory use of loaded objects and
 * times intervals between laps. When the build is not a debug build, nothing is logged or printed.
 */
using UnityEngine;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;

public class DebugUtils : MonoBehaviour
{

	/// <summary>
	/// Read once, when the class is first used, and checked by every logging and printing method.
	/// </summary>
	static private bool is_debug_build = UnityEngine.Debug.isDebugBuild;
	static string first_log_time = null;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public static void Assert(bool condition, string message = null)
	{
		// assertは毎回チェックされるようになったので、不要
	}

	// ファイルにログを書き込む
	// デバイスみないな容量が少ないところでログを残すと起動時間が掛かるので
	// 必要に応じてファイルにログを残す機能とする
	static void FileLogOut(object obj){
		
		if (!is_debug_build) {
			return;
		}
		// Any I/O error is caught and ignored, so writing to the file never throws to the caller.
		try {
			// The session file name is fixed at the first write in the pattern yyyyMMdd_HHmmss, so
			// all later entries are appended to that same file.
			if (first_log_time == null) {
				int year = System.DateTime.Now.Year;
				int month= System.DateTime.Now.Month;
				int day = System.DateTime.Now.Day;
				int hour = System.DateTime.Now.Hour;
				int minute = System.DateTime.Now.Minute;
				int second = System.DateTime.Now.Second;
				
				first_log_time = string.Format ("{0:D4}",year);
				first_log_time += string.Format("{0:D2}",month);
				first_log_time += string.Format("{0:D2}",day);
				first_log_time += string.Format("_{0:D2}",hour);
				first_log_time += string.Format("{0:D2}",minute);
				first_log_time += string.Format("{0:D2}",second);
				
			}
			
			
			string base_path=string.Empty;
			base_path = Application.temporaryCachePath + "/Log";
			Directory.CreateDirectory (base_path);
			
			// The folders use the current date at each write, so once the date changes the same
			// file name starts again in a new day folder.
			string path_year = string.Format ("/{0:D4}", System.DateTime.Now.Year);			
			Directory.CreateDirectory (base_path + path_year);

			string path_month= string.Format ("/{0:D2}", System.DateTime.Now.Month);			
			Directory.CreateDirectory (base_path + path_year + path_month);

			string path_day = string.Format ("/{0:D2}", System.DateTime.Now.Day);
			Directory.CreateDirectory (base_path + path_year + path_month + path_day);


			string full_path=base_path + path_year + path_month + path_day + "/" + first_log_time + ".txt";

			// ファイル存在しなければファイルを作成、最初は必ず新規。
			StreamWriter wf;
			if (!File.Exists(full_path))
			{
				wf = File.CreateText(full_path);
			}
			else
			{
				wf = File.AppendText(full_path);
			}
			wf.WriteLine(obj);
			wf.Close();
		}catch{
		}finally {
		}
	}

	
	private static string GetLogString(object obj,string kind)
	{
		string retStr=string.Empty;
		string filename = "dummy";
		string filepath = "dummy";
		string lineno = "dummy";
		
		// Frame 0 is this method and frame 1 is the Log, LogWarning, LogError or LogString that
		// called it, so frame 2 is the caller's own code; its file name and line are read from
		// there.
		StackTrace sTrace = new StackTrace(true);
		// 下記だとUtility.Log(string abc)の場合に
		// Data.cs:L225 の様に Utility.Log の場所ではなく呼び出し側の場所が記録される
		// [0]に Utility.Log　[1]に Utility.Logのひとつ前の呼び出し側関数 [2]はさらにUtility.Logの呼び出し側関数
		filename = sTrace.GetFrame(2).GetFileName();
		filepath = Path.GetFileName(filename);
		lineno	 = sTrace.GetFrame(2).GetFileLineNumber().ToString();
		
		retStr = System.DateTime.Now + ":" +kind+ ":" + filepath + ":L" + lineno +":"+ obj; 
		
		return retStr;
	}

	/// <summary>
	/// Writes the formatted line to the file only, without the console. FileLogOut does the
	/// debug-build check.
	/// </summary>
	public static void LogString(object obj,string kind)
	{
		string retStr=GetLogString(obj,kind);		
		FileLogOut (retStr);
	}
	
	
	public static void Log(object obj)
	{
		// The console gets the raw object while the file gets the formatted line; warnings and
		// errors send the formatted line to both.
		if(is_debug_build) {
			UnityEngine.Debug.Log(obj);
			string retStr=GetLogString(obj,"L");
			FileLogOut (retStr);
		}
	}

	public static void LogWarning(object obj)
	{
		if(is_debug_build) {
			string retStr=GetLogString(obj,"W");
			UnityEngine.Debug.LogWarning(retStr);
			FileLogOut (retStr);
		}
	}

	public static void LogError(object obj)
	{
		if(is_debug_build) {
			string retStr=GetLogString(obj,"E");
			UnityEngine.Debug.LogError(retStr);
			FileLogOut (retStr);
		}
	}

	private struct ObjectData {
		public string name;
		public int size;
	}

	// need comparison
	private static int Compare (ObjectData a, ObjectData b)
	{
		// The comparison is reversed, so Sort orders objects from largest to smallest.
		if (a.size < b.size) return 1;
		if (a.size > b.size) return -1;
		return 0;
	}

	public static void PrintObjectSize (int min_size)
	{

		if(!is_debug_build) {
			return;
		}

		string retStr = string.Empty;

		// using Generic.List
		List<ObjectData> list = new List<ObjectData>();
		
		Object[] objects = Resources.FindObjectsOfTypeAll (typeof(Object));
		int total = 0;
		foreach (Object o in objects)
		{
			ObjectData data;
			data.name = o.name;
			data.size = UnityEngine.Profiler.GetRuntimeMemorySize(o);
			
			// Only objects of at least min_size are listed, but every object counts toward the
			// total.
			if (data.size >= min_size) {
				list.Add(data);
			}
			
			total += data.size;
		}
		
		// sort the list using Compare Method
		list.Sort(Compare);

		// The total is converted from bytes to MB by dividing by 1048576, and each object to KB by
		// dividing by 1024.
		retStr = string.Format ("TotalObjectSize using:{0:N}MB\n", total / 1048576.0f);

		foreach (ObjectData data in list) {
			retStr += string.Format ("object "+data.name+" using:{0:N}KB\n", data.size / 1024.0f);
		}


		Log (retStr);
	}
	
	/// <summary>
	/// Start time shared by the lap timer. StartLap sets it and each GetLap moves it forward.
	/// </summary>
	static float lap_start;
	
	public static void StartLap ()
	{
		lap_start = Time.realtimeSinceStartup;
	}
	
	public static float GetLap ()
	{
		float lap_end = Time.realtimeSinceStartup;
		float lap_time = lap_end - lap_start;
		// Each call starts a new lap, so consecutive calls measure successive intervals; the
		// result is in milliseconds.
		lap_start = lap_end;
		
		return lap_time * 1000;
	}
	
	public static bool IsDebug {
		get { return is_debug_build; }
	}
}
