/*
 * Wraps a user's progress on one quest stage, read from the record's dictionary by key. Building
 * it from data queues the stage id for master loading. Campaign bonus rates are filled separately
 * by SetCampaignMission. Event status is set separately by SetEventMission. CampainMissionLabel
 * turns those rates and the AP discount into colour-tagged label text. Master stage data and the
 * user's areas for this stage are looked up on each access.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TUserQuestStage : BaseModel 
{
	readonly static string KEY_STAGE_ID = "stage_id";
	readonly static string KEY_IS_CLEARED = "is_cleared";
	readonly static string KEY_IS_PLAY = "is_play";
	readonly static string KEY_PLAN_COMP = "plan_complete";
	readonly static string KEY_CAMPAIGN_AP = "campaign_ap";
	readonly static string KEY_CAMPAIGN_MISSION = "campaign_mission";
	readonly static string KEY_GOLD_RATE = "gold_rate";
	readonly static string KEY_EXP_RATE = "exp_rate";
	readonly static string KEY_CP_RATE = "cp_rate";
	readonly static string KEY_SHIP_EXP_RATE = "ship_exp_rate";
	readonly static string KEY_DROP_CATEGORY = "drop_category";
	readonly static string KEY_DROP_UP_RATE = "drop_up_rate";

	bool eventMission;

	public TUserQuestStage() {}

	public TUserQuestStage(Dictionary<string, object> data) 
		 : base(data) {
		// Registers the stage id so the master stage list loads that row.
		MasterDataManager.Instance.MQuestStageList.AddLoadingId(StageId);
	}


	public int StageId { 
		get { return GetInt(KEY_STAGE_ID); }}
	
	public bool IsCleared { 
		get { return GetInt(KEY_IS_CLEARED) != 0; }}

	public bool IsPlay { 
		get { return GetInt(KEY_IS_PLAY) != 0; }}

	public bool PlanComplete { 
		get { return GetInt(KEY_PLAN_COMP) != 0; }}

	public int CampaignAp { 
		get { return GetInt(KEY_CAMPAIGN_AP); }}

	/// <summary>
	/// These campaign values stay 0 (or null for DropCategory) until SetCampaignMission finds a
	/// campaign entry.
	/// </summary>
	public float GoldRate { get; private set; }
	public float ExpRate { get; private set; }
	public float CpRate { get; private set; }
	public float ShipExpRate { get; private set; }
	public float DropUpRate { get; private set; }
	public string DropCategory { get; private set; }

	public bool EventMission {
		get {
			return eventMission;
		}
	}

	public Texture2D StageListImage {
		get {
			return QuestStage.StageListTexture;
		}
	}

	public Texture2D AreaListImage {
		get {
			return QuestStage.AreaListTexture;
		}
	}

	public MQuestStage QuestStage {
		get {
			// Scans the master rows on each call. First throws if no row has this stage id.
			return (from row in MasterDataManager.Instance.MQuestStageList.Data where row.Id == StageId select row).First();
		}
	}

	/// <summary>
	/// Collects the user's areas whose master stage matches this stage. The result is rebuilt from
	/// the user data on every access.
	/// </summary>
	public TUserQuestArea[] TUserQuestAreas {
		get {
			return (from area in BaseSingleton<UserDataManager>.Instance.UserQuestAreas
				where area.Value.StageId == StageId 
				select area.Value).ToArray();
		}
	}

	public void SetCampaignMission( Dictionary<string, object> data ) 
	{
		// Without a campaign entry the rates keep their earlier values, so a later call with no
		// campaign doesn't reset them.
		if( !data.ContainsKey(KEY_CAMPAIGN_MISSION ) )
			return;

		var campaignMission = data.GetObject<Dictionary<string,object>>( KEY_CAMPAIGN_MISSION );
		GoldRate = campaignMission.GetObject<float>( KEY_GOLD_RATE );
		ExpRate = campaignMission.GetObject<float>( KEY_EXP_RATE );
		CpRate = campaignMission.GetObject<float>( KEY_CP_RATE );
		ShipExpRate = campaignMission.GetObject<float>( KEY_SHIP_EXP_RATE );
		DropUpRate = campaignMission.GetObject<float>(KEY_DROP_UP_RATE);
		DropCategory = campaignMission.GetObject<string>(KEY_DROP_CATEGORY);
	}

	/// <summary>
	/// Shows only the first positive bonus, in the order EXP, ship EXP, GOLD, CP, then drop
	/// category. The AP discount is appended after it. invalid is true when a bonus line was
	/// written, and then a newline separates the AP line. Example: ExpRate 2 and CampaignAp 30 give
	/// the EXP line, a newline, then the AP line with 30. The bracketed hex codes are the UI
	/// label's colour tags.
	/// </summary>
	public string CampainMissionLabel()
	{
		var invalid = true;
		string returnStr = string.Empty;

		if (this.ExpRate > 0f)
		{
			returnStr += "[FFFFFF]EXP[FFFF00]" + this.ExpRate.ToString() + "倍!!" ;
		}
		else if (this.ShipExpRate > 0f)
		{
			returnStr +=  "[FFFFFF]船EXP[FFFF00]" + this.ShipExpRate.ToString() + "倍!!";
		}
		else if (this.GoldRate > 0f)
		{
			returnStr += "[FFFFFF]GOLD[FFFF00]" + this.GoldRate.ToString() + "倍!!";
		}
		else if (this.CpRate > 0f)
		{
			returnStr += "[FFFFFF]CP[FFFF00]" + this.CpRate.ToString() + "倍!!";
		}
		else if (this.DropCategory != null && !this.DropCategory.Equals(string.Empty) )
		{
			returnStr +=  "[FFFFFF]" + this.DropCategory + "[FFFF00]獲得率UP!!";
		}
		else
		{
			invalid = false;
		}

		if ( CampaignAp > 0)
		{
			if (invalid)
			{
				returnStr += "\n";
			}
			returnStr += "[FFFFFF]消費AP[FF0000]" + CampaignAp.ToString() + "%減!!";
		}
		
		return returnStr;
	}

	public void SetEventMission(object eventFlag)
	{
		// Any non-null flag object marks an event mission, whatever its value.
		this.eventMission = eventFlag != null ? true : false;
	}

}
