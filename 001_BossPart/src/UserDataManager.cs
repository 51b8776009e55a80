/*
 * Keeps the player's server-side tables in memory and refreshes them table by table. Screens call
 * CheckPatternForReservation with a pattern name or URL path, which adds table names to
 * reserved_list. A request method then copies that list, MakeApiParameter pairs each name with its
 * last-updated stamp from table_updated_set, and the transaction API is called. On success the
 * names that were sent leave reserved_list, Init copies the reply's getData tables into the raw
 * data buffer and stores the new stamps, and LoadRelationalInformation turns data into the typed
 * collections and clears NowLoading. The quest, mission-result and scene calls skip Init and merge
 * reply keys straight into data; endAction and errorAction hold the callbacks of whichever request
 * set them last.
 */
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Other code reaches the single instance through BaseSingleton&lt;UserDataManager&gt;.Instance, as
/// UpdateParty does below.
/// </summary>
public class UserDataManager : BaseSingleton<UserDataManager>
{
    #region USER_DATA
    /// <summary>
    /// ユーザー情報
    /// </summary>
    public TUser User { get; private set; }

    /// <summary>
    /// ユーザーギルド情報
    /// </summary>
    public TUserGvgInfo UserGvgInfo { get; private set; }

	/// <summary>
	/// ユーザークルー情報(クルー改変)
	/// </summary>
	public TUserGvgSupportRequest UserGvgSupportRequest { get; private set; }

    /// <summary>
    /// ユーザーキャラ情報
    /// </summary>
    public Dictionary<int, TUserChar> UserChars { get; private set; }

    /// <summary>
    /// 指定したキャラの所持データを返す
    /// 所持していない場合はnullを返す
    /// </summary>
    /// <returns>The user char.</returns>
    /// <param name="charId">Char identifier.</param>
    public TUserChar GetUserChar(int charId)
    {
        // Membership is checked first, so an id that is not held logs an error and yields null
        // instead of the KeyNotFoundException the indexer would throw.
        if (!UserChars.ContainsKey(charId))
        {
            Debug.LogError("所持していないキャラ " + charId);
            return null;
        }

        return UserChars[charId];
    }

    /// <summary>
    /// キャラ所持概念選択情報
    /// </summary>
    public Dictionary<int, TUserSelect> UserSelects { get; private set; }

    /// <summary>
    /// キャラ船舶情報
    /// </summary>
    public Dictionary<int, TUserShip> UserShips { get; private set; }

    /// <summary>
    /// キャラ船舶パーツセットテーブル
    /// </summary>
    public List<TUserPartsSet> UserPartsSets { get; private set; }

    /// <summary>
    /// ユーザーパーティ情報
    /// </summary>
    public List<TUserParty> UserParties { get; private set; }

	/// <summary>
	/// ユーザーパーティ情報
	/// </summary>
	public Dictionary<int, TUserPartyInfo> UserPartyInfos { get; private set; }
	/// <summary>
	/// LoadRelationalInformation rebuilds both GvG collections from scratch whenever their table is
	/// in data; the info map is keyed by PartyId.
	/// </summary>
	public List<TUserPartyGvg> UserGvgParties { get; private set; }
	public Dictionary<int, TUserPartyGvgInfo> UserGvgPartyInfos { get; private set; }

    /// <summary>
    /// ユーザー任務別情報
    /// </summary>
    public Dictionary<int, TUserQuestStage> UserQuestStages { get; private set; }

	/// <summary>
	/// ミッションエリア別情報
	/// </summary>
	public Dictionary<int, TUserQuestArea> UserQuestAreas { get; private set; }

    /// <summary>
    /// 艦隊編成計画情報
    /// </summary>
    public List<TUserShipPlan> UserShipPlans { get; private set; }

    /// <summary>
    /// 持っているアイテム情報
    /// </summary>
    public Dictionary<int, TUserItem> UserItems { get; private set; }

    /// <summary>
    /// 訪問回数情報
    /// </summary>
    public TUserVisited UserVisited { get; private set; }

    /// <summary>
    /// 	マップ情報
    /// </summary>
    public Dictionary<int, AreaDataModel> QuestAreaDatas { get; private set; }

    /// <summary>
    /// サーバ上から取得した最新時刻
    /// </summary>
    public DateTime Now { get; private set; }

    #region TIMERS
    /// <summary>
    /// ブーストタイムのバフ値
    /// </summary>
    public int BoostRate { get; private set; }

    /// <summary>
    /// AP量
    /// </summary>
    public int Ap { get; set; }

    /// <summary>
    /// BP量
    /// </summary>
    public int Bp { get; set; }

    /// <summary>
    /// Eventポイント
    /// </summary>
    public int EventPoint { get; private set; }
    #endregion

	/// <summary>
	/// ギルド戦に参加している時間リスト
	/// </summary>
	public List<DateTime> GvgEntryTime { get; set; }
    #endregion

    #region Asset Variables / アセット変数

    /// <summary>
    /// Backing fields for the two upper-case properties below; they are plain get/set with no
    /// checks.
    /// </summary>
    AssetBundleFileInfo bundleFileInfo;
    bool isAssetDownload;

    public AssetBundleFileInfo BUNDLE_FILE_INFO
    {set { bundleFileInfo = value; } get { return bundleFileInfo; }}

    public bool IS_ASSET_DOWNLOAD
    {set { isAssetDownload = value; } get { return isAssetDownload; }}

    #endregion

    /// <summary>
    /// Both are filled by LoadRelationalInformation from data["giftCount"] and data["infoCount"],
    /// which Init copies there from the reply's badgeCount object; they stay strings because
    /// ToString is applied to whatever value came back.
    /// </summary>
    public string giftCount;
    public string infoCount;

    /// <summary>
    /// All request methods share these two callbacks. Each call overwrites them, and Success, Error
    /// and the reply handlers invoke whichever pair was set most recently.
    /// </summary>
    private Action<string> endAction;
    private Action<string> errorAction;

    /// <summary>
    /// Set by Skip and reset to false at the end of LoadRelationalInformation.
    /// </summary>
    private bool isSkip = false;

	#region Static Constant Value Member
    /// <summary>
    /// Each key is used three ways: as a table name in the request parameter, as a key of the
    /// reply's getData and of data, and as a key of table_updated_set.
    /// </summary>
    private static readonly string KEY_T_USER = "t_user";
    private static readonly string KEY_T_USER_CHAR = "t_user_char";
    private static readonly string KEY_T_USER_SELECT = "t_user_select";
    private static readonly string KEY_T_USER_SHIP = "t_user_ship";
    private static readonly string KEY_T_USER_PARTS_SET = "t_user_parts_set";
    private static readonly string KEY_T_USER_PARTY = "t_user_party";
    private static readonly string KEY_T_USER_PARTY_GVG_INFO = "t_user_party_gvg_info";
    private static readonly string KEY_T_USER_PARTY_GVG = "t_user_party_gvg";
    private static readonly string KEY_T_USER_QUEST_STAGE = "t_user_quest_stage";
    private static readonly string KEY_T_USER_QUEST_AREA = "t_user_quest_area";
    private static readonly string KEY_T_USER_SHIP_PLAN = "t_user_ship_plan";
    private static readonly string KEY_T_USER_ITEM = "t_user_item";
    private static readonly string KEY_T_USER_VISITED = "t_user_visited";
    private static readonly string KEY_T_GUILD_MATCH_BATTLE = "t_guild_match_battle_entry";
    private static readonly string KEY_T_GUILD_SUPPORT_REQUEST = "t_guild_support_request";
    private static readonly string KEY_T_USER_PARTY_INFO = "t_user_party_info";
    private static readonly string KEY_AREA_LIST = "areaList";
    /// <summary>
    /// Stamp meaning "never fetched": a table sent with this value is recorded in full_tables, and
    /// the reply is then treated as listing every row.
    /// </summary>
    private static readonly string DATE_MINVALUE = "0001-01-01 00:00:00";
    /// <summary>
    /// Compared against by IsDefaultDateTime.
    /// </summary>
    private static readonly System.DateTime dateDefault = default(System.DateTime);//The current value of this property is System.DateTime.MinValue.
	#endregion

    /// <summary>
    /// ユーザー保持デーブルコレクション.
    /// </summary>
    private Dictionary<string, string> table_updated_set;
	/// <summary>
	/// Names are removed only after a successful transaction reply, so tables whose request failed
	/// stay reserved and are sent again next time.
	/// </summary>
	private List<string> reserved_list;//ユーザーデーターの予約リスト
    /// <summary>
    /// Tables the last request asked for from the minimum date: only their replies list every row.
    /// </summary>
    private List<string> full_tables = new List<string>();
    /// <summary>
    /// クライアント側でユーザーdata編集用変数.
    /// </summary>
    Dictionary<string, object> data;

    /// <summary>
    /// s_item コレクション.
    /// </summary>
    static Dictionary<String, int> aev;

    /// <summary>
    /// Seeds table_updated_set with all sixteen known tables at DATE_MINVALUE, so the first request
    /// for any of them is a full fetch. Every name that can be reserved must be a key here:
    /// MakeApiParameter reads table_updated_set[name] and would throw KeyNotFoundException for an
    /// unknown name unless isUpdate is true. Dictionary.Add throws on a repeated key, so each name
    /// may appear only once.
    /// </summary>
    public UserDataManager()
    {
        this.reserved_list = new List<string>();

        // データ管理 初期化.
        Dictionary<string, string> tuds = new Dictionary<string, string>();
        tuds.Add(KEY_T_USER, DATE_MINVALUE);
        tuds.Add(KEY_T_USER_CHAR, DATE_MINVALUE);
        tuds.Add(KEY_T_USER_SELECT, DATE_MINVALUE);
        tuds.Add(KEY_T_USER_ITEM, DATE_MINVALUE);

        tuds.Add(KEY_T_USER_PARTY, DATE_MINVALUE);
        tuds.Add(KEY_T_USER_PARTY_GVG_INFO, DATE_MINVALUE);
        tuds.Add(KEY_T_USER_PARTY_GVG, DATE_MINVALUE);
        tuds.Add(KEY_T_USER_QUEST_AREA, DATE_MINVALUE);
        tuds.Add(KEY_T_USER_QUEST_STAGE, DATE_MINVALUE);
        tuds.Add(KEY_T_USER_SHIP, DATE_MINVALUE);
        tuds.Add(KEY_T_USER_SHIP_PLAN, DATE_MINVALUE);
        tuds.Add(KEY_T_USER_PARTS_SET, DATE_MINVALUE);
        tuds.Add(KEY_T_USER_VISITED, DATE_MINVALUE);
        tuds.Add(KEY_T_USER_PARTY_INFO, DATE_MINVALUE);

        // UserSupport
        tuds.Add(KEY_T_GUILD_MATCH_BATTLE, DATE_MINVALUE);
        tuds.Add(KEY_T_GUILD_SUPPORT_REQUEST, DATE_MINVALUE);

        this.table_updated_set = tuds;
        this.data = new Dictionary<string, object>();
    }

    /// <summary>
    /// True only when d equals default(DateTime), which is DateTime.MinValue. DateTime.CompareTo
    /// compares ticks and ignores Kind, so a MinValue of any Kind also returns true.
    /// </summary>
    public static bool IsDefaultDateTime(System.DateTime d)
    {
        if (d.CompareTo(dateDefault) == 0)
        {
            return true;
        }
        return false;
    }

    #region USERDATA_PROPERTY

    /// <summary>
    /// 総力戦判定プロパティ.
    /// </summary>
    public int isTotalWar { private set; get; }

    public bool NowLoading { get; private set; }
	#endregion

	/// <summary>
	/// Gets the size of the full size character potential effect.
	/// </summary>
	/// <returns>The full size character potential effect lv.</returns>
	/// <param name="charId">Char identifier.</param>
	public int GetFullSizeCharPotentialEffectLv(int charId)
	{
		// リミット解放レベル取得.
		if (!this.UserChars.ContainsKey (charId)) {
			// A character that is not held has no potential level, so 0 is returned rather than
			// throwing.
			return 0;
		}

		int limitLv = UserChars [charId].PotentialLv;
		// Negative stored levels are floored to 0; for example PotentialLv -1 returns 0, while 3
		// returns 3.
		if (limitLv < 0) {
			return 0;
		}
		return limitLv;
	}

    #region UTILITY

    /// <summary>
    /// 初期化.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Allocates every collection before anything can read them and reserves the ALL pattern,
        // so the first sync fetches all sixteen tables. Because NowLoading is true from here on,
        // AsyncUserData does nothing until some load has run LoadRelationalInformation.
        this.newUserDataBuffer();
        this.NowLoading = true;
        this.CheckPatternForReservation();
    }

    /// <summary>
    /// ユーダーデータ用バッファーを新しく作る.
    /// </summary>
    public void newUserDataBuffer()
    {
        // Assigns new empty instances rather than clearing, so code still holding the old
        // collections keeps their old contents. User, UserGvgInfo and UserVisited are left
        // untouched.
        this.data = new Dictionary<string, object>();

        this.UserChars = new Dictionary<int, TUserChar>();
        this.UserSelects = new Dictionary<int, TUserSelect>();
        this.UserShips = new Dictionary<int, TUserShip>();
        this.UserPartsSets = new List<TUserPartsSet>();
        this.UserParties = new List<TUserParty>();
        this.UserQuestStages = new Dictionary<int, TUserQuestStage>();
        this.UserQuestAreas = new Dictionary<int, TUserQuestArea>();
        this.UserShipPlans = new List<TUserShipPlan>();
        this.UserItems = new Dictionary<int, TUserItem>();
        this.UserPartyInfos = new Dictionary<int, TUserPartyInfo>();
        this.UserGvgParties = new List<TUserPartyGvg>();
        this.UserGvgPartyInfos = new Dictionary<int, TUserPartyGvgInfo>();
        this.QuestAreaDatas = new Dictionary<int, AreaDataModel>();
        this.UserGvgSupportRequest = new TUserGvgSupportRequest ();

        this.NowLoading = true;
        this.isTotalWar = 0;

        // Called with the default ALL pattern, so all sixteen tables are reserved again.
        this.CheckPatternForReservation();
    }

    /// <summary>
    /// ユーザーバッファーのクリア.
    /// </summary>
    public void ClearUserDataBufferAll()
    {
        // Data can be set to null through the Data property; in that case nothing is cleared and
        // the stamps keep their values.
        if (this.data == null)
        {
            return;
        }

        this.data.Clear();
        // LoadRelationalInformation creates a new TUserGvgSupportRequest when this is null and the
        // support-flag table arrives.
        this.UserGvgSupportRequest = null;
        // Clear works in place, so references held elsewhere see the emptied collections.
        this.UserChars.Clear();
        this.UserSelects.Clear();
        this.UserShips.Clear();
        this.UserPartsSets.Clear();
        this.UserParties.Clear();
        this.UserQuestStages.Clear();
        this.UserQuestAreas.Clear();
        this.UserShipPlans.Clear();
        this.UserItems.Clear();
        this.UserPartyInfos.Clear();
        this.UserGvgParties.Clear();
        this.UserGvgPartyInfos.Clear();

        // 取得テーブルリストを日付のみ初期化
        this.initDateTable();
    }

    public void initDateTable()
    {
        // Keys are copied first so the dictionary is not written to while it is being enumerated.
        List<string> keys = new List<string>();
        foreach (var item in this.table_updated_set)
        {
            keys.Add(item.Key);
        }

        foreach (string key in keys)
        {
            this.table_updated_set[key] = DATE_MINVALUE;
        }
    }

    public void InitTableUpdatedSet()
    {
        // Has the same effect as initDateTable; here the copied dictionary is what gets enumerated
        // while the original is written.
        Dictionary<string, string> tables = new Dictionary<string, string>(this.table_updated_set);

        foreach (KeyValuePair<string, string> pair in tables)
        {
            this.table_updated_set[pair.Key] = DATE_MINVALUE;
        }
    }

	#endregion

    #region SERVER_DATA_REQUEST
    /// <summary>
    /// ユーザーデータを非同期で取得
    /// </summary>
    public void AsyncUserData()
    {
        // Only one background fetch runs at a time; a call made while a load is in flight is
        // dropped, not queued.
        if (this.NowLoading)
        {
            return;
        }
        this.NowLoading = true;

        // Background fetches carry no callbacks, so Success invokes none.
        endAction = null;
        errorAction = null;

        // The sent names are copied, so names reserved while the request is in flight are not
        // removed by its reply and wait for the next fetch.
        var list = new List<string>(this.reserved_list);
        string parameter = this.MakeApiParameter(list);

        // データ管理 ユーザーデータ取得用API要求.
        BaseSingleton<GameApiManager>.Instance.GetTransactionDataApi(parameter,
            delegate(object res)
            {
                list.Each(delegate(string table_name, int i)
                {
                    this.reserved_list.Remove(table_name);
                });
        
                Success(res);
            }
        , delegate(string err)
            {
                // A failure only logs and releases NowLoading. It does not go through Error, so
                // nothing is thrown, and the reserved names stay for a retry.
                DebugUtils.LogWarning(err);
                this.NowLoading = false;
            }, true);
    }    

    /// <summary>
    /// ユーザーデータを同期で取得
    /// </summary>
    /// <param name="success">Success.</param>
    /// <param name="error">Error.</param>
    public void SyncUserData(Action<string> success = null, Action<string> error = null, bool isUpdate = false)
    {
        // Unlike AsyncUserData this does not check NowLoading, so it starts even while another
        // load is running.
        this.NowLoading = true;
        endAction = success;
        errorAction = error;

		if (this.reserved_list.Count > 0) {
			var list = new List<string> (this.reserved_list);
			// isUpdate true sends DATE_MINVALUE for every reserved table, which forces a full
			// reply and puts every sent name into full_tables.
			string parameter = this.MakeApiParameter (list, isUpdate);

			// データ管理 ユーザーデータ取得用API要求.
			BaseSingleton<GameApiManager>.Instance.GetTransactionDataApi (parameter,
				delegate(object res) {
					list.Each (delegate(string table_name, int i) {
						this.reserved_list.Remove (table_name);
					});

					Success (res);
				},
				this.Error,
				false);
		} else {
			// With nothing reserved, the current buffer is simply re-applied and success runs at
			// once with the serialized buffer from ToString instead of reply text.
			LoadRelationalInformation ();
			if (endAction != null) {
				endAction (this.ToString ());
			}
		}

        // Runs in both branches without callbacks and refreshes Now, BoostRate, Ap, Bp and
        // EventPoint.
        UpdateTime(null, null);
    }

	/// <summary>
	/// API用パラメータ作成.
	/// </summary>
	/// <returns>Api parameter.</returns>
	private string MakeApiParameter(List<string> list, bool isUpdate = false)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        // full_tables is rebuilt for every request, so it describes only the request built most
        // recently.
        this.full_tables.Clear();

		list.Each (delegate(string table_name, int i) {
            // Example: if t_user_char holds a stamp from an earlier reply and t_user_item is still
            // DATE_MINVALUE, the map sends that stamp for t_user_char and the minimum for
            // t_user_item, and full_tables ends as just t_user_item. Add throws on a repeated
            // name, which reserved_list avoids by skipping duplicates.
            dic.Add(table_name, isUpdate ? DATE_MINVALUE : this.table_updated_set[table_name]);
            if (dic[table_name] == DATE_MINVALUE) { this.full_tables.Add(table_name); }
        });

        return DataSerializer.Serialize(dic).ToString();
    }

	/// <summary>
	/// Check the pattern for reservation.
	/// </summary>
	/// <param name="pattern">Pattern name.</param>
	public void CheckPatternForReservation(string pattern = ReservationPattern.ALL)
    {
		// URL paths are accepted as well as pattern names: "/shop/index?x=1" loses its leading
		// slash and its query and becomes "shop/index".
		if (pattern.StartsWith("/"))
        {
			pattern = pattern.Substring(1);    
        }

        if (pattern.Contains("?"))
        {
			pattern = pattern.Split('?')[0];
        }

        string[] set_names = null;

        // Matching is exact and case-sensitive. Unknown patterns leave set_names null and reserve
        // nothing, and the empty arrays below reserve nothing either.
        switch (pattern)
        {
			case ReservationPattern.ALL:
            case "quest/end":
            case "quest/result":
            case "debug":
            case "debug/index":
                set_names = new string[]
                {
                    KEY_T_USER,
                    KEY_T_USER_CHAR,
                    KEY_T_USER_SELECT,
                    KEY_T_USER_PARTY,
                    KEY_T_USER_SHIP,
                    KEY_T_USER_PARTS_SET,
                    KEY_T_USER_PARTY_GVG_INFO,
                    KEY_T_USER_PARTY_GVG,
                    KEY_T_USER_QUEST_STAGE,
                    KEY_T_USER_QUEST_AREA,
                    KEY_T_USER_SHIP_PLAN,
                    KEY_T_USER_ITEM,
                    KEY_T_USER_VISITED,
                    KEY_T_USER_PARTY_INFO,
                    KEY_T_GUILD_MATCH_BATTLE,
                    KEY_T_GUILD_SUPPORT_REQUEST
                };
                break;

			case ReservationPattern.Gacha:
            set_names = new string[]{KEY_T_USER, KEY_T_USER_CHAR, KEY_T_USER_PARTY_GVG_INFO, KEY_T_USER_PARTY_GVG, KEY_T_USER_ITEM};
            break;

			case ReservationPattern.SellChara:
            set_names = new string[]{KEY_T_USER, KEY_T_USER_CHAR, KEY_T_USER_PARTY, KEY_T_USER_PARTY_GVG_INFO, KEY_T_USER_PARTY_GVG, KEY_T_USER_SHIP, KEY_T_USER_PARTS_SET};
            break;

			case ReservationPattern.OrganizeMissionParty:
            set_names = new string[] { KEY_T_USER_SELECT, KEY_T_USER_PARTY, KEY_T_USER_CHAR, KEY_T_USER_SHIP, KEY_T_USER_PARTS_SET, KEY_T_USER_PARTY_INFO };
            break;

			case ReservationPattern.OrganizeGvgParty:
            set_names = new string[]{KEY_T_USER_SELECT, KEY_T_USER_PARTY_GVG, KEY_T_USER_PARTY_GVG_INFO};
            break;

			case ReservationPattern.BuildUp:
            set_names = new string[]{KEY_T_USER, KEY_T_USER_CHAR, KEY_T_USER_PARTY_GVG_INFO, KEY_T_USER_SHIP, KEY_T_USER_PARTY_GVG, KEY_T_USER_PARTY_INFO};
            break;

			case ReservationPattern.Compose:
            set_names = new string[]{KEY_T_USER, KEY_T_USER_CHAR, KEY_T_USER_PARTY, KEY_T_USER_PARTY_GVG_INFO, KEY_T_USER_PARTY_GVG, KEY_T_USER_SHIP, KEY_T_USER_PARTS_SET, KEY_T_USER_PARTY_INFO};
            break;

			case ReservationPattern.CrewTop:
            set_names = new string[]{KEY_T_USER, KEY_T_USER_PARTY_GVG, KEY_T_USER_PARTY_GVG_INFO, KEY_T_USER_PARTY_INFO, KEY_T_GUILD_MATCH_BATTLE, KEY_T_GUILD_SUPPORT_REQUEST};
            break;

			case ReservationPattern.ReplaceParty:
            set_names = new string[]{KEY_T_USER_PARTY, KEY_T_USER_SHIP, KEY_T_USER_CHAR, KEY_T_USER_PARTY_INFO};
            break;

			case ReservationPattern.Story:
            set_names = new string[]{KEY_T_USER};
            break;

			case ReservationPattern.Potential:
			set_names = new string[]{KEY_T_USER_CHAR, KEY_T_USER_PARTY_INFO, KEY_T_USER_PARTY_GVG_INFO, KEY_T_USER_ITEM};
			break;

			case ReservationPattern.AwakeningSkillSelect:
			set_names = new string[]{ KEY_T_USER_PARTY_GVG_INFO };
			break;
			
		case "dock/index":
            set_names = new string[] { KEY_T_USER}; 
            break;

        case "dock/partsCategory":
            set_names = new string[] { KEY_T_USER, KEY_T_USER_SELECT, KEY_T_USER_PARTY_GVG_INFO, KEY_T_USER_PARTY_GVG, KEY_T_USER_PARTS_SET, KEY_T_USER_PARTY_INFO }; 
            break;

        case "dock/makeList":
            set_names = new string[] { KEY_T_USER };
            break;

		case "gvgready":
			set_names = new string[]{};
			break;

		case "guild":
			set_names = new string[]{KEY_T_USER_PARTY_GVG_INFO,KEY_T_USER_PARTY_GVG};
			break;

		case "guild/role":
			set_names = new string[]{KEY_T_USER_PARTY_GVG_INFO,KEY_T_USER_PARTY_GVG};
			break;

		case "guild/gvgEntry":
			set_names = new string[]{};
			break;

		case "cshop":
			set_names = new string[]{KEY_T_USER};
			break;

		case "profile":
		case "profile/title":
			set_names = new string[]{KEY_T_USER};
			break;

		case "profile/leader":
			set_names = new string[]{KEY_T_USER};
			break;

		case "trophy":
			set_names = new string[]{};
			break;

		case "shop":
		case "shop/index":
			set_names = new string[]{KEY_T_USER,KEY_T_USER_ITEM};
			break;

		case "item":
		case "item/selectChar":
			set_names = new string[]{KEY_T_USER,KEY_T_USER_ITEM,KEY_T_USER_CHAR};
			break;

		case "gift":
			set_names = new string[]{};
			break;

		case "infomation/newInfo":
			set_names = new string[]{};
			break;

		case "achievement":
			set_names = new string[]{KEY_T_USER_VISITED};
			break;

		case "eventMission":
			set_names = new string[]{KEY_T_USER,KEY_T_USER_ITEM,KEY_T_USER_CHAR,KEY_T_USER_PARTY_INFO};
			break;

		case "eventRaidBoss":
			set_names = new string[]{KEY_T_USER,KEY_T_USER_ITEM,KEY_T_USER_CHAR,KEY_T_USER_PARTY_INFO};
			break;

		case "quest/stage":
			// KEY_T_USER_CHAR is listed twice; the duplicate check below keeps a single entry.
			set_names = new string[]{KEY_T_USER_CHAR,KEY_T_USER_PARTS_SET,KEY_T_USER_PARTY, KEY_T_USER_CHAR, KEY_T_USER_PARTY_INFO};
			break;

		case "quest/formation":
			set_names = new string[]{KEY_T_USER_PARTY, KEY_T_USER_SHIP};
			break;

        default:
            break;
        }

        if (set_names != null)
        {
            foreach (string set_name in set_names)
            {
                // Skipping names already reserved keeps reserved_list free of repeats, which
                // MakeApiParameter relies on because its Dictionary.Add would throw on a second
                // copy.
                if (!this.reserved_list.ContainsTarget(set_name))
                {
                    this.reserved_list.Add(set_name);		
                }
            }
        }
    }

    /// <summary>
    /// 非同期でクエスト進行予定情報.
    /// </summary>
    public void GetQuestStageData()
    {
        // NowLoading is cleared again when LoadRelationalInformation finishes inside the reply
        // handler.
        this.NowLoading = true;

        //データ管理 クエスト進行予定情報 取得.
        BaseSingleton<GameApiManager>.Instance.GetUserDataAtBackFromWebView(
            delegate(object result)
            {
                var json = ((JsonWrapper)result).Dic;
                json.Each(delegate(KeyValuePair<string, object> pair, int i)
                    {
                        // Every top-level reply key overwrites the same key in data while other
                        // keys stay, so tables left there by earlier replies are applied again by
                        // LoadRelationalInformation.
                        this.data[pair.Key] = json[pair.Key];
                    });
                // reserved_list and full_tables are not touched here, so the full-resend rule uses
                // whatever the last MakeApiParameter call recorded.
                this.LoadRelationalInformation();

                // Read after the conversion; only infoCount is forwarded to MissionManager.
                var _dic = json.GetObject<Dictionary<string, object>>("badgeCount", false);
                MissionManager.instance.InfoCount = _dic.GetObject<string>("infoCount", false);
            },
            delegate(string error){ this.Error(error); }
        );
    }

    /// <summary>
    /// 非同期でマップ情報を取得.
    /// </summary>
    /// <param name="stage_id">Stage identifier.</param>
    public void GetQuestAreaData(int stage_id)
    {
        this.NowLoading = true;

        BaseSingleton<GameApiManager>.Instance.GetQuestAreaData(stage_id,
            delegate(object result)
            {
                var json = ((JsonWrapper)result).Dic;
                json.Each(delegate(KeyValuePair<string, object> pair, int i)
                    {
                        this.data[pair.Key] = json[pair.Key];
                    });

                // The reply's areaList, if any, is rebuilt into QuestAreaDatas here before the
                // party tables are fetched.
                this.LoadRelationalInformation();
                // Chained on success so the quest/stage tables are requested only after the area
                // data has arrived.
                this.GetMissionPartyData();
            },
            delegate(string error){ this.Error(error); }
        );
    }

    public void GetSampleAreaData(string json)
    {
        // Replaces the buffer wholesale instead of merging, so keys from earlier replies are gone
        // before the conversion runs.
        this.data = DataSerializer.Deserialize(json);
        this.LoadRelationalInformation();
        this.GetMissionPartyData();
    }

	/// <summary>
	/// Gets the mission party data.
	/// </summary>
	/// <param name="success">Success.</param>
	/// <param name="error">Error.</param>
	private void GetMissionPartyData(Action<string> success = null, Action<string> error = null)
    {
        // The two callers here pass nothing, so any callbacks set by an earlier request are
        // replaced with null.
        this.endAction = success;
        this.errorAction = error;

        // The whole reserved list is sent, not just the quest/stage tables, so tables reserved
        // earlier by other patterns travel in the same request.
        this.CheckPatternForReservation("quest/stage");
        var list = new List<string>(this.reserved_list);
        string parameter = this.MakeApiParameter(list);

        // データ管理 ユーザーデータ取得用API要求.
        BaseSingleton<GameApiManager>.Instance.GetTransactionDataApi(parameter,
            delegate(object res)
            {
                list.Each(delegate(string table_name, int i)
                {
                    this.reserved_list.Remove(table_name);
                });

                Success(res);
            }
        , delegate(string err){ this.Error(err); }, true);
    }

	/// <summary>
	/// Gets the mission result data.
	/// </summary>
	/// <param name="score">Score.</param>
	/// <param name="skill_use_num">Skill use number.</param>
	/// <param name="rush_count">Rush count.</param>
	/// <param name="drop_item_num">Drop item number.</param>
	/// <param name="success">Success.</param>
	/// <param name="error">Error.</param>
	public void GetMissionResultData(string score,
                                             string skill_use_num,
                                             string rush_count,
                                             string drop_item_num,
                                             Action<string> success=null,
                                             Action<string> error = null)
    {
        // Bypasses Init, so "updatead" stamps in this reply are copied into data as an ordinary
        // key and not into table_updated_set, and reserved_list is unchanged.
        this.endAction = success;
        this.errorAction = error;

        BaseSingleton<GameApiManager>.Instance.GetMissionResultApi(score, skill_use_num, rush_count, drop_item_num,
            // 通信成功処理.
            delegate(object suc)
            {
                var json = ((JsonWrapper)suc).Dic;
                json.Each(delegate(KeyValuePair<string, object> pair, int i)
                {
                    this.data[pair.Key] = json[pair.Key];
                });
                this.LoadRelationalInformation();
                if (this.endAction != null)
                {
                    // The raw reply text is passed on, and it is passed after the conversion, so
                    // the callback sees updated collections.
                    this.endAction(((JsonWrapper)suc).Text);
                }
            },
            // 通信失敗処理.
            delegate(string err){ this.Error(err); });
    }

	/// <summary>
	/// 画面遷移.
	/// </summary>
	/// <param name="stage_id">Stage identifier.</param>
	/// <param name="area_id">Area identifier.</param>
	/// <param name="party_id">Party identifier.</param>
	/// <param name="success">Success.</param>
	/// <param name="error">Error.</param>
	/// <param name="stageClear">画面遷移結果取得.</param>
	public void SceneTransitionsIncludeStory(string stage_id,string area_id , string party_id,string stageClear, string story_type, string isNextStage, Action<string> success=null, Action<string> error = null)
    {
        // The stored callbacks are not invoked by this method's success handler.
        this.endAction = success;
        this.errorAction = error;

        // データ管理 画面遷移情報取得用API要求.
        BaseSingleton<GameApiManager>.Instance.SceneTransitionsIncludeStory(stage_id, area_id, party_id, stageClear, story_type, isNextStage,
            // 通信成功処理.
            delegate(object suc)
            {
                var json = ((JsonWrapper)suc).Dic;
                json.Each(delegate(KeyValuePair<string, object> pair, int i)
                    {
                        // Merged keys reach the typed collections only when
                        // LoadRelationalInformation next runs.
                        this.data[pair.Key] = json[pair.Key];
                    });

                // ユーザーデータの取得結果.
                // 次のシーンに引渡し.

                // 次の画面名.
                object next_scene;
                // TryGetValue leaves a value null when its key is missing from both the reply and
                // the earlier contents of data.
                this.data.TryGetValue("next_scene", out next_scene);

                // 次の画面URL.
                object next_url;
                this.data.TryGetValue("next_url", out next_url);

                // 次の次の遷移先のスタック.
                object next_next_scene;
                this.data.TryGetValue("next_next_scene", out next_next_scene);

                // 次の次のURL.
                object next_next_url;
                this.data.TryGetValue("next_next_url", out next_next_url);

                // stage_id.
                object getStageId;
                this.data.TryGetValue("stage_id", out getStageId);

                // stage_clear.
                object getStageClear;
                this.data.TryGetValue("stage_clear", out getStageClear);

                // 次のステージが存在しているか.
                object getComingSoon;
                this.data.TryGetValue("stage_coming_soon", out getComingSoon);

                // storyID.
                object getStoryId;
                this.data.TryGetValue("story_id", out getStoryId);
                
                // 戻り先のURL.
                object getPrevUrl;
                this.data.TryGetValue("prev_url", out getPrevUrl);
                
                // The order of these nine entries is what the receiving scene reads by index: 0
                // next_scene, 1 next_url, 2 next_next_scene, 3 next_next_url, 4 stage_id, 5
                // stage_clear, 6 stage_coming_soon, 7 story_id, 8 prev_url.
                List<object> nextDataStack = new List<object>();

                nextDataStack.Add(next_scene);
                nextDataStack.Add(next_url);
                nextDataStack.Add(next_next_scene);
                nextDataStack.Add(next_next_url);
                nextDataStack.Add(getStageId);
                nextDataStack.Add(getStageClear);
                nextDataStack.Add(getComingSoon);
                nextDataStack.Add(getStoryId);
                nextDataStack.Add(getPrevUrl);

                // An empty scene name opens a plain web view at BaseURL + next_url without the
                // stack. A missing next_scene is null, which does not equal string.Empty, so it
                // takes the else branch.
                if ((string)next_scene == string.Empty) 
                {
                    MyPageSceneManager.ChangeSceneAsync(
                        TFSceneManager.SIMPLE_WEBVIEW,
                        EnvironmentConfig.BaseURL + (next_url as string),
                        string.Empty,
                        null
                        );
                } else {
                    MyPageSceneManager.ChangeSceneAsync((string)next_scene, (string)next_scene, string.Empty, nextDataStack);
                }
            },
            // 通信失敗処理.
            delegate(string err){ this.Error(err); });
    }
    #endregion

    #region SERVER_DATA_RESPONSE

    /// <summary>
    /// Success action
    /// </summary>
    /// <param name="result">Api response json instance.</param>
    private void Success(object result)
    {
        // Init runs before the callback, so endAction sees the converted collections; it receives
        // the raw reply text.
        Init(((JsonWrapper)result).Dic);
        if (endAction != null)
        {
            endAction((((JsonWrapper)result).Text));
        }
    }

    /// <summary>
    /// Error action
    /// </summary>
    /// <param name="result">Api response json instance.</param>
    private void Error(string result)
    {
        // The callback and the NowLoading reset happen before the throw, so both take effect even
        // though the exception then propagates to whoever invoked this error delegate.
        Debug.Log("=====SyncUserData : Error!!!!!");
        if (errorAction != null)
        {
            errorAction(result);
        }
        this.NowLoading = false;

        throw new UnityException("UserDataManager Connected Exception :" + result);
    }

    #endregion

    #region USER_DATA_LOGIC

    /// <summary>
    /// ユーザーデータのバッファ
    /// </summary>
    public Dictionary<string, object> Data
    {
        get
        {
            return data;
        }
        set
        {
            // Assigning null makes IsSet false and turns ClearUserDataBufferAll into a no-op.
            data = value;
        }
    }

    /// <summary>
    /// ユーザーデータがセットされているかの判定
    /// </summary>
    public bool IsSet
    {
        get
        {
            return !(data == null);
        }
    }

    /// <summary>
    /// 受け取ったデータを展開
    /// </summary>
    private void Init(Dictionary<string, object> json)
    {
        // Unlike the merging handlers, this starts from an empty buffer, so only this reply's
        // tables and badge counts reach LoadRelationalInformation.
        this.data.Clear();

		
		// ギルドバトルイベント関連の情報を取得
		var evt = json.GetObject<Dictionary<string, object>>("event", false);
		// isTotalWar changes only when event.isTotalWar is present; otherwise the previous value
		// stays.
		if (evt != null) {
			if (evt.ContainsKey ("isTotalWar")) {
				this.isTotalWar = evt.GetObject<int> ("isTotalWar", false);
			}
		}

		// ギルドバトルの開始時間を取得
		this.UserGvgInfo = new TUserGvgInfo ();
		// UserGvgInfo is replaced on every reply and stays empty when gvgInfo is absent.
		if (json.ContainsKey ("gvgInfo")) 
		{
			UserGvgInfo.SetGuildBattleTimeData (json.GetObject<List<object>> ("gvgInfo", false));
		}

        // getData must be present: the indexer throws KeyNotFoundException without it. A list
        // value is skipped, so only an object's table entries are copied.
        if (!json["getData"].GetType().Equals(typeof(List<object>)))
        {
			var dict = json.GetObject<Dictionary<string, object>>("getData", false);
            dict.Each(delegate(KeyValuePair<string, object> pair, int i)
                {
                    this.data[pair.Key] = dict[pair.Key];
                });
        }

        // Badge entries such as giftCount and infoCount are copied to the top level of data, where
        // LoadRelationalInformation reads them.
        if (json.ContainsKey("badgeCount") && !json["badgeCount"].GetType().Equals(typeof(List<object>)))
        {
			var dict = json.GetObject<Dictionary<string, object>>("badgeCount", false);
            dict.Each(delegate(KeyValuePair<string, object> pair, int i)
                {
                    this.data[pair.Key] = dict[pair.Key];
                });
        }

        if (json.ContainsKey("updatead") && !json["updatead"].GetType().Equals(typeof(List<object>)))
        {
            var dict = json.GetObject<Dictionary<string, object>>("updatead", false);
            dict.Each(delegate(KeyValuePair<string, object> pair, int i)
                {
                    // Stores each table's new stamp as text; the next MakeApiParameter sends it,
                    // so only rows newer than the stamp are asked for. The indexer also adds names
                    // that are not yet keys.
                    this.table_updated_set[pair.Key] = dict[pair.Key].ToString();
                });
        }

        this.LoadRelationalInformation();
    }

    /// <summary>
    /// 各オブジェクトにユーザーデータの展開
    /// </summary>
    public void LoadRelationalInformation()
    {
        List<object> list;

        // The name held before the reload is kept: whenever the old User had a non-empty Name, it
        // overwrites the Name of the newly built TUser.
        string saveName = string.Empty;

        if (this.User != null)
        {
            saveName = this.User.Name;
        }

        // TUser
        // データ構造上 リストで返すAPIを使用するので リストで変換する必要がある.
        if (data.ContainsKey(KEY_T_USER))
        {
            // t_user may arrive as one object or as a list; in the list case only the first
            // element is used, and an empty list throws ArgumentOutOfRangeException.
            if (data[KEY_T_USER] is Dictionary<string, object>)
            {
                this.User = new TUser(data.GetObject<Dictionary<string, object>>(KEY_T_USER, false));
            }
            else if (data[KEY_T_USER] is List<object>)
            {
                list = data.GetObject<List<object>>(KEY_T_USER, false);
                this.User = new TUser(list[0] as Dictionary<string, object>);
            }
        }


        if (saveName != string.Empty)
        {
            this.User.Name = saveName;
        }

        // GiftCount.
        if (this.data.ContainsKey("giftCount"))
        {
            this.giftCount = this.data["giftCount"].ToString();
        }

        // InfoCount.
        if (this.data.ContainsKey("infoCount"))
        {
            this.infoCount = this.data["infoCount"].ToString();
        }

        // TUserChar
        if (data.ContainsKey(KEY_T_USER_CHAR))
        {
            list = data.GetObject<List<object>>(KEY_T_USER_CHAR, false);
            // A full resend with fewer characters than are held means some were removed, so the map
            // is rebuilt; otherwise entries are upserted by CharId, and characters missing from a
            // diff reply (only the changed rows) or from a same-size or larger one are kept.
            if ( this.full_tables.Contains(KEY_T_USER_CHAR) && list.Count < this.UserChars.Count ) { 
                UserChars = new Dictionary<int, TUserChar> ();
            }
            // Example: with 10 characters held, a full resend listing 8 rebuilds the map with
            // those 8, while a diff reply with 2 rows updates or adds just those 2.
            foreach (object item in list)
            {
                TUserChar userChar = new TUserChar((Dictionary<string, object>)item);
                // The indexer upserts, so a CharId that appears twice in one reply keeps its last
                // row.
                UserChars[userChar.CharId] = userChar;
            }
        }

        // TUserSelect
        if (data.ContainsKey(KEY_T_USER_SELECT))
        {
            list = data.GetObject<List<object>>(KEY_T_USER_SELECT, false);
            foreach (object item in list)
            {
                TUserSelect userSelect = new TUserSelect((Dictionary<string, object>)item);
                // Upserted by Type and never rebuilt, so selections missing from a reply stay.
                UserSelects[userSelect.Type] = userSelect;
            }
        }

		// TUserParty
        if (this.data.ContainsKey(KEY_T_USER_PARTY))
        {
            list = this.data.GetObject<List<object>>(KEY_T_USER_PARTY, false);
            // Parties are replaced wholesale, so each reply must carry the full list; an empty
            // list empties it.
            this.UserParties.Clear();
            foreach (object item in list)
            {
                TUserParty userParty = new TUserParty((Dictionary<string, object>)item);
                this.UserParties.Add(userParty);
            }
        }

        // TUserPartyInfo
        if (this.data.ContainsKey(KEY_T_USER_PARTY_INFO))
        {
            list = this.data.GetObject<List<object>>(KEY_T_USER_PARTY_INFO, false);
            // Same shrink rule as characters: rebuild only when a full resend is smaller, else
            // upsert by ShipId.
            if (this.full_tables.Contains(KEY_T_USER_PARTY_INFO) && list.Count < this.UserPartyInfos.Count)
            {
                this.UserPartyInfos = new Dictionary<int, TUserPartyInfo>();
            }
            foreach (object item in list)
            {
                TUserPartyInfo partyInfo = new TUserPartyInfo((Dictionary<string, object>)item);
                // Example: 5 held and a full resend of 4 gives exactly those 4, while a diff of 1
                // row updates or adds that ShipId and keeps the rest.
                this.UserPartyInfos[partyInfo.ShipId] = partyInfo;
            }
        }

        // TUserPartyGvg / TUserPartyGvgInfo
        if (this.data.ContainsKey(KEY_T_USER_PARTY_GVG))
        {
            this.UserGvgParties.Clear();
            foreach (object item in this.data.GetObject<List<object>>(KEY_T_USER_PARTY_GVG, false))
            {
                this.UserGvgParties.Add(new TUserPartyGvg((Dictionary<string, object>)item));
            }
        }
        if (this.data.ContainsKey(KEY_T_USER_PARTY_GVG_INFO))
        {
            // Cleared first; a repeated PartyId in the reply keeps the last row.
            this.UserGvgPartyInfos.Clear();
            foreach (object item in this.data.GetObject<List<object>>(KEY_T_USER_PARTY_GVG_INFO, false))
            {
                TUserPartyGvgInfo info = new TUserPartyGvgInfo((Dictionary<string, object>)item);
                this.UserGvgPartyInfos[info.PartyId] = info;
            }
        }

		// TUserShip
		if (data.ContainsKey(KEY_T_USER_SHIP))
		{
			list = data.GetObject<List<object>> (KEY_T_USER_SHIP, false);
			foreach (object item in list) {
				TUserShip userShip = new TUserShip ((Dictionary<string, object>)item);
				// Upserted by ShipId and never removed, so ships missing from a reply are kept.
				this.UserShips [userShip.ShipId] = userShip;
			}
		}

        // TUserPartsSet
        if (this.data.ContainsKey(KEY_T_USER_PARTS_SET))
        {
            list = this.data.GetObject<List<object>>(KEY_T_USER_PARTS_SET, false);
            // Parts sets are replaced wholesale from each reply.
            this.UserPartsSets.Clear();
            foreach (object item in list)
            {
                TUserPartsSet partsSet = new TUserPartsSet((Dictionary<string, object>)item);
                this.UserPartsSets.Add(partsSet);
            }
        }

        // TUserQuestStage
        if (this.data.ContainsKey(KEY_T_USER_QUEST_STAGE))
        {
            list = this.data.GetObject<List<object>>(KEY_T_USER_QUEST_STAGE, false);
            this.UserQuestStages.Clear();
            foreach (object item in list)
            {
                TUserQuestStage questStage = new TUserQuestStage((Dictionary<string, object>)item);
                this.UserQuestStages[questStage.StageId] = questStage;
                // Campaign data comes from the same raw row and is set on the stored entry; when a
                // StageId repeats, the later row replaces the entry before its campaign data is
                // set.
                this.UserQuestStages[questStage.StageId].SetCampaignMission((Dictionary<string, object>)item);
            }
        }

        // TUserQuestArea.
        if (this.data.ContainsKey(KEY_T_USER_QUEST_AREA))
        {
            list = this.data.GetObject<List<object>>(KEY_T_USER_QUEST_AREA, false);
            // Areas are cleared and rebuilt, keyed by AreaId.
            this.UserQuestAreas.Clear();
            foreach (object item in list)
            {
                TUserQuestArea questArea = new TUserQuestArea((Dictionary<string, object>)item);
                this.UserQuestAreas[questArea.AreaId] = questArea;
            }
        }

        // TUserShipPlan
        if (this.data.ContainsKey(KEY_T_USER_SHIP_PLAN))
        {
            list = this.data.GetObject<List<object>>(KEY_T_USER_SHIP_PLAN, false);
            // Plans are replaced wholesale, like parties.
            this.UserShipPlans.Clear();
            foreach (object item in list)
            {
                TUserShipPlan shipPlan = new TUserShipPlan((Dictionary<string, object>)item);
                this.UserShipPlans.Add(shipPlan);
            }
        }

        // TUserItem
        if (this.data.ContainsKey(KEY_T_USER_ITEM))
        {
            list = this.data.GetObject<List<object>>(KEY_T_USER_ITEM, false);
            foreach (object item in list)
            {
                TUserItem userItem = new TUserItem((Dictionary<string, object>)item);
                // Upserted by ItemId; entries are never removed here, so an item that disappears
                // from the reply keeps its last state.
                this.UserItems[userItem.ItemId] = userItem;
            }
        }

        // TUserVisited
        if (this.data.ContainsKey(KEY_T_USER_VISITED))
        {
            if (data[KEY_T_USER_VISITED] is Dictionary<string, object>)
            {
                this.UserVisited = new TUserVisited(data.GetObject<Dictionary<string, object>>(KEY_T_USER_VISITED, false));
            }
            else if (data[KEY_T_USER_VISITED] is List<object>)
            {
                list = data.GetObject<List<object>>(KEY_T_USER_VISITED, false);
                // An empty list yields a default TUserVisited instead of keeping the previous one.
                if(list.Count > 0){
                    this.UserVisited = new TUserVisited(list[0] as Dictionary<string, object>);
                }
                else {
                    this.UserVisited = new TUserVisited();
                }
            }
        }

		// T_GUILD_SUPPORT_REQUEST_FLAG
		if (this.data.ContainsKey("t_guild_support_request_flag"))
		{
			// Match data is read only when the flag table is present. UserGvgSupportRequest is
			// created again here if ClearUserDataBufferAll left it null.
			if (this.UserGvgSupportRequest == null) {
				this.UserGvgSupportRequest = new TUserGvgSupportRequest ();
			}
			// Init runs before the setters on every pass; match data is applied only inside this
			// branch.
			this.UserGvgSupportRequest.Init ();
			this.UserGvgSupportRequest.SetSupportData (data.GetObject<List<object>> ("t_guild_support_request_flag", false));

			// T_GUILD_MATCH_BATTLE
			if (this.data.ContainsKey (KEY_T_GUILD_MATCH_BATTLE))
			{
				this.UserGvgSupportRequest.SetMatchData (data.GetObject<List<object>> (KEY_T_GUILD_MATCH_BATTLE, false));
			}
		}
	
            
        // AreaData.
        if (this.data.ContainsKey(KEY_AREA_LIST))
        {
            // Cleared first because Add throws ArgumentException on an id that is already present;
            // a repeated id within one areaList still throws, and any element that is not an
            // object throws InvalidCastException in the foreach.
            this.QuestAreaDatas.Clear();
            List<object> mapDatas = this.data.GetObject<List<object>>(KEY_AREA_LIST, false);
            foreach (Dictionary<string, object> item in mapDatas)
            {
                int areaId = item.GetObject<int>("id", false);
                this.QuestAreaDatas.Add(areaId, new AreaDataModel(item));
            }
        }

        // Reached only when every conversion above succeeds; this is what lets AsyncUserData start
        // again.
        this.NowLoading = false;
        this.isSkip = false;
    }

    public override string ToString()
    {
        // Serializes the raw buffer, not the typed collections; SyncUserData passes this to
        // endAction when nothing was reserved.
        return DataSerializer.Serialize(this.Data).ToString();
    }

    public void Skip()
    {
        // The buffer is re-applied only after the server time is refreshed; a failure goes to
        // Error, which throws.
        this.isSkip = true;
        UpdateTime(delegate(string result)
        {
            LoadRelationalInformation();
        }, Error);
    }
    #endregion

    public void UpdateTime(Action<string> succedAction = null, Action<string> errorAction = null)
    {
        BaseSingleton<GameApiManager>.Instance.GetServerTime(delegate(object success)
        {
            Dictionary<string, object> dic = ((JsonWrapper)success).Dic;
            // DateTime.Parse uses the current culture and throws FormatException on text it cannot
            // read.
            this.Now = DateTime.Parse(dic.GetObject<string>("date", false));
            // Without a "rate" key the boost rate falls back to 1.
            this.BoostRate = dic.ContainsKey("rate") ? dic.GetObject<int>("rate", false) : 1;
            this.Ap = dic.GetObject<int>("ap", false);
            this.Bp = dic.GetObject<int>("bp", false);
            this.EventPoint = dic.GetObject<int>("event_point", false);
            if (succedAction != null)
            {
                succedAction(((JsonWrapper)success).Text);
            }
        }, delegate(string error)
        {
            // On failure no field changes, so the previous time, AP, BP and event points stay.
            if (errorAction != null)
            {
                errorAction(error);
            }
        });
    }

    /// <summary>
    /// UserPartyをもとにUserDataMangaerの該当パーティIDを変更
    /// </summary>
    public void UpdateParty()
    {
        if (UserParties != null)
        {
            foreach (TUserParty party in UserParties)
            {
                // Parties whose character is not held are skipped. A character in several parties
                // ends with the PartyId of the last such party in list order.
                int charId = party.CharId;

                if (UserChars.ContainsKey(charId))
                {
                    // The lookup goes through the singleton instance, not through this.
                    var user = BaseSingleton<UserDataManager>.Instance.UserChars[charId];
                    user.shipId = party.PartyId;
                }
            }
        }
    }

    public void initDateByTables(List<string> list = null)
    {
        // Null resets every stamp, so the next request for each table is a full fetch.
        if (list == null) {
            initDateTable();
            return;
        }
        
        List<string> keys = new List<string>();
        foreach (var item in this.table_updated_set)
        {
            // Only names already tracked are reset: {"t_user", "x"} resets t_user and ignores "x".
            // Nothing is reserved here; CheckPatternForReservation still decides what is sent.
            if (list.IndexOf(item.Key) != -1)
            {
                keys.Add(item.Key);
            }
        }

        foreach (string key in keys)
        {
            this.table_updated_set[key] = DATE_MINVALUE;
        }
    }

	/// <summary>
	/// These constants share one switch in CheckPatternForReservation with raw path labels such as
	/// "shop/index", so a new value must not equal an existing case label; a duplicate label does
	/// not compile.
	/// </summary>
	public class ReservationPattern
	{
		public const string ALL = "All";
		public const string Gacha = "Gacha";
		public const string SellChara = "SellChara";
		public const string OrganizeMissionParty = "OrganizeMissionParty";
		public const string OrganizeGvgParty = "OrganizeGvgParty";
		public const string BuildUp = "BuildUp";
		public const string Compose = "Compose";
		public const string CrewTop = "CrewTop";
		public const string ReplaceParty = "ReplaceParty";
		public const string Story = "Story";
		public const string Potential = "Potential";
		public const string AwakeningSkillSelect = "AwakeningSkillSelect";
	}
}
