/*
 * TUserPartsSet is a read-only view of one part placement: the ship, the master part id, the place
 * and the position, all read by key. Parts resolves the master row through MPartsList.
 */
using UnityEngine;
using System.Collections.Generic;
using CommonLogic;

public class TUserPartsSet : BaseModel
{
	static readonly string KEY_SHIP_ID = "ship_id";
	static readonly string KEY_M_PARTS_ID = "m_parts_id";
	static readonly string KEY_PLACE = "place";
	static readonly string KEY_POSITION = "position";

	public int ShipId { get { return GetInt( KEY_SHIP_ID ); } }
	public int MPartsId { get { return GetInt(KEY_M_PARTS_ID); } }
	public int Place { get { return GetInt(KEY_PLACE); } }
	public int Position { get { return GetInt(KEY_POSITION); } }

	public MParts Parts { get { return MasterDataManager.Instance.MPartsList.Get(MPartsId); } }

	public TUserPartsSet() {}
	public TUserPartsSet( Dictionary<string, object> data ) : base( data ) {}
}
