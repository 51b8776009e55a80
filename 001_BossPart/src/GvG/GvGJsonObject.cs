/*
 * Turns guild-battle server responses, already decoded into Dictionary<string, object>, into plain
 * result objects. Each constructor reads flat fields through DictionaryExtension.GetObject and
 * builds nested objects such as GuildJson, TruceInfoData, UserStatusJson, CommonShipData,
 * ItemJson, ActionLogData and ChatLogData from sub-dictionaries and lists. Several constructors
 * pass the response's access_time to GvGManager.instance.SetDiffTime, and the truce parse reads
 * GvGManager.instance.accessTime afterwards, so those constructors need the manager instance to
 * exist. SkillExeResult also maps the executed skill's effect ID to a performance type for the
 * skill effect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GvG
{
	// マッチング.申請時、マッチング.解除申請時 のレスポンス用Jsonオブジェクト管理クラス
	public class BattleJoinResult {
		public int result;
		public int code;
		public int type;
        public string message;
        public int userID;
		public string userName;
		public int leaderID;
		public DateTime matchBeginTime;
		public DateTime matchEndTime;
		public int ownGuildID;
		public TruceInfoData truceInfoData;
		public bool isJoinBattle;
		public string bgm;
		public DateTime serverTime;

		public GuildJson ownGuildJson;
		public GuildJson rivalGuildJson;
		public UserStatusJson ownUserStatus;
		public CommonShipData ownShipData;
		public List<ItemJson> userItems;
		public int isTotalWar;
		public int gveTotalPt;
		public int gveGetPt;
		public int bossCharacterId;
		public int npcRank;
		public float comboBonus;

		public int skyID;
		public int skyAnimType;

		public BattleJoinResult(){}

		/// <summary>
		/// Optional keys that are missing leave their defaults: skyID -1, npcRank 0, comboBonus 0,
		/// isTotalWar, skyAnimType, bossCharacterId and the point totals 0, and the nested objects
		/// null.
		/// </summary>
		public BattleJoinResult(Dictionary<string, object> json) {

			result = DictionaryExtension.GetObject<int> (json, "result");
			code = DictionaryExtension.GetObject<int> (json, "code");
			type = DictionaryExtension.GetObject<int> (json, "type");
            message = DictionaryExtension.GetObject<string>(json, "message");
            userID = DictionaryExtension.GetObject<int>(json, "user_id");
			userName = DictionaryExtension.GetObject<string> (json, "user_name");
			leaderID = DictionaryExtension.GetObject<int> (json, "leader_id");
			ownGuildID = DictionaryExtension.GetObject<int> (json, "own_guild_id");

			if (json.ContainsKey("server_time") ) 
			{
				// server_time is parsed only when the key exists; DateTime.Parse without a format
				// uses the current culture's date rules.
				serverTime = DateTime.Parse(DictionaryExtension.GetObject<string> (json, "server_time"));
			}


			if (DictionaryExtension.GetObject<string> (json, "access_time") != null) {
				DateTime accessTime = DateTime.Parse (DictionaryExtension.GetObject<string> (json, "access_time"));
				// This constructor passes false as SetDiffTime's second argument, as LogGetResult
				// does; SkillExeResult passes true.
				GvGManager.instance.SetDiffTime (accessTime, false);
			}


			//初期化
			skyID = -1;

			// skyID is set to -1 beforehand, so -1 marks a response without skyID and stays
			// distinct from a real ID of 0.
			if ( json.ContainsKey("skyID") )
			{
				skyID = DictionaryExtension.GetObject<int> (json, "skyID");
			}

			if (json.ContainsKey ("skyAnimType")) {
				skyAnimType = DictionaryExtension.GetObject<int> (json, "skyAnimType");
			} 

			if (json.ContainsKey ("isTotalWar")) {
				isTotalWar = DictionaryExtension.GetObject<int> (json, "isTotalWar");
			}


			Dictionary<string, object> totalWarPoint;
			// totalWarPoint is a nested object holding totalPoint and getPoint; if the key or the
			// object is missing, gveTotalPt and gveGetPt stay 0.
			if (json.ContainsKey ("totalWarPoint")) {
				totalWarPoint = DictionaryExtension.GetObject<Dictionary<string, object>>(json,"totalWarPoint");
				if (totalWarPoint != null) {
					gveTotalPt =  DictionaryExtension.GetObject<int> (totalWarPoint, "totalPoint");
					gveGetPt = DictionaryExtension.GetObject<int> (totalWarPoint, "getPoint");

				}
			}

			if (json.ContainsKey ("bossCharacterId")) {
				bossCharacterId = DictionaryExtension.GetObject<int> (json, "bossCharacterId");
			}


			npcRank = 0;
			if (json.ContainsKey ("npcRank")) {
				npcRank = DictionaryExtension.GetObject<int> (json, "npcRank");
			}

			comboBonus = 0;
			if (json.ContainsKey ("comboBonus")) {
				comboBonus = DictionaryExtension.GetObject<float> (json, "comboBonus");
			}


			Dictionary<string, object> battleFieldJson = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "battle_field");
			if (battleFieldJson != null) {
				// Unlike bgm, the two match times have no fallback, so inside battle_field each
				// must be a date string that DateTime.Parse accepts, or the constructor throws.
				matchBeginTime = DateTime.Parse(DictionaryExtension.GetObject<string> (battleFieldJson, "match_begin_time"));
				matchEndTime = DateTime.Parse(DictionaryExtension.GetObject<string> (battleFieldJson, "match_end_time"));
                // bgm falls back to "bgm_4000" when the key is absent or its value is null.
                bgm = (battleFieldJson.ContainsKey("bgm") && DictionaryExtension.GetObject<string>(battleFieldJson, "bgm") != null) ? DictionaryExtension.GetObject<string>(battleFieldJson, "bgm") : "bgm_4000";

				List<object> guildList = DictionaryExtension.GetObject<List<object>>(battleFieldJson, "guild");
			
				if (guildList != null) {
					// Each guild entry whose guildID equals ownGuildID becomes ownGuildJson, and
					// any other becomes rivalGuildJson. For example, with ownGuildID 12 and guilds
					// 12 and 30, own is 12 and rival is 30. With several non-matching entries, the
					// last one wins. Each list element must be a Dictionary<string, object>, or
					// the foreach cast throws.
					foreach (Dictionary<string, object> dictionary in guildList) {
						GuildJson guildJson = new GuildJson(dictionary);
						if (ownGuildID == guildJson.guildID) {
							ownGuildJson = guildJson;
						} else {
							rivalGuildJson = guildJson;
						}
					}
				}

				Dictionary<string, object> truceInfoJson = DictionaryExtension.GetObject<Dictionary<string, object>>(battleFieldJson, "truce_info");
				if (truceInfoJson != null) {
					// TruceInfoData receives the time elapsed since
					// GvGManager.instance.accessTime. isJoinBattle becomes true when restTruceTime
					// is 0 or less, and the same flag is written back into isMakeTruce.
					truceInfoData = new TruceInfoData(truceInfoJson,DateTime.Now - GvGManager.instance.accessTime);
                    isJoinBattle = (truceInfoData.restTruceTime <= 0) ? true : false;
					truceInfoData.isMakeTruce = isJoinBattle;
				}
			}

			Dictionary<string, object> userStatus = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "user_status");
			if (userStatus != null) {
				ownUserStatus = new UserStatusJson(userStatus);
			}
			Dictionary<string, object> shipData = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "ship");
			if (shipData != null) {
				ownShipData = new CommonShipData(shipData);
			}

			List<object> userItemsJson = DictionaryExtension.GetObject<List<object>>(json, "user_item");
			if (userItemsJson != null) {
				// userItems stays null when user_item is missing, but an empty list in the
				// response gives an empty list, so callers can tell the two cases apart.
				userItems = new List<ItemJson>();
				foreach(Dictionary<string, object> dictionary in userItemsJson) {
					userItems.Add( new ItemJson(dictionary) );
				}
			}
		}
	}

    
    // マッチング.降伏申請レスポンス用Jsonオブジェクト管理クラス
    public class BattleFieldStatusGetResult : BattleJoinResult
    {
        /// <summary>
        /// Adds no fields and parses exactly as BattleJoinResult does, including the SetDiffTime
        /// call and the guild and truce handling.
        /// </summary>
        public BattleFieldStatusGetResult(Dictionary<string, object> json)
            : base(json) { }
    }


    // 掲示板.ログ送信のレスポンス用Jsonオブジェクト管理クラス
	public class BBSPostResult {
		public int result;
		public int code;
		public int type;
		public long chatID;
		public int userID;
		public string name;
		public DateTime postedDate;
		public string message;

		public BBSPostResult(Dictionary<string, object> json) {
			result = DictionaryExtension.GetObject<int> (json, "result");
			code = DictionaryExtension.GetObject<int> (json, "code");
			type = DictionaryExtension.GetObject<int> (json, "type");
			// The response key "id" is stored as the chat post's ID.
			chatID = DictionaryExtension.GetObject<long> (json, "id");
			userID = DictionaryExtension.GetObject<int> (json, "user_id");
			name = DictionaryExtension.GetObject<string> (json, "name");
			string postedAtString = DictionaryExtension.GetObject<string>(json, "posted_at");
			if (postedAtString != null) {
				// posted_at is tried first with milliseconds and then without them, using the
				// current culture. If both formats fail, only an error is logged and postedDate
				// keeps the DateTime.MinValue that TryParseExact leaves on failure.
				if (!DateTime.TryParseExact(postedAtString, "yyyy-MM-dd HH:mm:ss.fff", null, DateTimeStyles.None, out postedDate) ) {
					if (!DateTime.TryParseExact(postedAtString, "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out postedDate) ) {
						DebugUtils.LogError("予期しない日付データフォーマット");
					}
				}
			}
			message = DictionaryExtension.GetObject<string> (json, "message");
		}
	}

    /// <summary>
    /// 掲示板.ログ取得(リアルタイム)のレスポンス用Jsonオブジェクト管理クラス
    /// </summary>
    public class BBSGetResult
    {
        public int result;
        public int code;
        public int type;
        public string message;
        public long id;
        public int userID;
        
        // ログ
        public List<ChatLogData> messageList;
        
        public BBSGetResult(Dictionary<string, object> json)
        {
            // messageList is created before parsing, so it is never null and stays empty when
            // message_list is absent.
            messageList = new List<ChatLogData>();

            result = DictionaryExtension.GetObject<int>(json, "result");
            code = DictionaryExtension.GetObject<int>(json, "code");
            type = DictionaryExtension.GetObject<int>(json, "type");
            message = DictionaryExtension.GetObject<string>(json, "message");
            id = DictionaryExtension.GetObject<long>(json, "id");
            userID = DictionaryExtension.GetObject<int>(json, "user_id");
            
            List<object> logList = DictionaryExtension.GetObject<List<object>>(json, "message_list");
            if (logList != null)
            {
                // Each log entry must be a Dictionary<string, object>, or the foreach cast throws.
                foreach(Dictionary<string, object> log in logList)
                {
                    ChatLogData chatLog = new ChatLogData(log);
                    messageList.Add(chatLog);
                }
            }
        }
    }

	// アクションログ取得のレスポンス用Jsonオブジェクト管理クラス
	public class LogGetResult {
		public int result;
		public int code;
		public int type;
		public string message;
		public long id;
		public int userID;

		// ログ
		public List<ActionLogData> logList;

		public LogGetResult(Dictionary<string, object> json) {
			// logList is created up front, so it is never null and stays empty when log_list is
			// absent.
			logList = new List<ActionLogData>();

			result = DictionaryExtension.GetObject<int> (json, "result");
			code = DictionaryExtension.GetObject<int> (json, "code");
			type = DictionaryExtension.GetObject<int> (json, "type");
			message = DictionaryExtension.GetObject<string> (json, "message");
			id = DictionaryExtension.GetObject<long> (json, "id");
			userID = DictionaryExtension.GetObject<int> (json, "user_id");

			// This call also runs before the logs are built; like BattleJoinResult, it passes
			// false to SetDiffTime.
			if (DictionaryExtension.GetObject<string> (json, "access_time") != null) {
				DateTime accessTime = DateTime.Parse (DictionaryExtension.GetObject<string> (json, "access_time"));
				GvGManager.instance.SetDiffTime (accessTime, false);
			}

			List<object> actionLogList = DictionaryExtension.GetObject<List<object>>(json, "log_list");
			if (actionLogList != null) {
				foreach(Dictionary<string, object> log in actionLogList) {
					ActionLogData actionLog = new ActionLogData(log);
					logList.Add(actionLog);
				}
			}
		}
	}



	// スキル発動のレスポンス用Jsonオブジェクト管理クラス
	public class SkillExeResult {
		/// <summary>
		/// Value stored in int header fields whose keys are missing from the response, so a real 0
		/// from the server stays distinct from "not sent".
		/// </summary>
		private const int DUMMY_DATA_NUM = -1;
		public int result;
		public int code;
		public int type;
        public string message;
		public int userID;
		public string userName;
		public int leaderID;
		public DateTime matchBeginTime;
		public DateTime matchEndTime;
		public int ownGuildID;
		public TruceInfoData truceInfoData;
				
		public GuildJson ownGuildJson;
		public GuildJson rivalGuildJson;
		public UserStatusJson ownUserStatus;
		public CommonShipData ownShipData;
		public ActionLogData actionLogData;
		public SkillExeResultJson skillExeResultJson;
		public bool isJoinBattle;
		public int gveTotalPt;
		public int gveGetPt;
		public int cutInFlag;
		public float comboBonus;

		/// <summary>
		/// Allowed first characters of a five-character attack effect ID, which GetPerformanceType
		/// checks.
		/// </summary>
		private string[] arElem = new string[] { "n", "r", "g", "b" };

		public SkillExeResult(Dictionary<string, object> json) {

			// Every header field checks ContainsKey first and falls back to -1, or to null for
			// strings, instead of relying on GetObject for a missing key.
			result = json.ContainsKey("result") ? DictionaryExtension.GetObject<int>(json, "result") : DUMMY_DATA_NUM;
			code = json.ContainsKey("code") ? DictionaryExtension.GetObject<int>(json, "code") : DUMMY_DATA_NUM;
			type = json.ContainsKey("type") ? DictionaryExtension.GetObject<int>(json, "type") : DUMMY_DATA_NUM;
            message = json.ContainsKey("message") ? DictionaryExtension.GetObject<string>(json, "message") : null;
            userID = json.ContainsKey("user_id") ? DictionaryExtension.GetObject<int>(json, "user_id") : DUMMY_DATA_NUM;
			userName = json.ContainsKey("user_name") ? DictionaryExtension.GetObject<string>(json, "user_name") : null;
			leaderID = json.ContainsKey("leader_id") ? DictionaryExtension.GetObject<int>(json, "leader_id") : DUMMY_DATA_NUM;
			ownGuildID = json.ContainsKey("own_guild_id") ? DictionaryExtension.GetObject<int>(json, "own_guild_id") : DUMMY_DATA_NUM;

			if (DictionaryExtension.GetObject<string> (json, "access_time") != null) {
				DateTime accessTime = DateTime.Parse (DictionaryExtension.GetObject<string> (json, "access_time"));
				// Unlike the other responses here, skill execution passes true as SetDiffTime's
				// second argument.
				GvGManager.instance.SetDiffTime (accessTime, true);
			}

			// cutInFlag and comboBonus default to 0 when their keys are absent.
			cutInFlag = 0;
			if (json.ContainsKey ("cutInFlag")) {
				cutInFlag = DictionaryExtension.GetObject<int> (json, "cutInFlag");
			}

			comboBonus = 0;
			if (json.ContainsKey ("comboBonus")) {
				comboBonus = DictionaryExtension.GetObject<float> (json, "comboBonus");
			}


			Dictionary<string, object> totalWarPoint;
			if (json.ContainsKey ("totalWarPoint")) {
				totalWarPoint = DictionaryExtension.GetObject<Dictionary<string, object>>(json,"totalWarPoint");
				if (totalWarPoint != null) {
					gveTotalPt =  DictionaryExtension.GetObject<int> (totalWarPoint, "totalPoint");
					gveGetPt = DictionaryExtension.GetObject<int> (totalWarPoint, "getPoint");
				}
			}

			Dictionary<string, object> battleFieldJson = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "battle_field");
			if (battleFieldJson != null) {
				// Missing match times fall back to new DateTime(0), the same value as
				// DateTime.MinValue, instead of throwing as in BattleJoinResult.
				matchBeginTime = battleFieldJson.ContainsKey("match_begin_time") ? DateTime.Parse(DictionaryExtension.GetObject<string> (battleFieldJson, "match_begin_time")) : new DateTime(0);
				matchEndTime = battleFieldJson.ContainsKey("match_end_time") ? DateTime.Parse(DictionaryExtension.GetObject<string> (battleFieldJson, "match_end_time")) : new DateTime(0);
				List<object> guildList = DictionaryExtension.GetObject<List<object>>(battleFieldJson,"guild");
				if (guildList != null) {
					foreach (Dictionary<string, object> dictionary in guildList) {
						GuildJson guildJson = new GuildJson(dictionary);
						// The guild split follows the same rule as BattleJoinResult: a match on
						// ownGuildID is own, and the last non-matching entry is rival. If
						// own_guild_id was absent, ownGuildID is -1, and then every guild counts
						// as rival.
						if (ownGuildID == guildJson.guildID) {
							ownGuildJson = guildJson;
						} else {
							rivalGuildJson = guildJson;
						}
					}
				}

				Dictionary<string, object> truceInfoJson = DictionaryExtension.GetObject<Dictionary<string, object>>(battleFieldJson, "truce_info");
				if (truceInfoJson != null) {
					// The truce state is derived as in BattleJoinResult: isJoinBattle is true once
					// restTruceTime is 0 or less, and it is mirrored into isMakeTruce.
					truceInfoData = new TruceInfoData(truceInfoJson,DateTime.Now - GvGManager.instance.accessTime);
					isJoinBattle = (truceInfoData.restTruceTime <= 0) ? true : false;
					truceInfoData.isMakeTruce = isJoinBattle;
				}
			}
			Dictionary<string, object> userStatus = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "user_status");
			if (userStatus != null) {
				ownUserStatus = new UserStatusJson(userStatus);
			}
			Dictionary<string, object> shipData = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "ship");
			if (shipData != null) {
				ownShipData = new CommonShipData(shipData);
			}
			// action_log and skill_exe_result are optional; their objects stay null when absent,
			// and GetPerformanceType then returns NONE.
			Dictionary<string, object> actionLog = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "action_log");
			if (actionLog != null) {
				actionLogData = new ActionLogData(actionLog);
			}

			Dictionary<string, object> skillExeResult = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "skill_exe_result");
			if (skillExeResult != null) {
				skillExeResultJson = new SkillExeResultJson(skillExeResult);
			}
		}

		// スキル演出時の工程取得
		public PerformanceBase.PerformanceType GetPerformanceType() {
			// The fixed support IDs are matched first, and attack IDs are then checked by shape.
			// For example, "e1001" gives Healing, "g1003" gives Attack, "b2003" gives AttackWhole,
			// and "e1031" or "x1001" give NONE.
			if (skillExeResultJson == null || skillExeResultJson.effectID == null) {
				return PerformanceBase.PerformanceType.NONE;	// 無し
			}

			// Any other ID starting with "e" falls through this switch and then fails the arElem
			// check, because "e" is not in that set.
			switch (skillExeResultJson.effectID) {
			// 味方回復系の演出
			case "e1001":
				return PerformanceBase.PerformanceType.Healing;
			case "e2001":
				return PerformanceBase.PerformanceType.HealingWhole;

			case "e1011":
			case "e1021":
				return PerformanceBase.PerformanceType.AbilityUpDown;
			case "e2011":
			case "e2021":
				return PerformanceBase.PerformanceType.AbilityUpDownWhole;
			}

			// 攻撃系の演出
			if (skillExeResultJson.effectID.Length != 5) {
				return PerformanceBase.PerformanceType.NONE;	// 無し
			}

			string strAttrSubstring = skillExeResultJson.effectID.Substring (0, 1);
			if(Array.IndexOf(arElem, strAttrSubstring) < 0) {
				return PerformanceBase.PerformanceType.NONE;	// 無し
			}
			// The second character picks the target range: "1" is single-target Attack, "2" is
			// AttackWhole, and any other digit gives NONE.
			string seq = skillExeResultJson.effectID.Substring (1, 1);
			if(seq.Equals("1")) {
				return PerformanceBase.PerformanceType.Attack;
			}
			else if(seq.Equals("2")) {
				return PerformanceBase.PerformanceType.AttackWhole;
			}
			return PerformanceBase.PerformanceType.NONE;
		}

		#region Json構造
		/// <summary>
		/// Holds the skill_exe_result block of a skill execution: which character's skill ran, its
		/// effect ID, and the per-user results.
		/// </summary>
		public class SkillExeResultJson {
			public int characterID;
			public int skillID;
			public string name;
			public string effectID;
			public List<Result> results;
			public int cutinType;

			public int isAwakeSkill;

			/// <summary>
			/// cutinType and the other flat fields are read without a presence check.
			/// </summary>
			public SkillExeResultJson(Dictionary<string, object> json) {
				characterID = DictionaryExtension.GetObject<int>(json, "character_id");
				skillID = DictionaryExtension.GetObject<int>(json, "skill_id");
				name = DictionaryExtension.GetObject<string>(json, "name");
				effectID = DictionaryExtension.GetObject<string>(json, "effect_id");
				cutinType = DictionaryExtension.GetObject<int>(json, "cutin_type");

				isAwakeSkill = 0;	// 無し
				// The key is read with the spelling "is_awakeing_skill"; isAwakeSkill stays 0 when
				// it is absent.
				if (json.ContainsKey ("is_awakeing_skill")) {
					isAwakeSkill = DictionaryExtension.GetObject<int> (json, "is_awakeing_skill");
				}

				List<object> resultList = DictionaryExtension.GetObject<List<object>>(json, "result");
				// results stays null, not empty, when the "result" list is missing.
				if (resultList != null) {
					results = new List<Result>();
					foreach(Dictionary<string, object> result in resultList) {
						Result resultObject = new Result(result);
						results.Add(resultObject);
					}
				}
			}

			// 特殊スキルであるかどうか
			public bool IsSpecialSkill() {
				// Treats the regular attack, support attack and temporary repair IDs defined on
				// SkillData as special; every other skill ID gives false.
				if (this.skillID == SkillData.RegularAttackID || this.skillID == SkillData.SupportAttackID || this.skillID == SkillData.TempRepairID) {
					return true;
				}
				return false;
			}
 
			#region 行為による結果
			public class Result {
				public int userID;
				public long hp;
				public int role;
				public List<Effect> effects;
				public bool stunnedThisTime;//スキル被弾時のスタン取得用
				public int cutinType;

				/// <summary>
				/// Holds one affected user's outcome: remaining hp as a long, role, cut-in type,
				/// the applied effects and whether the user was stunned this time.
				/// </summary>
				public Result(Dictionary<string, object> json) {
					userID = DictionaryExtension.GetObject<int>(json, "user_id");
					hp = DictionaryExtension.GetObject<long>(json, "hp");
					role = DictionaryExtension.GetObject<int>(json, "role");
					cutinType = DictionaryExtension.GetObject<int>(json, "cutin_type");

					List<object> effectList = DictionaryExtension.GetObject<List<object>>(json, "effects");
					if (effectList != null) {
						// effects stays null when the list is missing, and null entries inside the
						// list are skipped rather than turned into Effect objects.
						effects = new List<Effect>();
						foreach(Dictionary<string, object> effect in effectList) {
							if(effect != null) {
								Effect effectObject = new Effect(effect);
								effects.Add(effectObject);
							}
						}
					}

					// Records whether this skill hit stunned the user.
					stunnedThisTime = DictionaryExtension.GetObject<bool>(json, "stunned_this_time");
				}
				#region 結果
				public class Effect {
					public long effectValue;
					public int effectID;

					/// <summary>
					/// Holds one numeric effect ID and its value as a long.
					/// </summary>
					public Effect(Dictionary<string, object> json) {
						effectID = DictionaryExtension.GetObject<int>(json, "effect_id");
						effectValue = DictionaryExtension.GetObject<long>(json, "effect_value");
					}
				}
				#endregion
			}
			#endregion
		}
		#endregion
	}

	// 覚醒スキル発動のレスポンス用Jsonオブジェクト管理クラス
	public class AwakeSkillExeResult {
		private const int DUMMY_DATA_NUM = -1;
		public int result;
		public int code;
		public int type;
		public string message;
		public int userID;
		public int skillID;
		public int skillLV;
		public int characterID;
		public int guildID;
		public string executeDate;

		/// <summary>
		/// Every int field falls back to -1 when its key is missing, message falls back to null,
		/// and executeDate stays null unless present.
		/// </summary>
		public AwakeSkillExeResult(Dictionary<string, object> json) {
			result = json.ContainsKey("result") ? DictionaryExtension.GetObject<int>(json, "result") : DUMMY_DATA_NUM;
			code = json.ContainsKey("code") ? DictionaryExtension.GetObject<int>(json, "code") : DUMMY_DATA_NUM;
			type = json.ContainsKey("type") ? DictionaryExtension.GetObject<int>(json, "type") : DUMMY_DATA_NUM;
			message = json.ContainsKey("message") ? DictionaryExtension.GetObject<string>(json, "message") : null;
			userID = json.ContainsKey("user_id") ? DictionaryExtension.GetObject<int>(json, "user_id") : DUMMY_DATA_NUM;
			skillID = json.ContainsKey("skill_id") ? DictionaryExtension.GetObject<int>(json, "skill_id") : DUMMY_DATA_NUM;
			skillLV = json.ContainsKey("skill_lv") ? DictionaryExtension.GetObject<int>(json, "skill_lv") : DUMMY_DATA_NUM;
			characterID = json.ContainsKey("character_id") ? DictionaryExtension.GetObject<int>(json, "character_id") : DUMMY_DATA_NUM;
			guildID = json.ContainsKey("guild_id") ? DictionaryExtension.GetObject<int>(json, "guild_id") : DUMMY_DATA_NUM;

			if (json.ContainsKey ("executeDate")) {
				// executeDate is kept as the raw string and is not parsed into a DateTime.
				executeDate = DictionaryExtension.GetObject<string> (json, "executeDate");
			}
		}
	}



	// アイテム ログインボーナス アイテム使用のレスポンス用Jsonオブジェクト管理クラス
	public class ItemUseResult {
		public int result;
		public int code;
		public int type;
        public string message;
        public int userID;
		public long tp;
		public int itemID;
		public int num;
		public int rest;
        public int cutinType;

        public ItemUseResult(Dictionary<string, object> json) {
			result = DictionaryExtension.GetObject<int> (json, "result");
			code = DictionaryExtension.GetObject<int> (json, "code");
			type = DictionaryExtension.GetObject<int> (json, "type");
            message = DictionaryExtension.GetObject<string>(json, "message");
			userID = DictionaryExtension.GetObject<int> (json, "user_id");
			// The flat fields are read without presence checks, so their values on missing keys
			// depend on DictionaryExtension.GetObject.
			cutinType = DictionaryExtension.GetObject<int> (json, "cutin_type");

			Dictionary<string, object> userStatus = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "user_status");
			if (userStatus != null) {
				// tp is read as an int from the nested user_status and widened into the long
				// field; it stays 0 when user_status is missing.
				tp = DictionaryExtension.GetObject<int>(userStatus, "tp");
			}

			itemID = DictionaryExtension.GetObject<int> (json, "item_id");
			List<object> userItemList = DictionaryExtension.GetObject<List<object>>(json, "user_item");
			if (userItemList != null) {
				// Each pass overwrites num and rest, so the values come from the last user_item
				// entry. For example, entries with num 3 and then 5 leave num at 5. An empty or
				// missing list leaves both at 0.
				foreach(Dictionary<string, object> item in userItemList) {
					num = DictionaryExtension.GetObject<int>(item, "num");
					rest = DictionaryExtension.GetObject<int>(item, "rest");
				}
			}
		}
	}

	// SNS助攻使用のレスポンス用Jsonオブジェクト管理クラス
	public class SNSUseResult {
		public int result;
		public int code;
		public int type;
        public string message;
        public int userID;
		public long tp;
		public int snsID;

		public SNSUseResult(Dictionary<string, object> json){
			result = DictionaryExtension.GetObject<int> (json, "result");
			code = DictionaryExtension.GetObject<int> (json, "code");
			type = DictionaryExtension.GetObject<int> (json, "type");
            message = DictionaryExtension.GetObject<string>(json, "message");
            userID = DictionaryExtension.GetObject<int>(json, "user_id");
			Dictionary<string, object> userStatus = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "user_status");
			if (userStatus != null) {
				// As in ItemUseResult, tp comes from user_status as an int and stays 0 without it.
				tp = DictionaryExtension.GetObject<int>(userStatus, "tp");
			}

			// sns_id is read from the top level of the response, not from user_status.
			snsID = DictionaryExtension.GetObject<int> (json, "sns_id");
		}
	}

	public class WakeUpResult {
		public int result;
        public int code;
        public int type;
        public string message;
        public int userID;
        public long hp;
        public long tp;

		/// <summary>
		/// hp and tp are read as longs directly from the top level of the response, unlike the tp
		/// in ItemUseResult and SNSUseResult, which comes from user_status.
		/// </summary>
		public WakeUpResult(Dictionary<string, object> json){
			result = DictionaryExtension.GetObject<int> (json, "result");
            code = DictionaryExtension.GetObject<int>(json, "code");
            type = DictionaryExtension.GetObject<int>(json, "type");
            message = DictionaryExtension.GetObject<string>(json, "message");
            userID = DictionaryExtension.GetObject<int>(json, "user_id");
            hp = DictionaryExtension.GetObject<long>(json, "hp");
            tp = DictionaryExtension.GetObject<long>(json, "tp");
		}
	}
}
