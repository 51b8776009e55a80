/*
 * Holds one row of the m_mission_message table (stage_id, message_no, message) and loads its three
 * columns by reflection from an SQLite query or from a column-keyed dictionary.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

public class MQuestMessage : BaseMasterModel
{
	public static readonly string TABLE_NAME = "m_mission_message";
	public static readonly string PRIMARY_KEY = "stage_id";
	public static readonly string SELECT_COLUMN = "stage_id,message_no,message";
	public static readonly string QUERY = string.Format ("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	public int StageId { get { return this.stage_id; } }

	public int MessageNo { get { return this.message_no; } }

	public string Message { get { return this.message; } }

	private int stage_id;

	private int message_no;

	private string message;

	/// <summary>
	/// Each instance splits SELECT_COLUMN into the three names the loops walk, in this order.
	/// </summary>
	private string[] column_names = SELECT_COLUMN.Split (',');

	public MQuestMessage ()
	{
	}

	public MQuestMessage (SQLiteQuery qr) : base (qr)
	{
	}

	public MQuestMessage (Dictionary<string, object> data)
	{
		foreach (string column in this.column_names) {
			FieldInfo member = base.GetType ().GetField (column, BindingFlags.Instance | BindingFlags.NonPublic);
			// Throws KeyNotFoundException when data lacks stage_id, message_no or message.
			this.SetValueForMember (column, data [column], member);
		}
	}

	public override void LoadSQLData (SQLiteQuery qr)
	{
		foreach (string column in this.column_names) {
			FieldInfo member = base.GetType ().GetField (column, BindingFlags.Instance | BindingFlags.NonPublic);
			this.SetSQLData (qr, column, member);
		}
	}

	public override bool CheckId (int id)
	{
		// Compares stage_id only, so every message_no row of a stage matches the same id.
		return this.stage_id == id;
	}
}
