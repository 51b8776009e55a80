/*
 * Wraps one user ship and ties it to user-wide data held by the singleton managers. Crew and
 * equipped parts come from user party and parts-set records whose ids match ShipId. They are built
 * lazily, cached and written back into the record. Static name, rarity and growth fields come from
 * the master ship. SetUserChar and ChangeTUserChar move crew between slots and ships. They update
 * both the Members maps and each character's shipId and positionId back-links. Derived stats such
 * as passive skills and HP/attack corrections are recomputed on every access.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TUserShip : BaseModel 
{
	readonly static string KEY_SHIP_ID = "ship_id";
	readonly static string KEY_LV = "lv";
	readonly static string KEY_M_PARTS_ID = "m_parts_id";
	readonly static string KEY_T_USER_PARTY = "t_user_party";
	readonly static string KEY_HP_CORRECTION = "hp_correction";
	readonly static string KEY_ATTACK_CORRECTION = "attack_correction";

	public TUserShip() {}

	public TUserShip(Dictionary<string, object> data) : base(data)
	{
		// Members is built here on first access. Each key is a position string and each value is a
		// character id. Each id is queued for master loading. Crew found in the user's character
		// table get their back-links set to this ship and slot.
		foreach(var item in Members) {
			var position = int.Parse(item.Key);
			MasterDataManager.Instance.MCharList.AddLoadingId(int.Parse(item.Value.ToString()));
			var crew = GetUserChar(position);
			if (crew != null) {
				GetUserChar(position).shipId = ShipId;
				GetUserChar(position).positionId = position;
			}
		}
	}

	public MShip MShip{
		get {
			return MasterDataManager.Instance.MShipList.Get(ShipId);
		}
	}

	public string Name {
		get { return this.MShip.Name; }}

	public string Description {
		get { return this.MShip.Description; }}

	public string Code { 
		get { return this.MShip.Code; }}

	public int Rarity { 
		get { return this.MShip.Rarity; }}

	public int MaxLv { 
		get { return this.MShip.MaxLv; }}

	public int BonusHpCorrection { 
		get { return this.MShip.BonusHpCorrection; }}

	public int BonusAttackCorrection { 
		get { return this.MShip.BonusAttackCorrection; }}

	public int GetConditionType { 
		get { return this.MShip.GetConditionType; }}

	public int GetConditionId { 
		get { return this.MShip.GetConditionId; }}

	public int ShipId { 
		get { return GetInt(KEY_SHIP_ID); }
		set { Data[KEY_SHIP_ID] = value; }}

	public int Lv { 
		get { return GetInt(KEY_LV); }
		set { Data[KEY_LV] = value; }}

	public float HpCorrection { 
		get {
			// The stored correction plus the bonus from every max-level ship, scaled by 1/10. For
			// example, stored 12 and bonus 3 give 1.5.
			return (GetFloat(KEY_HP_CORRECTION) + BonusHpCorrectionAll) / 10.0f;
		}}

	public float BaseHpCorrection {
		get { 
			return GetFloat(KEY_HP_CORRECTION) / 10.0f; 
		}
	}

	public float AttackCorrection {
		get { 
			return (GetFloat(KEY_ATTACK_CORRECTION) + BonusAttackCorrectionAll) / 10.0f; 
		}}

	public float BaseAttackCorrection {
		get { 
			return GetFloat(KEY_ATTACK_CORRECTION) / 10.0f; 
		}
	}

	List<object> equiped_parts_ids;
	/// <summary>
	/// On first access, collects the parts ids of parts sets assigned to this ship and stores them
	/// in the record. They are not recomputed later, even if parts sets change.
	/// </summary>
	List<object> EquipedPartsIds {
		get {
			if(equiped_parts_ids == null) {
				var EquipedParts = new List<object>();
				BaseSingleton<UserDataManager>.Instance.UserPartsSets.Where((obj)=>{
					return obj.ShipId == ShipId;
				}).Each((obj, i) => {
					EquipedParts.Add(obj.MPartsId);
				});
				Data[KEY_M_PARTS_ID] = EquipedParts;
				equiped_parts_ids = Data[KEY_M_PARTS_ID] as List<object>;
			}
			return equiped_parts_ids;
		}
	}

	List<MParts> partsList;
	/// <summary>
	/// Cached after first access, with one master parts row per equipped id, in the same order.
	/// </summary>
	public List<MParts> PartsList {
		get {
			if(partsList == null) {
				partsList = new List<MParts>();
				foreach(var  _id in EquipedPartsIds) {
					int id = int.Parse(_id.ToString());
					partsList.Add(MasterDataManager.Instance.MPartsList.Get(id));
				}
			}
			return partsList;
		}
	}

	Dictionary<string, object> members;
	/// <summary>
	/// Lazily built from party rows whose PartyId equals ShipId. The setter replaces both the cache
	/// and the record entry, so the two stay the same dictionary.
	/// </summary>
	Dictionary<string, object> Members {
		get {
			if(members == null) {
				Dictionary<string, object> dic = new Dictionary<string, object>();
				BaseSingleton<UserDataManager>.Instance.UserParties.Where((obj)=>{
					return obj.PartyId == ShipId;
				}).Each((obj ,i) =>{
					dic.Add(obj.PositionId.ToString(),obj.CharId);
				});
				Data[KEY_T_USER_PARTY] = dic;
				members = Data[KEY_T_USER_PARTY] as Dictionary<string, object>;
			}
			return members;
		}
		set {
			members = value;
			Data[KEY_T_USER_PARTY] = value;
		}
	}

	/// <summary>
	/// Returns true only when no positions are recorded.
	/// </summary>
	public bool hasMembers{
		get{
			if(Members.Count == 0){
				return true;
			}
			return false;
		}
	}


	Dictionary<int ,TUserChar> userCharList;
	/// <summary>
	/// Rebuilt on every get for positions 1 to 5. The same dictionary instance is cleared and
	/// reused, so a reference held from an earlier call changes too.
	/// </summary>
	public Dictionary<int, TUserChar> UserChars {
		get {
			if(userCharList == null) {
				userCharList = new Dictionary<int, TUserChar>();
			}
			userCharList.Clear();
			for (var i = 1; i < 6; i++)
			{
				if (IsSetUserChar(i))
				{
					userCharList[i] = GetUserChar(i);
				}
			}
			return userCharList;
		}
	}

	public bool IsSetUserChar(int position)
	{
		// A slot counts as set only if its key exists and the stored character id is non-zero.
		return Members.ContainsKey(position.ToString()) ? int.Parse(Members[position.ToString()].ToString()) != 0 : false;
	}

	/// <summary>
	/// Returns null for an empty slot, or for a character id absent from the user's character
	/// table.
	/// </summary>
	public TUserChar GetUserChar(int position)
	{
		if (!IsSetUserChar(position))
		{
			return null;
		}

		var charId = int.Parse(Members[position.ToString()].ToString());

		if (BaseSingleton<UserDataManager>.Instance.UserChars.ContainsKey(charId)) 
		{
			return BaseSingleton<UserDataManager>.Instance.UserChars[charId];
		}
		
		return null;
	}

	/// <summary>
	/// A null crew empties the slot and clears the old occupant's back-links. Otherwise any current
	/// occupant takes the incoming crew's previous ship and slot, which is a swap, and that ship's
	/// Members is updated. If the slot was empty and the crew came from another ship, its old slot
	/// there is removed. Finally the crew is placed here.
	/// </summary>
	public void SetUserChar(TUserChar crew, int position)
	{
		var currentUserChar = GetUserChar(position);

		if (crew == null)
		{
			if (currentUserChar != null) {
				currentUserChar.shipId = 0;
				currentUserChar.positionId = 0;
			}
			Members.Remove(position.ToString());
		}
		else 
		{
			if (currentUserChar != null)
			{
				var positionId = crew.positionId;
				var shipId = crew.shipId;
				
				currentUserChar.positionId = positionId;
				currentUserChar.shipId = shipId;
				if (currentUserChar.shipId == 0)
				{
					BaseSingleton<UserDataManager>.Instance.UserChars[currentUserChar.CharId].shipId = 0;
				}
				else if (currentUserChar.shipId != 0) 
				{
					BaseSingleton<UserDataManager>.Instance.UserShips[shipId].Members[positionId.ToString()] = currentUserChar.CharId;
					BaseSingleton<UserDataManager>.Instance.UserChars[currentUserChar.CharId].shipId = currentUserChar.shipId;
				}
			} 
			else if (crew.shipId != 0) 
			{
				BaseSingleton<UserDataManager>.Instance.UserShips[crew.shipId].Members.Remove(crew.positionId.ToString());
			}
			
			crew.shipId = ShipId;
			crew.positionId = position;
			
			Members[position.ToString()] = crew.CharId;
		}
	}

	/// <summary>
	/// Swaps the whole member maps between two ships. Positions are the map keys, so only each
	/// crew's shipId needs rewriting.
	/// </summary>
	public void ChangeTUserChar(TUserShip ship)
	{
		var temp = ship.Members;
		ship.Members = this.Members;
		this.Members = temp;

		foreach(var item in this.UserChars)
		{
			item.Value.shipId = this.ShipId;
		}

		foreach(var item in ship.UserChars)
		{
			item.Value.shipId = ship.ShipId;
		}
	}

	/// <summary>
	/// Sums the bonus of every user ship at max level. For example, two maxed ships with bonuses 5
	/// and 3 give 8. It is shared by all ships and recomputed on each access.
	/// </summary>
	public static int BonusHpCorrectionAll {
		get {
			var bonus = 0;
			foreach (var i in BaseSingleton<UserDataManager>.Instance.UserShips) {
				if (i.Value.Lv == i.Value.MaxLv) {
					bonus += i.Value.BonusHpCorrection;
				}
			}
			return bonus;
		}
	}
	
	public static int BonusAttackCorrectionAll {
		get {
			var bonus = 0;
			foreach (var i in BaseSingleton<UserDataManager>.Instance.UserShips) {
				if (i.Value.Lv == i.Value.MaxLv) {
					bonus += i.Value.BonusAttackCorrection;
				}
			}
			return bonus;
		}
	}
	
	List<PassiveSkill> passiveSkillList;
	/// <summary>
	/// Rebuilt on every get into one reused list. The ship's own skill is always marked possible.
	/// Each parts skill is checked against the current crew from UserChars.
	/// </summary>
	public List<PassiveSkill> PassiveSkillList
	{
		get
		{
			if (passiveSkillList == null)
			{
				passiveSkillList = new List<PassiveSkill>();
			}
			passiveSkillList.Clear();

			if (MShip.HasQuestSkill)
			{
				passiveSkillList.Add(new PassiveSkill(MShip.QuestSkill, true));
			}
			
			foreach (var parts in PartsList)
			{
				if (parts.HasQuestSkill)
				{
					var possible = parts.CheckSkillCondition(UserChars);
					
					var questSkill = parts.QuestSkill;
					
					passiveSkillList.Add(new PassiveSkill(questSkill, possible));
				}
			}
			return passiveSkillList;
		}
	}

	public class PassiveSkill
	{
		public PassiveSkill(MPassiveSkillQuest questSkill, bool possible)
		{
			this.Value = questSkill;
			this.Possible = possible;
		}
		
		public bool Possible { get; private set; }
		public MPassiveSkillQuest Value { get; private set; }
		
	}

	/// <summary>
	/// Read from the party info whose key is this ship's id.
	/// </summary>
	public int TotalHp {
		get{
			return BaseSingleton<UserDataManager>.Instance.UserPartyInfos[ShipId].TotalHp;
		}
	}

	public int GetElementTotalAttack(int element){
		return BaseSingleton<UserDataManager>.Instance.UserPartyInfos[ShipId].ElementAttack(element);
	}

	/// <summary>
	/// The experience needed for the next level at the current Lv, taken from the master growth
	/// table.
	/// </summary>
	public int NextExp{ get { return MShip.MGrow.GetNextExp(Lv);}}

	public int NeedExp(int target){
		return MShip.MGrow.GetNeedExp(Lv, target);
	}
}
