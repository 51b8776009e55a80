/*
 * Maps one drawn slot of a gacha result from a server dictionary into flat stats plus nested
 * skill, limit-break and item objects. SetData copies the scalar keys first. It then fills each
 * preallocated nested object and raises its existence flag only when the matching sub-dictionary
 * is present, and finally reads optional flags and skill numbers. Because the nested objects are
 * created with the detail, callers can dereference them without null checks and use the IsExist
 * flags, or ItemContainer.IsItem, to tell real data from defaults.
 */
using System;
using System.Collections.Generic;


public partial class GachaResultModel
{
	/// <summary>
	/// 排出SLOTDETAIL
	/// </summary>
	public class GachaResultDetail {

		public int id {get;set;}
		public string name {get;set;}
		public string description {get;set;}
		public int element {get;set;}
		public int rarity {get;set;}
		public int cost {get;set;}
		public int lv {get;set;}
		public int max_lv {get;set;}
		public int plus {get;set;}
		public int hp {get;set;}
		public int attack {get;set;}
		public int emblem {get;set;}
		public bool is_max {get;set;}
		public bool is_new {get;set;}
		public int quest_skill_lv {get;set;}
		public int gvg_regular_skill_lv {get;set;}
		public int gvg_regular_skill_tp {get;set;}
		public int gvg_regular_skill_max_use_num {get;set;}
		public int gvg_support_skill_lv {get;set;}
		public int gvg_support_skill_tp {get;set;}
		public int gvg_support_skill_max_use_num {get;set;}
		public bool IsBreak {get;set;}
		public bool IsExistQuestSkill {get;set;}
		public bool IsExistGvGRegularSkill {get;set;}
		public bool IsExistGvGSupportSkill {get;set;}
		/// <summary>
		/// Nested objects are allocated up front and filled in place by SetData; an absent key
		/// leaves them with default field values.
		/// </summary>
		public QuestSkill quest_skill = new QuestSkill();
		public GvGRegularSkill gvg_regular_skill = new GvGRegularSkill();
		public GvGSupportSkill gvg_support_skill = new GvGSupportSkill();
		public AfterLimitBreak after_limit_break = new AfterLimitBreak();
		public ItemContainer item_container = new ItemContainer();

		public GachaResultDetail() {
		}

		public GachaResultDetail(Dictionary<string, object> data) {
			SetData (data);
		}

		/// <summary>
		/// Called once per drawn slot by GachaResultModel.SetData. Fields set only inside the if
		/// blocks keep their earlier values when a key is absent, which matters if an instance is
		/// reused.
		/// </summary>
		public void SetData (Dictionary<string, object> data)
		{
			id = data.GetObject<int> ("id");
			name = data.GetObject<string> ("name");
			description = data.GetObject<string> ("description");
			element = data.GetObject<int> ("element");
			rarity = data.GetObject<int> ("rarity");
			cost = data.GetObject<int> ("cost");
			lv = data.GetObject<int> ("lv");
			max_lv = data.GetObject<int> ("max_lv");
			plus = data.GetObject<int> ("plus");
			hp = data.GetObject<int> ("hp");
			attack = data.GetObject<int> ("attack");
			emblem = data.GetObject<int> ("emblem");
			
			// The type test uses exact equality with Dictionary<string,object>, so a value of any
			// other type, including a subclass, is skipped and IsExistQuestSkill stays false.
			if(data.ContainsKey("quest_skill")
			   && data["quest_skill"] != null
			   && data["quest_skill"].GetType().Equals(typeof(Dictionary<string,object>))){
				var q = data.GetObject<Dictionary<string, object>>("quest_skill");
				quest_skill.SetData (q);
				IsExistQuestSkill = true;
			}

			// Same exact-type test as quest_skill; only a matching dictionary fills
			// gvg_regular_skill and sets its flag.
			if(data.ContainsKey("gvg_regular_skill")
			   && data["gvg_regular_skill"] != null
			   &&data["gvg_regular_skill"].GetType().Equals(typeof(Dictionary<string,object>))){
				var regular = data.GetObject<Dictionary<string, object>>("gvg_regular_skill");
				gvg_regular_skill.SetData (regular);
				IsExistGvGRegularSkill = true;
			}
			if(data.ContainsKey("gvg_support_skill")
			   && data["gvg_support_skill"] != null
			   && data["gvg_support_skill"].GetType().Equals(typeof(Dictionary<string,object>))){
				var support = data.GetObject<Dictionary<string, object>>("gvg_support_skill");
				gvg_support_skill.SetData (support);
				IsExistGvGSupportSkill = true;
			}
			
			// Only the key's presence is checked here; AfterLimitBreak.SetData itself returns
			// early when given null.
			if(data.ContainsKey("after_limit_break")){
				var after = data.GetObject<Dictionary<string, object>>("after_limit_break");
				after_limit_break.SetData (after);
			}
			// The value under item is handed whole to ItemContainer, which reads emblem from it
			// and the item fields from a second item dictionary nested inside, so the path is
			// data.item.item.
			if(data.ContainsKey("item")){
				var item = data.GetObject<Dictionary<string, object>>("item");
				item_container.SetData (item);
			}
			// is_max and is_new are assigned only when present and non-null; otherwise they keep
			// their prior value, which is false on a new instance.
			if(data.ContainsKey("is_max")
			   && data["is_max"]!=null){
				is_max = data.GetObject<bool>("is_max");				
			}
			if(data.ContainsKey("is_new") && data["is_new"] != null){
				is_new = data.GetObject<bool>("is_new");				
			}
			// The flag comes from the key's presence with a non-null value; the value itself is
			// never read, and nothing in SetData resets IsBreak to false.
			if(data.ContainsKey("isBreak") && data["isBreak"] != null){
				IsBreak = true;
			}
			// These per-slot skill numbers are read from top-level keys, separate from the nested
			// skill objects filled above.
			if(data["quest_skill_lv"]!=null){
				quest_skill_lv = data.GetObject<int>("quest_skill_lv");
			}
			if(data["gvg_regular_skill_lv"]!= null){
				gvg_regular_skill_lv = data.GetObject<int>("gvg_regular_skill_lv");
			}
			if(data["gvg_regular_skill_tp"]!= null){
				gvg_regular_skill_tp = data.GetObject<int>("gvg_regular_skill_tp");
			}
			if(data["gvg_regular_skill_max_use_num"]!= null){
				gvg_regular_skill_max_use_num = data.GetObject<int>("gvg_regular_skill_max_use_num");
			}
			if(data["gvg_support_skill_lv"]!= null){
				gvg_support_skill_lv = data.GetObject<int>("gvg_support_skill_lv");
			}
			if(data["gvg_support_skill_tp"]!= null){
				gvg_support_skill_tp = data.GetObject<int>("gvg_support_skill_tp");
			}

			if(data["gvg_support_skill_max_use_num"] != null){
				gvg_support_skill_max_use_num = data.GetObject<int>("gvg_support_skill_max_use_num");
			}
		}

		/// <summary>
		/// クエストスキルの詳細
		/// </summary>
		public class QuestSkill {

			public string name{ get; set; }

			public string description{ get; set; }

			public int max_lv{ get; set; }

			public QuestSkill() {
			}

			public QuestSkill(Dictionary<string, object> data) {
				SetData (data);
			}

			/// <summary>
			/// Expects a non-null dictionary; GachaResultDetail calls it only after its exact-type
			/// dictionary test passes.
			/// </summary>
			public void SetData (Dictionary<string, object> data){
				name = data.GetObject<string> ("name");
				description = data.GetObject<string> ("description");
				max_lv = data.GetObject<int> ("max_lv");
			}
			
		}

		/// <summary>
		/// GVGレギュラースキルの詳細
		/// </summary>
		public class GvGRegularSkill {

			public string name{ get; set; }
			
			public string description{ get; set; }
			
			public int max_lv{ get; set; }
			
			public GvGRegularSkill() {
			}
			
			public GvGRegularSkill(Dictionary<string, object> data) {
				SetData (data);
			}
			
			/// <summary>
			/// Same reading as QuestSkill.SetData, guarded the same way by the caller.
			/// </summary>
			public void SetData (Dictionary<string, object> data){
				name = data.GetObject<string> ("name");
				description = data.GetObject<string> ("description");
				max_lv = data.GetObject<int> ("max_lv");
			}
			
		}

		/// <summary>
		/// GVGサポートスキルの詳細
		/// </summary>
		public class GvGSupportSkill {
			
			public string name{ get; set; }
			
			public string description{ get; set; }
			
			public int max_lv{ get; set; }
			
			public GvGSupportSkill() {
			}
			
			public GvGSupportSkill(Dictionary<string, object> data) {
				SetData (data);
			}
			
			/// <summary>
			/// Guarded by the caller like the other two skill readers.
			/// </summary>
			public void SetData (Dictionary<string, object> data){
				name = data.GetObject<string> ("name");
				description = data.GetObject<string> ("description");
				max_lv = data.GetObject<int> ("max_lv");
			}
			
		}

		/// <summary>
		/// 限界突破後の詳細
		/// </summary>
		public class AfterLimitBreak {

			public int rank{ get; set; }

			public int plus{ get; set; }

			public int max_lv{ get; set; }

			public int before_plus{ get; set; }

			public int before_max_lv{ get; set; }

			public int before_hp{ get; set; }

			public int before_attack{ get; set; }

			public AfterLimitBreak() {
			}

			public AfterLimitBreak(Dictionary<string, object> data) {
				SetData (data);
			}

			/// <summary>
			/// Holds post-limit-break values and their before_ counterparts side by side; a null
			/// dictionary leaves all fields unchanged.
			/// </summary>
			public void SetData (Dictionary<string, object> data){
				if (data == null) {
					return;
				}
				rank = data.GetObject<int> ("rank");
				plus = data.GetObject<int> ("plus");
				max_lv = data.GetObject<int> ("max_lv");
				before_plus = data.GetObject<int> ("before_plus");
				before_max_lv = data.GetObject<int> ("before_max_lv");
				before_hp = data.GetObject<int> ("before_hp");
				before_attack = data.GetObject<int> ("before_attack");
			}
			
		}

		/// <summary>
		/// 限界突破後に付与されるアイテム
		/// </summary>
		public class ItemContainer {

			public int emblem{ get; set; }
			public int id{ get; set; }
			public string name{ get; set; }
			public string description{ get; set; }
			public int type{ get; set; }
			public int value{ get; set; }
			public bool IsItem  { get; set; }

			public ItemContainer() {
			}

			public ItemContainer(Dictionary<string, object> data) {
				SetData (data);
			}

			/// <summary>
			/// emblem comes from the outer dictionary. The remaining fields and IsItem are set only
			/// when a nested item dictionary is found, so IsItem separates an actual item from an
			/// emblem-only or empty container.
			/// </summary>
			public void SetData (Dictionary<string, object> data){
				if (data == null) {
					return;
				}
				emblem = data.GetObject<int> ("emblem");

				var itemContainer = data.GetObject<Dictionary<string, object>>("item");
				if (itemContainer == null) {
					return;
				}
				id = itemContainer.GetObject<int> ("id");
				name = itemContainer.GetObject<string> ("name");
				description = itemContainer.GetObject<string> ("description");
				type = itemContainer.GetObject<int> ("type");
				value = itemContainer.GetObject<int> ("value");
				IsItem = true;
			}
			
		}
	}
}
