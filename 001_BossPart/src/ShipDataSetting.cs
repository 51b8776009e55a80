using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Setting carried by a ship's hull prefab: its part joints with their default part names, its
/// shot points and its collider prefab. The hull itself is always the one BODY location.
/// </summary>
public class ShipDataSetting : MonoBehaviour
{
	[System.Serializable]
	public class PartsPoint
	{
		public ShipPartsLocation Location;
		public GameObject PartsObject;
		public GameObject DefaultParts;
	}

	[System.Serializable]
	public class ShotPointData
	{
		public ShipShotPoint Location;
		public GameObject ShotPointObject;
	}

	public List<PartsPoint> PartsPoints = new List<PartsPoint>();
	public List<ShotPointData> ShotPoint = new List<ShotPointData>();
	public GameObject ShipCollider;

	public int GetLocationCount(int location)
	{
		if (location == (int)ShipPartsLocation.BODY)
		{
			return 1;
		}
		int count = 0;
		foreach (PartsPoint p in PartsPoints)
		{
			if ((int)p.Location == location)
			{
				count++;
			}
		}
		return count;
	}

	public GameObject GetPartsLocation(ShipPartsLocation location, int index)
	{
		PartsPoint p = GetPartsPoint(location, index);
		return p == null ? null : p.PartsObject;
	}

	/// <summary>The prefab of the part a joint carries by default (null for none).</summary>
	public GameObject GetDefaultParts(ShipPartsLocation location, int index)
	{
		PartsPoint p = GetPartsPoint(location, index);
		return p == null ? null : p.DefaultParts;
	}

	private PartsPoint GetPartsPoint(ShipPartsLocation location, int index)
	{
		foreach (PartsPoint p in PartsPoints)
		{
			if (p.Location == location && index-- == 0)
			{
				return p;
			}
		}
		return null;
	}

	/// <summary>
	/// Default prefab paths per location under folder (e.g. "Ships/ship108/"): the hull is the
	/// folder's own name, each joint its default part (null where it has none).
	/// </summary>
	public string[][] GetDefaultPartsNames(string folder)
	{
		string[][] names = new string[(int)ShipPartsLocation.MAX][];
		for (int i = 0; i < names.Length; i++)
		{
			names[i] = new string[GetLocationCount(i)];
		}
		string trimmed = folder.TrimEnd('/');
		names[0][0] = folder + trimmed.Substring(trimmed.LastIndexOf('/') + 1);
		int[] next = new int[names.Length];
		foreach (PartsPoint p in PartsPoints)
		{
			int loc = (int)p.Location;
			if (loc == 0)
			{
				continue;
			}
			names[loc][next[loc]++] = p.DefaultParts == null ? null : folder + p.DefaultParts.name;
		}
		return names;
	}

	/// <summary>The points listed for the location; a hull that lists none shoots from its child named after it.</summary>
	public GameObject[] GetShotPoints(ShipShotPoint location)
	{
		List<GameObject> list = new List<GameObject>();
		foreach (ShotPointData s in ShotPoint)
		{
			if (s != null && s.Location == location)
			{
				list.Add(s.ShotPointObject);
			}
		}
		Transform named = list.Count == 0 && ShotPoint.Count == 0 ? transform.Find(location.ToString()) : null;
		if (named != null)
		{
			list.Add(named.gameObject);
		}
		return list.ToArray();
	}

	/// <summary>Shot points of every direction, indexed by ShipShotPoint.</summary>
	public GameObject[][] GetShotPoints()
	{
		GameObject[][] points = new GameObject[(int)ShipShotPoint.Max][];
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = GetShotPoints((ShipShotPoint)i);
		}
		return points;
	}
}
