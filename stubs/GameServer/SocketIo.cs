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
			lock (st.Lock) { battleTimer ??= new Timer(_ => Tick(), null, 200, 200); }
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
				await Deliver(replies);
			}
		}
		cts.Cancel();
		if (ws.State == WebSocketState.Open || ws.State == WebSocketState.CloseReceived)
		{
			try { await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); }
			catch (WebSocketException) { }
		}
	}

	/// <summary>Sends each event to its socket, or to every socket when it names none.</summary>
	private async Task Deliver(List<(string to, string name, object data)> events)
	{
		foreach (var (to, name, data) in events)
		{
			string msg = "5:::" + Serialize(new Dictionary<string, object> { ["name"] = name, ["args"] = new List<object> { data } });
			foreach (var target in to == null ? sockets.ToArray() : sockets.Where(s => s.Key == to).ToArray())
			{
				if (target.Value.State == WebSocketState.Open) { await Send(target.Value, msg); }
			}
		}
	}

	/// <summary>While sockets are open, the battle runs on by itself: a tick every 200 ms sends what fell due.</summary>
	private void Tick()
	{
		if (Interlocked.Exchange(ref ticking, 1) == 1) { return; }
		try { SendDue(); }
		finally { ticking = 0; }
	}

	private int ticking;

	private void SendDue()
	{
		List<(string, string, object)> due;
		lock (st.Lock)
		{
			if (sockets.IsEmpty)
			{
				battleTimer?.Dispose();
				battleTimer = null;
				return;
			}
			if (battle == null) { return; }
			Advance(DateTime.Now);
			due = new List<(string, string, object)>(pending);
			pending.Clear();
		}
		if (due.Count > 0) { Deliver(due).Wait(); }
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

	/// <summary>Seconds each of the battle's rounds is fought (--gvg-round-seconds); the truce between two rounds is a quarter of it.</summary>
	public int GvgRoundSeconds = 300;
	private const int Rounds = 3, RaidsPerRound = 5;
	private static readonly string[] ElementLetters = { "n", "r", "g", "b" };
	private Timer battleTimer;

	/// <summary>
	/// One battle: the player's guild against three raiders, in Rounds rounds on a fixed schedule from the first event.
	/// A round ends when a flagship (king) sinks or when its time is up, then the flagship with the smaller share of its
	/// hit points left sinks; the truce that follows lasts until the next round, which starts with both flagships and
	/// every ship repaired. The raiders strike the player's flagship RaidsPerRound times a round.
	/// </summary>
	private sealed class Battle
	{
		public DateTime Begin, End;
		public int Round, Raids;
		public bool RoundOver;
		public Dictionary<string, object> Own, Rival;
		public readonly List<string> Winners = new List<string>();
	}

	private Battle battle;

	/// <summary>What the battle sent out by itself (raids, truces) and no socket has had yet.</summary>
	private readonly List<(string, string, object)> pending = new List<(string, string, object)>();

	private TimeSpan RoundLength => TimeSpan.FromSeconds(GvgRoundSeconds);
	private TimeSpan TruceLength => TimeSpan.FromSeconds(GvgRoundSeconds / 4.0);
	private DateTime RoundStart(int i) => battle.Begin + i * (RoundLength + TruceLength);

	/// <summary>The replies to one event: (socket id or null for everyone, event name, payload).</summary>
	private List<(string, string, object)> OnEvent(string sid, string name, Dictionary<string, object> args)
	{
		var replies = new List<(string, string, object)>();
		DateTime now = DateTime.Now;
		// A join after the end of a battle starts the next one.
		if (battle == null || (name == "battle_join" && now >= battle.End)) { StartBattle(now); }
		Advance(now);
		replies.AddRange(pending);
		pending.Clear();
		var me = Member(st.UserId);
		switch (name)
		{
			case "battle_join":
				me["is_entry"] = 1;
				me["is_online"] = 1;
				Log(me, st.User["name"] + " joined the battle.");
				replies.Add((sid, "battle_join_result", FieldStatus(me)));
				// The feed is a list of JSON texts, one per player, each parsed on its own.
				replies.Add((null, "battle_feed", new List<object> { Serialize(new Dictionary<string, object> { ["user_id"] = st.UserId, ["user_status"] = UserStatus(me) }) }));
				break;
			case "battle_field_status_get":
				replies.Add((sid, "battle_field_status_get_result", FieldStatus(me)));
				break;
			case "skill_exe":
				// A strike is heard by everyone in the battle, a refusal by the one who asked.
				var strike = SkillExe(me, Convert.ToInt32(args.GetValueOrDefault("character_id") ?? 0L), Convert.ToInt32(args.GetValueOrDefault("skill_id") ?? 0L));
				replies.Add(((int)strike["result"] == 0 ? null : sid, "skill_exe_result", strike));
				break;
			case "awakeing_skill_exe":
				replies.Add((null, "awakeing_skill_exe_result", Result(new Dictionary<string, object>
				{
					["user_id"] = st.UserId, ["skill_id"] = args.GetValueOrDefault("skill_id"), ["skill_lv"] = args.GetValueOrDefault("skill_level"),
					["character_id"] = args.GetValueOrDefault("character_id"), ["guild_id"] = st.Guild["id"], ["executeDate"] = PlayerState.Fmt(now),
				})));
				Log(me, st.User["name"] + " used an awakening skill.");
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
					["id"] = actionLog.Count, ["user_id"] = st.UserId, ["access_time"] = PlayerState.Fmt(now),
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
					replies.Add((sid, "bbs_post_result", Failure(1, "The message must be 1 to 100 characters.")));
					break;
				}
				var post = new Dictionary<string, object> { ["id"] = chat.Count + 1, ["user_id"] = st.UserId, ["name"] = st.User["name"], ["posted_at"] = PlayerState.Fmt(now), ["message"] = text };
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

	private static Dictionary<string, object> Failure(int code, string message)
	{
		return new Dictionary<string, object> { ["result"] = 1, ["code"] = code, ["type"] = 0, ["message"] = message };
	}

	private static List<object> Slice(List<Dictionary<string, object>> list, Dictionary<string, object> args)
	{
		int from = Convert.ToInt32(args.GetValueOrDefault("from") ?? 0L), to = Convert.ToInt32(args.GetValueOrDefault("to") ?? 20L);
		// The client asks for 0..0 when it wants the latest page.
		if (to <= from) { to = from + 20; }
		return list.Skip(Math.Max(0, from)).Take(to - from).Cast<object>().ToList();
	}

	private void Log(Dictionary<string, object> who, string message)
	{
		actionLog.Insert(0, new Dictionary<string, object>
		{
			["id"] = actionLog.Count + 1, ["user_id"] = who["user_id"], ["guildId"] = who["guild_id"], ["name"] = who["user_name"],
			["timestamp"] = PlayerState.Fmt(DateTime.Now), ["messages"] = message, ["telop_message"] = message,
		});
	}

	/// <summary>The player's guild (from the state, with the GvG party's totals) against a rival guild of three.</summary>
	private void StartBattle(DateTime now)
	{
		var own = new List<Dictionary<string, object>>();
		int guildId = (int)st.Guild["id"];
		foreach (var m in st.GuildMembers)
		{
			int userId = (int)m["user_id"];
			var (hp, atk) = userId == st.UserId ? st.PartyTotals(SelectedGvgShip(), st.GvgParties) : (6000 + userId % 7 * 400, 3000 + userId % 5 * 200);
			own.Add(BattleMember(userId, guildId, (string)m["name"], (int)m["leader_char_id"], hp, atk, userId == st.UserId ? 0 : 1));
		}
		var rival = new List<Dictionary<string, object>>();
		for (int i = 1; i <= 3; i++) { rival.Add(BattleMember(9000 + i, RivalGuildId, "Raider " + i, 100 + i * 2, 2000, 200 + 100 * i, 1)); }
		battle = new Battle
		{
			Begin = now,
			Own = Guild(guildId, (string)st.Guild["name"], own),
			Rival = Guild(RivalGuildId, "Storm Raiders", rival),
		};
		battle.End = RoundStart(Rounds - 1) + RoundLength;
		actionLog.Clear();
		chat.Clear();
	}

	private static Dictionary<string, object> BattleMember(int userId, int guildId, string name, int leader, int hp, int atk, int online)
	{
		return new Dictionary<string, object>
		{
			["user_id"] = userId, ["guild_id"] = guildId, ["user_name"] = name, ["leader_id"] = leader, ["hp"] = hp, ["max_hp"] = hp, ["attack"] = atk, ["tp"] = 50,
			["max_tp"] = 100, ["role"] = 1, ["is_entry"] = online, ["is_online"] = online, ["gp"] = 0, ["offense"] = 0, ["kill_num"] = 0, ["uses"] = new Dictionary<int, int>(),
		};
	}

	/// <summary>A guild in the battle; its flagship has the hit points of all its ships together.</summary>
	private static Dictionary<string, object> Guild(int id, string name, List<Dictionary<string, object>> members)
	{
		int kingHp = members.Sum(m => (int)m["max_hp"]);
		return new Dictionary<string, object> { ["guild_id"] = id, ["guild_name"] = name, ["gp"] = 0, ["king_hp"] = kingHp, ["king_max_hp"] = kingHp, ["members"] = members };
	}

	private int SelectedGvgShip() => (int)st.Selects.First(s => (int)s["type"] == 2)["select_id"];

	private Dictionary<string, object> Member(int userId)
	{
		return new[] { battle.Own, battle.Rival }.SelectMany(g => (List<Dictionary<string, object>>)g["members"]).FirstOrDefault(m => (int)m["user_id"] == userId);
	}

	private bool Fighting(DateTime now) => !battle.RoundOver && now < battle.End;

	/// <summary>Runs the battle up to now: the raids that fell due, the end of a round, the repairs of the next one.</summary>
	private void Advance(DateTime now)
	{
		var pushes = pending;
		while (true)
		{
			DateTime start = RoundStart(battle.Round);
			DateTime raid = start + (battle.Raids + 1) * RoundLength / (RaidsPerRound + 1);
			if (!battle.RoundOver && battle.Raids < RaidsPerRound && raid <= now && raid < start + RoundLength)
			{
				battle.Raids++;
				pushes.Add((null, "skill_exe_result", Raid()));
			}
			else if (!battle.RoundOver && now >= start + RoundLength)
			{
				// Time is up: the flagship with the smaller share of its hit points left sinks.
				double own = Share(battle.Own), rival = Share(battle.Rival);
				if (own != rival) { (own < rival ? battle.Own : battle.Rival)["king_hp"] = 0; }
				EndRound();
				// Everyone in the battle hears of the truce with the field as it stands.
				if (battle.Round < Rounds - 1) { pushes.Add((null, "battle_field_status_get_result", FieldStatus(Member(st.UserId)))); }
			}
			else if (battle.RoundOver && battle.Round < Rounds - 1 && now >= RoundStart(battle.Round + 1))
			{
				battle.Round++;
				battle.Raids = 0;
				battle.RoundOver = false;
				foreach (var g in new[] { battle.Own, battle.Rival })
				{
					g["king_hp"] = g["king_max_hp"];
					foreach (var m in (List<Dictionary<string, object>>)g["members"])
					{
						m["hp"] = m["max_hp"];
						m["tp"] = Math.Min((int)m["max_tp"], (int)m["tp"] + 50);
						((Dictionary<int, int>)m["uses"]).Clear();
					}
				}
			}
			else { return; }
		}
	}

	private static double Share(Dictionary<string, object> g) => (int)g["king_hp"] / (double)(int)g["king_max_hp"];

	/// <summary>The round is decided: the guild whose flagship still floats wins it (both afloat: a draw); after the last one the guild records the battle.</summary>
	private void EndRound()
	{
		battle.RoundOver = true;
		bool ownSunk = (int)battle.Own["king_hp"] <= 0, rivalSunk = (int)battle.Rival["king_hp"] <= 0;
		string winner = ownSunk == rivalSunk ? "draw" : ownSunk ? (string)battle.Rival["guild_name"] : (string)battle.Own["guild_name"];
		battle.Winners.Add(winner);
		if (battle.Round == Rounds - 1)
		{
			string result = BattleResult();
			st.Guild[result == "won" ? "win_count" : "lose_count"] = (int)st.Guild[result == "won" ? "win_count" : "lose_count"] + (result == "drawn" ? 0 : 1);
		}
	}

	/// <summary>"won", "lost" or "drawn" for the player's guild: more rounds won, then more GP.</summary>
	private string BattleResult()
	{
		int own = battle.Winners.Count(w => w == (string)battle.Own["guild_name"]), rival = battle.Winners.Count(w => w == (string)battle.Rival["guild_name"]);
		int by = own != rival ? own - rival : (int)battle.Own["gp"] - (int)battle.Rival["gp"];
		return by > 0 ? "won" : by < 0 ? "lost" : "drawn";
	}

	/// <summary>The next raider strikes the player's flagship with its attack.</summary>
	private Dictionary<string, object> Raid()
	{
		var raiders = (List<Dictionary<string, object>>)battle.Rival["members"];
		var raider = raiders[(battle.Round * RaidsPerRound + battle.Raids - 1) % raiders.Count];
		return Strike(raider, battle.Rival, battle.Own, (int)raider["attack"], (int)raider["leader_id"], 1000, "a broadside");
	}

	/// <summary>
	/// The attacker's guild (from) strikes the other's flagship (to) for damage: its GP and the attacker's offense grow by it,
	/// and the flagship that sinks ends the round. The answer is the field as the attacker's side sees it, with the strike.
	/// </summary>
	private Dictionary<string, object> Strike(Dictionary<string, object> attacker, Dictionary<string, object> from, Dictionary<string, object> to, int damage, int charId, int skillId, string skillName, int element = 0)
	{
		to["king_hp"] = Math.Max(0, (int)to["king_hp"] - damage);
		attacker["offense"] = (int)attacker["offense"] + damage;
		attacker["gp"] = (int)attacker["gp"] + damage / 10;
		from["gp"] = (int)from["gp"] + damage / 10;
		Log(attacker, attacker["user_name"] + " hit the " + to["guild_name"] + " flagship for " + damage + " with " + skillName + ".");
		if ((int)to["king_hp"] == 0) { EndRound(); }
		var field = FieldStatus(attacker);
		field["cutInFlag"] = 0;
		field["action_log"] = actionLog[0];
		// The effect names the attack's element and that it hits one target ("r1002": a single fire attack); the cut-in
		// flags (one base-3 digit a side, plus one) are 1: no cut-in.
		string effect = ElementLetters[element] + "1" + (skillId % 1000).ToString("D3");
		field["skill_exe_result"] = new Dictionary<string, object>
		{
			["character_id"] = charId, ["skill_id"] = skillId, ["name"] = skillName, ["effect_id"] = effect, ["cutin_type"] = 1, ["is_awakeing_skill"] = 0,
			["result"] = new List<object>
			{
				new Dictionary<string, object>
				{
					["user_id"] = to["guild_id"], ["hp"] = to["king_hp"], ["role"] = 99, ["cutin_type"] = 1, ["stunned_this_time"] = false,
					["effects"] = new List<object> { new Dictionary<string, object> { ["effect_id"] = 1, ["effect_value"] = -damage } },
				},
			},
		};
		return field;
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
			var uses = (Dictionary<int, int>)m["uses"];
			foreach (var p in st.GvgParties.Where(p => (int)p["party_id"] == SelectedGvgShip()))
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
					["target_num"] = 1, ["tp"] = lv["tp"], ["skill_lv"] = c["gvg_regular_skill_lv"], ["list_category"] = 1,
					["effect_id"] = ElementLetters[Convert.ToInt32(mc["element"]) & 3] + "1" + (skillId % 1000).ToString("D3"), ["icon_id"] = skillId,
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

	/// <summary>The field as member m's guild sees it: both guilds, the schedule, the truce until the next round, m's status, ship and items.</summary>
	private Dictionary<string, object> FieldStatus(Dictionary<string, object> m)
	{
		DateTime now = DateTime.Now;
		bool player = (int)m["user_id"] == st.UserId;
		bool truce = battle.RoundOver && battle.Round < Rounds - 1 && now < battle.End;
		double rest = truce ? Math.Max(0, (RoundStart(battle.Round + 1) - now).TotalSeconds) : 0;
		return Result(new Dictionary<string, object>
		{
			["user_id"] = m["user_id"], ["user_name"] = m["user_name"], ["leader_id"] = m["leader_id"], ["own_guild_id"] = m["guild_id"],
			["server_time"] = PlayerState.Fmt(now), ["access_time"] = PlayerState.Fmt(now), ["skyID"] = 1, ["skyAnimType"] = 0, ["isTotalWar"] = 0,
			["comboBonus"] = 1.0,
			["battle_field"] = new Dictionary<string, object>
			{
				["match_begin_time"] = PlayerState.Fmt(battle.Begin), ["match_end_time"] = PlayerState.Fmt(battle.End), ["bgm"] = "bgm_4000",
				["guild"] = new List<object> { GuildJson(battle.Own), GuildJson(battle.Rival) },
				["truce_info"] = new Dictionary<string, object> { ["rest_truce_time"] = Math.Round(rest, 1), ["is_truce"] = truce ? 1 : 0 },
			},
			["user_status"] = UserStatus(m),
			["ship"] = player ? Ship((string)master.Row("m_ship", "id", SelectedGvgShip())["code"], (int)st.Ships.First(s => (int)s["ship_id"] == SelectedGvgShip())["lv"], (int)m["max_hp"], (int)m["attack"])
				: Ship("ship_001", 10, (int)m["max_hp"], (int)m["attack"]),
			["user_item"] = !player ? new List<object>() : st.Items.Where(i => (int)i["count"] > 0 && BattleItem((int)i["item_id"])).Select(i =>
			{
				var mi = master.Row("m_item", "id", (int)i["item_id"]);
				return (object)new Dictionary<string, object> { ["item_id"] = i["item_id"], ["name"] = mi["name"], ["description"] = mi["description"], ["num"] = i["count"], ["rest"] = i["count"], ["icon_id"] = i["item_id"] };
			}).ToList(),
		});
	}

	/// <summary>A crew member's guild skill hits the rival flagship: attack times (1 + level/10), paid in TP and limited in uses.</summary>
	private Dictionary<string, object> SkillExe(Dictionary<string, object> me, int charId, int skillId)
	{
		if (!Fighting(DateTime.Now)) { return Failure(4, DateTime.Now >= battle.End ? "The battle is over." : "The fleets are in truce."); }
		var skill = ((List<object>)((Dictionary<string, object>)UserStatus(me)["skill"])["char"]).Cast<Dictionary<string, object>>()
			.FirstOrDefault(s => Convert.ToInt32(s["character_id"]) == charId && Convert.ToInt64(s["skill_id"]) == skillId);
		if (skill == null) { return Failure(1, "That skill is not in the party."); }
		if ((int)me["tp"] < Convert.ToInt32(skill["tp"])) { return Failure(2, "Not enough TP."); }
		if (Convert.ToInt32(skill["use_num"]) >= Convert.ToInt32(skill["max_use_num"])) { return Failure(3, "No uses left."); }
		var c = st.FindChar(charId);
		me["tp"] = (int)me["tp"] - Convert.ToInt32(skill["tp"]);
		var uses = (Dictionary<int, int>)me["uses"];
		uses[charId] = uses.GetValueOrDefault(charId) + 1;
		int damage = (int)((int)c["attack"] * (1 + (int)c["gvg_regular_skill_lv"] / 10.0));
		return Strike(me, battle.Own, battle.Rival, damage, charId, skillId, (string)skill["name"], Convert.ToInt32(skill["element"]) & 3);
	}

	/// <summary>The items of type 1 (drinks) restore their value in TP in battle.</summary>
	private bool BattleItem(int itemId) => Convert.ToInt32(master.Row("m_item", "id", itemId)?["type"] ?? 0L) == 1;

	private Dictionary<string, object> ItemUse(Dictionary<string, object> me, int itemId)
	{
		if (!BattleItem(itemId)) { return Failure(2, "That item cannot be used in battle."); }
		if (st.ItemCount(itemId) <= 0) { return Failure(1, "You have none of that item."); }
		st.AddItem(itemId, -1);
		int value = Convert.ToInt32(master.Row("m_item", "id", itemId)["value"]);
		me["tp"] = Math.Min((int)me["max_tp"], (int)me["tp"] + value);
		Log(me, st.User["name"] + " used " + master.Row("m_item", "id", itemId)["name"] + ".");
		return Result(new Dictionary<string, object>
		{
			["user_id"] = st.UserId, ["cutin_type"] = 0, ["user_status"] = UserStatus(me), ["tp"] = me["tp"], ["item_id"] = itemId,
			["user_item"] = FieldStatus(me)["user_item"], ["num"] = st.ItemCount(itemId), ["rest"] = st.ItemCount(itemId),
		});
	}

	/// <summary>The guild battle as the guild battle page tells it: the guilds, the round or the result, flagships, GP and rounds won.</summary>
	public List<string> GvgStanding()
	{
		var lines = new List<string>();
		if (battle == null) { return lines; }
		DateTime now = DateTime.Now;
		Advance(now);
		var own = battle.Own;
		var rival = battle.Rival;
		lines.Add(own["guild_name"] + " vs " + rival["guild_name"]);
		if (now >= battle.End) { lines.Add("Battle over: " + own["guild_name"] + " " + BattleResult() + "."); }
		else if (battle.RoundOver) { lines.Add("Truce after round " + (battle.Round + 1) + " of " + Rounds + "."); }
		else { lines.Add("Round " + (battle.Round + 1) + " of " + Rounds + "."); }
		for (int i = 0; i < battle.Winners.Count; i++) { lines.Add("Round " + (i + 1) + ": " + (battle.Winners[i] == "draw" ? "drawn" : battle.Winners[i] + " won") + "."); }
		foreach (var g in new[] { own, rival })
		{
			lines.Add(g["guild_name"] + ": flagship " + g["king_hp"] + " / " + g["king_max_hp"] + ", GP " + g["gp"] + ".");
		}
		var me = Member(st.UserId);
		lines.Add(me["user_name"] + ": offense " + me["offense"] + ", GP " + me["gp"] + ".");
		return lines;
	}
}
