/*
 * Holds per-stage gold, experience, CP and ship experience multipliers for a campaign, keyed by
 * campaign and stage. Rows reach the list through the campaign id that MCampaignMission registers.
 * Each loaded row then registers its own stage id with the quest stage list, so MQuestStage can
 * resolve it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class MCampaignMissionStage : BaseMasterModel {
	public static readonly string TABLE_NAME = "m_campaign_mission_stage";
	public static readonly string PRIMARY_KEY = "campaign_id";
	public static readonly string SUB_PRIMARY_KEY = "stage_id";
	public static readonly string SELECT_COLUMN = "campaign_id,stage_id,gold_rate,exp_rate,cp_rate,ship_exp_rate";
	public static readonly string QUERY = string.Format ("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	private int          campaign_id;
	private int          stage_id;
	private float 			 gold_rate;
	private float        exp_rate;
	private float        cp_rate;
	private float        ship_exp_rate;

	public int CampaignId {get { return campaign_id; }}
	public int StageId {get { return stage_id; }}
	public float GoldRate {get { return gold_rate; }}
	public float ExpRate {get { return exp_rate; }}
	public float CpRate {get { return cp_rate; }}
	public float ShipExpRate { get { return ship_exp_rate; } }
	/// <summary>
	/// Looked up fresh on each access by stage_id.
	/// </summary>
	public MQuestStage MQuestStage {get { return MasterDataManager.Instance.MQuestStageList.Get (StageId); }}

	private string[] column_names = SELECT_COLUMN.Split(',');

	public MCampaignMissionStage() {}
	public MCampaignMissionStage(SQLiteQuery qr) : base(qr) {}
	public MCampaignMissionStage(Dictionary<string, object> data)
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

		// Runs for every row without a period check, and after the loop so StageId is already set.
		MasterDataManager.Instance.MQuestStageList.AddLoadingId(StageId);
		//クエスト関係の情報
	}

	/// <summary>
	/// Matches campaign_id, not stage_id, so one id selects every stage row of a campaign, the same
	/// id MCampaignMission passes in.
	/// </summary>
	public override bool CheckId(int id)
	{
		return campaign_id == id;
	}
}

/* データから編集する場合はここも。
 * クラス間のつながり、masterdatamanager
 */
