// Stand-in for the game's servers: the API routes, answered from the player's state in the shape the client parses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace GameServerStandIn;

public partial class GameServer
{
	private static readonly string[] UserTables =
	{
		"t_user", "t_user_char", "t_user_select", "t_user_ship", "t_user_parts_set", "t_user_party", "t_user_party_gvg_info",
		"t_user_party_gvg", "t_user_quest_stage", "t_user_quest_area", "t_user_ship_plan", "t_user_item", "t_user_visited",
		"t_user_party_info", "t_guild_match_battle_entry", "t_guild_support_request",
	};

	private void MapApi()
	{
		// start-up
		routes["/initializeCheck"] = InitializeCheck;
		routes["/initializeCheck/confirmTerms"] = r =>
		{
			if (r.S("terms_version") != st.TermsVersion) { return Fail(101, "The terms have changed."); }
			st.TermsAgreed = true;
			return Ok();
		};
		routes["/nativeApi/getNativeDataVersion"] = r => Ok(new Dictionary<string, object> { ["data_version"] = master.DataVersion });
		routes["/nativeApi/updateMasterData"] = UpdateMasterData;
		routes["/nativeApi/getMasterData"] = MasterTables;
		routes["/char/getMasterUpdateList"] = MasterUpdateList;
		routes["/nativeApi/getUserData"] = GetUserData;
		routes["/nativeApi/getServerTime"] = r => Ok(new Dictionary<string, object>
		{
			["date"] = PlayerState.Fmt(DateTime.Now), ["rate"] = 1, ["ap"] = st.CurrentAp(), ["bp"] = 3, ["event_point"] = 0,
		});
		routes["/tutorial/tutorial_start"] = TutorialSavePoint;

		// my page
		routes["/mypage/getBadgeCount"] = r => Ok(Badges());
		routes["/mypage/getMypageInfo"] = MyPage;
		routes["/mypage/loginBonus"] = LoginBonus;
		// The day's first visit to My Page goes to the login bonus first.
		routes["/mypage/getRedirectUrl"] = r => Ok(st.LastLoginBonus.Date == DateTime.Today ? null : new Dictionary<string, object> { ["redirect_url"] = "/mypage/loginBonus" });
		routes["/mypage/set_visited"] = r =>
		{
			st.Visited[r.S("col")] = 1;
			st.Touch("t_user_visited");
			return Ok();
		};

		// characters, parties, ships
		routes["/char/getUserCharList"] = r => Ok(new Dictionary<string, object> { ["t_user_char"] = st.Chars });
		routes["/char/partyGvgCharaList"] = r => Ok(new Dictionary<string, object> { ["t_user_char"] = st.Chars, ["t_user_party_gvg"] = st.GvgParties });
		routes["/char/partyDoChange"] = r => SetMember(st.Parties, r.I("party_id"), r.I("char_id"), r.I("section_id", 1), r.I("position_id"), "t_user_party");
		routes["/char/partyDoReject"] = r => SetMember(st.Parties, r.I("party_id"), 0, 1, r.I("position_id"), "t_user_party");
		routes["/char/replaceParty"] = ReplaceParty;
		routes["/char/getAutoFormationParty"] = r => Ok(r.I("party_type", 1) == 2 ? GvgAutoFormation()
			: new Dictionary<string, object> { ["party"] = AutoFormation(r.I("party_id"), st.Parties) });
		routes["/char/doPartyAutoFormation"] = r => ApplyAutoFormation(r.I("party_id"), st.Parties, "t_user_party");
		routes["/char/doPartyGvgAutoFormation"] = ApplyGvgAutoFormation;
		routes["/char/changePartyGvg"] = r => Select(2, r.I("party_id"));
		routes["/char/changeShipGvg"] = r => Select(2, r.I("ship_id"));
		routes["/char/doSell"] = Sell;
		routes["/char/favoriteOn"] = r => Favorite(r, 1);
		routes["/char/favoriteOff"] = r => Favorite(r, 0);
		routes["/charGvg/getPartyGvgInfo"] = r => Ok(new Dictionary<string, object> { ["party_gvg_info"] = GvgPartyUserInfo(r.I("party_id", -1)) });
		routes["/charGvg/partyGvgDoChange"] = GvgSetParty;
		routes["/charGvg/partyGvgNameDoChange"] = r =>
		{
			string name = r.S("name").Trim();
			if (name.Length == 0 || name.Length > 12) { return Fail(201, "The party name must be 1 to 12 characters."); }
			PartyNames[r.I("party_id")] = name;
			st.Touch("t_user_party_gvg_info");
			return Ok(new Dictionary<string, object> { ["name"] = name });
		};
		routes["/charGvg/partyGvgShipDoChange"] = GvgSetShip;
		routes["/charGvg/partyGvgAwakeingDoChange"] = r =>
		{
			AwakeMembers[r.I("party_id")] = r.S("awake_char_ids");
			st.Touch("t_user_party_gvg_info");
			return Ok();
		};
		routes["/buildup/doCharBuildup"] = BuildUp;
		routes["/buildup/doCharCompose"] = Compose;
		routes["/charPotential/activatePotential"] = ActivatePotential;
		routes["/dock/getDockInfo"] = r =>
		{
			var d = DockInfo(st.UserId);
			if (r.S("tutorial_type").Length > 0) { d["tutorial_type"] = r.S("tutorial_type"); }
			return Ok(d);
		};
		routes["/dock/showShipDockInfo"] = r => Ok(DockInfo(r.I("user_id", st.UserId)));
		routes["/dock/settingDo"] = DockSetting;

		// guild, profile, boards
		routes["/guild/getGuildData"] = GuildData;
		routes["/guild/getBoard"] = r => Ok(Board(st.GuildBoard));
		routes["/guild/addBoardComment"] = r => AddPost(st.GuildBoard, r);
		routes["/guild/delBoardComment"] = r => DelPost(st.GuildBoard, r.I("id"));
		routes["/profile/getProfileData"] = Profile;
		routes["/profile/getBoard"] = r => Ok(Board(st.ProfileBoard));
		routes["/profile/addBoardComment"] = r => AddPost(st.ProfileBoard, r);
		routes["/profile/delBoardComment"] = r => DelPost(st.ProfileBoard, r.I("id"));
		routes["/profile/doName"] = r => SetProfileText("name", r.S("name"), 12);
		routes["/profile/doWord"] = r => SetProfileText("comment", r.S("comment"), 60);

		// gacha
		routes["/gacha/getGachaData"] = GachaData;
		routes["/gacha/getToken"] = r =>
		{
			string token = Guid.NewGuid().ToString("N");
			st.GachaTokens.Add(token);
			return Ok(new Dictionary<string, object> { ["token"] = token });
		};
		routes["/gacha/executeCrystalGacha"] = r => Draw(r, "crystal");
		routes["/gacha/executePointGacha"] = r => Draw(r, "gacha_p");
		routes["/gacha/executeTicketGacha"] = r => Draw(r, "ticket");
		routes["/gacha/getBonusSheet"] = BonusSheet;
		routes["/gacha/canTreasureRoute"] = r => Ok(new Dictionary<string, object> { ["can_treasure_route"] = TreasurePending > 0 });
		routes["/gacha/getTreasureRoute"] = TreasureRoute;
		routes["/gacha/executeTreasureRoute"] = ExecuteTreasureRoute;

		MapMissions();
	}

	private readonly Dictionary<int, string> PartyNames = new Dictionary<int, string>();
	/// <summary>The seats of a guild battle party (the client's MAX_GVG_CREW).</summary>
	private const int GvgSeats = 20;
	private readonly Dictionary<int, string> AwakeMembers = new Dictionary<int, string>();
	/// <summary>The awakening seats of a guild battle party.</summary>
	private const int GvgAwakeSeats = 3;
	/// <summary>Each guild battle party's ship, when it is not the party's own (a party's id is its ship's).</summary>
	private readonly Dictionary<int, int> GvgShips = new Dictionary<int, int>();
	/// <summary>The bonus sheet's stamps (one a draw, ten a sheet).</summary>
	private int SheetStamps;
	/// <summary>The treasure route: the gauge walked so far, and the points drawn that it has yet to walk.</summary>
	private int TreasureGauge, TreasurePending;

	// ---- start-up ----

	/// <summary>
	/// The tutorial's steps in the order the code goes through them: the scene (and its first page) or
	/// the web page each opens, and for the tutorial's My Page and mission result the step they show
	/// (MyPageWork.TUTORIAL_TYPE: 2 to 6 are its My Page's first to fifth). The dock and the guild
	/// battle are opened from My Page's pages, not from here.
	/// </summary>
	private static readonly (string scene, string page, string url, int type)[] TutorialSteps =
	{
		("TutorialMyPage", "", "", 2), ("TutorialGacha", "", "", 0), ("TutorialMyPage", "", "", 3),
		("TutorialCrewManagement", "CrewManagementTop", "", 0), ("TutorialMyPage", "", "", 4), ("TutorialMissionSelect", "", "", 0),
		("TutorialMissionResult", "", "", 4), ("TutorialMyPage", "", "", 5), ("", "", "/dock/finishTutorial", 0), ("TutorialMyPage", "", "", 6),
	};

	/// <summary>
	/// The tutorial's save point: the step the player is on. The first ask after the app's start
	/// (its title's /initializeCheck) answers that step again, so a new launch resumes it; any later ask
	/// says the step is done and answers the next. Past the last step the tutorial is done: My Page.
	/// </summary>
	private object TutorialSavePoint(Req r)
	{
		if (!st.TutorialDone && !st.TutorialResume && ++st.TutorialStep >= TutorialSteps.Length) { st.TutorialDone = true; }
		st.TutorialResume = false;
		if (st.TutorialDone) { return Ok(new Dictionary<string, object> { ["url"] = "", ["scene"] = "MyPage" }); }
		var step = TutorialSteps[st.TutorialStep];
		return Ok(new Dictionary<string, object> { ["url"] = step.url, ["scene"] = step.scene, ["page"] = step.page, ["tutorial_type"] = step.type });
	}

	private object InitializeCheck(Req r)
	{
		st.TutorialResume = true;
		var d = new Dictionary<string, object> { ["user_id"] = st.UserId, ["terms_version"] = st.TermsVersion };
		if (!st.TermsAgreed)
		{
			d["terms"] = new Dictionary<string, object>
			{
				["use_policy"] = "Terms of use, version " + st.TermsVersion + ".",
				["privacy_policy"] = "Privacy policy: the player's data stays on this server.",
				["payment_law"] = "No payments are taken.",
				["transaction_law"] = "No goods are sold.",
			};
		}
		return Ok(d);
	}

	private object UpdateMasterData(Req r)
	{
		bool updated = r.S("update_at") != master.UpdatedAt;
		var d = new Dictionary<string, object> { ["updated_at"] = master.UpdatedAt, ["execute_flg"] = updated, ["updated_flg"] = updated };
		if (updated) { d["url"] = domain + "/master/master.db"; }
		return Ok(d);
	}

	/// <summary>"table" is a JSON list of table names or an object keyed by table name; each asked table comes back with its rows.</summary>
	private object MasterTables(Req r)
	{
		var d = new Dictionary<string, object>();
		foreach (string t in TableNames(r.S("table")))
		{
			if (t.StartsWith("m_")) { d[t] = master.Rows(t); }
		}
		d["size"] = Serialize(d).Length;
		return Ok(d);
	}

	/// <summary>"table" lists the client's local tables; the server's tables it lacks are the ones to fetch.</summary>
	private object MasterUpdateList(Req r)
	{
		var local = TableNames(r.S("table")).ToHashSet();
		var missing = master.Tables().Where(n => !local.Contains(n)).ToList();
		long size = missing.Sum(t => (long)Serialize(master.Rows(t)).Length);
		return Ok(new Dictionary<string, object> { ["update_list"] = missing, ["size"] = size });
	}

	private static List<string> TableNames(string tableJson)
	{
		var names = new List<string>();
		if (string.IsNullOrWhiteSpace(tableJson)) { return names; }
		try
		{
			using var doc = JsonDocument.Parse(tableJson);
			if (doc.RootElement.ValueKind == JsonValueKind.Array) { names.AddRange(doc.RootElement.EnumerateArray().Select(e => e.ToString())); }
			else if (doc.RootElement.ValueKind == JsonValueKind.Object) { names.AddRange(doc.RootElement.EnumerateObject().Select(p => p.Name)); }
		}
		catch (JsonException)
		{
			names.AddRange(tableJson.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
		}
		return names;
	}

	/// <summary>The user tables asked for (each with the date the client last saw), the ones changed since then, plus badges and GvG times.</summary>
	private object GetUserData(Req r)
	{
		var asked = new Dictionary<string, DateTime>();
		try
		{
			using var doc = JsonDocument.Parse(r.S("table", "{}"));
			if (doc.RootElement.ValueKind == JsonValueKind.Object)
			{
				foreach (var p in doc.RootElement.EnumerateObject())
				{
					DateTime.TryParse(p.Value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime since);
					asked[p.Name] = since;
				}
			}
		}
		catch (JsonException) { }
		if (asked.Count == 0) { foreach (string t in UserTables) { asked[t] = DateTime.MinValue; } }
		var data = new Dictionary<string, object>();
		var stamps = new Dictionary<string, object>();
		foreach (var (table, since) in asked)
		{
			object rows = UserTable(table);
			if (rows == null) { continue; }
			DateTime changed = st.TableUpdated.TryGetValue(table, out DateTime c) ? c : DateTime.MinValue;
			if (since == DateTime.MinValue || changed > since) { data[table] = rows; }
			stamps[table] = PlayerState.Fmt(changed > DateTime.MinValue ? changed : DateTime.Now);
		}
		return Ok(new Dictionary<string, object>
		{
			["getData"] = data.Count > 0 ? data : new List<object>(),
			["updatead"] = stamps,
			["badgeCount"] = Badges(),
			["event"] = new Dictionary<string, object> { ["isTotalWar"] = 0 },
			["gvgInfo"] = GvgTimes(),
		});
	}

	private object UserTable(string table)
	{
		switch (table)
		{
			case "t_user":
				var u = new Dictionary<string, object>(st.User) { ["ap"] = st.CurrentAp() };
				return u;
			case "t_user_char": return st.Chars;
			case "t_user_select": return st.Selects;
			case "t_user_ship": return st.Ships;
			case "t_user_parts_set": return st.PartsSets;
			case "t_user_party": return st.Parties;
			case "t_user_party_gvg": return st.GvgParties;
			case "t_user_party_gvg_info": return GvgPartyInfos(-1);
			case "t_user_party_info": return st.Ships.Select(s => PartyInfo((int)s["ship_id"])).ToList();
			case "t_user_quest_stage": return st.QuestStages;
			case "t_user_quest_area": return st.QuestAreas;
			case "t_user_ship_plan": return st.ShipPlans;
			case "t_user_item": return st.Items;
			case "t_user_visited": return st.Visited;
			case "t_guild_match_battle_entry": return new List<object>();
			case "t_guild_support_request": return new List<object>();
		}
		return null;
	}

	private List<object> GvgTimes()
	{
		var list = new List<object>();
		DateTime day = DateTime.Today;
		foreach (int hour in new[] { 12, 19, 22 })
		{
			list.Add(new Dictionary<string, object> { ["from_time"] = PlayerState.Fmt(day.AddHours(hour)), ["to_time"] = PlayerState.Fmt(day.AddHours(hour + 1)) });
		}
		return list;
	}

	private Dictionary<string, object> Badges()
	{
		return new Dictionary<string, object> { ["giftCount"] = st.Gifts.Count, ["infoCount"] = 2, ["unReadCount"] = st.GuildBoard.Count.ToString() };
	}

	private Dictionary<string, object> PartyInfo(int shipId)
	{
		var (hp, atk) = st.PartyTotals(shipId, st.Parties);
		var info = new Dictionary<string, object> { ["party_id"] = shipId, ["ship_id"] = shipId, ["total_hp"] = hp, ["total_attack"] = atk };
		int[] byElement = new int[4];
		foreach (var p in st.Parties.Where(p => (int)p["party_id"] == shipId))
		{
			var c = st.FindChar((int)p["char_id"]);
			if (c == null) { continue; }
			int el = Convert.ToInt32(master.Row("m_char", "id", (int)c["char_id"])["element"]);
			if (el >= 1 && el <= 3) { byElement[el] += (int)c["attack"]; }
		}
		info["attack_flame"] = byElement[1];
		info["attack_wind"] = byElement[2];
		info["attack_aqua"] = byElement[3];
		return info;
	}

	private List<object> GvgPartyInfos(int partyId)
	{
		var list = new List<object>();
		int selected = (int)st.Selects.First(s => (int)s["type"] == 2)["select_id"];
		foreach (var ship in st.Ships)
		{
			int id = (int)ship["ship_id"];
			if (partyId >= 0 && id != partyId) { continue; }
			var (hp, atk) = st.PartyTotals(id, st.GvgParties);
			var members = new Dictionary<string, object>();
			foreach (var p in st.GvgParties.Where(p => (int)p["party_id"] == id)) { members[p["position_id"].ToString()] = p["char_id"]; }
			list.Add(new Dictionary<string, object>
			{
				["party_id"] = id, ["ship_id"] = GvgShips.GetValueOrDefault(id, id), ["name"] = PartyNames.TryGetValue(id, out string n) ? n : "Party " + id,
				["t_user_party_gvg"] = members, ["total_hp"] = hp, ["total_attack"] = atk, ["is_select"] = id == selected ? 1 : 0,
				["awake_char_ids"] = AwakeMembers.TryGetValue(id, out string a) ? a : "",
			});
		}
		return list;
	}

	/// <summary>The GvG parties as the party screen reads them: members and awakening members by position, ship and totals.</summary>
	private Dictionary<string, object> GvgPartyUserInfo(int partyId)
	{
		var parties = new List<object>();
		foreach (Dictionary<string, object> info in GvgPartyInfos(partyId))
		{
			int id = (int)info["party_id"];
			// Every seat is listed; an empty one has no char_id.
			var members = Enumerable.Range(1, GvgSeats).Select(pos =>
			{
				var seat = new Dictionary<string, object> { ["position_id"] = pos };
				var p = st.GvgParties.FirstOrDefault(p => (int)p["party_id"] == id && (int)p["position_id"] == pos);
				if (p != null) { seat["char_id"] = p["char_id"]; }
				return (object)seat;
			}).ToList();
			// Every awakening seat is listed too (the client's ids "a,,c" by seat; an empty one has no char_id).
			var ids = ((string)info["awake_char_ids"]).Split(',');
			var awake = Enumerable.Range(1, GvgAwakeSeats).Select(pos =>
			{
				var seat = new Dictionary<string, object> { ["position_id"] = pos };
				if (pos <= ids.Length && int.TryParse(ids[pos - 1], out int c)) { seat["char_id"] = c; }
				return (object)seat;
			}).ToList();
			int cost = st.GvgParties.Where(p => (int)p["party_id"] == id).Sum(p => Convert.ToInt32(master.Row("m_char", "id", (int)p["char_id"])["cost"]));
			parties.Add(new Dictionary<string, object>
			{
				["party_name"] = info["name"], ["party_id"] = id, ["total_hp"] = info["total_hp"], ["total_attack"] = info["total_attack"], ["total_cost"] = cost,
				["ship_info"] = new Dictionary<string, object> { ["ship_id"] = GvgShips.GetValueOrDefault(id, id), ["passive_skill"] = GvgPassiveSkills(id) },
				["potential_info"] = GvgPotentials(id), ["char_info"] = members, ["awakening_char_info"] = awake,
			});
		}
		return new Dictionary<string, object>
		{
			["selected_party_id"] = st.Selects.First(s => (int)s["type"] == 2)["select_id"], ["party_info"] = parties,
			["guild_battle_entry_time"] = GvgTimes(),
		};
	}

	/// <summary>
	/// A guild battle party's passive skills: its ship's own (always on), then each set part's, on
	/// when the part's conditions hold for the party's crew (each a count of members of the element,
	/// at least the rarity, of the type, or the character, that it names).
	/// </summary>
	private List<object> GvgPassiveSkills(int partyId)
	{
		int shipId = GvgShips.GetValueOrDefault(partyId, partyId);
		var crew = st.GvgParties.Where(p => (int)p["party_id"] == partyId).Select(p => master.Row("m_char", "id", (int)p["char_id"])).ToList();
		var list = new List<object>();
		void Add(object skillId, int type, bool active)
		{
			var skill = master.Row("m_passive_skill_guild", "skill_id", Convert.ToInt64(skillId));
			if (skill == null) { return; }
			list.Add(new Dictionary<string, object>
			{
				["skill_id"] = skill["skill_id"], ["skill_name"] = skill["name"], ["skill_description"] = skill["description"],
				["active"] = active ? 1 : 0, ["skill_type"] = type,
			});
		}
		Add(master.Row("m_ship", "id", shipId)["gvg_skill_id"], 1, true);
		foreach (var set in st.PartsSets.Where(x => (int)x["ship_id"] == shipId))
		{
			int partsId = (int)set["m_parts_id"];
			bool Holds(Dictionary<string, object> c, string key, Func<Dictionary<string, object>, bool> match) =>
				Convert.ToInt32(c[key]) == 0 || crew.Count(match) >= Convert.ToInt32(c["count"]);
			bool active = master.Rows("m_parts_skill_condition", "parts_id = $id", ("$id", partsId)).All(c =>
				Holds(c, "element", m => Convert.ToInt32(m["element"]) == Convert.ToInt32(c["element"]))
				&& Holds(c, "rarity", m => Convert.ToInt32(m["rarity"]) >= Convert.ToInt32(c["rarity"]))
				&& Holds(c, "type", m => Convert.ToInt32(m["char_type"]) == Convert.ToInt32(c["type"]))
				&& Holds(c, "char_id", m => Convert.ToInt32(m["id"]) == Convert.ToInt32(c["char_id"])));
			Add(master.Row("m_parts", "id", partsId)["gvg_skill_id"], 2, active);
		}
		return list;
	}

	/// <summary>The potentials the party's crew have opened: each member's first potential_lv potentials.</summary>
	private List<object> GvgPotentials(int partyId)
	{
		var list = new List<object>();
		foreach (var p in st.GvgParties.Where(p => (int)p["party_id"] == partyId).OrderBy(p => (int)p["position_id"]))
		{
			var c = st.FindChar((int)p["char_id"]);
			var m = master.Row("m_char", "id", (int)p["char_id"]);
			for (int n = 1; n <= Math.Min(4, (int)c["potential_lv"]); n++)
			{
				var potential = master.Row("m_char_potential", "potential_id", Convert.ToInt64(m["potential_id_" + n]));
				if (potential != null) { list.Add(new Dictionary<string, object> { ["label"] = m["name"], ["value"] = potential["description"] }); }
			}
		}
		return list;
	}

	// ---- my page ----

	private object MyPage(Req r)
	{
		var u = st.User;
		int lv = (int)u["lv"];
		var cur = master.Row("m_user_lv", "lv", lv);
		var next = master.Row("m_user_lv", "lv", lv + 1);
		int curExp = Convert.ToInt32(cur["total_exp"]);
		int selected = (int)st.Selects.First(s => (int)s["type"] == 2)["select_id"];
		var (hp, atk) = st.PartyTotals(selected, st.GvgParties);
		var ship = st.Ships.First(s => (int)s["ship_id"] == selected);
		var user = new Dictionary<string, object>(u) { ["ap"] = st.CurrentAp(), ["rare_emblem"] = 0, ["is_max_lv"] = next == null ? 1 : 0 };
		var info = new Dictionary<string, object>
		{
			["leader"] = u["leader_char_id"], ["now"] = PlayerState.Fmt(DateTime.Now), ["t_user"] = user,
			["nowExp"] = (int)u["exp"] - curExp, ["nextExp"] = next == null ? 0 : Convert.ToInt32(next["total_exp"]) - curExp,
			["canGachaCount"] = ((long)u["crystal"] / 50 + (int)u["gacha_p"] / 200).ToString(),
			["isVisit"] = 1, ["is_gvgready"] = st.Visited["is_gvgready"], ["user_ship_id"] = selected, ["shipsCount"] = st.Ships.Count,
			["achieve"] = 1, ["unReadCount"] = st.GuildBoard.Count.ToString(), ["infoCount"] = "2",
			["guild"] = new Dictionary<string, object> { ["name"] = st.Guild["name"] },
			["party"] = new Dictionary<string, object> { ["total_hp"] = hp, ["total_attack"] = atk, ["rank_hp"] = RankOf(hp), ["rank_attack"] = RankOf(atk) },
			["ship"] = new Dictionary<string, object> { ["id"] = selected, ["lv"] = ship["lv"] },
			["banner"] = master.Rows("m_gacha").Select(g => (object)new Dictionary<string, object> { ["url"] = "/gacha", ["image_path"] = "banner/gacha_" + g["gacha_id"] + ".png" }).ToList(),
			["newUserLoginInfo"] = new Dictionary<string, object> { ["login_days"] = st.LoginDays, ["first_flag"] = 0 },
			["promotion"] = Promotions(),
		};
		// The campaign's popup, while its reward waits in the present box: it leads to the box.
		var reward = st.Gifts.FirstOrDefault(g => (string)g["description"] == PlayerState.Campaign);
		if (reward != null)
		{
			info["transition_popup_data"] = new Dictionary<string, object>
			{
				["title"] = PlayerState.Campaign, ["caption"] = reward["name"] + " x" + reward["count"] + " waits in the present box.", ["url"] = "/present",
			};
		}
		return Ok(info);
	}

	/// <summary>The presents not yet told of, each told once: My Page shows them one by one as it opens.</summary>
	private List<object> Promotions()
	{
		var list = new List<object>();
		foreach (var g in st.Gifts.Where(g => !g.ContainsKey("told")))
		{
			g["told"] = true;
			string image = "item/" + g["item_id"] + ".png";
			list.Add(new Dictionary<string, object>
			{
				["type"] = 2, ["gift_message"] = g["description"], ["object_category"] = 1, ["object_id"] = g["item_id"], ["is_tutorial_clear"] = 1, ["border_level"] = 0,
				["info"] = new Dictionary<string, object>
				{
					["detail_message"] = g["description"] + ": " + g["name"] + " x" + g["count"], ["name"] = g["name"], ["count"] = g["count"],
					["img"] = image, ["image_path"] = image, ["unit"] = "",
				},
			});
		}
		return list;
	}

	private static int RankOf(int value) { return Math.Clamp(value / 2000 + 1, 1, 10); }

	/// <summary>
	/// One bonus per day: the day's item goes to the gift box and the login count grows. The answer is
	/// four cards: "total", the day's item with its fortune rank (1 best .. 4), and in "view" the three
	/// cards not drawn, with the other ranks.
	/// </summary>
	private object LoginBonus(Req r)
	{
		if (st.LastLoginBonus.Date != DateTime.Today)
		{
			st.LastLoginBonus = DateTime.Now;
			st.LoginDays++;
			st.Gifts.Add(st.Gift(BonusItem(0), 1 + st.LoginDays % 3, "Login bonus day " + st.LoginDays));
		}
		int rank = 1 + (st.LoginDays - 1) % 4;
		var view = new List<object>();
		for (int k = 1; k <= 3; k++) { view.Add(Card(master.Row("m_item", "id", BonusItem(k)), 1 + (st.LoginDays + k) % 3, 1 + (rank - 1 + k) % 4)); }
		var total = Card(master.Row("m_item", "id", BonusItem(0)), 1 + st.LoginDays % 3, rank);
		((Dictionary<string, object>)total["word"])["word"] = "Welcome back, " + st.User["name"] + "!";
		((Dictionary<string, object>)total["word"])["name"] = "Operator";
		return Ok(new Dictionary<string, object>
		{
			["bonus"] = new Dictionary<string, object> { ["days"] = new Dictionary<string, object> { ["total"] = st.LoginDays }, ["total"] = total, ["view"] = view },
			["is_beginner_sp"] = 0,
		});
	}

	/// <summary>The day's bonus item (k = 0) and the three after it, among the master's items 5 to 8.</summary>
	private int BonusItem(int k) { return 5 + (st.LoginDays - 1 + k) % 4; }

	private Dictionary<string, object> Card(Dictionary<string, object> item, int num, int rank)
	{
		return new Dictionary<string, object>
		{
			["item_category"] = 1, ["item_id"] = item["id"], ["item_num"] = num, ["word"] = new Dictionary<string, object> { ["rank"] = rank },
			["detail"] = new Dictionary<string, object> { ["name"] = item["name"], ["value"] = item["value"], ["description"] = item["description"] },
			["img_path"] = "https://" + domain + "/item/" + item["id"] + ".png",
		};
	}

	// ---- parties and characters ----

	private object SetMember(List<Dictionary<string, object>> parties, int partyId, int charId, int section, int position, string table)
	{
		if (!st.Ships.Any(s => (int)s["ship_id"] == partyId)) { return Fail(401, "No such party."); }
		if (charId != 0 && st.FindChar(charId) == null) { return Fail(402, "No such character."); }
		var occupant = parties.FirstOrDefault(p => (int)p["party_id"] == partyId && (int)p["position_id"] == position);
		parties.RemoveAll(p => (int)p["party_id"] == partyId && (int)p["position_id"] == position);
		if (charId != 0)
		{
			// A character sits in one place only: moving it takes it from its old seat, and the
			// seat's occupant, if any, takes that old seat, as TUserShip.SetUserChar does.
			var old = parties.FirstOrDefault(p => (int)p["char_id"] == charId);
			parties.RemoveAll(p => (int)p["char_id"] == charId);
			if (occupant != null && old != null)
			{
				parties.Add(PlayerState.Party((int)old["party_id"], (int)occupant["char_id"], (int)old["section_id"], (int)old["position_id"]));
			}
			parties.Add(PlayerState.Party(partyId, charId, section, position));
		}
		st.Touch(table, "t_user_party_info", "t_user_party_gvg_info");
		return Ok(new Dictionary<string, object> { [table] = parties });
	}

	private object ReplaceParty(Req r)
	{
		var ids = r.S("party_id").Split(',').Select(s => int.TryParse(s, out int v) ? v : 0).ToArray();
		if (ids.Length != 2) { return Fail(403, "Two parties are needed."); }
		foreach (var p in st.Parties)
		{
			int id = (int)p["party_id"];
			if (id == ids[0]) { p["party_id"] = ids[1]; }
			else if (id == ids[1]) { p["party_id"] = ids[0]; }
		}
		st.Touch("t_user_party", "t_user_party_info");
		return Ok(new Dictionary<string, object> { ["t_user_party"] = st.Parties });
	}

	/// <summary>The strongest free characters (by attack plus HP) for the party's seats.</summary>
	private List<object> AutoFormation(int partyId, List<Dictionary<string, object>> parties)
	{
		var others = parties.Where(p => (int)p["party_id"] != partyId).Select(p => (int)p["char_id"]).ToHashSet();
		return st.Chars.Where(c => !others.Contains((int)c["char_id"]))
			.OrderByDescending(c => (int)c["attack"] + (int)c["hp"]).Take(2)
			.Select((c, i) => (object)PlayerState.Party(partyId, (int)c["char_id"], 1, i + 1)).ToList();
	}

	private object ApplyAutoFormation(int partyId, List<Dictionary<string, object>> parties, string table)
	{
		var formation = AutoFormation(partyId, parties).Cast<Dictionary<string, object>>().ToList();
		parties.RemoveAll(p => (int)p["party_id"] == partyId);
		parties.AddRange(formation);
		st.Touch(table, "t_user_party_info", "t_user_party_gvg_info");
		return Ok(new Dictionary<string, object> { [table] = parties });
	}

	private object Select(int type, int id)
	{
		if (!st.Ships.Any(s => (int)s["ship_id"] == id)) { return Fail(404, "No such ship."); }
		st.Selects.First(s => (int)s["type"] == type)["select_id"] = id;
		st.Touch("t_user_select", "t_user_party_gvg_info");
		return Ok(new Dictionary<string, object> { ["t_user_select"] = st.Selects });
	}

	private object GvgSetParty(Req r)
	{
		int partyId = r.I("party_id");
		if (!st.Ships.Any(s => (int)s["ship_id"] == partyId)) { return Fail(401, "No such party."); }
		var ids = r.S("char_ids").Split(',').Select(s => int.TryParse(s, out int v) ? v : 0).ToList();
		st.GvgParties.RemoveAll(p => (int)p["party_id"] == partyId);
		// Each guild battle party is a line-up of its own (the client copies one onto another), so a
		// character may stand in several.
		for (int i = 0; i < ids.Count; i++)
		{
			if (ids[i] == 0 || st.FindChar(ids[i]) == null) { continue; }
			st.GvgParties.Add(PlayerState.Party(partyId, ids[i], 1, i + 1));
		}
		if (r.S("name").Length > 0) { PartyNames[partyId] = r.S("name"); }
		if (st.Ships.Any(s => (int)s["ship_id"] == r.I("ship_id"))) { GvgShips[partyId] = r.I("ship_id"); }
		AwakeMembers[partyId] = r.S("awake_char_ids");
		st.Touch("t_user_party_gvg", "t_user_party_gvg_info");
		return Ok(GvgPartyAnswer(partyId));
	}

	/// <summary>
	/// A guild battle party by auto formation: the strongest characters (by attack plus HP) while their
	/// cost stays within the player's, every seat listed (an empty one has no char_id), with the totals.
	/// </summary>
	private Dictionary<string, object> GvgAutoFormation()
	{
		int cap = Convert.ToInt32(st.User["cost"]), cost = 0, hp = 0, atk = 0;
		var chosen = new List<Dictionary<string, object>>();
		foreach (var c in st.Chars.OrderByDescending(c => (int)c["attack"] + (int)c["hp"]))
		{
			int cc = Convert.ToInt32(master.Row("m_char", "id", (int)c["char_id"])["cost"]);
			if (chosen.Count == GvgSeats || cost + cc > cap) { continue; }
			chosen.Add(c);
			cost += cc; hp += (int)c["hp"]; atk += (int)c["attack"];
		}
		var seats = Enumerable.Range(1, GvgSeats).Select(pos => (object)(pos <= chosen.Count
			? new Dictionary<string, object> { ["position_id"] = pos, ["char_id"] = chosen[pos - 1]["char_id"] }
			: new Dictionary<string, object> { ["position_id"] = pos })).ToList();
		return new Dictionary<string, object> { ["party"] = seats, ["total_hp"] = hp, ["total_attack"] = atk, ["total_cost"] = cost };
	}

	private object ApplyGvgAutoFormation(Req r)
	{
		int partyId = r.I("party_id");
		if (!st.Ships.Any(s => (int)s["ship_id"] == partyId)) { return Fail(401, "No such party."); }
		st.GvgParties.RemoveAll(p => (int)p["party_id"] == partyId);
		foreach (Dictionary<string, object> seat in (List<object>)GvgAutoFormation()["party"])
		{
			if (seat.ContainsKey("char_id")) { st.GvgParties.Add(PlayerState.Party(partyId, (int)seat["char_id"], 1, (int)seat["position_id"])); }
		}
		st.Touch("t_user_party_gvg", "t_user_party_info", "t_user_party_gvg_info");
		return Ok(new Dictionary<string, object> { ["t_user_party_gvg"] = st.GvgParties });
	}

	/// <summary>A guild battle party's ship; answered with the party, as the client reads it.</summary>
	private object GvgSetShip(Req r)
	{
		int partyId = r.I("party_id"), shipId = r.I("ship_id");
		if (!st.Ships.Any(s => (int)s["ship_id"] == partyId)) { return Fail(401, "No such party."); }
		if (!st.Ships.Any(s => (int)s["ship_id"] == shipId)) { return Fail(404, "No such ship."); }
		GvgShips[partyId] = shipId;
		st.Touch("t_user_party_gvg_info");
		return Ok(GvgPartyAnswer(partyId));
	}

	/// <summary>The party after a change, nested twice under "party_gvg_info" as CharManager reads it.</summary>
	private Dictionary<string, object> GvgPartyAnswer(int partyId) =>
		new Dictionary<string, object> { ["party_gvg_info"] = new Dictionary<string, object> { ["party_gvg_info"] = GvgPartyUserInfo(partyId) } };

	private object Sell(Req r)
	{
		var c = st.FindChar(r.I("char_id"));
		if (c == null) { return Fail(402, "No such character."); }
		if (st.Parties.Any(p => (int)p["char_id"] == (int)c["char_id"])) { return Fail(405, "A character in a party cannot be sold."); }
		// Retiring pays CP, as the client's retire popup shows it (TUserChar.RetirenessCP).
		int rarity = Convert.ToInt32(master.Row("m_char", "id", (int)c["char_id"])["rarity"]);
		float basis = rarity switch { 1 => 50f, 2 => 100f, 3 => 1000f, 4 => 5000f, 5 => 10000f, 6 => 30000f, _ => 0f };
		long cp = (long)(basis * ((int)c["rank"] / 2f + 1f) * (1f + (int)c["plus"] / 50f) + (int)c["lv"] / 10f);
		st.Chars.Remove(c);
		st.GvgParties.RemoveAll(p => (int)p["char_id"] == (int)c["char_id"]);
		st.User["cp"] = (long)st.User["cp"] + cp;
		st.Touch("t_user", "t_user_char", "t_user_party_gvg");
		return Ok(new Dictionary<string, object> { ["cp"] = cp });
	}

	private object Favorite(Req r, int on)
	{
		var c = st.FindChar(r.I("char_id"));
		if (c == null) { return Fail(402, "No such character."); }
		c["favorite"] = on;
		st.Touch("t_user_char");
		return Ok(new Dictionary<string, object> { ["char_id"] = c["char_id"], ["favorite"] = on });
	}

	/// <summary>Raises level and skill levels up to their caps; costs the CP of the master growth curves, as the client shows it.</summary>
	private object BuildUp(Req r)
	{
		var c = st.FindChar(r.I("char_id"));
		if (c == null) { return Fail(402, "No such character."); }
		var m = master.Row("m_char", "id", (int)c["char_id"]);
		var quest = master.Row("m_active_skill_quest", "skill_id", Convert.ToInt64(m["quest_skill_id"]));
		var regular = master.Row("m_active_skill_guild", "skill_id", Convert.ToInt64(m["gvg_regular_skill_id"]));
		var support = master.Row("m_active_skill_guild", "skill_id", Convert.ToInt64(m["gvg_support_skill_id"]));
		int maxLv = st.MaxLv(c);
		long cost = 0;
		var levels = new Dictionary<string, int>();
		foreach (var (key, row, up, cap) in new[]
		{
			("lv", m, r.I("char_up_lv"), maxLv), ("quest_skill_lv", quest, r.I("quest_skill_up_lv"), 0),
			("gvg_regular_skill_lv", regular, r.I("regular_skill_up_lv"), 0), ("gvg_support_skill_lv", support, r.I("support_skill_up_lv"), 0),
		})
		{
			if (up == 0) { continue; }
			int now = (int)c[key], to = now + up;
			if (row == null || up < 0 || to > (cap > 0 ? cap : Convert.ToInt32(row["max_lv"]))) { return Fail(503, "The level cannot be raised that far."); }
			cost += TotalExp(row, to) - TotalExp(row, now);
			levels[key] = to;
		}
		if ((long)st.User["cp"] < cost) { return Fail(501, "Not enough CP."); }
		foreach (var (key, lv) in levels) { c[key] = lv; }
		st.User["cp"] = (long)st.User["cp"] - cost;
		st.SetStats(c);
		st.Touch("t_user", "t_user_char", "t_user_party_info", "t_user_party_gvg_info");
		return Ok(new Dictionary<string, object> { ["t_user_char"] = c, ["cp"] = st.User["cp"] });
	}

	/// <summary>The total experience of a level on the growth curve that a master row names (m_grow).</summary>
	private long TotalExp(Dictionary<string, object> row, int lv)
	{
		var g = master.Row("m_grow", "id", Convert.ToInt64(row["grow_type"]));
		return (long)(Convert.ToInt32(g["base"]) * (lv - 1) + (int)Math.Pow(lv - 1, Convert.ToDouble(g["coefficient1"])) * Convert.ToSingle(g["coefficient2"]));
	}

	/// <summary>Materials are used up; the chance is their compose values against the base's, and success raises the base's plus by one.</summary>
	private object Compose(Req r)
	{
		var baseChar = st.FindChar(r.I("base_char_id"));
		if (baseChar == null) { return Fail(402, "No such character."); }
		var ids = r.Multi("material_char_ids[]").Select(s => int.TryParse(s, out int v) ? v : 0).ToList();
		if (ids.Count == 0) { return Fail(502, "No materials."); }
		var before = new Dictionary<string, object>(baseChar);
		double value = 0;
		foreach (int id in ids)
		{
			var m = st.FindChar(id);
			if (m == null || m == baseChar) { return Fail(402, "No such character."); }
			if (st.Parties.Any(p => (int)p["char_id"] == id)) { return Fail(405, "A character in a party cannot be used."); }
			int v = ComposeValue(id);
			value += v + v * (int)m["rank"] + v * (int)m["plus"] / 4.0;
		}
		foreach (int id in ids)
		{
			st.Chars.Remove(st.FindChar(id));
			st.GvgParties.RemoveAll(p => (int)p["char_id"] == id);
		}
		bool success = st.Rng.NextDouble() * 100 < value * 100 / ComposeValue((int)baseChar["char_id"]);
		if (success) { baseChar["plus"] = Math.Min(99, (int)baseChar["plus"] + 1); }
		st.Touch("t_user_char", "t_user_party_info", "t_user_party_gvg", "t_user_party_gvg_info");
		return Ok(new Dictionary<string, object> { ["isSuccess"] = success, ["before"] = before, ["after"] = baseChar });
	}

	/// <summary>A character's base compose value by rarity, as the client's MChar.BaseComposeValue gives it.</summary>
	private int ComposeValue(int charId)
	{
		int[] values = { 0, 2, 3, 20, 100, 200, 400, 800 };
		return values[Math.Clamp(Convert.ToInt32(master.Row("m_char", "id", charId)["rarity"]), 0, 7)];
	}

	/// <summary>The items' values add to the experience within the potential level; each level's need (m_potential_exp
	/// by rarity, the need to reach that level) is spent in turn, up to the limit breaks; at that cap the experience
	/// stops one short of the next level, as the client shows it. The client sends every item slot, unused ones as 0.</summary>
	private object ActivatePotential(Req r)
	{
		var c = st.FindChar(r.I("char_id"));
		if (c == null) { return Fail(402, "No such character."); }
		var used = new Dictionary<int, int>();
		int gained = 0;
		for (int i = 0; r.P.ContainsKey("use_items[" + i + "][item_id]"); i++)
		{
			int itemId = r.I("use_items[" + i + "][item_id]"), amount = r.I("use_items[" + i + "][amount]");
			if (amount < 0 || st.ItemCount(itemId) < amount) { return Fail(503, "Not enough items."); }
			if (amount == 0) { continue; }
			used[itemId] = amount;
			gained += amount * Convert.ToInt32(master.Row("m_item", "id", itemId)["value"]);
		}
		if (gained == 0) { return Fail(504, "No items."); }
		foreach (var (itemId, amount) in used) { st.AddItem(itemId, -amount); }
		long rarity = Convert.ToInt64(master.Row("m_char", "id", (int)c["char_id"])["rarity"]);
		int Need(int to) => master.Rows("m_potential_exp", "char_rarity = $r AND potential_lv = $l", ("$r", rarity), ("$l", (long)to))
			.Select(row => Convert.ToInt32(row["exp"])).FirstOrDefault();
		int lv = (int)c["potential_lv"], exp = (int)c["potential_exp"] + gained, cap = Math.Min(4, (int)c["rank"]);
		while (lv < cap && Need(lv + 1) > 0 && exp >= Need(lv + 1)) { exp -= Need(++lv); }
		if (lv >= cap) { exp = Math.Min(exp, Math.Max(0, Need(lv + 1) - 1)); }
		c["potential_exp"] = exp;
		c["potential_lv"] = lv;
		c["potential_rate_atk"] = lv * 2;
		c["potential_rate_hp"] = lv * 2;
		st.Touch("t_user_char", "t_user_item");
		return Ok(new Dictionary<string, object> { ["potential_lv"] = lv, ["potential_exp"] = exp });
	}

	private static readonly string[] Places = { "", "head", "top", "side", "bot", "tail" };

	/// <summary>The dock: every part with how many are free, the parts owned by place, and each ship with its fitted parts by place.</summary>
	private Dictionary<string, object> DockInfo(int userId)
	{
		var partsInfo = new Dictionary<string, object>();
		var owned = new Dictionary<string, object>();
		foreach (var p in master.Rows("m_parts"))
		{
			int id = Convert.ToInt32(p["id"]), place = Convert.ToInt32(p["place"]);
			int used = st.PartsSets.Count(x => (int)x["m_parts_id"] == id);
			partsInfo[(string)p["code"]] = new Dictionary<string, object>
			{
				["rest"] = Math.Max(0, 1 - used), ["count"] = 1, ["m_parts_id"] = id.ToString(), ["code"] = p["code"], ["name"] = p["name"],
				["private_ship_id"] = Convert.ToInt32(p["private_ship_id"]) == 0 ? null : p["private_ship_id"].ToString(), ["rarity"] = p["rarity"], ["place"] = place, ["place_sub"] = 1,
				["quest_skill"] = NameDescription("m_passive_skill_quest", p["quest_skill_id"]), ["gvg_skill"] = NameDescription("m_passive_skill_guild", p["gvg_skill_id"]),
				["condition"] = master.Rows("m_parts_skill_condition", "parts_id = $p", ("$p", (long)id)).Select(c => (object)c["description"]).ToList(),
			};
			string key = Places[Math.Clamp(place, 1, 5)];
			if (!owned.ContainsKey(key)) { owned[key] = new List<object>(); }
			((List<object>)owned[key]).Add(p["code"]);
		}
		var ships = new Dictionary<string, object>();
		foreach (var s in st.Ships)
		{
			int id = (int)s["ship_id"], lv = (int)s["lv"];
			var m = master.Row("m_ship", "id", id);
			var ship = new Dictionary<string, object>
			{
				["id"] = id.ToString(), ["name"] = m["name"], ["description"] = m["description"], ["code"] = m["code"], ["body"] = m["code"],
				["lv"] = lv.ToString(), ["max_lv"] = m["max_lv"].ToString(), ["rarity"] = m["rarity"].ToString(), ["grow_type"] = m["grow_type"].ToString(),
				["exp"] = (lv * 100).ToString(), ["prev_exp"] = ((lv - 1) * 100).ToString(), ["next_exp"] = "100", ["next_total_exp"] = ((lv + 1) * 100).ToString(),
				["bonus_hp_correction"] = m["bonus_hp_correction"], ["bonus_attack_correction"] = m["bonus_attack_correction"],
				["hp_correction"] = s["hp_correction"], ["attack_correction"] = s["attack_correction"], ["is_get"] = true, ["message"] = "", ["private_only_flag"] = 0,
				["quest_skill"] = NameDescription("m_passive_skill_quest", m["quest_skill_id"]), ["gvg_skill"] = NameDescription("m_passive_skill_guild", m["gvg_skill_id"]),
			};
			foreach (var set in st.PartsSets.Where(x => (int)x["ship_id"] == id))
			{
				var part = master.Row("m_parts", "id", (int)set["m_parts_id"]);
				string key = Places[Math.Clamp(Convert.ToInt32(part["place"]), 1, 5)];
				if (!ship.ContainsKey(key)) { ship[key] = new List<object>(); }
				((List<object>)ship[key]).Add(part["code"]);
			}
			// A ship has a slot at each place; an empty one is null.
			foreach (string key in Places.Skip(1)) { if (!ship.ContainsKey(key)) { ship[key] = new List<object> { null }; } }
			ships[id.ToString()] = ship;
		}
		return new Dictionary<string, object>
		{
			["user_id"] = userId, ["parts_info"] = partsInfo, ["parts"] = owned, ["my_ship"] = ships,
			["set_ship"] = master.Row("m_ship", "id", (int)st.Selects.First(x => (int)x["type"] == 2)["select_id"])["code"],
			// Not the dock's lesson unless its address asks for it (the client's start-up sample data says it is).
			["tutorial_type"] = "0",
		};
	}

	private Dictionary<string, object> NameDescription(string table, object id)
	{
		var row = master.Row(table, "skill_id", Convert.ToInt64(id));
		return row == null ? null : new Dictionary<string, object> { ["name"] = row["name"], ["description"] = row["description"] };
	}

	/// <summary>Fits the parts named by code (a JSON object of place to code lists) to the ship; an empty body means done.</summary>
	private object DockSetting(Req r)
	{
		int shipId = r.I("ship_id");
		if (!st.Ships.Any(s => (int)s["ship_id"] == shipId)) { return Fail(404, "No such ship."); }
		var codes = new List<string>();
		try
		{
			using var doc = JsonDocument.Parse(r.S("parts", "{}"));
			foreach (var place in doc.RootElement.EnumerateObject())
			{
				if (place.Value.ValueKind == JsonValueKind.Array) { codes.AddRange(place.Value.EnumerateArray().Select(e => e.ToString())); }
			}
		}
		catch (JsonException) { return Fail(407, "The parts are not readable."); }
		var parts = codes.Select(c => master.Rows("m_parts", "code = $c", ("$c", c)).FirstOrDefault()).ToList();
		if (parts.Any(p => p == null)) { return Fail(406, "No such part."); }
		st.PartsSets.RemoveAll(p => (int)p["ship_id"] == shipId);
		foreach (var p in parts)
		{
			int id = Convert.ToInt32(p["id"]);
			st.PartsSets.RemoveAll(x => (int)x["m_parts_id"] == id);
			st.PartsSets.Add(new Dictionary<string, object> { ["ship_id"] = shipId, ["m_parts_id"] = id, ["place"] = Convert.ToInt32(p["place"]), ["position"] = 1 });
		}
		st.Touch("t_user_parts_set", "t_user_ship");
		return "";
	}

	// ---- guild, profile, boards ----

	/// <summary>The player's fleet, or (by guild_id) the other fleet as a visitor sees it: whether the player
	/// may ask to join it, the request made, and the token its request pages check.</summary>
	private object GuildData(Req r)
	{
		bool mine = r.I("guild_id", (int)st.Guild["id"]) != (int)st.OtherGuild["id"];
		var g = mine ? st.Guild : st.OtherGuild;
		var list = mine ? st.GuildMembers : st.OtherGuildMembers;
		var members = list.Select(m =>
		{
			bool me = (int)m["user_id"] == st.UserId;
			var (hp, atk) = me ? st.PartyTotals((int)st.Selects.First(s => (int)s["type"] == 2)["select_id"], st.GvgParties) : (8000 + (int)m["user_id"] % 7 * 500, 4000 + (int)m["user_id"] % 5 * 300);
			return (object)new Dictionary<string, object>(m)
			{
				["name"] = me ? st.User["name"] : m["name"], ["total_hp"] = hp, ["rank_hp"] = RankOf(hp), ["total_attack"] = atk, ["rank_attack"] = RankOf(atk),
				["my_user"] = me ? 1 : 0, ["is_first_support"] = 0, ["is_second_support"] = 0,
			};
		}).ToList();
		var master = list.First(m => (int)m["user_id"] == (int)g["master_id"]);
		var guild = new Dictionary<string, object>(g)
		{
			["member"] = list.Count, ["entry"] = new List<object>(), ["leader_char_id"] = mine ? st.User["leader_char_id"] : master["leader_char_id"], ["leader_char_potential_lv"] = 0,
			["title"] = new Dictionary<string, object> { ["id"] = 1, ["name"] = "Vanguard", ["description"] = "First to the skies.", ["rank"] = 1 },
			["rank_point"] = new Dictionary<string, object> { ["rank_point"] = 300, ["next_rank_point"] = 500, ["next_rank"] = "B", ["prev_rank"] = "D", ["note"] = "" },
			["restExp"] = 800, ["title_count"] = 1, ["role_count"] = 2, ["guild_start_date"] = PlayerState.Fmt(DateTime.Today.AddDays(-30)), ["rate_rank"] = "C",
		};
		return Ok(new Dictionary<string, object>
		{
			["is_disp_rank"] = 1, ["isMaster"] = mine ? 1 : 0, ["isSubMaster"] = 0, ["isMove"] = 0, ["isMyGuild"] = mine ? 1 : 0,
			["canRequest"] = mine ? 0 : 1, ["isJoinRequest"] = !mine && st.JoinRequested ? 1 : 0, ["token"] = GuildToken,
			["guildMaster"] = new Dictionary<string, object> { ["user_id"] = master["user_id"], ["name"] = mine ? st.User["name"] : master["name"] },
			["guild"] = guild, ["members"] = members, ["unReadCount"] = st.GuildBoard.Count.ToString(),
		});
	}

	/// <summary>The token a visitor's join and stop requests carry back (from the fleet's data).</summary>
	private readonly string GuildToken = Guid.NewGuid().ToString("N");

	private Dictionary<string, object> Board(List<Dictionary<string, object>> board)
	{
		var posts = board.OrderByDescending(p => (string)((Dictionary<string, object>)p["board"])["created_at"])
			.ThenByDescending(p => (int)((Dictionary<string, object>)p["board"])["id"]).Cast<object>().ToList();
		var stamps = Enumerable.Range(1, 8).Select(i => (object)new Dictionary<string, object> { ["id"] = i }).ToList();
		// The stamps of the player's posts (on either board), newest first, each once.
		var recent = st.GuildBoard.Concat(st.ProfileBoard).Where(p => (int)((Dictionary<string, object>)p["board"])["type"] == 2 && (int)((Dictionary<string, object>)p["user"])["id"] == st.UserId)
			.OrderByDescending(p => (int)((Dictionary<string, object>)p["board"])["id"]).Select(p => StampOf((string)((Dictionary<string, object>)p["board"])["comment"]))
			.Distinct().Select(i => (object)new Dictionary<string, object> { ["id"] = i }).ToList();
		return new Dictionary<string, object> { ["board"] = posts, ["stamp"] = stamps, ["stampSummary"] = recent, ["userId"] = st.UserId };
	}

	/// <summary>A stamp post's comment is its stamp as "(s:id)", as the client reads it back.</summary>
	private static int StampOf(string comment) => int.Parse(comment.Trim('(', 's', ':', ')'));

	private object AddPost(List<Dictionary<string, object>> board, Req r)
	{
		// The client sends its BoardCommentType (0 text, 1 stamp); a post's type reads 1 text, 2 stamp.
		int type = r.I("type", 0) + 1;
		string text = type == 2 ? "(s:" + r.I("stamp_id") + ")" : r.S("comment").Trim();
		if (text.Length == 0) { return Fail(601, "The comment is empty."); }
		if (text.Length > 140) { return Fail(602, "The comment is too long."); }
		board.Add(st.Post(st.UserId, (string)st.User["name"], (int)st.User["leader_char_id"], text, DateTime.Now, type));
		return Ok(Board(board));
	}

	private object DelPost(List<Dictionary<string, object>> board, int id)
	{
		int removed = board.RemoveAll(p => (int)((Dictionary<string, object>)p["board"])["id"] == id && (bool)p["is_delete"]);
		return removed == 0 ? Fail(603, "No such comment.") : Ok(Board(board));
	}

	private object Profile(Req r)
	{
		int userId = r.I("user_id", st.UserId);
		var member = st.GuildMembers.FirstOrDefault(m => (int)m["user_id"] == userId);
		if (member == null) { return Fail(701, "No such user."); }
		bool me = userId == st.UserId;
		var (hp, atk) = st.PartyTotals((int)st.Selects.First(s => (int)s["type"] == 2)["select_id"], st.GvgParties);
		return Ok(new Dictionary<string, object>
		{
			["guildId"] = st.Guild["id"], ["userTitleId"] = 1, ["userTitleName"] = "Rookie Ace", ["userName"] = me ? st.User["name"] : member["name"],
			["leaderCharId"] = me ? st.User["leader_char_id"] : member["leader_char_id"], ["leaderCharPotentialLv"] = 0, ["guildName"] = st.Guild["name"],
			["userLv"] = me ? st.User["lv"] : 10, ["hp"] = hp, ["atk"] = atk, ["shipNum"] = st.Ships.Count,
			["lvMaxShipNum"] = st.Ships.Count(s => (int)s["lv"] >= 50), ["charNum"] = st.Chars.Count, ["titleNum"] = 1, ["gvgWinNum"] = st.Guild["win_count"],
			["comment"] = me ? st.User["comment"] : "Hello!",
		});
	}

	private object SetProfileText(string key, string value, int max)
	{
		value = (value ?? "").Trim();
		if (key == "name" && value.Length == 0) { return Fail(801, "The name is empty."); }
		if (value.Length > max) { return Fail(802, "The text is too long."); }
		st.User[key] = value;
		st.Touch("t_user");
		return Ok(new Dictionary<string, object> { [key] = value });
	}

	// ---- gacha ----

	private object GachaData(Req r)
	{
		var tabs = new List<object>();
		foreach (var g in master.Rows("m_gacha"))
		{
			int id = Convert.ToInt32(g["gacha_id"]), type = Convert.ToInt32(g["gacha_type"]), price = Convert.ToInt32(g["price"]);
			string label = type == 1 ? "Crystal" : type == 2 ? "Point" : "Ticket";
			var info = new List<object>
			{
				Banner(id, type, 1, price, label),
				Banner(id, type, Convert.ToInt32(g["max_gacha_num"]), price, label),
			};
			tabs.Add(new Dictionary<string, object>
			{
				["id"] = id, ["tab_name"] = label + " Gacha", ["banner_name"] = "GachaPage_TopBanner", ["banner_image_path"] = "banner/gacha_" + id + ".png",
				["gacha_info"] = info, ["char_info"] = master.Rows("m_gacha_draw_table").Take(3).Select(d => (object)new Dictionary<string, object> { ["char_id"] = d["object_id"] }).ToList(),
				["webview_url"] = "gacha/rate?gacha_id=" + id,
			});
		}
		// The featured crew (the master's recommendations): a banner to look at, with no draw of its own.
		tabs.Add(new Dictionary<string, object>
		{
			["tab_name"] = "Featured", ["banner_name"] = "GachaPage_TopBannerRecommend", ["banner_image_path"] = "banner/gacha_recommend.png",
			["char_info"] = master.Rows("m_gacha_recommendation").Select(d => (object)new Dictionary<string, object> { ["char_id"] = d["object_id"] }).ToList(),
		});
		var items = new Dictionary<string, object>
		{
			["item_list"] = st.Items.Select(i => (object)new Dictionary<string, object> { ["item_id"] = i["item_id"], ["count"] = i["count"] }).ToList(),
			["crystal_count"] = st.User["crystal"], ["gacha_point"] = st.User["gacha_p"],
			["ticket"] = master.Rows("m_item").Where(m => Convert.ToInt32(m["type"]) == 3 && st.ItemCount(Convert.ToInt32(m["id"])) > 0)
				.Select(m => (object)new Dictionary<string, object> { ["id"] = m["id"], ["count"] = st.ItemCount(Convert.ToInt32(m["id"])) }).ToList(),
		};
		return Ok(new Dictionary<string, object> { ["data"] = new Dictionary<string, object> { ["Gacha"] = new Dictionary<string, object> { ["Tab"] = tabs }, ["Items"] = items } });
	}

	/// <summary>The bonus sheet: ten cells a sheet, each an item from the master table; a draw stamps the next cell.</summary>
	private object BonusSheet(Req r) => Ok(Sheet(-1));

	/// <summary>The sheet as it stands, the cell <paramref name="got"/> (if any) stamped by the draw just made.</summary>
	private Dictionary<string, object> Sheet(int got)
	{
		var items = master.Rows("m_item");
		var cells = new List<object>();
		var masterCells = new List<object>();
		int stamped = got >= 0 ? got : SheetStamps % 10;
		for (int i = 0; i < 10; i++)
		{
			var item = items[i % items.Count];
			cells.Add(new Dictionary<string, object>
			{
				["object_category"] = 1, ["object_id"] = item["id"], ["get_flag"] = i == got ? 1 : 0, ["is_already"] = i < stamped ? 1 : 0, ["amount"] = 1 + i % 3,
				["nameNum"] = item["name"] + " x" + (1 + i % 3), ["description"] = item["description"],
			});
			masterCells.Add(new Dictionary<string, object> { ["nameNum"] = item["name"] + " x" + (1 + i % 3), ["description"] = item["description"], ["object_category"] = 1, ["object_id"] = item["id"] });
		}
		return new Dictionary<string, object>
		{
			["sheet_name"] = "Bonus Sheet", ["sheet_no"] = SheetStamps / 10 + 1, ["max_sheet_count"] = 10, ["start_at"] = PlayerState.Fmt(DateTime.Today.AddDays(-7)),
			["end_at"] = PlayerState.Fmt(DateTime.Today.AddDays(23)), ["adspace_image_path"] = "banner/gacha/sheet.png", ["sheet_info"] = cells,
			["master"] = new Dictionary<string, object> { ["1"] = masterCells },
		};
	}

	/// <summary>The gacha whose draw a crew island of the treasure route gives.</summary>
	private const int TreasureGachaId = 1;

	/// <summary>The treasure route's islands, walked in a loop a hundred gauge points each: a crew draw, then three master items.</summary>
	private List<Dictionary<string, object>> TreasureIslands()
	{
		var islands = new List<Dictionary<string, object>>
		{
			new Dictionary<string, object> { ["object_category"] = 17, ["object_id"] = TreasureGachaId, ["amount"] = 1, ["island_type"] = 3, ["name"] = "Crew draw", ["nameNum"] = "Crew draw x1" },
		};
		islands.AddRange(master.Rows("m_item").Take(3).Select((item, i) => new Dictionary<string, object>
		{
			["object_category"] = 1, ["object_id"] = item["id"], ["amount"] = 1, ["island_type"] = i % 2 + 1, ["name"] = item["name"], ["nameNum"] = item["name"] + " x1",
		}));
		return islands;
	}

	/// <summary>The treasure route as it stands: where the gauge is.</summary>
	private object TreasureRoute(Req r) => Ok(new Dictionary<string, object>
	{
		["item_list"] = TreasureIslands().Cast<object>().ToList(), ["gauge_value_position"] = TreasureGauge, ["gauge_value_progress"] = 0, ["webview_url"] = "gacha/treasure",
	});

	/// <summary>Walks the route by the points drawn since the last walk: each island passed gives its item, a crew island a draw.</summary>
	private object ExecuteTreasureRoute(Req r)
	{
		if (TreasurePending <= 0) { return Fail(301, "The treasure route has nothing to walk."); }
		var islands = TreasureIslands();
		int from = TreasureGauge, move = TreasurePending;
		var chars = new List<object>();
		var items = new List<object>();
		for (int c = from / 100; c < (from + move) / 100; c++)
		{
			var island = islands[c % islands.Count];
			int category = (int)island["object_category"], id = Convert.ToInt32(island["object_id"]), amount = (int)island["amount"];
			if (category == 17) { chars.Add(DrawResult(DrawChar(id))); continue; }
			st.AddItem(id, amount);
			items.Add(new Dictionary<string, object> { ["object_category"] = category, ["object_id"] = id, ["amount"] = amount });
		}
		TreasureGauge += move;
		TreasurePending = 0;
		st.Touch("t_user_char", "t_user_item");
		var walk = new Dictionary<string, object>
		{
			["item_list"] = islands.Cast<object>().ToList(), ["gauge_value_position"] = from, ["gauge_value_progress"] = move, ["webview_url"] = "gacha/treasure",
		};
		return Ok(new Dictionary<string, object>
		{
			["treasure"] = new Dictionary<string, object> { ["treasureResult"] = walk, ["gachaResultDetail"] = chars, ["itemGetList"] = items },
		});
	}

	/// <summary>A draw button of a gacha's banner: the price of one draw and the most draws it makes at once.</summary>
	private Dictionary<string, object> Banner(int id, int type, int count, int price, string label)
	{
		int have = type == 1 ? (int)(long)st.User["crystal"] : type == 2 ? (int)st.User["gacha_p"] : st.ItemCount(4);
		return new Dictionary<string, object>
		{
			["gacha_id"] = id, ["object_category"] = type == 1 ? 14 : type == 2 ? 12 : 1, ["item_id"] = type == 3 ? 4 : 0, ["api_type"] = type, ["gacha_max_count"] = count,
			["item_have_count"] = have, ["price"] = price, ["item_use_label"] = label + " x" + price + (count > 1 ? " a draw" : ""),
			["button_label"] = (count > 1 ? "Up to " : "") + count + " draw" + (count > 1 ? "s" : ""),
			["confirm_message"] = "Use " + price + " " + label + (count > 1 ? " a draw?" : "?"), ["rest_days"] = 30, ["is_play"] = have < price,
		};
	}

	/// <summary>Draws by the master rank rates and draw table; the price comes out of crystals, gacha points or tickets. Each
	/// draw stamps the bonus sheet's next cell (its item is the player's) and gives each drawn crew member treasure points.</summary>
	private object Draw(Req r, string currency)
	{
		if (!st.GachaTokens.Remove(r.S("token"))) { return Fail(901, "The draw token is not valid."); }
		int gachaId = r.I("gachaId", 3), count = Math.Clamp(r.I("gachaCount", 1), 1, 10);
		var gacha = master.Row("m_gacha", "gacha_id", gachaId);
		if (gacha == null) { return Fail(902, "No such gacha."); }
		int price = Convert.ToInt32(gacha["price"]) * count;
		switch (currency)
		{
			case "crystal":
				if ((long)st.User["crystal"] < price) { return Fail(903, "Not enough crystals."); }
				st.User["crystal"] = (long)st.User["crystal"] - price;
				st.User["crystal_free"] = (int)Math.Min((long)st.User["crystal"], (int)st.User["crystal_free"]);
				break;
			case "gacha_p":
				if ((int)st.User["gacha_p"] < price) { return Fail(903, "Not enough points."); }
				st.User["gacha_p"] = (int)st.User["gacha_p"] - price;
				break;
			default:
				int ticket = r.I("ticketId", 4);
				if (st.ItemCount(ticket) < count) { return Fail(903, "Not enough tickets."); }
				st.AddItem(ticket, -count);
				break;
		}
		var results = new List<object>();
		for (int n = 0; n < count; n++)
		{
			var result = DrawResult(DrawChar(gachaId));
			// A crew member already at the limit is worth twice as much to the treasure route.
			result["treasure_point"] = (bool)result["is_max"] ? 200 : 100;
			TreasurePending += (int)result["treasure_point"];
			results.Add(result);
		}
		var sheet = Sheet(SheetStamps % 10);
		var cell = (Dictionary<string, object>)((List<object>)sheet["sheet_info"])[SheetStamps % 10];
		st.AddItem(Convert.ToInt32(cell["object_id"]), (int)cell["amount"]);
		SheetStamps++;
		st.Touch("t_user", "t_user_char", "t_user_item");
		return Ok(new Dictionary<string, object>
		{
			["gachaThema"] = 1, ["gachaId"] = gachaId, ["token"] = "", ["slotType"] = 1, ["gachaResultDetail"] = results, ["gachaBonus"] = new List<object>(),
			["crystalNum"] = st.User["crystal"], ["bonusSheetResult"] = sheet, ["isTreasureRoute"] = 1,
		});
	}

	/// <summary>A crew member drawn from the gacha's draw table, its rank by the master rank rates.</summary>
	private int DrawChar(int gachaId)
	{
		var detail = master.Row("m_gacha_detail", "gacha_id", gachaId);
		var ranks = master.Rows("m_gacha_draw_rank", "draw_rank_id = $d", ("$d", (long)detail["draw_rank_id"]));
		var table = master.Rows("m_gacha_draw_table", "draw_table_id = $d", ("$d", (long)detail["draw_table_id"]));
		int roll = st.Rng.Next(ranks.Sum(x => Convert.ToInt32(x["rate"]))), rank = 1;
		foreach (var x in ranks) { roll -= Convert.ToInt32(x["rate"]); if (roll < 0) { rank = Convert.ToInt32(x["rank"]); break; } }
		var pool = table.Where(t => Convert.ToInt32(t["rank"]) == rank).ToList();
		if (pool.Count == 0) { pool = table; }
		return Convert.ToInt32(pool[st.Rng.Next(pool.Count)]["object_id"]);
	}

	/// <summary>A new character joins at level 1; a character already owned breaks its limit (rank +1) instead.</summary>
	private Dictionary<string, object> DrawResult(int charId)
	{
		var m = master.Row("m_char", "id", charId);
		var owned = st.FindChar(charId);
		bool isNew = owned == null;
		var d = new Dictionary<string, object>
		{
			["id"] = charId, ["name"] = m["name"], ["description"] = m["description"], ["element"] = m["element"], ["rarity"] = m["rarity"], ["cost"] = m["cost"],
			["emblem"] = 0, ["is_new"] = isNew,
		};
		if (isNew)
		{
			owned = st.NewChar(charId, 1);
			st.Chars.Add(owned);
		}
		else
		{
			var before = new Dictionary<string, object> { ["before_plus"] = owned["plus"], ["before_max_lv"] = 60 + 5 * Math.Min(4, (int)owned["rank"]), ["before_hp"] = owned["hp"], ["before_attack"] = owned["attack"] };
			if ((int)owned["rank"] < Convert.ToInt32(m["limit_break_count"])) { owned["rank"] = (int)owned["rank"] + 1; }
			else { st.User["emblem"] = (int)st.User["emblem"] + 1; d["emblem"] = 1; }
			d["isBreak"] = true;
			d["after_limit_break"] = before;
		}
		d["rank"] = owned["rank"];
		d["lv"] = owned["lv"];
		d["max_lv"] = 60 + 5 * Math.Min(4, (int)owned["rank"]);
		d["plus"] = owned["plus"];
		d["hp"] = owned["hp"];
		d["attack"] = owned["attack"];
		d["is_max"] = (int)owned["rank"] >= Convert.ToInt32(m["limit_break_count"]);
		foreach (string k in new[] { "potential_lv", "quest_skill_lv", "gvg_regular_skill_lv", "gvg_support_skill_lv", "gvg_awakeing_skill_lv" }) { d[k] = owned[k]; }
		d["quest_skill"] = Skill("m_active_skill_quest", m["quest_skill_id"]);
		d["gvg_regular_skill"] = Skill("m_active_skill_guild", m["gvg_regular_skill_id"]);
		d["gvg_support_skill"] = Skill("m_passive_skill_guild", m["gvg_support_skill_id"]);
		var lvRow = master.Rows("m_active_skill_guild_level", "skill_id = $s AND level = $l", ("$s", m["gvg_regular_skill_id"]), ("$l", (long)(int)owned["gvg_regular_skill_lv"])).FirstOrDefault();
		d["gvg_regular_skill_tp"] = lvRow?["tp"] ?? 0;
		d["gvg_regular_skill_max_use_num"] = lvRow?["max_use_num"] ?? 0;
		d["gvg_support_skill_tp"] = 0;
		d["gvg_support_skill_max_use_num"] = 0;
		return d;
	}

	private Dictionary<string, object> Skill(string table, object id)
	{
		var row = master.Row(table, "skill_id", Convert.ToInt64(id));
		if (row == null) { return null; }
		return new Dictionary<string, object> { ["id"] = row["skill_id"], ["name"] = row["name"], ["description"] = row["description"], ["max_lv"] = row.TryGetValue("max_lv", out object mx) ? mx : 1 };
	}
}
