/*
 * Holds one row of the m_passive_skill_quest master table, loading it by reflection from an SQLite
 * query or from a column-keyed dictionary. Each SELECT_COLUMN name must match a private instance
 * field of identical spelling for its value to be stored.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

public class MPassiveSkillQuest : BaseMasterModel
{
	public static readonly string TABLE_NAME = "m_passive_skill_quest";
	public static readonly string PRIMARY_KEY = "skill_id";
	public static readonly string SELECT_COLUMN = "skill_id,name,description";
	/// <summary>
	/// Built from the two fields above, which static initialization sets first because they are
	/// declared earlier; the result is "SELECT skill_id,name,description FROM
	/// m_passive_skill_quest".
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

	private string[] column_names = SELECT_COLUMN.Split (',');

	public MPassiveSkillQuest ()
	{
	}

	/// <summary>
	/// column_names comes from a field initializer, which C# runs before this base call, so it is
	/// ready should the base constructor load data through the override.
	/// </summary>
	public MPassiveSkillQuest (SQLiteQuery qr) : base (qr)
	{
	}

	public MPassiveSkillQuest (Dictionary<string, object> data)
	{
		foreach (string column in this.column_names) {
			FieldInfo member = base.GetType ().GetField (column, BindingFlags.Instance | BindingFlags.NonPublic);
			// Throws KeyNotFoundException if data lacks skill_id, name or description.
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
		// Matches on skill_id alone.
		return this.SkillId == id;
	}

}
