/*
 * Describes a time-limited campaign with a name and start and end strings. Period is true only
 * while the current scene's name contains "Mission" and the user's current time lies inside the
 * campaign window. Once the fields are filled, LoadSQLData registers the campaign's stage rows
 * only when that holds.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class MCampaignMission : BaseMasterModel
{
	public static readonly string TABLE_NAME = "m_campaign_mission";
	public static readonly string PRIMARY_KEY = "id";
	public static readonly string SELECT_COLUMN = "id,name,start_at,end_at";
	public static readonly string QUERY = string.Format ("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	private int          id;
	private string			 name;
	private string       start_at;
	private string       end_at;
	public int Id {get{return id;}}
	public string Name {get{return name;}}
	public string StartAt {get{return start_at;}}
	public string EndAt{get{return end_at;}}
	/// <summary>
	/// Parsed again on each access; a null or unparsable string makes DateTime.Parse throw.
	/// </summary>
	public DateTime StartAtDateTime{ get { return DateTime.Parse (StartAt); } }
	public DateTime EndAtDateTime{ get { return DateTime.Parse (EndAt); } }

	private string[] column_names = SELECT_COLUMN.Split(',');

	public MCampaignMission() {}
	public MCampaignMission(SQLiteQuery qr) : base(qr) {}
	public MCampaignMission(Dictionary<string, object> data)
	{
		foreach (string col in column_names)
		{
			FieldInfo field = this.GetType().GetField(col, BindingFlags.Instance | BindingFlags.NonPublic);
			SetValueForMember(col, data[col], field);
		}
	}

	public override void LoadSQLData(SQLiteQuery qr)
	{
		foreach (string col in column_names)
		{
			FieldInfo field = this.GetType().GetField(col, BindingFlags.Instance | BindingFlags.NonPublic);
			SetSQLData(qr, col, field);
		}

		// Because Period checks the scene, rows loaded outside a mission scene never register
		// their stages.
		if (Period)
		{
			MasterDataManager.Instance.MCampaignMissionStageList.AddLoadingId(Id);
		}

	}

	public override bool CheckId(int id)
	{
		return Id == id;
	}
	//現在の範囲チェック
	public override bool Period {
		get{ 
			if (!TFSceneManager.loadedLevelName.Contains("Mission")) return false;
			// Both ends are inclusive: with a window from 10:00 to 12:00, a Now of exactly 12:00
			// still counts as in period.
			return StartAtDateTime <= UserDataManager.Instance.Now && UserDataManager.Instance.Now <= EndAtDateTime;
		}
	}
}

/* データから編集する場合はここも。
 * クラス間のつながり、masterdatamanager
 */
