/*
 * Holds one skill record for a part and fills it from a deserialized JSON dictionary. The
 * top-level numeric fields arrive as strings and are parsed with int.Parse, while the optional
 * "condition" array becomes nested SkillCondition records whose fields are read already typed.
 * Nothing in this class sets check_condition, so it stays false unless other code writes it.
 */
using UnityEngine;
using System.Collections.Generic;


public class PartsSkillInfo {
	public int skill_id;
	public string name;
	public string description;
	
	/// <summary>
	/// ターゲットへの攻撃
	/// </summary>
	public int action_type;
	
	/// <summary>
	/// 攻撃頻度(何割の確率で攻撃するか）
	/// </summary>
	public int fire_rate;
	
	/// <summary>
	/// 攻撃頻度アップ
	/// </summary>
	public int fire_rate_2;
	
	/// <summary>
	/// 多重ロックの際のスキルカテゴリ
	/// </summary>
	public int skill_category_id;
	
	/// <summary>
	/// 追加ロック率 1重目
	/// </summary>
	public int skill_rate_1;
	
	/// <summary>
	/// 追加ロック率 2重目
	/// </summary>
	public int skill_rate_2;
	
	/// <summary>
	/// 追加ロック率 3重目
	/// </summary>
	public int skill_rate_3;
	
	/// <summary>
	/// 追加ロック率 4重目
	/// </summary>
	public int skill_rate_4;
	
	/// <summary>
	/// パーツ条件id
	/// </summary>
	public int condition_id = 0;
	
	/// <summary>
	/// パーツ条件の値
	/// </summary>
	public int condition_value = 0;

	/// <summary>
	/// 発動条件リスト
	/// </summary>
	public System.Collections.Generic.List<SkillCondition> condition_list = new System.Collections.Generic.List<SkillCondition>();

	/// <summary>
	/// 条件を満たしているかのフラグ
	/// </summary>
	public bool check_condition = false;


	#region JSON

	/// <summary>
	/// Every scalar key is read through the indexer, so a missing key throws KeyNotFoundException,
	/// a non-string value fails the cast and non-numeric text makes int.Parse throw
	/// FormatException; fields assigned before the failing key keep their new values.
	/// </summary>
	public void ParseJson(System.Collections.Generic.Dictionary<string, object> json_obj)
	{
		string value = null;
		
		value = (string)json_obj["skill_id"];
		this.skill_id = int.Parse(value);
		
		this.name = (string)json_obj["name"];
		this.description = (string)json_obj["description"];
		
		value = (string)json_obj["action_type"];
		this.action_type = int.Parse(value);
		
		value = (string)json_obj["fire_rate"];
		this.fire_rate = int.Parse(value);
		
		value = (string)json_obj["fire_rate_2"];
		this.fire_rate_2 = int.Parse(value);
		
		value = (string)json_obj["skill_category_id"];
		this.skill_category_id = int.Parse(value);
		
		// The first rate is read from the key "skill_rate", without the _1 suffix that the other
		// three rates' keys follow.
		value = (string)json_obj["skill_rate"];
		this.skill_rate_1 = int.Parse(value);
		
		value = (string)json_obj["skill_rate_2"];
		this.skill_rate_2 = int.Parse(value);
		
		value = (string)json_obj["skill_rate_3"];
		this.skill_rate_3 = int.Parse(value);
		
		value = (string)json_obj["skill_rate_4"];
		this.skill_rate_4 = int.Parse(value);

		value = (string)json_obj["condition_id"];
		this.condition_id = int.Parse(value);
		
		value = (string)json_obj["condition_value"];
		this.condition_value = int.Parse(value);

		//! 発動条件
		if(json_obj.ContainsKey("condition")) {
			// Conditions are appended, not replaced, so calling ParseJson twice on one instance
			// doubles the list; when the key is absent the list is left as it was, which is empty
			// for a new instance.
			System.Collections.Generic.List<object> c_list = json_obj.GetObject<System.Collections.Generic.List<object>>("condition");
			for(int i = 0 ; i < c_list.Count ; i++) {
				SkillCondition cond = new SkillCondition();
				// Each array element must be a string-keyed dictionary, or this cast throws.
				cond.ParseJson((Dictionary<string, object>)c_list[i]);
				condition_list.Add(cond);
			}
		}
	}

	/// <summary>
	/// スキル発動条件
	/// </summary>
	public class SkillCondition {
		public int char_id;
		public int condition_no;
		public int count;
		public string description;
		public int duplication;
		public int element;
		public int parts_id;
		public int rarity;
		public int type;
		
		/// <summary>
		/// Unlike the outer parser, these values are read typed through GetObject rather than
		/// parsed from strings.
		/// </summary>
		public void ParseJson(Dictionary<string, object> json) {
			this.char_id 		= json.GetObject<int>("char_id");
			this.condition_no 	= json.GetObject<int>("condition_no");
			this.count 			= json.GetObject<int>("count");
			this.description 	= json.GetObject<string>("description");
			this.duplication	= json.GetObject<int>("duplication");
			this.element 		= json.GetObject<int>("element");
			this.parts_id 		= json.GetObject<int>("parts_id");
			this.rarity 		= json.GetObject<int>("rarity");
			this.type 			= json.GetObject<int>("type");
		}
	}
	#endregion
}
