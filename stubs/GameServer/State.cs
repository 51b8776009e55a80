// Stand-in for the game's servers: the one player's state, seeded at start from the master database.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn;

public class PlayerState
{
	public readonly object Lock = new object();
	public readonly MasterDb Master;
	public readonly Random Rng = new Random(7);

	public int UserId = 1001;
	public bool TermsAgreed;
	/// <summary>The seeded player is past the tutorial; a new player has not started it.</summary>
	public bool TutorialDone;
	/// <summary>The tutorial's step the player is on, and whether the next ask for it is a launch's first.</summary>
	public int TutorialStep;
	public bool TutorialResume = true;
	public string TermsVersion = "3";
	public Dictionary<string, object> User;
	public List<Dictionary<string, object>> Chars = new List<Dictionary<string, object>>();
	public List<Dictionary<string, object>> Ships = new List<Dictionary<string, object>>();
	public List<Dictionary<string, object>> Parties = new List<Dictionary<string, object>>();
	public List<Dictionary<string, object>> PartsSets = new List<Dictionary<string, object>>();
	public List<Dictionary<string, object>> GvgParties = new List<Dictionary<string, object>>();
	public List<Dictionary<string, object>> Items = new List<Dictionary<string, object>>();
	public List<Dictionary<string, object>> QuestStages = new List<Dictionary<string, object>>();
	public List<Dictionary<string, object>> QuestAreas = new List<Dictionary<string, object>>();
	public List<Dictionary<string, object>> ShipPlans = new List<Dictionary<string, object>>();
	public List<Dictionary<string, object>> Selects = new List<Dictionary<string, object>>();
	public Dictionary<string, object> Visited = new Dictionary<string, object>();
	public List<Dictionary<string, object>> Gifts = new List<Dictionary<string, object>>();
	public List<Dictionary<string, object>> GuildBoard = new List<Dictionary<string, object>>();
	public List<Dictionary<string, object>> ProfileBoard = new List<Dictionary<string, object>>();
	public List<Dictionary<string, object>> GuildMembers = new List<Dictionary<string, object>>();
	public Dictionary<string, object> Guild;
	/// <summary>Another fleet, recruiting by request; the player may ask to join it (JoinRequested).</summary>
	public Dictionary<string, object> OtherGuild;
	public List<Dictionary<string, object>> OtherGuildMembers = new List<Dictionary<string, object>>();
	public bool JoinRequested;
	public Dictionary<string, DateTime> TableUpdated = new Dictionary<string, DateTime>();
	public HashSet<string> GachaTokens = new HashSet<string>();
	public Dictionary<string, object> CurrentMission;
	public int Ap;
	public DateTime ApAt = DateTime.Now;
	public int LoginDays;
	public DateTime LastLoginBonus = DateTime.MinValue;
	/// <summary>The running campaign: its reward waits in the present box until received, and My Page tells of it meanwhile.</summary>
	public const string Campaign = "Campaign reward";
	private int nextId = 1;

	public int NextId() { return nextId++; }

	public PlayerState(MasterDb master, bool newPlayer = false)
	{
		Master = master;
		TutorialDone = !newPlayer;
		int startLv = newPlayer ? 1 : 12;
		DateTime now = DateTime.Now;
		User = new Dictionary<string, object>
		{
			["user_id"] = UserId, ["name"] = "Captain", ["lv"] = startLv, ["exp"] = 0, ["cp"] = 5000L, ["gold"] = 30000L,
			["gacha_p"] = 1000, ["emblem"] = 5, ["crystal"] = 300L, ["crystal_charge"] = 0, ["crystal_free"] = 300,
			["max_ap"] = 0, ["max_friend"] = 30, ["cost"] = 0, ["max_parts_count"] = 50, ["same_parts_make_count"] = 3,
			["leader_char_id"] = 101, ["last_login"] = Fmt(now), ["comment"] = "Glad to fly with you.", ["trophy_id"] = 1, ["is_adult"] = 1,
		};
		var lvRow = master.Row("m_user_lv", "lv", startLv);
		User["exp"] = Convert.ToInt32(lvRow["total_exp"]);
		User["max_ap"] = Convert.ToInt32(lvRow["max_ap"]);
		User["cost"] = Convert.ToInt32(lvRow["max_cost"]);
		// The seeded player has flown today: 10 AP left, enough for one sortie and too little for a second.
		Ap = newPlayer ? (int)User["max_ap"] : 10;

		var mchars = master.Rows("m_char");
		for (int i = 0; i < 8 && i < mchars.Count; i++)
		{
			Chars.Add(NewChar(Convert.ToInt32(mchars[i]["id"]), 5 + i * 3));
		}
		// One character has been limit-broken once, so its potential can be raised.
		Chars[5]["rank"] = 1;
		int shipNo = 0;
		// A new player has the starter airship alone (the dock's lesson names it: ship000).
		foreach (var ship in master.Rows("m_ship").Where(s => newPlayer == ((string)s["code"] == "ship000")).Take(3))
		{
			int shipId = Convert.ToInt32(ship["id"]);
			Ships.Add(new Dictionary<string, object> { ["ship_id"] = shipId, ["lv"] = 5 + shipNo * 4, ["hp_correction"] = 10, ["attack_correction"] = 10 });
			// Ship ids double as party ids: two crew members on each ship.
			for (int pos = 1; pos <= 2; pos++)
			{
				int c = shipNo * 2 + pos - 1;
				if (c < Chars.Count)
				{
					Parties.Add(Party(shipId, (int)Chars[c]["char_id"], 1, pos));
					GvgParties.Add(Party(shipId, (int)Chars[c]["char_id"], 1, pos));
				}
			}
			PartsSets.Add(new Dictionary<string, object> { ["ship_id"] = shipId, ["m_parts_id"] = shipNo + 1, ["place"] = 1, ["position"] = 1 });
			shipNo++;
		}
		foreach (var item in master.Rows("m_item"))
		{
			int id = Convert.ToInt32(item["id"]);
			Items.Add(new Dictionary<string, object> { ["item_id"] = id, ["count"] = 3 + id * 2 });
		}
		foreach (var stage in master.Rows("m_quest_stage"))
		{
			int id = Convert.ToInt32(stage["id"]);
			QuestStages.Add(new Dictionary<string, object> { ["stage_id"] = id, ["is_cleared"] = id == 1 ? 1 : 0, ["is_play"] = 1, ["plan_complete"] = 0 });
		}
		foreach (var area in master.Rows("m_quest_area"))
		{
			QuestAreas.Add(new Dictionary<string, object> { ["area_id"] = Convert.ToInt32(area["id"]), ["cleared_count"] = 0, ["high_score"] = 0, ["is_play"] = 1 });
		}
		ShipPlans.Add(new Dictionary<string, object> { ["plan_id"] = 1, ["piece_no"] = 1, ["count"] = 1 });
		ShipPlans.Add(new Dictionary<string, object> { ["plan_id"] = 1, ["piece_no"] = 2, ["count"] = 2 });
		Selects.Add(new Dictionary<string, object> { ["type"] = 1, ["select_id"] = 1 });
		Selects.Add(new Dictionary<string, object> { ["type"] = 2, ["select_id"] = (int)Ships[0]["ship_id"] });
		foreach (string key in new[] { "is_mission", "is_buildup", "is_compose", "is_parts", "is_make", "is_role", "is_achievement", "is_trophy", "is_gvgready" })
		{
			Visited[key] = 1;
		}
		Gifts.Add(Gift(1, 3, "Login reward"));
		Gifts.Add(Gift(4, 1, Campaign));
		Gifts.Add(Gift(7, 2, "Maintenance apology"));
		Guild = new Dictionary<string, object>
		{
			["id"] = 501, ["name"] = "Iron Lancers", ["lv"] = 4, ["exp"] = 1200, ["point"] = 300, ["master_id"] = UserId, ["sub_master_id"] = 1002,
			["max_member"] = 20, ["guildRank"] = 3, ["auto_join"] = 1, ["king_hp"] = 50000, ["win_count"] = 7, ["lose_count"] = 3,
			["max_gp"] = "120", ["wins"] = 2, ["comment"] = "Weekly battles on weekends.", ["max_support_num"] = 2,
		};
		OtherGuild = new Dictionary<string, object>
		{
			["id"] = 502, ["name"] = "Sky Wardens", ["lv"] = 2, ["exp"] = 300, ["point"] = 100, ["master_id"] = 2001, ["sub_master_id"] = 0,
			["max_member"] = 20, ["guildRank"] = 1, ["auto_join"] = 0, ["king_hp"] = 30000, ["win_count"] = 2, ["lose_count"] = 4,
			["max_gp"] = "60", ["wins"] = 0, ["comment"] = "Newcomers welcome.", ["max_support_num"] = 2,
		};
		OtherGuildMembers.Add(Member(2001, "Skipper", 104));
		OtherGuildMembers.Add(Member(2002, "Lookout", 106));
		GuildMembers.Add(Member(UserId, "Captain", 101));
		GuildMembers.Add(Member(1002, "Navigator", 103));
		GuildMembers.Add(Member(1003, "Gunner", 105));
		GuildBoard.Add(Post(1002, "Navigator", 103, "Battle tonight, be ready.", now.AddHours(-3)));
		GuildBoard.Add(Post(1003, "Gunner", 105, "Ship upgraded!", now.AddHours(-1)));
		ProfileBoard.Add(Post(1002, "Navigator", 103, "Nice airship.", now.AddHours(-5)));
		ProfileBoard.Add(Post(1003, "Gunner", 105, "Thanks for the support.", now.AddHours(-2)));
	}

	public static string Fmt(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss"); }

	public Dictionary<string, object> NewChar(int charId, int lv)
	{
		var c = new Dictionary<string, object>
		{
			["char_id"] = charId, ["rank"] = 0, ["plus"] = 0, ["lv"] = lv, ["quest_skill_lv"] = 1, ["gvg_regular_skill_lv"] = 1,
			["gvg_support_skill_lv"] = 1, ["gvg_awakeing_skill_lv"] = 1, ["potential_lv"] = 0, ["potential_exp"] = 0, ["favorite"] = 0,
			["potential_rate_atk"] = 0, ["potential_rate_hp"] = 0, ["potential_fixed_atk"] = 0, ["potential_fixed_hp"] = 0,
		};
		var m = Master.Row("m_char", "id", charId);
		foreach (string k in new[] { "gvg_awakeing_skill_id", "potential_id_1", "potential_id_2", "potential_id_3", "potential_id_4" })
		{
			c[k] = Convert.ToInt32(m[k]);
		}
		c["lv"] = Math.Min(lv, MaxLv(c));
		c["base_hp"] = Convert.ToInt32(m["min_hp"]);
		c["base_atk"] = Convert.ToInt32(m["min_attack"]);
		SetStats(c);
		return c;
	}

	/// <summary>A character's level cap: its rarity's (ten a rarity, at least 20), five more for each limit break up to four, as the client's NowMaxLv.</summary>
	public int MaxLv(Dictionary<string, object> c)
	{
		int rarity = Convert.ToInt32(Master.Row("m_char", "id", (int)c["char_id"])["rarity"]);
		return Math.Max(rarity * 10, 20) + 5 * Math.Min(4, (int)c["rank"]);
	}

	/// <summary>HP and attack grow linearly from the master minimum at level 1 to the maximum at level 60.</summary>
	public void SetStats(Dictionary<string, object> c)
	{
		var m = Master.Row("m_char", "id", (int)c["char_id"]);
		double t = Math.Clamp(((int)c["lv"] - 1) / 59.0, 0, 1);
		c["hp"] = (int)(Convert.ToInt32(m["min_hp"]) + t * (Convert.ToInt32(m["max_hp"]) - Convert.ToInt32(m["min_hp"])));
		c["attack"] = (int)(Convert.ToInt32(m["min_attack"]) + t * (Convert.ToInt32(m["max_attack"]) - Convert.ToInt32(m["min_attack"])));
	}

	public Dictionary<string, object> FindChar(int charId)
	{
		return Chars.FirstOrDefault(c => (int)c["char_id"] == charId);
	}

	public static Dictionary<string, object> Party(int partyId, int charId, int section, int position)
	{
		return new Dictionary<string, object> { ["party_id"] = partyId, ["char_id"] = charId, ["section_id"] = section, ["position_id"] = position };
	}

	public Dictionary<string, object> Gift(int itemId, int count, string reason)
	{
		var item = Master.Row("m_item", "id", itemId);
		return new Dictionary<string, object>
		{
			["id"] = NextId(), ["item_id"] = itemId, ["name"] = item?["name"], ["count"] = count, ["description"] = reason,
			["created_at"] = Fmt(DateTime.Now.AddHours(-NextId())),
		};
	}

	public Dictionary<string, object> Member(int userId, string name, int leader)
	{
		return new Dictionary<string, object> { ["user_id"] = userId, ["name"] = name, ["leader_char_id"] = leader };
	}

	public Dictionary<string, object> Post(int userId, string name, int leader, string text, DateTime at, int type = 1)
	{
		return new Dictionary<string, object>
		{
			["board"] = new Dictionary<string, object> { ["id"] = NextId(), ["comment"] = text, ["created_at"] = Fmt(at), ["type"] = type },
			["is_delete"] = userId == UserId, ["leader_char_id"] = leader,
			["user"] = new Dictionary<string, object> { ["id"] = userId, ["name"] = name },
		};
	}

	public int ItemCount(int itemId)
	{
		var row = Items.FirstOrDefault(i => (int)i["item_id"] == itemId);
		return row == null ? 0 : (int)row["count"];
	}

	public void AddItem(int itemId, int delta)
	{
		var row = Items.FirstOrDefault(i => (int)i["item_id"] == itemId);
		if (row == null) { Items.Add(row = new Dictionary<string, object> { ["item_id"] = itemId, ["count"] = 0 }); }
		row["count"] = Math.Max(0, (int)row["count"] + delta);
		Touch("t_user_item");
	}

	/// <summary>Action points recover one every three minutes up to the level's maximum.</summary>
	public int CurrentAp()
	{
		int max = (int)User["max_ap"];
		int gained = (int)((DateTime.Now - ApAt).TotalMinutes / 3);
		if (gained > 0)
		{
			Ap = Math.Min(max, Ap + gained);
			ApAt = ApAt.AddMinutes(gained * 3);
		}
		if (Ap >= max) { ApAt = DateTime.Now; }
		return Ap;
	}

	public void Touch(params string[] tables)
	{
		foreach (string t in tables) { TableUpdated[t] = DateTime.Now; }
	}

	/// <summary>Adds experience and raises the level by the master table; returns the levels gained.</summary>
	public int AddExp(int exp)
	{
		int total = (int)User["exp"] + exp;
		User["exp"] = total;
		int lv = (int)User["lv"], before = lv;
		foreach (var row in Master.Rows("m_user_lv", "total_exp <= $e", ("$e", (long)total)))
		{
			lv = Math.Max(lv, Convert.ToInt32(row["lv"]));
		}
		if (lv != before)
		{
			var lvRow = Master.Row("m_user_lv", "lv", lv);
			User["lv"] = lv;
			User["max_ap"] = Convert.ToInt32(lvRow["max_ap"]);
			User["cost"] = Convert.ToInt32(lvRow["max_cost"]);
			Ap = Math.Max(Ap, (int)User["max_ap"]);
		}
		Touch("t_user");
		return lv - before;
	}

	public (int hp, int attack) PartyTotals(int partyId, List<Dictionary<string, object>> parties)
	{
		int hp = 0, atk = 0;
		foreach (var p in parties.Where(p => (int)p["party_id"] == partyId))
		{
			var c = FindChar((int)p["char_id"]);
			if (c != null) { hp += (int)c["hp"]; atk += (int)c["attack"]; }
		}
		return (hp, atk);
	}
}
