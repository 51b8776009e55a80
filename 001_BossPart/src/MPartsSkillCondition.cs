/*
 * Describes when a part's passive skill activates, as four crew filters read from
 * m_parts_skill_condition. A filter is off when its column is 0. Otherwise it counts the crew
 * members that match and requires at least count of them. The dictionary constructor and
 * LoadSQLData both chain the filters into one Condition delegate. CheckCondition runs each filter
 * in turn and fails on the first that returns false.
 */
using System.Reflection;
using System.Collections.Generic;

public class MPartsSkillCondition : BaseMasterModel
{
    public delegate bool Condition(Dictionary<int, TUserChar> crew);

    public static readonly string TABLE_NAME = "m_parts_skill_condition";
    public static readonly string PRIMARY_KEY = "parts_id";
    public static readonly string SELECT_COLUMN = "parts_id,condition_no,element,rarity,type,char_id,count,description";
    public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

    private int parts_id;
    private int condition_no;
    private int element;
    private int rarity;
    private int type;
    private int char_id;
    private int count;
    private string description;

    /// <summary>
    /// Stays null until the dictionary constructor or LoadSQLData builds the chain, so
    /// CheckCondition needs one of them to have run first.
    /// </summary>
    private Condition condition;
    private string[] column_names = SELECT_COLUMN.Split(',');

    public MPartsSkillCondition() : base() { }
    public MPartsSkillCondition(SQLiteQuery qr) : base(qr) { }
    public MPartsSkillCondition(Dictionary<string, object> data)
    {
        foreach (string name in column_names)
        {
            // SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
            FieldInfo field = GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            SetValueForMember(name, data[name], field);
        }
        // デリゲートの初期化
        condition = CheckElement;
        condition += CheckRarity;
        condition += CheckType;
        condition += CheckCharId;
    }

    public int PartsId { get { return parts_id; } }
    public int ConditionNo { get { return condition_no; } }
    public int Element { get { return element; } }
    public int Rarity { get { return rarity; } }
    public int Type { get { return type; } }
    public int CharId { get { return char_id; } }
    public int Count { get { return count; } }
    public string Description { get { return description; } }

    public override void LoadSQLData(SQLiteQuery qr)
    {
        foreach (string name in column_names)
        {
            // SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
            FieldInfo field = GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            SetSQLData(qr, name, field);
        }
        // デリゲートの初期化
        condition = CheckElement;
        condition += CheckRarity;
        condition += CheckType;
        condition += CheckCharId;
    }
    public override bool CheckId(int id)
    {
        return PartsId == id;
    }

    /// <summary>
    /// 条件を全てチェック
    /// </summary>
    /// <param name="crew"></param>
    /// <returns></returns>
    public bool CheckCondition(Dictionary<int, TUserChar> crew)
    {
        // Invoking a multicast delegate directly returns only the last handler's result, so the
        // list is walked and each check is called separately.
        var condList = condition.GetInvocationList();
        foreach (Condition con in condList)
        {
            if (!con(crew)) return false;
        }
        return true;
    }
    /// <summary>
    /// 属性の判定
    /// </summary>
    /// <param name="crew"></param>
    /// <returns></returns>
    private bool CheckElement(Dictionary<int, TUserChar> crew)
    {
        // The local count shadows the field, and this.count is the required number. For example,
        // Element 3 and count 2 with crew elements 3, 3 and 1 gives 2 >= 2, a pass.
        if (Element == 0) return true;
        int count = 0;
        foreach (KeyValuePair<int, TUserChar> data in crew)
        {
            if (data.Value.Element == Element) count++;
        }
        return count >= this.count;
    }
    /// <summary>
    /// レアリティの判定
    /// </summary>
    /// <param name="crew"></param>
    /// <returns></returns>
    private bool CheckRarity(Dictionary<int, TUserChar> crew)
    {
        if (Rarity == 0) return true;
        int count = 0;
        foreach (KeyValuePair<int, TUserChar> data in crew)
        {
            // Rarity is a minimum rather than an exact match: Rarity 4 counts crew of rarity 4 and
            // above.
            if (data.Value.Rarity >= Rarity) count++;
        }
        return count >= this.count;
    }
    /// <summary>
    /// 船種の判定
    /// </summary>
    /// <param name="crew"></param>
    /// <returns></returns>
    private bool CheckType(Dictionary<int, TUserChar> crew)
    {
        if (Type == 0) return true;
        int count = 0;
        foreach (KeyValuePair<int, TUserChar> data in crew)
        {
            if (data.Value.CharType == Type) count++;
        }
        return count >= this.count;
    }
    /// <summary>
    /// 船IDの判定
    /// </summary>
    /// <param name="crew"></param>
    /// <returns></returns>
    private bool CheckCharId(Dictionary<int, TUserChar> crew)
    {
        if (CharId == 0) return true;
        int count = 0;
        foreach (KeyValuePair<int, TUserChar> data in crew)
        {
            if (data.Value.CharId == CharId) count++;
        }
        // An empty crew passes an active filter only if the required count is 0 or less.
        return count >= this.count;
    }
}
