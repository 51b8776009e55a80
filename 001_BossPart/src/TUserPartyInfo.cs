/*
 * Wraps one party's server record, read through the base model's dictionary. It exposes the party
 * and ship ids, total HP and total attack. Per-element attack values are copied into an array when
 * built from data. ElementAttack returns an element's value, or the total attack for an element
 * index past the array.
 */
using UnityEngine;
using System.Collections.Generic;

public class TUserPartyInfo : BaseModel
{
	readonly static string KEY_PARTY_ID = "party_id";
	readonly static string KEY_SHIP_ID = "ship_id";
	readonly static string KEY_TOTAL_HP = "total_hp";
	readonly static string KEY_TOTAL_ATTACK = "total_attack";

	readonly static string KEY_ATTACK_FLAME = "attack_flame";
	readonly static string KEY_ATTACK_WIND = "attack_wind";
	readonly static string KEY_ATTACK_AQUA = "attack_aqua";

	/// <summary>
	/// Indexed by the Element enum cast to int. Slots the constructor doesn't fill, and every slot
	/// after the parameterless constructor, stay 0.
	/// </summary>
	private int[] ElementParam = new int[4];

	public TUserPartyInfo() { }

	public TUserPartyInfo(Dictionary<string, object> data)
		: base(data)
	{
		ElementParam[(int)Element.Flame] = data.GetObject<int>(KEY_ATTACK_FLAME);
		ElementParam[(int)Element.Wind] = data.GetObject<int>(KEY_ATTACK_WIND);
		ElementParam[(int)Element.Aqua] = data.GetObject<int>(KEY_ATTACK_AQUA);
	}

	public int PartyId
	{
		get { return GetInt(KEY_PARTY_ID); }
	}

	public int ShipId
	{
		get { return GetInt(KEY_SHIP_ID); }
		set { Data[KEY_SHIP_ID] = value; }
	}

	public int TotalHp
	{
		get { return data.GetObject<int>(KEY_TOTAL_HP); }
		set { Data[KEY_TOTAL_HP] = value; }
	}

	public int TotalAttack
	{
		get { return data.GetObject<int>(KEY_TOTAL_ATTACK); }
		set { Data[KEY_TOTAL_ATTACK] = value; }
	}

	/// <summary>
	/// Element indices 0 to 3 return the stored per-element value. An index of 4 or more falls back
	/// to TotalAttack. A negative index throws.
	/// </summary>
	public int ElementAttack(int element)
	{
		if (element < ElementParam.Length)
		{
			return ElementParam[element];
		}
		else
		{
			return TotalAttack;
		}
	}
}
