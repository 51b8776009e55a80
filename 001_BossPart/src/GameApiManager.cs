/*
 * Queues HTTP calls to the game server and runs them one after another through a PlayMaker state
 * machine (fsm). Each request method builds a URL, either with a query string made from args_param
 * or with a WWWForm body, and hands it to SetRequestURL. SetRequestURL enqueues a Request and
 * starts a WaitReady coroutine. When the machine's active state is Ready, WaitReady moves the head
 * of the queue into current_request and sends GO_NEXT. SendRequest downloads with a timeout and
 * answers POSITIVE or NEGATIVE; Success classifies the body with CheckReponseStatus, and Error
 * sends a failure to a per-URL callback, an error popup or a Yes/No retry window. The fields www,
 * current_request and content_size hold the state of one request at a time, and these steps share
 * it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GameApiManager : BaseSingleton<GameApiManager>
{
	/// <summary>
	/// Timeouts are in seconds. SendRequest uses 600 only when the request URL exactly equals
	/// BaseURL plus GET_MASTER_DATA or UPDATE_MASTER_DATA, and uses 10 for every other call.
	/// </summary>
	private const float timeOutTimeMaster = 600f;
	private const float timeOutTime = 10f;

	// API定数
	private static readonly string GET_NATIVE_DATA_VERSION = "/nativeApi/getNativeDataVersion";
	/// <summary>
	/// These paths are appended to EnvironmentConfig.BaseURL; query-string callers then add the
	/// output of BuildQueryParameter. The exact full URL also serves as the key in errorCallback
	/// and in the timeout selection, so renaming a path changes both lookups.
	/// </summary>
	private static readonly string GET_TRANSACTION_DATA = "/nativeApi/getUserData";
	private static readonly string UPDATE_MASTER_DATA = "/nativeApi/updateMasterData";
	private static readonly string GET_MASTER_DATA = "/nativeApi/getMasterData";
	private static readonly string GET_MASTER_UPDATE_LIST = "/char/getMasterUpdateList";
	private static readonly string PARTY_CHANGE = "/char/partyDoChange";
	private static readonly string PARTY_REJECT = "/char/partyDoReject";
	private static readonly string GVG_SET_PARTY = "/charGvg/partyGvgDoChange";
	private static readonly string GVG_GET_PARTY = "/charGvg/getPartyGvgInfo";
	private static readonly string GVG_GET_PARTY_NAME = "/charGvg/partyGvgNameDoChange";
	private static readonly string GVG_GET_PARTY_SHIP = "/charGvg/partyGvgShipDoChange";
	private static readonly string GVG_SET_AWAKENING_PARTY = "/charGvg/partyGvgAwakeingDoChange";
	private static readonly string BUILD_UP = "/buildup/doCharBuildup";
	private static readonly string COMPOSE = "/buildup/doCharCompose";
	private static readonly string PARTY_AUTO_FORMATION = "/char/getAutoFormationParty";
	private static readonly string DO_PARTY_AUTO_FORMATION = "/char/doPartyAutoFormation";
	private static readonly string REPLACE_PARTY = "/char/replaceParty";
	/// <summary>
	/// This is the same path as PARTY_AUTO_FORMATION. The server tells the two calls apart only by
	/// the party_type parameter: GetPartyAutoFormationInfoApi sends 1 and
	/// GetPartyGvGAutoFormationInfoApi sends 2.
	/// </summary>
	private static readonly string PARTY_GVG_AUTO_FORMATION = "/char/getAutoFormationParty";
	private static readonly string DO_PARTY_GVG_AUTO_FORMATION = "/char/doPartyGvgAutoFormation";
	private static readonly string CHANGE_PARTY_GVG = "/char/changePartyGvg";
	private static readonly string CHANGE_SHIP_GVG = "/char/changeShipGvg";
	private static readonly string GET_MISSION_RESULT = "/quest/end";
	private static readonly string GET_MYPAGE_RESULT = "/mypage/getMypageInfo";
	private static readonly string GET_LOGIN_BONUS = "/mypage/loginBonus";
	private static readonly string GET_SERVER_TIME = "/nativeApi/getServerTime";
	private static readonly string GET_BADGE_COUNT = "/mypage/getBadgeCount";
	private static readonly string GET_MYPAGE_REDIRECT_URL = "/mypage/getRedirectUrl";
	private static readonly string GET_GUILD_DATA_RESULT = "/guild/getGuildData";
	private static readonly string GET_PROFILE_RESULT = "/profile/getProfileData";
	private static readonly string GET_MISSON_USER_DATA = "/quest/getQuestData";
	private static readonly string GET_PARTY_USER_DATA = "/char/partyGvgCharaList";
	private static readonly string UPDATE_USER_CHARACTER_DATA = "/char/getUserCharList";
	private static readonly string GET_GACHA_DATA = "/gacha/getGachaData";
	/// <summary>
	/// This is the only public endpoint path, so code outside this class can also read it.
	/// </summary>
	public static readonly string GET_TUTORIAL_SAVE_POINT = "/tutorial/tutorial_start";
	private static readonly string QUEST_RECOVER = "/quest/recover";
	private static readonly string SELL = "/char/doSell";
	private static readonly string SET_VISITED = "/mypage/set_visited";
	private static readonly string QUEST_STORY = "/quest/getStoryData";
	private static readonly string QUEST_START = "/quest/start";
	private static readonly string GACHA_TOKEN = "/gacha/getToken";

	/// <summary>
	/// There is one endpoint for each GachaType value. All three enum members are present, so the
	/// GachaAPIs[type] lookup in ExecuteGacha always finds a path; a newly added GachaType would
	/// throw KeyNotFoundException there until it is registered here.
	/// </summary>
	private static readonly Dictionary<GachaType, string> gachaapis = new Dictionary<GachaType, string>() { 
		{ GachaType.CRYSTAL, "/gacha/executeCrystalGacha" }, 
		{ GachaType.POINT, "/gacha/executePointGacha" },
		{ GachaType.TICKET, "/gacha/executeTicketGacha" },
	};

	private static Dictionary<GachaType, string> GachaAPIs
	{
		get { return gachaapis; }
	}

	private static readonly string MISSION_INDEX = "/mission/index";
	private static readonly string MISSION_AIRSPACE = "/mission/airspace";
	/// <summary>
	/// The trailing slash means GetMissionMission produces
	/// ".../get_normal_mission_data/?space_id=..." with the query directly after the slash.
	/// </summary>
	private static readonly string MISSION_MISSION = "/mission/get_normal_mission_data/";
	private static readonly string MISSION_SP_MISSION = "/mission/sp_mission";
	private static readonly string MISSION_GET_SP_MISSION_DATA = "/mission/get_sp_mission_data";
	private static readonly string MISSION_STAGE = "/mission/stage";
	private static readonly string MISSION_PARTY = "/mission/party";
	private static readonly string MISSION_START = "/mission/start";
	private static readonly string MISSION_CONSUMEAP = "/mission/consumeAp";
	private static readonly string MISSION_RESULT = "/mission/result";
	private static readonly string MISSION_LOADEND = "/mission/loseEnd";
	private static readonly string MISSION_QUESTCONTINUE = "/mission/questContinue";
	private static readonly string MISSION_RECOVER = "/mission/recover";
	private static readonly string MISSION_STORY = "/mission/story";
	private static readonly string MISSION_STORY_SET = "/mission/setStoryView";
	private static readonly string MISSION_TUTORIAL_END = "/mission/tutorial_end";
	private static readonly string ACTIVATE_POTENTIAL = "/charPotential/activatePotential";

	/// <summary>
	/// The download in progress. SendRequest creates it, Success and CheckReponseStatus read it,
	/// and Success, Error, Retry, RetryCancel and TimeOutRetryCancel dispose it, so it must stay
	/// assigned until one of those paths finishes.
	/// </summary>
	private WWW www;
	/// <summary>
	/// The request being processed. WaitReady sets it just before GO_NEXT, and every later step
	/// reads its url, callbacks, no_retry flag and error fields.
	/// </summary>
	private Request current_request;
	/// <summary>
	/// The Yes/No window that TimeOut and Error add as a component. Retry and the cancel handlers
	/// close it and null it.
	/// </summary>
	private MessageWindowYesNo mw;
	/// <summary>
	/// The state machine whose state names ("Ready", "TimeOut", "Success") and events (GO_NEXT,
	/// POSITIVE, NEGATIVE, TimeOut, Ready) this class reads and sends. It must be assigned before
	/// any request is made, because IsReady dereferences it.
	/// </summary>
	public PlayMakerFSM fsm;
	/// <summary>
	/// Requests waiting to be sent, in FIFO order. The error and cancel paths clear it, and waiters
	/// already started then find it empty and stop.
	/// </summary>
	private Queue<Request> queue = new Queue<Request>();
	/// <summary>
	/// Maps a full request URL to a handler that receives the server error code and message. Error
	/// checks it before any popup or retry window.
	/// </summary>
	private Dictionary<string, Action<int, string>> errorCallback = new Dictionary<string, Action<int, string>>();

	//ギルドボード
	private static readonly string GET_GUILD_BOARD = "/guild/getBoard";
	private static readonly string ADD_GUILD_BOARD_COMMENT = "/guild/addBoardComment";
	private static readonly string DEL_GUILD_BOARD_COMMENT = "/guild/delBoardComment";

	private static readonly string GET_PROFILE_BOARD = "/profile/getBoard";
	private static readonly string ADD_PROFILE_BOARD_COMMENT = "/profile/addBoardComment";
	private static readonly string DEL_PROFILE_BOARD_COMMENT = "/profile/delBoardComment";

	#region URL Param Formater

	/// <summary>
	/// Scratch dictionary shared by every query-string builder. Each builder clears it first and
	/// turns it into a string before SetRequestURL returns, so reuse across calls is fine as long
	/// as the calls stay on the main thread.
	/// </summary>
	private Dictionary<string, string> args_param = new Dictionary<string, string>();
	private List<string> param_list = new List<string>();

	#endregion

	/// <summary>
	/// True only while the machine's active state name is exactly "Ready"; WaitReady polls it once
	/// per frame.
	/// </summary>
	public bool IsReady
	{
		get
		{
			return fsm.ActiveStateName.Equals("Ready");
		}
	}

	/// <summary>
	/// Counts only requests still waiting. WaitReady dequeues a request before sending it, so this
	/// can be true while a request is in flight.
	/// </summary>
	public bool IsQueueEmpty
	{
		get
		{
			return queue.Count == 0;
		}
	}

	/// <summary>
	/// The expected response size in bytes. The update-list response sets it and
	/// ResponceCheckForTimeOutWWW reads it; that wait routine resets it to 0 when it finishes, so
	/// the value affects only the download being waited on next.
	/// </summary>
	private int content_size = 0;

	/// <summary>
	/// The first handler registered for a URL wins; later calls for the same URL return without
	/// replacing it. The key is the full URL, so it matches current_request.url only for requests
	/// sent without a query string, such as the form-based calls that register here.
	/// </summary>
	public void AddErrorCallback(string api, Action<int, string> callback)
	{
		if (errorCallback.ContainsKey(api))
		{
			return;
		}
		errorCallback.Add(api, callback);
	}

	void Start()
	{

	}

	public void GetNativeDataVersion(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + GET_NATIVE_DATA_VERSION;
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// With no_retry set, a timeout sends Ready instead of TimeOut in SendRequest, so the retry
	/// window from TimeOut is not shown for this call.
	/// </summary>
	public void GetTransactionDataApi(string table_arr_json, Action<object> success, Action<string> error, bool no_retry)
	{
		WWWForm form = new WWWForm();
		form.AddField("table", table_arr_json);
		string uri = EnvironmentConfig.BaseURL + GET_TRANSACTION_DATA;
		SetRequestURL(uri, form, success, error, no_retry);
	}

	/// <summary>
	/// ミッションシーン用パーティ編成parameter
	/// </summary>
	/// <param name="chara_id"></param>
	/// <param name="party_id"></param>
	/// <param name="section_id"></param>
	/// <param name="position_id"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void MissionPartyChangeApi(int chara_id, int party_id, int section_id, int position_id, Action<object> success, Action<string> error)
	{
		// Example: chara_id 12, party_id 3, section_id 1, position_id 2 produce
		// "?char_id=12&party_id=3&section_id=1&position_id=2" after the PARTY_CHANGE path, in the
		// dictionary's enumeration order.
		args_param.Clear();
		args_param.Add("char_id", chara_id.ToString());
		args_param.Add("party_id", party_id.ToString());
		args_param.Add("section_id", section_id.ToString());
		args_param.Add("position_id", position_id.ToString());

		string uri = EnvironmentConfig.BaseURL + PARTY_CHANGE + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// ミッションシーン用パーティ編成の解除
	/// </summary>
	/// <param name="party_id"></param>
	/// <param name="position_id"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void MissionPartyUnsetApi(int party_id, int position_id, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("party_id", party_id.ToString());
		args_param.Add("position_id", position_id.ToString());

		string uri = EnvironmentConfig.BaseURL + PARTY_REJECT + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// ギルドバトル用パーティ名編集
	/// </summary>
	/// <param name="party_id"></param>
	/// <param name="partyName"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GvgSetPartyName(int party_id, string partyName, Action<object> success, Action<string> error, Action<int, string> errorCallback)
	{
		WWWForm form = new WWWForm();
		form.AddField("party_id", party_id.ToString());
		form.AddField("name", partyName);

		string uri = EnvironmentConfig.BaseURL + GVG_GET_PARTY_NAME;
		// The handler is keyed by this URL, so a server error on this call goes to errorCallback
		// instead of the generic popup or retry window, and the pending queue is cleared.
		AddErrorCallback(uri, errorCallback);
		SetRequestURL(uri, form, success, error, false);
	}

	/// <summary>
	/// ギルドバトル用パーティ艦船指定
	/// </summary>
	/// <param name="party_id"></param>
	/// <param name="ship_id"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GvgSetPartyShip(int party_id, int ship_id, Action<object> success, Action<string> error)
	{
		WWWForm form = new WWWForm();
		form.AddField("party_id", party_id.ToString());
		form.AddField("ship_id", ship_id.ToString());

		string uri = EnvironmentConfig.BaseURL + GVG_GET_PARTY_SHIP;
		SetRequestURL(uri, form, success, error, false);
	}

	/// <summary>
	/// ギルドバトル用パーティ情報を取得
	/// </summary>
	/// <param name="party_id"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GvgGetParty(int party_id, Action<object> success, Action<string> error)
	{
		WWWForm form = new WWWForm();
		// A negative party_id sends the form without a party_id field; 0 and above are sent.
		if (party_id >= 0)
		{
			form.AddField("party_id", party_id.ToString());
		}

		string uri = EnvironmentConfig.BaseURL + GVG_GET_PARTY;
		SetRequestURL(uri, form, success, error, false);
	}

	/// <summary>
	/// 限界突破の設定（新限界突破と同じ処理を行う。但しエンドポイント参照先が違う）
	/// </summary>
	/// <param name="partyInfo"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GvgSetAwakeningParty(GuildBattlePartyPartyInfo partyInfo, Action<object> success, Action<string> error)
	{
		WWWForm form = new WWWForm();
		form.AddField("party_id", partyInfo.PartyId.ToString());
		// Only the awakening member list and the party id are sent; name, ship and regular members
		// are left to GvgSetParty.
		form.AddField("awake_char_ids", partyInfo.ToStringAwakeningMemberIds());
		string uri = EnvironmentConfig.BaseURL + GVG_SET_AWAKENING_PARTY;
		SetRequestURL(uri, form, success, error, false);
	}


	/// <summary>
	/// ギルドバトル用パーティ編成
	/// </summary>
	/// <param name="partyInfo"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GvgSetParty(GuildBattlePartyPartyInfo partyInfo, Action<object> success, Action<string> error)
	{
		WWWForm form = new WWWForm();
		form.AddField("party_id", partyInfo.PartyId.ToString());
		form.AddField("ship_id", partyInfo.ShipId.ToString());
		form.AddField("name", partyInfo.PartyName);
		form.AddField("char_ids", partyInfo.ToStringMemberIds());
		form.AddField("awake_char_ids", partyInfo.ToStringAwakeningMemberIds());

		string uri = EnvironmentConfig.BaseURL + GVG_SET_PARTY;
		SetRequestURL(uri, form, success, error, false);
	}

	/// <summary>
	/// ビルドアップAPI
	/// </summary>
	/// <param name="char_id"></param>
	/// <param name="char_up_lv"></param>
	/// <param name="quest_skill_up_lv"></param>
	/// <param name="regular_skill_up_lv"></param>
	/// <param name="support_skill_up_lv"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void BuildUpApi(int char_id, int char_up_lv, int quest_skill_up_lv, int regular_skill_up_lv, int support_skill_up_lv, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("char_id", char_id.ToString());
		args_param.Add("char_up_lv", char_up_lv.ToString());
		args_param.Add("quest_skill_up_lv", quest_skill_up_lv.ToString());
		args_param.Add("regular_skill_up_lv", regular_skill_up_lv.ToString());
		args_param.Add("support_skill_up_lv", support_skill_up_lv.ToString());

		string uri = EnvironmentConfig.BaseURL + BUILD_UP + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// キャラ合成API
	/// </summary>
	/// <param name="base_char_id"></param>
	/// <param name="material_char_ids"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void ComposeApi(int base_char_id, List<int> material_char_ids, Action<object> success, Action<string> error)
	{
		// An empty list is rejected with a UnityException before any URL is built.
		if (material_char_ids != null && material_char_ids.Count() == 0)
		{
			throw new UnityException("parameter is empty.");
		}

		args_param.Clear();
		args_param.Add("base_char_id", base_char_id.ToString());
		//material_char_idsがマルチである為、別枠で作る
		string param2 = string.Empty;
		// Multi-value fields cannot go through the dictionary, so each id is appended separately.
		// Example: base 10 with materials [5, 9] gives
		// "?base_char_id=10&material_char_ids[]=5&material_char_ids[]=9".
		material_char_ids.ForEach((char_id) =>
		{
			param2 = param2 + "&material_char_ids[]=" + char_id.ToString();
		});

		string uri = EnvironmentConfig.BaseURL + COMPOSE + BuildQueryParameter(args_param) + param2;
		DebugUtils.Log(uri);
		SetRequestURL(uri, success, error);
	}



	/// <summary>
	/// 艦隊とキャラの検索オート
	/// </summary>
	/// <param name="party_id"></param>
	/// <param name="type"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetPartyAutoFormationInfoApi(int party_id, int type, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		// Party type 1 selects fleet formation on the shared auto-formation endpoint.
		args_param.Add("party_type", "1");	// 艦隊編成用
		args_param.Add("party_id", party_id.ToString());
		args_param.Add("type", type.ToString());

		string uri = EnvironmentConfig.BaseURL + PARTY_AUTO_FORMATION + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// 艦隊オート編成
	/// </summary>
	/// <param name="party_id"></param>
	/// <param name="type"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void DoPartyAutoFormationApi(int party_id, int type, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("party_id", party_id.ToString());
		args_param.Add("type", type.ToString());

		string uri = EnvironmentConfig.BaseURL + DO_PARTY_AUTO_FORMATION + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// 艦隊とキャラの検索オート（ギルド）
	/// </summary>
	/// <param name="party_id"></param>
	/// <param name="ship_id"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetPartyGvGAutoFormationInfoApi(int party_id, int ship_id, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("party_type", "2");	// ギルド用
		args_param.Add("party_id", party_id.ToString());
		args_param.Add("ship_id", ship_id.ToString());

		string uri = EnvironmentConfig.BaseURL + PARTY_GVG_AUTO_FORMATION + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// 艦隊入れ替え
	/// </summary>
	/// <param name="party_id1"></param>
	/// <param name="party_id2"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void ReplacePartyApi(int party_id1, int party_id2, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		// Both ids go into a single comma-joined value. Example: 4 and 7 give "?party_id=4,7".
		args_param.Add("party_id", party_id1 + "," + party_id2);

		string uri = EnvironmentConfig.BaseURL + REPLACE_PARTY + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// ギルド戦オート編成
	/// </summary>
	/// <param name="party_id"></param>
	/// <param name="ship_id"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void DoPartyGvGAutoFormationApi(int party_id, int ship_id, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("party_id", party_id.ToString());
		args_param.Add("ship_id", ship_id.ToString());

		string uri = EnvironmentConfig.BaseURL + DO_PARTY_GVG_AUTO_FORMATION + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// ギルド戦艦船の編成変更
	/// </summary>
	/// <param name="party_id"></param>
	/// <param name="ship_id"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void ChangeShipGvGApi(int party_id, int ship_id, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("party_id", party_id.ToString());
		args_param.Add("ship_id", ship_id.ToString());

		string uri = EnvironmentConfig.BaseURL + CHANGE_SHIP_GVG + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// ギルド戦艦隊の解除
	/// </summary>
	/// <param name="party_id"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void ChangePartyGvGApi(int party_id, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("party_id", party_id.ToString());

		string uri = EnvironmentConfig.BaseURL + CHANGE_PARTY_GVG + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	public void GetMasterDataUpdateListApi(string table_arr_json, Action<object> success, Action<string> error)
	{
		WWWForm form = new WWWForm();
		form.AddField("table", table_arr_json);
		// While the scene named "Download" is loaded, asset=1 is added to the form.
		// GetMasterDataApi applies the same rule.
		if (TFSceneManager.loadedLevelName.Equals("Download"))
		{
			form.AddField("asset", 1);
		}
		string uri = EnvironmentConfig.BaseURL + GET_MASTER_UPDATE_LIST;
		// The caller's success is wrapped so that the "size" field of the response is stored in
		// content_size before success runs. The cast to JsonWrapper relies on Success always
		// passing a JsonWrapper.
		SetRequestURL(uri, form, (res) =>
		{
			Dictionary<string, object> response_hash = (res as JsonWrapper).Dic;
			// content_size feeds the progress estimate in ResponceCheckForTimeOutWWW when the
			// download reports no progress, for example on the master data download that follows.
			this.content_size = DictionaryExtension.GetObject<int>(response_hash, "size", false);
			if (success != null) { success(res); }
		}, error, false);
	}

	public void GetMasterDataApi(string table_arr_json, Action<object> success, Action<string> error)
	{
		WWWForm form = new WWWForm();
		form.AddField("table", table_arr_json);
		if (TFSceneManager.loadedLevelName.Equals("Download"))
		{
			form.AddField("asset", 1);
		}
		string uri = EnvironmentConfig.BaseURL + GET_MASTER_DATA;
		SetRequestURL(uri, form, success, error, false);
	}

	public void UpdateMasterDataApi(string update_at, Action<object> success, Action<string> error)
	{
		WWWForm form = new WWWForm();
		form.AddField("update_at", update_at);
		string uri = EnvironmentConfig.BaseURL + UPDATE_MASTER_DATA;
		SetRequestURL(uri, form, success, error, false);
	}

	/// <summary>
	/// data27～32のみ送る。
	/// </summary>
	/// <param name="score"></param>
	/// <param name="skill_use_num"></param>
	/// <param name="rush_count"></param>
	/// <param name="drop_item_num"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetMissionResultApi(string score, string skill_use_num, string rush_count, string drop_item_num, Action<object> success, Action<string> error)
	{
		args_param.Clear();

		args_param.Add("score", score);
		args_param.Add("skill_use_num", skill_use_num);
		args_param.Add("rush_count", rush_count);

		// drop_item_num is sent only when it is non-empty. score, skill_use_num and rush_count are
		// always added, even if null or empty.
		if (!string.IsNullOrEmpty(drop_item_num))
		{
			args_param.Add("drop_item_num", drop_item_num);
		}
		// The app version is added last, after the optional field, so it appears in every result
		// URL.
		args_param.Add("app_version", CurrentBundleVersion.GetAppVersionForServer());

		string uri = EnvironmentConfig.BaseURL + GET_MISSION_RESULT + BuildQueryParameter(args_param);
		UnityEngine.Debug.Log("mission result api URL ::::: " + uri);
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// ログインボーナス取得
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetLoginBonusApi(Action<object> success, Action<string> error)
	{
		args_param.Clear();

		string uri = EnvironmentConfig.BaseURL + GET_LOGIN_BONUS;
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// マイページをローカルでみるロジック
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetMyPageResultApi(Action<object> success, Action<string> error)
	{
		args_param.Clear();

		// The dictionary is empty here, so BuildQueryParameter returns just "?" and the URL ends
		// in a bare question mark.
		string uri = EnvironmentConfig.BaseURL + GET_MYPAGE_RESULT + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	public void GetGuildDataResultApi(string base_guild_id, Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + GET_GUILD_DATA_RESULT;
		args_param.Clear();
		// 所属ギルド自分でも呼べるので、遷移モードを使い分け
		if (base_guild_id != null)
		{
			args_param.Add("guild_id", base_guild_id);
			uri += BuildQueryParameter(args_param);
		}
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// Returns the URL so that the caller holds the same key under which errorCallback was
	/// registered.
	/// </summary>
	public string GetUserTermsApi(Action<object> success, Action<string> error, Action<int, string> errorCallback)
	{
		string uri = EnvironmentConfig.BaseURL + "/initializeCheck";
		WWWForm form = new WWWForm();
		AddErrorCallback(uri, errorCallback);
		SetRequestURL(uri, form, success, error, false);
		return uri;
	}
	public void UserConfirmTerms(string version, Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + "/initializeCheck/confirmTerms";
		WWWForm form = new WWWForm();
		form.AddField("terms_version", version);
		SetRequestURL(uri, form, success, error, false);
	} 

	/// <summary>
	/// プロフィールAPI
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetProfileResultApi(int userId, Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + GET_PROFILE_RESULT;
		WWWForm form = new WWWForm();
		form.AddField("user_id", userId.ToString());
		SetRequestURL(uri, form, success, error, false);
	}

	public void GetProfileChangeUserNameApi(String userName, Action<object> success, Action<string> error, Action<int, string> errorCallback)
	{
		string uri = EnvironmentConfig.BaseURL + "/profile/doName";
		WWWForm form = new WWWForm();
		form.AddField("name", userName);
		AddErrorCallback(uri, errorCallback);
		SetRequestURL(uri, form, success, error, false);
	}

	public void GetProfileChangeUserMessageApi(String comment, Action<object> success, Action<string> error, Action<int, string> errorCallback)
	{
		string uri = EnvironmentConfig.BaseURL + "/profile/doWord";
		WWWForm form = new WWWForm();
		form.AddField("comment", comment);
		AddErrorCallback(uri, errorCallback);
		SetRequestURL(uri, form, success, error, false);
	}

	/// <summary>
	/// ガチャ定配情報
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetGachaTopBonusSheet(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + "/gacha/getBonusSheet";
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// 時刻取得
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetServerTime(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + GET_SERVER_TIME;
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// バッジカウント数の取得
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetBadgeCount(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + GET_BADGE_COUNT;
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// リダイレクトが必要かを取得します
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetMyPageRedirectUrl(Action<object> success, Action<string> error)
	{
		DebugUtils.Log("GetMyPageRedirectUrl");
		string uri = EnvironmentConfig.BaseURL + GET_MYPAGE_REDIRECT_URL;
		SetRequestURL(uri, success, error);
		DebugUtils.Log("SetRequestURL GetMyPageRedirectUrl");
	}

	/// <summary>
	/// リダイレクトが必要かを取得します
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	private void GetLoginRedirectUrl(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + GET_MYPAGE_REDIRECT_URL + "?data=1";
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// リダイレクトが必要かをAPIから取得
	/// リダイレクトが必要であればシーン遷移
	/// リダイレクトが不要であればdelegateを実行する
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetLoginRedirectApi(Action success, Action error = null)
	{
		// The response is expected to be a JsonWrapper with a parsed Dic. success is invoked
		// without a null check, so callers must pass one.
		GetLoginRedirectUrl((json) =>
		{
			Dictionary<string, object> response_hash = (json as JsonWrapper).Dic;
			// Without a redirect_url key, or with a null or empty value, the flow falls through to
			// success().
			if (response_hash.ContainsKey("redirect_url"))
			{
				if (response_hash != null)
				{
					string redirect_url = DictionaryExtension.GetObject<string>(response_hash, "redirect_url", false);
					// The login bonus path is handled by its own scene change, not the webview,
					// and success is not called.
					if (redirect_url == "/mypage/loginBonus")
					{
						MyPageSceneManager.ChangeSceneToLoginBonus();
						return;
					}
					if (redirect_url != null && redirect_url != string.Empty)
					{
						redirect_url = !redirect_url.Contains("http://") ? EnvironmentConfig.BaseURL + redirect_url : redirect_url;
						BaseSingleton<GameWork>.Instance.simple_webview_url = redirect_url;
						MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, redirect_url, string.Empty, null);
						return;
					}
				}
				success();
			}
			else
			{
				success();
			}
		}, (errorLog) =>
		{
			// The optional error action runs first, and then the server error text is logged.
			if (error != null) { error(); }
			UnityEngine.Debug.LogError(errorLog);
		});
	}

	/// <summary>
	/// ユーザー情報取得API キャラ一覧のみ
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetUserDataOnlyCharacters(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + UPDATE_USER_CHARACTER_DATA;
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// WebView開始時に呼ぶ
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetUserDataAtBackFromWebView(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + GET_MISSON_USER_DATA;
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// QUESTのエリアを検索する
	/// </summary>
	/// <param name="stage_id"> </param>
	public void GetQuestAreaData(int stage_id, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("stage_id", stage_id.ToString());

		// This uses QuestAreaURL instead of BaseURL, so this request goes to a separately
		// configured base address.
		string uri = EnvironmentConfig.QuestAreaURL + BuildQueryParameter(args_param);
		UnityEngine.Debug.Log("url ::::: " + uri);

		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// WebView戻る時に呼ぶ
	/// ギルド、編成、ユーザー情報画面で利用する編成情報を取得する
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetUserDataAtSynchronize(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + GET_PARTY_USER_DATA;
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// ガチャ画面開始時に呼ぶ
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetGachaData(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + GET_GACHA_DATA;
		SetRequestURL(uri, success, error);
	}

	public void GetTutorialSavePoint(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + GET_TUTORIAL_SAVE_POINT;
		SetRequestURL(uri, success, error);
	}

	public void GetMissonTutorialEnd(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + MISSION_TUTORIAL_END;
		SetRequestURL(uri, success, error);
	}

	public void QuestRecover(string use, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("use", use);
		string uri = EnvironmentConfig.BaseURL + QUEST_RECOVER + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	public void Sell(int char_id, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("char_id", char_id.ToString());
		args_param.Add("flg", "1");
		string uri = EnvironmentConfig.BaseURL + SELL + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// イラストコレクションで取得できるCP情報を取得
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetTreasureRoute(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + "/gacha/getTreasureRoute";
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// イラストコレクションで取得できるCPを取得できるかを確認
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void GetCanTreasureRoute(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + "/gacha/canTreasureRoute";
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// イラストコレクションでCPを取得
	/// </summary>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void ExecuteTreasureRouteApi(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + "/gacha/executeTreasureRoute";
		SetRequestURL(uri, success, error);
	}

	public void GetGachaToken(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + GACHA_TOKEN;
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// Executes the gacha.
	/// GachaAPIs enum
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="token">Token.</param>
	/// <param name="gachaCount">Gacha count.</param>
	/// <param name="success">Success.</param>
	/// <param name="error">Error.</param>
	private void ExecuteGacha(GachaType type, int gachaId, string token, int gachaCount, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		// Ticket gachas send the id under "ticketId" and the others under "gachaId". Example:
		// TICKET with id 30 gives "?ticketId=30&gachaCount=...&token=...".
		string param_name = type == GachaType.TICKET ? "ticketId" : "gachaId";
		args_param.Add(param_name, gachaId.ToString());
		args_param.Add("gachaCount", gachaCount.ToString());
		args_param.Add("token", token);
		// The token from GetGachaToken is passed straight through in the query.
		string uri = EnvironmentConfig.BaseURL + GachaAPIs[type] + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// This overload sends both ids and always uses the ticket endpoint; ExecuteTabTicketGacha
	/// reaches it.
	/// </summary>
	private void ExecuteGacha(int gachaId, int ticketId, string token, int gachaCount, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("gachaId", gachaId.ToString());
		args_param.Add("ticketId", ticketId.ToString());
		args_param.Add("gachaCount", gachaCount.ToString());
		args_param.Add("token", token);
		string uri = EnvironmentConfig.BaseURL + GachaAPIs[GachaType.TICKET] + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	public void SceneTransitionsIncludeStory(string stage_id, string area_id, string party_id, string stageClear, string story_type, string isNextStage, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("stage_id", stage_id);
		args_param.Add("area_id", area_id);
		args_param.Add("party_id", party_id);
		args_param.Add("stageClear", stageClear);
		args_param.Add("story_type", story_type);
		args_param.Add("isNextStage", isNextStage);
		string uri = EnvironmentConfig.BaseURL + QUEST_STORY + BuildQueryParameter(args_param);
		DebugUtils.Log("■ SceneTransitionsIncludeStory url="+uri);
		SetRequestURL(uri, success, error);
	}

	public void QuestStart(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + QUEST_START;
		DebugUtils.Log("■ QuestStart url="+uri);
		SetRequestURL(uri, success, error);
	}

	public void ExecutePointGacha(int gachaId, string token, int gachaCount, Action<object> success, Action<string> error)
	{
		ExecuteGacha(GachaType.POINT, gachaId, token, gachaCount, success, error);
	}

	public void ExecuteCrystalGacha(int gachaId, string token, int gachaCount, Action<object> success, Action<string> error)
	{
		ExecuteGacha(GachaType.CRYSTAL, gachaId, token, gachaCount, success, error);
	}

	public void ExecuteTicketGacha(int ticketId, string token, int gachaCount, Action<object> success, Action<string> error)
	{
		// ticketId goes into ExecuteGacha's gachaId parameter; the TICKET type then names it
		// "ticketId" in the query.
		ExecuteGacha(GachaType.TICKET, ticketId, token, gachaCount, success, error);
	}

	public void ExecuteTabTicketGacha(int gachaId, int ticketId, string token, int gachaCount, Action<object> success, Action<string> error)
	{
		ExecuteGacha(gachaId, ticketId, token, gachaCount, success, error);
	}

	public void SetVisited(string column_name, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("col", column_name);
		string uri = EnvironmentConfig.BaseURL + SET_VISITED + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	public void GetMissionIndex(int method, Action<object> success, Action<string> error)
	{
		// The method number is appended by hand instead of through BuildQueryParameter, so the
		// shared args_param is untouched.
		string uri = EnvironmentConfig.BaseURL + MISSION_INDEX + "?method=" + method;

		UnityEngine.Debug.Log("url ::::: " + uri);
		SetRequestURL(uri, success, error);
	}

	public void GetMissionAirSpace(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + MISSION_AIRSPACE;
		DebugUtils.Log("url ::::: " + uri);
		SetRequestURL(uri, success, error);
	}

	public void GetMissionMission(string airspace_id, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("space_id", airspace_id);

		string uri = EnvironmentConfig.BaseURL + MISSION_MISSION + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	public void GetMissionSpMission(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + MISSION_SP_MISSION;
		UnityEngine.Debug.Log("url ::::: " + uri);
		SetRequestURL(uri, success, error);
	}

	public void GetMissionGetSpMissionData(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + MISSION_GET_SP_MISSION_DATA;
		SetRequestURL(uri, success, error);
	}

	public void GetMissionStage(string airspace_id, string mission_id, string tips_id, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("space_id", airspace_id);
		args_param.Add("mission_id", mission_id);
		args_param.Add("tips_type", tips_id);

		string uri = EnvironmentConfig.BaseURL + MISSION_STAGE + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	public void GetMissionParty(string airspace_id, string mission_id, string stage_id, string user_boss_id, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("space_id", airspace_id);
		args_param.Add("mission_id", mission_id);
		args_param.Add("stage_id", stage_id);
		// The boss id is added only when it is not an empty string; an empty value leaves the key
		// out of the query.
		if (user_boss_id != string.Empty)
		{
			args_param.Add("user_boss_id", user_boss_id);
		}

		string uri = EnvironmentConfig.BaseURL + MISSION_PARTY + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	public void GetMissionStart(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + MISSION_START;
		SetRequestURL(uri, success, error);
	}

	public void GetMissionConsumeap(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + MISSION_CONSUMEAP;
		SetRequestURL(uri, success, error);
	}

	public void GetMissionResult(string player_id, string airspace_id, string mission_id, string stage_id, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("data1", player_id);


		string uri = EnvironmentConfig.BaseURL + MISSION_RESULT + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	public void GetMissionLoadEnd(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + MISSION_LOADEND;
		SetRequestURL(uri, success, error);
	}

	public void GetMissionQuestContinue(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + MISSION_QUESTCONTINUE;
		SetRequestURL(uri, success, error);
	}

	public void GetMissionRecover(string plusUrl, Action<object> success, Action<string> error)
	{
		// plusUrl is appended directly after the path, so the caller supplies its own "?" or "/"
		// and any parameters.
		string uri = EnvironmentConfig.BaseURL + MISSION_RECOVER + plusUrl;
		SetRequestURL(uri, success, error);
	}

	public void GetMissionStory(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + MISSION_STORY;
		SetRequestURL(uri, success, error);
	}

	public void SetStoryView(string story_id, Action<object> success, Action<string> error)
	{
		args_param.Clear();
		args_param.Add("story_id", story_id);
		string uri = EnvironmentConfig.BaseURL + MISSION_STORY_SET + BuildQueryParameter(args_param);
		SetRequestURL(uri, success, error);
	}

	/// <summary>
	/// ポテンシャル開放API
	/// </summary>
	/// <param name="chara_id"></param>
	/// <param name="use_items"></param>
	/// <param name="success"></param>
	/// <param name="error"></param>
	public void ActivatePotential(int chara_id, List<Dictionary<string, int>> use_items, Action<object> success, Action<string> error)
	{
		WWWForm form = new WWWForm();
		form.AddField("char_id", chara_id.ToString());

		// Each entry must hold "item_id" and "amount" keys, or the indexer throws
		// KeyNotFoundException. Example: two items give use_items[0][item_id],
		// use_items[0][amount], use_items[1][item_id], use_items[1][amount].
		for (int i = 0; i < use_items.Count; i++)
		{
			form.AddField("use_items[" + i.ToString() + "][item_id]", use_items[i]["item_id"].ToString());
			form.AddField("use_items[" + i.ToString() + "][amount]", use_items[i]["amount"].ToString());
		}

		string uri = EnvironmentConfig.BaseURL + ACTIVATE_POTENTIAL;
		SetRequestURL(uri, form, success, error, false);
	}

	public void GetGuildBoard(Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + GET_GUILD_BOARD;
		SetRequestURL(uri, success, error);
	}

	public void AddGuildBoardComment(int type, string comment, int stampId, Action<object> success, Action<string> error, Action<int, string> errorCallback)
	{
		string uri = EnvironmentConfig.BaseURL + ADD_GUILD_BOARD_COMMENT;
		WWWForm form = new WWWForm();
		// Numbers are turned into strings by concatenation with "" before being added to the form.
		form.AddField("type", "" + type);
		form.AddField("comment", comment);
		form.AddField("stamp_id", "" + stampId);

		AddErrorCallback(uri, errorCallback);
		SetRequestURL(uri, form, success, error, false);
	}

	public void DelGuildBoardComment(int commentId, Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + DEL_GUILD_BOARD_COMMENT;
		WWWForm form = new WWWForm();
		form.AddField("id", "" + commentId);

		SetRequestURL(uri, form, success, error, false);
	}

	public void GetProfileBoard(int userId, Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + GET_PROFILE_BOARD;
		WWWForm form = new WWWForm();
		form.AddField("user_id", "" + userId);

		SetRequestURL(uri, form, success, error, false);
	}

	public void AddProfileBoardComment(int type, string comment, int stampId, int userId, Action<object> success, Action<string> error, Action<int, string> errorCallback)
	{
		string uri = EnvironmentConfig.BaseURL + ADD_PROFILE_BOARD_COMMENT;
		WWWForm form = new WWWForm();
		form.AddField("type", "" + type);
		form.AddField("comment", comment);
		form.AddField("stamp_id", "" + stampId);
		form.AddField("user_id", "" + userId);

		AddErrorCallback(uri, errorCallback);
		SetRequestURL(uri, form, success, error, false);
	}

	public void DelProfileBoardComment(int commentId, int userId, int wirteUserId, Action<object> success, Action<string> error)
	{
		string uri = EnvironmentConfig.BaseURL + DEL_PROFILE_BOARD_COMMENT;
		WWWForm form = new WWWForm();
		form.AddField("id", "" + commentId);
		form.AddField("user_id", "" + userId);
		form.AddField("write_user_id", "" + wirteUserId);

		SetRequestURL(uri, form, success, error, false);
	}


	/// <summary>
	/// queryパラメーターの作成
	/// </summary>
	/// <param name="args_param"></param>
	/// <returns></returns>
	private string BuildQueryParameter(Dictionary<string, string> args_param)
	{
		// param_list is shared scratch storage, cleared on each call. The result is a new string,
		// so the next call can clear it safely.
		param_list.Clear();
		args_param.Each((pair, i) =>
		{
			param_list.Add(pair.Key + "=" + pair.Value);
		});
		// Pairs are joined as key=value with "&", in the dictionary's enumeration order, and
		// values are inserted as given. An empty dictionary yields "?".
		return "?" + string.Join("&", param_list.ToArray());
	}

	/// <summary>
	/// Enqueueing and starting the waiter must stay paired. A request queued without a waiter would
	/// never be sent, and a waiter without a request ends without sending anything.
	/// </summary>
	private void SetRequestURL(string url, WWWForm data, Action<object> success, Action<string> error, bool no_retry = false)
	{
		DebugUtils.Log("queue.Enqueue : " + url);
		// Every request, GET or POST, goes through this one queue. A null data form is the marker
		// for a query-string request.
		queue.Enqueue(new Request(url, data, success, error, no_retry));
		DebugUtils.Log("リクエスト内容をセット");
		// One waiter is started per enqueue, which keeps the number of waiters equal to the number
		// of queued requests.
		StartCoroutine(WaitReady());
		DebugUtils.Log("リクエストを開始");
	}

	private void SetRequestURL(string url, Action<object> success, Action<string> error)
	{
		// This overload always queues with no_retry false, so a timeout takes the TimeOut retry
		// path.
		SetRequestURL(url, null, success, error);
	}

	private IEnumerator WaitReady()
	{
		DebugUtils.Log("WaitReady : fsm_state : " + fsm.ActiveStateName);
		// Checks once per frame at end of frame until the machine's active state is Ready.
		while (!IsReady)
		{
			yield return new WaitForEndOfFrame();
		}

		// The dequeued item comes from the queue head, not necessarily the request that started
		// this coroutine. A waiter left over after the queue was cleared ends without sending.
		if (queue.Count == 0)
		{
			yield break;
		}
		// Several waiters can be pending at once. Whichever one sees Ready first takes the oldest
		// request.
		Request req = queue.Dequeue();
		DebugUtils.Log("queue.Dequeue : " + req.url);

		current_request = req;
		// current_request is set before GO_NEXT so the states that follow read the request just
		// dequeued.
		fsm.SendEvent("GO_NEXT");
	}

	/// <summary>
	/// Holds one call's URL, optional POST form, callbacks and retry flag, plus the error details
	/// that CheckReponseStatus fills in.
	/// </summary>
	public class Request
	{
		public string url;
		public WWWForm post_data;
		public Action<object> success;
		public Action<string> error;
		public bool no_retry;

		public string errorMessage;
		/// <summary>
		/// -1 means no server error code was received. Error uses this to choose between the popup
		/// path and the retry window.
		/// </summary>
		public int errorCode = -1;

		/// <summary>
		/// Unlike the other two constructors, this one also resets errorMessage and errorCode
		/// explicitly; the others rely on the field initialisers, which give the same values.
		/// </summary>
		public Request(string url, Action<object> success, Action<string> error)
		{
			this.url = url;
			this.post_data = null;
			this.success = success;
			this.error = error;
			this.no_retry = false;
			this.errorCode = -1;
			this.errorMessage = null;
		}

		public Request(string url, WWWForm post_data, Action<object> success, Action<string> error)
		{
			this.url = url;
			this.post_data = post_data;
			this.success = success;
			this.error = error;
			this.no_retry = false;
		}

		public Request(string url, WWWForm post_data, Action<object> success, Action<string> error, bool no_retry)
		{
			this.url = url;
			this.post_data = post_data;
			this.success = success;
			this.error = error;
			this.no_retry = no_retry;
		}
	}

	private IEnumerator SendRequest()
	{
		DebugUtils.Log("request url : " + current_request.url);
		// HttpClient.CreateWWW receives the form when there is one. Requests queued without a form
		// pass null here.
		this.www = HttpClient.CreateWWW(current_request.url, current_request.post_data);

		//タイムアウト時間設定
		//マスターデータ取得・更新の時はタイムアウト時間を延長する
		float timeoutFinal = timeOutTime;
		if (this.www.url.Equals(EnvironmentConfig.BaseURL + GET_MASTER_DATA))
		{
			timeoutFinal = timeOutTimeMaster;
		}
		else if (this.www.url.Equals(EnvironmentConfig.BaseURL + UPDATE_MASTER_DATA))
		{
			timeoutFinal = timeOutTimeMaster;
		}
		yield return StartCoroutine(
			ResponceCheckForTimeOutWWW(
				this.www,
				timeoutFinal,
				() => {
					// no_retry requests send Ready instead of TimeOut, so they skip the TimeOut
					// window with Retry and TimeOutRetryCancel.
					if (!current_request.no_retry)
					{
						fsm.SendEvent("TimeOut");
					}
					else
					{
						this.fsm.SendEvent("Ready");
					}
				}
			)
		);

		// Waits one frame so that the event sent by the timeout callback has been applied before
		// the state name is checked.
		yield return null;

		if (fsm.ActiveStateName != "TimeOut")
		{
			if (!string.IsNullOrEmpty(www.error))
			{
				fsm.SendEvent("NEGATIVE");
			}
			else
			{
				fsm.SendEvent("POSITIVE");
			}
		}
	}

	/// <summary>
	/// Classifies the finished download. On SUCCESS the request's success callback gets the wrapper
	/// before www is disposed, so callbacks may still read the response. success is called without
	/// a null check.
	/// </summary>
	private void Success()
	{
		JsonWrapper jsonWrapper = new JsonWrapper();
		ENUM_CORRESPOND_STATUS reponse_status = CheckReponseStatus(this.www, jsonWrapper);
		switch (reponse_status)
		{
			case ENUM_CORRESPOND_STATUS.SUCCESS:
				current_request.success(jsonWrapper);
				this.www.Dispose();
				fsm.SendEvent("GO_NEXT");
				DebugUtils.Log("Success GO_NEXT");
				break;

			case ENUM_CORRESPOND_STATUS.ERROR:
				Error();
				break;

			// The scene change and webview URL were already set in CheckReponseStatus, so no
			// callback is invoked; the machine is simply advanced.
			case ENUM_CORRESPOND_STATUS.REDIRECT:
				DebugUtils.Log("Success Redirect Action");
				this.www.Dispose();
				fsm.SendEvent("GO_NEXT");
				break;
		}
	}

	/// <summary>
	/// Runs after a timeout that allows retries. The window appears after 0.5 seconds with Retry
	/// and TimeOutRetryCancel as its two buttons.
	/// </summary>
	private void TimeOut()
	{
		DebugUtils.LogWarning("TimeOut");
		this.WaitThenCallbackRoutine(0.5f, () =>
		{
			if (BaseSingleton<Loading>.Instance != null)
			{
				BaseSingleton<Loading>.Instance.ScalerActivate = false;
			}

			//force display a message window.
			mw = this.gameObject.AddComponent<MessageWindowYesNo>();
			mw.Open(SystemStrings.CommunicationFailedMessage, new MessageWindow.CallbackButton(Retry), new MessageWindow.CallbackButton(TimeOutRetryCancel), null, 720, 300);
			// The window and all its children move to the "Top" layer so it draws on that layer
			// instead of its default one.
			mw.WindowObj.layer = LayerMask.NameToLayer("Top");
			NGUITools.SetChildLayer(mw.WindowObj.transform, LayerMask.NameToLayer("Top"));

		});
	}

	/// <summary>
	/// Handles failures both from a NEGATIVE transfer and from an ERROR classification in Success.
	/// Priority is a registered URL handler first, then the error popup when a server code exists
	/// and the popup is usable, and otherwise the Yes/No retry window.
	/// </summary>
	private void Error()
	{
		// When Success calls Error, the active state is still named Success, so GO_NEXT is sent
		// first before the error handling below.
		if (string.Equals(this.fsm.ActiveStateName, "Success"))
		{
			this.fsm.SendEvent("GO_NEXT");
		}

		if (errorCallback.ContainsKey(current_request.url))
		{
			// Taking an error path drops every queued request. Waiters already started end without
			// sending.
			queue.Clear();
			this.www.Dispose();
			fsm.SendEvent("NEGATIVE");
			// The handler runs last, after the queue is cleared, www is disposed and NEGATIVE is
			// sent. It gets errorCode -1 and a null message when the response had no "error"
			// field.
			errorCallback[current_request.url](current_request.errorCode, current_request.errorMessage);
		}
		else if (current_request.errorCode != -1 && ApiErrorPopupManager.CanUsePopupWindow)
		{
			// This path needs a server error code (not -1) and an available popup window, and it
			// hides the loading screen after opening the popup.
			queue.Clear();
			this.www.Dispose();
			fsm.SendEvent("NEGATIVE");
			ApiErrorPopupManager.OpenPopup(current_request.errorCode, current_request.errorMessage, null);
			BaseSingleton<Loading>.Instance.SetActive(false);
		}
		else
		{
			// The fallback for transport errors or responses without a code: after 0.5 seconds a
			// window offers Retry and RetryCancel.
			this.WaitThenCallbackRoutine(0.5f, () =>
			{
				if (BaseSingleton<Loading>.Instance != null)
				{
					BaseSingleton<Loading>.Instance.ScalerActivate = false;
				}

				//force display a message window.
				mw = this.gameObject.AddComponent<MessageWindowYesNo>();
				mw.Open(SystemStrings.CommunicationFailedMessage, new MessageWindow.CallbackButton(Retry), new MessageWindow.CallbackButton(RetryCancel), null, 720, 300);
				mw.WindowObj.layer = LayerMask.NameToLayer("Top");
				NGUITools.SetChildLayer(mw.WindowObj.transform, LayerMask.NameToLayer("Top"));
			});
		}
	}

	/// <summary>
	/// Restores the loading indicator, closes the window and disposes the failed download.
	/// current_request is not replaced, so the retry sends the same request again through the
	/// machine.
	/// </summary>
	private void Retry()
	{
		if (BaseSingleton<Loading>.Instance != null)
		{
			BaseSingleton<Loading>.Instance.ScalerActivate = true;
		}
		mw.Close();
		mw = null;

		this.www.Dispose();
		// ← IEnumeratorの途中で呼び出された場合、Sendできない。
		if (string.Equals(this.fsm.ActiveStateName, "Ready"))
		{
			// In the Ready state the retry goes forward with GO_NEXT; in any other state POSITIVE
			// is sent.
			this.fsm.SendEvent("GO_NEXT");
		}
		else
		{
			this.fsm.SendEvent("POSITIVE");
		}
	}

	/// <summary>
	/// Gives up on the failed request: the window is closed, the caller's error callback is
	/// notified, pending requests are dropped, the loading screen is hidden and the "Top" scene is
	/// loaded.
	/// </summary>
	private void RetryCancel()
	{
		if (BaseSingleton<Loading>.Instance != null)
		{
			BaseSingleton<Loading>.Instance.ScalerActivate = true;
		}
		mw.Close();
		mw = null;

		current_request.error(this.www.error);

		queue.Clear();
		this.www.Dispose();

		if (BaseSingleton<Loading>.Instance != null)
		{
			BaseSingleton<Loading>.Instance.SetActive(false);
		}

		// The scene change is requested before NEGATIVE is sent to the machine.
		TFSceneManager.ChangeScene("Top", false);
		fsm.SendEvent("NEGATIVE");
	}

	/// <summary>
	/// The cancel path for the TimeOut window. Unlike RetryCancel, it does not call the request's
	/// error callback or send a machine event; it drops the queue, hides loading and loads the
	/// "Top" scene.
	/// </summary>
	private void TimeOutRetryCancel()
	{
		mw.Close();
		mw = null;

		queue.Clear();
		this.www.Dispose();

		if (BaseSingleton<Loading>.Instance != null)
		{
			BaseSingleton<Loading>.Instance.SetActive(false);
		}
		TFSceneManager.ChangeScene("Top", false);
	}

	/// <summary>
	/// CheckReponseStatus returns one of these. Success then calls the request's callback for
	/// SUCCESS, calls Error for ERROR, and only advances the machine for REDIRECT.
	/// </summary>
	private enum ENUM_CORRESPOND_STATUS
	{
		SUCCESS,
		ERROR,
		REDIRECT
	}

	public enum GachaType
	{
		CRYSTAL,
		POINT,
		TICKET
	}
		
	/// <summary>
	/// レスポンス情報からステータスコードに応じたアクションを起こす
	/// 出力が必要な場合out_jsonに値を積む
	/// </summary>
	/// <returns>
	/// 成功：SUCCESS
	/// 異常事態発生：ERROR
	/// サーバサイドでリダイレクト：REDIRECT
	/// </returns>
	/// <param name="www">Www.</param>
	/// <param name="out_json">Out json number.</param>
	private ENUM_CORRESPOND_STATUS CheckReponseStatus(WWW www, JsonWrapper out_json)
	{
		try
		{
			// Reads the "STATUS" response header. A missing header throws, and the catch below
			// then treats the response as SUCCESS.
			string status_code = www.responseHeaders["STATUS"];
			DebugUtils.Log("status_code : " + status_code);
			// HTTP判定
			if (!status_code.Contains("200"))
			{
				// Any status line without "200" counts as an error. Example: "HTTP/1.1 500
				// Internal Server Error" returns ERROR.
				return ENUM_CORRESPOND_STATUS.ERROR;
			}
			// HTML判定
			string body = www.text;
			// A body starting with "<" is taken as HTML, not API output, and is an error.
			if (body.StartsWith("<"))
			{
				return ENUM_CORRESPOND_STATUS.ERROR;
			}

			// The raw text is stored for every non-HTML body, including bodies that are not JSON.
			if (out_json != null)
			{
				out_json.Text = www.text;
			}

			// JSON判定
			if (body.StartsWith("{"))
			{
				// Only bodies starting with "{" are parsed. The parsed dictionary goes into
				// out_json.Dic, which the success callbacks read.
				Dictionary<string, object> parsed_hash = DataSerializer.Deserialize(body);
				// A missing "status" field reads as the default int 0, which falls to the SUCCESS
				// branch below.
				int response_status = DictionaryExtension.GetObject<int>(parsed_hash, "status", false);
				if (out_json != null)
				{
					out_json.Dic = parsed_hash;
				}

				switch (response_status)
				{
					// status 1 is a server-side error. Example:
					// {"status":1,"error":105,"error_message":"..."} sets errorCode 105 and the
					// message. Without an "error" field the code stays -1, and Error then uses the
					// retry window instead of the popup.
					case 1:
						DebugUtils.Log("server side error ENUM_CORRESPOND_STATUS.ERROR");
						if (parsed_hash.ContainsKey("error"))
						{
							if (parsed_hash.ContainsKey("error_message"))
							{
								this.current_request.errorMessage = DictionaryExtension.GetObject<string>(parsed_hash, "error_message", false);
							}
							else
							{
								current_request.errorMessage = null;
							}
							this.current_request.errorCode = DictionaryExtension.GetObject<int>(parsed_hash, "error", false);
						}
						else 
						{
							this.current_request.errorCode = -1;
						}
						return ENUM_CORRESPOND_STATUS.ERROR;
					// リダイレクト要求 BaseURLを付与する必要がある
					case 2:
						// status 2 is a redirect. The "url" path is prefixed with BaseURL, stored
						// in GameWork and opened in the webview scene at once, before Success
						// runs.
						string path = DictionaryExtension.GetObject<string>(parsed_hash, "url", false);
						BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.BaseURL + path;
						TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW,false);
						DebugUtils.Log("ENUM_CORRESPOND_STATUS.REDIRECT url =" + BaseSingleton<GameWork>.Instance.simple_webview_url);
						return ENUM_CORRESPOND_STATUS.REDIRECT;
					// Any other status value, such as 0 from a missing field, is treated as
					// success.
					default:
						DebugUtils.Log("default ENUM_CORRESPOND_STATUS.SUCCESS");
						return ENUM_CORRESPOND_STATUS.SUCCESS;
				}
			}
			// 文字カラ判定(APIで空文字が返ってくる場合あり)
			else
			{
				// Non-JSON, non-HTML bodies, including an empty body, are accepted as success, and
				// the success callback gets the wrapper without Dic.
				return ENUM_CORRESPOND_STATUS.SUCCESS;
			}
		}
		catch (Exception e)
		{
			DebugUtils.LogWarning(e.Message);
			// Any exception while inspecting the response is only logged as a warning, and the
			// request is reported as SUCCESS.
			return ENUM_CORRESPOND_STATUS.SUCCESS;
		}
	}


	/// <summary>
	/// レスポンスにタイムアウト設定を行う
	/// timeout時間とCallbackWhenTimeoutに設定出来る
	/// 
	/// wwwに巨大データが返ってくるときにtimeoutになる時があるため、
	/// 受信が進んでいる場合はタイムアウトの計測をやり直す。
	/// </summary>
	/// <returns>The for timeout Www.</returns>
	/// <param name="www">Www.</param>
	/// <param name="timeout">Timeout.</param>
	/// <param name="CallbackWhenTimeout">Callback when timeout.</param>
	private IEnumerator ResponceCheckForTimeOutWWW(WWW www, float timeout, Action CallbackWhenTimeout)
	{
		// The timer starts at the request time and restarts whenever progress changes, so the
		// timeout counts seconds without progress, not total download time.
		float requestTime = Time.time;
		float current_progress = www.progress;
		float www_progress = 0f;
		while (!www.isDone)
		{
			// 受信中に進捗が取れない場合があるため、受信バイト数から自前で計算
			www_progress = www.progress;
			if (www_progress == 0f && content_size > 0)
			{
				www_progress = (float)www.bytesDownloaded / (float)content_size;
			}

			// 進捗が変化していればタイムアウトの計測をやり直す
			if (current_progress != www_progress)
			{
				// Any change in progress, up or down, restarts the timeout window.
				current_progress = www_progress;
				requestTime = Time.time;
			}

			// While under the limit the loop yields one frame. Example: with a timeout of 10 and
			// no progress since a time of 3.0, the callback fires at the first frame where
			// Time.time reaches 13.0.
			if (Time.time - requestTime < timeout)
			{
				yield return null;
			}
			else
			{
				DebugUtils.Log("www timeout.");
				// The callback runs at most once, and the loop then breaks. content_size is also
				// cleared here, in addition to the reset after the loop.
				CallbackWhenTimeout();
				this.content_size = 0;
				break;
			}
		}

		// Reset on every exit so a size from one update-list response does not apply to later
		// downloads.
		this.content_size = 0;
		yield return null;
	}
}
