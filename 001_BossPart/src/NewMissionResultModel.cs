/*
 * Converts one decoded mission-result response, held as nested Dictionary<string, object> values
 * with List<object> arrays, into the typed classes nested here. SetData is the only entry point.
 * It first replaces MissionResultDataList with a fresh MissionResult, copies a few top-level keys
 * into the outer properties, then turns the "result" object into a ResultDetail and the
 * "shipResult" object into a ShipResultDetail. The private SetReword helper serves both reward
 * lists and appends to ResultDetailData.FirstRewardData, so that list must exist before it runs.
 * Most reads are guarded by ContainsKey, so absent keys leave the C# defaults of 0, false or null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One instance carries both the parsed result and the parsing code. SetData rebuilds
/// MissionResultDataList on each call, while several outer properties keep their last values when a
/// later response leaves out their keys, so a reused instance can mix values from two responses.
/// </summary>
public class NewMissionResultModel
{
	//ＤＢのカラム等を参照
	public class Requirement_Drop_Condition
	{
		/// <summary>
		/// Each property is copied from the matching lower-case key (name, description, rank,
		/// item_type, item_id, requirement, clear_flag) of one entry in the top-level
		/// requirement_drop list. Clear_Flag is set only when the entry has a clear_flag key, so an
		/// entry without that key also reads 0 here but is not counted in NotClearDropConditionCnt.
		/// </summary>
		public string Name { get; set; }
		public string Description { get; set; }
		public int Rank { get; set; }
		public int Item_Type { get; set; }
		public int Item_Id { get; set; }
		public string Requirement { get; set; }
		public int Clear_Flag { get; set; }
	}

	//ＤＢのカラム等を参照
	public NewMissionResultModel()
	{
	}

	//ステータス
	public int status { get; set; }
	//現在のＡＰ
	public int user_current_ap { get; set; }
	//任務の挑戦回数制限
	public bool can_retry { get; set; }
	// 撃破ストーリー用遷移URL
	public string next_url { get; set; }
	//ひとつ前に進んだストーリーのID
    public string story_id { get; set; }
	// レベルアップフラグ
	public int is_ltv_level_up { get; set; }
	//ＬＴＶの遷移先のURL
	public string result_next_url { get; set; }

	/// <summary>
	/// Number of requirement_drop entries whose clear_flag key is present and equal to 0. SetData
	/// only ever increments it, starting from the field default of 0. For example, three entries
	/// with clear_flag 0, 1 and 0 add 2, and an entry with no clear_flag key adds nothing.
	/// </summary>
	public int NotClearDropConditionCnt;

	/// <summary>
	/// Built only when the top-level requirement_drop key is present with a non-null value;
	/// otherwise it keeps whatever it held before (null on a new instance). Entries keep the
	/// response order, one per list element.
	/// </summary>
	public List<Requirement_Drop_Condition> Requirement_Drop_Condition_List;

	public class GiftParts{
		public GiftParts(){

		}
	}

	public class PlanPiece{
		public int id;
		public int count;

		public PlanPiece(){

		}
	}

	/// <summary>
	/// Per-drop item details copied from the info object of a regularDropList entry. SetData fills
	/// every field except PieceDataList. When an entry has no info key, the Drops still receives a
	/// DropInfo, and all of its fields hold their defaults.
	/// </summary>
	public class DropInfo
	{
		public string description;
		public int id;
		public string name;
		public int type;
		public string updated_at;
		public int value;
		public int count;
		public int gold;
		public int cp;
		public List<PlanPiece> PieceDataList;
	}

	/// <summary>
	/// One element of result.regularDropList. Its ten scalar fields are read without ContainsKey
	/// checks. DropInfoData is always a new object, filled only when the entry carries info.
	/// </summary>
	public class Drops
	{
		public int drop_category;
		public int drop_cnt;
		public int drop_id;
		public int drop_no;
		public int group_id;
		public DropInfo DropInfoData;
		public int is_regular;
		public int item_id;
		public int rank;
		public int rate;
		public string updated_at;
	}

	/// <summary>
	/// Filled from the reward object nested inside result.shipPlanReward and stored as
	/// ShipPlanReward.compReward. Each of its eleven fields is read only if its key is present, so
	/// a partial reward object leaves the rest at 0 or null.
	/// </summary>
	public class Reward
	{
		public string code;
		public string description;
		public int gold;
		public int gvg_skill_id;
		public int id;
		public string name;
		public int place;
		public int private_ship_id;
		public int quest_skill_id;
		public int rarity;
		public string updated_at;
	}

	/// <summary>
	/// Parsed from result.shipPlanReward only when that value is present, non-null and not a
	/// List&lt;object&gt;. Each field is guarded by ContainsKey, so absent keys leave 0 or null.
	/// </summary>
	public class ShipPlanReward
	{
		public int category;
		public int count;
		public int id;
		public int is_first;
		public int item_id;
		public int plan_id;
		public int rate;
		public int total_rate;
		public string updated_at;
		/// <summary>
		/// Set only when the shipPlanReward object has a reward key; otherwise it stays null, so
		/// readers must check it before use.
		/// </summary>
		public Reward compReward;
	}

	/// <summary>
	/// One requirement drop from result.requirementDropList. The same ten keys are read without
	/// ContainsKey checks, whether the response sends a list of such objects or a single object.
	/// </summary>
	public class RequirementDrops
	{
		public int condition;
		public string description;
		public int drop_category;
		public int drop_no;
		public int is_requirement;
		public int item_id;
		public int repeat_type;
		public int stage_id;
		public int type;
		public int value;
	}

	/// <summary>
	/// Created only when result.lvUpResult is a dictionary that contains isLevelUp. maxAp and nowAp
	/// are filled only when isLevelUp is true and a status dictionary carries max_ap or now_ap;
	/// otherwise they remain 0 even though the object exists.
	/// </summary>
	public class LvUpResult
	{
		/// <summary>
		/// Copied from lvUpResult.isLevelUp. When it is false, the status block is not read at all.
		/// </summary>
		public bool isLevelUp;
		public int maxAp;
		public int nowAp;
	}

	/// <summary>
	/// Snapshot of the player record, used twice: BeforeUserData from result.beforeUser and
	/// AfterUserData from result.afterUser, through the same key-by-key copy. Every field is
	/// guarded by ContainsKey, so when comparing the two snapshots field by field, allow for an
	/// absent key reading as 0 or null on one side.
	/// </summary>
	public class UserInfo
	{
		public string auth_id;
		public int come_back_count;
		public string comment;
		public int cost;
		public int cp;
		public string created_at;
		public int crystal;
		public int crystal_charge;//充電済み
		public int crystal_free;//フリー
		public int currentTotalExp;
		public string deleted_at;
		public string device_token;
		public int device_type;
		public int emblem;
		public int exp;
		public int gacha_p;
		public float gaugeExp;
		public int gold;
		public string huid;
		public int id;
		public int invalid_flag;
		public int is_adult;
		public string last_login;
		public int leader_char_id;
		public int lv;
		public int max_ap;
		public int max_friend;
		public int max_parts_count;
		public string name;
		public int nextRestExp;
		public int nextTotalExp;
		public string password;
		public int same_parts_make_count;
		public int trophy_id;
		public string updated_at;
		public int user_id;
	}

	/// <summary>
	/// Built only when result.rewardShip is present, non-null and has plan_id. id takes the plan_id
	/// value, and name comes from the master-data lookup for that id rather than from the response.
	/// </summary>
	public class ShipReward
	{
		public int id;
		public int item_id;
		public string name;
	}

	/// <summary>
	/// Details of one reward entry, filled by SetReword from the entry's info object. Each numeric
	/// and text field is copied only when its key is present. gained is set by the caller before
	/// SetReword runs, and cnt receives the response key count.
	/// </summary>
	public class FirstRewardInfo
	{
		public int char_type;
		public int cost;
		public int cp;
		public string description;
		public string display_from;
		public int element;
		public int emblem;
		public int group;
		public int grow_type;
		public int gvg_regular_skill_id;
		public int gvg_regular_skill_id_open_limit_break_count;
		public int gvg_support_skill_id;
		public int gvg_support_skill_id_open_limit_break_count;
		public int id;
		public int interval_time;
		public int limit_break_count;
		public int max_attack;
		public int max_hp;
		public string message;
		public int min_attack;
		public int min_hp;
		public string name;
		/// <summary>
		/// Set by SetData, not by SetReword, to a fixed label that tells first_reward entries apart
		/// from quest_reward entries. Both labels start with the same bracketed prefix, which is
		/// kept as is.
		/// </summary>
		public string gained;
		public int cnt;
		public int quest_skill_id;
		public int quest_skill_id_open_limit_break_count;
		public int rarity;
		public int ship_skill_p;
		public int updated_at;
	}

	/// <summary>
	/// One entry of FirstRewardData. category comes straight from the list element.
	/// FirstRewardDetail is created by the caller and filled from the element's info object.
	/// </summary>
	public class FirstReward
	{
		public int category;
		public FirstRewardInfo FirstRewardDetail;
	}


	public class QuestReward
	{
		public QuestReward(){

		}
	}

	/// <summary>
	/// Parsed from result.stageClear only when that value is not a List&lt;object&gt;. With a list,
	/// StageClearData stays null; otherwise each field is copied only when present.
	/// </summary>
	public class StageClear
	{
		public int stage_id;
		public int score;
		public int high_score;
		public bool is_highscore;
		public int clear_flag;
		public int cleared_count;
		public string one_before_updated_at;
		public string updated_at;
	}

	/// <summary>
	/// Parsed from result.stageInfo under the same rule as StageClear: a List&lt;object&gt; value
	/// is skipped and StageInfoData stays null, and otherwise each field is copied only if present.
	/// </summary>
	public class StageInfo
	{
		public int id;
		public int space_id;
		public int mission_id;
		public int mighty_boss_flag;
		public int stage_no;
		public string name;
		public string description;
		public int unlock_id;
		public int use_ap;
		public int background;
		public int exp;
		public int ship_exp;
		public int daily_playable_count;
		public int total_playable_count;
		public int icon;
		public int icon_view_type;
		public string bgm;
		public string boss_bgm;
		public string sky_path;
		public string cloud_path;
		public string updated_at;
	}

	/// <summary>
	/// Parsed from result.missionInfo with a ContainsKey guard on every field. mission_no is kept
	/// as a string, while the other identifiers are ints.
	/// </summary>
	public class MissionInfo
	{
		public int id;
		public int space_id;
		public int type;
		public string mission_no;
		public string name;
		public string description;
		public int story_view_flag;
		public int kind;
		public int ship_plan_id;
		public int unlock_id;
		public int week;
		public int loop_flag;
		public int sequence;
		public int explanation_image;
		public int banner_image;
		public int flag_pos_x;
		public int flag_pos_y;
		public string start_at;
		public string end_at;
		public string updated_at;
	}

	/// <summary>
	/// Parsed from result.spaceInfo only when that value is a non-null Dictionary&lt;string,
	/// object&gt;. Any other value type leaves SpaceInfoData null.
	/// </summary>
	public class SpaceInfo
	{
		public int id;
		public int space_no;
		public string name;
		public string description;
		public int unlock_id;
		public string start_at;
		public string end_at;
		public string updated_at;
	}

	/// <summary>
	/// One piece entry of a ShipPlan, read from the piece object under one of the keys "1" to "6".
	/// All six fields are read without ContainsKey checks.
	/// </summary>
	public class PlanPieceDetail
	{
		public int count;
		public int id;
		public string name;
		public int piece_no;
		public int plan_id;
		public string updated_at;
	}

	/// <summary>
	/// Parsed from result.ship_plan. The scalar fields are read without ContainsKey checks, and
	/// piece is filled by a fixed six-step loop.
	/// </summary>
	public class ShipPlan
	{
		public int bonus_attack_correction;
		public int bonus_hp_correction;
		public string code;
		public string description;
		public string display_from;
		public int get_condition_id;
		public int get_condition_type;
		public int grow_type;
		public int gvg_skill_id;
		public int id;
		public bool is_complete;
		public int max_lv;
		public string name;
		/// <summary>
		/// Keyed by the piece number as a string, "1" through "6", matching the keys in the
		/// response. The dictionary is created per instance, so the six Add calls on a new ShipPlan
		/// never meet an existing key.
		/// </summary>
		public Dictionary<string,PlanPieceDetail> piece = new Dictionary<string, PlanPieceDetail>();
	}

	/// <summary>
	/// Campaign multipliers from result.campaign, created only when that value is exactly a
	/// Dictionary&lt;string, object&gt;. The rate fields are read as float, and campaign_id and
	/// stage_id as strings.
	/// </summary>
	public class CampaignData
	{
		public string campaign_id;
		public float cp_rate;
		public int drop_category;
		public float drop_up_rate;
		public float exp_rate;
		public float gold_rate;
		public float ship_exp_rate;
		/// <summary>
		/// Read as a string, while the stage identifiers in StageInfo and StageClear are ints, so
		/// comparing them needs a conversion.
		/// </summary>
		public string stage_id;
	}

	/// <summary>
	/// Everything parsed from the top-level result object. It exists only when result was present,
	/// and each sub-object below is null unless its own key was found and passed the checks in
	/// SetData.
	/// </summary>
	public class ResultDetail
	{
		public SpaceInfo SpaceInfoData;
		public bool spaceClear;
		public MissionInfo MissionInfoData;
		public bool missionClear;
		public StageInfo StageInfoData;
		public StageClear StageClearData;
		public bool isNextNormalStage;
		/// <summary>
		/// Holds a single ShipPlanReward, not a list. SetData sets it to null before parsing, so it
		/// is null whenever shipPlanReward is absent, null or a List&lt;object&gt;.
		/// </summary>
		public ShipPlanReward shipPlanRewardDataList;
		public QuestReward QuestRewardData;
		/// <summary>
		/// Shared by two sources: entries from first_reward come first, then entries from
		/// quest_reward are appended. It is null when neither key is present with a non-null value,
		/// and an empty list when a present list had no elements.
		/// </summary>
		public List<FirstReward> FirstRewardData;
		public ShipReward ShipRewardData;
		public List<Drops> RegularDropDataList;
		public List<RequirementDrops> RequirementDropDataList;
		public List<GiftParts> GiftPartsDataList;
		/// <summary>
		/// Holds one ShipPlan, not a list. It is built only when ship_plan is present and is
		/// otherwise null.
		/// </summary>
		public ShipPlan ShipPlanDataList;
		public int baseGold;
		public int baseCp;
		public int dropGold;
		public int dropCp;
		public int enemyGold;
		public int enemyCp;
		public CampaignData campaign;
		/// <summary>
		/// Defaults to 1.0 when cpRate is missing, so once ResultDetail exists a multiplier is
		/// always set. expRate follows the same rule.
		/// </summary>
		public float cpRate;
		public float expRate;
		/// <summary>
		/// isBonusTime and startBonusTime come from integer flags through Convert.ToBoolean, so any
		/// non-zero value, such as 2, gives true.
		/// </summary>
		public bool isBonusTime;
		public bool startBonusTime;
		public string bonusEndAt;
		/// <summary>
		/// Read as an int and stored as its decimal text, e.g. 150 becomes "150"; code that
		/// computes with it must parse it back.
		/// </summary>
		public string bonusRate;
		public EventMissionData EventMission;
		public UserInfo BeforeUserData;
		public UserInfo AfterUserData;
		public int leader_char_id;
		/// <summary>
		/// True only when result.is_char_lv_max equals exactly 1. A value of 0 or 2, or a missing
		/// key, leaves it false.
		/// </summary>
		public bool can_play_voice;
		public string leader_char_name;
		public int is_open_raid;
		public LvUpResult lvUpResult;
		public bool shipPlanCompleteFlg;

	}

	/// <summary>
	/// Event data from result.eventMission. All fourteen properties are read without ContainsKey
	/// checks once the key exists.
	/// </summary>
	public class EventMissionData
	{
		public EventMissionData(){}

		public int Id{get; set;}
		public string Name{get; set;}
		public string Point_Name{get; set;}
		public string Point_Unit{get; set;}
		public string Start_At{get; set;}
		public string End_At{get; set;}
		public string Close_At{get; set;}
		/// <summary>
		/// SetData fills it from the camel-case missionPoint key through GetObject&lt;int&gt;, and
		/// the int is widened into this long.
		/// </summary>
		public long Mission_Point{get; set;}
		public string Interval{get; set;}
		public int Bonus_Rate{get; set;}
		public int Bonus_Rush_Rate{get; set;}
		public int Bonus_Time{get; set;}
		public string Icon_Img{get; set;}
		public string Banner_Img{get; set;}
	}

	/// <summary>
	/// Quest skill of a ship, filled only when the snapshot's quest_skill value is a non-null
	/// Dictionary&lt;string, object&gt;. Otherwise the ShipData.quest_skill field stays null.
	/// </summary>
	public class ShipQuestSkill
	{
		public int action_type;
		public int condition_id;
		public int condition_value;
		public string description;
		public int fire_rate;
		public int fire_rate_2;
		public string name;
		public int skill_category_id;
		public int skill_id;
		public int skill_rate;
		public int skill_rate_2;
		public int skill_rate_3;
		public int skill_rate_4;
		public string updated_at;
	}

	/// <summary>
	/// Same shape and parsing rules as ShipQuestSkill, taken from the gvg_skill key instead.
	/// </summary>
	public class ShipGvgSkill
	{
		public int action_type;
		public int condition_id;
		public int condition_value;
		public string description;
		public int fire_rate;
		public int fire_rate_2;
		public string name;
		public int skill_category_id;
		public int skill_id;
		public int skill_rate;
		public int skill_rate_2;
		public int skill_rate_3;
		public int skill_rate_4;
		public string updated_at;
	}

	/// <summary>
	/// Ship snapshot used for both BeforeShipData and AfterShipData. The copy code for the two is
	/// identical, with a ContainsKey guard on each scalar field and type checks on the two skill
	/// objects.
	/// </summary>
	public class ShipData
	{
		public int id;
		public string name;
		public string description;
		public string code;
		public int rarity;
		public int max_lv;
		public int grow_type;
		public int bonus_hp_correction;
		public int bonus_attack_correction;
		public int quest_skill_id;
		public int gvg_skill_id;
		public int get_condition_type;
		public int get_condition_id;
		public string display_from;
		public string updated_at;
		public int lv;
		public int exp;
		public int hp_correction;
		public int attack_correction;
		public ShipQuestSkill quest_skill;
		public ShipGvgSkill gvg_skill;
		public int user_id;
		public int ship_id;
		public string created_at;
		public int currentTotalExp;
		public int nextRestExp;
		public int nextTotalExp;
		public float gaugeExp;
	}

	/// <summary>
	/// Built from the top-level shipResult object, which sits beside result rather than inside it.
	/// isLevelUp comes directly from shipResult, not from either snapshot.
	/// </summary>
	public class ShipResultDetail
	{
		public ShipData BeforeShipData;
		public ShipData AfterShipData;
		public bool isLevelUp;
	}

	/// <summary>
	/// Root of the parsed output. SetData replaces it at the start of each call, so a reference
	/// kept from an earlier call still points at the old data.
	/// </summary>
	public class MissionResult
	{
		public ResultDetail ResultDetailData;
		public ShipResultDetail ShipDetailData;
	}

	/// <summary>
	/// Holds one MissionResult despite its name. It is null until SetData has run. After a call,
	/// ResultDetailData and ShipDetailData are each null when their top-level key was absent.
	/// </summary>
	public MissionResult MissionResultDataList;

	/// <summary>
	/// Starts by replacing MissionResultDataList, then walks the response in a fixed order: outer
	/// properties, requirement_drop, result (user snapshots, money values, campaign, bonus flags,
	/// event, rewards, drops, ship plan, space, stage), then shipResult. Each section writes only
	/// into objects created during this call. Absent keys mostly leave defaults, but
	/// result_next_url, is_ltv_level_up, cpRate, expRate, shipPlanCompleteFlg,
	/// shipPlanRewardDataList and ShipRewardData are reset or given explicit defaults.
	/// </summary>
	public void SetData (Dictionary<string, object> data)
	{
		// 結果初期化
		MissionResultDataList = new MissionResult ();
		// user_current_ap, can_retry, status, next_url and story_id are assigned only when their
		// key is present, so on a reused instance an absent key leaves the previous call's value
		// in place.
		if (data.ContainsKey ("now_ap")) {
			user_current_ap = data.GetObject <int>("now_ap");
		}
		//任務の挑戦回数制限
		if (data.ContainsKey ("is_mission_limit")) {
			// Inverted flag: is_mission_limit 0 gives can_retry true, while 1 or any other value
			// gives false. A missing key leaves can_retry unchanged.
			can_retry = data.GetObject <int>("is_mission_limit") == 0;
		}
		if (data.ContainsKey ("status")) {
			status = data.GetObject <int>("status");
		}
		if (data.ContainsKey ("url")) {
			next_url = data.GetObject <string>("url");
		}

		// Unlike url above, next_url is cleared to null when absent, so a value from an earlier
		// response never carries over.
		if( data.ContainsKey("next_url") ) {
			result_next_url = data.GetObject <string>("next_url");
		} else {
			result_next_url = null;
		}


		if( data.ContainsKey("story_id") ){
			story_id = data.GetObject<string>( "story_id" );
		}

		// Reset before the lookup so each call starts from 0, and a response without the key
		// reports no level-up.
		is_ltv_level_up = 0;
		if( data.ContainsKey( "is_ltv_level_up" ) ) {
			is_ltv_level_up = data.GetObject <int>("is_ltv_level_up");
		}

		// 追加要件ドロップのリストを変換
		if( data.ContainsKey( "requirement_drop" ) ){
			// When requirement_drop is present but null, the rebuild is skipped, so
			// Requirement_Drop_Condition_List is not replaced in that case.
			if( data[ "requirement_drop" ] != null ){
				Requirement_Drop_Condition_List = new List<Requirement_Drop_Condition>();
				List<object> dropList = data.GetObject<List<object>>( "requirement_drop" );
				for (int i = 0; i < dropList.Count; i++) {
					Requirement_Drop_Condition droptmp = new Requirement_Drop_Condition();
					Dictionary<string,object> dropData = new Dictionary<string, object> ();
					// Each element is taken with an as-cast, which gives null when the element is
					// not a Dictionary<string, object>.
					dropData = dropList[i] as Dictionary<string, object>;
					droptmp.Name = dropData.GetObject<string>("name");
					droptmp.Description = dropData.GetObject<string>("description");
					droptmp.Rank = dropData.GetObject<int>("rank");
					droptmp.Item_Type = dropData.GetObject<int>("item_type");
					droptmp.Item_Id = dropData.GetObject<int>("item_id");
					droptmp.Requirement = dropData.GetObject<string>("requirement");

					// clear_flag is optional. Only entries that carry it with value 0 raise the
					// counter: clear_flag 0 adds 1, clear_flag 1 adds nothing, and a missing key
					// adds nothing.
					if(dropData.ContainsKey("clear_flag")){
						droptmp.Clear_Flag = dropData.GetObject<int>("clear_flag");
						if(droptmp.Clear_Flag==0){
							NotClearDropConditionCnt ++;
						}
					}

					// Entries are appended in list order, so index i here matches index i in the
					// response array.
					Requirement_Drop_Condition_List.Add(droptmp);
				}
			}
		}

		// Everything under result goes into a new ResultDetail. Without this key, ResultDetailData
		// stays null for this call and none of the blocks below run.
		if (data.ContainsKey ("result")) {
			Dictionary<string, object> result = data.GetObject<Dictionary<string, object>> ("result");

			MissionResultDataList.ResultDetailData = new ResultDetail ();
			// afterUser and beforeUser go through the same field-by-field copy into separate
			// UserInfo objects, so a change to one block also belongs in the other.
			if(result.ContainsKey("afterUser")){
				Dictionary<string, object> afterUser = result.GetObject<Dictionary<string, object>> ("afterUser");
				MissionResultDataList.ResultDetailData.AfterUserData = new UserInfo();

				if(afterUser.ContainsKey("id")){
					MissionResultDataList.ResultDetailData.AfterUserData.id = afterUser.GetObject<int>("id");
				}

				if(afterUser.ContainsKey("name")){
					MissionResultDataList.ResultDetailData.AfterUserData.name = afterUser.GetObject<string>("name");
				}

				if(afterUser.ContainsKey("auth_id")){
					MissionResultDataList.ResultDetailData.AfterUserData.auth_id = afterUser.GetObject<string>("auth_id");
				}

				if(afterUser.ContainsKey("password")){
					MissionResultDataList.ResultDetailData.AfterUserData.password = afterUser.GetObject<string>("password");
				}

				if(afterUser.ContainsKey("huid")){
					MissionResultDataList.ResultDetailData.AfterUserData.huid = afterUser.GetObject<string>("huid");
				}

				if(afterUser.ContainsKey("device_type")){
					MissionResultDataList.ResultDetailData.AfterUserData.device_type = afterUser.GetObject<int>("device_type");
				}

				if(afterUser.ContainsKey("device_token")){
					MissionResultDataList.ResultDetailData.AfterUserData.device_token = afterUser.GetObject<string>("device_token");
				}

				if(afterUser.ContainsKey("updated_at")){
					MissionResultDataList.ResultDetailData.AfterUserData.updated_at = afterUser.GetObject<string>("updated_at");
				}

				if(afterUser.ContainsKey("created_at")){
					MissionResultDataList.ResultDetailData.AfterUserData.created_at = afterUser.GetObject<string>("created_at");
				}

				if(afterUser.ContainsKey("deleted_at")){
					MissionResultDataList.ResultDetailData.AfterUserData.deleted_at = afterUser.GetObject<string>("deleted_at");
				}

				if(afterUser.ContainsKey("invalid_flag")){
					MissionResultDataList.ResultDetailData.AfterUserData.invalid_flag = afterUser.GetObject<int>("invalid_flag");
				}

				if(afterUser.ContainsKey("user_id")){
					MissionResultDataList.ResultDetailData.AfterUserData.user_id = afterUser.GetObject<int>("user_id");
				}

				if(afterUser.ContainsKey("lv")){
					MissionResultDataList.ResultDetailData.AfterUserData.lv = afterUser.GetObject<int>("lv");
				}

				if(afterUser.ContainsKey("exp")){
					MissionResultDataList.ResultDetailData.AfterUserData.exp = afterUser.GetObject<int>("exp");
				}

				if(afterUser.ContainsKey("cp")){
					MissionResultDataList.ResultDetailData.AfterUserData.cp = afterUser.GetObject<int>("cp");
				}

				if(afterUser.ContainsKey("gold")){
					MissionResultDataList.ResultDetailData.AfterUserData.gold = afterUser.GetObject<int>("gold");
				}

				if(afterUser.ContainsKey("gacha_p")){
					MissionResultDataList.ResultDetailData.AfterUserData.gacha_p = afterUser.GetObject<int>("gacha_p");
				}

				if(afterUser.ContainsKey("emblem")){
					MissionResultDataList.ResultDetailData.AfterUserData.emblem = afterUser.GetObject<int>("emblem");
				}

				if(afterUser.ContainsKey("crystal")){
					MissionResultDataList.ResultDetailData.AfterUserData.crystal = afterUser.GetObject<int>("crystal");
				}

				if(afterUser.ContainsKey("crystal_charge")){
					MissionResultDataList.ResultDetailData.AfterUserData.crystal_charge = afterUser.GetObject<int>("crystal_charge");
				}

				if(afterUser.ContainsKey("crystal_free")){
					MissionResultDataList.ResultDetailData.AfterUserData.crystal_free = afterUser.GetObject<int>("crystal_free");
				}

				if(afterUser.ContainsKey("max_ap")){
					MissionResultDataList.ResultDetailData.AfterUserData.max_ap = afterUser.GetObject<int>("max_ap");
				}

				if(afterUser.ContainsKey("max_friend")){
					MissionResultDataList.ResultDetailData.AfterUserData.max_friend = afterUser.GetObject<int>("max_friend");
				}

				if(afterUser.ContainsKey("cost")){
					MissionResultDataList.ResultDetailData.AfterUserData.cost = afterUser.GetObject<int>("cost");
				}

				if(afterUser.ContainsKey("max_parts_count")){
					MissionResultDataList.ResultDetailData.AfterUserData.max_parts_count = afterUser.GetObject<int>("max_parts_count");
				}

				if(afterUser.ContainsKey("same_parts_make_count")){
					MissionResultDataList.ResultDetailData.AfterUserData.same_parts_make_count = afterUser.GetObject<int>("same_parts_make_count");
				}

				if(afterUser.ContainsKey("leader_char_id")){
					MissionResultDataList.ResultDetailData.AfterUserData.leader_char_id = afterUser.GetObject<int>("leader_char_id");
				}

				if(afterUser.ContainsKey("come_back_count")){
					MissionResultDataList.ResultDetailData.AfterUserData.come_back_count = afterUser.GetObject<int>("come_back_count");
				}

				if(afterUser.ContainsKey("last_login")){
					MissionResultDataList.ResultDetailData.AfterUserData.last_login = afterUser.GetObject<string>("last_login");
				}

				if(afterUser.ContainsKey("comment")){
					MissionResultDataList.ResultDetailData.AfterUserData.comment = afterUser.GetObject<string>("comment");
				}

				if(afterUser.ContainsKey("trophy_id")){
					MissionResultDataList.ResultDetailData.AfterUserData.trophy_id = afterUser.GetObject<int>("trophy_id");
				}

				if(afterUser.ContainsKey("is_adult")){
					MissionResultDataList.ResultDetailData.AfterUserData.is_adult = afterUser.GetObject<int>("is_adult");
				}

				if(afterUser.ContainsKey("currentTotalExp")){
					MissionResultDataList.ResultDetailData.AfterUserData.currentTotalExp = afterUser.GetObject<int>("currentTotalExp");
				}

				if(afterUser.ContainsKey("nextRestExp")){
					MissionResultDataList.ResultDetailData.AfterUserData.nextRestExp = afterUser.GetObject<int>("nextRestExp");
				}

				if(afterUser.ContainsKey("nextTotalExp")){
					MissionResultDataList.ResultDetailData.AfterUserData.nextTotalExp = afterUser.GetObject<int>("nextTotalExp");
				}

				if(afterUser.ContainsKey("gaugeExp")){
					MissionResultDataList.ResultDetailData.AfterUserData.gaugeExp = afterUser.GetObject<int>("gaugeExp");
				}
			}

			// baseCp/baseGold, dropCp/dropGold and enemyCp/enemyGold are read as separate integers
			// and kept apart. No total is computed in this method.
			if (result.ContainsKey ("baseCp")) {
				MissionResultDataList.ResultDetailData.baseCp = result.GetObject<int>("baseCp");
			}

			if (result.ContainsKey ("baseGold")) {
				MissionResultDataList.ResultDetailData.baseGold = result.GetObject<int>("baseGold");
			}
			// Mirrors the afterUser block key for key, filling BeforeUserData. Each key absent
			// from beforeUser leaves its default.
			if(result.ContainsKey("beforeUser")){
				Dictionary<string, object> beforeUser = result.GetObject<Dictionary<string, object>> ("beforeUser");
				MissionResultDataList.ResultDetailData.BeforeUserData = new UserInfo();

				if(beforeUser.ContainsKey("id")){
					MissionResultDataList.ResultDetailData.BeforeUserData.id = beforeUser.GetObject<int>("id");
				}

				if(beforeUser.ContainsKey("name")){
					MissionResultDataList.ResultDetailData.BeforeUserData.name = beforeUser.GetObject<string>("name");
				}

				if(beforeUser.ContainsKey("auth_id")){
					MissionResultDataList.ResultDetailData.BeforeUserData.auth_id = beforeUser.GetObject<string>("auth_id");
				}

				if(beforeUser.ContainsKey("password")){
					MissionResultDataList.ResultDetailData.BeforeUserData.password = beforeUser.GetObject<string>("password");
				}

				if(beforeUser.ContainsKey("huid")){
					MissionResultDataList.ResultDetailData.BeforeUserData.huid = beforeUser.GetObject<string>("huid");
				}

				if(beforeUser.ContainsKey("device_type")){
					MissionResultDataList.ResultDetailData.BeforeUserData.device_type = beforeUser.GetObject<int>("device_type");
				}

				if(beforeUser.ContainsKey("device_token")){
					MissionResultDataList.ResultDetailData.BeforeUserData.device_token = beforeUser.GetObject<string>("device_token");
				}

				if(beforeUser.ContainsKey("updated_at")){
					MissionResultDataList.ResultDetailData.BeforeUserData.updated_at = beforeUser.GetObject<string>("updated_at");
				}

				if(beforeUser.ContainsKey("created_at")){
					MissionResultDataList.ResultDetailData.BeforeUserData.created_at = beforeUser.GetObject<string>("created_at");
				}

				if(beforeUser.ContainsKey("deleted_at")){
					MissionResultDataList.ResultDetailData.BeforeUserData.deleted_at = beforeUser.GetObject<string>("deleted_at");
				}

				if(beforeUser.ContainsKey("invalid_flag")){
					MissionResultDataList.ResultDetailData.BeforeUserData.invalid_flag = beforeUser.GetObject<int>("invalid_flag");
				}

				if(beforeUser.ContainsKey("user_id")){
					MissionResultDataList.ResultDetailData.BeforeUserData.user_id = beforeUser.GetObject<int>("user_id");
				}

				if(beforeUser.ContainsKey("lv")){
					MissionResultDataList.ResultDetailData.BeforeUserData.lv = beforeUser.GetObject<int>("lv");
				}

				if(beforeUser.ContainsKey("exp")){
					MissionResultDataList.ResultDetailData.BeforeUserData.exp = beforeUser.GetObject<int>("exp");
				}

				if(beforeUser.ContainsKey("cp")){
					MissionResultDataList.ResultDetailData.BeforeUserData.cp = beforeUser.GetObject<int>("cp");
				}

				if(beforeUser.ContainsKey("gold")){
					MissionResultDataList.ResultDetailData.BeforeUserData.gold = beforeUser.GetObject<int>("gold");
				}

				if(beforeUser.ContainsKey("gacha_p")){
					MissionResultDataList.ResultDetailData.BeforeUserData.gacha_p = beforeUser.GetObject<int>("gacha_p");
				}

				if(beforeUser.ContainsKey("emblem")){
					MissionResultDataList.ResultDetailData.BeforeUserData.emblem = beforeUser.GetObject<int>("emblem");
				}

				if(beforeUser.ContainsKey("crystal")){
					MissionResultDataList.ResultDetailData.BeforeUserData.crystal = beforeUser.GetObject<int>("crystal");
				}

				if(beforeUser.ContainsKey("crystal_charge")){
					MissionResultDataList.ResultDetailData.BeforeUserData.crystal_charge = beforeUser.GetObject<int>("crystal_charge");
				}

				if(beforeUser.ContainsKey("crystal_free")){
					MissionResultDataList.ResultDetailData.BeforeUserData.crystal_free = beforeUser.GetObject<int>("crystal_free");
				}

				if(beforeUser.ContainsKey("max_ap")){
					MissionResultDataList.ResultDetailData.BeforeUserData.max_ap = beforeUser.GetObject<int>("max_ap");
				}

				if(beforeUser.ContainsKey("max_friend")){
					MissionResultDataList.ResultDetailData.BeforeUserData.max_friend = beforeUser.GetObject<int>("max_friend");
				}

				if(beforeUser.ContainsKey("cost")){
					MissionResultDataList.ResultDetailData.BeforeUserData.cost = beforeUser.GetObject<int>("cost");
				}

				if(beforeUser.ContainsKey("max_parts_count")){
					MissionResultDataList.ResultDetailData.BeforeUserData.max_parts_count = beforeUser.GetObject<int>("max_parts_count");
				}

				if(beforeUser.ContainsKey("same_parts_make_count")){
					MissionResultDataList.ResultDetailData.BeforeUserData.same_parts_make_count = beforeUser.GetObject<int>("same_parts_make_count");
				}

				if(beforeUser.ContainsKey("leader_char_id")){
					MissionResultDataList.ResultDetailData.BeforeUserData.leader_char_id = beforeUser.GetObject<int>("leader_char_id");
				}

				if(beforeUser.ContainsKey("come_back_count")){
					MissionResultDataList.ResultDetailData.BeforeUserData.come_back_count = beforeUser.GetObject<int>("come_back_count");
				}

				if(beforeUser.ContainsKey("last_login")){
					MissionResultDataList.ResultDetailData.BeforeUserData.last_login = beforeUser.GetObject<string>("last_login");
				}

				if(beforeUser.ContainsKey("comment")){
					MissionResultDataList.ResultDetailData.BeforeUserData.comment = beforeUser.GetObject<string>("comment");
				}

				if(beforeUser.ContainsKey("trophy_id")){
					MissionResultDataList.ResultDetailData.BeforeUserData.trophy_id = beforeUser.GetObject<int>("trophy_id");
				}

				if(beforeUser.ContainsKey("is_adult")){
					MissionResultDataList.ResultDetailData.BeforeUserData.is_adult = beforeUser.GetObject<int>("is_adult");
				}

				if(beforeUser.ContainsKey("currentTotalExp")){
					MissionResultDataList.ResultDetailData.BeforeUserData.currentTotalExp = beforeUser.GetObject<int>("currentTotalExp");
				}

				if(beforeUser.ContainsKey("nextRestExp")){
					MissionResultDataList.ResultDetailData.BeforeUserData.nextRestExp = beforeUser.GetObject<int>("nextRestExp");
				}

				if(beforeUser.ContainsKey("nextTotalExp")){
					MissionResultDataList.ResultDetailData.BeforeUserData.nextTotalExp = beforeUser.GetObject<int>("nextTotalExp");
				}

				if(beforeUser.ContainsKey("gaugeExp")){
					MissionResultDataList.ResultDetailData.BeforeUserData.gaugeExp = beforeUser.GetObject<int>("gaugeExp");
				}
			}

			// The campaign value must be exactly a Dictionary<string, object>. Null or any other
			// type, such as a list, leaves campaign null.
			if (result.ContainsKey ("campaign")) {
				object campaignData = result.GetObject<object> ("campaign");
				if (campaignData != null && campaignData.GetType () == typeof(Dictionary<string, object>)) {

					CampaignData tmpcampaingData = new CampaignData ();

					Dictionary<string, object> campaign_data = campaignData as Dictionary<string, object>;

					//APIからcampaignの情報を取り出す
					tmpcampaingData.campaign_id = campaign_data.GetObject<string> ("campaign_id");
					// Once the type check has passed, the campaign fields are read without
					// ContainsKey checks.
					tmpcampaingData.cp_rate = campaign_data.GetObject<float> ("cp_rate");
					tmpcampaingData.drop_category = campaign_data.GetObject<int> ("drop_category");
					tmpcampaingData.drop_up_rate = campaign_data.GetObject<float> ("drop_up_rate");
					tmpcampaingData.exp_rate = campaign_data.GetObject<float> ("exp_rate");
					tmpcampaingData.gold_rate = campaign_data.GetObject<float> ("gold_rate");
					tmpcampaingData.ship_exp_rate = campaign_data.GetObject<float> ("ship_exp_rate");
					tmpcampaingData.stage_id = campaign_data.GetObject<string> ("stage_id");

					//クラスに格納
					MissionResultDataList.ResultDetailData.campaign = tmpcampaingData;

				}
			}

			// dropCp and dropGold keep 0 when their keys are absent.
			if (result.ContainsKey ("dropCp")) {
				MissionResultDataList.ResultDetailData.dropCp = result.GetObject<int>("dropCp");
			}

			if (result.ContainsKey ("dropGold")) {
				MissionResultDataList.ResultDetailData.dropGold = result.GetObject<int>("dropGold");
			}

			// Falls back to 1.0 when cpRate is missing. For example, an absent key gives 1.0, and
			// 1.5 from the response stays 1.5.
			if( result.ContainsKey( "cpRate" ) ) {
				MissionResultDataList.ResultDetailData.cpRate = result.GetObject<float>("cpRate");
			} else {
				MissionResultDataList.ResultDetailData.cpRate = 1.0f;
			}
			
			// expRate uses the same 1.0 fallback, so neither rate is left at the C# default of 0.
			if( result.ContainsKey( "expRate" ) ) {
				MissionResultDataList.ResultDetailData.expRate = result.GetObject<float>("expRate");
			} else {
				MissionResultDataList.ResultDetailData.expRate = 1.0f;
			}
			

			if (result.ContainsKey ("enemyCp")) {
				MissionResultDataList.ResultDetailData.enemyCp = result.GetObject<int>("enemyCp");
			}	

			if (result.ContainsKey ("enemyGold")) {
				MissionResultDataList.ResultDetailData.enemyGold = result.GetObject<int>("enemyGold");
			}	

			// The flag arrives as an int. Convert.ToBoolean maps 0 to false and any other value to
			// true.
			if (result.ContainsKey ("isBonusTime")) {
				MissionResultDataList.ResultDetailData.isBonusTime = System.Convert.ToBoolean(result.GetObject<int>("isBonusTime"));
			}

			if (result.ContainsKey ("startBonusTime")) {
				MissionResultDataList.ResultDetailData.startBonusTime = System.Convert.ToBoolean(result.GetObject<int>("startBonusTime"));
			}

			if (result.ContainsKey ("bonusEndAt")) {
				MissionResultDataList.ResultDetailData.bonusEndAt = result.GetObject<string>("bonusEndAt");
			}

			// The int is stored as text, with no formatting beyond ToString.
			if (result.ContainsKey ("bonusRate")) {
				MissionResultDataList.ResultDetailData.bonusRate = result.GetObject<int>("bonusRate").ToString();
			}

			// A new EventMissionData is created as soon as the key exists, and its fourteen values
			// are then read without further checks.
			if (result.ContainsKey ("eventMission")) {
				MissionResultDataList.ResultDetailData.EventMission = new EventMissionData ();
				Dictionary<string, object> EventMissionData = new Dictionary<string,object>();
				EventMissionData = result.GetObject<Dictionary<string, object>>("eventMission");

				MissionResultDataList.ResultDetailData.EventMission.Id = EventMissionData.GetObject<int> ("id");
				MissionResultDataList.ResultDetailData.EventMission.Name = EventMissionData.GetObject<string> ("name");
				MissionResultDataList.ResultDetailData.EventMission.Point_Name = EventMissionData.GetObject<string> ("point_name");
				MissionResultDataList.ResultDetailData.EventMission.Point_Unit = EventMissionData.GetObject<string> ("point_unit");
				MissionResultDataList.ResultDetailData.EventMission.Start_At = EventMissionData.GetObject<string> ("start_at");
				MissionResultDataList.ResultDetailData.EventMission.End_At = EventMissionData.GetObject<string> ("end_at");
				MissionResultDataList.ResultDetailData.EventMission.Close_At = EventMissionData.GetObject<string> ("close_at");
				// missionPoint is the one camel-case key in this block. It is read as an int and
				// widened into the long property.
				MissionResultDataList.ResultDetailData.EventMission.Mission_Point = EventMissionData.GetObject<int> ("missionPoint");
				MissionResultDataList.ResultDetailData.EventMission.Interval = EventMissionData.GetObject<string> ("interval");
				MissionResultDataList.ResultDetailData.EventMission.Bonus_Rate = EventMissionData.GetObject<int> ("bonus_rate");
				MissionResultDataList.ResultDetailData.EventMission.Bonus_Rush_Rate = EventMissionData.GetObject<int> ("bonus_rush_rate");
				MissionResultDataList.ResultDetailData.EventMission.Bonus_Time = EventMissionData.GetObject<int> ("bonus_time");
				MissionResultDataList.ResultDetailData.EventMission.Banner_Img = EventMissionData.GetObject<string> ("banner_img");
				MissionResultDataList.ResultDetailData.EventMission.Icon_Img = EventMissionData.GetObject<string> ("icon_img");
			}
			// Read as a bool, and set to false explicitly when absent.
			if(result.ContainsKey ("shipPlanComplete")){
				MissionResultDataList.ResultDetailData.shipPlanCompleteFlg = result.GetObject<bool>("shipPlanComplete");
			}else{
				MissionResultDataList.ResultDetailData.shipPlanCompleteFlg = false;
			}

			// 初回クリア報酬のリストを変換
			if( result.ContainsKey( "first_reward" ) ){
				// A present but null first_reward leaves FirstRewardData null, so the quest_reward
				// block further down creates the list instead.
				if( result[ "first_reward" ] != null ){
					MissionResultDataList.ResultDetailData.FirstRewardData = new List<FirstReward>();
					// This block creates the list unconditionally, so it must run before
					// quest_reward, which creates the list only when it is still null and
					// otherwise appends.
					List<object> rewardList = result.GetObject<List<object>>( "first_reward" );
					for (int i = 0; i < rewardList.Count; i++) {
						FirstReward firstRewardtmp = new FirstReward();
						Dictionary<string,object> infoData = new Dictionary<string, object> ();
						infoData = rewardList[i] as Dictionary<string, object>;
						firstRewardtmp.category = infoData.GetObject<int>("category");
						// FirstRewardDetail is created here so that SetReword can write into it;
						// SetReword does not create it.
						firstRewardtmp.FirstRewardDetail = new FirstRewardInfo();
						// Marks entries that come from first_reward. The quest_reward path uses a
						// different label, and that label is the only difference between the two
						// paths.
						firstRewardtmp.FirstRewardDetail.gained = "[abdfff]初回クリア報酬を獲得!!";

						Dictionary<string,object> rewardData = new Dictionary<string, object> ();
						rewardData = infoData.GetObject<Dictionary<string,object>>("info");
						// SetReword copies the info fields and also appends firstRewardtmp to
						// FirstRewardData, so the entry is added there rather than in this loop.
						SetReword(firstRewardtmp,rewardData);
					}
				}
			}

			if( result.ContainsKey( "giftPartsList" ) ){
				if( result[ "giftPartsList" ] != null ){
					MissionResultDataList.ResultDetailData.GiftPartsDataList = new List<GiftParts>();
					List<object> giftPartsList = result.GetObject<List<object>>( "giftPartsList" );
					for (int i = 0; i < giftPartsList.Count; i++) {
					}
				}
			}

			// isNextNormalStage is read directly as a bool, unlike the int-encoded bonus flags
			// above.
			if (result.ContainsKey ("isNextNormalStage")) {
				MissionResultDataList.ResultDetailData.isNextNormalStage = result.GetObject<bool>("isNextNormalStage");
			}


			// is_open_raid stays an int rather than becoming a bool.
			if (result.ContainsKey ("is_open_raid")) {
				MissionResultDataList.ResultDetailData.is_open_raid = result.GetObject<int>("is_open_raid");
			}

			if (result.ContainsKey ("leader_char_id")) {
				MissionResultDataList.ResultDetailData.leader_char_id = result.GetObject<int>("leader_char_id");
			}

			// can_play_voice is true only when is_char_lv_max is exactly 1.
			if (result.ContainsKey ("is_char_lv_max")) {
				MissionResultDataList.ResultDetailData.can_play_voice = result.GetObject<int>("is_char_lv_max") == 1;
			}	

			if (result.ContainsKey ("leader_char_name")) {
				MissionResultDataList.ResultDetailData.leader_char_name = result.GetObject<string>("leader_char_name");
			}				

			// lvUpResult is used only when it is a Dictionary<string, object>. The value is
			// fetched once as object for the type check, then again as a dictionary for reading.
			if (result.ContainsKey ("lvUpResult")) {
				object lvUp = result.GetObject<object> ("lvUpResult");
				if (lvUp != null && lvUp.GetType () == typeof(Dictionary<string, object>)) {

					Dictionary<string,object> lvup_data = result.GetObject<Dictionary<string,object>>("lvUpResult");
					// Without isLevelUp, no LvUpResult is created and lvUpResult stays null, so
					// readers must check for null before reading isLevelUp.
					if (lvup_data.ContainsKey ("isLevelUp")) {
						MissionResultDataList.ResultDetailData.lvUpResult = new LvUpResult ();
						MissionResultDataList.ResultDetailData.lvUpResult.isLevelUp = lvup_data.GetObject<bool>("isLevelUp");
						// maxAp and nowAp are read only for an actual level-up. When isLevelUp is
						// false they stay 0.
						if (MissionResultDataList.ResultDetailData.lvUpResult.isLevelUp) {
							if (lvup_data.ContainsKey ("status")) {
								Dictionary<string,object> statusData_tmp = lvup_data.GetObject<Dictionary<string,object>>("status");
								// The nested status value must be a non-null dictionary, and each
								// AP value inside it is optional.
								if (statusData_tmp != null && statusData_tmp.GetType () == typeof(Dictionary<string, object>)) {
									if(statusData_tmp.ContainsKey("max_ap")){
										MissionResultDataList.ResultDetailData.lvUpResult.maxAp = statusData_tmp.GetObject<int>("max_ap");
									}
									if(statusData_tmp.ContainsKey("now_ap")){
										MissionResultDataList.ResultDetailData.lvUpResult.nowAp = statusData_tmp.GetObject<int>("now_ap");
									}
								}
							}
						}					
					}
				}			
			}
			if (result.ContainsKey ("missionClear")) {
				MissionResultDataList.ResultDetailData.missionClear = result.GetObject<bool>("missionClear");
			}
			// missionInfo is read as a dictionary directly, without the null or type check used
			// for spaceInfo further down. Each field is then copied only when present.
			if (result.ContainsKey ("missionInfo")) {
				Dictionary<string,object> missionInfoJson = result.GetObject<Dictionary<string,object>>("missionInfo");
				MissionResultDataList.ResultDetailData.MissionInfoData = new MissionInfo();

				if(missionInfoJson.ContainsKey("banner_image")){
					MissionResultDataList.ResultDetailData.MissionInfoData.banner_image = missionInfoJson.GetObject<int>("banner_image");
				}

				if(missionInfoJson.ContainsKey("description")){
					MissionResultDataList.ResultDetailData.MissionInfoData.description = missionInfoJson.GetObject<string>("description");
				}

				if(missionInfoJson.ContainsKey("end_at")){
					MissionResultDataList.ResultDetailData.MissionInfoData.end_at = missionInfoJson.GetObject<string>("end_at");
				}

				if(missionInfoJson.ContainsKey("explanation_image")){
					MissionResultDataList.ResultDetailData.MissionInfoData.explanation_image = missionInfoJson.GetObject<int>("explanation_image");
				}

				if(missionInfoJson.ContainsKey("flag_pos_x")){
					MissionResultDataList.ResultDetailData.MissionInfoData.flag_pos_x = missionInfoJson.GetObject<int>("flag_pos_x");
				}

				if(missionInfoJson.ContainsKey("flag_pos_y")){
					MissionResultDataList.ResultDetailData.MissionInfoData.flag_pos_y = missionInfoJson.GetObject<int>("flag_pos_y");
				}

				if(missionInfoJson.ContainsKey("id")){
					MissionResultDataList.ResultDetailData.MissionInfoData.id = missionInfoJson.GetObject<int>("id");
				}

				if(missionInfoJson.ContainsKey("kind")){
					MissionResultDataList.ResultDetailData.MissionInfoData.kind = missionInfoJson.GetObject<int>("kind");
				}

				if(missionInfoJson.ContainsKey("loop_flag")){
					MissionResultDataList.ResultDetailData.MissionInfoData.loop_flag = missionInfoJson.GetObject<int>("loop_flag");
				}

				if(missionInfoJson.ContainsKey("mission_no")){
					MissionResultDataList.ResultDetailData.MissionInfoData.mission_no = missionInfoJson.GetObject<string>("mission_no");
				}

				if(missionInfoJson.ContainsKey("name")){
					MissionResultDataList.ResultDetailData.MissionInfoData.name = missionInfoJson.GetObject<string>("name");
				}

				if(missionInfoJson.ContainsKey("sequence")){
					MissionResultDataList.ResultDetailData.MissionInfoData.sequence = missionInfoJson.GetObject<int>("sequence");
				}

				if(missionInfoJson.ContainsKey("ship_plan_id")){
					MissionResultDataList.ResultDetailData.MissionInfoData.ship_plan_id = missionInfoJson.GetObject<int>("ship_plan_id");
				}

				if(missionInfoJson.ContainsKey("space_id")){
					MissionResultDataList.ResultDetailData.MissionInfoData.space_id = missionInfoJson.GetObject<int>("space_id");
				}

				if(missionInfoJson.ContainsKey("start_at")){
					MissionResultDataList.ResultDetailData.MissionInfoData.start_at = missionInfoJson.GetObject<string>("start_at");
				}

				if(missionInfoJson.ContainsKey("story_view_flag")){
					MissionResultDataList.ResultDetailData.MissionInfoData.story_view_flag = missionInfoJson.GetObject<int>("story_view_flag");
				}

				if(missionInfoJson.ContainsKey("type")){
					MissionResultDataList.ResultDetailData.MissionInfoData.type = missionInfoJson.GetObject<int>("type");
				}

				if(missionInfoJson.ContainsKey("unlock_id")){
					MissionResultDataList.ResultDetailData.MissionInfoData.unlock_id = missionInfoJson.GetObject<int>("unlock_id");
				}

				if(missionInfoJson.ContainsKey("updated_at")){
					MissionResultDataList.ResultDetailData.MissionInfoData.updated_at = missionInfoJson.GetObject<string>("updated_at");
				}

				if(missionInfoJson.ContainsKey("week")){
					MissionResultDataList.ResultDetailData.MissionInfoData.week = missionInfoJson.GetObject<int>("week");
				}
			}

			// quest_reward entries go into the same FirstRewardData list as the first_reward
			// entries, after them.
			if (result.ContainsKey ("quest_reward")) {
				if (result["quest_reward"] != null) {
					// The list is created only if first_reward did not create it, so entries
					// already added are kept.
					if(MissionResultDataList.ResultDetailData.FirstRewardData==null){
						MissionResultDataList.ResultDetailData.FirstRewardData = new List<FirstReward>();
					}
					List<object> rewardList = result.GetObject<List<object>>( "quest_reward" );
					for (int i = 0; i < rewardList.Count; i++) {
						FirstReward firstRewardtmp = new FirstReward();
						Dictionary<string,object> infoData = new Dictionary<string, object> ();
						infoData = rewardList[i] as Dictionary<string, object>;
						firstRewardtmp.category = infoData.GetObject<int>("category");
						firstRewardtmp.FirstRewardDetail = new FirstRewardInfo();
						// Label for entries from quest_reward. It keeps the same bracketed prefix
						// as the first_reward label but uses special-clear wording in place of
						// first-clear wording.
						firstRewardtmp.FirstRewardDetail.gained = "[abdfff]特別クリア報酬を獲得!!";

						Dictionary<string,object> rewardData = new Dictionary<string, object> ();
						rewardData = infoData.GetObject<Dictionary<string,object>>("info");
						// Same append-through-SetReword step as for first_reward, so quest entries
						// follow first-clear entries in response order.
						SetReword(firstRewardtmp,rewardData);
					}
				}
			}

			// rewardShip must be present and non-null; otherwise ShipRewardData is set to null
			// explicitly.
			if (result.ContainsKey ("rewardShip")&&result["rewardShip"] != null) {
				Dictionary<string,object> rewardShipData = result.GetObject<Dictionary<string,object>>("rewardShip");
				// Without plan_id the block does nothing, and ShipRewardData stays null from the
				// new ResultDetail.
				if(rewardShipData.ContainsKey("plan_id")){
					MissionResultDataList.ResultDetailData.ShipRewardData = new ShipReward();
					MissionResultDataList.ResultDetailData.ShipRewardData.id = rewardShipData.GetObject<int>("plan_id");
					// The ship name comes from master data by plan_id rather than from the
					// response. ShipRewardData.id is assigned first because it is the lookup key.
					MShip ship = MasterDataManager.Instance.MShipList.Get(MissionResultDataList.ResultDetailData.ShipRewardData.id);
					MissionResultDataList.ResultDetailData.ShipRewardData.name = ship.Name;
				}
			}else{
				// The explicit null makes the two failing cases, a missing key and a null value,
				// read the same.
				MissionResultDataList.ResultDetailData.ShipRewardData = null;
			}

			// 通常ドロップのリストを変換
			if (result.ContainsKey ("regularDropList")) {
				// A present but null regularDropList leaves RegularDropDataList null, while an
				// empty list gives an empty, non-null list.
				if (result["regularDropList"] != null) {
					MissionResultDataList.ResultDetailData.RegularDropDataList = new List<Drops>();
					List<object> dropList = result.GetObject<List<object>>( "regularDropList" );
					for (int i = 0; i < dropList.Count; i++) {
						Drops droptmp = new Drops();
						Dictionary<string,object> dropData = new Dictionary<string, object> ();
						// Each element is cast with as, and the resulting dictionary supplies all
						// of the Drops values.
						dropData = dropList[i] as Dictionary<string, object>;
						droptmp.drop_category = dropData.GetObject<int>("drop_category");
						droptmp.drop_cnt = dropData.GetObject<int>("drop_cnt");
						droptmp.drop_id = dropData.GetObject<int>("drop_id");
						droptmp.drop_no = dropData.GetObject<int>("drop_no");
						droptmp.group_id = dropData.GetObject<int>("group_id");
						droptmp.is_regular = dropData.GetObject<int>("is_regular");
						droptmp.item_id = dropData.GetObject<int>("item_id");
						droptmp.rank = dropData.GetObject<int>("rank");
						droptmp.rate = dropData.GetObject<int>("rate");
						// These ten values are read without ContainsKey checks.
						droptmp.updated_at = dropData.GetObject<string>("updated_at");
						
						// Each Drops gets a DropInfo even without an info key, so readers can
						// reach DropInfoData without a null check.
						droptmp.DropInfoData = new DropInfo();
						// When info exists, its nine fields are read without further checks.
						if(dropData.ContainsKey("info")){
							Dictionary<string,object> dropInfo = new Dictionary<string, object> ();
							dropInfo = dropData.GetObject<Dictionary<string,object>>("info");
							droptmp.DropInfoData.description = dropInfo.GetObject<string>("description");
							droptmp.DropInfoData.id = dropInfo.GetObject<int>("id");
							droptmp.DropInfoData.name = dropInfo.GetObject<string>("name");
							droptmp.DropInfoData.type = dropInfo.GetObject<int>("type");
							droptmp.DropInfoData.updated_at = dropInfo.GetObject<string>("updated_at");
							droptmp.DropInfoData.value = dropInfo.GetObject<int>("value");

							droptmp.DropInfoData.count = dropInfo.GetObject<int>("count");
							droptmp.DropInfoData.gold = dropInfo.GetObject<int>("gold");
							droptmp.DropInfoData.cp = dropInfo.GetObject<int>("cp");

						}


						// Drops are appended in response order.
						MissionResultDataList.ResultDetailData.RegularDropDataList.Add(droptmp);
					}
				}
			}

			// 追加要件ドロップのリストを変換
			if( result.ContainsKey( "requirementDropList" ) ){
				// A present but null requirementDropList leaves the list null. Any non-null value
				// gives a non-null list, filled by one of the two branches below.
				if( result[ "requirementDropList" ] != null ){
					MissionResultDataList.ResultDetailData.RequirementDropDataList = new List<RequirementDrops>();
					// The value may be a List<object> of drop objects or a single drop object. A
					// list gives one entry per element; any other type is read as one dictionary
					// and gives exactly one entry.
					if( result[ "requirementDropList" ].GetType( ) == typeof( List<object> ) ) {
						List<object> dropList = result.GetObject<List<object>>( "requirementDropList" );
						for (int i = 0; i < dropList.Count; i++) {
							RequirementDrops droptmp = new RequirementDrops();
							Dictionary<string,object> dropData = new Dictionary<string, object> ();
							dropData = dropList[i] as Dictionary<string, object>;
							droptmp.condition = dropData.GetObject<int>("condition");
							droptmp.description = dropData.GetObject<string>("description");
							droptmp.drop_category = dropData.GetObject<int>("drop_category");
							droptmp.drop_no = dropData.GetObject<int>("drop_no");
							droptmp.is_requirement = dropData.GetObject<int>("is_requirement");
							droptmp.item_id = dropData.GetObject<int>("item_id");
							droptmp.repeat_type = dropData.GetObject<int>("repeat_type");
							droptmp.stage_id = dropData.GetObject<int>("stage_id");
							droptmp.type = dropData.GetObject<int>("type");
							droptmp.value = dropData.GetObject<int>("value");
							
							MissionResultDataList.ResultDetailData.RequirementDropDataList.Add(droptmp);
						}
					} else {
						// Single-object branch: it reads the same ten keys as the list branch and
						// produces a one-element list.
						Dictionary<string,object> dropData = result.GetObject<Dictionary<string,object>>( "requirementDropList" );

						RequirementDrops droptmp = new RequirementDrops();
						droptmp.condition = dropData.GetObject<int>("condition");
						droptmp.description = dropData.GetObject<string>("description");
						droptmp.drop_category = dropData.GetObject<int>("drop_category");
						droptmp.drop_no = dropData.GetObject<int>("drop_no");
						droptmp.is_requirement = dropData.GetObject<int>("is_requirement");
						droptmp.item_id = dropData.GetObject<int>("item_id");
						droptmp.repeat_type = dropData.GetObject<int>("repeat_type");
						droptmp.stage_id = dropData.GetObject<int>("stage_id");
						droptmp.type = dropData.GetObject<int>("type");
						droptmp.value = dropData.GetObject<int>("value");

						MissionResultDataList.ResultDetailData.RequirementDropDataList.Add(droptmp);
					}
				}
			}			

			//艦隊計画の単発報酬
			MissionResultDataList.ResultDetailData.shipPlanRewardDataList = null;
			// Three conditions must all hold: the key is present, the value is non-null, and the
			// value is not a List<object>. The null assignment just before this means
			// shipPlanRewardDataList stays null whenever any of them fails.
			if(result.ContainsKey ("shipPlanReward")&&result["shipPlanReward"]!=null&&result["shipPlanReward"].GetType()!=typeof(List<object>)){
				MissionResultDataList.ResultDetailData.shipPlanRewardDataList = new ShipPlanReward();
				Dictionary<string,object> shipPlanReward = new Dictionary<string, object>(); 
				shipPlanReward = result.GetObject<Dictionary<string,object>>("shipPlanReward");

				if(shipPlanReward.ContainsKey("category")){
					MissionResultDataList.ResultDetailData.shipPlanRewardDataList.category = shipPlanReward.GetObject<int>("category");
				}

				if(shipPlanReward.ContainsKey("count")){
					MissionResultDataList.ResultDetailData.shipPlanRewardDataList.count = shipPlanReward.GetObject<int>("count");
				}

				if(shipPlanReward.ContainsKey("id")){
					MissionResultDataList.ResultDetailData.shipPlanRewardDataList.id = shipPlanReward.GetObject<int>("id");
				}

				if(shipPlanReward.ContainsKey("is_first")){
					MissionResultDataList.ResultDetailData.shipPlanRewardDataList.is_first = shipPlanReward.GetObject<int>("is_first");
				}

				if(shipPlanReward.ContainsKey("item_id")){
					MissionResultDataList.ResultDetailData.shipPlanRewardDataList.item_id = shipPlanReward.GetObject<int>("item_id");
				}
				
				if(shipPlanReward.ContainsKey("plan_id")){
					MissionResultDataList.ResultDetailData.shipPlanRewardDataList.plan_id = shipPlanReward.GetObject<int>("plan_id");
				}

				if(shipPlanReward.ContainsKey("rate")){
					MissionResultDataList.ResultDetailData.shipPlanRewardDataList.rate = shipPlanReward.GetObject<int>("rate");
				}

				if(shipPlanReward.ContainsKey("total_rate")){
					MissionResultDataList.ResultDetailData.shipPlanRewardDataList.total_rate = shipPlanReward.GetObject<int>("total_rate");
				}
				
				if(shipPlanReward.ContainsKey("updated_at")){
					MissionResultDataList.ResultDetailData.shipPlanRewardDataList.updated_at = shipPlanReward.GetObject<string>("updated_at");
				}

				// The nested reward object becomes compReward, copied field by field with
				// ContainsKey checks.
				if(shipPlanReward.ContainsKey("reward")){
					Dictionary<string,object> compReward = shipPlanReward.GetObject<Dictionary<string,object>>("reward");
					MissionResultDataList.ResultDetailData.shipPlanRewardDataList.compReward = new Reward();

					if(compReward.ContainsKey("code")){
						MissionResultDataList.ResultDetailData.shipPlanRewardDataList.compReward.code = compReward.GetObject<string>("code");
					}

					if(compReward.ContainsKey("description")){
						MissionResultDataList.ResultDetailData.shipPlanRewardDataList.compReward.description = compReward.GetObject<string>("description");
					}

					if(compReward.ContainsKey("gold")){
						MissionResultDataList.ResultDetailData.shipPlanRewardDataList.compReward.gold = compReward.GetObject<int>("gold");
					}

					if(compReward.ContainsKey("gvg_skill_id")){
						MissionResultDataList.ResultDetailData.shipPlanRewardDataList.compReward.gvg_skill_id = compReward.GetObject<int>("gvg_skill_id");
					}

					if(compReward.ContainsKey("id")){
						MissionResultDataList.ResultDetailData.shipPlanRewardDataList.compReward.id = compReward.GetObject<int>("id");
					}

					if(compReward.ContainsKey("name")){
						MissionResultDataList.ResultDetailData.shipPlanRewardDataList.compReward.name = compReward.GetObject<string>("name");
					}

					if(compReward.ContainsKey("place")){
						MissionResultDataList.ResultDetailData.shipPlanRewardDataList.compReward.place = compReward.GetObject<int>("place");
					}

					if(compReward.ContainsKey("private_ship_id")){
						MissionResultDataList.ResultDetailData.shipPlanRewardDataList.compReward.private_ship_id = compReward.GetObject<int>("private_ship_id");
					}

					if(compReward.ContainsKey("quest_skill_id")){
						MissionResultDataList.ResultDetailData.shipPlanRewardDataList.compReward.quest_skill_id = compReward.GetObject<int>("quest_skill_id");
					}

					if(compReward.ContainsKey("rarity")){
						MissionResultDataList.ResultDetailData.shipPlanRewardDataList.compReward.rarity = compReward.GetObject<int>("rarity");
					}

					if(compReward.ContainsKey("updated_at")){
						MissionResultDataList.ResultDetailData.shipPlanRewardDataList.compReward.updated_at = compReward.GetObject<string>("updated_at");
					}
				}
			}

			// Once the ship_plan key exists, its value is read without null or type checks, and
			// the scalar fields are copied without ContainsKey checks.
			if (result.ContainsKey("ship_plan")) {
				MissionResultDataList.ResultDetailData.ShipPlanDataList = new ShipPlan ();
				Dictionary<string,object> ship_plan_data = new Dictionary<string, object> ();
				ship_plan_data = result.GetObject<Dictionary<string,object>>("ship_plan");
				MissionResultDataList.ResultDetailData.ShipPlanDataList.bonus_attack_correction = ship_plan_data.GetObject<int>("bonus_attack_correction");
				MissionResultDataList.ResultDetailData.ShipPlanDataList.bonus_hp_correction = ship_plan_data.GetObject<int>("bonus_hp_correction");
				MissionResultDataList.ResultDetailData.ShipPlanDataList.code = ship_plan_data.GetObject<string>("code");
				MissionResultDataList.ResultDetailData.ShipPlanDataList.description = ship_plan_data.GetObject<string>("description");
				MissionResultDataList.ResultDetailData.ShipPlanDataList.display_from = ship_plan_data.GetObject<string>("display_from");
				MissionResultDataList.ResultDetailData.ShipPlanDataList.get_condition_id = ship_plan_data.GetObject<int>("get_condition_id");
				MissionResultDataList.ResultDetailData.ShipPlanDataList.get_condition_type = ship_plan_data.GetObject<int>("get_condition_type");
				MissionResultDataList.ResultDetailData.ShipPlanDataList.grow_type = ship_plan_data.GetObject<int>("grow_type");
				MissionResultDataList.ResultDetailData.ShipPlanDataList.gvg_skill_id = ship_plan_data.GetObject<int>("gvg_skill_id");
				MissionResultDataList.ResultDetailData.ShipPlanDataList.id = ship_plan_data.GetObject<int>("id");
				// is_complete is read as a bool. The separate shipPlanComplete key above is stored
				// in shipPlanCompleteFlg.
				MissionResultDataList.ResultDetailData.ShipPlanDataList.is_complete = ship_plan_data.GetObject<bool>("is_complete");
				MissionResultDataList.ResultDetailData.ShipPlanDataList.max_lv = ship_plan_data.GetObject<int>("max_lv");
				MissionResultDataList.ResultDetailData.ShipPlanDataList.name = ship_plan_data.GetObject<string>("name");

				Dictionary<string,object> planPieceList = new Dictionary<string, object>();
				// The pieces arrive as an object keyed by piece number, not as an array.
				planPieceList = ship_plan_data.GetObject<Dictionary<string,object>>("piece");

				// The count is fixed at six: i runs from 0 to 5 and each key is built as i+1, so i
				// = 0 reads and stores key "1". Pieces under any other key are not read.
				for( int i=0; i<6; i++ ){
					Dictionary<string,object> pieceJson = planPieceList.GetObject<Dictionary<string,object>>((i+1).ToString());
					PlanPieceDetail tmpPiece = new PlanPieceDetail();
					tmpPiece.count = pieceJson.GetObject<int>("count");
					tmpPiece.id = pieceJson.GetObject<int>("id");
					tmpPiece.name = pieceJson.GetObject<string>("name");
					tmpPiece.piece_no = pieceJson.GetObject<int>("piece_no");
					tmpPiece.plan_id = pieceJson.GetObject<int>("plan_id");
					tmpPiece.updated_at = pieceJson.GetObject<string>("updated_at");
					// Stored under the same string key it was read from, so piece["3"] in the
					// model matches piece "3" in the response.
					MissionResultDataList.ResultDetailData.ShipPlanDataList.piece.Add((i+1).ToString(),tmpPiece);
				}
			}
			// spaceClear is read without a ContainsKey check, unlike the fields around it.
			MissionResultDataList.ResultDetailData.spaceClear = result.GetObject<bool> ("spaceClear");
			if (result.ContainsKey ("spaceInfo")) {
				if(result["spaceInfo"] != null){
					// spaceInfo is used only when it is a Dictionary<string, object>. A null or
					// list value leaves SpaceInfoData null.
					Type tmpType = result["spaceInfo"].GetType();
					if(tmpType==typeof(Dictionary<string,object>)){
						Dictionary<string,object> spaceInfoJson = result.GetObject<Dictionary<string,object>>("spaceInfo");
						MissionResultDataList.ResultDetailData.SpaceInfoData = new SpaceInfo();

						if(spaceInfoJson.ContainsKey("description")){
							MissionResultDataList.ResultDetailData.SpaceInfoData.description = spaceInfoJson.GetObject<string>("description");
						}

						if(spaceInfoJson.ContainsKey("end_at")){
							MissionResultDataList.ResultDetailData.SpaceInfoData.end_at = spaceInfoJson.GetObject<string>("end_at");
						}

						if(spaceInfoJson.ContainsKey("id")){
							MissionResultDataList.ResultDetailData.SpaceInfoData.id = spaceInfoJson.GetObject<int>("id");
						}

						if(spaceInfoJson.ContainsKey("name")){
							MissionResultDataList.ResultDetailData.SpaceInfoData.name = spaceInfoJson.GetObject<string>("name");
						}

						if(spaceInfoJson.ContainsKey("space_no")){
							MissionResultDataList.ResultDetailData.SpaceInfoData.space_no = spaceInfoJson.GetObject<int>("space_no");
						}

						if(spaceInfoJson.ContainsKey("start_at")){
							MissionResultDataList.ResultDetailData.SpaceInfoData.start_at = spaceInfoJson.GetObject<string>("start_at");
						}

						if(spaceInfoJson.ContainsKey("unlock_id")){
							MissionResultDataList.ResultDetailData.SpaceInfoData.unlock_id = spaceInfoJson.GetObject<int>("unlock_id");
						}

						if(spaceInfoJson.ContainsKey("updated_at")){
							MissionResultDataList.ResultDetailData.SpaceInfoData.updated_at = spaceInfoJson.GetObject<string>("updated_at");
						}
					}
				}
			}

			// A stageClear value of type List<object> is skipped; any other value is read as a
			// dictionary.
			if (result.ContainsKey ("stageClear")) {
				if(!result["stageClear"].GetType().Equals(typeof(List<object>))){
					Dictionary<string,object> stageClearJson = result.GetObject<Dictionary<string,object>>("stageClear");
					MissionResultDataList.ResultDetailData.StageClearData = new StageClear();

					if(stageClearJson.ContainsKey("clear_flag")){
						MissionResultDataList.ResultDetailData.StageClearData.clear_flag = stageClearJson.GetObject<int>("clear_flag");
					}

					if(stageClearJson.ContainsKey("cleared_count")){
						MissionResultDataList.ResultDetailData.StageClearData.cleared_count = stageClearJson.GetObject<int>("cleared_count");
					}

					if(stageClearJson.ContainsKey("high_score")){
						MissionResultDataList.ResultDetailData.StageClearData.high_score = stageClearJson.GetObject<int>("high_score");
					}

					if(stageClearJson.ContainsKey("is_highscore")){
						MissionResultDataList.ResultDetailData.StageClearData.is_highscore = stageClearJson.GetObject<bool>("is_highscore");
					}

					if(stageClearJson.ContainsKey("one_before_updated_at")){
						MissionResultDataList.ResultDetailData.StageClearData.one_before_updated_at = stageClearJson.GetObject<string>("one_before_updated_at");
					}

					if(stageClearJson.ContainsKey("score")){
						MissionResultDataList.ResultDetailData.StageClearData.score = stageClearJson.GetObject<int>("score");
					}

					if(stageClearJson.ContainsKey("stage_id")){
						MissionResultDataList.ResultDetailData.StageClearData.stage_id = stageClearJson.GetObject<int>("stage_id");
					}

					if(stageClearJson.ContainsKey("updated_at")){
						MissionResultDataList.ResultDetailData.StageClearData.updated_at = stageClearJson.GetObject<string>("updated_at");
					}
				}
			}

			// stageInfo follows the same list-skip rule as stageClear, then copies each field only
			// when present.
			if (result.ContainsKey ("stageInfo")) {

				if(!result["stageInfo"].GetType().Equals(typeof(List<object>))){
				
					Dictionary<string,object> stageInfoJson = result.GetObject<Dictionary<string,object>>("stageInfo");
					MissionResultDataList.ResultDetailData.StageInfoData = new StageInfo();
					if(stageInfoJson.ContainsKey("background")){
						MissionResultDataList.ResultDetailData.StageInfoData.background = stageInfoJson.GetObject<int>("background");
					}

					if(stageInfoJson.ContainsKey("bgm")){
						MissionResultDataList.ResultDetailData.StageInfoData.bgm = stageInfoJson.GetObject<string>("bgm");
					}

					if(stageInfoJson.ContainsKey("boss_bgm")){
						MissionResultDataList.ResultDetailData.StageInfoData.boss_bgm = stageInfoJson.GetObject<string>("boss_bgm");
					}

					if(stageInfoJson.ContainsKey("cloud_path")){
						MissionResultDataList.ResultDetailData.StageInfoData.cloud_path = stageInfoJson.GetObject<string>("cloud_path");
					}

					if(stageInfoJson.ContainsKey("daily_playable_count")){
						MissionResultDataList.ResultDetailData.StageInfoData.daily_playable_count = stageInfoJson.GetObject<int>("daily_playable_count");
					}

					if(stageInfoJson.ContainsKey("description")){
						MissionResultDataList.ResultDetailData.StageInfoData.description = stageInfoJson.GetObject<string>("description");
					}

					if(stageInfoJson.ContainsKey("exp")){
						MissionResultDataList.ResultDetailData.StageInfoData.exp = stageInfoJson.GetObject<int>("exp");
					}

					if(stageInfoJson.ContainsKey("icon")){
						MissionResultDataList.ResultDetailData.StageInfoData.icon = stageInfoJson.GetObject<int>("icon");
					}

					if(stageInfoJson.ContainsKey("icon_view_type")){
						MissionResultDataList.ResultDetailData.StageInfoData.icon_view_type = stageInfoJson.GetObject<int>("icon_view_type");
					}

					if(stageInfoJson.ContainsKey("id")){
						MissionResultDataList.ResultDetailData.StageInfoData.id = stageInfoJson.GetObject<int>("id");
					}

					if(stageInfoJson.ContainsKey("mighty_boss_flag")){
						MissionResultDataList.ResultDetailData.StageInfoData.mighty_boss_flag = stageInfoJson.GetObject<int>("mighty_boss_flag");
					}

					if(stageInfoJson.ContainsKey("mission_id")){
						MissionResultDataList.ResultDetailData.StageInfoData.mission_id = stageInfoJson.GetObject<int>("mission_id");
					}

					if(stageInfoJson.ContainsKey("name")){
						MissionResultDataList.ResultDetailData.StageInfoData.name = stageInfoJson.GetObject<string>("name");
					}

					if(stageInfoJson.ContainsKey("ship_exp")){
						MissionResultDataList.ResultDetailData.StageInfoData.ship_exp = stageInfoJson.GetObject<int>("ship_exp");
					}

					if(stageInfoJson.ContainsKey("sky_path")){
						MissionResultDataList.ResultDetailData.StageInfoData.sky_path = stageInfoJson.GetObject<string>("sky_path");
					}

					if(stageInfoJson.ContainsKey("space_id")){
						MissionResultDataList.ResultDetailData.StageInfoData.space_id = stageInfoJson.GetObject<int>("space_id");
					}

					if(stageInfoJson.ContainsKey("stage_no")){
						MissionResultDataList.ResultDetailData.StageInfoData.stage_no = stageInfoJson.GetObject<int>("stage_no");
					}

					if(stageInfoJson.ContainsKey("total_playable_count")){
						MissionResultDataList.ResultDetailData.StageInfoData.total_playable_count = stageInfoJson.GetObject<int>("total_playable_count");
					}

					if(stageInfoJson.ContainsKey("unlock_id")){
						MissionResultDataList.ResultDetailData.StageInfoData.unlock_id = stageInfoJson.GetObject<int>("unlock_id");
					}

					if(stageInfoJson.ContainsKey("updated_at")){
						MissionResultDataList.ResultDetailData.StageInfoData.updated_at = stageInfoJson.GetObject<string>("updated_at");
					}

					if(stageInfoJson.ContainsKey("use_ap")){
						MissionResultDataList.ResultDetailData.StageInfoData.use_ap = stageInfoJson.GetObject<int>("use_ap");
					}
				}
			}

		}
		// shipResult sits beside result at the top level and is parsed even when result is absent.
		// Without it, ShipDetailData stays null.
		if (data.ContainsKey ("shipResult")) {
			Dictionary<string, object> shipResult = data.GetObject<Dictionary<string, object>> ("shipResult");

			MissionResultDataList.ShipDetailData = new ShipResultDetail ();
			// beforeShip and afterShip are copied by identical blocks into separate ShipData
			// objects, so a field added to one block belongs in both.
			if(shipResult.ContainsKey("beforeShip")){
				Dictionary<string, object> beforeShip = shipResult.GetObject<Dictionary<string, object>> ("beforeShip");
				MissionResultDataList.ShipDetailData.BeforeShipData = new ShipData();

				if(beforeShip.ContainsKey("id")){
					MissionResultDataList.ShipDetailData.BeforeShipData.id = beforeShip.GetObject<int>("id");
				}

				if(beforeShip.ContainsKey("name")){
					MissionResultDataList.ShipDetailData.BeforeShipData.name = beforeShip.GetObject<string>("name");
				}

				if(beforeShip.ContainsKey("description")){
					MissionResultDataList.ShipDetailData.BeforeShipData.description = beforeShip.GetObject<string>("description");
				}

				if(beforeShip.ContainsKey("code")){
					MissionResultDataList.ShipDetailData.BeforeShipData.code = beforeShip.GetObject<string>("code");
				}

				if(beforeShip.ContainsKey("rarity")){
					MissionResultDataList.ShipDetailData.BeforeShipData.rarity = beforeShip.GetObject<int>("rarity");
				}

				if(beforeShip.ContainsKey("max_lv")){
					MissionResultDataList.ShipDetailData.BeforeShipData.max_lv = beforeShip.GetObject<int>("max_lv");
				}

				if(beforeShip.ContainsKey("grow_type")){
					MissionResultDataList.ShipDetailData.BeforeShipData.grow_type = beforeShip.GetObject<int>("grow_type");
				}

				if(beforeShip.ContainsKey("bonus_hp_correction")){
					MissionResultDataList.ShipDetailData.BeforeShipData.bonus_hp_correction = beforeShip.GetObject<int>("bonus_hp_correction");
				}

				if(beforeShip.ContainsKey("bonus_attack_correction")){
					MissionResultDataList.ShipDetailData.BeforeShipData.bonus_attack_correction = beforeShip.GetObject<int>("bonus_attack_correction");
				}

				if(beforeShip.ContainsKey("quest_skill_id")){
					MissionResultDataList.ShipDetailData.BeforeShipData.quest_skill_id = beforeShip.GetObject<int>("quest_skill_id");
				}

				if(beforeShip.ContainsKey("gvg_skill_id")){
					MissionResultDataList.ShipDetailData.BeforeShipData.gvg_skill_id = beforeShip.GetObject<int>("gvg_skill_id");
				}

				if(beforeShip.ContainsKey("get_condition_type")){
					MissionResultDataList.ShipDetailData.BeforeShipData.get_condition_type = beforeShip.GetObject<int>("get_condition_type");
				}

				if(beforeShip.ContainsKey("get_condition_id")){
					MissionResultDataList.ShipDetailData.BeforeShipData.get_condition_id = beforeShip.GetObject<int>("get_condition_id");
				}

				if(beforeShip.ContainsKey("display_from")){
					MissionResultDataList.ShipDetailData.BeforeShipData.display_from = beforeShip.GetObject<string>("display_from");
				}

				if(beforeShip.ContainsKey("updated_at")){
					MissionResultDataList.ShipDetailData.BeforeShipData.updated_at = beforeShip.GetObject<string>("updated_at");
				}

				if(beforeShip.ContainsKey("lv")){
					MissionResultDataList.ShipDetailData.BeforeShipData.lv = beforeShip.GetObject<int>("lv");
				}

				if(beforeShip.ContainsKey("exp")){
					MissionResultDataList.ShipDetailData.BeforeShipData.exp = beforeShip.GetObject<int>("exp");
				}

				if(beforeShip.ContainsKey("hp_correction")){
					MissionResultDataList.ShipDetailData.BeforeShipData.hp_correction = beforeShip.GetObject<int>("hp_correction");
				}

				if(beforeShip.ContainsKey("attack_correction")){
					MissionResultDataList.ShipDetailData.BeforeShipData.attack_correction = beforeShip.GetObject<int>("attack_correction");
				}

				// A skill object must pass three checks: key present, value non-null, and type
				// exactly Dictionary<string, object>. Otherwise the skill field stays null. Once
				// inside, all thirteen values are read without ContainsKey checks.
				if(beforeShip.ContainsKey("quest_skill")&&beforeShip["quest_skill"]!=null){
					Type tmpType = beforeShip["quest_skill"].GetType();
					if(tmpType==typeof(Dictionary<string,object>)){
						Dictionary<string, object> quest_skill = beforeShip.GetObject<Dictionary<string, object>> ("quest_skill");
						MissionResultDataList.ShipDetailData.BeforeShipData.quest_skill = new ShipQuestSkill();

						MissionResultDataList.ShipDetailData.BeforeShipData.quest_skill.action_type = quest_skill.GetObject<int>("action_type");
						MissionResultDataList.ShipDetailData.BeforeShipData.quest_skill.condition_id = quest_skill.GetObject<int>("condition_id");
						MissionResultDataList.ShipDetailData.BeforeShipData.quest_skill.description = quest_skill.GetObject<string>("description");
						MissionResultDataList.ShipDetailData.BeforeShipData.quest_skill.fire_rate = quest_skill.GetObject<int>("fire_rate");
						MissionResultDataList.ShipDetailData.BeforeShipData.quest_skill.fire_rate_2 = quest_skill.GetObject<int>("fire_rate_2");
						MissionResultDataList.ShipDetailData.BeforeShipData.quest_skill.name = quest_skill.GetObject<string>("name");
						MissionResultDataList.ShipDetailData.BeforeShipData.quest_skill.skill_category_id = quest_skill.GetObject<int>("skill_category_id");
						MissionResultDataList.ShipDetailData.BeforeShipData.quest_skill.skill_id = quest_skill.GetObject<int>("skill_id");
						MissionResultDataList.ShipDetailData.BeforeShipData.quest_skill.skill_rate = quest_skill.GetObject<int>("skill_rate");
						MissionResultDataList.ShipDetailData.BeforeShipData.quest_skill.skill_rate_2 = quest_skill.GetObject<int>("skill_rate_2");
						MissionResultDataList.ShipDetailData.BeforeShipData.quest_skill.skill_rate_3 = quest_skill.GetObject<int>("skill_rate_3");
						MissionResultDataList.ShipDetailData.BeforeShipData.quest_skill.skill_rate_4 = quest_skill.GetObject<int>("skill_rate_4");
						MissionResultDataList.ShipDetailData.BeforeShipData.quest_skill.updated_at = quest_skill.GetObject<string>("updated_at");
					}
				}

				// gvg_skill goes through the same three checks and the same thirteen reads as
				// quest_skill.
				if(beforeShip.ContainsKey("gvg_skill")&&beforeShip["gvg_skill"]!=null){
					Type tmpType = beforeShip["gvg_skill"].GetType();
					if(tmpType==typeof(Dictionary<string,object>)){
						Dictionary<string, object> gvg_skill = beforeShip.GetObject<Dictionary<string, object>> ("gvg_skill");
						MissionResultDataList.ShipDetailData.BeforeShipData.gvg_skill = new ShipGvgSkill();

						MissionResultDataList.ShipDetailData.BeforeShipData.gvg_skill.action_type = gvg_skill.GetObject<int>("action_type");
						MissionResultDataList.ShipDetailData.BeforeShipData.gvg_skill.condition_id = gvg_skill.GetObject<int>("condition_id");
						MissionResultDataList.ShipDetailData.BeforeShipData.gvg_skill.description = gvg_skill.GetObject<string>("description");
						MissionResultDataList.ShipDetailData.BeforeShipData.gvg_skill.fire_rate = gvg_skill.GetObject<int>("fire_rate");
						MissionResultDataList.ShipDetailData.BeforeShipData.gvg_skill.fire_rate_2 = gvg_skill.GetObject<int>("fire_rate_2");
						MissionResultDataList.ShipDetailData.BeforeShipData.gvg_skill.name = gvg_skill.GetObject<string>("name");
						MissionResultDataList.ShipDetailData.BeforeShipData.gvg_skill.skill_category_id = gvg_skill.GetObject<int>("skill_category_id");
						MissionResultDataList.ShipDetailData.BeforeShipData.gvg_skill.skill_id = gvg_skill.GetObject<int>("skill_id");
						MissionResultDataList.ShipDetailData.BeforeShipData.gvg_skill.skill_rate = gvg_skill.GetObject<int>("skill_rate");
						MissionResultDataList.ShipDetailData.BeforeShipData.gvg_skill.skill_rate_2 = gvg_skill.GetObject<int>("skill_rate_2");
						MissionResultDataList.ShipDetailData.BeforeShipData.gvg_skill.skill_rate_3 = gvg_skill.GetObject<int>("skill_rate_3");
						MissionResultDataList.ShipDetailData.BeforeShipData.gvg_skill.skill_rate_4 = gvg_skill.GetObject<int>("skill_rate_4");
						MissionResultDataList.ShipDetailData.BeforeShipData.gvg_skill.updated_at = gvg_skill.GetObject<string>("updated_at");
					}
				}

				if(beforeShip.ContainsKey("user_id")){
					MissionResultDataList.ShipDetailData.BeforeShipData.user_id = beforeShip.GetObject<int>("user_id");
				}

				if(beforeShip.ContainsKey("ship_id")){
					MissionResultDataList.ShipDetailData.BeforeShipData.ship_id = beforeShip.GetObject<int>("ship_id");
				}

				if(beforeShip.ContainsKey("created_at")){
					MissionResultDataList.ShipDetailData.BeforeShipData.created_at = beforeShip.GetObject<string>("created_at");
				}

				if(beforeShip.ContainsKey("currentTotalExp")){
					MissionResultDataList.ShipDetailData.BeforeShipData.currentTotalExp = beforeShip.GetObject<int>("currentTotalExp");
				}

				if(beforeShip.ContainsKey("nextRestExp")){
					MissionResultDataList.ShipDetailData.BeforeShipData.nextRestExp = beforeShip.GetObject<int>("nextRestExp");
				}

				if(beforeShip.ContainsKey("nextTotalExp")){
					MissionResultDataList.ShipDetailData.BeforeShipData.nextTotalExp = beforeShip.GetObject<int>("nextTotalExp");
				}

				if(beforeShip.ContainsKey("gaugeExp")){
					MissionResultDataList.ShipDetailData.BeforeShipData.gaugeExp = beforeShip.GetObject<float>("gaugeExp");
				}
			}

			// The ship level-up flag is read as a bool from shipResult itself, between the two
			// snapshots.
			if(shipResult.ContainsKey("isLevelUp")){
				MissionResultDataList.ShipDetailData.isLevelUp = shipResult.GetObject<bool>("isLevelUp");
			}

			// Mirrors the beforeShip block, filling AfterShipData with the same guards.
			if(shipResult.ContainsKey("afterShip")){
				Dictionary<string, object> afterShip = shipResult.GetObject<Dictionary<string, object>> ("afterShip");
				MissionResultDataList.ShipDetailData.AfterShipData = new ShipData();

				if(afterShip.ContainsKey("id")){
					MissionResultDataList.ShipDetailData.AfterShipData.id = afterShip.GetObject<int>("id");
				}

				if(afterShip.ContainsKey("name")){
					MissionResultDataList.ShipDetailData.AfterShipData.name = afterShip.GetObject<string>("name");
				}

				if(afterShip.ContainsKey("description")){
					MissionResultDataList.ShipDetailData.AfterShipData.description = afterShip.GetObject<string>("description");
				}

				if(afterShip.ContainsKey("code")){
					MissionResultDataList.ShipDetailData.AfterShipData.code = afterShip.GetObject<string>("code");
				}

				if(afterShip.ContainsKey("rarity")){
					MissionResultDataList.ShipDetailData.AfterShipData.rarity = afterShip.GetObject<int>("rarity");
				}

				if(afterShip.ContainsKey("max_lv")){
					MissionResultDataList.ShipDetailData.AfterShipData.max_lv = afterShip.GetObject<int>("max_lv");
				}

				if(afterShip.ContainsKey("grow_type")){
					MissionResultDataList.ShipDetailData.AfterShipData.grow_type = afterShip.GetObject<int>("grow_type");
				}

				if(afterShip.ContainsKey("bonus_hp_correction")){
					MissionResultDataList.ShipDetailData.AfterShipData.bonus_hp_correction = afterShip.GetObject<int>("bonus_hp_correction");
				}

				if(afterShip.ContainsKey("bonus_attack_correction")){
					MissionResultDataList.ShipDetailData.AfterShipData.bonus_attack_correction = afterShip.GetObject<int>("bonus_attack_correction");
				}

				if(afterShip.ContainsKey("quest_skill_id")){
					MissionResultDataList.ShipDetailData.AfterShipData.quest_skill_id = afterShip.GetObject<int>("quest_skill_id");
				}

				if(afterShip.ContainsKey("gvg_skill_id")){
					MissionResultDataList.ShipDetailData.AfterShipData.gvg_skill_id = afterShip.GetObject<int>("gvg_skill_id");
				}

				if(afterShip.ContainsKey("get_condition_type")){
					MissionResultDataList.ShipDetailData.AfterShipData.get_condition_type = afterShip.GetObject<int>("get_condition_type");
				}

				if(afterShip.ContainsKey("get_condition_id")){
					MissionResultDataList.ShipDetailData.AfterShipData.get_condition_id = afterShip.GetObject<int>("get_condition_id");
				}

				if(afterShip.ContainsKey("display_from")){
					MissionResultDataList.ShipDetailData.AfterShipData.display_from = afterShip.GetObject<string>("display_from");
				}

				if(afterShip.ContainsKey("updated_at")){
					MissionResultDataList.ShipDetailData.AfterShipData.updated_at = afterShip.GetObject<string>("updated_at");
				}

				if(afterShip.ContainsKey("lv")){
					MissionResultDataList.ShipDetailData.AfterShipData.lv = afterShip.GetObject<int>("lv");
				}

				if(afterShip.ContainsKey("exp")){
					MissionResultDataList.ShipDetailData.AfterShipData.exp = afterShip.GetObject<int>("exp");
				}

				if(afterShip.ContainsKey("hp_correction")){
					MissionResultDataList.ShipDetailData.AfterShipData.hp_correction = afterShip.GetObject<int>("hp_correction");
				}

				if(afterShip.ContainsKey("attack_correction")){
					MissionResultDataList.ShipDetailData.AfterShipData.attack_correction = afterShip.GetObject<int>("attack_correction");
				}

				// Same three checks as for the before snapshot's quest_skill.
				if(afterShip.ContainsKey("quest_skill")&&afterShip["quest_skill"]!=null){
					Type tmpType = afterShip["quest_skill"].GetType();
					if(tmpType==typeof(Dictionary<string,object>)){
						Dictionary<string, object> quest_skill = afterShip.GetObject<Dictionary<string, object>> ("quest_skill");
						MissionResultDataList.ShipDetailData.AfterShipData.quest_skill = new ShipQuestSkill();

						MissionResultDataList.ShipDetailData.AfterShipData.quest_skill.action_type = quest_skill.GetObject<int>("action_type");
						MissionResultDataList.ShipDetailData.AfterShipData.quest_skill.condition_id = quest_skill.GetObject<int>("condition_id");
						MissionResultDataList.ShipDetailData.AfterShipData.quest_skill.description = quest_skill.GetObject<string>("description");
						MissionResultDataList.ShipDetailData.AfterShipData.quest_skill.fire_rate = quest_skill.GetObject<int>("fire_rate");
						MissionResultDataList.ShipDetailData.AfterShipData.quest_skill.fire_rate_2 = quest_skill.GetObject<int>("fire_rate_2");
						MissionResultDataList.ShipDetailData.AfterShipData.quest_skill.name = quest_skill.GetObject<string>("name");
						MissionResultDataList.ShipDetailData.AfterShipData.quest_skill.skill_category_id = quest_skill.GetObject<int>("skill_category_id");
						MissionResultDataList.ShipDetailData.AfterShipData.quest_skill.skill_id = quest_skill.GetObject<int>("skill_id");
						MissionResultDataList.ShipDetailData.AfterShipData.quest_skill.skill_rate = quest_skill.GetObject<int>("skill_rate");
						MissionResultDataList.ShipDetailData.AfterShipData.quest_skill.skill_rate_2 = quest_skill.GetObject<int>("skill_rate_2");
						MissionResultDataList.ShipDetailData.AfterShipData.quest_skill.skill_rate_3 = quest_skill.GetObject<int>("skill_rate_3");
						MissionResultDataList.ShipDetailData.AfterShipData.quest_skill.skill_rate_4 = quest_skill.GetObject<int>("skill_rate_4");
						MissionResultDataList.ShipDetailData.AfterShipData.quest_skill.updated_at = quest_skill.GetObject<string>("updated_at");
					}
				}

				// Same three checks as for the before snapshot's gvg_skill.
				if(afterShip.ContainsKey("gvg_skill")&&afterShip["gvg_skill"]!=null){
					Type tmpType = afterShip["gvg_skill"].GetType();
					if(tmpType==typeof(Dictionary<string,object>)){
						Dictionary<string, object> gvg_skill = afterShip.GetObject<Dictionary<string, object>> ("gvg_skill");
						MissionResultDataList.ShipDetailData.AfterShipData.gvg_skill = new ShipGvgSkill();

						MissionResultDataList.ShipDetailData.AfterShipData.gvg_skill.action_type = gvg_skill.GetObject<int>("action_type");
						MissionResultDataList.ShipDetailData.AfterShipData.gvg_skill.condition_id = gvg_skill.GetObject<int>("condition_id");
						MissionResultDataList.ShipDetailData.AfterShipData.gvg_skill.description = gvg_skill.GetObject<string>("description");
						MissionResultDataList.ShipDetailData.AfterShipData.gvg_skill.fire_rate = gvg_skill.GetObject<int>("fire_rate");
						MissionResultDataList.ShipDetailData.AfterShipData.gvg_skill.fire_rate_2 = gvg_skill.GetObject<int>("fire_rate_2");
						MissionResultDataList.ShipDetailData.AfterShipData.gvg_skill.name = gvg_skill.GetObject<string>("name");
						MissionResultDataList.ShipDetailData.AfterShipData.gvg_skill.skill_category_id = gvg_skill.GetObject<int>("skill_category_id");
						MissionResultDataList.ShipDetailData.AfterShipData.gvg_skill.skill_id = gvg_skill.GetObject<int>("skill_id");
						MissionResultDataList.ShipDetailData.AfterShipData.gvg_skill.skill_rate = gvg_skill.GetObject<int>("skill_rate");
						MissionResultDataList.ShipDetailData.AfterShipData.gvg_skill.skill_rate_2 = gvg_skill.GetObject<int>("skill_rate_2");
						MissionResultDataList.ShipDetailData.AfterShipData.gvg_skill.skill_rate_3 = gvg_skill.GetObject<int>("skill_rate_3");
						MissionResultDataList.ShipDetailData.AfterShipData.gvg_skill.skill_rate_4 = gvg_skill.GetObject<int>("skill_rate_4");
						MissionResultDataList.ShipDetailData.AfterShipData.gvg_skill.updated_at = gvg_skill.GetObject<string>("updated_at");
					}
				}

				if(afterShip.ContainsKey("user_id")){
					MissionResultDataList.ShipDetailData.AfterShipData.user_id = afterShip.GetObject<int>("user_id");
				}

				if(afterShip.ContainsKey("ship_id")){
					MissionResultDataList.ShipDetailData.AfterShipData.ship_id = afterShip.GetObject<int>("ship_id");
				}

				if(afterShip.ContainsKey("created_at")){
					MissionResultDataList.ShipDetailData.AfterShipData.created_at = afterShip.GetObject<string>("created_at");
				}

				if(afterShip.ContainsKey("currentTotalExp")){
					MissionResultDataList.ShipDetailData.AfterShipData.currentTotalExp = afterShip.GetObject<int>("currentTotalExp");
				}

				if(afterShip.ContainsKey("nextRestExp")){
					MissionResultDataList.ShipDetailData.AfterShipData.nextRestExp = afterShip.GetObject<int>("nextRestExp");
				}

				if(afterShip.ContainsKey("nextTotalExp")){
					MissionResultDataList.ShipDetailData.AfterShipData.nextTotalExp = afterShip.GetObject<int>("nextTotalExp");
				}

				if(afterShip.ContainsKey("gaugeExp")){
					MissionResultDataList.ShipDetailData.AfterShipData.gaugeExp = afterShip.GetObject<float>("gaugeExp");
				}
			}

		}
	}

	/// <summary>
	/// Copies the optional fields of one reward info object into addReward.FirstRewardDetail, then
	/// appends addReward to ResultDetailData.FirstRewardData. Both callers create FirstRewardDetail
	/// and the FirstRewardData list before calling, and both must exist for this method to run.
	/// Each key is guarded, so missing keys keep their defaults, and the gained label set by the
	/// caller is left untouched.
	/// </summary>
	private void SetReword(FirstReward addReward,Dictionary<string,object> rewardDetail){
		if(rewardDetail.ContainsKey("char_type")){
			addReward.FirstRewardDetail.char_type = rewardDetail.GetObject<int>("char_type");
		}

		if(rewardDetail.ContainsKey("cost")){
			addReward.FirstRewardDetail.cost = rewardDetail.GetObject<int>("cost");
		}

		if(rewardDetail.ContainsKey("cp")){
			addReward.FirstRewardDetail.cp = rewardDetail.GetObject<int>("cp");
		}

		if(rewardDetail.ContainsKey("description")){
			addReward.FirstRewardDetail.description = rewardDetail.GetObject<string>("description");
		}

		if(rewardDetail.ContainsKey("display_from")){
			addReward.FirstRewardDetail.display_from = rewardDetail.GetObject<string>("display_from");
		}

		if(rewardDetail.ContainsKey("element")){
			addReward.FirstRewardDetail.element = rewardDetail.GetObject<int>("element");
		}

		if(rewardDetail.ContainsKey("emblem")){
			addReward.FirstRewardDetail.emblem = rewardDetail.GetObject<int>("emblem");
		}

		if(rewardDetail.ContainsKey("group")){
			addReward.FirstRewardDetail.group = rewardDetail.GetObject<int>("group");
		}

		if(rewardDetail.ContainsKey("grow_type")){
			addReward.FirstRewardDetail.grow_type = rewardDetail.GetObject<int>("grow_type");
		}

		if(rewardDetail.ContainsKey("gvg_regular_skill_id")){
			addReward.FirstRewardDetail.gvg_regular_skill_id = rewardDetail.GetObject<int>("gvg_regular_skill_id");
		}

		if(rewardDetail.ContainsKey("gvg_regular_skill_id_open_limit_break_count")){
			addReward.FirstRewardDetail.gvg_regular_skill_id_open_limit_break_count = rewardDetail.GetObject<int>("gvg_regular_skill_id_open_limit_break_count");
		}

		if(rewardDetail.ContainsKey("gvg_support_skill_id")){
			addReward.FirstRewardDetail.gvg_support_skill_id = rewardDetail.GetObject<int>("gvg_support_skill_id");
		}

		if(rewardDetail.ContainsKey("gvg_support_skill_id_open_limit_break_count")){
			addReward.FirstRewardDetail.gvg_support_skill_id_open_limit_break_count = rewardDetail.GetObject<int>("gvg_support_skill_id_open_limit_break_count");
		}

		if(rewardDetail.ContainsKey("id")){
			addReward.FirstRewardDetail.id = rewardDetail.GetObject<int>("id");
		}

		if(rewardDetail.ContainsKey("interval_time")){
			addReward.FirstRewardDetail.interval_time = rewardDetail.GetObject<int>("interval_time");
		}

		if(rewardDetail.ContainsKey("limit_break_count")){
			addReward.FirstRewardDetail.limit_break_count = rewardDetail.GetObject<int>("limit_break_count");
		}

		if(rewardDetail.ContainsKey("max_attack")){
			addReward.FirstRewardDetail.max_attack = rewardDetail.GetObject<int>("max_attack");
		}

		if(rewardDetail.ContainsKey("max_hp")){
			addReward.FirstRewardDetail.max_hp = rewardDetail.GetObject<int>("max_hp");
		}

		if(rewardDetail.ContainsKey("message")){
			addReward.FirstRewardDetail.message = rewardDetail.GetObject<string>("message");
		}

		if(rewardDetail.ContainsKey("min_attack")){
			addReward.FirstRewardDetail.min_attack = rewardDetail.GetObject<int>("min_attack");
		}

		if(rewardDetail.ContainsKey("min_hp")){
			addReward.FirstRewardDetail.min_hp = rewardDetail.GetObject<int>("min_hp");
		}

		if(rewardDetail.ContainsKey("name")){
			addReward.FirstRewardDetail.name = rewardDetail.GetObject<string>("name");
		}

		// The response key count goes into the field cnt, not into a field named count.
		if(rewardDetail.ContainsKey("count")){
			addReward.FirstRewardDetail.cnt = rewardDetail.GetObject<int>("count");
		}

		if(rewardDetail.ContainsKey("quest_skill_id")){
			addReward.FirstRewardDetail.quest_skill_id = rewardDetail.GetObject<int>("quest_skill_id");
		}

		if(rewardDetail.ContainsKey("quest_skill_id_open_limit_break_count")){
			addReward.FirstRewardDetail.quest_skill_id_open_limit_break_count = rewardDetail.GetObject<int>("quest_skill_id_open_limit_break_count");
		}

		if(rewardDetail.ContainsKey("rarity")){
			addReward.FirstRewardDetail.rarity = rewardDetail.GetObject<int>("rarity");
		}

		if(rewardDetail.ContainsKey("ship_skill_p")){
			addReward.FirstRewardDetail.ship_skill_p = rewardDetail.GetObject<int>("ship_skill_p");
		}

		if(rewardDetail.ContainsKey("updated_at")){
			addReward.FirstRewardDetail.updated_at = rewardDetail.GetObject<int>("updated_at");
		}

		// The append happens here rather than in the caller's loop, so each call adds exactly one
		// entry, in the order the caller's loop visits the list.
		MissionResultDataList.ResultDetailData.FirstRewardData.Add(addReward);
	}


}
