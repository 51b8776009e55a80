/*
 * Holds one part row from m_parts and links it to passive skills and an activation condition held
 * in MasterDataManager. LoadSQLData fills same-named private fields by reflection, then queues the
 * part id and both skill ids for loading so the later lookups can find those rows. A part grants a
 * skill only when a skill id is positive. CheckSkillCondition then defers to the part's
 * MPartsSkillCondition row when one exists.
 */
using System.Collections.Generic;

public class MParts : BaseMasterModel
{
	public static readonly string TABLE_NAME    = "m_parts";
	public static readonly string PRIMARY_KEY   = "id";
	public static readonly string SELECT_COLUMN = "id,name,description,code,place,rarity,quest_skill_id,gvg_skill_id,gold,private_ship_id";
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	private int id;
	private string name;
	private string description;
	private string code;
	private int place;
	private int rarity;
    private MPartsSkillCondition parts_skill_condition;
    private int gold;
    private int private_ship_id;
    private int quest_skill_id;
    private int gvg_skill_id;

    private string[] column_names = SELECT_COLUMN.Split(',');

    public MParts() : base() { }
    public MParts(SQLiteQuery qr) : base(qr) { }
    public MParts(System.Collections.Generic.Dictionary<string, object> data)
    {
        foreach (string name in column_names)
        {
            // SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
			System.Reflection.FieldInfo field = GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            SetValueForMember(name, data[name], field);
        }
    }

	public int Id			{ get { return id; } }
	public string Name		{ get { return name; } }
	public string Description{ get { return description; } }
	public string Code		{ get { return code; } }
	public int Place		{ get { return place; } }
	public int Rarity		{ get { return rarity; } }
    public MPassiveSkillQuest QuestSkill
    {
        get
        {
            return HasQuestSkill ? MasterDataManager.Instance.MPassiveSkillQuestList.Get(QuestSkillId) : null;
        }
    }
    public MPassiveSkillGuild GvGSkill
    {
        get
        {
            return HasGvGSkill ? MasterDataManager.Instance.MPassiveSkillGuildList.Get(GvGSkillId) : null;
        }
    }
	public MPartsSkillCondition MPartsSkillCondition
	{
		get
		{
			// Looked up by the part's own id rather than by a separate condition id, which matches
			// the parts_id key of the condition table.
			return HasMPartsSkillCondition ? MasterDataManager.Instance.MPartsSkillConditionList.Get(Id) : null;
		}
	}
    public MPartsSkillCondition PartsSkillCondition { get { return parts_skill_condition; } }
    public int Gold { get { return gold; } }
    public int PrivateShipId { get { return private_ship_id; } }
    public int QuestSkillId { get { return quest_skill_id; } }
    public int GvGSkillId { get { return gvg_skill_id; } }
    public string PlaceName
    {
        get
        {
            string result = string.Empty;
            // Integer division selects the slot from the hundreds digit: place 250 gives 2, which
            // is TOP. Places below 100 or from 700 upwards fall through and give an empty string.
            switch (place / 100)
            {
                case 1:
                    result = "HEADパーツ";
                    break;
                case 2:
                    result = "TOPパーツ";
                    break;
                case 3:
                    result = "BOTTOMパーツ";
                    break;
                case 4:
                    result = "TAILパーツ";
                    break;
                case 5:
                    result = "SIDEパーツ";
                    break;
                case 6:
                    result = "INNERパーツ";
                    break;
            }
            return result;
        }
    }

	public override void LoadSQLData(SQLiteQuery qr)
	{
		foreach (string name in column_names)
		{
			// SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
			System.Reflection.FieldInfo field = GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			SetSQLData(qr, name, field);
		}
		// These are queued unconditionally, so an id of 0 is queued too for a part without that
		// skill.
		MasterDataManager.Instance.MPartsSkillConditionList.AddLoadingId(Id);
		MasterDataManager.Instance.MPassiveSkillQuestList.AddLoadingId(QuestSkillId);
		MasterDataManager.Instance.MPassiveSkillGuildList.AddLoadingId(GvGSkillId);
	}
	public override bool CheckId(int id)
	{
		return Id == id;
	}

    /// <summary>
    /// パッシブユニオンスキルクエスト効果を所持しているか
    /// </summary>
    public bool HasQuestSkill
    {
        get { return QuestSkillId > 0; }
    }
    /// <summary>
    /// パッシブユニオンスキルGvG効果を所持しているか
    /// </summary>
    public bool HasGvGSkill
    {
        get { return GvGSkillId > 0; }
    }

    /// <summary>
    /// マスターデータ保持
    /// </summary>
    public bool HasMPartsSkillCondition
    {
        get 
        {
            // Checked against the loaded condition list on every read.
            return MasterDataManager.Instance.MPartsSkillConditionList.HasData(Id);
        }
    }

    /// <summary>
    /// 条件チェック
    /// </summary>
    /// <param name="crew"></param>
    /// <returns></returns>
    public bool CheckSkillCondition(Dictionary<int, TUserChar> crew)
	{
        // Without a quest or GvG skill the check fails outright. A skill with no condition row
        // always passes; otherwise every sub-condition must hold for the crew.
        if (!HasQuestSkill && !HasGvGSkill) return false;
		if (!HasMPartsSkillCondition) return true;
		return MPartsSkillCondition.CheckCondition(crew);
	}
}
