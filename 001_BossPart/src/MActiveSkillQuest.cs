/*
 * One quest skill row with name, description, maximum level and a single level-up text, loaded by
 * reflection into fields named like the columns. Here the level-up text is a plain column, so no
 * per-level table is consulted. MChar.QuestSkill looks these rows up by skill_id.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class MActiveSkillQuest : BaseMasterModel
{
	public static readonly string TABLE_NAME   = "m_active_skill_quest";
	public static readonly string PRIMARY_KEY  = "skill_id";
	public static readonly string SELECT_COLUMN  = "skill_id,name,description,grow_type,max_lv,lv_up_text";
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	private int           skill_id;
	private string        name;
	private string        description;
	private string        lv_up_text;
	private int           element;
	private int           max_lv;

	private int           grow_type;
	public int SkillId {get{return skill_id;}}
	public string Name {get{return name;}}
	public string Description  {get{return description;}}
	public string LevelUpText { get { return lv_up_text; } }
	public int Element {get{return element;}}
	public int MaxLevel {get{return max_lv;}}
	/// <summary>
	/// Looked up by grow_type on each access, so it returns whatever the growth list holds at that
	/// moment.
	/// </summary>
	public MGrow MGrow {get{return MasterDataManager.Instance.MGrowList.Get(grow_type);}}

	private string[] column_names = SELECT_COLUMN.Split(',');

	public MActiveSkillQuest() {}
	public MActiveSkillQuest(SQLiteQuery qr) : base(qr) {}
	public MActiveSkillQuest(Dictionary<string, object> data)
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

	/// <summary>
	/// Matches on skill_id, the id that MChar.LoadSQLData registers with this list.
	/// </summary>
	public override bool CheckId(int id)
	{
		return SkillId == id;
	}
}
