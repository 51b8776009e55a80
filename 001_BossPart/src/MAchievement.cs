/*
 * Holds one m_achievement row: a goal's name, text, type, rank and target count, plus a reward
 * given as item type, item id and amount. LoadSQLData copies each listed column into the private
 * field of the same name by reflection. It then uses the reward type to hand the reward id to the
 * character list or the consumable item list. The MItem and MChar properties later look the reward
 * up in those same lists, so only the one matching Category resolves and the other returns null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class MAchievement : BaseMasterModel
{
	public static readonly string TABLE_NAME = "m_achievement";
	public static readonly string PRIMARY_KEY = "id";
	public static readonly string SELECT_COLUMN = "id,enable_flag,achievement_name,achievement_about,achievement_type,achievement_rank,achievement_sum,item_type,item_id,item_sum,display_order";
	public static readonly string QUERY = string.Format ("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);

	private int           id;
	private int           enable_flag;
	private string        achievement_name;
	private string        achievement_about;
	private int           achievement_type;
	private int           achievement_rank;
	private int           achievement_sum;
	private int           item_type;
	private int           item_id;
	private int           item_sum;
	private int           display_order;

	public int Id {get{return id;}}
	public int EnableFlag {get{return enable_flag;}}
	public string AchievementName {get{return achievement_name;}}
	public string AchievementAbout  {get{return achievement_about;}}
	public int AchievementType{get{return achievement_type;}}
	public int AchievementRank {get{return achievement_rank;}}
	public int AchievementSum {get{return achievement_sum;}}
	public int ItemType  {get{return item_type;}}
	public int ItemId  {get{return item_id;}}
	public int ItemSum {get{return item_sum;}}
	public int DisplayOrder {get{return display_order;}}

	/// <summary>
	/// Enum.ToObject converts any int without checking it, so an item_type with no matching
	/// ItemCategory member gives an unnamed value, and both reward lookups below then return null.
	/// </summary>
	public MQuestDrop.ItemCategory Category{get {return (MQuestDrop.ItemCategory)Enum.ToObject(typeof(MQuestDrop.ItemCategory), ItemType);}}
	//アイテムが消費アイテムだった時返す
	public MItem MItem {
		get {
			if (Category == MQuestDrop.ItemCategory.CONSUME_ITEM)
			{
				return MasterDataManager.Instance.MItemList.Get(ItemId);
			}
			return null;
		}
	}
	public MChar MChar {
		get {
			if (Category == MQuestDrop.ItemCategory.CHARACTER)
			{
				return MasterDataManager.Instance.MCharList.Get (ItemId);
			}
			return null;
		}
	}
	/// <summary>
	/// Each column name doubles as a private field name. Field initializers run before the base
	/// constructor, so this list is already set in every constructor, including the one that passes
	/// qr to the base.
	/// </summary>
	private string[] column_names = SELECT_COLUMN.Split(',');

	public MAchievement() {}
	public MAchievement(SQLiteQuery qr) : base(qr) {}
	/// <summary>
	/// Every column must be a key in data, or the indexer throws KeyNotFoundException.
	/// </summary>
	public MAchievement(Dictionary<string, object> data)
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

		// Category is read from item_type, so these checks only work after the loop has filled the
		// fields.
		if (Category == MQuestDrop.ItemCategory.CHARACTER)
		{
			MasterDataManager.Instance.MCharList.AddLoadingId(item_id);
		}

		if (Category == MQuestDrop.ItemCategory.CONSUME_ITEM)
		{
			MasterDataManager.Instance.MItemList.AddLoadingId(item_id);
		}
	}

	public override bool CheckId(int id)
	{
		return Id == id;
	}
}
