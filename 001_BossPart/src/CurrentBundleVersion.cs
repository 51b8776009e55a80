/*
 * Holds the build's version strings and formats them two ways: one with an optional minor part
 * appended, and a compact numeric form of the editable appVersion for server calls.
 */
using UnityEngine;
using System;


public class CurrentBundleVersion {
	public static readonly string bundleIdentifier = "jp.sydabex.ep.skyforce.dev";
	public static readonly string unityVersion = "4.3";
	public static readonly string version = "3.2.2";

	//バージョンに編集可能バージョンを追加
	//通常アプリからAPIに通信する際はCurrentBundleVersion.versionで構築していたが
	//version以外の変数を編集し更にAPIにメッセージを送る必要性がでてきたため
	//バージョンを編集可能にした。(version以外でAppVersionの情報が編集されないように)
	//参照先はversionの代わりのappVersionに置き換わる。
	public static string appVersion		= CurrentBundleVersion.version;
	/// <summary>
	/// NOT_SET means no minor version. GetAppVersion then returns version unchanged; otherwise, for
	/// example, minor 5 adds ".5" to the end.
	/// </summary>
	public static string strMinorVersion = "NOT_SET";

	/// <summary>
	/// AppVersionを返す
	/// マイナーバージョンが設定されていれば "." で繋いで付加する
	/// </summary>
	public static string GetAppVersion()
	{
		var retVersion = version;
		if (!strMinorVersion.Equals("NOT_SET"))
		{
			retVersion += ".";
			retVersion += strMinorVersion;
		}
		return retVersion;
	}

	/// <summary>
	/// サーバーにおくるAppVersionを返す
	/// 先頭の数値に、以降の各数値を4桁ゼロ埋めで連結したフォーマットで返す
	/// </summary>
	public static string GetAppVersionForServer()
	{
		var retVersion = string.Empty;
		
		// API コール時は CurrentBundleVersion.version を付加するように
		// 本来は、 appVersion は version と同じはず。
		string[] verAfter = appVersion.Split('.');
		if (verAfter != null)
		{
			// The first part is kept as it is, and each later numeric part is zero-padded to four
			// digits; parts that fail to parse are dropped. Example: 3.2.2 gives 3, 0002 and 0002,
			// which makes 300020002.
			retVersion = verAfter[0];
			
			for (int i = 1; i < verAfter.Length; i++)
			{
				int indexIntValue = 0;
				if(int.TryParse(verAfter[i], out indexIntValue))
				{
					retVersion += string.Format("{0:D4}", indexIntValue);
				}
			}
		}
		
		return retVersion;
	}
}
