/*
 * Describes one guild-side skill row and resolves its per-level data. The basic columns load by
 * reflection into same-named fields. On first use, LevelUpText gathers this skill's rows from the
 * level list and keys them by level. GetUseTP, GetLevelUpText and GetMaxUseNum each read one value
 * from that map, falling back to 0 or an empty string for a level with no row.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class MActiveSkillGuild : BaseMasterModel
{
	public static readonly string TABLE_NAME   = "m_active_skill_guild";
	public static readonly string PRIMARY_KEY  = "skill_id";
	public static readonly string SELECT_COLUMN  = "skill_id,name,description,grow_type,max_lv";
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	private int           skill_id;
	private string        name;
	private string        description;
	private int           element;
	private int           max_lv;
	private Dictionary<int, MActiveSkillGuildLevel> level_up_text;

	private int           grow_type;
	public int SkillId {get{return skill_id;}}
	public string Name {get{return name;}}
	public string Description  {get{return description;}}
	public int Element {get{return element;}}
	public int MaxLevel {get{return max_lv;}}
	/// <summary>
	/// Resolved by grow_type on every access; no reference is kept.
	/// </summary>
	public MGrow MGrow {get{return MasterDataManager.Instance.MGrowList.Get(grow_type);}}

	/// <summary>
	/// Built once and kept, so level rows added to the list after the first access are not seen. If
	/// two rows share a level, the later one in Gets order wins.
	/// </summary>
	public Dictionary<int, MActiveSkillGuildLevel> LevelUpText {
		get {
			if (level_up_text == null)
			{
				level_up_text = new Dictionary<int, MActiveSkillGuildLevel>();
				foreach (MActiveSkillGuildLevel m in MasterDataManager.Instance.MActiveSkillGuildLevelList.Gets(skill_id))
				{
					level_up_text[m.Lv] = m;
				}
			}
			return level_up_text;
		}
	}

	private string[] column_names = SELECT_COLUMN.Split(',');

	public MActiveSkillGuild() {}
	public MActiveSkillGuild(SQLiteQuery qr) : base(qr) {}
	public MActiveSkillGuild(Dictionary<string, object> data)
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
		return SkillId == id;
	}

	public int GetUseTP(int level)
	{
		// For example, with rows for levels 1 to 5, GetUseTP(6) finds no key and returns 0 instead
		// of throwing.
		if (LevelUpText.ContainsKey(level))
		{
			return LevelUpText[level].TP;
		}
		return 0;
	}

	public string GetLevelUpText(int level)
	{
		if (LevelUpText.ContainsKey(level))
		{
			return LevelUpText[level].LvUpText;
		}
		return string.Empty;
	}

	public int GetMaxUseNum(int level)
	{
		if (LevelUpText.ContainsKey(level))
		{
			return LevelUpText[level].MaxUseNum;
		}
		return 0;
	}
}
