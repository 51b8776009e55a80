/*
 * Mirrors MQuestDrop for the m_quest_drop_addition table: the same columns, the same reflective
 * loading and the same category-driven queuing of referenced items, with MQuestDrop.ItemCategory
 * reused for the category. Both classes implement IMQuestDrop.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

public class MQuestDropAddition : BaseMasterModel, IMQuestDrop
{

	public static readonly string TABLE_NAME = "m_quest_drop_addition";
	public static readonly string PRIMARY_KEY = "drop_id";
	public static readonly string SUB_PRIMARY_KEY = "drop_no";
	public static readonly string SELECT_COLUMN = "drop_id,drop_no,rank,drop_category,item_id,rate";
	public static readonly string QUERY = string.Format ("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	public int DropId { get { return this.drop_id; } }
	public int DropNo { get { return this.drop_no; } }
	public int Rank { get { return this.rank; } }
	public int DropCategory { get { return this.drop_category; } }
	public int ItemId { get { return this.item_id; } }
	public int Rate { get { return this.rate; } }
	public MItem Item { get { return MasterDataManager.Instance.MItemList.Get (this.item_id); } }
	public MShip Ship { get { return MasterDataManager.Instance.MShipList.Get (this.ItemId); } }
	public MChar Char { get { return MasterDataManager.Instance.MCharList.Get (this.ItemId); } }
	public MShipPlanPiece ShipPlanPiece { get { return MasterDataManager.Instance.MShipPlanPieceList.Get (this.ItemId); } }
	/// <summary>
	/// Shares MQuestDrop's enum, so a category number means the same in both tables; unlisted
	/// numbers still cast without error.
	/// </summary>
	public MQuestDrop.ItemCategory Category { get { return (MQuestDrop.ItemCategory)Enum.ToObject (typeof(MQuestDrop.ItemCategory), this.DropCategory); } }
	public MParts Parts { get { return MasterDataManager.Instance.MPartsList.Get (this.ItemId); } }


	private int drop_id;
	private int drop_no;
	private int rank;
	private int drop_category;
	private int item_id;
	private int rate;

	/// <summary>
	/// Holds the six column names in SELECT_COLUMN order for the two loading loops.
	/// </summary>
	private string[] column_names = SELECT_COLUMN.Split (',');

	public MQuestDropAddition ()
	{
	}

	public MQuestDropAddition (SQLiteQuery qr) : base (qr)
	{
	}

	public MQuestDropAddition (Dictionary<string, object> data)
	{
		foreach (string column in this.column_names) {
			FieldInfo member = base.GetType ().GetField (column, BindingFlags.Instance | BindingFlags.NonPublic);
			// A dictionary missing any of the six columns makes this indexer throw
			// KeyNotFoundException.
			this.SetValueForMember (column, data [column], member);
		}
	}

	public override void LoadSQLData (SQLiteQuery qr)
	{
		foreach (string column in this.column_names) {
			FieldInfo member = base.GetType ().GetField (column, BindingFlags.Instance | BindingFlags.NonPublic);
			this.SetSQLData (qr, column, member);
		}
		// Placed after the load because Category depends on drop_category; parts, ships, plan
		// pieces and characters are queued in their own lists, and every other category queues
		// nothing.
		switch (this.Category) {
		case MQuestDrop.ItemCategory.PARTS:
			MasterDataManager.Instance.MPartsList.AddLoadingId (this.ItemId);
			break;
		case MQuestDrop.ItemCategory.SHIP:
			MasterDataManager.Instance.MShipList.AddLoadingId (this.ItemId);
			break;
		case MQuestDrop.ItemCategory.SHIP_PLAN_PEACE:
			MasterDataManager.Instance.MShipPlanPieceList.AddLoadingId (this.ItemId);
			break;
		case MQuestDrop.ItemCategory.CHARACTER:
			MasterDataManager.Instance.MCharList.AddLoadingId (this.ItemId);
			break;
		}

	}

	public override bool CheckId (int id)
	{
		// Matching on drop_id alone makes all drop_no rows sharing it answer true.
		return this.drop_id == id;
	}
}
