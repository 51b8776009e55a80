/*
 * TUserItem is a stack of one owned item: the item id and its count come from the dictionary, and
 * only the count can be changed. Item resolves the master row through MItemList.
 */
using UnityEngine;
using System.Collections.Generic;
using CommonLogic;

public class TUserItem : BaseModel
{
	static readonly string KEY_ITEM_ID = "item_id";
	static readonly string KEY_COUNT = "count";

	public int ItemId { get { return GetInt( KEY_ITEM_ID ); } }
	public int Count { get { return GetInt( KEY_COUNT ); } set { Data[KEY_COUNT] = value; } }

	public MItem Item { get { return MasterDataManager.Instance.MItemList.Get( ItemId ); } }

	public TUserItem() {}
	public TUserItem( Dictionary<string, object> data ) : base( data ) {}
}
