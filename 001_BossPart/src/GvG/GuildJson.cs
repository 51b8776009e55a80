/*
 * Builds a guild snapshot from a dictionary of parsed JSON. The empty constructor leaves the
 * public fields to be set directly. The dictionary constructor reads each key in turn and turns
 * nested dictionaries and lists into king, member, combo, icon and awakening-skill objects. A
 * missing numeric key becomes -1 and a missing nested entry leaves its field null, so callers must
 * check for both.
 */
namespace GvG
{
	using System.Collections.Generic;
	
	//==========================================================================
	//  ギルド情報
	//==========================================================================
	public class GuildJson
	{
		//========================================================================
		//  Json
		//========================================================================
		public int guildID;
		public string guildName;
		public long gp;
		public long autoGP;
		public KingJson king;
		/// <summary>
		/// Initialized here so the parameterless constructor also gives an empty list rather than
		/// null.
		/// </summary>
		public List<MemberJson> members = new List<MemberJson>();
		public ComboJson attackCombo;
		public ComboJson supportCombo;
		public int stackWall;
		public int autoWall;
		public int autoAgain;
		public AwakeingSkillReady awakeingSkillReady;
		public AwakeingSkillReady awakeingSkillEffected;
		public SkillEffectInfo ui_icon;

		//========================================================================
		//  コンストラクタ
		//========================================================================
		public GuildJson()
		{
		}

		//========================================================================
		//  JSONを変換したDictionaryからの取り込み
		//========================================================================
		private const int DUMMY_DATA_NUM = -1;
		public GuildJson(Dictionary<string, object> json)
		{
			// Reset so a dictionary with no member list still leaves an empty, non-null list.
			members = new List<MemberJson>();

			guildID = json.ContainsKey("guild_id")
							? json.GetObject<int>("guild_id", false) : DUMMY_DATA_NUM;		// ギルドID
			guildName = json.ContainsKey("guild_name")
							? json.GetObject<string>("guild_name", false) : null;			// ギルド名
			gp = json.ContainsKey("gp")
							? json.GetObject<long>("gp", false) : DUMMY_DATA_NUM;				// ギルドポイント
			autoGP = json.ContainsKey("auto_gp")
							? json.GetObject<long>("auto_gp", false) : DUMMY_DATA_NUM;				// ギルドポイント
			Dictionary<string, object> kingJson = json.ContainsKey("king")
							? json.GetObject<Dictionary<string, object>>("king", false) : null;			// ギルドボス
			if (kingJson != null) {
				king = new KingJson(kingJson);
			}

			// Unlike the scalar fields, this is read without a ContainsKey guard, and only a
			// non-null result is expanded. The foreach casts each element to a dictionary, so a
			// non-dictionary entry throws InvalidCastException.
			List<object> memberJsonList = json.GetObject<List<object>>("member", false);					// ギルドメンバー(複数あり)
			if (memberJsonList != null) {
				foreach (Dictionary<string, object> memberJson in memberJsonList) {
					MemberJson member = new MemberJson(memberJson);
                    members.Add(member);
				}
			}
			
			Dictionary<string, object> attackComboJson = json.GetObject<Dictionary<string, object>>("attack_combo", false);			// 斬撃コンボ
			if (attackComboJson != null) {
				attackCombo = new ComboJson(attackComboJson);
			}
			Dictionary<string, object> supportComboJson = json.GetObject<Dictionary<string, object>>("support_combo", false);			// 支援コンボ
			if (supportComboJson != null) {
				supportCombo = new ComboJson(supportComboJson);
			}
			List<object> ui_icon_list = json.ContainsKey("ui_icon")
							? json.GetObject<List<object>>("ui_icon", false) : null;     // アイコン情報
			if (ui_icon_list != null) {
				ui_icon = new SkillEffectInfo(ui_icon_list);
			} 
			awakeingSkillReady = null;
			awakeingSkillEffected = null;
			// Each awakening field is built only when its key exists and the value is non-null;
			// otherwise it keeps the null assigned just above. Both fields share the
			// AwakeingSkillReady type.
			if (json.ContainsKey("awakeingSkillReady")) {
				if (json["awakeingSkillReady"] != null) {
					awakeingSkillReady = new AwakeingSkillReady(json.GetObject<Dictionary<string, object>>("awakeingSkillReady", false));
				}
			}
			if (json.ContainsKey("awakeingSkillEffected")) {
				if (json["awakeingSkillEffected"] != null) {
					awakeingSkillEffected = new AwakeingSkillReady(json.GetObject<Dictionary<string, object>>("awakeingSkillEffected", false));
				}
			}
			// The wall and auto-again counters use the same -1 default as the ID and point fields.
			stackWall = json.ContainsKey("stack_wall")
							? json.GetObject<int>("stack_wall", false) : DUMMY_DATA_NUM;
			autoWall = json.ContainsKey("auto_wall")
							? json.GetObject<int>("auto_wall", false) : DUMMY_DATA_NUM;
			autoAgain = json.ContainsKey("auto_again")
							? json.GetObject<int>("auto_again", false) : DUMMY_DATA_NUM;
		}
	}
}
