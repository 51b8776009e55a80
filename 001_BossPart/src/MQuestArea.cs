/*
 * Represents one quest area row from m_quest_area and joins it with live data: master lookups go
 * through the MasterDataManager singleton and player progress through the UserDataManager
 * singleton, both captured as each instance is created. LoadSQLData fills the SELECT_COLUMN fields
 * by reflection and then, when the inherited Period flag is set, queues the area's drop id in the
 * drop and drop-addition lists. Unlocked, IsClear and IsPlay read the player's area records on
 * every call, while QuestDropAll is copied once and cached.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

public class MQuestArea : BaseMasterModel
{
	public static readonly string TABLE_NAME = "m_quest_area";
	public static readonly string PRIMARY_KEY = "stage_id";
	public static readonly string SELECT_COLUMN = "id,stage_id,area_no,name,description,unlock_id,use_ap,background,exp,ship_exp,gold,cp,drop_id,daily_playable_count,total_playable_count,icon,icon_view_type";
	public static readonly string QUERY = string.Format ("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	public int Id { get { return this.id; } }

	public int StageId { get { return this.stage_id; } }

	public int AreaNo { get { return this.area_no; } }

	public string Name { get { return this.name; } }

	public string Description { get { return this.description; } }

	public int UnlockId { get { return this.unlock_id; } }

	public int UseAp { get { return this.use_ap; } }

	public int Background { get { return this.background; } }

	public int Exp { get { return this.exp; } }

	public int ShipExp { get { return this.ship_exp; } }

	public int Gold { get { return this.gold; } }

	public int Cp { get { return this.cp; } }

	public int DropId { get { return this.drop_id; } }

	public int DropRate { get { return this.drop_rate; } }

	public int DailyPlayableCount { get { return this.daily_playable_count; } }

	public int TotalPlayableCount { get { return this.total_playable_count; } }

	public string Icon { get { return this.icon; } }

	public int IconViewType { get { return this.icon_view_type; } }

	/// <summary>
	/// Looked up again on every access; nothing is cached.
	/// </summary>
	public MQuestStage QuestStage { get { return this.masterDataManager.MQuestStageList.Get (stage_id); } }

	public int MaxBattlePhase { get { return this.userDataManager.QuestAreaDatas [this.id].PhaseNo; } }

	public MQuestDropAddition[] QuestDropAddtions { get { return this.masterDataManager.MQuestDropAdditionList.Gets (drop_id); } }

	/// <summary>
	/// Built on first access by copying the player's QuestDrops for this area into a new list;
	/// later changes to that source are not seen through this property.
	/// </summary>
	public List<AreaDataModel.DropData> QuestDropAll {
		get {
			if (this.questDropAll == null) {
				this.questDropAll = new List<AreaDataModel.DropData> ();
				AreaDataModel adm = this.userDataManager.QuestAreaDatas [this.Id];
				this.questDropAll.AddRange (adm.QuestDrops);
			}

			return this.questDropAll;
		}
	}

	public bool Unlocked {
		get {
			// An UnlockId of 0 means no prerequisite; otherwise the area named by UnlockId needs a
			// player record that is cleared. Example: UnlockId 5 with no record for 5 gives false.
			if (this.UnlockId == 0)
				return true;
			else
				return this.userDataManager.UserQuestAreas.ContainsKey (this.UnlockId) && this.userDataManager.UserQuestAreas [this.UnlockId].IsClear;
		}
	}

	public bool IsClear {
		get {
			// A missing player record counts as not cleared.
			if (this.userDataManager.UserQuestAreas.ContainsKey (this.Id))
				return this.userDataManager.UserQuestAreas [this.Id].IsClear;
			else
				return false;	
		}
	}

	public bool IsPlay {
		get {
			// Unlike IsClear, a missing player record counts as playable.
			if (this.userDataManager.UserQuestAreas.ContainsKey (this.Id))
				return this.userDataManager.UserQuestAreas [this.Id].IsPlay;
			else
				return true;
		}
	}

	private int id;

	private int stage_id;

	private int area_no;

	private string name;

	private string description;

	private int unlock_id;

	private int use_ap;

	private int background;

	private int exp;

	private int ship_exp;

	private int cp;

	private int gold;

	private int drop_id;

	private int drop_rate;

	private int daily_playable_count;

	private int total_playable_count;

	private string icon;

	private int icon_view_type;

	private List<AreaDataModel.DropData> questDropAll;

	private string[] column_names = SELECT_COLUMN.Split (',');

	/// <summary>
	/// Read once from the singletons as each instance is created and reused by every property
	/// above.
	/// </summary>
	private MasterDataManager masterDataManager = MasterDataManager.Instance;
	private UserDataManager userDataManager = UserDataManager.Instance;

	public MQuestArea ()
	{
	}

	public MQuestArea (SQLiteQuery qr) : base (qr)
	{
	}

	public MQuestArea (Dictionary<string, object> data)
	{
		foreach (string column in this.column_names) {
			FieldInfo member = base.GetType ().GetField (column, BindingFlags.Instance | BindingFlags.NonPublic);
			this.SetValueForMember (column, data [column], member);
		}
	}

	public override void LoadSQLData (SQLiteQuery qr)
	{
		foreach (string column in this.column_names) {
			FieldInfo member = base.GetType ().GetField (column, BindingFlags.Instance | BindingFlags.NonPublic);
			this.SetSQLData (qr, column, member);
		}

		// Has to follow the field loop because it reads DropId from the loaded drop_id column; the
		// same id is queued in both lists so the drop rows and QuestDropAddtions can be found
		// later.
		if (this.Period) {
			this.masterDataManager.MQuestDropList.AddLoadingId (this.DropId);
			this.masterDataManager.MQuestDropAdditionList.AddLoadingId (this.DropId);
		}
	}

	public override bool CheckId (int id)
	{
		// Matches on the id column, not on stage_id named in PRIMARY_KEY.
		return this.Id == id;
	}
}
