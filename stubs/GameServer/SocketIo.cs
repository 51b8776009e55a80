// Stand-in for the game's servers: the GvG socket.io server (protocol 0.9 framing over WebSocket) and the battle it runs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServerStandIn;

public partial class GameServer
{
	private const int RivalGuildId = 900;
	private readonly ConcurrentDictionary<string, WebSocket> sockets = new ConcurrentDictionary<string, WebSocket>();
	private readonly ConcurrentDictionary<string, byte> sessions = new ConcurrentDictionary<string, byte>();
	private Dictionary<string, object> battle;
	private readonly List<Dictionary<string, object>> chat = new List<Dictionary<string, object>>();
	private readonly List<Dictionary<string, object>> actionLog = new List<Dictionary<string, object>>();

	/// <summary>
	/// GET /socket.io/1/ is the handshake ("sid:heartbeat:close:transports"); /socket.io/1/websocket/{sid} is the socket.
	/// Frames: "1::" connect, "2::" heartbeat (sent by the server every 20 s, answered by the client), "5:::{name,args}" event, "0::" disconnect.
	/// </summary>
	private async Task SocketIo(HttpContext ctx)
	{
		string[] parts = (ctx.Request.Path.Value ?? "").Trim('/').Split('/');
		if (parts.Length >= 4 && parts[2] == "websocket")
		{
			string sid = parts[3];
			if (!ctx.WebSockets.IsWebSocketRequest || !sessions.ContainsKey(sid)) { ctx.Response.StatusCode = 400; return; }
			using var ws = await ctx.WebSockets.AcceptWebSocketAsync();
			sockets[sid] = ws;
			try { await Serve(sid, ws); }
			catch (WebSocketException) { }
			finally { sockets.TryRemove(sid, out _); sessions.TryRemove(sid, out _); }
			return;
		}
		string newSid = Guid.NewGuid().ToString("N");
		sessions[newSid] = 0;
		ctx.Response.ContentType = "text/plain";
		await ctx.Response.WriteAsync(newSid + ":60:60:websocket");
	}

	private async Task Serve(string sid, WebSocket ws)
	{
		await Send(ws, "1::");
		using var cts = new CancellationTokenSource();
		_ = Task.Run(async () =>
		{
			while (!cts.IsCancellationRequested && ws.State == WebSocketState.Open)
			{
				await Task.Delay(20000, cts.Token).ContinueWith(_ => { });
				if (!cts.IsCancellationRequested) { await Send(ws, "2::"); }
			}
		});
		var buffer = new byte[64 * 1024];
		while (ws.State == WebSocketState.Open)
		{
			var text = new StringBuilder();
			WebSocketReceiveResult res;
			do
			{
				res = await ws.ReceiveAsync(buffer, CancellationToken.None);
				if (res.MessageType == WebSocketMessageType.Close) { break; }
				text.Append(Encoding.UTF8.GetString(buffer, 0, res.Count));
			} while (!res.EndOfMessage);
			if (res.MessageType == WebSocketMessageType.Close) { break; }
			string frame = text.ToString();
			// A heartbeat from the client answers the server's; it is not echoed back.
			if (frame.StartsWith("0:")) { break; }
			else if (frame.StartsWith("5:"))
			{
				// "5:<id>[+]:<endpoint>:<json>": an id with '+' asks for an acknowledgement "6:::<id>".
				string[] head = frame.Split(':', 4);
				if (head.Length > 1 && head[1].EndsWith("+")) { await Send(ws, "6:::" + head[1].TrimEnd('+')); }
				int at = frame.IndexOf('{');
				if (at < 0) { continue; }
				List<(string to, string name, object data)> replies;
				using (var doc = JsonDocument.Parse(frame.Substring(at)))
				{
					string name = doc.RootElement.GetProperty("name").GetString();
					var args = new Dictionary<string, object>();
					if (doc.RootElement.TryGetProperty("args", out var a) && a.ValueKind == JsonValueKind.Array && a.GetArrayLength() > 0)
					{
						var first = a[0];
						// The client sends its argument as a JSON string; an object is read the same way.
						string argText = first.ValueKind == JsonValueKind.String ? first.GetString() : first.GetRawText();
						try { using var argDoc = JsonDocument.Parse(argText); args = ToDictionary(argDoc.RootElement); } catch (JsonException) { }
					}
					try { lock (st.Lock) { replies = OnEvent(sid, name, args); } }
					catch (Exception e)
					{
						Console.WriteLine("socket.io " + name + ": " + e.Message);
						replies = new List<(string, string, object)> { (sid, name + "_result", new Dictionary<string, object> { ["result"] = 1, ["code"] = 500, ["type"] = 0, ["message"] = e.Message }) };
					}
				}
				foreach (var (to, name, data) in replies)
				{
					string msg = "5:::" + Serialize(new Dictionary<string, object> { ["name"] = name, ["args"] = new List<object> { data } });
					foreach (var target in to == null ? sockets.ToArray() : sockets.Where(s => s.Key == to).ToArray())
					{
						if (target.Value.State == WebSocketState.Open) { await Send(target.Value, msg); }
					}
				}
			}
		}
		cts.Cancel();
		if (ws.State == WebSocketState.Open || ws.State == WebSocketState.CloseReceived)
		{
			try { await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); }
			catch (WebSocketException) { }
		}
	}

	private static readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

	private static async Task Send(WebSocket ws, string text)
	{
		await sendLock.WaitAsync();
		try { await ws.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None); }
		catch (WebSocketException) { }
		catch (ObjectDisposedException) { }
		finally { sendLock.Release(); }
	}

	private static Dictionary<string, object> ToDictionary(JsonElement e)
	{
		var d = new Dictionary<string, object>();
		foreach (var p in e.EnumerateObject())
		{
			d[p.Name] = p.Value.ValueKind switch
			{
				JsonValueKind.Number => p.Value.TryGetInt64(out long l) ? l : p.Value.GetDouble(),
				JsonValueKind.String => p.Value.GetString(),
				JsonValueKind.True => true,
				JsonValueKind.False => false,
				_ => null,
			};
		}
		return d;
	}

	// ---- the battle ----

	/// <summary>The replies to one event: (socket id or null for everyone, event name, payload).</summary>
	private List<(string, string, object)> OnEvent(string sid, string name, Dictionary<string, object> args)
	{
		var replies = new List<(string, string, object)>();
		if (battle == null) { StartBattle(); }
		var me = Member(st.UserId);
		switch (name)
		{
			case "battle_join":
				me["is_entry"] = 1;
				me["is_online"] = 1;
				Log(st.User["name"] + " joined the battle.");
				replies.Add((sid, "battle_join_result", FieldStatus()));
				// The feed is a list of JSON texts, one per player, each parsed on its own.
				replies.Add((null, "battle_feed", new List<object> { Serialize(new Dictionary<string, object> { ["user_id"] = st.UserId, ["user_status"] = UserStatus(me) }) }));
				break;
			case "battle_field_status_get":
				replies.Add((sid, "battle_field_status_get_result", FieldStatus()));
				break;
			case "skill_exe":
				replies.Add((null, "skill_exe_result", SkillExe(me, Convert.ToInt32(args.GetValueOrDefault("character_id") ?? 0L), Convert.ToInt32(args.GetValueOrDefault("skill_id") ?? 0L))));
				break;
			case "awakeing_skill_exe":
				replies.Add((null, "awakeing_skill_exe_result", Result(new Dictionary<string, object>
				{
					["user_id"] = st.UserId, ["skill_id"] = args.GetValueOrDefault("skill_id"), ["skill_lv"] = args.GetValueOrDefault("skill_level"),
					["character_id"] = args.GetValueOrDefault("character_id"), ["guild_id"] = st.Guild["id"], ["executeDate"] = PlayerState.Fmt(DateTime.Now),
				})));
				Log(st.User["name"] + " used an awakening skill.");
				break;
			case "item_use":
				replies.Add((sid, "item_use_result", ItemUse(me, Convert.ToInt32(args.GetValueOrDefault("item_id") ?? 0L))));
				break;
			case "sns_use":
				me["tp"] = Math.Min((int)me["max_tp"], (int)me["tp"] + 10);
				replies.Add((sid, "sns_use_result", Result(new Dictionary<string, object> { ["user_id"] = st.UserId, ["user_status"] = UserStatus(me), ["tp"] = me["tp"], ["sns_id"] = args.GetValueOrDefault("sns_id") })));
				break;
			case "log_get":
				replies.Add((sid, "log_get_result", Result(new Dictionary<string, object>
				{
					["id"] = actionLog.Count, ["user_id"] = st.UserId, ["access_time"] = PlayerState.Fmt(DateTime.Now),
					["log_list"] = Slice(actionLog, args),
				})));
				break;
			case "bbs_get":
				replies.Add((sid, "bbs_get_result", Result(new Dictionary<string, object> { ["id"] = chat.Count, ["user_id"] = st.UserId, ["message_list"] = Slice(chat, args) })));
				break;
			case "bbs_post":
				string text = ((args.GetValueOrDefault("message") as string) ?? "").Trim();
				if (text.Length == 0 || text.Length > 100)
				{
					replies.Add((sid, "bbs_post_result", new Dictionary<string, object> { ["result"] = 1, ["code"] = 1, ["type"] = 0, ["message"] = "The message must be 1 to 100 characters." }));
					break;
				}
				var post = new Dictionary<string, object> { ["id"] = chat.Count + 1, ["user_id"] = st.UserId, ["name"] = st.User["name"], ["posted_at"] = PlayerState.Fmt(DateTime.Now), ["message"] = text };
				chat.Insert(0, post);
				replies.Add((null, "bbs_post_result", Result(new Dictionary<string, object>(post))));
				break;
			case "wake_up":
				me["hp"] = me["max_hp"];
				replies.Add((sid, "wake_up_result", Result(new Dictionary<string, object> { ["user_id"] = st.UserId, ["hp"] = me["hp"], ["tp"] = me["tp"] })));
				break;
		}
		return replies;
	}

	private static Dictionary<string, object> Result(Dictionary<string, object> d)
	{
		d["result"] = 0;
		d["code"] = 0;
		d["type"] = 0;
		d.TryAdd("message", "");
		return d;
	}

	private static List<object> Slice(List<Dictionary<string, object>> list, Dictionary<string, object> args)
	{
		int from = Convert.ToInt32(args.GetValueOrDefault("from") ?? 0L), to = Convert.ToInt32(args.GetValueOrDefault("to") ?? 20L);
		return list.Skip(Math.Max(0, from)).Take(Math.Max(0, to - from)).Cast<object>().ToList();
	}

	private void Log(string message)
	{
		actionLog.Insert(0, new Dictionary<string, object>
		{
			["id"] = actionLog.Count + 1, ["user_id"] = st.UserId, ["guildId"] = st.Guild["id"], ["name"] = st.User["name"],
			["timestamp"] = PlayerState.Fmt(DateTime.Now), ["messages"] = message, ["telop_message"] = message,
		});
	}

	/// <summary>The player's guild (from the state, with the GvG party's totals) against a rival guild of three.</summary>
	private void StartBattle()
	{
		DateTime now = DateTime.Now;
		var own = new List<Dictionary<string, object>>();
		foreach (var m in st.GuildMembers)
		{
			int userId = (int)m["user_id"];
			var (hp, atk) = userId == st.UserId ? st.PartyTotals((int)st.Selects.First(s => (int)s["type"] == 2)["select_id"], st.GvgParties) : (6000 + userId % 7 * 400, 3000 + userId % 5 * 200);
			own.Add(BattleMember(userId, userId == st.UserId ? (string)st.User["name"] : (string)m["name"], (int)m["leader_char_id"], hp, atk, userId == st.UserId ? 0 : 1));
		}
		var rival = new List<Dictionary<string, object>>();
		for (int i = 1; i <= 3; i++) { rival.Add(BattleMember(9000 + i, "Raider " + i, 100 + i * 2, 7000, 2500, 1)); }
		int ownHp = own.Sum(m => (int)m["max_hp"]), rivalHp = rival.Sum(m => (int)m["max_hp"]);
		battle = new Dictionary<string, object>
		{
			["begin"] = now, ["end"] = now.AddHours(1),
			["own"] = Guild((int)st.Guild["id"], (string)st.Guild["name"], ownHp, own),
			["rival"] = Guild(RivalGuildId, "Storm Raiders", rivalHp, rival),
		};
	}

	private static Dictionary<string, object> BattleMember(int userId, string name, int leader, int hp, int atk, int online)
	{
		return new Dictionary<string, object>
		{
			["user_id"] = userId, ["user_name"] = name, ["leader_id"] = leader, ["hp"] = hp, ["max_hp"] = hp, ["attack"] = atk, ["tp"] = 50, ["max_tp"] = 100,
			["role"] = 1, ["is_entry"] = online, ["is_online"] = online, ["gp"] = 0, ["offense"] = 0, ["kill_num"] = 0, ["uses"] = new Dictionary<int, int>(),
		};
	}

	private static Dictionary<string, object> Guild(int id, string name, int kingHp, List<Dictionary<string, object>> members)
	{
		return new Dictionary<string, object> { ["guild_id"] = id, ["guild_name"] = name, ["gp"] = 0, ["king_hp"] = kingHp, ["king_max_hp"] = kingHp, ["members"] = members };
	}

	private Dictionary<string, object> Member(int userId)
	{
		foreach (string side in new[] { "own", "rival" })
		{
			var m = ((List<Dictionary<string, object>>)((Dictionary<string, object>)battle[side])["members"]).FirstOrDefault(x => (int)x["user_id"] == userId);
			if (m != null) { return m; }
		}
		return null;
	}

	private Dictionary<string, object> GuildJson(Dictionary<string, object> g)
	{
		return new Dictionary<string, object>
		{
			["guild_id"] = g["guild_id"], ["guild_name"] = g["guild_name"], ["gp"] = g["gp"], ["auto_gp"] = 0,
			["king"] = new Dictionary<string, object> { ["hp"] = g["king_hp"], ["max_hp"] = g["king_max_hp"] },
			["member"] = ((List<Dictionary<string, object>>)g["members"]).Select(m => (object)new Dictionary<string, object>
			{
				["user_id"] = m["user_id"], ["user_name"] = m["user_name"], ["user_status"] = UserStatus(m), ["ship"] = Ship("ship_001", 10, (int)m["max_hp"], (int)m["attack"]),
			}).ToList(),
			["attack_combo"] = new Dictionary<string, object> { ["comboCount"] = 0 }, ["support_combo"] = new Dictionary<string, object> { ["comboCount"] = 0 },
			["awakeingSkillReady"] = null, ["awakeingSkillEffected"] = null, ["stack_wall"] = 0, ["auto_wall"] = 0, ["auto_again"] = 0,
		};
	}

	/// <summary>The crew's guild skills with their remaining uses, for the player; none for others.</summary>
	private Dictionary<string, object> UserStatus(Dictionary<string, object> m)
	{
		var skills = new List<object>();
		if ((int)m["user_id"] == st.UserId)
		{
			int partyId = (int)st.Selects.First(s => (int)s["type"] == 2)["select_id"];
			var uses = (Dictionary<int, int>)m["uses"];
			foreach (var p in st.GvgParties.Where(p => (int)p["party_id"] == partyId))
			{
				var c = st.FindChar((int)p["char_id"]);
				var mc = master.Row("m_char", "id", (int)c["char_id"]);
				long skillId = Convert.ToInt64(mc["gvg_regular_skill_id"]);
				var skill = master.Row("m_active_skill_guild", "skill_id", skillId);
				var lv = master.Rows("m_active_skill_guild_level", "skill_id = $s AND level = $l", ("$s", skillId), ("$l", (long)(int)c["gvg_regular_skill_lv"])).First();
				skills.Add(new Dictionary<string, object>
				{
					["character_id"] = c["char_id"], ["skill_id"] = skillId, ["name"] = skill["name"], ["description"] = skill["description"],
					["use_num"] = uses.GetValueOrDefault((int)c["char_id"]), ["max_use_num"] = lv["max_use_num"], ["element"] = mc["element"], ["target_type"] = 1,
					["target_num"] = 1, ["tp"] = lv["tp"], ["skill_lv"] = c["gvg_regular_skill_lv"], ["list_category"] = 1, ["effect_id"] = "gvg_" + skillId,
					["icon_id"] = skillId,
				});
			}
		}
		return new Dictionary<string, object>
		{
			["user_id"] = m["user_id"], ["leader_id"] = m["leader_id"], ["hp"] = m["hp"], ["max_hp"] = m["max_hp"], ["tp"] = m["tp"], ["max_tp"] = m["max_tp"],
			["role"] = m["role"], ["is_entry"] = m["is_entry"], ["is_online"] = m["is_online"], ["gp"] = m["gp"], ["offense"] = m["offense"], ["kill_num"] = m["kill_num"],
			["first_login"] = 0, ["recover"] = 0, ["increase_offense"] = 0, ["twitter_called"] = 0, ["ui_icon"] = new List<object>(),
			["skill"] = new Dictionary<string, object> { ["char"] = skills, ["ship"] = new List<object>() },
			["awakeing_skill"] = new Dictionary<string, object> { ["list"] = new List<object>(), ["user_usage_num"] = 0 },
		};
	}

	private Dictionary<string, object> FieldStatus()
	{
		var me = Member(st.UserId);
		int selected = (int)st.Selects.First(s => (int)s["type"] == 2)["select_id"];
		var ship = st.Ships.First(s => (int)s["ship_id"] == selected);
		return Result(new Dictionary<string, object>
		{
			["user_id"] = st.UserId, ["user_name"] = st.User["name"], ["leader_id"] = st.User["leader_char_id"], ["own_guild_id"] = st.Guild["id"],
			["server_time"] = PlayerState.Fmt(DateTime.Now), ["access_time"] = PlayerState.Fmt(DateTime.Now), ["skyID"] = 1, ["skyAnimType"] = 0, ["isTotalWar"] = 0,
			["comboBonus"] = 1.0,
			["battle_field"] = new Dictionary<string, object>
			{
				["match_begin_time"] = PlayerState.Fmt((DateTime)battle["begin"]), ["match_end_time"] = PlayerState.Fmt((DateTime)battle["end"]), ["bgm"] = "bgm_4000",
				["guild"] = new List<object> { GuildJson((Dictionary<string, object>)battle["own"]), GuildJson((Dictionary<string, object>)battle["rival"]) },
				["truce_info"] = new Dictionary<string, object> { ["rest_truce_time"] = 0, ["is_truce"] = 0 },
			},
			["user_status"] = UserStatus(me),
			["ship"] = Ship((string)master.Row("m_ship", "id", selected)["code"], (int)ship["lv"], (int)me["max_hp"], (int)me["attack"]),
			["user_item"] = st.Items.Where(i => (int)i["count"] > 0).Select(i =>
			{
				var mi = master.Row("m_item", "id", (int)i["item_id"]);
				return (object)new Dictionary<string, object> { ["item_id"] = i["item_id"], ["name"] = mi["name"], ["description"] = mi["description"], ["num"] = i["count"], ["rest"] = i["count"], ["icon_id"] = i["item_id"] };
			}).ToList(),
		});
	}

	/// <summary>The crew member's guild skill hits the rival guild's king: attack times (1 + level/10), paid in TP and limited in uses.</summary>
	private Dictionary<string, object> SkillExe(Dictionary<string, object> me, int charId, int skillId)
	{
		var status = UserStatus(me);
		var skill = ((List<object>)((Dictionary<string, object>)status["skill"])["char"]).Cast<Dictionary<string, object>>()
			.FirstOrDefault(s => Convert.ToInt32(s["character_id"]) == charId && Convert.ToInt64(s["skill_id"]) == skillId);
		if (skill == null) { return new Dictionary<string, object> { ["result"] = 1, ["code"] = 1, ["type"] = 0, ["message"] = "That skill is not in the party." }; }
		if ((int)me["tp"] < Convert.ToInt32(skill["tp"])) { return new Dictionary<string, object> { ["result"] = 1, ["code"] = 2, ["type"] = 0, ["message"] = "Not enough TP." }; }
		if (Convert.ToInt32(skill["use_num"]) >= Convert.ToInt32(skill["max_use_num"])) { return new Dictionary<string, object> { ["result"] = 1, ["code"] = 3, ["type"] = 0, ["message"] = "No uses left." }; }
		var c = st.FindChar(charId);
		int damage = (int)((int)c["attack"] * (1 + (int)c["gvg_regular_skill_lv"] / 10.0));
		var rival = (Dictionary<string, object>)battle["rival"];
		rival["king_hp"] = Math.Max(0, (int)rival["king_hp"] - damage);
		me["tp"] = (int)me["tp"] - Convert.ToInt32(skill["tp"]);
		me["offense"] = (int)me["offense"] + damage;
		me["gp"] = (int)me["gp"] + damage / 100;
		var own = (Dictionary<string, object>)battle["own"];
		own["gp"] = (int)own["gp"] + damage / 100;
		var uses = (Dictionary<int, int>)me["uses"];
		uses[charId] = uses.GetValueOrDefault(charId) + 1;
		string msg = st.User["name"] + " dealt " + damage + " damage with " + skill["name"] + ".";
		Log(msg);
		var field = FieldStatus();
		field["cutInFlag"] = 0;
		field["action_log"] = actionLog[0];
		field["skill_exe_result"] = new Dictionary<string, object>
		{
			["character_id"] = charId, ["skill_id"] = skillId, ["name"] = skill["name"], ["effect_id"] = skill["effect_id"], ["cutin_type"] = 0, ["is_awakeing_skill"] = 0,
			["result"] = new List<object>
			{
				new Dictionary<string, object> { ["user_id"] = RivalGuildId, ["hp"] = rival["king_hp"], ["role"] = 0, ["cutin_type"] = 0, ["effects"] = new List<object>(), ["stunned_this_time"] = false },
			},
		};
		return field;
	}

	private Dictionary<string, object> ItemUse(Dictionary<string, object> me, int itemId)
	{
		if (st.ItemCount(itemId) <= 0) { return new Dictionary<string, object> { ["result"] = 1, ["code"] = 1, ["type"] = 0, ["message"] = "You have none of that item." }; }
		st.AddItem(itemId, -1);
		int value = Convert.ToInt32(master.Row("m_item", "id", itemId)["value"]);
		me["tp"] = Math.Min((int)me["max_tp"], (int)me["tp"] + value);
		Log(st.User["name"] + " used " + master.Row("m_item", "id", itemId)["name"] + ".");
		return Result(new Dictionary<string, object>
		{
			["user_id"] = st.UserId, ["cutin_type"] = 0, ["user_status"] = UserStatus(me), ["tp"] = me["tp"], ["item_id"] = itemId,
			["user_item"] = FieldStatus()["user_item"], ["num"] = st.ItemCount(itemId), ["rest"] = st.ItemCount(itemId),
		});
	}
}
