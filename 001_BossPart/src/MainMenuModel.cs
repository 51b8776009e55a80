/*
 * Holds the main menu's player, fleet, raid, notice, banner and promotion state, filled from one
 * server response dictionary by SetData. SetData first calls Init, then reads each section only
 * when its key is usable; with isTutorial true it stops after the basic user values. Server time
 * is kept as an offset (DiffTime) from the device clock. GetEntryTime uses that offset to pick a
 * still-open entry window from lists owned by UserDataManager, recording entryIndex, which
 * GetEndTime then reads, so GetEntryTime must run before GetEndTime. UpdateDiffTime shifts the
 * offset afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Most properties are written only by SetData; those with public setters (UserShipId, Lv, isMaxLv,
/// NowExp, NextExp, CampaignLoginBonusData and the ltv flags) may also be overwritten by other
/// code.
/// </summary>
public class MainMenuModel{
	// データ読込フラグ
	public bool isLoadData;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public MainMenuModel() {
		// Gives GvGShipId and bannerList defined values even if SetData is never called.
		Init ();
	}

	/// <summary>
	/// Now is the server time parsed from "now". DiffTime is device time minus that server time,
	/// and it stays at its previous value when "now" is absent.
	/// </summary>
	public DateTime Now     			{ get; private set; }
	/// <summary>差分時間</summary>
	public TimeSpan DiffTime     		{ get; private set; }

	public int isVisit					{ get; private set; }	// 遊びに来るか
	public int is_gvgready					{ get; private set; }	// 対人戦・挑戦可能：1 レベルが足りないときは 0
	public int UserShipId				{ get; set; }	// ユーザICのID(マッチングサーバーから取得したロックフラグを消すのに使う)
	public int GvGShipId				{ get; private set; }
	public string GuildName				{ get; private set; }	// 所属ギルド
	public string GvGShipName			{ get; private set; }	// 艦隊名
	public int GvGShipLv				{ get; private set; }
	public int GvGShipHp				{ get; private set; }
	public int GvGShipAtk				{ get; private set; }
	public int GvGRankHp				{ get; private set; }
	public int GvGRankAtk				{ get; private set; }

	public string userName				{ get; private set; }	// 提督名
	public int UserId					{ get; private set; }	// ユーザーId
	public int Lv						{ get; set; }	// 提督レベル
	/// <summary>
	/// Set on every call that has a usable "t_user": 1 when the server says so, otherwise reset to
	/// 0 when the key is missing.
	/// </summary>
	public int isMaxLv					{ get; set; }	// is有効最高レベルかどうか	1:有効 0:無効
	public int Exp						{ get; private set; }	// 提督経験値
	public int NowExp					{ get; set; }	// レベルアップに必要な経験値
	public int NextExp					{ get; set; }	// レベルアップに必要な経験値
	public long CP						{ get; private set; }	// 戦闘力
	public long Gold					{ get; private set; }	// お金
	public int GachaPoint					{ get; private set; }	// ガチャポイント
	public int Emblem					{ get; private set; }	// 勲章
	public int RareEmblem					{ get; private set; }	// レア勲章
	public long Crystal					{ get; private set; }	// レア通貨
	public int NowAP					{ get; private set; }	// 現在AP
	public int MaxAP					{ get; private set; }	// 最大AP
	public int LeaderCharId					{ get; private set; }	// リーダーキャラ
	public string LastLogin					{ get; private set; }	// 最終ログイン日時
	public string Comment					{ get; private set; }	// 提督コメント

	public int TrophyId					{ get; private set; }	// リーダーのトロフィーに設定している公式サイト名場や国旗
	/// <summary>
	/// Only a value of exactly 0 gives false; any other integer in "is_adult" gives true.
	/// </summary>
	public bool IsAdult					{ get; private set; }	//アダルトフラグ(default値はfalse)true:18歳以上　false:18歳未満

	public int ShipsCount					{ get; private set; }	// 保有艦数
	public int NextAchieve					{ get; private set; }	// 次回解禁予定実績種別ID
	public string UnReadCount				{ get; private set; }	// 確認中のお知らせがあるかを確認する未読件数	とりあえずメニューには表示しない

	public string CanGachaCount				{ get; private set; }	// 無料ガチャ状況 とりあえずメニューには表示しない

	public int entryIndex			{ get; private set; }   // エントリーリストのINDEX;

	/// <summary>
	/// These lists are not stored here; each access reads them from the UserDataManager singleton.
	/// GetEntryTime shifts their items in place, so that shared data changes. Items are paired by
	/// index with endTime.
	/// </summary>
	public List<DateTime>			entryTime   { get { return BaseSingleton<UserDataManager> .Instance.UserGvgInfo.entryTime; }}	// エントリー時間リスト
	public List<DateTime>			endTime     { get { return BaseSingleton<UserDataManager> .Instance.UserGvgInfo.endTime; }}	// 終了時間リスト

	public int RaidBossId   { get; private set; }   // 出現中のレイドボスのキャラID
	public int RaidBossLv   { get; private set; }   // 出現中のレイドボスのレベル

	// ログインボーナス
	public int LogintDays			{ get; private set; }	// 連続ログイン日数
	/// <summary>
	/// True only when "first_flag" is exactly 1.
	/// </summary>
	public bool FirstFlg			{ get; private set; }	// 初回ログインかどうか

	// お知らせ関連
	public int c_message_id		{ get; private set; }
	public DateTime c_from_date			{ get; private set; }
	public DateTime c_to_date			{ get; private set; }
	public DateTime c_read_date			{ get; private set; }
	public bool	 delete_flag		{ get; private set; }

	// バッジ情報
	public string InfoCount			{ get; private set; }
	public string GiftCount			{ get; private set; }

	// プロモーション情報
	public List<GiftData>		PromoDataList			{ get; private set; }	// プロモーション情報

	// その他
	public string	Bgm			{ get; private set; }
	public string	Img			{ get; private set; }

	// Banner
	public List<BannerData> bannerList			{ get; private set; }

	// get transition_popup_data
	public CampaignLoginBonus	CampaignLoginBonusData  { get; set; }

	public int isBeginnerSP		{ get; private set; }
	public BeginnerData beginnerData  { get; private set; }
	public int isTutorialEnd	{ get; private set; }
	public int is_ltv_first_gvg	{ get; set; }
	public int is_ltv_comp_sheet	{ get; set; }

	// "banner":[{"url":...,"image_path":...}]
	public class BannerData{
        /// <summary>
        /// Either field stays null when its key is missing from the banner entry.
        /// </summary>
        public string url;
        public string image_path;
    }

	// プロモーションのクラス
	public class GiftData {
		public GiftData(){}
		public int type						{ get; set; }	// プレゼントの種類	3なら見るボタンに画像を表示
		public string gift_message				{ get; set; }	// プレゼントメッセージ
		public string detail_message				{ get; set; }	// 詳細メッセージ
		public string object_name	{ get; set; }
		public int object_category	{ get; set; }
		public int object_id		{ get; set; }
		public int num				{ get; set; }
		public string image         { get; set; }
		public string image_path     { get; set; }
		public string unit				{ get; set; }
		public int is_tutorial_clear { get; set; }
		public int borderLv { get; set; }
	}

	public class CampaignLoginBonus{
		/// <summary>
		/// With null data, URL, Title and Caption all stay null.
		/// </summary>
		public CampaignLoginBonus(Dictionary<string, object> data){
			if (data == null) {
				return;
			}
			URL = data.GetObject<string> ("url");
			Title = data.GetObject<string> ("title");
			Caption = data.GetObject<string> ("caption");
		}

        public string URL { get; set; }
        public string Title { get; set; }
        public string Caption { get; set; }
	}

	/// <summary>
	/// 初心者向けデータ
	/// </summary>
	public class BeginnerData{
		/// <summary>
		/// All three values start as empty strings, so a key missing from the data leaves "" rather
		/// than null.
		/// </summary>
		public BeginnerData(Dictionary<string, object> data){
            this.Mission = string.Empty;
            this.Gacha = string.Empty;
            this.Fleet = string.Empty;

            if (data == null)
            {
                return;
            }

            if (data.ContainsKey("mission"))
            {
                this.Mission = data.GetObject<string>("mission");
            }

            if (data.ContainsKey("gacha"))
            {
                this.Gacha = data.GetObject<string>("gacha");
            }

            if (data.ContainsKey("fleet"))
            {
                this.Fleet = data.GetObject<string>("fleet");
            }
        }

        public string Mission { get; set; }
        public string Gacha { get; set; }
        public string Fleet { get; set; }
	}

	/// <summary>
	/// 初期化
	/// </summary>	
	void Init() {
		// -1 means no flagship until a usable "ship" section supplies an id.
		GvGShipId	= -1;
		// A fresh list on each Init keeps banners from piling up across repeated SetData calls.
		bannerList = new List<BannerData>();
	}

	/// <summary>
	/// データの登録
	/// </summary>	
	public void SetData( Dictionary<string, object> data, bool isTutorial ) {
		// Init resets only GvGShipId and bannerList. Every other property keeps its earlier value
		// when its key is missing from this response.
		Init();

		// リーダーキャラのキャラID
		if( data.ContainsKey("leader")) {
			LeaderCharId = data.GetObject<int>("leader");
		}

		// 現在時刻
		if( data.ContainsKey("now")) {
			string now = data.GetObject<string>("now");
			// The text must match the pattern exactly, or ParseExact throws a FormatException. A
			// null provider means the current culture is used.
			Now = DateTime.ParseExact(now, "yyyy-MM-dd HH:mm:ss", null);
			// Example: device 12:00:05 and server 12:00:00 give 5 seconds, so DateTime.Now -
			// DiffTime later estimates server time.
			DiffTime = (DateTime.Now - Now);
		}

		// t_userの中身
		if( IsDicErrorCheck(data, "t_user") == false ) {
			Dictionary<string, object> t_user = data.GetObject<Dictionary<string, object>>("t_user");

			if( t_user.ContainsKey("name")) {
				userName = t_user.GetObject<string>("name");
				// An empty name becomes null, so callers only need a null check for an unset name.
				if( userName == string.Empty ) {
					userName = null;
				}
			}

			if( t_user.ContainsKey("user_id")) 
				UserId = t_user.GetObject<int>("user_id");

			if( t_user.ContainsKey("lv"))
				Lv = t_user.GetObject<int>("lv");

			if( t_user.ContainsKey("is_max_lv")) {
				isMaxLv = t_user.GetObject<int>("is_max_lv");
			}
			else {
				isMaxLv = 0;
			}

			if( t_user.ContainsKey("exp"))
				Exp = t_user.GetObject<int>("exp");

			if( t_user.ContainsKey("cp"))
				CP = t_user.GetObject<long>("cp");

			if( t_user.ContainsKey("gold"))
				Gold = t_user.GetObject<long>("gold");
			
			if( t_user.ContainsKey("gacha_p"))
				GachaPoint = t_user.GetObject<int>("gacha_p");

			if( t_user.ContainsKey("emblem"))
				Emblem = t_user.GetObject<int>("emblem");

			if( t_user.ContainsKey("rare_emblem"))
				RareEmblem = t_user.GetObject<int>("rare_emblem");

			if( t_user.ContainsKey("crystal"))
				Crystal = t_user.GetObject<long>("crystal");

			if( t_user.ContainsKey("ap"))
				NowAP = t_user.GetObject<int>("ap");

			if( t_user.ContainsKey("max_ap"))
				MaxAP = t_user.GetObject<int>("max_ap");

			if( t_user.ContainsKey("comment"))
				Comment = t_user.GetObject<string>("comment");

			if( t_user.ContainsKey("trophy_id"))
				TrophyId = t_user.GetObject<int>("trophy_id");

			// アダルトフラグ ※0o1をboolに変換し
			if( t_user.ContainsKey("is_adult"))
				IsAdult = (t_user.GetObject<int>("is_adult") == 0)? false: true;
		}

		if( data.ContainsKey("nowExp"))
			NowExp = data.GetObject<int>("nowExp");

		if( data.ContainsKey("nextExp"))
			NextExp = data.GetObject<int>("nextExp");

		// 無料ガチャ状況
		if( data.ContainsKey("canGachaCount"))
			CanGachaCount = data.GetObject<string>("canGachaCount");

		// チュートリアル中はここまで
		if(isTutorial) {
			// In tutorial mode the data still counts as loaded, but every later section, including
			// the flags reset near the end, is left as it was.
			isLoadData = true; 
			return;
		}

		// 遊びに来るかどうか
		if( data.ContainsKey("isVisit")) {
			isVisit = data.GetObject<int>("isVisit");
		}

		if( data.ContainsKey("is_gvgready")) {
			is_gvgready = data.GetObject<int>("is_gvgready");
		}


		// ユーザIC用IDを取得。
		if( data.ContainsKey("user_ship_id")) {
			UserShipId = data.GetObject<int>("user_ship_id");
		}

		// 保有隻数
		if( data.ContainsKey("shipsCount")) {
			ShipsCount = data.GetObject<int>("shipsCount");
		}

		if( data.ContainsKey("achieve")) {
			NextAchieve	= data.GetObject<int>("achieve");
			// Queues the next achievement id for master data loading, but only when that manager
			// exists.
			if( MasterDataManager.Instance != null ) {
				MasterDataManager.Instance.MAchievementList.AddLoadingId(NextAchieve);
			}
		}

		//	お知らせ未読件数
		if( data.ContainsKey("unReadCount")) {
			UnReadCount = data.GetObject<string>("unReadCount");
		}

		//	ギルド
		if( UserDataManager.Instance != null ) {
			if( IsDicErrorCheck(data, "guild") == false ) {
				Dictionary<string, object>  guild = data.GetObject<Dictionary<string, object>>("guild");

				if( guild.ContainsKey("name")) {
					GuildName = guild.GetObject<string>("name");
				}
			}
		}

		//	艦隊
		if( IsDicErrorCheck(data, "party") == false ) {
			Dictionary<string, object> party = data.GetObject<Dictionary<string, object>>("party");

			// Unlike most sections, these four values are read without ContainsKey checks.
			GvGShipHp = party.GetObject<int>("total_hp");
			GvGShipAtk = party.GetObject<int>("total_attack");
			GvGRankHp = party.GetObject<int>("rank_hp");
			GvGRankAtk = party.GetObject<int>("rank_attack");
		}

		//	艦隊旗艦
		if( IsDicErrorCheck(data, "ship") == false ) {
			Dictionary<string, object> ship = data.GetObject<Dictionary<string, object>>("ship");

			if( ship.ContainsKey("lv")) {
				GvGShipLv = ship.GetObject<int>("lv");
			}

			if( ship.ContainsKey("id")) {
				GvGShipId = ship.GetObject<int>("id");
			}
		}

		// Banners are parsed only when MasterDataManager.Instance exists. The type check inspects
		// only the first element before every element is cast to a dictionary.
		if( MasterDataManager.Instance != null ) {
			//	Render to banner
			List<object> banners = data. GetObject<List<object>>("banner");

			if( banners != null && banners.Count > 0 && banners[0] != null && banners[0].GetType().Equals(typeof(Dictionary<string, object>)) ) {
				foreach( Dictionary <string, object> banner in banners ){
					if(banner != null){
						BannerData bannerData = new BannerData();

						if( banner.ContainsKey("url")) {
							bannerData.url = banner.GetObject<string>("url");
						}

						if( banner.ContainsKey("image_path")) {
							bannerData.image_path = banner.GetObject<string>("image_path");
						}

						// Entries without url or image_path are still added, with those fields
						// null.
						bannerList.Add(bannerData);

					}
				}
			}
		}

		// "isEncount" can hold a non-dictionary value; in that case the raid boss id and level
		// keep their earlier values.
		if( data.ContainsKey("isEncount") && data.GetObject<object>("isEncount") is Dictionary<string, object> ) {
			Dictionary<string, object> bossData = data.GetObject<Dictionary<string, object>>("isEncount");

			if( IsDicErrorCheck(bossData, "bossLvMaster") == false ) {
				Dictionary<string, object> bossLvDic = bossData.GetObject<Dictionary<string, object>>("bossLvMaster");

				if( bossLvDic.ContainsKey("char_id")) {
					RaidBossId = bossLvDic.GetObject<int>("char_id");
				}

				if( bossLvDic.ContainsKey("lv")) {
					RaidBossLv = bossLvDic.GetObject<int>("lv");
				}
			}
		}

		// ログイン情報
		if( IsDicErrorCheck(data, "newUserLoginInfo") == false ) {
			Dictionary<string, object> newUserLoginInfo = data.GetObject<Dictionary<string, object>>("newUserLoginInfo");

			if( newUserLoginInfo.ContainsKey("login_days")) {
				LogintDays = newUserLoginInfo.GetObject<int>("login_days");
			}

			if( newUserLoginInfo.ContainsKey("first_flag")) {
				// True only when the flag is exactly 1.
				FirstFlg = (newUserLoginInfo.GetObject<int>("first_flag") == 1)? true: false;
			}
		}

	// お知らせ関連
		if( IsDicErrorCheck(data, "caution") == false ) {
			Dictionary<string, object> caution = data.GetObject<Dictionary<string, object>>("caution");

			if( caution.ContainsKey("message_id")) {
				c_message_id = caution.GetObject<int>("message_id");
			}
			if( caution.ContainsKey("from_date")) {
				string from_date = caution.GetObject<string>("from_date");
				c_from_date = DateTime.ParseExact(from_date, "yyyy-MM-dd HH:mm:ss", null);
			}
			if( caution.ContainsKey("to_date")) {
				string to_date = caution.GetObject<string>("to_date");
				c_to_date	= DateTime.ParseExact(to_date, "yyyy-MM-dd HH:mm:ss", null);
			}
			if( caution.ContainsKey("read_date")) {
				string read_date = caution.GetObject<string>("read_date");
				if( read_date != null ) {
					c_read_date	= DateTime.ParseExact(read_date, "yyyy-MM-dd HH:mm:ss", null);
				} else {
					// A null read_date becomes a far-future fixed value instead of the default
					// DateTime. DateTime.Parse here follows the current culture.
					c_read_date = DateTime.Parse("9999-12-31 23:59:59");
				}
			}
			if( caution.ContainsKey("delete_flag")) {
				// Only exactly 1 marks the notice as deleted.
				delete_flag	= (caution.GetObject<int>("delete_flag") == 1)? true: false;
			}
		}


		// バッジ情報
		if( IsDicErrorCheck(data, "badgeCount") == false ) {
			Dictionary<string, object> badgeCount = data.GetObject<Dictionary<string, object>>("badgeCount");

			// お知らせ
			if( badgeCount.ContainsKey("infoCount")) {
				InfoCount = badgeCount.GetObject<string>("infoCount");
			}

			// プレゼント
			if( badgeCount.ContainsKey("giftCount")) {
				GiftCount = badgeCount.GetObject<string>("giftCount");
			}
		}

		// プロモーション情報
		if( data.ContainsKey("promotion")) {
			// The list is replaced only when "promotion" exists; otherwise the previous list, or
			// null, remains.
			PromoDataList = new List<GiftData>();
			List<object> promotions = data.GetObject<List<object>>("promotion");
			
			for( int i = 0; i < promotions.Count; i ++ ){
				if( promotions[i] == null ) {
					continue;
				}

				GiftData promoData = new GiftData();
				// Non-null entries are cast directly to a dictionary.
				Dictionary<string, object> promoDic = (Dictionary<string, object>)promotions[i];
				promoData.type = promoDic.GetObject<int>("type");
				promoData.gift_message = promoDic.GetObject<string>("gift_message");
				promoData.object_category = promoDic.GetObject<int>("object_category");
				promoData.object_id = promoDic.GetObject<int>("object_id");
				promoData.is_tutorial_clear = promoDic.GetObject<int>("is_tutorial_clear");
				promoData.borderLv = promoDic.GetObject<int>("border_level");

				if( promoDic.ContainsKey("info") ) {
					Dictionary<string, object> messageDic = promoDic.GetObject<Dictionary<string, object>>("info");
					promoData.detail_message  =  messageDic.GetObject<string>("detail_message");
					promoData.object_name  =  messageDic.GetObject<string>("name");
					promoData.num  =  messageDic.GetObject<int>("count");
					promoData.image  =  messageDic.GetObject<string>("img");
					promoData.image_path  =  messageDic.GetObject<string>("image_path");
					promoData.unit		= messageDic.GetObject<string>("unit");
					// A promotion is added only when it has an "info" block, so entries without
					// one are dropped even though their base fields were read.
					PromoDataList.Add(promoData);
				}
			}
		}

		// ap
		if( data.ContainsKey("ap")) {
			// A top-level "ap" overrides the value read from t_user earlier in this call.
			NowAP = data.GetObject<int>("ap");
		}

		// img
		if( data.ContainsKey("img")) {
			Img = data.GetObject<string>("img");
		}

		// bgm
		if( data.ContainsKey("bgm")) {
			Bgm = data.GetObject<string>("bgm");
		}

		// transition_popup_data 
		if(data.ContainsKey("transition_popup_data")){
			Dictionary<string, object> campaignLoginBonus = data.GetObject<Dictionary<string, object>>("transition_popup_data");
			if (campaignLoginBonus != null) {
				CampaignLoginBonusData = new CampaignLoginBonus(campaignLoginBonus);
			}
		}

		// 初心者データ
		if( data.ContainsKey("beginner_data") ) {
			// The exact type check skips beginner data sent in any other form, such as a list.
			if (data["beginner_data"] != null && data["beginner_data"].GetType() == typeof(Dictionary<string, object>) ) {
				var beginnerDataDic = data.GetObject<Dictionary<string, object>>("beginner_data");
				if(beginnerDataDic != null){
					beginnerData = new BeginnerData(beginnerDataDic);
					// A non-empty beginner gacha value clears CanGachaCount, hiding the free gacha
					// status read earlier.
					if (beginnerData.Gacha != null && beginnerData.Gacha.Length > 0) {
						CanGachaCount = null;
					}
				}
			}
		}

		if( data.ContainsKey("is_beginner_sp")) {
			isBeginnerSP = data.GetObject<int>("is_beginner_sp");
		}

        // These three flags are reset to 0 on each non-tutorial call, so a missing key does not
        // keep a stale value.
        isTutorialEnd = 0;
        if (data.ContainsKey("is_tutorial_end")) {
            isTutorialEnd = data.GetObject<int>("is_tutorial_end");
        }
        
        is_ltv_first_gvg = 0;
        if (data.ContainsKey("is_ltv_first_gvg")) {
            is_ltv_first_gvg = data.GetObject<int>("is_ltv_first_gvg");
        }
        is_ltv_comp_sheet = 0;
        if (data.ContainsKey("is_ltv_comp_sheet")) {
            is_ltv_comp_sheet = data.GetObject<int>("is_ltv_comp_sheet");
        }
		// Set last, so the flag marks a full parse only when no earlier step threw.
		isLoadData = true;
	}

	/// <summary>
	/// エントリー時間を返す
	/// </summary>
	public DateTime GetEntryTime() {

		if( this.entryTime == null || this.entryTime.Count == 0 ) {
			// DateTime(0), zero ticks, is the value for "no entry time", both here and in the
			// retry check below.
			return new DateTime(0);
		}

		DateTime result = new DateTime(0);

		//	NowTime
		DateTime NowTime = DateTime.Now - DiffTime;


		// Finds the first window whose end is after now, then scans the later items for an earlier
		// entry time whose window is also still open. Example: entries 12:00 and 20:00, ends 13:00
		// and 21:00, now 14:00: item 0 has closed, item 1 is chosen, result 20:00, entryIndex 1.
		for( int i = 0; i < this.entryTime.Count; i ++ ){
			//	エントリー
			if( endTime[i] > NowTime ) {
				result = this.entryTime[i];
				entryIndex = i;

				for( int j = i + 1; j < this.entryTime.Count; j ++ ){
					if( result > this.entryTime[j] && endTime[j] > NowTime) {
						result = this.entryTime[j];
						entryIndex = j;
					}
				}
				break;
			}
		} 

		// また夜は来る
		if( result == new DateTime(0) ) {
			// When every window has closed, both lists are moved forward one day and the search
			// runs again. Example: now 22:00 with the lists above gives tomorrow 12:00 and
			// entryIndex 0. The shift is written into the shared UserDataManager lists.
			for( int i = 0; i < this.entryTime.Count; i ++ ) {
				entryTime[i] = entryTime[i].AddDays(1);
				endTime[i] = endTime[i].AddDays(1);
			}
			return GetEntryTime();
		}

		return result;
	}

	/// <summary>
	/// 終了時間を返す
	/// </summary>
	public DateTime GetEndTime() {
		// Both lists must be non-empty, or DateTime(0) is returned.
		if( this.entryTime == null || this.entryTime.Count == 0 || this.endTime == null || this.endTime.Count == 0 ) {
			Debug.Log( string.Format( "entryTime & endTime is null or cnt = 0", this.entryTime, this.endTime ) );
			return new DateTime(0);
		}

		// Relies on entryIndex set by the last GetEntryTime call; before any call it is 0.
		return endTime[entryIndex];
	}

	/// <summary>
	/// 辞書がエラーかのチェック
	/// </summary>
	bool IsDicErrorCheck(Dictionary<string, object> dic, string key) {
		// 存在しなかったらエラー
		if( !dic.ContainsKey(key) ) {
			// Returns true, meaning unusable, when the key is absent, the value is null, or the
			// value is neither dictionary-like nor a non-empty list.
			return true;
		}

		// あってもnullならエラー
		object obj = dic.GetObject<object>(key);
		if( obj == null ) {
			return true;
		}

		// A Dictionary's ToString returns its generic type name, which contains "Dic", so a
		// dictionary value passes this check.
		string jsonText = obj.ToString();

		if( jsonText != null && jsonText.Contains("Dic") ) {
			return false;
		}

		List<object> list = obj as List<object>;

		// An empty list counts as unusable, so an empty JSON array is treated like a missing
		// section.
		if( list != null && list.Count > 0 ) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Because server time is estimated as DateTime.Now - DiffTime, the default subtraction moves
	/// that estimate forward by ts. Example: DiffTime 5 s and ts 2 s give 3 s, or 7 s with plusFlg
	/// true.
	/// </summary>
	public void UpdateDiffTime( TimeSpan ts, bool plusFlg = false ) {
		Debug.Log("before DiffTime: " + DiffTime.TotalSeconds);
		if( plusFlg ) {
			DiffTime += ts;
		}
		else {
			DiffTime -= ts;
		}
		Debug.Log("after DiffTime: " + DiffTime.TotalSeconds);
	}
}
