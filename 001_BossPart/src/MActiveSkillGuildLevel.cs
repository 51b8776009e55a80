/*
 * One row per skill and level, carrying the level-up text, TP cost and maximum use count that
 * MActiveSkillGuild reads through its LevelUpText map. The columns load into same-named private
 * fields by reflection.
 */
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;


public class MActiveSkillGuildLevel : BaseMasterModel
{
	public static readonly string TABLE_NAME   = "m_active_skill_guild_level";
	public static readonly string PRIMARY_KEY  = "skill_id";
	public static readonly string SUB_PRIMARY_KEY  = "level";
	public static readonly string SELECT_COLUMN  = "skill_id,level,lv_up_text,tp,max_use_num";
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	private int           skill_id;
	private int           level;
	private string        lv_up_text;
	private int           tp;
	private int           max_use_num;

	
	public int SkillId {get{return skill_id;}}
	public int Lv {get{return level;}}
	public string LvUpText  {get{return lv_up_text;}}
	public int TP  {get{return tp;}}
	public int MaxUseNum  {get{return max_use_num;}}

	private string[] column_names = SELECT_COLUMN.Split(',');

	public MActiveSkillGuildLevel() {}
	public MActiveSkillGuildLevel(SQLiteQuery qr) : base(qr) {}
	public MActiveSkillGuildLevel(Dictionary<string, object> data)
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
	/// Matches skill_id alone and ignores level, so every level row of a skill matches the same id.
	/// That is what lets Gets(skill_id) return the whole set of levels.
	/// </summary>
	public override bool CheckId(int id)
	{
		return SkillId == id;
	}
}
