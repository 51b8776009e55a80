/*
 * An enemy formation of up to three enemy ids, each with its own level, plus a drop table id and a
 * drop rate. Columns load by reflection into same-named fields. Each loaded group then hands its
 * drop_id to both the quest drop list and the drop addition list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class MEnemyGroup : BaseMasterModel
{
	public static readonly string TABLE_NAME   = "m_enemy_group";
	public static readonly string PRIMARY_KEY  = "group_id";
	public static readonly string SELECT_COLUMN  = "group_id,enemy_id_1,lv_1,enemy_id_2,lv_2,enemy_id_3,lv_3,drop_id,drop_rate";
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	private int           group_id;
	private int           enemy_id_1;
	private int           lv_1;
	private int           enemy_id_2;
	private int           lv_2;
	private int           enemy_id_3;
	private int           lv_3;
	private int           drop_id;
	private int           drop_rate;

	public int GroupId{get{return group_id;}}
	public int EnemyId1 {get{return enemy_id_1;}}
	public int Lv1{get{return lv_1;}}
	public int EnemyId2{get{return enemy_id_2;}}
	public int Lv2{get{return lv_2;}}
	public int EnemyId3{get{return enemy_id_3;}}
	public int Lv3{get{return lv_3;}}
	public int DropId{get{return drop_id;}}
	public int DropRate{get{return drop_rate;}}
	private string[] column_names = SELECT_COLUMN.Split(',');

	public MEnemyGroup() {}
	public MEnemyGroup(SQLiteQuery qr) : base(qr) {}
	/// <summary>
	/// Every column must be a key in data, or the indexer throws KeyNotFoundException.
	/// </summary>
	public MEnemyGroup(Dictionary<string, object> data)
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

		// Done for every row with no check on the value, and after the loop so drop_id has been
		// read.
		MasterDataManager.Instance.MQuestDropList.AddLoadingId(drop_id);
		MasterDataManager.Instance.MQuestDropAdditionList.AddLoadingId(drop_id);
	}

	/// <summary>
	/// Matches on group_id, the primary key.
	/// </summary>
	public override bool CheckId(int id)
	{
		return GroupId == id;
	}
}
