/*
 * Wraps a user's progress on one quest area: clear count, high score and play flag from the
 * record. It joins to master data by area id. The stage id and the unlock state come from the
 * master area, not from the user record.
 */
using UnityEngine;
using System.Collections.Generic;

public class TUserQuestArea : BaseModel 
{
	readonly static string KEY_AREA_ID = "area_id";
	readonly static string KEY_CLEARED_COUNT = "cleared_count";
	readonly static string KEY_HIGH_SCORE = "high_score";
	readonly static string KEY_IS_PLAY = "is_play";

	public TUserQuestArea() {}

	public TUserQuestArea(Dictionary<string, object> data) 
		: base(data) {}

	/// <summary>
	/// Resolved through the master area (AreaId → MQuestArea.StageId), because the user record
	/// stores no stage id.
	/// </summary>
	public int StageId { 
		get { return QuestArea.StageId; }}

	public int AreaId { 
		get { return GetInt(KEY_AREA_ID); }}

	public int ClearedCount { 
		get { return GetInt(KEY_CLEARED_COUNT); }}

	public int HighScore { 
		get { return GetInt(KEY_HIGH_SCORE); }}

	public bool IsPlay { 
		// The server sends the flag as an int, and any non-zero value counts as played.
		get { return GetInt(KEY_IS_PLAY) != 0; }}

	public MQuestStage QuestStage { 
		get { return MasterDataManager.Instance.MQuestStageList.Get(StageId); }}

	public MQuestArea QuestArea { 
		get { return MasterDataManager.Instance.MQuestAreaList.Get(AreaId); }}

	public bool IsClear {
		get { return ClearedCount > 0; }
	}

	public bool Unlocked {
		get { return QuestArea.Unlocked; }
	}

}
