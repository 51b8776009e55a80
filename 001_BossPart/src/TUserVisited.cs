/*
 * Holds one user's set of int flags, one per feature screen, keyed by the public key constants.
 * The parameterless constructor starts every flag at 0. The data constructor takes them from the
 * record. Each property reads its flag through GetInt and writes straight into the record's
 * dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class TUserVisited : BaseModel
{
	public static readonly string KEY_IS_MISSION = "is_mission";
	public static readonly string KEY_IS_BUILDUP = "is_buildup";
	public static readonly string KEY_IS_COMPOSE = "is_compose";
	public static readonly string KEY_IS_PARTS = "is_parts";
	public static readonly string KEY_IS_MAKE = "is_make";
	public static readonly string KEY_IS_ROLE = "is_role";
	public static readonly string KEY_IS_ACHIEVEMENT = "is_achievement";
	public static readonly string KEY_IS_TROPHY = "is_trophy";
	public static readonly string KEY_IS_GVGREADY = "is_gvgready";

	/// <summary>
	/// Replaces the base model's dictionary with one that has every key set to 0. Later reads then
	/// find each key, and setters write into the same dictionary.
	/// </summary>
	public TUserVisited() : base()
	{
		var data = new Dictionary<string, object> {
			{KEY_IS_MISSION, 0},
			{KEY_IS_BUILDUP, 0},
			{KEY_IS_COMPOSE, 0},
			{KEY_IS_PARTS, 0},
			{KEY_IS_MAKE, 0},
			{KEY_IS_ROLE, 0},
			{KEY_IS_ACHIEVEMENT, 0},
			{KEY_IS_TROPHY, 0},
			{KEY_IS_GVGREADY, 0}
		};
		this.data = data;
	}

	public TUserVisited(Dictionary<string, object> data) :base(data)
	{
	}

	/// <summary>
	/// Read as an int rather than a bool. The setter stores whatever value is given, so callers
	/// choose the value meaning visited.
	/// </summary>
	public int IsMission 
	{
		get { return this.GetInt(KEY_IS_MISSION); }
		set { this.data[KEY_IS_MISSION] = value; }
	}

	public int IsBuildup
	{
		get { return this.GetInt(KEY_IS_BUILDUP); }
		set { this.data[KEY_IS_BUILDUP] = value; }
	}

	public int IsCompose
	{
		get { return this.GetInt(KEY_IS_COMPOSE); }
		set { this.data[KEY_IS_COMPOSE] = value; }
	}

	public int IsParts
	{
		get { return this.GetInt(KEY_IS_PARTS); }
		set { this.data[KEY_IS_PARTS] = value; }
	}

	public int IsMake
	{
		get { return this.GetInt(KEY_IS_MAKE); }
		set { this.data[KEY_IS_MAKE] = value; }
	}

	public int IsRole
	{
		get { return this.GetInt(KEY_IS_ROLE); }
		set { this.data[KEY_IS_ROLE] = value; }
	}

	public int IsAchievement
	{
		get { return this.GetInt(KEY_IS_ACHIEVEMENT); }
		set { this.data[KEY_IS_ACHIEVEMENT] = value; }
	}

	public int IsTrophy
	{
		get { return this.GetInt(KEY_IS_TROPHY); }
		set { this.data[KEY_IS_TROPHY] = value; }
	}

	public int IsGvgready
	{
		get { return this.GetInt(KEY_IS_GVGREADY); }
		// Like the other setters, this adds the key if the data constructor's record lacked it.
		set { this.data[KEY_IS_GVGREADY] = value; }
	}
}
