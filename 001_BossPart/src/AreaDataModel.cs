/*
 * Holds an area's phase count and drop list, read from a response dictionary by SetData. Each drop
 * becomes a DropData whose constructor looks up the matching master record for its category at
 * once. The master lists are therefore queried while SetData runs, not when a drop is later read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// エリアのドロップデータ
/// </summary>
public class AreaDataModel : BaseModel
{
	public class DropData
	{
		public DropData( int item_id, int drop_category, string name, string description )
		{
			ItemId = item_id;
			DropCategory = drop_category;
			Name = name;
			Description = description;
			
			// This call must come after ItemId and DropCategory are assigned, because Category and
			// each lookup read them.
			SetDropItem();
		}

		public int ItemId{ get; private set;	}
		public int DropCategory{ get; private set; }

		/// <summary>
		/// Enum.ToObject does not check that the integer is a defined ItemCategory. An unknown
		/// drop_category still yields a value; it simply matches no case in SetDropItem.
		/// </summary>
		public ItemCategory Category { get{ return ( ItemCategory )Enum.ToObject( typeof( ItemCategory ), DropCategory ); } }
		
		public string Name{ get; private set; }
		public string Description{ get; private set; }
		public MItem Item{ get; private set; }
		public MShip Ship{ get; private set; }
		public MChar Char{ get; private set; }
		public MShipPlanPiece ShipPlanPiece{ get; private set; }
		public MParts Parts{ get; private set; }
		
		/// <summary>
		/// Fills at most one of Parts, Ship, ShipPlanPiece or Char, chosen by Category. Any other
		/// category leaves all four null.
		/// </summary>
		private void SetDropItem( )
		{
			switch ( Category )
			{
			case ItemCategory.PARTS:
				Parts = MasterDataManager.Instance.MPartsList.Get( ItemId );
				break;
			case ItemCategory.SHIP:
				Ship = MasterDataManager.Instance.MShipList.Get( ItemId );
				break;
			case ItemCategory.SHIP_PLAN_PEACE:
				ShipPlanPiece = MasterDataManager.Instance.MShipPlanPieceList.Get( ItemId );
				break;
			case ItemCategory.CHARACTER:
				Char = MasterDataManager.Instance.MCharList.Get( ItemId );
				break;
			}
		}
		
		/// <summary>
		/// Looks the record up again on every read instead of returning the ShipPlanPiece stored by
		/// the constructor. Gives null for every other category.
		/// </summary>
		public MShipPlanPiece GetDropShipPlanPiece
		{
			get
			{
				if ( Category == ItemCategory.SHIP_PLAN_PEACE )
				{
					return MasterDataManager.Instance.MShipPlanPieceList.Get( ItemId );
				}
				else
				{
					return null;
				}
			}
		}
	}
	//エリア中のフェイズ数
	public int PhaseNo { get; private set; }
	//ドロップデータのリスト
	public List<DropData> QuestDrops { get;private set; }
	
	public AreaDataModel()
	{
		QuestDrops = new List<DropData>();
	}
	
	public AreaDataModel( Dictionary<string, object> data )
	{
		QuestDrops = new List<DropData>();
		SetData( data );
	}

	public void SetData( Dictionary<string, object> data)
	{
		PhaseNo = DictionaryExtension.GetObject< int >( data, "phase_count" );
		// Drops are added only when "drop" is a non-empty list. QuestDrops is not cleared first,
		// so a second SetData call adds to the earlier drops. Both constructors create QuestDrops
		// before SetData needs it.
		var dropList = DictionaryExtension.GetObject< List<object> >( data, "drop" );
		if ( dropList != null && dropList.Count > 0 )
			dropList.Each( ( obj , i )=>
			{
				var dp = obj as Dictionary<string, object> ;
				var itemId = DictionaryExtension.GetObject< int >( dp, "item_id" );
				var itemCategory = DictionaryExtension.GetObject< int >( dp, "drop_category" );
				var name = DictionaryExtension.GetObject< string >( dp, "name" );
				var description = DictionaryExtension.GetObject< string >( dp, "description" );
				QuestDrops.Add( new DropData( itemId, itemCategory, name, description ) );
			} );
	}

}
