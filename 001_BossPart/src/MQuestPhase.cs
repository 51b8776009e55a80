/*
 * Describes one battle phase of a quest area from m_quest_phase, with up to five enemy-group
 * slots, each an id and an appear rate. LoadSQLData fills the columns by reflection and queues
 * every positive group id in MEnemyGroupList, which EnemyGroups later searches. EnemyGroupIdAll,
 * EnemyGroups and GroupDrops build on each other in that order and each is computed once and
 * cached, so calling them before the enemy-group or drop lists are loaded keeps whatever those
 * lists held at that moment.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

public class MQuestPhase : BaseMasterModel
{
	public static readonly string TABLE_NAME = "m_quest_phase";
	public static readonly string PRIMARY_KEY = "area_id";
	public static readonly string SUB_PRIMARY_KEY = "phase_no";
	public static readonly string SELECT_COLUMN = "area_id,phase_no,enemy_group_id_1,appear_rate_1,enemy_group_id_2,appear_rate_2,enemy_group_id_3,appear_rate_3,enemy_group_id_4,appear_rate_4,enemy_group_id_5,appear_rate_5";
	public static readonly string QUERY = string.Format ("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	public int AreaId { get { return this.area_id; } }
	public int PhaseNo { get { return this.phase_no; } }
	public int EnemyGroupId1 { get { return this.enemy_group_id_1; } }
	public int AppearRate1 { get { return this.appear_rate_1; } }
	public int EnemyGroupId2 { get { return this.enemy_group_id_2; } }
	public int AppearRate2 { get { return this.appear_rate_2; } }
	public int EnemyGroupId3 { get { return this.enemy_group_id_3; } }
	public int AppearRate3 { get { return this.appear_rate_3; } }
	public int EnemyGroupId4 { get { return this.enemy_group_id_4; } }
	public int AppearRate4 { get { return this.appear_rate_4; } }
	public int EnemyGroupId5 { get { return this.enemy_group_id_5; } }
	public int AppearRate5 { get { return this.appear_rate_5; } }

	public List<MEnemyGroup> EnemyGroups {
		get {
			if (this.enemyGroups == null) {
				this.enemyGroups = new List<MEnemyGroup>();

				// One entry per collected id, in slot order, taken from the first group in the
				// list whose GroupId matches; the search walks the list again for each id.
				foreach (int id in this.EnemyGroupIdAll) {
					this.enemyGroups.Add( MasterDataManager.Instance.MEnemyGroupList.Data.Find( (MEnemyGroup obj) => {return obj.GroupId == id;} ) );
				}
			}
			return this.enemyGroups;
		}
	}

	public List<MQuestDrop> GroupDrops {
		get {
			if (this.groupDrop == null) {
				this.groupDrop = new List<MQuestDrop>();
				foreach (MEnemyGroup eg in this.EnemyGroups) {
					// Groups with DropId 0 or below are skipped; a group id placed in two slots
					// appears twice in EnemyGroups and so contributes its drops twice.
					if(eg.DropId > 0) {
						MQuestDrop[] drops = MasterDataManager.Instance.MQuestDropList.Gets(eg.DropId);
						foreach(MQuestDrop drop in drops) {
							this.groupDrop.Add(drop);
						}
					}
				}
			}
			return this.groupDrop;
		}
	}

	/// <summary>
	/// Keeps slot order and skips ids of 0 or below; slots 10, 0, 12, 0, 0 give [10, 12]. Appear
	/// rates play no part here.
	/// </summary>
	public List<int> EnemyGroupIdAll {
		get {
			if (this.enemyGroupIdAll == null) {
				this.enemyGroupIdAll = new List<int>();
				if (EnemyGroupId1 > 0)
					this.enemyGroupIdAll.Add (EnemyGroupId1);
				if (EnemyGroupId2 > 0)
					this.enemyGroupIdAll.Add (EnemyGroupId2);
				if (EnemyGroupId3 > 0)
					this.enemyGroupIdAll.Add (EnemyGroupId3);
				if (EnemyGroupId4 > 0)
					this.enemyGroupIdAll.Add (EnemyGroupId4);
				if (EnemyGroupId5 > 0)
					this.enemyGroupIdAll.Add (EnemyGroupId5);
			}
			return this.enemyGroupIdAll;
		}
	}

	private int area_id;
	private int phase_no;
	private int enemy_group_id_1;
	private int appear_rate_1;
	private int enemy_group_id_2;
	private int appear_rate_2;
	private int enemy_group_id_3;
	private int appear_rate_3;
	private int enemy_group_id_4;
	private int appear_rate_4;
	private int enemy_group_id_5;
	private int appear_rate_5;

	private List<MEnemyGroup> enemyGroups;
	private List<MQuestDrop> groupDrop;
	private List<int> enemyGroupIdAll;

	private string[] column_names = SELECT_COLUMN.Split (',');

	public MQuestPhase ()
	{
	}

	public MQuestPhase (SQLiteQuery qr) : base (qr)
	{
	}

	public MQuestPhase (Dictionary<string, object> data)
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

		// Uses the same greater-than-zero test as EnemyGroupIdAll, so each group the phase can
		// later resolve is queued for loading.
		if(this.enemy_group_id_1 > 0)
			MasterDataManager.Instance.MEnemyGroupList.AddLoadingId (this.enemy_group_id_1);
		if(this.enemy_group_id_2 > 0)
			MasterDataManager.Instance.MEnemyGroupList.AddLoadingId (this.enemy_group_id_2);
		if(this.enemy_group_id_3 > 0)
			MasterDataManager.Instance.MEnemyGroupList.AddLoadingId (this.enemy_group_id_3);
		if(this.enemy_group_id_4 > 0)
			MasterDataManager.Instance.MEnemyGroupList.AddLoadingId (this.enemy_group_id_4);
		if(this.enemy_group_id_5 > 0)
			MasterDataManager.Instance.MEnemyGroupList.AddLoadingId (this.enemy_group_id_5);
	}

	public override bool CheckId (int id)
	{
		// Compares area_id only, so all phase_no rows of an area match.
		return this.AreaId == id;
	}
}
