// Stand-in for the game's servers: the web pages the web view opens, plain HTML built from the player's state.
// What the player picks on a page is a link: to another page, or a `unity:` link carrying (base64) the JSON
// message the app's SimpleWebView reads (next_scene, next_next_scene and the ids it parses).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GameServerStandIn;

public partial class GameServer
{
	/// <summary>The crystal packs of the shop: crystals and price. A pack is only had by paying the store.</summary>
	private static readonly (int crystals, string price)[] CrystalPacks = { (60, "120"), (320, "600"), (1100, "2000") };
	private readonly HashSet<int> achievementsReceived = new HashSet<int>();
	private string transferPassword;

	private string Page(string path, Req r)
	{
		Console.WriteLine("page " + path);
		Html page = path switch
		{
			"/mypage" or "/mypage/index" => Html.Titled("My Page").P(st.User["name"] + " Lv " + st.User["lv"]).P("AP " + st.CurrentAp() + "/" + st.User["max_ap"])
				.P("Crystals " + st.User["crystal"] + ", gold " + st.User["gold"]).A("Presents (" + st.Gifts.Count + ")", "/present"),
			"/information" => Information(),
			"/present" or "/present/receive" => Presents(path, r),
			"/item" => Items(),
			"/shop" or "/shop/crystal" or "/shop/buy" => Shop(path, r),
			"/exchange" or "/exchange/do" => Exchange(path, r),
			"/profile" => Profile(),
			"/guild" or "/guild/recruit" => Guild(path),
			"/char/party/doRequest" or "/char/party/stopRequest" => JoinRequest(path, r),
			"/char/list" => CharList(),
			"/char/party" => Parties(),
			"/achievement" or "/achievement/reward" or "/achievement/receive" => Achievements(path, r),
			"/help" => Help(),
			"/setting" => Html.Titled("Settings").Unity("Play the opening movie", new() { ["playOpeningMovie"] = 1 })
				.Unity("Opening movie at start: on", new() { ["setStartMovie"] = 1 }).Unity("Opening movie at start: off", new() { ["setStartMovie"] = 0 })
				.A("Transfer", "/transfer").A("Invite code", "/invite").A("Help", "/help"),
			"/invite" => Html.Titled("Invite code").P("Your invite code: " + InviteCode()).P("A friend who enters it at the start gets a present, and so do you."),
			"/transfer" or "/transfer/issue" or "/transfer/device" or "/transfer/multiDevice" => Transfer(path),
			"/maintenance" => Html.Titled("Maintenance").P("The servers are under maintenance.").Unity("Title", new() { ["next_scene"] = "Top" }),
			"/error" => Html.Titled("Error").P("Something went wrong. Please go back to My Page."),
			"/gvg" or "/gvgready" or "/totalWar" or "/tutorial/gvg" => GuildBattle(path),
			// The tutorial's dock and guild battle end here; going on asks for its next step (a "tutorial/" path).
			"/dock/finishTutorial" or "/tutorial/gvgEnd" => Html.Titled("Tutorial").P(path == "/tutorial/gvgEnd" ? "The guild battle's lesson is over." : "The dock's lesson is over.")
				.Unity("Next", new() { ["next_scene"] = "tutorial/tutorial_start" }),
			"/dock" or "/dock/index" or "/dock/connect" => Dock(r),
			"/dock/partsCategory" => DockParts(),
			"/mission/index" => MissionTop(),
			"/mission/normal_mission" => MissionList(r.I("space_id", 1)),
			"/mission/stage" => StagePage(r.I("space_id", 1), r.I("mission_id")),
			"/mission/party" or "/mission/connect" or "/quest/connect" => Sortie(path, r),
			"/eventMission" => LimitMissions(),
			"/mission/raidboss" => RaidBosses(),
			"/gacha/rate" => GachaRates(r.I("gacha_id", 1)),
			"/gacha/treasure" => TreasurePage(),
			"/mission/rankingWeekly" => RankingWeekly(r),
			_ => Html.Titled(path.Trim('/').Length == 0 ? "top" : path.Trim('/').Replace('/', ' ')).P(st.User["name"] + " Lv " + st.User["lv"]),
		};
		return page.Unity("My Page", new() { ["next_scene"] = "mypage/index" }).ToString();
	}

	/// <summary>A gacha's crew rates: each rank's rate and the crew it draws from.</summary>
	private Html GachaRates(int gachaId)
	{
		var detail = master.Row("m_gacha_detail", "gacha_id", gachaId);
		var page = Html.Titled("Crew rates");
		if (detail == null) { return page.P("No such gacha."); }
		var ranks = master.Rows("m_gacha_draw_rank", "draw_rank_id = $d", ("$d", (long)detail["draw_rank_id"]));
		var table = master.Rows("m_gacha_draw_table", "draw_table_id = $d", ("$d", (long)detail["draw_table_id"]));
		int total = ranks.Sum(x => Convert.ToInt32(x["rate"]));
		foreach (var x in ranks)
		{
			var crew = table.Where(t => Convert.ToInt64(t["rank"]) == Convert.ToInt64(x["rank"])).Select(t => master.Row("m_char", "id", Convert.ToInt32(t["object_id"]))?["name"]);
			page.P("Rank " + x["rank"] + ": " + (100 * Convert.ToInt32(x["rate"]) / Math.Max(1, total)) + "% (" + string.Join(", ", crew) + ")");
		}
		return page;
	}

	/// <summary>The treasure route: where its gauge stands, the points drawn it has yet to walk, and its islands.</summary>
	private Html TreasurePage()
	{
		var page = Html.Titled("Treasure route").P("Gauge " + TreasureGauge + ", next island in " + (100 - TreasureGauge % 100) + " points")
			.P("Points drawn, to walk: " + TreasurePending);
		var islands = TreasureIslands();
		for (int i = 0; i < islands.Count; i++) { page.P("Island " + (i + 1) + ": " + islands[i]["nameNum"]); }
		return page;
	}

	private Html Information()
	{
		var page = Html.Titled("Information");
		foreach (var c in master.Rows("m_campaign_mission")) { page.P(c["name"] + ": until " + c["end_at"]); }
		return page.P(st.Gifts.Count + " presents are waiting in the present box.").A("Presents", "/present");
	}

	/// <summary>The present box; /present/receive?id=N moves that gift into the items.</summary>
	private Html Presents(string path, Req r)
	{
		var page = Html.Titled("Presents");
		var gift = path == "/present/receive" ? st.Gifts.FirstOrDefault(g => (int)g["id"] == r.I("id")) : null;
		if (gift != null)
		{
			st.Gifts.Remove(gift);
			st.AddItem((int)gift["item_id"], (int)gift["count"]);
			page.P("Received " + gift["name"] + " x" + gift["count"] + ".");
		}
		foreach (var g in st.Gifts) { page.A("Receive " + g["name"] + " x" + g["count"] + " (" + g["description"] + ")", "/present/receive?id=" + g["id"]); }
		if (st.Gifts.Count == 0) { page.P("The present box is empty."); }
		return page.A("Items", "/item");
	}

	private Html Items()
	{
		var page = Html.Titled("Items");
		foreach (var i in st.Items.Where(i => (int)i["count"] > 0)) { page.P(master.Row("m_item", "id", (int)i["item_id"])?["name"] + " x" + i["count"]); }
		// Potential items (type 5) are used on a character, which the app picks.
		if (st.Items.Any(i => (int)i["count"] > 0 && Convert.ToInt32(master.Row("m_item", "id", (int)i["item_id"])?["type"] ?? 0) == 5))
		{
			page.Unity("Use a potential item", new() { ["usePotentialUpItem"] = 1 });
		}
		return page.A("Presents", "/present").A("Shop", "/shop");
	}

	/// <summary>Crystal packs are sold by the store's billing: no payment reaches this server, so nothing is bought.</summary>
	private Html Shop(string path, Req r)
	{
		var page = Html.Titled(path == "/shop/crystal" ? "Crystals" : "Shop").P("Crystals: " + st.User["crystal"]);
		if (path == "/shop/buy") { page.P("No payment was received for this pack: nothing was bought."); }
		for (int i = 0; i < CrystalPacks.Length; i++) { page.A("Buy " + CrystalPacks[i].crystals + " crystals (price " + CrystalPacks[i].price + ")", "/shop/buy?id=" + i); }
		return page.A("Exchange", "/exchange");
	}

	/// <summary>Items for emblems: an item costs its type in emblems.</summary>
	private Html Exchange(string path, Req r)
	{
		var page = Html.Titled("Exchange");
		var item = path == "/exchange/do" ? master.Row("m_item", "id", r.I("item_id")) : null;
		if (item != null)
		{
			int cost = Convert.ToInt32(item["type"]);
			if ((int)st.User["emblem"] < cost) { page.P("Not enough emblems for " + item["name"] + "."); }
			else
			{
				st.User["emblem"] = (int)st.User["emblem"] - cost;
				st.AddItem(Convert.ToInt32(item["id"]), 1);
				st.Touch("t_user");
				page.P("Exchanged for " + item["name"] + " x1.");
			}
		}
		page.P("Emblems: " + st.User["emblem"]);
		foreach (var m in master.Rows("m_item")) { page.A(m["name"] + " for " + m["type"] + " emblems", "/exchange/do?item_id=" + m["id"]); }
		return page;
	}

	private Html Profile()
	{
		string user = st.UserId.ToString();
		return Html.Titled("Profile").P(st.User["name"] + " Lv " + st.User["lv"]).P(st.User["comment"]?.ToString())
			.P("Leader: " + master.Row("m_char", "id", (int)st.User["leader_char_id"])?["name"])
			.Unity("Profile", new() { ["next_scene"] = "profile/index", ["user_id"] = user })
			.Unity("Board", new() { ["next_scene"] = "profile/board", ["board_type"] = "1", ["user_id"] = user })
			.Unity("Show ship", new() { ["next_scene"] = "Communication", ["next_next_scene"] = "ShowShip", ["user_id"] = user });
	}

	private Html Guild(string path)
	{
		var page = Html.Titled(path == "/guild/recruit" ? "Recruit" : "Guild")
			.P(st.Guild["name"] + " Lv " + st.Guild["lv"] + ", members " + st.GuildMembers.Count + "/" + st.Guild["max_member"]);
		if (path == "/guild/recruit")
		{
			return page.P((int)st.Guild["auto_join"] == 1 ? "Recruiting: anyone may join." : "Recruiting: by request.").P(st.Guild["comment"]?.ToString())
				.P("Fleets recruiting:").Unity((string)st.OtherGuild["name"], new() { ["next_scene"] = "guild/index", ["guild_id"] = st.OtherGuild["id"].ToString() })
				.A("Guild", "/guild");
		}
		foreach (var m in st.GuildMembers) { page.P(m["name"] + ((int)m["user_id"] == (int)st.Guild["master_id"] ? " (master)" : "")); }
		return page.Unity("Fleet", new() { ["next_scene"] = "guild/index", ["guild_id"] = st.Guild["id"].ToString() })
			.Unity("Guild board", new() { ["next_scene"] = "guild/board", ["board_type"] = "0" }).A("Recruit", "/guild/recruit");
	}

	/// <summary>A visitor's request to join the other fleet (by the token of its data), or its withdrawal; back to its page.</summary>
	private Html JoinRequest(string path, Req r)
	{
		string name = (string)st.OtherGuild["name"];
		if (r.I("guild_id") != (int)st.OtherGuild["id"] || r.S("token") != GuildToken) { return Html.Titled("Error").P("The request is no longer valid."); }
		st.JoinRequested = path.EndsWith("doRequest");
		return Html.Titled(name).P(st.JoinRequested ? "Your request to join " + name + " was sent." : "Your request to join " + name + " was withdrawn.")
			.Unity("Fleet", new() { ["next_scene"] = "guild/index", ["guild_id"] = st.OtherGuild["id"].ToString() });
	}

	private Html CharList()
	{
		var page = Html.Titled("Characters");
		foreach (var c in st.Chars)
		{
			page.P(master.Row("m_char", "id", (int)c["char_id"])?["name"] + " Lv " + c["lv"] + ", HP " + c["hp"] + ", attack " + c["attack"]);
			page.Unity("Build up " + master.Row("m_char", "id", (int)c["char_id"])?["name"], new() { ["next_scene"] = "buildup/index", ["char_id"] = c["char_id"].ToString() });
		}
		return page.Unity("Crew", new() { ["next_scene"] = "char/index" });
	}

	private Html Parties()
	{
		var page = Html.Titled("Parties");
		foreach (var s in st.Ships) { page.P(PartyLine(s)); }
		return page.Unity("Formation", new() { ["next_scene"] = "char/selectShip" }).Unity("GvG party", new() { ["next_scene"] = "char/partyGvg" });
	}

	private string PartyLine(Dictionary<string, object> ship)
	{
		int id = (int)ship["ship_id"];
		var crew = st.Parties.Where(p => (int)p["party_id"] == id).Select(p => master.Row("m_char", "id", (int)p["char_id"])?["name"]);
		return master.Row("m_ship", "id", id)?["name"] + " Lv " + ship["lv"] + ": " + string.Join(", ", crew);
	}

	/// <summary>Achievements count cleared stages; a reached one's reward goes to the present box once.</summary>
	private Html Achievements(string path, Req r)
	{
		int cleared = stageClears.Count(kv => kv.Value > 0);
		var reached = master.Rows("m_achievement").Where(a => cleared >= Convert.ToInt32(a["achievement_sum"])).ToList();
		var page = Html.Titled(path == "/achievement" ? "Achievements" : "Rewards");
		var take = path == "/achievement/receive" ? reached.FirstOrDefault(a => Convert.ToInt32(a["id"]) == r.I("id")) : null;
		if (take != null && achievementsReceived.Add(r.I("id")))
		{
			st.Gifts.Add(st.Gift(Convert.ToInt32(take["item_id"]), Convert.ToInt32(take["item_sum"]), "Achievement: " + take["achievement_name"]));
			page.P("The reward of " + take["achievement_name"] + " was sent to the present box.");
		}
		if (path == "/achievement")
		{
			foreach (var a in master.Rows("m_achievement")) { page.P(a["achievement_name"] + ": " + a["achievement_about"] + " " + Math.Min(cleared, Convert.ToInt32(a["achievement_sum"])) + "/" + a["achievement_sum"]); }
			return page.A("Rewards", "/achievement/reward");
		}
		foreach (var a in reached.Where(a => !achievementsReceived.Contains(Convert.ToInt32(a["id"]))))
		{
			page.A("Receive " + master.Row("m_item", "id", Convert.ToInt32(a["item_id"]))?["name"] + " x" + a["item_sum"] + " (" + a["achievement_name"] + ")", "/achievement/receive?id=" + a["id"]);
		}
		return page.A("Presents", "/present").A("Achievements", "/achievement");
	}

	private Html Help()
	{
		var page = Html.Titled("Help").P("Missions spend AP; AP recovers one every three minutes.");
		foreach (var a in master.Rows("m_mission_airspace")) { page.P(a["name"] + ": " + a["description"]); }
		foreach (var i in master.Rows("m_item")) { page.P(i["description"]?.ToString()); }
		return page.A("Information", "/information");
	}

	private string InviteCode() { return "INV" + (st.UserId * 7919 % 1000003).ToString("D7"); }

	/// <summary>Moving the account to another device: its transfer ID and a password issued here.</summary>
	private Html Transfer(string path)
	{
		if (path == "/transfer/issue") { transferPassword = Hex("transfer" + DateTime.Now.Ticks).Substring(0, 8); }
		var page = Html.Titled(path == "/transfer/device" ? "Switch device" : path == "/transfer/multiDevice" ? "Devices" : "Transfer").P("Transfer ID: " + st.UserId);
		page.P(transferPassword == null ? "No password has been issued." : "Password: " + transferPassword);
		if (path == "/transfer/device") { page.P("On the new device, enter the transfer ID and password from the title screen's menu."); }
		return page.A("Issue a password", "/transfer/issue").A("Switch device", "/transfer/device");
	}

	/// <summary>The guild battle (also the total war and the tutorial's): joining sends the app to GuildBattle.</summary>
	private Html GuildBattle(string path)
	{
		// The standing first: a battle that ended since the last look is recorded in the guild's counts.
		var standing = GvgStanding();
		var page = Html.Titled(path == "/totalWar" ? "Total war" : "Guild battle")
			.P(st.Guild["name"] + ": " + st.Guild["win_count"] + " wins, " + st.Guild["lose_count"] + " losses");
		foreach (var s in st.Ships) { page.P(PartyLine(s)); }
		foreach (string line in standing) { page.P(line); }
		return page.Unity("Join the battle", new() { ["next_scene"] = "Communication", ["next_next_scene"] = "GuildBattle", ["tutorial_type"] = path == "/tutorial/gvg" ? "1" : "0" })
			.Unity("GvG party", new() { ["next_scene"] = "char/partyGvg" });
	}

	private Html Dock(Req r)
	{
		int selected = (int)st.Selects.First(s => (int)s["type"] == 2)["select_id"];
		var ship = st.Ships.First(s => (int)s["ship_id"] == selected);
		return Html.Titled("Dock").P("In the dock: " + master.Row("m_ship", "id", selected)?["name"] + " Lv " + ship["lv"])
			.Unity("Dock", new() { ["next_scene"] = "Communication", ["next_next_scene"] = "DockScene", ["tutorial_type"] = r.S("tutorial_type", "0") })
			.Unity("Show ship", new() { ["next_scene"] = "Communication", ["next_next_scene"] = "ShowShip", ["user_id"] = st.UserId.ToString() })
			.Unity("Dock top", new() { ["next_scene"] = "dock/index" }).A("Parts", "/dock/partsCategory");
	}

	private Html DockParts()
	{
		var page = Html.Titled("Parts");
		foreach (var p in st.PartsSets) { page.P(master.Row("m_ship", "id", (int)p["ship_id"])?["name"] + ": " + master.Row("m_parts", "id", (int)p["m_parts_id"])?["name"]); }
		return page.A("Dock", "/dock");
	}

	// ---- missions: airspace, mission, stage, party, sortie ----

	private Html MissionTop()
	{
		var page = Html.Titled("Missions").P("AP " + st.CurrentAp() + "/" + st.User["max_ap"]);
		foreach (var a in master.Rows("m_mission_airspace")) { page.A(a["name"]?.ToString(), "/mission/normal_mission?space_id=" + a["id"]); }
		return page.Unity("World map", new() { ["next_scene"] = "mission/airspace" }).A("Limit missions", "/eventMission").A("Raid bosses", "/mission/raidboss")
			.Unity("Special lesson" + (lessonsTaken > 0 ? " (taken)" : ""), new() { ["next_scene"] = "mission/trial" });
	}

	private Html MissionList(int spaceId)
	{
		var page = Html.Titled(master.Row("m_mission_airspace", "id", spaceId)?["name"]?.ToString() ?? "Missions");
		foreach (var m in master.Rows("m_mission", "space_id = $s", ("$s", (long)spaceId)))
		{
			var stages = master.Rows("m_mission_stage", "mission_id = $m", ("$m", m["id"]));
			page.A(m["name"] + " (cleared " + stages.Count(s => StageCleared(Convert.ToInt32(s["id"]))) + "/" + stages.Count + ")", "/mission/stage?space_id=" + spaceId + "&mission_id=" + m["id"]);
		}
		return page.Unity("Map", new() { ["next_scene"] = "mission/normal_mission", ["space_id"] = spaceId.ToString() }).A("Missions", "/mission/index?method=1");
	}

	private Html StagePage(int spaceId, int missionId)
	{
		var mission = master.Row("m_mission", "id", missionId);
		var page = Html.Titled(mission?["name"]?.ToString() ?? "Stages").P(mission?["description"]?.ToString()).P("AP " + st.CurrentAp() + "/" + st.User["max_ap"]);
		foreach (var s in master.Rows("m_mission_stage", "mission_id = $m", ("$m", (long)missionId)))
		{
			int id = Convert.ToInt32(s["id"]), unlock = Convert.ToInt32(s["unlock_id"]);
			string line = s["name"] + " (AP " + s["use_ap"] + (StageCleared(id) ? ", cleared" : "") + ")";
			if (unlock == 0 || StageCleared(unlock)) { page.A(line, "/mission/party?space_id=" + spaceId + "&mission_id=" + missionId + "&stage_id=" + id); }
			else { page.P(line + ": locked"); }
		}
		return page.Unity("Mission list", new() { ["next_scene"] = "mission/stage", ["space_id"] = spaceId.ToString(), ["mission_id"] = missionId.ToString() })
			.A("Missions", "/mission/normal_mission?space_id=" + spaceId);
	}

	/// <summary>
	/// /mission/party picks a party for a stage; /mission/connect (and the tutorial's /quest/connect, whose area is
	/// the stage) confirms it: its sortie sends the app to Communication, then MissionBattle, with the ids.
	/// A party that is not one of the player's ships is picked again on the page.
	/// </summary>
	private Html Sortie(string path, Req r)
	{
		int stageId = path == "/quest/connect" ? r.I("area_id") : r.I("stage_id");
		var stage = master.Row("m_mission_stage", "id", stageId);
		if (stage == null) { return Html.Titled("Sortie").P("No such stage."); }
		// The app's sortie sends an empty user_boss_id for a stage with no raid boss.
		string boss = r.S("user_boss_id") is { Length: > 0 } b ? b : "-1", tutorial = r.S("tutorial_type", "0");
		string ids = "space_id=" + stage["space_id"] + "&mission_id=" + stage["mission_id"] + "&stage_id=" + stageId;
		int useAp = Convert.ToInt32(stage["use_ap"]);
		var page = Html.Titled(stage["name"] + (boss != "-1" ? ": raid boss" : "")).P("AP " + st.CurrentAp() + "/" + st.User["max_ap"] + ", this stage takes " + useAp);
		var ship = path == "/mission/party" ? null : st.Ships.FirstOrDefault(s => (int)s["ship_id"] == r.I("party_id"));
		if (ship == null)
		{
			foreach (var s in st.Ships)
			{
				page.P(PartyLine(s)).A("Choose " + master.Row("m_ship", "id", (int)s["ship_id"])?["name"], "/mission/connect?" + ids + "&party_id=" + s["ship_id"] + "&tutorial_type=" + tutorial + "&user_boss_id=" + boss);
			}
			return page.Unity("Party select", new() { ["next_scene"] = "mission/party", ["space_id"] = stage["space_id"].ToString(), ["mission_id"] = stage["mission_id"].ToString(), ["stage_id"] = stageId.ToString(), ["user_boss_id"] = boss })
				.A("Stages", "/mission/stage?space_id=" + stage["space_id"] + "&mission_id=" + stage["mission_id"]);
		}
		page.P("Party: " + PartyLine(ship));
		if (tutorial == "0" && st.CurrentAp() < useAp) { return page.P("Not enough AP.").A("Items", "/item"); }
		var condition = EntryCondition(Convert.ToInt32(stage["mission_id"]));
		if (!condition.met((int)ship["ship_id"])) { return page.P("This party does not meet the mission's condition: " + condition.text + "."); }
		return page.Unity("Sortie", new()
		{
			["next_scene"] = "Communication", ["next_next_scene"] = "MissionBattle", ["space_id"] = stage["space_id"].ToString(), ["mission_id"] = stage["mission_id"].ToString(),
			["stage_id"] = stageId.ToString(), ["party_id"] = ship["ship_id"].ToString(), ["tutorial_type"] = tutorial, ["user_boss_id"] = boss,
		}).A("Change party", "/mission/party?" + ids + "&user_boss_id=" + boss);
	}

	/// <summary>The limit missions: the campaigns under way and their stages.</summary>
	private Html LimitMissions()
	{
		var page = Html.Titled("Limit missions");
		string now = PlayerState.Fmt(DateTime.Now);
		foreach (var c in master.Rows("m_campaign_mission").Where(c => string.CompareOrdinal((string)c["start_at"], now) <= 0 && string.CompareOrdinal(now, (string)c["end_at"]) <= 0))
		{
			page.P(c["name"] + ": until " + c["end_at"]);
			foreach (var cs in master.Rows("m_campaign_mission_stage", "campaign_id = $c", ("$c", c["id"])))
			{
				var s = master.Row("m_mission_stage", "id", Convert.ToInt32(cs["stage_id"]));
				if (s != null) { page.A(s["name"] + " (experience x" + cs["exp_rate"] + ")", "/mission/party?space_id=" + s["space_id"] + "&mission_id=" + s["mission_id"] + "&stage_id=" + s["id"]); }
			}
		}
		return page.Unity("Limit mission list", new() { ["next_scene"] = "mission/sp_mission" }).A("Missions", "/mission/index?method=1");
	}

	/// <summary>A stage's weekly ranking (the one player's best score on it); its link goes back to the mission's stages in the app.</summary>
	private Html RankingWeekly(Req r)
	{
		int id = r.I("stage_id");
		var stage = master.Row("m_mission_stage", "id", id);
		if (stage == null) { return Html.Titled("Weekly ranking").P("No such stage."); }
		return Html.Titled("Weekly ranking: " + stage["name"])
			.P(stageHighScores.TryGetValue(id, out int score) ? "1. " + st.User["name"] + ": " + score : "No score on this stage this week yet.")
			.Unity("Back to the stages", new() { ["next_scene"] = "mission/stage", ["space_id"] = stage["space_id"].ToString(), ["mission_id"] = stage["mission_id"].ToString() });
	}

	/// <summary>The raid bosses: one on each stage of a mighty boss, numbered in stage order; fought with its user_boss_id.</summary>
	private Html RaidBosses()
	{
		var page = Html.Titled("Raid bosses");
		int n = 0;
		foreach (var s in master.Rows("m_mission_stage").Where(s => Convert.ToInt32(s["mighty_boss_flag"]) == 1))
		{
			n++;
			page.P("HP " + (RaidBossHp(s, n) - raidDamage.GetValueOrDefault(n)) + "/" + RaidBossHp(s, n));
			page.A("Raid boss of " + s["name"] + " (AP " + s["use_ap"] + ")", "/mission/party?space_id=" + s["space_id"] + "&mission_id=" + s["mission_id"] + "&stage_id=" + s["id"] + "&user_boss_id=" + n);
		}
		return page.A("Missions", "/mission/index?method=1");
	}

	/// <summary>A page: a title, paragraphs and links, each on its own line.</summary>
	private class Html
	{
		private readonly StringBuilder body = new StringBuilder();
		private string title;

		public static Html Titled(string title) { var h = new Html { title = title }; h.body.Append("<h1>").Append(Enc(title)).Append("</h1>"); return h; }

		public Html P(string text) { if (!string.IsNullOrEmpty(text)) { body.Append("<p>").Append(Enc(text)).Append("</p>"); } return this; }

		public Html A(string text, string href) { body.Append("<p><a href=\"").Append(Enc(href)).Append("\">").Append(Enc(text)).Append("</a></p>"); return this; }

		/// <summary>A link that calls the app: `unity:` and the base64 of the message's JSON.</summary>
		public Html Unity(string text, Dictionary<string, object> message) { return A(text, "unity:" + Convert.ToBase64String(Encoding.UTF8.GetBytes(Serialize(message)))); }

		public override string ToString()
		{
			return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + Enc(title) + "</title></head><body>" + body + "</body></html>";
		}

		private static string Enc(string s) { return System.Net.WebUtility.HtmlEncode(s ?? ""); }
	}
}
