using System;
using System.Collections.Generic;
using UnityEngine;

public static class ShipData
{
	private static Dictionary<string, ShipDataSetting> shipDataSetting = new Dictionary<string, ShipDataSetting>();

	public enum ObjectType
	{
		ship,
		capital
	}

	public static ShipDataSetting GetShipSetting(string shipName)
	{
		// Cached per name until ClearSettingCache; failed loads are not cached and are retried.
		if (ShipData.shipDataSetting.ContainsKey(shipName))
		{
			return ShipData.shipDataSetting[shipName];
		}
		GameObject gameObject = ResourceLoader.Load<GameObject>("Ships/" + shipName + "/" + shipName, true, false);
		if (gameObject == null)
		{
			return null;
		}
		ShipDataSetting component = gameObject.GetComponent<ShipDataSetting>();
		if (component == null)
		{
			return null;
		}
		ShipData.shipDataSetting.Add(shipName, component);
		return component;
	}

	public static void ClearSettingCache()
	{
		ShipData.shipDataSetting.Clear();
	}

	public static ShipDataSetting GetCapitalSettingById(string id)
	{
		// Ids are zero-padded to three digits, for example "7" gives "capital007".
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

	public static string GetUniquePartsPath(string shipId, ShipPartsLocation location, int partsIndex, ShipData.ObjectType objectType)
	{
		shipId = shipId.PadLeft(3, '0');
		string text = objectType.ToString() + shipId;
		// For example "22", TOP, 1, ship gives "Ships/ship022/ship022_TOPP01"; SIDE_L maps to
		// "SIDE" but SIDE_R keeps its enum name.
		return string.Concat(new string[]
		{
			"Ships/",
			text,
			"/",
			text,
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

	public static string GetPartsPath(ShipPartsLocation location, int partsIndex, string id, bool isUnique)
	{
		if (id == null)
		{
			return null;
		}
		string result = null;
        if (isUnique)
        {
            // A unique part resolves through the owning ship's default part for that slot; no
            // setting or slot gives null.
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
            string text = id.PadLeft(3, '0');
            string text2 = "Ships/ship" + text + "/";
            result = text2 + defaultParts.name;
        }
        else
		{
			string text3 = location.ToString();
			if (location == ShipPartsLocation.SIDE_L || location == ShipPartsLocation.SIDE_R)
			{
				text3 = "SIDE";
			}
			// Generic ids pad to four digits, for example TOP and "12" give
			// "Parts/Top/UTOPP0012/UTOPP0012"; both sides share the "Side" folder.
			string text4 = "U" + text3 + "P" + id.PadLeft(4, '0');
			if (location == ShipPartsLocation.SIDE_L || location == ShipPartsLocation.SIDE_R)
			{
				text3 = "SIDE";
				text4 = text4.Replace("_L", string.Empty);
				text4 = text4.Replace("_R", string.Empty);
			}
			text3 = text3.ToUpper()[0] + text3.Substring(1).ToLower();
			result = string.Concat(new string[]
			{
				"Parts/",
				text3,
				"/",
				text4,
				"/",
				text4
			});
        }
		return result;
	}
}
