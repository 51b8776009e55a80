/*
 * Represents one mission from m_mission and decides whether it is available to the current player.
 * Columns are copied into same-named private fields by reflection. LoadSQLData then checks Period
 * and, only when it holds, queues the mission's id and ship plan id for loading in related master
 * lists. Period combines the loaded scene name, the mission's weekday, an id ceiling and the
 * player's progress in UserDataManager, so its answer depends on when it is read. Other properties
 * build image URLs from the stage type and banner names, and look up the matching campaign,
 * condition and area rows on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class MMission : BaseMasterModel
{
	#region ID・変数宣言
	public static readonly string TABLE_NAME    = "m_mission";
	public static readonly string PRIMARY_KEY   = "id";
	public static readonly string SELECT_COLUMN = "id,space_id,type,mission_no,name,description,story_view_flag,kind,ship_plan_id,unlock_id,week,loop_flag,sequence,explanation_image,banner_image,flag_pos_x,flag_pos_y";
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

    public enum ENUM_MISSION_TYPE : int
    {
        TUTORIAL    = 1,        // チュートリアル
        NORMAL      = 2,        // 通常クエスト
        WEEK        = 3,        // 曜日クエスト
        LIMITED     = 4,        // 期間限定クエスト
        EVENT       = 5         // イベントクエスト
    }
    // ミッションの種類(報酬の出し方)
    public enum MissionType : int
    {
        MISSION_TYPE_ADVENT     = 6,        // 異形化(達成報酬艦)
        MISSION_TYPE_BLUEPRINT  = 7         // 建造設計図
    }
    public enum StageType : int
    {
        STAGE_TYPE_DEBUG = 0,       // デバッグ用
        STAGE_TYPE_TUTORIAL = 1,    // チュートリアル
        STAGE_TYPE_NORMAL = 2,      // 通常クエスト
        STAGE_TYPE_WEEK = 3,        // 曜日
        STAGE_TYPE_SPECIAL = 4,     // 期間限定クエスト
        STAGE_TYPE_EVENT = 5,       // イベントクエスト
        /// <summary>
        /// IsEmergency compares this against Kind, not against Type, even though its value 1 equals
        /// STAGE_TYPE_TUTORIAL.
        /// </summary>
        STAGE_KIND_EMERGENCY = 1    // 緊急(限定)クエスト
    }

    private int id;
    private int space_id;
    private int type;
    private string mission_no;
    private string name;
    private string description;
    private int story_view_flag;
    private int kind;
    private int ship_plan_id;
    private int unlock_id;
    private int week;
    private int loop_flag;
    private int sequence;
    private string bgm;
    private string boss_bgm;
    private string explanation_image;
    private string banner_image;
    private int flag_pos_x;
    private int flag_pos_y;

    private string[] column_names = SELECT_COLUMN.Split(',');
	/// <summary>
	/// Both managers are read once when the object is constructed, and all later lookups go through
	/// these references.
	/// </summary>
	private MasterDataManager masterDataManager = MasterDataManager.Instance;
	private UserDataManager userDataManager = BaseSingleton< UserDataManager >.Instance;

    public MMission() : base() { }
    public MMission(SQLiteQuery qr) : base(qr) { }
    public MMission(Dictionary<string, object> data)
    {
        foreach (string name in column_names)
        {
            // SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
            FieldInfo field = GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            object val;
            // Unlike MItem, columns missing from data are skipped here, leaving those fields at
            // their defaults.
            if (data.TryGetValue(name, out val))
            {
                SetValueForMember(name, data[name], field);
            }
        }
    }

	#region プロパティ
	public int Id{ get {  return id; } }
	public int SpaceId{ get { return space_id; } }
	public int Type{ get {  return type; } }
	public string StageNo{ get {  return mission_no; } }
	public string Name{ get {  return name; } }
	public string Description{ get {  return description; } }
	public int Story_View_Flag { get { return story_view_flag; } }
	public int Kind { get { return kind; } }
	public int ShipPlanId { get { return ship_plan_id; } }
	public int UnlockId { get { return unlock_id; } }
	public int Week { get { return week; } }
	public int Loop_Flag { get { return loop_flag; } }
	public int Sequence { get { return sequence; } }
	public string Bgm { get { return bgm; } }
	public string Boss_Bgm { get { return boss_bgm; } }
	public string ExplanationImage { get { return explanation_image; } }
	public string BannerImage { get { return banner_image; } }
	public int FlagPosX { get { return flag_pos_x; } }
	public int FlagPosY { get { return flag_pos_y; } }

	public MQuestStageCondition QuestStageCondition {
		get {
			return masterDataManager.MQuestStageConditionList.Get(id);
		}
	}
	public MQuestArea[] QuestAreas {
		get {
			// Scans the whole area list on each access and returns every area whose StageId equals
			// this mission's Id.
			MQuestArea[] questAreas = masterDataManager.MQuestAreaList.Data
				.Where( data => data.StageId == Id )
				.ToArray();
			return questAreas;
		}
	}
	public bool IsEmergency {
		get {
			return this.Kind == (int)StageType.STAGE_KIND_EMERGENCY;
		}
	}
	#endregion

	#region メソッド
	public override void LoadSQLData( SQLiteQuery qr ) {
        foreach (string name in column_names)
        {
            // SQLを一つ一つ展開して自クラスのフィールド名と同じであれば、初期化を行う
            FieldInfo field = GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            SetSQLData(qr, name, field);
        }

		// Related data is requested only for missions that are available at load time, so the
		// result depends on the scene and player state at that moment. ShipPlanId is queued for
		// both the ship plan piece list and the ship list.
		if ( Period ) {
			masterDataManager.MQuestAreaList.AddLoadingId(Id);
			masterDataManager.MShipPlanPieceList.AddLoadingId(ShipPlanId);
			masterDataManager.MShipList.AddLoadingId(ShipPlanId);
			masterDataManager.MQuestStageConditionList.AddLoadingId(Id);
		}
	}
	public override bool CheckId( int id ) {
		return Id == id;
	}
	/// <summary>
	/// ミッション解放済みかのチェック
	/// </summary>
	public bool Unlocked {
		get {
			// 解放条件が未設定の場合は常にtrueを返す
			if(this.UnlockId == 0) return true;

			// 親ミッションの解放状況を確認
			return this.userDataManager.UserQuestStages.ContainsKey(this.UnlockId) && this.userDataManager.UserQuestStages[this.UnlockId].IsCleared;
		}
	}

    /// <summary>
    /// ミッションが期間限定かチェック
    /// </summary>
    public bool IsCampain {
        get {
            return (MCampainMissionStage != null);
        }
    }

    public MCampaignMissionStage MCampainMissionStage {
        get {
			// Runs a fresh search each time it is read. IsCampain treats a null result as meaning
			// no campaign row points at this mission.
			return masterDataManager.MCampaignMissionStageList.Data.Find(camp => camp.StageId == this.Id);
		}
	}

    /// <summary>
    /// 期間限定ラベル名
    /// </summary>
    public string MCampainMissionStageLabel() {
        // Callers should check IsCampain first, since the campaign row is dereferenced without a
        // null test. Only the first non-zero rate in the order gold, experience, CP, ship
        // experience is shown. For example, GoldRate 0 and ExpRate 2 gives the experience label
        // with 2, and all rates 0 leave the label empty.
        string label = string.Empty;
        if (MCampainMissionStage.GoldRate != 0){
            label = "[FFFF00]GOLD" + MCampainMissionStage.GoldRate + "倍!!";
        }else if (MCampainMissionStage.ExpRate != 0){
            label = "[FFFF00]経験値" + MCampainMissionStage.ExpRate + "倍!!";
        }else if (MCampainMissionStage.CpRate != 0){
            label = "[FFFF00]CP" + MCampainMissionStage.CpRate + "倍!!";
        }else if (MCampainMissionStage.ShipExpRate != 0){
            label = "[FFFF00]船経験値" + MCampainMissionStage.ShipExpRate + "倍!!";
        }
        return label;
    }

	public bool CheckQuestStageCondition()
	{
		// 入場条件が定義されている場合は、チェックを行う
		var questStageCondition = this.QuestStageCondition;
		// A mission with no condition row goes straight to the Period check.
		if (questStageCondition != null && !questStageCondition.CheckCondition()) 
		{
			return false;
		}
		// 上記に該当しない場合は期間内であるかチェックを実施
		return Period;
	}
	#endregion

	public StageType Stage {
		get{ return (StageType)type; }
	}
	/// <summary>
	/// 期間限定クエストかどうか
	/// </summary>
	public bool IsLimitMission {
		get {
			// True for types 3 (week), 4 (special) and 5 (event), and for any larger type value.
			return Stage >= StageType.STAGE_TYPE_WEEK;
		}
	}
	
	public string StageListImageURL {
		get {
			if(!IsLimitMission)
				return null;
						
			string url = EnvironmentConfig.ImageHostURL + "/mission/";
			// Types that pass IsLimitMission but have no case here, such as values above 5, also
			// return null.
			switch (this.Stage) {
			case StageType.STAGE_TYPE_EVENT:
				url += "event/";
				break;
			case StageType.STAGE_TYPE_WEEK:
			case StageType.STAGE_TYPE_SPECIAL:
				url += "special/";
				break;
			default:
				return null;
			}
			// For example, a special mission with banner name abc yields ImageHostURL +
			// /mission/special/abc.png.
			url += this.BannerImage + ".png";
            Debug.Log("url ::: " + url);

            return url;
		}
	}	
	
	public string AreaListImageURL {
		get {
            string url = EnvironmentConfig.ImageHostURL + "/mission/";
			// IsLimitMission is not checked here, so week missions fall to the default and return
			// null. The event banner name also carries the player's current BoostRate, so the URL
			// changes with it.
			switch (this.Stage) {
			case StageType.STAGE_TYPE_SPECIAL:
				return (url + "special/" + this.ExplanationImage + ".png");
			case StageType.STAGE_TYPE_EVENT:
				return (url += "event/limited_banner_" + banner_image + "_" + userDataManager.BoostRate + ".png");
			default:
				return null;
			}
		}
	}

	public string LimitedIconURL {
		get {
			// Icon and button URLs exist only for event missions; every other type returns null.
			if(Stage == StageType.STAGE_TYPE_EVENT){
                Debug.Log("limmit icon url :: " + EnvironmentConfig.ImageHostURL + "/mission/event/limited_icon_" + banner_image + ".png");
                return EnvironmentConfig.ImageHostURL + "/mission/event/limited_icon_" + banner_image + ".png";
			}
			return null;
		}
	}
	public string LimitedButtonURL {
		get {
			if(Stage == StageType.STAGE_TYPE_EVENT){
                Debug.Log("limmit button url :: " + EnvironmentConfig.ImageHostURL + "/mission/event/limited_button_" + banner_image + ".png");
                return EnvironmentConfig.ImageHostURL + "/mission/event/limited_button_" + banner_image + ".png";
			}
			return null;
		}
	}
	/// <summary>
	/// These texture slots hold no logic and stay null until something assigns them.
	/// </summary>
	public Texture2D StageListTexture { get; set; }
	public Texture2D AreaListTexture { get; set; }
	public Texture2D LimitedIconTexture { get; set; }
	public Texture2D LimitedButtonTexture { get; set; }

    private int DayOfWeekM
    {
        get
        {
            // ToString("d") gives the enum's number, Sunday 0 through Saturday 6. Adding 1 gives 1
            // for Sunday through 7 for Saturday, the scale that Period compares with Week.
            int w = int.Parse(userDataManager.Now.DayOfWeek.ToString("d"));
            return w + 1;
            
        }
    }


	public override bool Period{
        get
        {
            // Outside any scene whose name contains Mission, every mission reports as unavailable.
            if (!TFSceneManager.loadedLevelName.Contains("Mission"))
                return false;

            //曜日チェック
            if (((int)Week != 0) && (int)DayOfWeekM != (int)Week)
                return false;

            // Any id above 7000 reports as unavailable here, regardless of the player's progress.
            if (Id > 7000)
                return false;

            // The mission is available if the player has already played it or if its parent
            // mission is cleared.
            return IsPlay || Unlocked;
        }
    }
	public bool IsPlay{get{
			// A mission with no user record counts as not played.
			return userDataManager.UserQuestStages.ContainsKey(Id) ?
				userDataManager.UserQuestStages[Id].IsPlay:false;
		}}
    #endregion
	
}
