/*
 * Holds one ship's equipment and status, built from the ship JSON, a parts info lookup and master
 * data. The constructor turns each location's code list into DockPartsData entries in slot order
 * and copies the level and experience figures; skills come from master data only when the ship's
 * skill ids are non-zero. GetPartsData and SetPartsData read and replace single slots, Clone
 * copies the part lists so slot edits on a copy leave the original's lists alone, and ToPartsJson
 * serializes the slot codes back out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DockShipData : ICloneable {

	/* フィールド */

	// 艤装データ
	public string bodyID;
	/// <summary>
	/// Each list stays null when the JSON has no array for that location; an empty JSON array gives
	/// an empty list.
	/// </summary>
	public List<DockPartsData> heads;
	public List<DockPartsData> tops;
	public List<DockPartsData> bots;
	public List<DockPartsData> tails;
	public List<DockPartsData> sides;

	// 艦船データ
	public string dbCode;
	public bool isGet;
	public string shipName;
	public int rarity;
	public int level;
	public int maxLevel;
	public long exp;
	public long nextEXP;
	public long prevEXP;
	public long nextTotalEXP;
	public float hpCorrection;
	public float bonusHPCorrection;
	public float attackCorrection;
	public float bonusAttackCorrection;
	public MissionSkillData missionSkill;
	public GvGSkillData gvgSkill;
	public string message;
	public List<ShipPlanData> planDataList;
	public TrophyData trophyData;
	public bool privateOnlyFlag;

	public DockShipData( DockMyShipJson myShipJson, DockShipPartsJson shipPartsJson, Dictionary<string, DockShipPartsInfoJson> shipPartsInfoJsonDict )
	{
		// 艤装データ
		bodyID = myShipJson.body;

		if( myShipJson.head != null ) {
			heads = new List<DockPartsData>();
			int slot = 0;
			foreach( string partsCode in myShipJson.head ) {
				DockPartsData partsData = null;
				// A null code marks an empty slot and still gets an entry built with null info, so
				// the slot number matches the array position. A non-null code must be a key of
				// shipPartsInfoJsonDict, or the indexer throws KeyNotFoundException.
				if( partsCode == null ) {
					partsData = new DockPartsData( DockPartsData.PartsLocation.HEAD, slot, null );							
				}
				else {
					partsData = new DockPartsData( DockPartsData.PartsLocation.HEAD, slot, shipPartsInfoJsonDict[partsCode] );
				}
				heads.Add( partsData );
				slot++;
			}
		}

		if( myShipJson.top != null ) {
			tops = new List<DockPartsData>();
			int slot = 0;
			foreach( string partsCode in myShipJson.top ) {
				DockPartsData partsData = null;
				if( partsCode == null ) {
					partsData = new DockPartsData( DockPartsData.PartsLocation.TOP, slot, null );
				}
				else {
					partsData = new DockPartsData( DockPartsData.PartsLocation.TOP, slot, shipPartsInfoJsonDict[partsCode] );
				}
				tops.Add( partsData );
				slot++;
			}
		}

		if( myShipJson.bot != null ) {
			bots = new List<DockPartsData>();
			int slot = 0;
			foreach( string partsCode in myShipJson.bot ) {
				DockPartsData partsData = null;
				if( partsCode == null ) {
					partsData = new DockPartsData( DockPartsData.PartsLocation.BOT, slot, null );
				}
				else {
					partsData = new DockPartsData( DockPartsData.PartsLocation.BOT, slot, shipPartsInfoJsonDict[partsCode] );
				}
				bots.Add( partsData );
				slot++;
			}
		}

		if( myShipJson.tail != null ) {
			tails = new List<DockPartsData>();
			int slot = 0;
			foreach( string partsCode in myShipJson.tail ) {
				DockPartsData partsData = null;
				if( partsCode == null ) {
					partsData = new DockPartsData( DockPartsData.PartsLocation.TAIL, slot, null );
				}
				else {
					partsData = new DockPartsData( DockPartsData.PartsLocation.TAIL, slot, shipPartsInfoJsonDict[partsCode] );
				}
				tails.Add( partsData );
				slot++;
			}
		}

		if( myShipJson.side != null ) {
			sides = new List<DockPartsData>();
			int slot = 0;
			foreach( string partsCode in myShipJson.side ) {
				DockPartsData partsData = null;
				if( partsCode == null ) {
					partsData = new DockPartsData( DockPartsData.PartsLocation.SIDE, slot, null );
				}
				else {
					partsData = new DockPartsData( DockPartsData.PartsLocation.SIDE, slot, shipPartsInfoJsonDict[partsCode] );
				}
				sides.Add( partsData );
				slot++;
			}
		}

		privateOnlyFlag = myShipJson.privateOnlyFlag;

		// 艦船データ
		dbCode = myShipJson.id;
		isGet = myShipJson.is_get;
		shipName = myShipJson.name;
		rarity = myShipJson.rarity;
		level = myShipJson.lv;
		maxLevel = myShipJson.maxLV;
		exp = myShipJson.exp;
		nextEXP = myShipJson.nextEXP;
		prevEXP = myShipJson.prevEXP;
		nextTotalEXP = myShipJson.nextTotalEXP;
		hpCorrection = myShipJson.hpCorrection;
		bonusHPCorrection = myShipJson.bonusHPCorrection;
		attackCorrection = myShipJson.attackCorrection;
		bonusAttackCorrection = myShipJson.bonusAttackCorrection;

		// Int32.Parse throws when the id is not a plain integer; a null lookup result leaves both
		// skill fields null.
		MShip mShip = MasterDataManager.Instance.MShipList.Get( Int32.Parse( myShipJson.id ) );

		// A skill id of 0 means no skill, leaving the field null.
		if( mShip != null && mShip.QuestSkillId != 0 ) {
			missionSkill = new MissionSkillData( mShip.QuestSkillId );
		}

		if( mShip != null && mShip.GvGSkillId != 0 ) {
			gvgSkill = new GvGSkillData( mShip.GvGSkillId );
		}

		message = myShipJson.message;

		// Plan and trophy data stay null when absent from the JSON.
		if( myShipJson.shipPlans != null ) {
			planDataList = new List<ShipPlanData>();
			foreach( var plan in myShipJson.shipPlans ) {
				planDataList.Add( new ShipPlanData( plan ) );
			}
		}

		if( myShipJson.trophy != null ) {
			trophyData = new TrophyData( myShipJson.trophy );
		}
	}

	object ICloneable.Clone()
	{
		return Clone();
	}

	public DockShipData Clone()
	{
		// MemberwiseClone is shallow; the five part lists are then rebuilt with cloned entries,
		// while missionSkill, gvgSkill, planDataList and trophyData stay shared with the original.
		DockShipData clone = (DockShipData)this.MemberwiseClone();
		if( heads != null ) {
			clone.heads = new List<DockPartsData>();
			foreach( DockPartsData partsData in heads ) {
				clone.heads.Add( partsData.Clone() );
			}
		}
		if( tops != null ) {
			clone.tops = new List<DockPartsData>();
			foreach( DockPartsData partsData in tops ) {
				clone.tops.Add( partsData.Clone() );
			}
		}
		if( bots != null ) {
			clone.bots = new List<DockPartsData>();
			foreach( DockPartsData partsData in bots ) {
				clone.bots.Add( partsData.Clone() );
			}
		}
		if( tails != null ) {
			clone.tails = new List<DockPartsData>();
			foreach( DockPartsData partsData in tails ) {
				clone.tails.Add( partsData.Clone() );
			}
		}
		if( sides != null ) {
			clone.sides = new List<DockPartsData>();
			foreach( DockPartsData partsData in sides ) {
				clone.sides.Add( partsData.Clone() );
			}
		}
		return clone;
	}

	public string GetEXPOriginal()
	{
		// nextTotalEXP minus nextEXP is the total at which the current level began. Example:
		// nextTotalEXP 1500, nextEXP 500 and exp 1200 give base 1000, counter 200 and the text
		// "200/500".
		long baseEXP = nextTotalEXP - nextEXP;
		long counter = exp - baseEXP;


		long max = nextEXP;

		// When there is no progress and no next step, prevEXP is shown on both sides, so prevEXP
		// 800 gives "800/800".
		if( counter == 0 && nextEXP == 0 ) {
			counter = prevEXP;
			max = prevEXP;
		}

		return counter.ToString() + "/" + max.ToString();
	}

	public float GetEXPPercentage()
	{
		long baseEXP = nextTotalEXP - nextEXP;
		long counter = exp - baseEXP;

		long max = nextEXP;

		float amount = 0;

		// A max of zero or less returns 0 instead of dividing; with the figures above the result
		// is 200 / 500 * 100 = 40.
		if( 0 < max ) {
			amount = ( (float)counter / (float)max ) * 100;
		}

		return amount;
	}


	/// <summary>
	/// Returns null for a location whose list is null, for an index past the end, or for an unknown
	/// location.
	/// </summary>
	public DockPartsData GetPartsData( DockPartsData.PartsLocation location, int index )
	{
		switch( location ) {
		case DockPartsData.PartsLocation.HEAD:
			if( heads != null && index <= heads.Count - 1 ) {
				return heads[index];
			}
			else {
				return null;
			}
		case DockPartsData.PartsLocation.TOP:
			if( tops != null && index <= tops.Count - 1 ) {
				return tops[index];
			}
			else {
				return null;
			}
		case DockPartsData.PartsLocation.BOT:
			if( bots != null && index <= bots.Count - 1 ) {			
				return bots[index];
			}
			else {
				return null;
			}
		case DockPartsData.PartsLocation.TAIL:
			if( tails != null && index <= tails.Count - 1 ) {
				return tails[index];
			}
			else {
				return null;
			}
		case DockPartsData.PartsLocation.SIDE:
			if( sides != null && index <= sides.Count - 1 ) {
				return sides[index];
			}
			else {
				return null;
			}
		default:
			return null;
		}
	}

	/// <summary>
	/// Replaces the entry at an existing slot only; indexes past the end and null lists are ignored
	/// without growing any list.
	/// </summary>
	public void SetPartsData( DockPartsData.PartsLocation location, int index, DockPartsData partsData )
	{
		switch( location ) {
		case DockPartsData.PartsLocation.HEAD:
			if( heads != null && index <= heads.Count - 1 ) {
				heads[index] = partsData;
			}
			break;
		case DockPartsData.PartsLocation.TOP:
			if( tops != null && index <= tops.Count - 1 ) {
				tops[index] = partsData;
			}
			break;
		case DockPartsData.PartsLocation.BOT:
			if( bots != null && index <= bots.Count - 1 ) {
				bots[index] = partsData;
			}
			break;
		case DockPartsData.PartsLocation.TAIL:
			if( tails != null && index <= tails.Count - 1 ) {
				tails[index] = partsData;
			}
			break;
		case DockPartsData.PartsLocation.SIDE:
			if( sides != null && index <= sides.Count - 1 ) {
				sides[index] = partsData;
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Only locations with a non-null list get a key ("head", "top", "bot", "tail", "side"), each
	/// holding the parts' dbCode values in slot order.
	/// </summary>
	public string ToPartsJson()
	{
		var dict = new Dictionary<string, object>();

		if( heads != null ) {
			var list = new List<object>();
			foreach( var partsData in heads ) {
				list.Add( partsData.dbCode );
			}
			dict["head"] = list;
		}
		if( tops != null ) {
			var list = new List<object>();
			foreach( var partsData in tops ) {
				list.Add( partsData.dbCode );
			}
			dict["top"] = list;
		}
		if( bots != null ) {
			var list = new List<object>();
			foreach( var partsData in bots ) {
				list.Add( partsData.dbCode );
			}
			dict["bot"] = list;
		}
		if( tails != null ) {
			var list = new List<object>();
			foreach( var partsData in tails ) {
				list.Add( partsData.dbCode );
			}
			dict["tail"] = list;
		}
		if( sides != null ) {
			var list = new List<object>();
			foreach( var partsData in sides ) {
				list.Add( partsData.dbCode );
			}
			dict["side"] = list;
		}
		return DataSerializer.Serialize( dict ).ToString();
	}


	/// <summary>
	/// Skill name and description, filled either from JSON or from the passive quest skill master
	/// entry for an id.
	/// </summary>
	public class MissionSkillData
	{
		public string name;
		public string description;

		public MissionSkillData( DockMyShipJson.QuestSkillJson json )
		{
			this.name = json.name;
			this.description = json.description;
		}

		public MissionSkillData( int skillId )
		{
			// The result of Get is used without a null check, so the id has to resolve to an
			// entry.
			MPassiveSkillQuest m = MasterDataManager.Instance.MPassiveSkillQuestList.Get( skillId );
			name = m.Name;
			description = m.Description;

		}
	}

	public class GvGSkillData
	{
		public string name;
		public string description;
		public GvGSkillData( DockMyShipJson.GvGSkillJson json )
		{
			this.name = json.name;
			this.description = json.description;
		}

		public GvGSkillData( int skillId )
		{
			// Same lookup as the mission skill, using the guild passive skill master list.
			MPassiveSkillGuild m = MasterDataManager.Instance.MPassiveSkillGuildList.Get( skillId ); 
			name = m.Name;
			description = m.Description;
		}
	}

	/// <summary>
	/// Plain copy of one ship plan JSON entry.
	/// </summary>
	public class ShipPlanData
	{
		public int count;
		public string name;
		public int pieceNO;
		public string planID;
		public string id;

		public ShipPlanData( DockMyShipJson.ShipPlanJson json )
		{
			this.count = json.count;
			this.name = json.name;
			this.pieceNO = json.pieceNO;
			this.planID = json.planID;
			this.id = json.id;
		}
	}

	/// <summary>
	/// Plain copy of the trophy JSON fields, with names kept as in the JSON.
	/// </summary>
	public class TrophyData
	{
		public int invalidFlag;
		public int orderID;
		public string desc;
		public string name;
		public int rank;
		public int tropyID;


		public TrophyData( DockMyShipJson.TrophyJson json )
		{
			this.invalidFlag = json.invalidFlag;
			this.orderID = json.orderID;
			this.desc = json.desc;
			this.name = json.name;
			this.rank = json.rank;
			this.tropyID = json.tropyID;
		}
	}
}
