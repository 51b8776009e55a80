/*
 * Holds the part IDs owned per location, read from a MiniJSON dictionary. A list stays null when
 * its key is absent. GetPartsIDs returns the stored list for a location, so callers see and share
 * the same instance this object keeps.
 */
using System.Collections.Generic;

/// <summary>
/// 船ごとに保有したパーツのIDのデータ
/// </summary>
public class CommonShipPartsData
{
	public CommonShipPartsData(Dictionary<string, object> partsJson)
	{
		//Bot
		if(partsJson.ContainsKey("bot"))
		{
			BotPartsIDs = new List<string>();
			// The value must be a JSON array of strings. A non-list value or a non-string element
			// throws InvalidCastException.
			foreach(string part_id in (List<object>)partsJson["bot"])
			{
				BotPartsIDs.Add(part_id);
			}
		}
		//Head
		if(partsJson.ContainsKey("head"))
		{
			HeadPartsIDs = new List<string>();
			foreach(string part_id in (List<object>)partsJson["head"])
			{
				HeadPartsIDs.Add(part_id);
			}
		}
		
		//Side
		if(partsJson.ContainsKey("side"))
		{
			SidePartsIDs = new List<string>();
			foreach(string part_id in (List<object>)partsJson["side"])
			{
				SidePartsIDs.Add(part_id);
			}
		}
		
		//Tail
		if(partsJson.ContainsKey("tail"))
		{
			TailPartsIDs = new List<string>();
			foreach(string part_id in (List<object>)partsJson["tail"])
			{
				TailPartsIDs.Add(part_id);
			}
		}
		//Top
		if(partsJson.ContainsKey("top"))
		{
			TopPartsIDs = new List<string>();
			foreach(string part_id in (List<object>)partsJson["top"])
			{
				TopPartsIDs.Add(part_id);
			}
		}
	}
	
	/// <summary>
	/// 船底パーツ
	/// </summary>
	private List<string> BotPartsIDs{get;set;}
	
	/// <summary>
	/// 船頭パーツ
	/// </summary>
	private List<string> HeadPartsIDs{get;set;}
	
	/// <summary>
	/// 舷側装甲パーツ
	/// </summary>
	private List<string> SidePartsIDs{get;set;}
	
	/// <summary>
	/// 船尾パーツ
	/// </summary>
	private List<string> TailPartsIDs{get;set;}
	
	/// <summary>
	/// 船上パーツ
	/// </summary>
	private List<string> TopPartsIDs{get;set;}
	
	/// <summary>
	/// パーツのリストを取得する
	/// </summary>
	public List<string> GetPartsIDs(ShipPartsLocation location)
	{
		// The list itself is returned, not a copy, so a caller that changes it changes this
		// object's data. The result is null for a location whose key was missing.
		switch(location)
		{
		case ShipPartsLocation.BOT:
			return BotPartsIDs;
			
		case ShipPartsLocation.HEAD:
			return HeadPartsIDs;
			
		// SIDE_L and SIDE_R return the shared side list, while BODY returns null.
		case ShipPartsLocation.SIDE_L:
		case ShipPartsLocation.SIDE_R:
			return SidePartsIDs;

		case ShipPartsLocation.TAIL:
			return TailPartsIDs;

		case ShipPartsLocation.TOP:
			return TopPartsIDs;
			
		default:
			return null;
		}
	}
}
