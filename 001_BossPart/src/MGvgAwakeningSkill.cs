/*
 * Holds one row of the m_gvg_awakeing_skill master table together with that skill's per-level
 * data. Fields are filled by reflection: each name in SELECT_COLUMN is matched to the private
 * field of the same name, either from a SQLite row in LoadSQLData or from a column-to-value
 * dictionary. On first access, the level rows are fetched from MasterDataManager's
 * MGvgAwakeningSkillLv list by skill_id and cached by level. The three Get methods read that cache
 * and return 0 or an empty string for a level it lacks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

public class MGvgAwakeningSkill : BaseMasterModel
{
    public static readonly string TABLE_NAME    = "m_gvg_awakeing_skill";
    public static readonly string PRIMARY_KEY   = "skill_id";
    public static readonly string SELECT_COLUMN = "skill_id,name,description,max_lv,icon_id";
    public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

    private int skill_id;
    private string name;
    private string description;
    private int max_lv;
    private int icon_id;

    public Dictionary<int, MGvgAwakeningSkillLv> gvgAwakeningSkillLvList;
    /// <summary>
    /// This is split once per instance before any constructor body runs, so both loading paths can
    /// use it. The private field names must equal these column names exactly for the reflection
    /// lookup to find them.
    /// </summary>
    private string[] column_names = SELECT_COLUMN.Split(',');

    public MGvgAwakeningSkill() : base() { }
    public MGvgAwakeningSkill(SQLiteQuery qr) : base(qr) { }
    public MGvgAwakeningSkill(Dictionary<string, object> data)
    {
        // The dictionary indexer is used here, so every column in SELECT_COLUMN must be a key in
        // data, or a KeyNotFoundException is thrown.
        foreach (string name in column_names)
        {
            // SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
            FieldInfo field = GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            SetValueForMember(name, data[name], field);
        }
    }

    public int SkillId { get { return skill_id; } }
    public string Name { get { return name; } }
    public string Description { get { return description; } }
    public int MaxLv { get { return max_lv; } }
    public int IconID { get { return icon_id; } }

    public Dictionary<int, MGvgAwakeningSkillLv> GvgAwakeningSkillLvList
    {
        get
        {
            // The cache is built only once. Rows added to the master list afterwards are not
            // picked up by this instance.
            if (gvgAwakeningSkillLvList == null)
            {
                // キャッシュ化
                gvgAwakeningSkillLvList = new Dictionary<int, MGvgAwakeningSkillLv>();
                foreach (MGvgAwakeningSkillLv mGvgAwakeningSkillLv in MasterDataManager.Instance.MGvgAwakeningSkillLvList.Gets(skill_id))
                {
                    // Rows are keyed by SkillLv, so if two rows share a level, the later one
                    // overwrites the earlier.
                    gvgAwakeningSkillLvList[mGvgAwakeningSkillLv.SkillLv] = mGvgAwakeningSkillLv;
                }
            }
            return gvgAwakeningSkillLvList;
        }
    }

    public override void LoadSQLData(SQLiteQuery qr)
    {
        foreach (string name in column_names)
        {
            // SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
            FieldInfo field = GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            SetSQLData(qr, name, field);
        }
    }
    public override bool CheckId(int id)
    {
        return SkillId == id;
    }

    #region スキル特有の処理
    /// <summary>
    /// For example, with rows for levels 1 and 2 only, GetExecuteTime(3) returns 0 rather than
    /// throwing.
    /// </summary>
    public int GetExecuteTime(int lv)
    {
        if (GvgAwakeningSkillLvList.ContainsKey(lv))
            return GvgAwakeningSkillLvList[lv].ExecuteTime;
        return 0;
    }
    public int GetEffectedTime(int lv)
    {
        if (GvgAwakeningSkillLvList.ContainsKey(lv))
            return GvgAwakeningSkillLvList[lv].EffectedTime;
        return 0;
    }
    public string GetLevelUpText(int level)
    {
        if (GvgAwakeningSkillLvList.ContainsKey(level))
            return GvgAwakeningSkillLvList[level].LvUpText;
        return string.Empty;
    }
    #endregion
}
