/*
 * Holds one row of the m_passive_skill_guild master table and fills its private fields by
 * reflection, either from an SQLite query through LoadSQLData or from a dictionary keyed by column
 * name. Each name in SELECT_COLUMN is matched to a private instance field with exactly the same
 * spelling, so field names and column names have to stay identical.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

public class MPassiveSkillGuild : BaseMasterModel
{
	public static readonly string TABLE_NAME = "m_passive_skill_guild";
	public static readonly string PRIMARY_KEY = "skill_id";
	public static readonly string SELECT_COLUMN = "skill_id,name,description";
	/// <summary>
	/// Static initializers run in textual order, so QUERY must stay below TABLE_NAME and
	/// SELECT_COLUMN; here it reads "SELECT skill_id,name,description FROM m_passive_skill_guild".
	/// </summary>
	public static readonly string QUERY = string.Format ("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	public int SkillId { get { return this.skill_id; } }
	public string Name { get { return this.name; } }
	public int SkillCategoryId { get { return this.skill_category_id; } }
	public int SkillRate { get { return this.skill_rate; } }
	public int SkillRate2 { get { return this.skill_rate_2; } }
	public int SkillRate3 { get { return this.skill_rate_3; } }
	public int ConditionId { get { return this.condition_id; } }
	public string Description { get { return this.description; } }


	private int skill_id;
	private string name;
	private string description;
	private int skill_category_id;
	private int skill_rate;
	private int skill_rate_2;
	private int skill_rate_3;
	private int condition_id;

	/// <summary>
	/// Split in SELECT_COLUMN order; the loops below fill only these three names, whatever other
	/// fields the class declares.
	/// </summary>
	private string[] column_names = SELECT_COLUMN.Split (',');

	public MPassiveSkillGuild ()
	{
	}

	/// <summary>
	/// C# runs field initializers before the base constructor, so column_names is already set if
	/// BaseMasterModel's constructor calls the LoadSQLData override.
	/// </summary>
	public MPassiveSkillGuild (SQLiteQuery qr) : base (qr)
	{
	}

	public MPassiveSkillGuild (Dictionary<string, object> data)
	{
		foreach (string column in this.column_names) {
			FieldInfo member = base.GetType ().GetField (column, BindingFlags.Instance | BindingFlags.NonPublic);
			// The dictionary indexer throws KeyNotFoundException when any of the three columns is
			// absent from data.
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
		return this.SkillId == id;
	}
}
