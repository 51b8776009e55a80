/*
 * Maps one row of m_potential_exp (char_rarity, potential_lv, exp) onto private fields by
 * reflection, loaded either from an SQLite query or from a dictionary keyed by column name.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

public class MPotentialExp : BaseMasterModel
{
	public static readonly string TABLE_NAME = "m_potential_exp";
	public static readonly string PRIMARY_KEY = "char_rarity";
	public static readonly string SELECT_COLUMN = "char_rarity,potential_lv,exp";
	public static readonly string QUERY = string.Format ("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	public int CharRarity { get { return this.char_rarity; } }
	public int PotentialLv { get { return this.potential_lv; } }
	public int Exp { get { return this.exp; } }

	private int char_rarity;
	private int potential_lv;
	private int exp;

	private string[] column_names = SELECT_COLUMN.Split (',');

	public MPotentialExp ()
	{
	}

	public MPotentialExp (SQLiteQuery qr) : base (qr)
	{
	}

	public MPotentialExp (Dictionary<string, object> data)
	{
		foreach (string column in this.column_names) {
			// GetField returns null when no private instance field carries the column's exact
			// name, so renaming a field cuts it off from its column.
			FieldInfo member = base.GetType ().GetField (column, BindingFlags.Instance | BindingFlags.NonPublic);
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
		// Compares char_rarity only, so rows with rarity 3 and potential_lv 1 or 2 both answer
		// true for id 3.
		return this.CharRarity == id;
	}
}
