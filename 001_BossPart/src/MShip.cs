/*
 * Holds one ship master row and decides from display_from whether the ship is shown yet. Fields
 * are filled by reflection from a SQLite query or a dictionary. LoadSQLData then evaluates Period
 * and, when it is true, queues the ship's guild and quest skill ids for loading. The skill and
 * growth properties resolve ids through MasterDataManager lists on each access.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// 船情報
public class MShip : BaseMasterModel {
	public static readonly string TABLE_NAME = "m_ship";
	public static readonly string PRIMARY_KEY = "id";
	
	/// <summary>
	/// The second literal starts with a comma, so the joined text forms one comma-separated list.
	/// </summary>
	public static readonly string SELECT_COLUMN =
		"id,name,description,code,rarity,max_lv,bonus_hp_correction,bonus_attack_correction" +
		",get_condition_type,get_condition_id,quest_skill_id,gvg_skill_id,display_from,grow_type";
		
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);
	
	private int id;
	public int Id { get { return id; } }
	
	private string name;
	public string Name { get { return name; } }

	private string description;
	public string Description { get { return description; } }

	private string code;
	public string Code { get { return code; } }

	private int rarity;
	public int Rarity { get { return rarity; } }

	private int max_lv;
	public int MaxLv { get { return max_lv; } }

	private int bonus_hp_correction;
	public int BonusHpCorrection { get { return bonus_hp_correction; } }

	private int bonus_attack_correction;
	public int BonusAttackCorrection { get { return bonus_attack_correction; } }

	private int get_condition_type;
	public int GetConditionType { get { return get_condition_type; } }

	private int get_condition_id;
	public int GetConditionId { get { return get_condition_id; } }

	private int quest_skill_id;
	public int QuestSkillId { get { return quest_skill_id; } }

	private int gvg_skill_id;
	public int GvGSkillId { get { return gvg_skill_id; } }
	
	public MPassiveSkillQuest QuestSkill {
		get {
			// An id of 0 or below means no skill and gives null without a lookup.
			return HasQuestSkill
				? MasterDataManager.Instance.MPassiveSkillQuestList.Get(QuestSkillId)
				: null;
		}
	}
	
	public MPassiveSkillGuild GvGSkill {
		get {
			return HasGvGSkill
				? MasterDataManager.Instance.MPassiveSkillGuildList.Get(GvGSkillId)
				: null;
		}
	}
	
	
	private string display_from;
	public string DisplayFrom { get { return display_from; } }
	public DateTime DisplayFromDateTime
	{
		get {
			// Throws for an empty or unparseable DisplayFrom; Period only reads this when the
			// string is not empty.
			return DateTime.Parse(DisplayFrom);
		}
	}

	private int grow_type;
	/// <summary>
	/// grow_type has no getter of its own and is only read through this lookup.
	/// </summary>
	public MGrow MGrow {
		get{
			return MasterDataManager.Instance.MGrowList.Get (grow_type);
		}
	}
	
	
	private string[] column_names = SELECT_COLUMN.Split(',');
	
	public MShip() {}
	public MShip(SQLiteQuery qr) : base(qr) {}
	
	// 作成
	public MShip(Dictionary<string, System.Object> data){
		foreach(string column in column_names){
			FieldInfo info = GetType().GetField(column, BindingFlags.Instance | BindingFlags.NonPublic);
			SetValueForMember(column, data[column], info);
		}
	}
	
	// SQLからデータを取ってくる
	public override void LoadSQLData(SQLiteQuery qr) {
		foreach(string column in column_names){
			FieldInfo info = GetType().GetField(column, BindingFlags.Instance | BindingFlags.NonPublic);
			SetSQLData(qr, column, info);
		}
		
		// 期間内だったら、取得フラグ
		if(Period) {
			MasterDataManager.Instance.MPassiveSkillGuildList.AddLoadingId(GvGSkillId);
			MasterDataManager.Instance.MPassiveSkillQuestList.AddLoadingId(QuestSkillId);
		}
	}
	
	// IDが一致したらtrue
	public override bool CheckId(int id){
		return Id == id;
	}
	
	public bool HasQuestSkill {
		get {
			return QuestSkillId > 0;
		}
	}
	
	public bool HasGvGSkill {
		get {
			return GvGSkillId > 0;
		}
	}

	
	// 表示可能かどうか
	public override bool Period {
		get {
			// An empty display_from means the ship is always shown. Otherwise it is shown once Now
			// reaches that time.
			if(string.IsNullOrEmpty(DisplayFrom) == false
				&& DisplayFromDateTime > BaseSingleton<UserDataManager>.Instance.Now)
			{
				return false;
			}
			return true;
		}
	}


}
