/*
 * One potential ability row, just an id and its description text, loaded by reflection from
 * columns named like the fields. MChar resolves its four potential slots against this list by
 * potential_id.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class MCharPotential : BaseMasterModel
{
	public static readonly string TABLE_NAME   = "m_char_potential";
	public static readonly string PRIMARY_KEY  = "potential_id";
	public static readonly string SELECT_COLUMN  = "potential_id,description";
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	private int           potential_id;
	private string        description;
	public int PotentialId {get{return potential_id;}}
	public string Description  {get{return description;}}

	private string[] column_names = SELECT_COLUMN.Split(',');

	public MCharPotential() {}
	public MCharPotential(SQLiteQuery qr) : base(qr) {}
	/// <summary>
	/// Every column must be a key in data, or the indexer throws KeyNotFoundException.
	/// </summary>
	public MCharPotential(Dictionary<string, object> data)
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
	}

	public override bool CheckId(int id)
	{
		// Matches on potential_id, the same value MChar stores in potential_id_1 to
		// potential_id_4.
		return PotentialId == id;
	}
}
