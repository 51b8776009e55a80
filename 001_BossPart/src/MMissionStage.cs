/*
 * Holds one stage row from m_mission_stage and combines it with the player's progress held in
 * UserDataManager. Columns are copied into same-named private fields by reflection. LoadSQLData
 * then consults the inherited Period check and, when it holds, queues the stage's drop id in both
 * drop lists of MasterDataManager. Properties link the stage to its mission, drop additions,
 * recorded drops and battle phases, and report lock, clear and play state from UserQuestAreas.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class MMissionStage : BaseMasterModel
{
	#region ID・変数宣言	
	public static readonly string TABLE_NAME    = "m_mission_stage";
	public static readonly string PRIMARY_KEY   = "stage_id";
	public static readonly string SELECT_COLUMN = "id,space_id,mission_id,mighty_boss_flag,stage_no,name,description,unlock_id,use_ap,background,exp,ship_exp,daily_playable_count,total_playable_count,icon,icon_view_type,bgm,boss_bgm";
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);
	
    public enum ENUM_STAGE_ICONVIEW : int
    {
        NON_ICON    = 0,
        ALL_ICON    = 1,
        INFO_RANK   = 2,
        INFO        = 3,
        DROP        = 4,
        INFO_DROP   = 5
    }
    
    private int id;
	private int space_id;
	private int mission_id;
	private int mighty_boss_flag;
	private int stage_no;
	private string name;
	private string description;
	private int unlock_id;
	private int use_ap;
	private int background;
	private int exp;
	private int ship_exp;
	private int gold;
	private int cp;
	private int drop_id;
	private int daily_playable_count;
	private int total_playable_count;
	private string icon;
	private int icon_view_type;
	private string bgm;
	private string boss_bgm;

    /// <summary>
    /// Cache for QuestDropAll, null until its first read.
    /// </summary>
    private List<AreaDataModel.DropData> questDropAll;

    private string[] column_names = SELECT_COLUMN.Split(',');
	private MasterDataManager masterDataManager = MasterDataManager.Instance;
	private UserDataManager userDataManager = BaseSingleton< UserDataManager >.Instance;

    public MMissionStage() : base() { }
    public MMissionStage(SQLiteQuery qr) : base(qr) { }
    public MMissionStage(System.Collections.Generic.Dictionary<string, object> data)
    {
        foreach (string name in column_names)
        {
            // SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
            FieldInfo field = GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            object val;
            if (data.TryGetValue(name, out val))
            {
                SetValueForMember(name, data[name], field);
            }
        }
    }

    #region プロパティ
    public int Id{ get {  return id; } }
	public int Space_Id{ get {  return space_id; } }
	public int Mission_Id{ get {  return mission_id; } }
	public int Mighty_Boss_Flag{ get {  return mighty_boss_flag; } }
	public int Stage_No{ get {  return stage_no; } }
	public string Name{ get {  return name; } }
	public string Description{ get {  return description; } }
	public int UnlockId{ get {  return unlock_id; } }
	public int UseAp{ get {  return use_ap; } }
	public int Background{ get {  return background; } }
	public int Exp{ get {  return exp; } }
	public int ShipExp{ get {  return ship_exp; } }
	public int Gold{ get {  return gold; } }
	public int Cp{ get {  return cp; } }
	public int DropId{ get {  return drop_id; } }
	public int DailyPlayableCount{ get {  return daily_playable_count; } }
	public int TotalPlayableCount{ get {  return total_playable_count; } }
	public string Icon{ get {  return icon; } }
	public int IconViewType{ get {  return icon_view_type; } }
	public string Bgm{ get {  return bgm; } }
	public string Boss_Bgm{ get {  return boss_bgm; } }
	public MMission QuestStage {
		get{
			return masterDataManager.MMissionList.Get(mission_id);
		}
	}
	/// <summary>
	/// Reads the user area record for this stage id directly, so it assumes QuestAreaDatas already
	/// holds an entry for it.
	/// </summary>
	public int MaxBattlePhase { get{ return userDataManager.QuestAreaDatas[id].PhaseNo; } }
	public MQuestDropAddition[] QuestDropAddtions {
		get{
			return masterDataManager.MQuestDropAdditionList.Gets(drop_id);
		}
	}
	public List<AreaDataModel.DropData> QuestDropAll {
		get{
            // The list is filled once from the user area's QuestDrops and then reused, so drops
            // recorded later are not reflected in it.
            if (questDropAll == null)
            {
                questDropAll = new List<AreaDataModel.DropData>();
                var userArea = userDataManager.QuestAreaDatas[Id];
                questDropAll.AddRange(userArea.QuestDrops);
            }
            return questDropAll;
        }
	}
	public bool Unlocked { get {
			if(UnlockId == 0) return true;
			// UnlockId 0 means always unlocked. Otherwise the area named by UnlockId must be
			// cleared, and a missing record counts as locked.
			return userDataManager.UserQuestAreas.ContainsKey(UnlockId) && userDataManager.UserQuestAreas[UnlockId].IsClear;
		}
	}

	public bool IsClear{ get {
			return userDataManager.UserQuestAreas.ContainsKey(Id)
				&& userDataManager.UserQuestAreas[Id].IsClear;
		}
	}
	public bool IsPlay{ get {
			return userDataManager.UserQuestAreas.ContainsKey(Id) 
				? userDataManager.UserQuestAreas[Id].IsPlay: true;
			}
	}
	#endregion
	#region メソッド
	public override void LoadSQLData( SQLiteQuery qr )
    {
        foreach (string name in column_names)
        {
            // SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
            FieldInfo field = GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            SetSQLData(qr, name, field);
        }
		// The same DropId is queued for both the drop list and the drop addition list. Nothing is
		// queued when Period is false.
		if ( Period ) {
			masterDataManager.MQuestDropList.AddLoadingId(this.DropId);
			masterDataManager.MQuestDropAdditionList.AddLoadingId(this.DropId);
		}
	}
	public override bool CheckId( int id ) {
		return Id == id;
	}
	#endregion
	#endregion
}
