/*
 * Coordinates the GvG connection. A lookup through GvGSocketIOBalancerClient yields a Socket.IO
 * server URL, which is handed to GvGSocketIOClient, and incoming socket events are mapped by name
 * onto the typed events declared here. Callers start with ConnectToSocketIOBalancer and then use
 * the Emit methods, each of which sends the shared identity fields plus its own arguments. Two
 * flags carry state between callbacks: forceKeepConnection decides whether a socket close starts a
 * fresh lookup, and retryConnection makes the next "connect" event re-send battle_join. A failed
 * lookup or a socket error ends in IsConnectionFailed being set and ConnectionFailed being raised.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MessageEventArgs = SocketIOClient.MessageEventArgs;

public class GvGNetworkManager : MonoBehaviour {
	public enum GvGEventType {
		BattleJoin = 0,
		SkillExe = 1,
	}

	//--------------------
	// Events
	//--------------------
	public event EventHandler<GvGSocketIOBalancerClientEventArgs> SocketIOURLReceived;
	/// <summary>
	/// Raised after a failed balancer lookup or a socket error. In the socket case the socket has
	/// already been closed and auto-reconnect is off.
	/// </summary>
	public event EventHandler ConnectionFailed;
	public event EventHandler<BattleJoinResultEventArgs> BattleJoinResultReceived;
	public event EventHandler<BattleJoinFeedEventArgs> BattleJoinFeedReceived;
	public event EventHandler<ItemUseResultEventArgs> ItemUseResultReceived;
	public event EventHandler<SNSUseResultEventArgs> SNSUseResultReceived;
	public event EventHandler<SkillExeResultEventArgs> SkillExeResultReceived;
	public event EventHandler<AwakeSkillExeResultEventArgs> AwakeSkillExeResultReceived;
	public event EventHandler<LogGetResultEventArgs> LogGetResultReceived;
	public event EventHandler<BBSGetResultEventArgs> BBSGetResultReceived;
	public event EventHandler<BBSPostResultEventArgs> BBSPostResultReceived;
	public event EventHandler<WakeUpResultEventArgs> WakeUpResultReceived;
	public event EventHandler<BattleFieldStatusGetResultEventArgs> BattleFieldStatusGetResultReceived;
	public event EventHandler<MaintenanceFeedEventArgs> MaintenanceFeedReceived;
	public event EventHandler<NewNPCStatusEventArgs> NewNPCStatusReceived;

	/// <summary>
	/// Set in Awake, so if more than one manager exists, the last one to wake is the one stored
	/// here.
	/// </summary>
	public static GvGNetworkManager instance {
		get;
		private set;
	}

	/// <summary>
	/// Cleared at the start of each balancer lookup and set only by OnConnectionFailed.
	/// </summary>
	public bool IsConnectionFailed {
		get;
		private set;
	}

	/// <summary>
	/// Reports the underlying client's state, which is false before any connect and after Close,
	/// since Close drops that client.
	/// </summary>
	public bool IsConnectedToSocketIO {
		get {
			if (socketClient == null) {
				return false;
			}
			return socketClient.IsConnected;
		}
	}

	private GvGSocketIOBalancerClient balancerClient;
	private GvGSocketIOClient socketClient;
	/// <summary>
	/// When true, an unexpected socket close starts a new balancer lookup. Close clears it, so a
	/// requested or failure-driven close does not reconnect, and a received URL sets it again.
	/// </summary>
	private bool forceKeepConnection;
	/// <summary>
	/// Set only by ReConnectToSocketIOBalancer. It is consumed by the first "connect" event
	/// afterward, which re-emits battle_join.
	/// </summary>
	private bool retryConnection;

	/// <summary>
	/// AddComponent runs each client's Awake immediately, so the balancer's HttpClient exists
	/// before the first lookup. The connect methods depend on these fields and subscriptions, so
	/// they are only usable after this Awake.
	/// </summary>
	void Awake() {
		instance = this;
		IsConnectionFailed = false;
		forceKeepConnection = true;
		retryConnection = false;

		balancerClient = gameObject.AddComponent<GvGSocketIOBalancerClient>();
		balancerClient.SocketIOURLReceived += OnSocketIOURLReceived;

		socketClient = gameObject.AddComponent<GvGSocketIOClient>();
		socketClient.GvGSocketFailed += OnGvGSocketFailed;
		socketClient.GvGSocketClosed += OnGvGSocketClosed;
		socketClient.GvGSocketMessageReceived += OnGvGSocketMessageReceived;
	}

	void OnDestroy() {
		if (socketClient != null) {
			socketClient.GvGSocketFailed -= OnGvGSocketFailed;
			socketClient.GvGSocketClosed -= OnGvGSocketClosed;
			socketClient.GvGSocketMessageReceived -= OnGvGSocketMessageReceived;
		}
		if (balancerClient != null) {
			balancerClient.SocketIOURLReceived -= OnSocketIOURLReceived;
		}
	}

	//--------------------
	// connection control
	//--------------------
	private void OnConnectionFailed(object sender, EventArgs e) {
		// Shared failure path for a null URL from the balancer and for a socket error. The flag is
		// set before subscribers run so they can read it.
		IsConnectionFailed = true;
		if (ConnectionFailed != null) {
			ConnectionFailed(this, e);
		}
	}

	public void ConnectToSocketIOBalancer() {
		DebugUtils.Log("ConnectToSocketIOBalancer");
		// Reset before the request so that a failure from an earlier attempt does not show while
		// the new lookup is pending.
		IsConnectionFailed = false;
		balancerClient.Connect(EnvironmentConfig.SocketIOBalanderURL);
	}

	/// <summary>
	/// Close runs before the new lookup so the old client is torn down; Close also turns off
	/// auto-reconnect until the next socket connect turns it back on.
	/// </summary>
	public void ReConnectToSocketIOBalancer() {
		DebugUtils.Log("ReConnectToSocketIOBalancer");
		// Set before Close and the new lookup so that the eventual "connect" event knows to
		// re-join the battle.
		retryConnection = true;
		Close();
		ConnectToSocketIOBalancer();
	}

	private void OnSocketIOURLReceived(object sender, GvGSocketIOBalancerClientEventArgs e) {
		DebugUtils.Log("SocketIO Server URL:[" + e.url + "]");
		// A null URL is how the balancer reports an HTTP error, a cancelled request or a reply
		// without GLOBAL_IP.
		if (e.url == null) {
			OnConnectionFailed(sender, new EventArgs());
		} else {
			// Re-armed here because an earlier Close may have cleared it. From this point an
			// unexpected close triggers a new lookup.
			forceKeepConnection = true;
			socketClient.Connect(e.url);
		}
	}

	public void Close() {
		forceKeepConnection = false;
		socketClient.Close();
	}

	private void OnGvGSocketFailed(object sender, EventArgs e) {
		DebugUtils.Log("OnGvGSocketFailed");
		// Close runs first so forceKeepConnection is false. A close notification during teardown
		// then does not start a lookup before the failure is reported.
		Close();
		OnConnectionFailed(sender, e);
	}

	private void OnGvGSocketClosed(object sender, EventArgs e) {
		// False after Close, so only closes that nobody requested restart the balancer lookup.
		if (forceKeepConnection) {
			ConnectToSocketIOBalancer();
		}
	}

	//--------------------
	// message dispatch
	//--------------------
	private void OnGvGSocketMessageReceived(object sender, MessageEventArgs e) {
		// The whole dispatch is wrapped so that an exception, whether from payload handling or
		// from any subscriber, is logged and does not propagate back into
		// GvGSocketIOClient.Update.
		try {
			// Event names are matched exactly. "open" and any name not listed are ignored, and
			// only the first five result types have their payload logged.
			switch (e.Message.Event) {
			case "open":
				break;
			case "connect":
				OnConnectedReceived(e);
				break;
			case "battle_join_result":
				DebugUtils.Log(e.Message.Json.GetFirstSerializedArg());
				OnBattleJoinResultReceived(e);
				break;
			case "battle_feed":
				DebugUtils.Log(e.Message.Json.GetFirstSerializedArg());
				OnBattleJoinFeedReceived(e);
				break;
			case "skill_exe_result":
				DebugUtils.Log(e.Message.Json.GetFirstSerializedArg());
				OnSkillExeResultReceived(e);
				break;
			case "awakeing_skill_exe_result":
				DebugUtils.Log(e.Message.Json.GetFirstSerializedArg());
				OnAwakeSkillExeResultReceived(e);
				break;
			case "item_use_result":
				DebugUtils.Log(e.Message.Json.GetFirstSerializedArg());
				OnItemUseResultReceived(e);
				break;
			case "sns_use_result":
				OnSNSUseResultReceived(e);
				break;
			case "log_get_result":
				OnLogGetResultReceived(e);
				break;
			case "bbs_get_result":
				OnBBSGetResultReceived(e);
				break;
			case "bbs_post_result":
				OnBBSPostResultReceived(e);
				break;
			case "wake_up_result":
				OnWakeUpResultReceived(e);
				break;
			case "battle_field_status_get_result":
				OnBattleFieldStatusGetResultReceived(e);
				break;
			case "maintenance_feed":
				OnMaintenanceFeedReceived(e);
				break;
			case "new_npc_status":
				OnNewNPCStatusReceived(e);
				break;
			}
		} catch (Exception ex) {
			DebugUtils.Log(ex.ToString());
			DebugUtils.Log(ex.StackTrace);
		}
	}

	private void OnConnectedReceived(MessageEventArgs e) {
		// Only the first connect after ReConnectToSocketIOBalancer re-joins. The flag is cleared
		// before emitting, so later connects on the same socket do not repeat the join.
		if (retryConnection) {
			retryConnection = false;
			EmitBattleJoin();
		}
	}

	//--------------------
	// request helpers
	//--------------------
	private static string GetPrefOrNull(string key) {
		// An absent or empty preference becomes null, so the request carries null for that key
		// instead of an empty string.
		string value = PlayerPrefs.GetString(key, string.Empty);
		return value.Length == 0 ? null : value;
	}

	private Dictionary<string, object> CreateRequestParams() {
		// Every Emit method starts from this dictionary, so each request carries uuid, encrypted
		// and player_id. Callers then add their own keys, and adding one of these three names
		// again would throw because Dictionary.Add rejects duplicates.
		Dictionary<string, object> json = new Dictionary<string, object>();
		json.Add("uuid", BaseSingleton<GameWork>.Instance.uuid);
		json.Add("encrypted", GetPrefOrNull("EncryptedDeviceUUID"));
		json.Add("player_id", GetPrefOrNull("EncodeGameCenterPlayerID"));
		return json;
	}

	//--------------------
	// battle join
	//--------------------
	public void EmitBattleJoin() {
		// This checks the component, not the connection. When no socket is open, socketClient.Emit
		// raises GvGSocketFailed, which leads to Close and ConnectionFailed before this method
		// returns.
		if (socketClient != null) {
			Dictionary<string, object> json = CreateRequestParams();
			int deviceType = 2;
			json.Add("device_token", GetPrefOrNull("EncryptedDeviceToken"));
			json.Add("device_type", deviceType);
			socketClient.Emit("battle_join", json);
		}
	}

	private void OnBattleJoinResultReceived(MessageEventArgs e) {
		if (BattleJoinResultReceived != null) {
			BattleJoinResultReceived(this, new BattleJoinResultEventArgs(e));
		}
	}

	private void OnBattleJoinFeedReceived(MessageEventArgs e) {
		if (BattleJoinFeedReceived != null) {
			BattleJoinFeedReceived(this, new BattleJoinFeedEventArgs(e));
		}
	}

	//--------------------
	// skills
	//--------------------
	public void EmitSkillExe(int characterID, int skillID) {
		if (socketClient != null) {
			Dictionary<string, object> json = CreateRequestParams();
			json.Add("character_id", characterID);
			json.Add("skill_id", skillID);
			socketClient.Emit("skill_exe", json);
		}
	}

	private void OnSkillExeResultReceived(MessageEventArgs e) {
		if (SkillExeResultReceived != null) {
			SkillExeResultReceived(this, new SkillExeResultEventArgs(e));
		}
	}

	/// <summary>
	/// Same request shape as EmitSkillExe plus skill_level. The reply arrives through the
	/// "awakeing_skill_exe_result" case in the dispatch.
	/// </summary>
	public void EmitAwakeSkillExe(int characterID, int skillID, int skillLV) {
		if (socketClient != null) {
			Dictionary<string, object> json = CreateRequestParams();
			json.Add("character_id", characterID);
			json.Add("skill_id", skillID);
			json.Add("skill_level", skillLV);
			socketClient.Emit("awakeing_skill_exe", json);
		}
	}

	private void OnAwakeSkillExeResultReceived(MessageEventArgs e) {
		if (AwakeSkillExeResultReceived != null) {
			AwakeSkillExeResultReceived(this, new AwakeSkillExeResultEventArgs(e));
		}
	}

	//--------------------
	// items / SNS
	//--------------------
	public void EmitUseItem(int itemID) {
		if (socketClient != null) {
			Dictionary<string, object> json = CreateRequestParams();
			json.Add("item_id", itemID);
			socketClient.Emit("item_use", json);
		}
	}

	private void OnItemUseResultReceived(MessageEventArgs e) {
		if (ItemUseResultReceived != null) {
			ItemUseResultReceived(this, new ItemUseResultEventArgs(e));
		}
	}

	public void EmitSNSUse(int snsID = 1) {
		if (socketClient != null) {
			Dictionary<string, object> json = CreateRequestParams();
			json.Add("sns_id", snsID);
			socketClient.Emit("sns_use", json);
		}
	}

	private void OnSNSUseResultReceived(MessageEventArgs e) {
		if (SNSUseResultReceived != null) {
			SNSUseResultReceived(this, new SNSUseResultEventArgs(e));
		}
	}

	//--------------------
	// log / BBS
	//--------------------
	public void EmitLogGet(int fromIndex = 0, int toIndex = 20) {
		// Both indices go to the server unchanged as from and to, with no check here on their
		// order or sign. A call with no arguments sends from 0 and to 20.
		if (socketClient != null) {
			Dictionary<string, object> json = CreateRequestParams();
			json.Add("from", fromIndex);
			json.Add("to", toIndex);
			socketClient.Emit("log_get", json);
		}
	}

	private void OnLogGetResultReceived(MessageEventArgs e) {
		if (LogGetResultReceived != null) {
			LogGetResultReceived(this, new LogGetResultEventArgs(e));
		}
	}

	public void EmitBBSGet(int fromIndex = 0, int toIndex = 20) {
		if (socketClient != null) {
			Dictionary<string, object> json = CreateRequestParams();
			json.Add("from", fromIndex);
			json.Add("to", toIndex);
			socketClient.Emit("bbs_get", json);
		}
	}

	private void OnBBSGetResultReceived(MessageEventArgs e) {
		if (BBSGetResultReceived != null) {
			BBSGetResultReceived(this, new BBSGetResultEventArgs(e));
		}
	}

	/// <summary>
	/// The message is sent unchanged, including when it is null or empty.
	/// </summary>
	public void EmitBBSPost(string message) {
		if (socketClient != null) {
			Dictionary<string, object> json = CreateRequestParams();
			json.Add("message", message);
			socketClient.Emit("bbs_post", json);
		}
	}

	private void OnBBSPostResultReceived(MessageEventArgs e) {
		if (BBSPostResultReceived != null) {
			BBSPostResultReceived(this, new BBSPostResultEventArgs(e));
		}
	}

	//--------------------
	// status
	//--------------------
	public void EmitWakeUp() {
		// Sends only the three shared identity fields.
		if (socketClient != null) {
			Dictionary<string, object> json = CreateRequestParams();
			socketClient.Emit("wake_up", json);
		}
	}

	private void OnWakeUpResultReceived(MessageEventArgs e) {
		if (WakeUpResultReceived != null) {
			WakeUpResultReceived(this, new WakeUpResultEventArgs(e));
		}
	}

	public void EmitBattleFieldStatusGet() {
		if (socketClient != null) {
			Dictionary<string, object> json = CreateRequestParams();
			socketClient.Emit("battle_field_status_get", json);
		}
	}

	private void OnBattleFieldStatusGetResultReceived(MessageEventArgs e) {
		if (BattleFieldStatusGetResultReceived != null) {
			BattleFieldStatusGetResultReceived(this, new BattleFieldStatusGetResultEventArgs(e));
		}
	}

	/// <summary>
	/// No Emit method pairs with this. It is raised whenever the server pushes "new_npc_status".
	/// </summary>
	private void OnNewNPCStatusReceived(MessageEventArgs e) {
		if (NewNPCStatusReceived != null) {
			NewNPCStatusReceived(this, new NewNPCStatusEventArgs(e));
		}
	}

	private void OnMaintenanceFeedReceived(MessageEventArgs e) {
		// Also server-pushed, from "maintenance_feed", with no matching request.
		if (MaintenanceFeedReceived != null) {
			MaintenanceFeedReceived(this, new MaintenanceFeedEventArgs(e));
		}
	}
}
