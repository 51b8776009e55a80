/*
 * Builds a lookup from part ID to display name and held count. The source is a dictionary whose
 * every value is itself a dictionary with "name" and "count". The two getters read entries back by
 * ID.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// 個々のパーツの情報
/// </summary>
public class CommonShipPartsInfoPartsData
{
	public CommonShipPartsInfoPartsData()
	{
	}
	
	/// <summary>
	/// パーツ名
	/// </summary>
	public string Name{get;set;}

	/// <summary>
	/// パーツを何個持っているか
	/// </summary>
	public int Count{get;set;}
}

/// <summary>
/// パーツのマスター的なデータ
/// </summary>
public class CommonShipPartsInfoData
{
	/// <summary>
	/// パーツID別の情報
	/// </summary>
	private Dictionary<string, CommonShipPartsInfoPartsData> partsInfo = new Dictionary<string, CommonShipPartsInfoPartsData>();
	
	public CommonShipPartsInfoData(Dictionary<string, object> partsInfoJson)
	{
		foreach(KeyValuePair<string, object> pair in partsInfoJson)
		{
			// Each value must be a dictionary holding both keys. A missing key throws
			// KeyNotFoundException, and "count" must be a boxed long.
			Dictionary<string, object> info = (Dictionary<string, object>)pair.Value;
			
			CommonShipPartsInfoPartsData shipPartsInfoPartsData = new CommonShipPartsInfoPartsData();
			shipPartsInfoPartsData.Name = (string)info["name"];
			shipPartsInfoPartsData.Count = (int)((long)info["count"]);
			
			partsInfo.Add(pair.Key, shipPartsInfoPartsData);
		}
	}

	/// <summary>
	/// パーツIDから名前を取得する
	/// </summary>
	public string GetPartsName(string partsID)
	{
		if(null == partsID)
		{
			return null;
		}
		// Only a null ID returns null. An ID not in the lookup throws KeyNotFoundException.
		return partsInfo[partsID].Name;
	}
	
	/// <summary>
	/// パーツのもちかずをとる
	/// </summary>
	public int GetPartsCount(string partsID)
	{
		if(null == partsID)
		{
			// -1 marks a null ID and is distinct from a real count of 0.
			return -1;
		}
		return partsInfo[partsID].Count;
	}
}
