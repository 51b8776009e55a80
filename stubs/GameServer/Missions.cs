// Stand-in for the game's servers: the mission routes (maps, stages, parties, battle start and result).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GameServerStandIn;

public partial class GameServer
{
	private readonly Dictionary<int, int> stageClears = new Dictionary<int, int>();
	private readonly Dictionary<int, int> stageHighScores = new Dictionary<int, int>();
	private int nextPlayId = 1;
	private Dictionary<string, object> lastResult;
	/// <summary>The damage each raid boss (by user_boss_id) has taken over its battles.</summary>
	private readonly Dictionary<int, int> raidDamage = new Dictionary<int, int>();
	/// <summary>How many times the player has taken the special lesson (the trial battle) to its end.</summary>
	private int lessonsTaken;

	private void MapMissions()
	{
		routes["/mission/index"] = r => Ok(new Dictionary<string, object> { ["url"] = "/mission/airspace" });
		routes["/mission/airspace"] = AirSpaces;
		routes["/mission/get_normal_mission_data"] = MissionMap;
		routes["/mission/stage"] = StageList;
		routes["/mission/party"] = MissionParties;
		// The client reads every answer of the battle's start through its decryption, failures too.
		routes["/mission/start"] = r => Crypto.Encrypt(Crypto.Key2, Crypto.Iv2, Serialize(MissionStart(r)));
		routes["/quest/tutorialStart"] = MissionStart;
		routes["/mission/consumeAp"] = ConsumeAp;
		routes["/mission/result"] = MissionResult;
		routes["/quest/end"] = QuestEnd;
		routes["/mission/loseEnd"] = r =>
		{
			RaidDamage(r);
			st.CurrentMission = null;
			return Ok(new Dictionary<string, object> { ["url"] = "/mission/stage?space_id=" + r.S("space_id") + "&mission_id=" + r.S("mission_id") });
		};
		routes["/mission/questContinue"] = r =>
		{
			// A continue with crystals costs one; purchases are never made here.
			if (r.I("crystal") == 1)
			{
				if ((long)st.User["crystal"] < 1) { return Fail(1001, "Not enough crystals."); }
				st.User["crystal"] = (long)st.User["crystal"] - 1;
				st.Touch("t_user");
			}
			return Ok(new Dictionary<string, object> { ["crystal"] = st.User["crystal"] });
		};
		routes["/mission/recover"] = Recover;
		routes["/quest/recover"] = Recover;
		routes["/mission/setStoryView"] = r => Ok(new Dictionary<string, object> { ["story_id"] = r.S("story_id") });
		// The special lesson's end (its result's last page): the lesson is taken.
		routes["/mission/tutorial_end"] = r =>
		{
			if (st.CurrentMission != null && (int)st.CurrentMission["tutorial"] == 3) { lessonsTaken++; }
			st.CurrentMission = null;
			return Ok(new Dictionary<string, object> { ["url"] = "/mypage" });
		};
		routes["/quest/stage"] = r => Ok(QuestTables(r.I("stage_id")));
		routes["/quest/getQuestData"] = r => Ok(QuestTables(0));
		routes["/quest/start"] = r => Ok(new Dictionary<string, object> { ["play_id"] = st.CurrentMission?["play_id"] ?? 0 });
		routes["/quest/getStoryData"] = StoryTransition;
		routes["/mission/story"] = r => Ok(new Dictionary<string, object> { ["story"] = master.Rows("m_mission_story").Cast<object>().ToList() });
		routes["/mission/sp_mission"] = r => Ok(new Dictionary<string, object> { ["list"] = new List<object>() });
		routes["/mission/get_sp_mission_data"] = SpMissionData;
	}

	// A stage's entry condition as the client reads "none".
	private const string NoCondition = "なし";

	/// <summary>
	/// A limit mission's entry condition, which its stages show and each party must meet to start: 2001 a
	/// ship of Lv 9 or higher, 2010 a party of five crew, 2014 a ship fitted with two parts or more. Other
	/// missions have none.
	/// </summary>
	private (string text, Func<int, bool> met) EntryCondition(int missionId)
	{
		switch (missionId)
		{
			case 2001: return ("Ship Lv 9 or higher", ship => (int)st.Ships.First(s => (int)s["ship_id"] == ship)["lv"] >= 9);
			case 2010: return ("A party of five crew", ship => st.Parties.Count(p => (int)p["party_id"] == ship) >= 5);
			case 2014: return ("A ship with two parts or more", ship => st.PartsSets.Count(p => (int)p["ship_id"] == ship) >= 2);
			default: return (NoCondition, ship => true);
		}
	}

	private bool StageCleared(int stageId) { return stageClears.TryGetValue(stageId, out int n) && n > 0; }

	private object AirSpaces(Req r)
	{
		var list = master.Rows("m_mission_airspace").Select(a =>
		{
			var missions = master.Rows("m_mission", "space_id = $s", ("$s", a["id"]));
			bool cleared = missions.All(m => master.Rows("m_mission_stage", "mission_id = $m", ("$m", m["id"])).All(s => StageCleared(Convert.ToInt32(s["id"]))));
			return (object)new Dictionary<string, object> { ["id"] = a["id"], ["is_cleared"] = cleared ? 1 : 0, ["total_mission_count"] = missions.Count };
		}).ToList();
		return Ok(new Dictionary<string, object>
		{
			["ap"] = st.CurrentAp(), ["list"] = list, ["isVisit"] = 1, ["isDailyQuest"] = 0, ["isSpecialQuest"] = 0, ["isFirstView"] = 0,
			["isEventQuest"] = 0, ["isCollaboQuest"] = 0, ["icon_img"] = "mission/airspace.png",
		});
	}

	/// <summary>The limit missions (missions of a limit type, on no airspace's map) with their clears and the time left.</summary>
	private object SpMissionData(Req r)
	{
		var list = master.Rows("m_mission", "type > $t", ("$t", 2L)).Select(m =>
		{
			var stages = master.Rows("m_mission_stage", "mission_id = $m", ("$m", m["id"]));
			int cleared = stages.Count(s => StageCleared(Convert.ToInt32(s["id"])));
			var period = master.Row("m_quest_stage", "id", Convert.ToInt32(m["id"]));
			var left = period == null ? (TimeSpan?)null : DateTime.Parse((string)period["end_at"]) - DateTime.Now;
			return (object)new Dictionary<string, object>
			{
				["id"] = m["id"], ["is_cleared"] = cleared == stages.Count ? 1 : 0, ["total_stage_count"] = stages.Count, ["cleared_count"] = cleared,
				["campaign_name"] = 0, ["condition"] = EntryCondition(Convert.ToInt32(m["id"])).text, ["check_condition"] = 1, ["can_play"] = 1, ["campaignAp"] = 0, ["eventMission"] = 0,
				["interval"] = left == null ? "" : left.Value.Days + " days", ["story_id"] = "", ["banner_image"] = m["banner_image"], ["campaignMission"] = new List<object>(),
			};
		}).ToList();
		return Ok(new Dictionary<string, object> { ["ap"] = st.CurrentAp(), ["missionList"] = list });
	}

	private object MissionMap(Req r)
	{
		int spaceId = r.I("space_id", 1);
		var list = master.Rows("m_mission", "space_id = $s", ("$s", (long)spaceId)).Select(m =>
		{
			var stages = master.Rows("m_mission_stage", "mission_id = $m", ("$m", m["id"]));
			int clearedCount = stages.Count(s => StageCleared(Convert.ToInt32(s["id"])));
			return (object)new Dictionary<string, object>
			{
				["id"] = m["id"], ["is_cleared"] = clearedCount == stages.Count ? 1 : 0, ["is_complete"] = clearedCount == stages.Count ? 1 : 0,
				["total_stage_count"] = stages.Count, ["campaign_name"] = "", ["clear_stage_cnt"] = clearedCount, ["story_id"] = "",
				["campaignMission"] = new List<object>(), ["campaignAp"] = 0, ["eventMission"] = 0,
			};
		}).ToList();
		return Ok(new Dictionary<string, object>
		{
			["space_id"] = spaceId, ["ap"] = st.CurrentAp(), ["missionList"] = list, ["isVisit"] = 1, ["isDailyQuest"] = 0, ["isSpecialQuest"] = 0,
			["isFirstView"] = 0, ["isEventQuest"] = 0, ["isCollaboQuest"] = 0,
		});
	}

	private object StageList(Req r)
	{
		int spaceId = r.I("space_id", 1), missionId = r.I("mission_id", 1001);
		var mission = master.Row("m_mission", "id", missionId);
		if (mission == null) { return Fail(1101, "No such mission."); }
		var drink = master.Row("m_item", "id", 1);
		var pieces = new Dictionary<string, object>();
		foreach (var p in master.Rows("m_ship_plan_piece", "plan_id = $p", ("$p", mission["ship_plan_id"])))
		{
			int no = Convert.ToInt32(p["piece_no"]);
			var have = st.ShipPlans.FirstOrDefault(s => (int)s["piece_no"] == no && (int)s["plan_id"] == Convert.ToInt32(p["plan_id"]));
			pieces[no.ToString()] = new Dictionary<string, object> { ["id"] = p["id"], ["piece_no"] = no, ["count"] = have == null ? 0 : have["count"] };
		}
		var stages = master.Rows("m_mission_stage", "mission_id = $m", ("$m", (long)missionId)).Select(s =>
		{
			int id = Convert.ToInt32(s["id"]), unlock = Convert.ToInt32(s["unlock_id"]);
			return (object)new Dictionary<string, object>
			{
				["id"] = id, ["use_ap"] = s["use_ap"], ["story_id"] = "", ["cleared_count"] = stageClears.TryGetValue(id, out int n) ? n : 0,
				["clear_flag"] = StageCleared(id) ? 1 : 0, ["auto_flg"] = StageCleared(id) ? 1 : 0, ["campaign_name"] = "", ["is_daily_unplayable"] = 0,
				["can_take_off"] = unlock == 0 || StageCleared(unlock) ? 1 : 0, ["condition"] = EntryCondition(missionId).text, ["check_condition"] = 1,
				["requirement_drop"] = new List<object>(),
				["drop"] = master.Rows("m_quest_drop", "drop_id = $d", ("$d", 1L)).Select(d =>
				{
					var item = master.Row("m_item", "id", Convert.ToInt32(d["item_id"]));
					return (object)new Dictionary<string, object>
					{
						["item_id"] = d["item_id"], ["rank"] = d["rank"], ["drop_category"] = d["drop_category"], ["item_type"] = d["drop_category"],
						["name"] = item?["name"], ["description"] = item?["description"],
					};
				}).ToList(),
			};
		}).ToList();
		return Ok(new Dictionary<string, object>
		{
			["space_id"] = spaceId, ["mission_id"] = missionId, ["stage"] = stages, ["ap"] = st.CurrentAp(), ["max_ap"] = st.User["max_ap"],
			["crystal"] = st.User["crystal"], ["item"] = new Dictionary<string, object>
			{
				["name"] = drink["name"], ["description"] = drink["description"], ["user_id"] = st.UserId, ["item_id"] = drink["id"], ["count"] = st.ItemCount(1),
			},
			["mission"] = new Dictionary<string, object>
			{
				["ship_plan_id"] = mission["ship_plan_id"], ["tap_url"] = "/mission/stage?space_id=" + spaceId + "&mission_id=" + missionId,
				["explanation_image"] = mission["explanation_image"],
				["ship_plan"] = new Dictionary<string, object> { ["name"] = "Plan " + mission["ship_plan_id"], ["ship_id"] = 4, ["piece"] = pieces },
			},
		});
	}

	private object MissionParties(Req r)
	{
		var stage = master.Row("m_mission_stage", "id", r.I("stage_id"));
		if (stage == null) { return Fail(1102, "No such stage."); }
		int useAp = Convert.ToInt32(stage["use_ap"]);
		var condition = EntryCondition(Convert.ToInt32(stage["mission_id"]));
		var list = st.Ships.Select(s =>
		{
			int id = (int)s["ship_id"];
			var info = PartyInfo(id);
			var chars = st.Parties.Where(p => (int)p["party_id"] == id).Select(p =>
			{
				var c = st.FindChar((int)p["char_id"]);
				return (object)new Dictionary<string, object> { ["pos"] = p["position_id"], ["char_id"] = p["char_id"].ToString(), ["lv"] = c["lv"], ["max_lv"] = 60 + 5 * Math.Min(4, (int)c["rank"]) };
			}).ToList();
			return (object)new Dictionary<string, object>
			{
				["ship"] = new Dictionary<string, object> { ["party_id"] = id, ["ship_id"] = id, ["max_lv"] = master.Row("m_ship", "id", id)["max_lv"], ["lv"] = s["lv"] },
				["total_hp"] = info["total_hp"], ["attack_flame"] = info["attack_flame"], ["attack_wind"] = info["attack_wind"], ["attack_aqua"] = info["attack_aqua"],
				["can_start"] = chars.Count > 0 && st.CurrentAp() >= useAp && condition.met(id) ? 1 : 0, ["chars"] = chars,
			};
		}).ToList();
		return Ok(new Dictionary<string, object>
		{
			["partyList"] = list, ["space_id"] = stage["space_id"], ["mission_id"] = stage["mission_id"], ["stage_id"] = stage["id"],
			["user_boss_id"] = r.I("user_boss_id", -1), ["canTakeOff"] = st.CurrentAp() >= useAp ? 1 : 0,
		});
	}

	/// <summary>The battle data for one stage: the party's ships and crews, enemies from the stage's phases (/mission/start encrypts it with key2/iv2).</summary>
	private Dictionary<string, object> MissionStart(Req r)
	{
		int stageId = r.I("stage_id"), partyId = r.I("party_id", (int)st.Ships[0]["ship_id"]), tutorial = r.I("tutorial_type");
		var stage = master.Row("m_mission_stage", "id", stageId);
		if (stage == null) { return Fail(1102, "No such stage."); }
		int playId = nextPlayId++;
		var enemies = new Dictionary<string, object>();
		var followers = new List<object>();
		var groups = master.Rows("m_enemy_group");
		int raidId = r.I("user_boss_id", -1);
		// A raid boss comes alone, with what is left of its HP.
		for (int phase = 0; raidId == -1 && phase < 2; phase++)
		{
			var g = groups[(stageId + phase) % groups.Count];
			// Intervals and times in hundredths of a second.
			var p = new Dictionary<string, object> { ["ship_num"] = 2, ["appear_type"] = 1, ["sally_interval"] = 200, ["grouping_interval"] = 400 };
			for (int i = 0; i < 2; i++)
			{
				int lv = Convert.ToInt32(g["lv_" + (i + 1)]) + Convert.ToInt32(stage["stage_no"]);
				string code = "ship5" + Convert.ToInt32(g["enemy_id_" + (i + 1)]).ToString("000");
				p[i.ToString()] = new Dictionary<string, object>
				{
					["model_code"] = code, ["element"] = 1 + (i + phase) % 3, ["hp"] = 100 * lv, ["attack"] = 60 * lv, ["defense"] = 10 * lv, ["defense_type"] = 1,
					["target_disp_time"] = 100, ["attack_time"] = 600, ["score"] = 100 * lv, ["skill_point"] = 5, ["get_gold"] = 20 * lv, ["get_cp"] = 2 * lv,
					["comp_timing_per"] = 50, ["minus_for_min_per"] = 10, ["limit_per"] = 30, ["current_hp"] = 100 * lv,
				};
				enemies[code] = Ship(code, lv, 100 * lv, 60 * lv);
			}
			followers.Add(p);
		}
		int bossLv = 5 * Convert.ToInt32(stage["stage_no"]);
		int bossHp = RaidBossHp(stage, raidId), bossLeft = bossHp - (raidId == -1 ? 0 : raidDamage.GetValueOrDefault(raidId));
		string bossCode = "boss_" + stageId;
		string bossModel = "ship" + (1 + stageId % 4).ToString("000");
		enemies[bossCode] = Ship(bossModel, bossLv, 40 * bossLv, 40 * bossLv);
		var boss = new Dictionary<string, object>
		{
			["is_boss"] = 1, ["ship_num"] = 1, ["lesserEnemy"] = new List<object>(),
			["drop"] = master.Rows("m_quest_drop", "drop_id = $d", ("$d", 1L)).Select(d => (object)new Dictionary<string, object> { ["item_id"] = d["item_id"], ["rank"] = d["rank"], ["drop_category"] = d["drop_category"], ["rate"] = d["rate"] }).ToList(),
			["0"] = new Dictionary<string, object>
			{
				["id"] = bossCode, ["model_code"] = bossModel, ["element"] = 1 + stageId % 3, ["alert_id"] = 1, ["hp"] = bossHp, ["attack"] = 40 * bossLv,
				["defense"] = bossLv, ["defense_type"] = 1, ["score"] = 2000 * bossLv, ["get_gold"] = 200 * bossLv, ["get_cp"] = 20 * bossLv, ["current_hp"] = bossLeft,
				["lv_timing"] = 1, ["attack_time"] = 4.0, ["z_away"] = 3000, ["chain_cut_speed"] = 1, ["chain_cut_interval"] = 2.0, ["chain_cut_rate"] = 10, ["sp_effect"] = 0, ["effect_value"] = 0,
				["enemy_enter_condition"] = 0, ["enemy_revive_condition"] = 0, ["main_gun_revive_count"] = 0, ["battle_end_condition"] = 0, ["rank"] = 1, ["alert"] = new List<object>(),
			},
		};
		var party = new Dictionary<string, object>();
		foreach (var p in st.Parties.Where(p => (int)p["party_id"] == partyId))
		{
			var c = st.FindChar((int)p["char_id"]);
			var m = master.Row("m_char", "id", (int)c["char_id"]);
			var skill = master.Row("m_active_skill_quest", "skill_id", Convert.ToInt64(m["quest_skill_id"]));
			party[p["position_id"].ToString()] = new Dictionary<string, object>
			{
				["char_id"] = c["char_id"].ToString(), ["total_attack"] = c["attack"].ToString(), ["total_hp"] = c["hp"].ToString(), ["element"] = m["element"].ToString(), ["skill_point"] = "30",
				["is_char_lv_max"] = (int)c["lv"] >= 60 ? "1" : "0", ["interval_time"] = m["interval_time"], ["rarity"] = m["rarity"],
				["quest_skill"] = new Dictionary<string, object>
				{
					["skill_id"] = skill["skill_id"].ToString(), ["name"] = skill["name"], ["battle_description"] = skill["description"], ["skill_category_id"] = "1",
					["value_1"] = (100 + 10 * (int)c["quest_skill_lv"]).ToString(), ["value_2"] = "0", ["value_3"] = "0", ["value_4"] = "0", ["element"] = m["element"].ToString(),
					["target_type"] = "1", ["target_num"] = "1", ["target_type_2"] = "0", ["target_num_2"] = "0", ["condition_id"] = "0", ["condition_value"] = "0",
					["effect_id"] = "effect_" + skill["skill_id"], ["skill_icon"] = "skill_" + skill["skill_id"],
				},
			};
		}
		var ship = st.Ships.First(s => (int)s["ship_id"] == partyId);
		var (hp, atk) = st.PartyTotals(partyId, st.Parties);
		var myShip = Ship("ship" + partyId.ToString("000"), (int)ship["lv"], hp, atk);
		myShip["skill"] = new List<object>();
		var mission = master.Row("m_mission", "id", Convert.ToInt32(stage["mission_id"]));
		var data = new Dictionary<string, object>
		{
			["status"] = 0, ["crystal"] = st.User["crystal"], ["phase_num"] = 3, ["quest_start_time"] = DateTimeOffset.Now.ToUnixTimeSeconds(),
			["next_scene"] = "MissionBattle", ["data_version"] = int.Parse(master.DataVersion), ["tutorial_type"] = tutorial, ["play_id"] = playId,
			["space_id"] = stage["space_id"], ["mission_id"] = stage["mission_id"], ["stage_id"] = stageId, ["enemy"] = enemies,
			["follower_phase_info"] = followers, ["boss_phase_info"] = new List<object> { boss }, ["myShip"] = myShip, ["party"] = party,
			["stage_info"] = new Dictionary<string, object>
			{
				["name"] = stage["name"], ["mighty_boss_flag"] = stage["mighty_boss_flag"], ["bgm"] = stage["bgm"], ["boss_bgm"] = stage["boss_bgm"],
				["background"] = stage["background"], ["sky_path"] = "sky_" + stage["background"], ["cloud_path"] = "cloud_" + stage["background"], ["auto_flg"] = StageCleared(stageId) ? 1 : 0,
			},
			["mission_info"] = new Dictionary<string, object>
			{
				["id"] = mission["id"], ["space_id"] = mission["space_id"], ["type"] = mission["type"], ["name"] = mission["name"], ["description"] = mission["description"],
				["story_view_flag"] = mission["story_view_flag"], ["sequence"] = mission["sequence"], ["banner_image"] = mission["banner_image"],
				["user_boss_id"] = raidId, ["is_raid_event"] = raidId == -1 ? 0 : 1, ["turn_limit"] = raidId == -1 ? 0 : 10, ["boss_hp"] = bossLeft, ["add_damage"] = 0,
			},
		};
		st.CurrentMission = new Dictionary<string, object> { ["play_id"] = playId, ["stage_id"] = stageId, ["party_id"] = partyId, ["consumed"] = false, ["raid_id"] = raidId, ["tutorial"] = tutorial };
		return data;
	}

	private Dictionary<string, object> QuestTables(int stageId)
	{
		var areas = stageId == 0 ? st.QuestAreas : st.QuestAreas.Where(a => (int)a["area_id"] / 10 == stageId).ToList();
		return new Dictionary<string, object>
		{
			["t_user"] = new Dictionary<string, object>(st.User) { ["ap"] = st.CurrentAp() }, ["t_user_quest_stage"] = st.QuestStages, ["t_user_quest_area"] = areas,
		};
	}

	/// <summary>Where to go after a stage: its story scene when the stage has one, otherwise back to the stage page.</summary>
	private object StoryTransition(Req r)
	{
		int stageId = r.I("stage_id");
		var story = master.Rows("m_mission_story", "stage_id = $s", ("$s", (long)stageId)).FirstOrDefault();
		string back = "/mission/stage?stage_id=" + stageId;
		return Ok(new Dictionary<string, object>
		{
			["next_scene"] = story != null ? "Story" : "", ["next_url"] = back, ["next_next_scene"] = "", ["next_next_url"] = back,
			["stage_id"] = stageId, ["stage_clear"] = StageCleared(stageId) ? 1 : 0, ["stage_coming_soon"] = master.Row("m_mission_stage", "id", stageId + 1) == null ? 1 : 0,
			["story_id"] = story?["id"].ToString() ?? "", ["prev_url"] = back,
		});
	}

	/// <summary>The quest result (score and counts in the query): experience and gold for the stage, and the changed user tables.</summary>
	private object QuestEnd(Req r)
	{
		if (st.CurrentMission == null) { return Fail(1201, "No mission is under way."); }
		int stageId = (int)st.CurrentMission["stage_id"];
		var stage = master.Row("m_mission_stage", "id", stageId);
		int score = r.I("score");
		stageClears[stageId] = stageClears.GetValueOrDefault(stageId) + 1;
		stageHighScores[stageId] = Math.Max(stageHighScores.GetValueOrDefault(stageId), score);
		int gold = 50 * Convert.ToInt32(stage["stage_no"]) + score / 100;
		st.User["gold"] = (long)st.User["gold"] + gold;
		int lvUp = st.AddExp(Convert.ToInt32(stage["exp"]));
		st.CurrentMission = null;
		st.Touch("t_user", "t_user_quest_stage");
		return Ok(new Dictionary<string, object>
		{
			["t_user"] = new Dictionary<string, object>(st.User) { ["ap"] = st.CurrentAp() }, ["t_user_char"] = st.Chars, ["t_user_item"] = st.Items,
			["result"] = new Dictionary<string, object> { ["score"] = score, ["high_score"] = stageHighScores[stageId], ["gold"] = gold, ["exp"] = stage["exp"], ["is_level_up"] = lvUp > 0 },
		});
	}

	/// <summary>A ship by its model ("shipNNN", the client's name for the hull of ship NNN): the hull alone, as the parts' joints are the model's.</summary>
	private static Dictionary<string, object> Ship(string model, int lv, int hp, int attack)
	{
		return new Dictionary<string, object>
		{
			["name"] = model, ["body"] = model, ["bot"] = new List<object>(), ["head"] = new List<object>(), ["side"] = new List<object>(), ["tail"] = new List<object>(),
			["top"] = new List<object>(), ["rarity"] = 1, ["lv"] = lv, ["max_lv"] = 50, ["exp"] = 0, ["next_exp"] = 100, ["next_total_exp"] = 100 * lv, ["attack"] = attack, ["hp"] = hp,
		};
	}

	private object ConsumeAp(Req r)
	{
		if (st.CurrentMission == null) { return Fail(1201, "No mission is under way."); }
		if ((bool)st.CurrentMission["consumed"]) { return Ok(new Dictionary<string, object> { ["ap"] = st.CurrentAp() }); }
		int useAp = Convert.ToInt32(master.Row("m_mission_stage", "id", (int)st.CurrentMission["stage_id"])["use_ap"]);
		if (st.CurrentAp() < useAp) { return Fail(1202, "Not enough AP."); }
		st.Ap -= useAp;
		st.CurrentMission["consumed"] = true;
		st.Touch("t_user");
		return Ok(new Dictionary<string, object> { ["ap"] = st.Ap });
	}

	/// <summary>Recovery while AP is below the maximum: use=item spends a drink (its value in AP), use=crystal spends a crystal for a full refill.
	/// The recovery window reads the AP after it and the maximum (nowAp, maxAp).</summary>
	private object Recover(Req r)
	{
		string use = r.S("use");
		if (use != "item" && use != "crystal") { return Fail(1303, "Choose an item or crystals."); }
		if (st.CurrentAp() >= (int)st.User["max_ap"]) { return Fail(1304, "AP is already full."); }
		if (use == "item")
		{
			int item = new[] { 1, 2 }.FirstOrDefault(i => st.ItemCount(i) > 0);
			if (item == 0) { return Fail(1301, "No recovery item left."); }
			st.AddItem(item, -1);
			st.Ap = Math.Min((int)st.User["max_ap"] * 2, st.Ap + Convert.ToInt32(master.Row("m_item", "id", item)["value"]));
		}
		else
		{
			if ((long)st.User["crystal"] < 1) { return Fail(1302, "Not enough crystals."); }
			st.User["crystal"] = (long)st.User["crystal"] - 1;
			st.Ap = (int)st.User["max_ap"];
		}
		st.Touch("t_user", "t_user_item");
		return Ok(new Dictionary<string, object> { ["nowAp"] = st.Ap, ["maxAp"] = st.User["max_ap"] });
	}

	/// <summary>
	/// The battle result arrives as a POST (param2: the end model, each value encrypted); the result page then asks with data1=play_id.
	/// Clearing a stage gives the stage's experience, gold from the battle, a ship plan piece and raises the clear count.
	/// </summary>
	private object MissionResult(Req r)
	{
		if (r.P.ContainsKey("param2") || r.P.ContainsKey("score"))
		{
			if (st.CurrentMission == null) { return Fail(1201, "No mission is under way."); }
			var values = new Dictionary<string, int>();
			try
			{
				using var doc = JsonDocument.Parse(r.S("param2", "{}"));
				foreach (var p in doc.RootElement.EnumerateObject())
				{
					string plain = Crypto.Decrypt(Crypto.Key, Crypto.Iv, p.Value.ToString());
					if (int.TryParse(plain ?? p.Value.ToString(), out int v)) { values[p.Name] = v; }
				}
			}
			catch (JsonException) { }
			if (r.P.ContainsKey("score")) { values["score"] = r.I("score"); }
			RaidDamage(r);
			int stageId = (int)st.CurrentMission["stage_id"];
			var stage = master.Row("m_mission_stage", "id", stageId);
			var before = new Dictionary<string, object>(st.User);
			int gold = values.GetValueOrDefault("get_gold") + 50 * Convert.ToInt32(stage["stage_no"]);
			int cp = values.GetValueOrDefault("get_cp");
			int score = values.GetValueOrDefault("score");
			stageClears[stageId] = stageClears.GetValueOrDefault(stageId) + 1;
			stageHighScores[stageId] = Math.Max(stageHighScores.GetValueOrDefault(stageId), score);
			st.User["gold"] = (long)st.User["gold"] + gold;
			st.User["cp"] = (long)st.User["cp"] + cp;
			int lvUp = st.AddExp(Convert.ToInt32(stage["exp"]));
			var plan = st.ShipPlans.FirstOrDefault(s => (int)s["piece_no"] == 1 + stageId % 4);
			if (plan == null) { st.ShipPlans.Add(plan = new Dictionary<string, object> { ["plan_id"] = 1, ["piece_no"] = 1 + stageId % 4, ["count"] = 0 }); }
			plan["count"] = (int)plan["count"] + 1;
			foreach (int pos in new[] { 1, 2 })
			{
				var p = st.Parties.FirstOrDefault(x => (int)x["party_id"] == (int)st.CurrentMission["party_id"] && (int)x["position_id"] == pos);
				var c = p == null ? null : st.FindChar((int)p["char_id"]);
				if (c != null && (int)c["lv"] < 60) { c["lv"] = (int)c["lv"] + 1; st.SetStats(c); }
			}
			st.Touch("t_user", "t_user_char", "t_user_ship_plan", "t_user_quest_stage", "t_user_party_info");
			var mission = master.Row("m_mission", "id", Convert.ToInt32(stage["mission_id"]));
			int playId = (int)st.CurrentMission["play_id"];
			var drops = StageDrops(playId);
			var ship = st.Ships.First(s => (int)s["ship_id"] == (int)st.CurrentMission["party_id"]);
			var shipBefore = ShipResult(ship);
			AddShipExp(ship, Convert.ToInt32(stage["ship_exp"]));
			st.Touch("t_user_item", "t_user_ship");
			// No next_url: the result goes on in the app, to its retry page (no play limit here), then the
			// mission's stages, its map or the world.
			lastResult = new Dictionary<string, object>
			{
				["now_ap"] = st.CurrentAp(), ["is_mission_limit"] = 0, ["is_ltv_level_up"] = lvUp > 0 ? 1 : 0,
				["story_id"] = "", ["requirement_drop"] = new List<object>(),
				["shipResult"] = new Dictionary<string, object> { ["beforeShip"] = shipBefore, ["afterShip"] = ShipResult(ship) },
				["result"] = new Dictionary<string, object>
				{
					["afterUser"] = UserResult(st.User), ["beforeUser"] = UserResult(before),
					["baseCp"] = cp, ["baseGold"] = gold, ["dropCp"] = 0, ["dropGold"] = 0, ["cpRate"] = 1.0, ["expRate"] = 1.0, ["enemyCp"] = cp, ["enemyGold"] = values.GetValueOrDefault("get_gold"),
					["isBonusTime"] = 0, ["shipPlanComplete"] = false, ["first_reward"] = new List<object>(), ["giftPartsList"] = new List<object>(),
					["isNextNormalStage"] = master.Row("m_mission_stage", "id", stageId + 1) != null, ["is_open_raid"] = 0,
					["leader_char_id"] = st.User["leader_char_id"], ["is_char_lv_max"] = 0, ["leader_char_name"] = master.Row("m_char", "id", (int)st.User["leader_char_id"])["name"],
					["lvUpResult"] = new Dictionary<string, object> { ["isLevelUp"] = lvUp > 0, ["status"] = new Dictionary<string, object> { ["max_ap"] = st.User["max_ap"], ["now_ap"] = st.CurrentAp() } },
					["missionClear"] = master.Rows("m_mission_stage", "mission_id = $m", ("$m", mission["id"])).All(s => StageCleared(Convert.ToInt32(s["id"]))),
					["missionInfo"] = new Dictionary<string, object>(mission) { ["banner_image"] = 0, ["explanation_image"] = 0 },
					["spaceClear"] = master.Rows("m_mission_stage", "space_id = $s", ("$s", stage["space_id"])).All(s => StageCleared(Convert.ToInt32(s["id"]))),
					["spaceInfo"] = master.Row("m_mission_airspace", "id", Convert.ToInt32(stage["space_id"])),
					["stageInfo"] = new Dictionary<string, object>(stage) { ["sky_path"] = "sky_" + stage["background"], ["cloud_path"] = "cloud_" + stage["background"] },
					["stageClear"] = new Dictionary<string, object>
					{
						["stage_id"] = stageId, ["clear_flag"] = 1, ["cleared_count"] = stageClears[stageId], ["score"] = score, ["high_score"] = stageHighScores[stageId],
						["is_highscore"] = score >= stageHighScores[stageId], ["updated_at"] = PlayerState.Fmt(DateTime.Now),
					},
					["regularDropList"] = drops, ["requirementDropList"] = new List<object>(),
					["score"] = score, ["high_score"] = stageHighScores[stageId], ["play_id"] = playId,
				},
			};
			st.CurrentMission = null;
			return Ok(new Dictionary<string, object> { ["url"] = "/mission/result?data1=" + ((Dictionary<string, object>)lastResult["result"])["play_id"] });
		}
		return lastResult == null ? Fail(1203, "No result yet.") : Ok(new Dictionary<string, object>(lastResult));
	}
	/// <summary>The HP of the stage's boss, which a raid boss (a user_boss_id) keeps losing over its battles.</summary>
	private static int RaidBossHp(Dictionary<string, object> stage, int raidId)
	{
		return 40 * 5 * Convert.ToInt32(stage["stage_no"]);
	}

	/// <summary>The raid boss's damage of a battle that ends (param, encrypted with key/iv), added to what it took before.</summary>
	private void RaidDamage(Req r)
	{
		if (st.CurrentMission == null || (int)st.CurrentMission["raid_id"] == -1 || !int.TryParse(Crypto.Decrypt(Crypto.Key, Crypto.Iv, r.S("param")), out int damage)) { return; }
		int raidId = (int)st.CurrentMission["raid_id"];
		raidDamage[raidId] = raidDamage.GetValueOrDefault(raidId) + damage;
	}

	/// <summary>The stage's drops for this play: each row of the drop table comes with its rate (a roll seeded by the play); they go to the items.</summary>
	private List<object> StageDrops(int playId)
	{
		var roll = new Random(playId);
		var drops = new List<object>();
		foreach (var d in master.Rows("m_quest_drop", "drop_id = $d", ("$d", 1L)))
		{
			if (roll.Next(100) >= Convert.ToInt32(d["rate"])) { continue; }
			int itemId = Convert.ToInt32(d["item_id"]);
			var item = master.Row("m_item", "id", itemId);
			st.AddItem(itemId, 1);
			drops.Add(new Dictionary<string, object>
			{
				["drop_id"] = d["drop_id"], ["drop_no"] = d["drop_no"], ["rank"] = d["rank"], ["drop_category"] = d["drop_category"], ["item_id"] = itemId, ["rate"] = d["rate"],
				["drop_cnt"] = 1, ["group_id"] = 1, ["is_regular"] = 1, ["updated_at"] = PlayerState.Fmt(DateTime.Now),
				["info"] = new Dictionary<string, object>
				{
					["id"] = itemId, ["name"] = item["name"], ["description"] = item["description"], ["type"] = item["type"], ["value"] = item["value"],
					["count"] = st.ItemCount(itemId), ["gold"] = 0, ["cp"] = 0, ["updated_at"] = PlayerState.Fmt(DateTime.Now),
				},
			});
		}
		return drops;
	}

	/// <summary>A user's result: the user with the experience of its level and of the next one.</summary>
	private Dictionary<string, object> UserResult(Dictionary<string, object> user)
	{
		int lv = (int)user["lv"], exp = (int)user["exp"];
		int now = Convert.ToInt32(master.Row("m_user_lv", "lv", lv)["total_exp"]);
		int next = Convert.ToInt32(master.Row("m_user_lv", "lv", lv + 1)?["total_exp"] ?? now);
		return new Dictionary<string, object>(user)
		{
			["id"] = st.UserId, ["currentTotalExp"] = exp, ["nextTotalExp"] = next, ["nextRestExp"] = Math.Max(0, next - exp),
			["gaugeExp"] = next > now ? 100 * (exp - now) / (next - now) : 100,
		};
	}

	/// <summary>A ship's total experience at a level, by its growth (the m_grow curve).</summary>
	private int ShipLvExp(Dictionary<string, object> mship, int lv)
	{
		var g = master.Row("m_grow", "id", Convert.ToInt32(mship["grow_type"]));
		return (int)(Convert.ToInt32(g["base"]) * (lv - 1) + (int)Math.Pow(lv - 1, Convert.ToDouble(g["coefficient1"])) * Convert.ToDouble(g["coefficient2"]));
	}

	private void AddShipExp(Dictionary<string, object> ship, int exp)
	{
		var mship = master.Row("m_ship", "id", (int)ship["ship_id"]);
		int total = (ship.TryGetValue("exp", out var e) ? (int)e : ShipLvExp(mship, (int)ship["lv"])) + exp;
		ship["exp"] = total;
		while ((int)ship["lv"] < Convert.ToInt32(mship["max_lv"]) && ShipLvExp(mship, (int)ship["lv"] + 1) <= total) { ship["lv"] = (int)ship["lv"] + 1; }
	}

	/// <summary>A ship's result: the master's ship with its level and experience.</summary>
	private Dictionary<string, object> ShipResult(Dictionary<string, object> ship)
	{
		var mship = master.Row("m_ship", "id", (int)ship["ship_id"]);
		int lv = (int)ship["lv"], now = ShipLvExp(mship, lv), next = ShipLvExp(mship, lv + 1);
		int exp = ship.TryGetValue("exp", out var e) ? (int)e : now;
		return new Dictionary<string, object>(mship)
		{
			["ship_id"] = ship["ship_id"], ["user_id"] = st.UserId, ["lv"] = lv, ["exp"] = exp, ["hp_correction"] = ship["hp_correction"], ["attack_correction"] = ship["attack_correction"],
			["currentTotalExp"] = exp, ["nextTotalExp"] = next, ["nextRestExp"] = Math.Max(0, next - exp), ["gaugeExp"] = next > now ? 100 * (exp - now) / (next - now) : 100,
		};
	}
}

/// <summary>AES-256-CBC with PKCS7 padding over UTF-8 text, Base64 on the wire: the format and key pairs of the client's Encryptor.</summary>
public static class Crypto
{
	public const string Key = "MissionParamKey-0123456789abcdef";
	public const string Iv = "MissionParamIV-0";
	public const string Key2 = "MissionDataKey-0123456789abcdef!";
	public const string Iv2 = "MissionDataIV-01";

	public static string Encrypt(string key, string iv, string text)
	{
		using var aes = Create(key, iv);
		byte[] data = Encoding.UTF8.GetBytes(text);
		return Convert.ToBase64String(aes.EncryptCbc(data, aes.IV));
	}

	/// <summary>Null when the text is not this format.</summary>
	public static string Decrypt(string key, string iv, string text)
	{
		try
		{
			using var aes = Create(key, iv);
			return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), aes.IV));
		}
		catch (FormatException) { return null; }
		catch (CryptographicException) { return null; }
	}

	private static Aes Create(string key, string iv)
	{
		var aes = Aes.Create();
		aes.Key = Encoding.UTF8.GetBytes(key);
		aes.IV = Encoding.UTF8.GetBytes(iv);
		return aes;
	}
}
