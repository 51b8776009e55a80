/*
 * Holds one ship's name, its part ID lists for each location, and its level, experience, attack
 * and HP values, all read from a MiniJSON dictionary. The constructor reads a key only when it is
 * present. Numbers may arrive either as strings or as boxed long values. Absent keys leave lists
 * null and numbers zero, except body, which falls back to a one-element default list. Part IDs are
 * read and replaced per location through index getters and setters, and GetPartsID and SetPartsID
 * dispatch to these. SerializeJSON writes back only the name and the part lists. The
 * UpdateBattleShipInfo overloads push the part lists into battle-side objects.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// 船情報格納クラス 
/// </summary>
public class CommonShipData
{
	/// <summary>
	/// 空のコンストラクタ
	/// </summary>
	public CommonShipData()
	{
	}

	/// <summary>
	/// Jsonからのコンストラクタ
	/// </summary>
	public CommonShipData(Dictionary<string, object> json)
	{
		//船名
		if(json.ContainsKey("name"))
		{
			// This is a direct cast, so a name value that is not a string throws
			// InvalidCastException.
			ShipName = (string)json["name"];
		}
		
		//各パーツ
		if(json.ContainsKey("body"))
		{
			// Body accepts three shapes: a list of IDs, a single ID string, or anything else,
			// which is replaced by the default list.
			BodyPartsIDs = new List<string>();
			// The type check is an exact match on List<object>, the type MiniJSON produces for
			// arrays. Each element is cast to string by the foreach, so a non-string element
			// throws.
			if(json["body"].GetType() == typeof(List<object>))
			{
				foreach(string part_id in (List<object>)json["body"])
				{
					BodyPartsIDs.Add(part_id);
				}
			}
			else if(json["body"].GetType() == typeof(string))
			{
				// A bare string becomes a one-element list, so "body":"abc" gives ["abc"].
				BodyPartsIDs.Add((string)json["body"]);
			}
			else
			{
				// The empty list created above is discarded here in favour of the default.
				BodyPartsIDs = new List<string>(){"ship000"};
			}
		}
		else
		{
			// Because of this fallback, a ship built by this constructor always has a non-null
			// BodyPartsIDs. Only the empty constructor leaves it null.
			BodyPartsIDs = new List<string>(){"ship000"};
		}
		
		// The other locations must be JSON arrays. An absent key leaves the property null, which
		// is the case the index getters and setters test for.
		if(json.ContainsKey("bot"))
		{
			BotPartsIDs = new List<string>();
			// The foreach casts each element to string, and casts the value to List<object>. A
			// non-list value or a non-string element throws InvalidCastException.
			foreach(string part_id in (List<object>)json["bot"])
			{
				BotPartsIDs.Add(part_id);
			}
		}
		
		if(json.ContainsKey("head"))
		{
			HeadPartsIDs = new List<string>();
			foreach(string part_id in (List<object>)json["head"])
			{
				HeadPartsIDs.Add(part_id);
			}
		}
		
		if(json.ContainsKey("side"))
		{
			SidePartsIDs = new List<string>();
			foreach(string part_id in (List<object>)json["side"])
			{
				SidePartsIDs.Add(part_id);
			}
		}
		
		if(json.ContainsKey("tail"))
		{
			TailPartsIDs = new List<string>();
			foreach(string part_id in (List<object>)json["tail"])
			{
				TailPartsIDs.Add(part_id);
			}
		}
		
		if(json.ContainsKey("top"))
		{
			TopPartsIDs = new List<string>();
			foreach(string part_id in (List<object>)json["top"])
			{
				TopPartsIDs.Add(part_id);
			}
		}
		
		//レアリティ
		if(json.ContainsKey("rarity"))
		{
			// A string is parsed with int.Parse, which throws FormatException on non-numeric text.
			// Any other value must be a boxed long, because unboxing a double or int throws.
			if(json["rarity"].GetType() == typeof(string))
			{
				Rarity = int.Parse((string)json["rarity"]);
			}
			else
			{
				// The long is narrowed to int by an unchecked cast, so values outside the int
				// range keep only their low 32 bits.
				Rarity = (int)((long)json["rarity"]);
			}
		}

		//レベル
		if(json.ContainsKey("lv"))
		{
			if(json["lv"].GetType() == typeof(string))
			{
				CurrentLevel = int.Parse((string)json["lv"]);
			}
			else
			{
				CurrentLevel = (int)((long)json["lv"]);
			}
		}
		
		//最大レベル
		if(json.ContainsKey("max_lv"))
		{
			if(json["max_lv"].GetType() == typeof(string))
			{
				MaxLevel = int.Parse((string)json["max_lv"]);
			}
			else
			{
				MaxLevel = (int)((long)json["max_lv"]);
			}
		}
		
		//現在の経験値
		if(json.ContainsKey("exp"))
		{
			if(json["exp"].GetType() == typeof(string))
			{
				// Experience values stay long, so there is no narrowing here, unlike rarity and
				// level.
				CurrentEXP = long.Parse((string)json["exp"]);
			}
			else
			{
				CurrentEXP = (long)json["exp"];
			}
		}
		
		//次のLVに必要な経験値
		if(json.ContainsKey("next_exp"))
		{
			if(json["next_exp"].GetType() == typeof(string))
			{
				NextEXP = long.Parse((string)json["next_exp"]);
			}
			else
			{
				NextEXP = (long)json["next_exp"];
			}
		}

		//最大まで強化するのに必要な経験値
		if(json.ContainsKey("next_total_exp"))
		{
			if(json["next_total_exp"].GetType() == typeof(string))
			{
				NextTotalEXP = long.Parse((string)json["next_total_exp"]);
			}
			else
			{
				NextTotalEXP = (long)json["next_total_exp"];
			}
		}
		
		//攻撃力
		if(json.ContainsKey("attack"))
		{
			if(json["attack"].GetType() == typeof(string))
			{
				// The division is integer division done before storing into the double. For
				// example, an attack of 12345 becomes 12, not 12.345.
				Attack = long.Parse((string)json["attack"]) / 1000;
			}
			else
			{
				Attack = (long)json["attack"] / 1000;
			}
		}
		
		//HP
		if(json.ContainsKey("hp"))
		{
			if(json["hp"].GetType() == typeof(string))
			{
				// HP is scaled the same way, so an HP of 999 becomes 0.
				HP = long.Parse((string)json["hp"]) / 1000;
			}
			else
			{
				HP = (long)json["hp"] / 1000;
			}
		}
	}
	
	/// <summary>
	/// 船名
	/// </summary>
	public string ShipName{get;set;}
	
	/// <summary>
	/// 船体パーツ（拡張ポイント）
	/// </summary>
	public List<string> BodyPartsIDs{get;set;}
	
	/// <summary>
	/// 船底パーツ
	/// </summary>
	public List<string> BotPartsIDs{get;private set;}
	
	/// <summary>
	/// 船頭パーツ
	/// </summary>
	public List<string> HeadPartsIDs{get;private set;}
	
	/// <summary>
	/// 舷側装甲パーツ
	/// </summary>
	public List<string> SidePartsIDs{get;private set;}
	
	/// <summary>
	/// 船尾パーツ
	/// </summary>
	public List<string> TailPartsIDs{get;private set;}
	
	/// <summary>
	/// 船上パーツ
	/// </summary>
	public List<string> TopPartsIDs{get;private set;}
	
	/// <summary>
	/// レアリティ
	/// </summary>
	public int Rarity;
	
	/// <summary>
	/// 現在のレベル
	/// </summary>
	public int CurrentLevel;
	
	/// <summary>
	/// 最大レベル
	/// </summary>
	public int MaxLevel;

	/// <summary>
	/// 現在の経験値
	/// </summary>
	public long CurrentEXP;
	
	/// <summary>
	/// 次のレベルに必要な経験値
	/// </summary>
	public long NextEXP;

	/// <summary>
	/// 最大Lvまで強化に必要な合計経験値
	/// </summary>
	public long NextTotalEXP;
	
	/// <summary>
	/// 攻撃力
	/// </summary>
	public double Attack;
	
	/// <summary>
	/// HP
	/// </summary>
	public double HP;

	/// <summary>
	/// Getter Bot
	/// </summary>
	public string GetBotPartsIDAtIndex(int index)
	{
		//読み込まれていないなら薄情
		if(BotPartsIDs == null) return null;
		// This returns null only when the list was never loaded. An index outside the list still
		// throws ArgumentOutOfRangeException.
		return BotPartsIDs[index];
	}
	
	/// <summary>
	/// 船底をインデックスを指定して変更
	/// </summary>
	public void SetBotPartsIDAtIndex(int index, string partsID)
	{
		//読み込まれていないなら薄情
		if(BotPartsIDs == null) return;
		// When the list is null the call is silently ignored. Otherwise it can only replace an
		// existing slot, never add one.
		BotPartsIDs[index] = partsID;
	}
	
	/// <summary>
	/// Getter Head
	/// </summary>
	public string GetHeadPartsIDAtIndex(int index)
	{
		//読み込まれていないなら薄情
		if(HeadPartsIDs == null) return null;
		return HeadPartsIDs[index];
	}
	
	/// <summary>
	/// 船頭装甲をインデックスを指定して変更
	/// </summary>
	public void SetHeadPartsIDAtIndex(int index, string partsID)
	{
		//読み込まれていないなら薄情
		if(HeadPartsIDs == null) return;
		HeadPartsIDs[index] = partsID;
	}
	
	/// <summary>
	/// Getter Side
	/// </summary>
	public string GetSidePartsIDAtIndex(int index)
	{
		//読み込まれていないなら薄情
		if(SidePartsIDs == null) return null;
		return SidePartsIDs[index];
	}
	
	/// <summary>
	/// 舷側をインデックスを指定して変更
	/// </summary>
	public void SetSidePartsIDAtIndex(int index, string partsID)
	{
		//読み込まれていないなら薄情
		if(SidePartsIDs == null) return;
		SidePartsIDs[index] = partsID;
	}

	/// <summary>
	/// Getter Tail
	/// </summary>
	public string GetTailPartsIDAtIndex(int index)
	{
		//読み込まれていないなら薄情
		if(TailPartsIDs == null) return null;
		return TailPartsIDs[index];
	}
	
	/// <summary>
	/// 船尾をインデックスを指定して変更
	/// </summary>
	public void SetTailPartsIDAtIndex(int index, string partsID)
	{
		//読み込まれていないなら薄情
		if(TailPartsIDs == null) return;
		TailPartsIDs[index] = partsID;
	}
	
	/// <summary>
	/// Getter Top
	/// </summary>
	public string GetTopPartsIDAtIndex(int index)
	{
		//読み込まれていないなら薄情
		if(TopPartsIDs == null) return null;
		return TopPartsIDs[index];
	}

	/// <summary>
	/// 船上装甲をインデックスを指定して変更
	/// </summary>
	public void SetTopPartsIDAtIndex(int index, string partsID)
	{
		//読み込まれていないなら薄情
		if(TopPartsIDs == null) return;
		TopPartsIDs[index] = partsID;
	}
	
	/// <summary>
	/// Getter
	/// </summary>
	public string GetPartsID(ShipPartsLocation location, int index)
	{
		// Only BOT, HEAD, SIDE_L, TAIL and TOP are handled. SIDE_L reads the shared side list.
		// Every other value, including SIDE_R and BODY, logs an error and returns null.
		switch(location)
		{
		case ShipPartsLocation.BOT:
			return GetBotPartsIDAtIndex(index);
			
		case ShipPartsLocation.HEAD:
			return GetHeadPartsIDAtIndex(index);
			
		case ShipPartsLocation.SIDE_L:
			return GetSidePartsIDAtIndex(index);
		case ShipPartsLocation.TAIL:
			return GetTailPartsIDAtIndex(index);
		case ShipPartsLocation.TOP:
			return GetTopPartsIDAtIndex(index);
			
		default:
			DebugUtils.LogError("Unknown parts:" + location);
			return null;
		}
	}

	/// <summary>
	/// 船装甲をインデックスを指定して変更
	/// </summary>
	public void SetPartsID(ShipPartsLocation location, int index, string partsID)
	{
		// The cases mirror GetPartsID, so a set for SIDE_R or BODY only logs an error and changes
		// nothing.
		switch(location)
		{
		case ShipPartsLocation.BOT:
			SetBotPartsIDAtIndex(index, partsID);
			break;
			
		case ShipPartsLocation.HEAD:
			SetHeadPartsIDAtIndex(index, partsID);
			break;
			
		case ShipPartsLocation.SIDE_L:
			SetSidePartsIDAtIndex(index, partsID);
			break;
		case ShipPartsLocation.TAIL:
			SetTailPartsIDAtIndex(index, partsID);
			break;
		case ShipPartsLocation.TOP:
			SetTopPartsIDAtIndex(index, partsID);
			break;
			
		default:
			DebugUtils.LogError("Unknown parts:" + location);
			break;
		}
	}

	/// <summary>
	/// Jsonにシリアライズする
	/// </summary>
	public string SerializeJSON()
	{
		// Only the name and the part lists are written; rarity, level, experience, attack and HP
		// are left out. A null name is still added as a key with a null value. Null part lists are
		// omitted.
		Dictionary<string, object> jsonDirectory = new Dictionary<string, object>();

		jsonDirectory.Add("name", ShipName);
		if(BodyPartsIDs != null)
		{
			// The IDs are copied into a List<object> so the nested array has the element type
			// MiniJSON reads back. The constructor can then parse the output again.
			List<object> BodyParts = new List<object>();
			foreach(string parts in BodyPartsIDs)
			{
				BodyParts.Add(parts);
			}
			jsonDirectory.Add("body", BodyParts);
		}

		//Bot
		if(BotPartsIDs != null)
		{
			List<object> BotParts = new List<object>();
			foreach(string parts in BotPartsIDs)
			{
				BotParts.Add(parts);
			}
			jsonDirectory.Add("bot", BotParts);
		}
		
		//Head
		if(HeadPartsIDs != null)
		{
			List<object> HeadParts = new List<object>();
			foreach(string parts in HeadPartsIDs)
			{
				HeadParts.Add(parts);
			}
			jsonDirectory.Add("head", HeadParts);
		}
		
		//Side
		if(SidePartsIDs != null)
		{
			List<object> SideParts = new List<object>();
			foreach(string parts in SidePartsIDs)
			{
				SideParts.Add(parts);
			}
			jsonDirectory.Add("side", SideParts);
		}
		
		//Tail
		if(TailPartsIDs != null)
		{
			List<object> TailParts = new List<object>();
			foreach(string parts in TailPartsIDs)
			{
				TailParts.Add(parts);
			}
			jsonDirectory.Add("tail", TailParts);
		}
		
		//Top
		if(TopPartsIDs != null)
		{
			List<object> TopParts = new List<object>();
			foreach(string parts in TopPartsIDs)
			{
				TopParts.Add(parts);
			}
			jsonDirectory.Add("top", TopParts);
		}

		// The dictionary is an IDictionary, so DataSerializer.Serialize hands it straight to
		// Json.Serialize.
		return DataSerializer.Serialize(jsonDirectory).ToString();
	}
	
	/// <summary>
	/// 船Partで上書き
	/// </summary>
	public BattleShipInfo UpdateBattleShipInfo(BattleShipInfo bsi)
	{
		// A null or empty ShipName is filled from the name of the ship's GameObject. A name that
		// is already set is kept.
		if(bsi.ShipName == null || bsi.ShipName.Length == 0)
		{
			bsi.ShipName = bsi.obj_ship.name;
		}
		
		// Lists are passed through as they are, including null ones.
		bsi.SetPrefabPartsName(ShipPartsLocation.BODY, BodyPartsIDs);
		bsi.SetPrefabPartsName(ShipPartsLocation.BOT, BotPartsIDs);
		bsi.SetPrefabPartsName(ShipPartsLocation.HEAD, HeadPartsIDs);
		bsi.SetPrefabPartsName(ShipPartsLocation.SIDE_L, SidePartsIDs);
		// The single side list feeds both SIDE_L and SIDE_R, so both sides receive the same IDs.
		bsi.SetPrefabPartsName(ShipPartsLocation.SIDE_R, SidePartsIDs);
		bsi.SetPrefabPartsName(ShipPartsLocation.TAIL, TailPartsIDs);
		bsi.SetPrefabPartsName(ShipPartsLocation.TOP, TopPartsIDs);
		
		return bsi;
	}
	
	/// <summary>
	/// 船Partで上書き バトル前のロード時に使用
	/// </summary>
	public void UpdateBattleShipInfo(MissionBattle.Follower.LoadShipManager lsm)
	{
		// The ship name is taken from the first body part when there is one.
		if(BodyPartsIDs != null && BodyPartsIDs.Count > 0)
		{
			lsm.ShipName = BodyPartsIDs[0];
		}
		//Body
		if(BodyPartsIDs != null)
		{
			// Each ID is set by its position. Null lists are skipped rather than passed on, unlike
			// in the other overloads.
			for(int i = 0; i < BodyPartsIDs.Count; i++)
			{
				lsm.SetPrefabPartsName(ShipPartsLocation.BODY, i, BodyPartsIDs[i]);
			}
		}
		//Bot
		if(BotPartsIDs != null)
		{
			for(int i = 0; i < BotPartsIDs.Count; i++)
			{
				lsm.SetPrefabPartsName(ShipPartsLocation.BOT, i, BotPartsIDs[i]);
			}
		}
		//Head
		if(HeadPartsIDs != null)
		{
			for(int i = 0; i < HeadPartsIDs.Count; i++)
			{
				lsm.SetPrefabPartsName(ShipPartsLocation.HEAD, i, HeadPartsIDs[i]);
			}
		}
		//Side
		if(SidePartsIDs != null)
		{
			for(int i = 0; i < SidePartsIDs.Count; i++)
			{
				// In this overload the side list goes only to SIDE_L, not to SIDE_R.
				lsm.SetPrefabPartsName(ShipPartsLocation.SIDE_L, i, SidePartsIDs[i]);
			}
		}
		//Tail
		if(TailPartsIDs != null)
		{
			for(int i = 0; i < TailPartsIDs.Count; i++)
			{
				lsm.SetPrefabPartsName(ShipPartsLocation.TAIL, i, TailPartsIDs[i]);
			}
		}
		//Top
		if(TopPartsIDs != null)
		{
			for(int i = 0; i < TopPartsIDs.Count; i++)
			{
				lsm.SetPrefabPartsName(ShipPartsLocation.TOP, i, TopPartsIDs[i]);
			}
		}
	}

	/// <summary>
	/// 船Partで上書き ボスバトル用
	/// </summary>
	public BossPart.BossBattleShipInfo UpdateBattleShipInfo(BossPart.BossBattleShipInfo bsi)
	{
		// These steps match the BattleShipInfo overload, applied to the boss battle type.
		if(bsi.ShipName == null || bsi.ShipName.Length == 0)
		{
			bsi.ShipName = bsi.obj_ship.name;
		}
		
		bsi.SetPrefabPartsName(ShipPartsLocation.BODY, BodyPartsIDs);
		bsi.SetPrefabPartsName(ShipPartsLocation.BOT, BotPartsIDs);
		bsi.SetPrefabPartsName(ShipPartsLocation.HEAD, HeadPartsIDs);
		bsi.SetPrefabPartsName(ShipPartsLocation.SIDE_L, SidePartsIDs);
		bsi.SetPrefabPartsName(ShipPartsLocation.SIDE_R, SidePartsIDs);
		bsi.SetPrefabPartsName(ShipPartsLocation.TAIL, TailPartsIDs);
		bsi.SetPrefabPartsName(ShipPartsLocation.TOP, TopPartsIDs);
		
		return bsi;
	}
}
