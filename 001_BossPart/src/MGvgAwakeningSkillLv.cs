/*
 * Holds one row of the per-level skill table, keyed by skill_id plus skill_lv. It is filled by
 * reflection from a SQLite row or from a dictionary whose keys must cover every name in
 * SELECT_COLUMN. MGvgAwakeningSkill fetches these rows by skill id and indexes them by SkillLv.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

public class MGvgAwakeningSkillLv : BaseMasterModel
{
    public static readonly string TABLE_NAME = "m_gvg_awakeing_skill_lv";
    public static readonly string PRIMARY_KEY = "skill_id";
    public static readonly string SUB_PRIMARY_KEY = "skill_lv";
    public static readonly string SELECT_COLUMN = "skill_id,skill_lv,execute_time,effected_time,lv_up_text";
    public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

    private int skill_id;
    private int skill_lv;
    private int execute_time;
    private int effected_time;
    private string lv_up_text;

    /// <summary>
    /// Each name here must equal a private field name for the reflection lookup to find it.
    /// </summary>
    private string[] column_names = SELECT_COLUMN.Split(',');

    public MGvgAwakeningSkillLv() : base() { }
    public MGvgAwakeningSkillLv(SQLiteQuery qr) : base(qr) { }
    public MGvgAwakeningSkillLv(Dictionary<string, object> data)
    {
        foreach (string name in column_names)
        {
            // SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
            FieldInfo field = GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            SetValueForMember(name, data[name], field);
        }
    }
    public int SkillId { get { return skill_id; } }
    public int SkillLv { get { return skill_lv; } }
    public int ExecuteTime { get { return execute_time; } }
    public int EffectedTime { get { return effected_time; } }
    public string LvUpText { get { return lv_up_text; } }

    public override void LoadSQLData(SQLiteQuery qr)
    {
        foreach (string name in column_names)
        {
            // SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
            FieldInfo field = GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            SetSQLData(qr, name, field);
        }
    }
    /// <summary>
    /// Only skill_id is compared, so every level row of one skill matches the same id. The level
    /// plays no part in the check.
    /// </summary>
    public override bool CheckId(int id)
    {
        return SkillId == id;
    }
}
