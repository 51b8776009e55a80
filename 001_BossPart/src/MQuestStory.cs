/*
 * Holds one line of a stage's story script: the characters on screen, the speaker and text, and
 * the fade, shake, background and sound settings. Fields are filled by reflection from a SQLite
 * query or a dictionary. As each char_id_N column is set, its value is copied into slot N-1 of a
 * four-entry array exposed through CharaTalkIdList. Static helpers build SELECT statements by id
 * or by stage, doubling single quotes in the given text.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// ステージストーリー（セリフ）情報
public class MQuestStory : BaseMasterModel {
    /// <summary>
    /// Matches the four char_id columns mirrored into charatalkidList below.
    /// </summary>
    public const int CHAR_MAX_COUNT = 4;
	public static readonly string TABLE_NAME = "m_mission_story";
	public static readonly string PRIMARY_KEY = "id";
	public static readonly string SELECT_COLUMN =
		"id,stage_id,story_type,scene_no,char_id_1,char_id_2,char_id_3,char_id_4,cutin_object_category,cutin_object_id,talk_char_id,talk_text,filter_color,fade_id,fade_color,shake_id,background,bgm,se";
		
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);
	
	private int id = default(int);
	public int Id { get { return id; } }
	
	private int stage_id = default(int);
	public int Stage_Id { get { return stage_id; } }
	
	private int story_type = default(int);
	public int Story_Type { get { return story_type; } }

	private int scene_no = default(int);
	public int Scene_No { get { return scene_no; } }

	private int char_id_1 = default(int);
	public int Char_Id_1 { get { return char_id_1; } }

	private int char_id_2 = default(int);
	public int Char_Id_2 { get { return char_id_2; } }

	private int char_id_3 = default(int);
	public int Char_Id_3 { get { return char_id_3; } }

	private int char_id_4 = default(int);
	public int Char_Id_4 { get { return char_id_4; } }

	private int cutin_object_category = default(int);
	public int Cutin_Object_Category { get { return cutin_object_category; } }

	private int cutin_object_id = default(int);
	public int Cutin_Object_Id { get { return cutin_object_id; } }

	private int talk_char_id = default(int);
	public int Talk_Char_Id { get { return talk_char_id; } }

	private string talk_text = default(string);
	public string Talk_Text { get { return talk_text; } }

	private string filter_color = default(string);
	public string Filter_Color { get { return filter_color; } }

	private int fade_id = default(int);
	public int Fade_Id { get { return fade_id; } }

	private string fade_color = default(string);
	public string Fade_Color { get { return fade_color; } }

	private int shake_id = default(int);
	public int Shake_Id { get { return shake_id; } }

	private string background = default(string);
	public string Background { get { return background; } }

	private string bgm = default(string);
	public string Bgm { get { return bgm; } }

	private string se = default(string);
	public string SE { get { return se; } }

	private string[] column_names = SELECT_COLUMN.Split(',');

	// プレイヤー以外のキャラ表示用セリフ列作成用
	private int[] charatalkidList = new int[CHAR_MAX_COUNT];

	static Dictionary<string, int> curTainXNameToIndex;

	static Dictionary<string, int> curTainNone;

	public MQuestStory() {
	}
	// プライマリーキーからレコードを見つける
	public MQuestStory(SQLiteQuery qr) : base(qr) {}

	// データからセット
	public MQuestStory(Dictionary<string, System.Object> data){
		foreach(string column in column_names){
			FieldInfo info = GetType().GetField(column, BindingFlags.Instance | BindingFlags.NonPublic);
			object value;
			// Columns missing from data are skipped and keep their defaults, whereas the other
			// master models index data directly and would throw.
			if (data.TryGetValue(column, out value)) {
				SetValueForMember(column, data[column], info);
				// The switch runs after the field is set, so the copy picks up the new value.
				switch(column){
                case "char_id_1":
                    charatalkidList[0] = char_id_1;
                    break;
                case "char_id_2":
                    charatalkidList[1] = char_id_2;
                    break;
                case "char_id_3":
                    charatalkidList[2] = char_id_3;
                    break;
                case "char_id_4":
                    charatalkidList[3] = char_id_4;
                    break;
				case "id":
					break;
				default:
					break;
				}
			}
		}
	}
	
	
	// SQL用クエリ
	public static string SelectQuery(string story_id)
	{
		// The id is embedded as a quoted literal; for example, O'Neil becomes 'O''Neil'.
		return string.Format(QUERY + " WHERE id='{0}'", EscapeQuoted(story_id));
	}
	public static string SelectQueryByStageId(string stage_id) {
		string newQuery = string.Format(
			QUERY + " WHERE stage_id='{0}' AND story_type=3", EscapeQuoted(stage_id));
		return newQuery;
	}

	// クエリ内の文字列リテラル用にエスケープ
	private static string EscapeQuoted(string text) {
		// Doubling each single quote keeps it inside the SQL string literal. Null is returned
		// unchanged.
		return text == null ? text : text.Replace("'", "''");
	}


	// SQLからデータを登録
	public override void LoadSQLData(SQLiteQuery qr) {
		foreach(string column in column_names){
			FieldInfo info = GetType().GetField(column, BindingFlags.Instance | BindingFlags.NonPublic);
			SetSQLData(qr, column, info);

			// This is the same mirroring as in the dictionary constructor. Every selected column
			// is loaded here, so all four slots are set.
			switch(column){
                case "char_id_1":
                    charatalkidList[0] = char_id_1;
                    break;
                case "char_id_2":
                    charatalkidList[1] = char_id_2;
                    break;
                case "char_id_3":
                    charatalkidList[2] = char_id_3;
                    break;
                case "char_id_4":
                    charatalkidList[3] = char_id_4;
                    break;
				case "id":
					break;
				default:
					break;
			}
			
		}
	}
	
	// IDが一致したらtrue
	public override bool CheckId(int id){
		return Id == id;
	}

	public int[] CharaTalkIdList {

		// Returns the array itself, so changes made by a caller alter this record's values.
		get { return charatalkidList; }
	}
}
