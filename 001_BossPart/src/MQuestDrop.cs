/*
 * Describes one drop entry of m_quest_drop, keyed by drop_id with drop_no as a second key, and
 * resolves the dropped item against the master lists according to its category. After the
 * reflective field load, LoadSQLData queues the item id in the matching master list so the
 * referenced part, ship, plan piece or character is loaded as well. The typed properties then
 * fetch the item from those lists on each access.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

public class MQuestDrop : BaseMasterModel, IMQuestDrop
{
	/// <summary>
	/// Values mirror the numbers stored in drop_category; the gaps between them are not named
	/// members.
	/// </summary>
	public enum ItemCategory
	{
		CONSUME_ITEM=1,
		PARTS=2,
		SHIP=3,
		SHIP_PLAN_PEACE=4,
		CHARACTER=5,
		PERSONAL_TITLE=6,
		GOLD=11,
		INTRODUCE_POINT=12,
		CP=13,
		CRYSTAL=14,
		EMBLEM=15,
		EXTEND_COST=21,
		EXTEND_PURTS_NUM=22,
		GUILD_POST=101,
		EXTEND_GUILD_MEMBER=102,
		EXTEND_GUILD_BASE_HP=103,
		GUILD_TITLE=104,
		GUILD_GOLD=111
	}

	public static readonly string TABLE_NAME = "m_quest_drop";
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
	public MItem Item { get { return MasterDataManager.Instance.MItemList.Get (item_id); } }
	public MShip Ship { get { return MasterDataManager.Instance.MShipList.Get (this.ItemId); } }
	public MChar Char { get { return MasterDataManager.Instance.MCharList.Get (this.ItemId); } }
	public MShipPlanPiece ShipPlanPiece { get { return MasterDataManager.Instance.MShipPlanPieceList.Get (this.ItemId); } }
	/// <summary>
	/// Enum.ToObject does not validate, so an unlisted number such as 7 yields an unnamed
	/// ItemCategory rather than an exception.
	/// </summary>
	public ItemCategory Category { get { return (ItemCategory)Enum.ToObject (typeof(ItemCategory), this.DropCategory); } }
	public MParts Parts { get { return MasterDataManager.Instance.MPartsList.Get (this.ItemId); } }


	private int drop_id;
	private int drop_no;
	private int rank;
	private int drop_category;
	private int item_id;
	private int rate;

	private string[] column_names = SELECT_COLUMN.Split (',');

	public MQuestDrop ()
	{
	}

	public MQuestDrop (SQLiteQuery qr) : base (qr)
	{
	}

	public MQuestDrop (Dictionary<string, object> data)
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
		// Must come after the field loop, since Category reads drop_category. Only four categories
		// queue a load: drop_category 3 (SHIP) with item_id 20 calls MShipList.AddLoadingId(20),
		// while GOLD or CONSUME_ITEM queue nothing.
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
		// Compares drop_id only, so every drop_no row of one drop table matches.
		return this.drop_id == id;
	}

	/// <summary>
	/// Unlike ShipPlanPiece, which looks up regardless of category, returns null unless the
	/// category is SHIP_PLAN_PEACE.
	/// </summary>
	public MShipPlanPiece GetDropShipPlanPiece {
		get {
			if (this.Category == ItemCategory.SHIP_PLAN_PEACE) {
				return MasterDataManager.Instance.MShipPlanPieceList.Get (this.ItemId);
			}
			return null;
		}
	}
}
