/*
 * Turns dictionaries from a parsed JSON response into plain field objects that the status classes
 * read. Most constructors probe each key with ContainsKey and fall back to -1, or to null for
 * strings and nested objects, so a missing field can be told apart from a real zero. MemberJson
 * instead tests keys with IsEmpty and leaves fields at their defaults. UserStatusJson builds
 * SkillJson lists for character, ship and awakening skills, plus an optional stun timer. A
 * SkillJson that carries a character usage count takes its name, description and icon from master
 * data rather than from the JSON.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GvG{
	public class ComboJson{
		public int comboCount;

		public ComboJson(){
		}

		/// <summary>
		/// comboCount is read with no presence check, unlike the guarded readers elsewhere in this
		/// file.
		/// </summary>
		public ComboJson( Dictionary<string,object> json ){
			comboCount = json.GetObject<int>( "comboCount" );
		}
	}
} // GvG

public class ItemJson{
	public int itemID;
	public string name;
	public string description;
	public int num;
	public int rest;
	public int iconID;
	public bool isFreeItem;
	
	public ItemJson(){
	}

	/// <summary>
	/// Every key is read without a presence check; isFreeItem is never read from JSON and stays
	/// false here.
	/// </summary>
	public ItemJson( Dictionary<string,object> json ){
		itemID = json.GetObject<int>("item_id");
		name = json.GetObject<string>("name");
		description = json.GetObject<string>("description");
		num = json.GetObject<int>("num");
		rest = json.GetObject<int>("rest");
		iconID = json.GetObject<int>( "icon_id" );
	}
} //ItemJson

namespace GvG{
	public class KingJson{
		const int DUMMY_DATA_NUM = -1;
		public long hp;
		public long maxHP;

		public KingJson(){
		}

		public KingJson( Dictionary<string,object> json ){
			// A missing hp or max_hp becomes -1, and CapitalStatus copies that value unchanged.
			this.hp = json.ContainsKey("hp")?json.GetObject<long>("hp"):-1;
			this.maxHP = json.ContainsKey("max_hp")?json.GetObject<long>("max_hp"):-1;

		}
	}
} // GvG

public class MemberJson{
	public int userID;
	public string userName;
	public UserStatusJson userStatus;
	public CommonShipData shipData;

	/// <summary>
	/// Each field is set only when IsEmpty reports the key as filled; otherwise userID stays 0 and
	/// the references stay null. user_id is unboxed as long before being narrowed to int, so the
	/// stored object must be a boxed long; a boxed int would throw InvalidCastException.
	/// </summary>
	public MemberJson( Dictionary<string,object> json ){
		if (!json.IsEmpty ("user_id"))
			userID = (int)(long)json ["user_id"];
		if (!json.IsEmpty ("user_name"))
			userName = (string)json ["user_name"];
		if (!json.IsEmpty ("user_status"))
			userStatus = new UserStatusJson ((Dictionary<string,object>)json ["user_status"]);
		if (!json.IsEmpty ("ship"))
			shipData = new CommonShipData ((Dictionary<string, object>)json ["ship"]);
	}
}

public class SkillJson{
	const int DUMMY_DATA_NUM = -1;
	public int characterID;
	public int skillID;
	public string name;
	public string description;
	public int useNum;
	/// <summary>
	/// The initializer is overwritten by the constructor, which writes maxUseNum on every path.
	/// </summary>
	public int maxUseNum = DUMMY_DATA_NUM;
	public int element;
	public int targetType;
	public int targetNum;
	public int tp;
	public int skillLevel;   //スキルレベル
	public int listCategory; //リスト分類
	public string effectID;  // スキルアイコンのエフェクトID
	public int iconID;

	public SkillJson( Dictionary<string,object> json ){
		characterID = json.ContainsKey("character_id")?json.GetObject<int>("character_id"):DUMMY_DATA_NUM;
		skillID = json.ContainsKey("skill_id")?json.GetObject<int>("skill_id"):DUMMY_DATA_NUM;
		name = json.ContainsKey("name")?json.GetObject<string>("name"):null;
		description = json.ContainsKey("description")?json.GetObject<string>("description"):null;
		useNum = json.ContainsKey("use_num")?json.GetObject<int>("use_num"):DUMMY_DATA_NUM;
		maxUseNum = json.ContainsKey("max_use_num")?json.GetObject<int>("max_use_num"):DUMMY_DATA_NUM;
		element = json.ContainsKey("element")?json.GetObject<int>("element"):DUMMY_DATA_NUM;
		targetType = json.ContainsKey("target_type")?json.GetObject<int>("target_type"):DUMMY_DATA_NUM;
		targetNum = json.ContainsKey("target_num")?json.GetObject<int>("target_num"):DUMMY_DATA_NUM;
		this.tp = json.ContainsKey("tp")?json.GetObject<int>("tp"):DUMMY_DATA_NUM;
		this.skillLevel = json.ContainsKey("skill_lv")?json.GetObject<int>("skill_lv"):DUMMY_DATA_NUM;
		this.listCategory = json.ContainsKey("list_category")?json.GetObject<int>("list_category"):DUMMY_DATA_NUM;
		this.effectID = json.ContainsKey("effect_id")?json.GetObject<string>("effect_id"):null;
		this.iconID = json.ContainsKey("icon_id")?json.GetObject<int>("icon_id"):DUMMY_DATA_NUM;
		// When char_usage_num is present, the entry is rebuilt as an awakening skill. The use
		// count resets to 0, the maximum becomes char_usage_num, and name, description and icon
		// are replaced from the awakening master list looked up by skillID. Because skillID is
		// parsed earlier, a missing skill_id makes that lookup use -1.
		if (json.ContainsKey("char_usage_num")) {
			useNum = 0;
			maxUseNum = json.GetObject<int>("char_usage_num");
			var data = MasterDataManager.Instance.MGvgAwakeningSkillList.Get(skillID);
			name = data.Name;
			description = data.Description;
			iconID = data.IconID;
		}
	}
}

public class UserStatusJson{
	public const int DUMMY_DATA_NUM = -1;
	public int leaderID;
	public long maxTP;
	public long maxHP;
	public long tp;
	public long hp;
	public int role;
	public int entry;
	public int online;
	public long gp;
	public long offense;
	public long increaseOffense;
	public int killNum;
	public List<SkillJson> charSkills = new List<SkillJson>();
	public List<SkillJson> shipSkills = new List<SkillJson>();
	public List<SkillJson> awakeSkills = new List<SkillJson> ();
	public int firstLogin;
	public int recover;
	public SkillEffectInfo ui_icon;
	public int user_usage_num;
	public int twitterCalled;
	public StunInfo stunInfo;

	public class StunInfo {
		public int restTime;

		public StunInfo(Dictionary<string,object> json){
			restTime = json.GetObject<int>("rest_time");
		}
	}

	public UserStatusJson(){
	}

	public UserStatusJson( Dictionary<string,object> json ){
		charSkills = new List<SkillJson>();
		shipSkills = new List<SkillJson>();
		awakeSkills = new List<SkillJson>();
		// Every scalar field falls back to -1 when its key is absent; for example, a status
		// without "recover" yields recover == -1, not 0.
		leaderID = json.ContainsKey("leader_id")?json.GetObject<int>("leader_id"):-1;
		hp = json.ContainsKey("hp")?json.GetObject<long>("hp"):-1;
		maxHP = json.ContainsKey("max_hp")?json.GetObject<long>("max_hp"):-1;
		tp = json.ContainsKey("tp")?json.GetObject<long>("tp"):-1;
		maxTP = json.ContainsKey("max_tp")?json.GetObject<long>("max_tp"):-1;
		role = json.ContainsKey("role")?json.GetObject<int>("role"):-1;
		entry = json.ContainsKey("is_entry")?json.GetObject<int>("is_entry"):-1;
		online = json.ContainsKey("is_online")?json.GetObject<int>("is_online"):-1;
		gp = json.ContainsKey("gp")?json.GetObject<long>("gp"):-1;
		offense = json.ContainsKey("offense")?json.GetObject<long>("offense"):-1;
		killNum = json.ContainsKey("kill_num")?json.GetObject<int>("kill_num"):-1;
		firstLogin = json.ContainsKey("first_login")?json.GetObject<int>("first_login"):-1;
		recover = json.ContainsKey("recover")?json.GetObject<int>("recover"):-1;
		// ui_icon stays null when the key is absent, and IsRecover treats that as false.
		List<object> effectInfo = json.ContainsKey("ui_icon")?json.GetObject<List<object>>("ui_icon"):null;
		if (effectInfo != null) {
			ui_icon = new SkillEffectInfo (effectInfo);
		}
		increaseOffense = json.ContainsKey("increase_offense")?json.GetObject<long>("increase_offense"):-1;
		// The "skill" object holds optional "char" and "ship" arrays; foreach casts each element
		// to a dictionary, so a non-dictionary element throws InvalidCastException.
		Dictionary<string,object> skillList = json.ContainsKey("skill")?json.GetObject<Dictionary<string,object>>("skill"):null;
		if( skillList != null ){
			List<object> charSkillList = skillList.ContainsKey("char")?skillList.GetObject<List<object>>("char"):null;
			if( charSkillList != null ){
				foreach( Dictionary<string,object> data in charSkillList ){
					charSkills.Add( new SkillJson( data ));
				}
			}
			List<object> shipSkillList = skillList.ContainsKey("ship")?skillList.GetObject<List<object>>("ship"):null;
			if( shipSkillList != null ){
				foreach( Dictionary<string,object> data in shipSkillList ){
					shipSkills.Add( new SkillJson( data ));
				}
			}
		}
		// user_usage_num gets -1 only when the awakening block exists but lacks the key; if the
		// whole block is absent, the field stays at its default 0.
		Dictionary<string,object> awkSkillList = json.ContainsKey("awakeing_skill")?json.GetObject<Dictionary<string,object>>("awakeing_skill"):null;
		if (awkSkillList != null) {
			List<object> awkList = awkSkillList.ContainsKey("list")?awkSkillList.GetObject<List<object>>("list"):null;
			if ( awkList != null) {
				foreach( Dictionary<string,object> data in awkList ){
					awakeSkills.Add ( new SkillJson( data ));
				}
			}
			user_usage_num = awkSkillList.ContainsKey("user_usage_num")?awkSkillList.GetObject<int>("user_usage_num"):DUMMY_DATA_NUM;
		}
		twitterCalled = json.ContainsKey("twitter_called") ? json.GetObject<int>("twitter_called") : DUMMY_DATA_NUM;

		// stunInfo stays null when the status carries no stun_info object.
		Dictionary<string,object> stunInfoJson = json.ContainsKey("stun_info")?json.GetObject<Dictionary<string,object>>("stun_info"):null;
		if( stunInfoJson != null ){
			stunInfo = new StunInfo(stunInfoJson);
		}
	}
	/// <summary>
	/// Only charSkills are searched, so ship and awakening skills are never returned; the result is
	/// the first ID match or null.
	/// </summary>
	public SkillJson GetSkillDataBySkillID( int skillID ){
		foreach (SkillJson skill in charSkills) {
			if( skill.skillID == skillID )
				return skill;
		}
		return null;
	}

	/// <summary>
	/// True as soon as any ui_icon.arSt entry has type 4; false when ui_icon is missing or its list
	/// holds no such entry.
	/// </summary>
	public bool IsRecover(){
		if (ui_icon == null)
			return false;

		for (int i = 0; i < ui_icon.arSt.Count; i++) {
			if (ui_icon.arSt[i].type == 4) {
				return true;
			}
		}
		return false;
	}
}
