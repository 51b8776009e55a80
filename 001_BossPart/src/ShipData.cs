/*
 * Resolves ship settings and part resource paths. GetShipSetting loads the prefab at
 * "Ships/<name>/<name>" and caches its ShipDataSetting by name until ClearSettingCache is called.
 * Failed lookups are not cached, so they load again on every call. Ids are zero-padded to three
 * digits for ship and capital names and to four for generic part names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ShipData
{
	/// <summary>
	/// Keyed by the exact name string, so "ship7" and "ship007" are separate entries.
	/// </summary>
	private static Dictionary<string, ShipDataSetting> shipDataSetting = new Dictionary<string, ShipDataSetting>();

	public enum ObjectType
	{
		ship,
		capital
	}

	public static ShipDataSetting GetShipSetting(string shipName)
	{
		if (ShipData.shipDataSetting.ContainsKey(shipName))
		{
			return ShipData.shipDataSetting[shipName];
		}
		GameObject shipPrefab = ResourceLoader.Load<GameObject>("Ships/" + shipName + "/" + shipName, true, false);
		if (shipPrefab == null)
		{
			return null;
		}
		ShipDataSetting setting = shipPrefab.GetComponent<ShipDataSetting>();
		if (setting == null)
		{
			return null;
		}
		ShipData.shipDataSetting.Add(shipName, setting);
		return setting;
	}

	public static void ClearSettingCache()
	{
		ShipData.shipDataSetting.Clear();
	}

	/// <summary>
	/// PadLeft only pads, so "5" becomes "005" and "1234" stays as is.
	/// </summary>
	public static ShipDataSetting GetCapitalSettingById(string id)
	{
		return ShipData.GetShipSetting("capital" + id.PadLeft(3, '0'));
	}

	public static ShipDataSetting GetShipSettingById(string id)
	{
		return ShipData.GetShipSetting("ship" + id.PadLeft(3, '0'));
	}

	public static GameObject LoadParts(ShipPartsLocation location, int partsIndex, string id, bool isUnique)
	{
		string partsPath = ShipData.GetPartsPath(location, partsIndex, id, isUnique);
		return ResourceLoader.Load<GameObject>(partsPath, true, false);
	}

	/// <summary>
	/// Example: id "5", SIDE_L, index 3, ship type gives "Ships/ship005/ship005_SIDEP03"; other
	/// locations use their enum name.
	/// </summary>
	public static string GetUniquePartsPath(string shipId, ShipPartsLocation location, int partsIndex, ShipData.ObjectType objectType)
	{
		shipId = shipId.PadLeft(3, '0');
		string shipName = objectType.ToString() + shipId;
		return string.Concat(new string[]
		{
			"Ships/",
			shipName,
			"/",
			shipName,
			"_",
			(location != ShipPartsLocation.SIDE_L) ? location.ToString() : "SIDE",
			"P",
			partsIndex.ToString("00")
		});
	}

	public static GameObject LoadUniqueParts(string shipId, ShipPartsLocation location, int partsIndex, ShipData.ObjectType objectType)
	{
		string uniquePartsPath = ShipData.GetUniquePartsPath(shipId, location, partsIndex, objectType);
		return ResourceLoader.Load<GameObject>(uniquePartsPath, true, false);
	}

	/// <summary>
	/// Unique parts take the name of the default part at that location and slot in the ship's
	/// setting, returning null if either is missing. Generic side parts, e.g. id "12", become
	/// "Parts/Side/USIDEP0012/USIDEP0012", with the folder name title-cased from the location name.
	/// </summary>
	public static string GetPartsPath(ShipPartsLocation location, int partsIndex, string id, bool isUnique)
	{
		if (id == null)
		{
			return null;
		}
		string result = null;
        if (isUnique)
        {
            ShipDataSetting shipSettingById = ShipData.GetShipSettingById(id);
            if (shipSettingById == null)
            {
                return null;
            }
            GameObject defaultParts = shipSettingById.GetDefaultParts(location, partsIndex);
            if (defaultParts == null)
            {
                return null;
            }
            string paddedId = id.PadLeft(3, '0');
            string shipFolder = "Ships/ship" + paddedId + "/";
            result = shipFolder + defaultParts.name;
        }
        else
		{
			string locationName = location.ToString();
			if (location == ShipPartsLocation.SIDE_L || location == ShipPartsLocation.SIDE_R)
			{
				locationName = "SIDE";
			}
			string partsName = "U" + locationName + "P" + id.PadLeft(4, '0');
			if (location == ShipPartsLocation.SIDE_L || location == ShipPartsLocation.SIDE_R)
			{
				locationName = "SIDE";
				partsName = partsName.Replace("_L", string.Empty);
				partsName = partsName.Replace("_R", string.Empty);
			}
			locationName = locationName.ToUpper()[0] + locationName.Substring(1).ToLower();
			result = string.Concat(new string[]
			{
				"Parts/",
				locationName,
				"/",
				partsName,
				"/",
				partsName
			});
        }
		return result;
	}
}
