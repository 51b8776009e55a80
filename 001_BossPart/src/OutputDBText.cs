/*
 * Exports master data tables to CSV files. On a button click, a coroutine resolves the input and
 * output folders from two labels, falling back to the folder above Application.dataPath. It loads
 * the Db.unity3d asset bundle, writes the database text asset to ConvertUnity3d.txt, opens that
 * file with SQLite and applies a key. It then dumps a fixed list of tables, one file per table,
 * waiting a frame between most tables. BeforeTableName is shared with SQLiteQueryExecute so that
 * each file gets one header line.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Text;

public class OutputDBText : MonoBehaviour
{
	public UILabel LabelOutPutFolder;
	public UILabel LabelInputFolder;

	string OutPutFolderPath = string.Empty;
	string InputFolderPath = string.Empty;

	string BeforeTableName = string.Empty;

	/// <summary>
	/// These compare against GetFieldType results and match SQLite's integer, float and text type
	/// codes; any other type, such as null, is written as an empty field.
	/// </summary>
	const int FIELD_TYPE_INTEGER = 1;
	const int FIELD_TYPE_FLOAT = 2;
	const int FIELD_TYPE_TEXT = 3;

	public bool IsOpen{ get; private set; }

	/// <summary>
	/// ボタンをクリック
	/// </summary>
	public void OnClickButton()
	{
		Debug.Log ("OnClickButton");
		InitMasterData ();
	}

	/// <summary>
	/// データのテキストファイル化
	/// </summary>
	public void InitMasterData()
	{

		IsOpen = false;
		StartCoroutine( InnerInitMasterData() );
	}

	private IEnumerator InnerInitMasterData()
	{
		// An empty label falls back to the default folder and the resolved path is shown back in
		// the label; otherwise the label text is used as the path.
		if (LabelInputFolder.text == string.Empty)
		{
			InputFolderPath = Application.dataPath + "/..";
			LabelInputFolder.text = InputFolderPath + "/";
		}
		else
		{
			InputFolderPath = LabelInputFolder.text;
		}

		if (LabelOutPutFolder.text == string.Empty)
		{
			OutPutFolderPath = Application.dataPath + "/..";
			LabelOutPutFolder.text = OutPutFolderPath + "/";
		}
		else
		{
			OutPutFolderPath = LabelOutPutFolder.text;
		}

		WWW www = new WWW("file://" + InputFolderPath + "/" + "Db.unity3d");
		yield return www;
		AssetBundle bundle = www.assetBundle;
		bundle.name = "Db.unity3d";

		// The database is extracted to a file beside the bundle because SQLiteDB.Open takes a file
		// path, not bytes.
		TextAsset ta = bundle.Load ("DB/" + AssetBundleDef.DB_FIlE_NAME) as TextAsset;
		File.WriteAllBytes (InputFolderPath + "/" + "ConvertUnity3d.txt", ta.bytes);

		SQLiteDB db = new SQLiteDB ();
		db.Open (InputFolderPath + "/" + "ConvertUnity3d.txt");

		var downloadAction = new DownLoadAction();
		string actionString = downloadAction.GoDownLoadAction();

		// The key must be applied before the first query runs.
		db.Key (actionString);

		// Cleared so that the first table writes its header even on a repeated run.
		BeforeTableName = string.Empty;
		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_ship"), "m_ship");
		// yield return 0 waits one frame, so the dump is spread over frames instead of blocking a
		// single one.
		yield return 0;
		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_char"), "m_char");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_parts"), "m_parts");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_active_skill_guild"), "m_active_skill_guild");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_active_skill_guild_level"), "m_active_skill_guild_level");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_passive_skill_guild"), "m_passive_skill_guild");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_parts_skill_condition"), "m_parts_skill_condition");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_active_skill_quest"), "m_active_skill_quest");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_passive_skill_quest"), "m_passive_skill_quest");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_quest_stage"), "m_quest_stage");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_quest_drop"), "m_quest_drop");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_quest_area"), "m_quest_area");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_campaign_mission"), "m_campaign_mission");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_campaign_mission_stage"), "m_campaign_mission_stage");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_ship_plan_piece"), "m_ship_plan_piece");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_quest_message"), "m_quest_message");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_user_lv"), "m_user_lv");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_gacha"), "m_gacha");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_banner"), "m_banner");
		yield return 0;

		SQLiteQueryExecute (new SQLiteQuery (db, "SELECT * FROM m_achievement"), "m_achievement");

		Debug.Log ("END");

		db.Close ();

		yield break;
	}

	public void SQLiteQueryExecute(SQLiteQuery sqlq, string writefilename)
	{
		// Opened with append set to false, so each run overwrites <table>.csv in UTF-8.
		var sw = new StreamWriter(OutPutFolderPath + "/" + writefilename +".csv",false,System.Text.Encoding.UTF8);

		while (sqlq.Step())
		{
			string outputString = string.Empty;

			// The header is written on the first row only. A table with no rows therefore produces
			// an empty file with no header.
			if (BeforeTableName != writefilename)
			{
				
				for (int i = 0; i < sqlq.Names.Length; ++i)
				{

					outputString += sqlq.Names [i];
					outputString += ",";
				}

				sw.WriteLine(outputString);

				BeforeTableName = writefilename;
			}

			outputString = string.Empty;
			
			// Each value is followed by a comma, so every line ends with one. For example, a row
			// of integer 5, text "abc" and a null becomes "5,abc,,".
			for (int i = 0; i < sqlq.Names.Length; ++i)
			{
				var names = sqlq.Names [i];

				//フィールドのオブジェクト型を取得（マッピングした生データベースから、フィールドのデータ型を取得するので数値あり）
				int fieldType = sqlq.GetFieldType (names);
				
				//フィールドの型に応じて取得を分岐
				if (fieldType == FIELD_TYPE_INTEGER) {
					outputString += sqlq.GetInteger (names).ToString();
					outputString += ",";
				} else if (fieldType == FIELD_TYPE_FLOAT) {
					outputString += sqlq.GetDouble (names).ToString();
					outputString += ",";
				} else if (fieldType == FIELD_TYPE_TEXT) {
					outputString += sqlq.GetString (names).ToString();
					outputString += ",";
				} else {
					outputString += ",";
				}
			}
			
			Debug.Log (string.Concat("outputString=",outputString));
			
			sw.WriteLine(outputString);
		}
		
		sw.Close();
		
		Debug.Log ("MasterSet END");
	}

}
