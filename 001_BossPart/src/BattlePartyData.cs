/*
 * Holds one party member's battle stats and optional quest skill, read from a string-keyed
 * dictionary. The dictionary constructor reads string values and parses them to numbers, leaving a
 * property at its default when the key is missing or the text is empty. interval_time and rarity
 * are read through GetObject<int> instead. When quest_skill is present, a QuestSkillData is filled
 * from it field by field. QuestSkillData.Set reads the same fields from a typed dictionary and
 * returns the skill id rather than storing it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattlePartyData 
{
	public QuestSkillData quest_skill_data;			// スキルの値

	public long TotalAttack { get; set; }			// 編成の総攻撃力
	public long EnemyDamage { get; set; }			// 編成の総与ダメ(クエスト取得)
	public long TotalHP	{ get; set; }				// 編成の総HP
	public int Element	{ get; set; }				// 編成のエレメント
	public int CharaId	{ get; set; }				// キャラID
	public int SkillId	{ get; set; }				// スキルID
	public int SkillPoint { get; set; }				// スキルポイント
	public int IntervalTime { get; set; }			// 出撃可能まで待つ時間(秒数)
	public int Rarity { get; set; }					// キャラのレア度
	public bool CanPlayVoice { get; set; }			// 会話ボイスを再生していいか

	public BattlePartyData()
	{

	}

	/// <summary>
	/// Values are cast with (string), so a present key holding a non-string throws
	/// InvalidCastException, and non-numeric text throws FormatException from Parse.
	/// </summary>
	public BattlePartyData(Dictionary<string, object> json)
	{
		if (json.ContainsKey("char_id"))
		{
			string s = (string)json["char_id"];
			if (!string.IsNullOrEmpty(s)) CharaId = int.Parse(s);
		}

		if (json.ContainsKey("total_attack"))
		{
			string s = (string)json["total_attack"];
			if (!string.IsNullOrEmpty(s))
			{
				// The totals are parsed as long, so values above int's 2,147,483,647 still fit.
				TotalAttack = long.Parse(s);
			}
		}

		if (json.ContainsKey("total_hp"))
		{
			string s = (string)json["total_hp"];
			if (!string.IsNullOrEmpty(s))
			{
				TotalHP = long.Parse(s);
			}
		}

		if (json.ContainsKey("element"))
		{
			string s = (string)json["element"];
			if (!string.IsNullOrEmpty(s)) this.Element = int.Parse(s);
		}

		if (json.ContainsKey("skill_point"))
		{
			string s = (string)json["skill_point"];
			if (!string.IsNullOrEmpty(s)) SkillPoint = int.Parse(s);
		}
	
		if (json.ContainsKey("is_char_lv_max"))
		{
			string s = (string)json["is_char_lv_max"];
			// Voice playback is allowed only when the text parses to exactly 1; "0" or "2" both
			// give false.
			if (!string.IsNullOrEmpty(s)) CanPlayVoice = (int.Parse(s) == 1);
		}

		// These two keys have no ContainsKey guard and rely on GetObject alone.
		IntervalTime = json.GetObject<int>("interval_time");

		Rarity = json.GetObject<int>("rarity");

		if (json.ContainsKey("quest_skill"))
		{
			Dictionary<string, System.Object> quest_skill;
	
			quest_skill = json.GetObject<Dictionary<string, System.Object>>("quest_skill");

			// quest_skill_data stays null when the key is absent or holds null, so callers must
			// check it before use.
			if (quest_skill != null)
			{
				this.quest_skill_data = new QuestSkillData();

				// Inside the skill, every key read below except skill_icon must exist and hold
				// numeric text where parsed; a missing key throws KeyNotFoundException. The id
				// goes to SkillId on the party, not into the skill data.
				string objectstate = (string)quest_skill["skill_id"];
				this.SkillId = int.Parse(objectstate);

				objectstate = (string)quest_skill["name"];
				quest_skill_data.skill_name = objectstate;

				objectstate = (string)quest_skill["battle_description"];
				quest_skill_data.description = objectstate;

				objectstate = (string)quest_skill["skill_category_id"];
				// The enum casts check nothing, so "150" yields a SKILL_CATEGORY_ID value with no
				// named member.
				quest_skill_data.skill_category_id = (QuestSkillData.SKILL_CATEGORY_ID)(int.Parse(objectstate));

				objectstate = (string)quest_skill["value_1"];
				quest_skill_data.value_1 = int.Parse(objectstate);

				objectstate = (string)quest_skill["value_2"];
				quest_skill_data.value_2 = int.Parse(objectstate);

				objectstate = (string)quest_skill["value_3"];
				quest_skill_data.value_3 = int.Parse(objectstate);

				objectstate = (string)quest_skill["value_4"];
				quest_skill_data.value_4 = int.Parse(objectstate);

				objectstate = (string)quest_skill["element"];
				quest_skill_data.element = int.Parse(objectstate);

				objectstate = (string)quest_skill["target_type"];
				quest_skill_data.target_type = (QuestSkillData.TARGET_TYPE)(int.Parse(objectstate));

				objectstate = (string)quest_skill["target_num"];
				quest_skill_data.target_num = int.Parse(objectstate);

				objectstate = (string)quest_skill["target_type_2"];
				quest_skill_data.target_type_2 = (QuestSkillData.TARGET_TYPE)(int.Parse(objectstate));

				objectstate = (string)quest_skill["target_num_2"];
				quest_skill_data.target_num_2 = int.Parse(objectstate);

				objectstate = (string)quest_skill["condition_id"];
				quest_skill_data.condition_id = int.Parse(objectstate);

				objectstate = (string)quest_skill["condition_value"];
				quest_skill_data.condition_value = int.Parse(objectstate);

				objectstate = (string)quest_skill["effect_id"];
				quest_skill_data.effect_id = objectstate;

				// skill_icon is optional and stays null when absent.
				if (quest_skill.ContainsKey("skill_icon"))
				{
					objectstate = (string)quest_skill["skill_icon"];
					quest_skill_data.skill_icon = objectstate;
				}
			}
		}
	}

	public class QuestSkillData
	{
		/// <summary>
		/// Numbering restarts at each explicit value: ATTACK is 1 through ATTACK_DRAIN_HP at 8, and
		/// TURN_CHANGE_ATK is 201 through FEVER_POINT_BONUS at 205.
		/// </summary>
		public enum SKILL_CATEGORY_ID : int
		{
			ATTACK = 1,						// 攻撃
			ATTACK_CHANGE_ATK,				// 攻撃+攻撃力変動
			HP_DOWN,						// 攻撃+ＨＰ変動
			ATTACK_HP_RECOVER,				// 攻撃+ＨＰ回復
			ATTACK_DYING,					// 攻撃＋ダメージ軽減状態
			ATTACK_DEPEND_MY_DAMAGE,		// 攻撃＋自分のダメージに依存
			ATTACK_RANDOM,					// 攻撃＋ランダム
			ATTACK_DRAIN_HP,				// 攻撃＋ＨＰ変動

			HP_RECOVER_CHANGE_ATK = 101,	// ＨＰ回復+攻撃力変動

			TURN_CHANGE_ATK = 201,			// ターン数+攻撃力変動
			TURN_CHANGE_DMG,				// ターン数+ダメージ量変動
			CHANGE_TARGET,					// ターゲット変更
			EXTENSION_ATTACK_TIME,			// 攻撃可能時間延長
			FEVER_POINT_BONUS,				// フィーバーポイント上昇率

		}
		/// <summary>
		/// Data must carry these exact numbers (0, 1, 11, 21) to map onto a named target.
		/// </summary>
		public enum TARGET_TYPE : int
		{
			NOTING	= 00,		// 対象無し
			ENEMY	= 1,		// 相手
			FRIEND	= 11,		// 味方
			SELF	= 21,		// 自分
		}

		public string		skill_name;					// スキル名
		public string		description;				// 内容
		public SKILL_CATEGORY_ID skill_category_id;		// スキルカテゴリ

		public int value_1;								// スキル効果値1
		public int value_2;								// スキル効果値2
		public int value_3;								// スキル効果値3
		public int value_4;								// スキル効果値4

		public int	element;							// 属性制限

		public TARGET_TYPE target_type;					// 対象1
		public int			 target_num;				// 対象数1

		public TARGET_TYPE target_type_2;				// 対象2
		public int			 target_num_2;				// 対象数2

		public int	condition_id;						// 発動条件ID
		public int	condition_value;					// 発動条件値

		public string effect_id;						// エフェクトID
		public string skill_icon;						// スキルアイコン名

		/// <summary>
		/// The skill id is returned, not stored, so the caller has to keep it.
		/// </summary>
		public int Set(Dictionary<string, object> data)
		{
			int id = data.GetObject<int>("skill_id");
			this.skill_name = data.GetObject<string>("name");
			this.description = data.GetObject<string>("battle_description");
			this.skill_category_id = (QuestSkillData.SKILL_CATEGORY_ID)data.GetObject<int>("skill_category_id");
			this.value_1 = data.GetObject<int>("value_1");
			this.value_2 = data.GetObject<int>("value_2");
			this.value_3 = data.GetObject<int>("value_3");
			this.value_4 = data.GetObject<int>("value_4");
			this.element = data.GetObject<int>("element");
			this.target_type = (QuestSkillData.TARGET_TYPE)data.GetObject<int>("target_type");
			this.target_num = data.GetObject<int>("target_num");
			this.target_type_2 = (QuestSkillData.TARGET_TYPE)data.GetObject<int>("target_type_2");
			this.target_num_2 = data.GetObject<int>("target_num_2");
			this.condition_id = data.GetObject<int>("condition_id");

			this.condition_value = data.GetObject<int>("condition_value");
			this.effect_id = data.GetObject<string>("effect_id");
			this.skill_icon = data.GetObject<string>("skill_icon");

			return id;
		}
	}
}
