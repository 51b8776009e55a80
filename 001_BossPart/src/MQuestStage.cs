/*
 * Holds one row of the quest stage master table and decides whether the stage is open now. Fields
 * are filled by reflection from a SQLite query through LoadSQLData or from a dictionary, by
 * matching each selected column to a private field of the same name. Period combines the scene
 * name, the weekday, the start/end window, an id limit and the player's play or clear records from
 * UserDataManager. LoadSQLData evaluates Period right after filling the fields and, when it is
 * true, queues related area, ship, plan piece and condition ids on MasterDataManager. Other
 * members look up related master rows or build image URLs from the stage type and banner names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

// ステージ情報
public class MQuestStage : BaseMasterModel {
	public static readonly string TABLE_NAME = "m_quest_stage";
	public static readonly string PRIMARY_KEY = "id";
	/// <summary>
	/// Each name here must equal a private field name below, because the reflective loaders look up
	/// fields by the column name.
	/// </summary>
	public static readonly string SELECT_COLUMN =
		"id,type,stage_no,name,description,kind,ship_plan_id,unlock_id,week,sequence,start_at,end_at,explanation_image,banner_image";
		
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);
	
	private int id = default(int);
	public int Id { get { return id; } }
	
	private int type = default(int);
	public int Type { get { return type; } }
	
	private string stage_no = default(string);
	public string StageNo { get { return stage_no; } }
	
	private string name = default(string);
	public string Name { get { return name; } }
	
	private string description = default(string);
	public string Description { get { return description; } }
	
	private int kind = default(int);
	public int Kind { get { return kind; } }
	
	private int ship_plan_id = default(int);
	public int ShipPlanId { get { return ship_plan_id; } }
	
	private int unlock_id = default(int);
	public int UnlockId { get { return unlock_id; } }
	
	private int week = default(int);
	public int Week { get { return week; } }
	
	private int sequence = default(int);
	public int Sequence { get { return sequence; } }
	
	private string start_at = default(string);
	public string StartAt { get { return start_at; } }
	
	private string end_at = default(string);
	public string EndAt { get { return end_at; } }

	/// <summary>
	/// Throws if StartAt is null or not a date string; Period checks for an empty value before
	/// reading this.
	/// </summary>
	public DateTime StartAtDateTime {
		get {
			return DateTime.Parse(StartAt);
		}
	}
	
	/// <summary>
	/// C# runs field initializers before the constructor body and the base constructor, so the
	/// loaders can rely on this array being ready.
	/// </summary>
	private string[] column_names = SELECT_COLUMN.Split(',');
		
	public DateTime EndAtDateTime {
		get {
			return DateTime.Parse(EndAt);
		}
	}
	
	private string explanation_image = default(string);
	public string ExplanationImage { get { return explanation_image; } } 
    
	private string banner_image = default(string);
	public string BannerImage { get { return banner_image; } }
    
    // 条件
    public MQuestStageCondition QuestStageCondition {
        get {
			// The lookup uses this stage's id on every access; CheckQuestStageCondition treats a
			// null result as having no condition.
			return masterDataManager.MQuestStageConditionList.Get(id);
        }
    }
	
    public MQuestArea[] QuestAreas {
        get {
        	// Scans the whole area list on each read and returns a new array, which is empty when
        	// no area has this StageId.
        	MQuestArea[] areas = masterDataManager.MQuestAreaList.Data
				.Where(data => data.StageId == id).ToArray();
            return areas;
        }
    }

    public bool IsEmergency {
        get {
            return Kind == (int)StageType.STAGE_KIND_EMERGENCY;
        }
    }

	/// <summary>
	/// These are also set before the base constructor runs, so LoadSQLData can use them even when
	/// it is reached from base(qr).
	/// </summary>
	MasterDataManager masterDataManager = MasterDataManager.Instance;
	UserDataManager userDataManager = BaseSingleton<UserDataManager>.Instance;
	
	public MQuestStage() {}
	public MQuestStage(SQLiteQuery qr) : base(qr){}
	
	// ステージデータのセット
	public MQuestStage(Dictionary<string, System.Object> data){
		foreach(string column in column_names){
			FieldInfo info = GetType().GetField(column, BindingFlags.Instance | BindingFlags.NonPublic);
			// The dictionary indexer throws if a selected column is missing, so data must hold
			// every column in SELECT_COLUMN.
			SetValueForMember(column, data[column], info);
		}
	}
	
	// SQLから情報をセットする
	public override void LoadSQLData(SQLiteQuery qr) {
		foreach(string column in column_names){
			FieldInfo info = GetType().GetField(column, BindingFlags.Instance | BindingFlags.NonPublic);
			SetSQLData(qr, column, info);
		}
		
		// This must follow the field loop, because Period reads Id, Week, StartAt, EndAt and
		// UnlockId. The result also depends on the current scene and the user data at load time.
		if(Period){
			masterDataManager.MQuestAreaList.AddLoadingId(Id);
			masterDataManager.MShipPlanPieceList.AddLoadingId (ShipPlanId);
			// Both the ship list and the plan piece list are queued with ShipPlanId.
			masterDataManager.MShipList.AddLoadingId (ShipPlanId);
			masterDataManager.MQuestStageConditionList.AddLoadingId (Id);
		}
	}
	
	// IDが同じかどうか
	public override bool CheckId(int id){
		return Id == id;
	}
	
	// 開放されているかどうか
	public bool Unlocked {
		get {
			// UnlockId 0 means there is no prerequisite. Otherwise the stage with that id must
			// have a user record marked cleared.
			if(UnlockId == 0) {
				return true;
			}
			return userDataManager.UserQuestStages.ContainsKey(UnlockId)
				&& userDataManager.UserQuestStages[UnlockId].IsCleared;
		}
	}


	public bool IsCampain{
		get {
			return !(MCampainMissionStage == null);
		}

	}

	/// <summary>
	/// Returns the first campaign row whose StageId matches, or null. IsCampain is true exactly
	/// when this is non-null.
	/// </summary>
	public MCampaignMissionStage MCampainMissionStage{
		get {
			return masterDataManager.MCampaignMissionStageList.Data.Find (camp => camp.StageId == Id);
		}
	}

	public string MCampainMissionStageLabel (){


		// Requires IsCampain to be true, because the campaign row is dereferenced for each test.
		// Only the first non-zero rate is shown, in the order gold, experience, CP, ship
		// experience. For example, GoldRate 0 and ExpRate 2 give the experience label with 2. If
		// all rates are zero, the result stays empty.
		string result = string.Empty;

		if (MCampainMissionStage.GoldRate != 0) {
			result = "[FFFF00]GOLD" + MCampainMissionStage.GoldRate + "倍!!";
		}else if (MCampainMissionStage.ExpRate != 0){
			result = "[FFFF00]経験値" + MCampainMissionStage.ExpRate + "倍!!";
		}else if (MCampainMissionStage.CpRate != 0){
			result = "[FFFF00]CP" + MCampainMissionStage.CpRate + "倍!!";
		}else if(MCampainMissionStage.ShipExpRate != 0){
			result = "[FFFF00]船経験値" + MCampainMissionStage.ShipExpRate + "倍!!";
		}


		return result;
	

	
	}
		
	// 条件を満たしているかどうか
	public bool CheckQuestStageCondition()
	{
		// A stage with no condition row passes this step. A stage whose condition fails returns
		// false without evaluating Period.
		if (QuestStageCondition != null) {
			if (!QuestStageCondition.CheckCondition ()) {
				return false;
			}
		}
		
		return Period;
	}

	// ステージの種類
	public StageType Stage {
		get {
			// Enum.ToObject does not validate, so an undefined type number yields an unnamed
			// StageType that falls to the default branches below.
			return (StageType)Enum.ToObject(typeof(StageType), type);
		}
	}

	public bool IsLimitMission {
		get {
			// True for WEEK, SPECIAL and EVENT, and for any type number above 5.
			return type > (int)StageType.STAGE_TYPE_NORMAL;
		}
	}

    public string StageListImageURL {
        get{
            // For example, a SPECIAL stage with BannerImage "abc" gives the host followed by
            // /mission/special/abc.png. WEEK uses the same folder and EVENT uses event/.
            if (IsLimitMission == false){ return null;}
            string url = EnvironmentConfig.ImageHostURL + "/mission/";

            switch(Stage)
            {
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
            url += BannerImage + ".png";
			Debug.Log("url ::: " + url);
            return url;
        }
    }

    public string AreaListImageURL {
        get{
            // This does not check IsLimitMission. Only SPECIAL and EVENT give a URL here, and WEEK
            // returns null.
            string url = EnvironmentConfig.ImageHostURL + "/mission/";

            switch(Stage)
            {
                case StageType.STAGE_TYPE_SPECIAL:
                    url += "special/";
                    return url + ExplanationImage + ".png";
            	case StageType.STAGE_TYPE_EVENT:
					url += "event/";
					// The event banner name ends with the user's current BoostRate, so the URL
					// changes whenever that rate changes.
					return url + "limited_banner_" + banner_image + "_" + userDataManager.BoostRate.ToString() + ".png";
                default:
                    return null;
            }
        }
    }
    
    public string LimitedIconURL {
    	get{
            switch(Stage)
            {
            	case StageType.STAGE_TYPE_EVENT:
            		Debug.Log("limmit icon url :: " + EnvironmentConfig.ImageHostURL + "/mission/event/limited_icon_" + banner_image + ".png");
            		return EnvironmentConfig.ImageHostURL + "/mission/event/limited_icon_" + banner_image + ".png";
                default:
                    return null;
            }
    	}
    }
    
    public string LimitedButtonURL {
    	get{
            switch(Stage)
            {
            	case StageType.STAGE_TYPE_EVENT:
					Debug.Log("limmit button url :: " + EnvironmentConfig.ImageHostURL + "/mission/event/limited_button_" + banner_image + ".png");
					return EnvironmentConfig.ImageHostURL + "/mission/event/limited_button_" + banner_image + ".png";
                default:
                    return null;
            }
    	}
    }
    
    /// <summary>
    /// These textures are only stored here for callers; nothing in this class loads them.
    /// </summary>
    public Texture2D StageListTexture {
        set;
        get;
    }
    
    public Texture2D AreaListTexture {
        set;
        get;
    }
    
    public Texture2D LimitedIconTexture {
        set;
        get;
    }
    
    public Texture2D LimitedButtonTexture {
        set;
        get;
    }
	
	int DayOfWeekM {
		get {
			// DayOfWeek formatted with "d" gives its number, from Sunday 0 to Saturday 6. This
			// returns 1 for Sunday through 7 for Saturday, so a Monday gives 2.
			int result = int.Parse(userDataManager.Now.DayOfWeek.ToString("d"));
			return result + 1;
		}
	}
	
	

	public override bool Period
	{
		get {
			// Each failed check returns false at once. Outside a scene whose name contains
			// "Mission", no stage is in period.
			if(TFSceneManager.loadedLevelName.Contains("Mission") == false){
				return false;
			}
			// Week 0 allows every day. Otherwise Week must equal DayOfWeekM, so Week 2 matches
			// only Mondays.
			if (Week != 0 && DayOfWeekM != Week){
				return false;
			}

			// An empty start or end string leaves that side of the window open. Both bounds accept
			// a time equal to Now.
			if(string.IsNullOrEmpty(StartAt) == false 
				&& StartAtDateTime > userDataManager.Now)
			{
				return false;
			}
			
			if(string.IsNullOrEmpty(EndAt) == false 
				&& EndAtDateTime < userDataManager.Now)
			{
				return false;
			}
			// Stages with an Id above 7000 are never in period, whatever the user data.
			if(Id > 7000){
				return false;
			}

			if (IsPlay || Unlocked){
				Debug.Log("stage id ::::::"+ id);
			}
			// A stage that has already been played is in period even if its unlock prerequisite is
			// not cleared.
			return IsPlay || Unlocked;
		}
	}
	
	public bool IsPlay {
		get {
			if(userDataManager.UserQuestStages.ContainsKey(Id))
			{
				// A stage without a user record counts as not played.
				return userDataManager.UserQuestStages[Id].IsPlay;
			}
			return false;
		}
	}
	
	
	// 1ステージは1タイプのみ
	public enum StageType {
		STAGE_TYPE_DEBUG = 0,
		STAGE_TYPE_TUTORIAL = 1,
		STAGE_TYPE_NORMAL = 2,
		STAGE_TYPE_WEEK = 3,
		STAGE_TYPE_SPECIAL = 4,
		STAGE_TYPE_EVENT = 5,
		/// <summary>
		/// IsEmergency compares this against Kind, not Type; its value 1 is the same as
		/// STAGE_TYPE_TUTORIAL's.
		/// </summary>
		STAGE_KIND_EMERGENCY = 1, // 緊急指令
	}
}
