/*
 * Holds one stage's display and audio settings and fills them from a parsed JSON dictionary in
 * SetInfo.
 */
using System.Collections.Generic;

//====================================================================
/// <summary>
/// ステージ情報クラス
/// </summary>
public class StageInfo {

	//ステージ情報各種
	public string name;						// ステージ名
	public string bgm;						// ステージで使うBGM
	public string boss_bgm;					// ボス戦で使うBGM
	public int background;					// バックグラウンドの番号
	public bool mighty_boss_flag;			// マイティフラグ
	public string sky_path;					// 空デカールのパス
	public string cloud_path;				// 雲デカールのパス
	public bool auto_flg { get; private set; }			// クエストスキップ可

	//==============================================
	/// <summary>
	/// 情報をセットする
	/// </summary>
	/// <param name="json"></param>
	public void SetInfo(Dictionary<string, object> json)
	{
		name				= json.GetObject<string>("name"			, false);
		int mighty_flag		= json.GetObject<int>("mighty_boss_flag", false);	// 0：常時表示	1：1度目のみ
		// Any nonzero value turns the flag on; for example, 0 gives false, while 1 or 2 gives
		// true.
		mighty_boss_flag	= mighty_flag == 0 ? false : true;

		bgm					= json.GetObject<string>("bgm"			, false);
		boss_bgm			= json.GetObject<string>("boss_bgm"		, false);
		background			= json.GetObject<int>("background"		, false);

		sky_path			= json.GetObject<string>("sky_path"		, false);
		cloud_path			= json.GetObject<string>("cloud_path"	, false);
		// auto_flg is optional: a missing key gives false, and only the exact value 1 gives true,
		// so 2 also means false.
		if (json.ContainsKey("auto_flg")) {
			auto_flg = json.GetObject<int>("auto_flg", false) == 1? true : false;
		} else {
			auto_flg = false;
		}
	}
}
