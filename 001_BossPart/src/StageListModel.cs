using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Typed view of the stage list reply; SetData fills it from one parsed response dictionary,
/// replacing the stage, item and campaign lists on every call.
/// </summary>
public class StageListModel
{
	public class PieceData
	{
		public int Id         { get; set; }
		public int Piece_No   { get; set; }
		public int Count      { get; set; }
	}
	
	public class ShipPlanData
	{
		public int Ship_Id    { get; set; }
		public string Name    { get; set; }
		public List<PieceData> PieceDataList;
	}
	
	public class MissionData
	{
		public ShipPlanData ShipPlanData;
		public string Tap_Url            { get; set; }
		public string Explanation_Image  { get; set; }
		public int ship_plan_id;
	}
	
	public class DropData
	{
		public string Name        { get; set; }
		public string Description { get; set; }
		public int    Rank        { get; set; }
		public int    Item_Type   { get; set; }
		public int    Item_Id     { get; set; }
	}
	
	public class Requirement_Drop
	{
		public string Name        { get; set; }
		public string Description { get; set; }
		public int    Rank        { get; set; }
		public int    Item_Type   { get; set; }
		public int    Item_Id     { get; set; }
		public string Requirement { get; set; }
		public int    Clear_Flag  { get; set; }
	}
	
	public class StageData
	{
		public int Id              { get; set; }
		public int Use_Ap          { get; set; }
		public string Story_id     { get; set; }
		public int Cleared_Count   { get; set; }
		public int Clear_Flag      { get; set; }
		public string Campaign_Name { get; set; }
		public int Is_Daily_Unplayable { get; set; }
		public int CanTakeOff { get; set; }
		public List<DropData>        DropDataList;
		public List<Requirement_Drop> Requirement_DropList;
		public string Condition    { get; set; }
		public int Check_Condition { get; set; }
		public int Boss_Element    { get; set; }
		public int DropRequirementCnt { get; set; }
		public bool AutoFlag       { get; set; }
	}
	
	public class ItemData
	{
		public string Name        { get; set; }
		public string Description { get; set; }
		public int User_Id        { get; set; }
		public int Item_Id        { get; set; }
		public int Count          { get; set; }
	}
	
	public class CampaignMissionData
	{
		public int Gold        { get; set; }
		public int Exp         { get; set; }
		public int Cp          { get; set; }
		public int Ship_Exp    { get; set; }
		public int Drop_Category { get; set; }
	}
	
	public class TipData
	{
		public string Name        { get; set; }
		public string Description { get; set; }
	}
	
	public class PopData
	{
		public string Title        { get; set; }
		public List<object> MessageList;
	}
	
	//カテゴリテーブル
	public enum ENUM_ITEMCATEGORY
	{
		ITEM = 1,
		PARTS,				// パーツ
		SHIP,					// 艦
		SHIP_PLAN,		// 図面
		CHAR,					// キャラ
		TROPHY,				// 勲章
		GOLD			= 11,	// 国家予算
		GACHAP,
		CP,
		CRYSTAL,			// 鋼材
		EMBLEM,
		STAMP,
		COST			= 21,	// 運用資金
		PARTS_EXTEND,
		GUILD_ROLE		= 101,
		GUILD_MEMBER,
		GUILD_KING,
		GUILD_TITLE,
		GUILD_POINT		= 111,
		SUPPLY			= 31,	// 燃料
		AMMO,					// 弾
		STEEL,					// 鋼材
		BAUXITE,				// ボーキ
		REPAIR_KIT,				// リペアキット
		CRYPT,
		FURNITURE1,
		FURNITURE2,
		FURNITURE3,
		FURNITURE4,
		EXTENSION_SHIP_DOCK,
		KAITAISHO,
	}
	
	public class UserInfoData
	{
		public int Point { get; set; }
		public int Total_Point { get; set; }
		public int Bonus_Rate { get; set; }
		public string Bonus_End_At { get; set; }
		public long Bonus_Limit_Sec { get; set; }
		public string Icon_Img { get; set; }
		public float TimeStamp { get; set; }
		public int Is_Story_View {get;set;}
	}

	public class EventMissionData
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Point_Name { get; set; }
		public string Point_Unit { get; set; }
		public string Start_At { get; set; }
		public string End_At { get; set; }
		public string Close_At { get; set; }
		public string Now_Date { get; set; }
		public string Icon_Img { get; set; }
		public UserInfoData UserInfoDataList;
	}
	
	public List<StageData> StageDataList;
	public ItemData ItemDataVal;
	public List<CampaignMissionData> CampaignMissionDataList;
	public TipData TipDataVal;
	public PopData PopDataList;
	public EventMissionData EventMissionDataList;
	
	public MissionData MissionDataVal = new MissionData();
	public List<RaidInfoData> RaidInfoDataaList;
	public RaidInfoData RaidInfoDataaVal;

	public List<object> Limit_Misstion_ClearList;

	public class FinderUserData
	{
		public string Name { get; set; }
		public string Deleted_At { get; set; }
		public int Invalid_Flag { get; set; }
		public int Leader_Char_Id { get; set; }
	}
	public class FinderData
	{
		public int Attacks { get; set; }
		public int Damage { get; set; }
		public int Hp { get; set; }
		public int Atk { get; set; }
		public List<FinderUserData> FinderUserDataList;
	}
	public class RaidInfoData
	{
		public int Event_Id { get; set; }
		public int Boss_Id { get; set; }
		public int Boss_Lv { get; set; }
		public int Hp { get; set; }
		public int Current_Hp { get; set; }
		public int Point { get; set; }
		public int Support_Flag { get; set; }
		public int End_Flag { get; set; }
		public int Escape_Flag { get; set; }
		public string Escape_At { get; set; }
		public string Updated_At { get; set; }
		public string BossName { get; set; }
		public int Guild_Point { get; set; }
		public int Escape_Time { get; set; }
		public int Pullout_Flag { get; set; }
		public List<FinderData> FinderDataList;
	}
	
	public int status      { get; set; }
	public string url      { get; set; }
	public int clear_cnt   { get; set; }
	public int Space_Id    { get; set; }
	public int Mission_Id  { get; set; }
	public int Ap          { get; set; }
	public int Max_Ap      { get; set; }
	public int Crystal     { get; set; }
	public bool IsMaxApCheck { get; set; }

	public int CampaignAp { get; set; }
	public int IsRanking { get; set; }
	public int IsReward { get; set; }

	public int Weekly_Misstion_Clear_Val  { get; set; } // クリア数
	public bool ExistMissionPoint  { get; set; }

	/// <summary>
	/// Keys read without a ContainsKey guard ("stage", each stage's "drop" and "requirement_drop",
	/// and "ship_plan" inside "mission") must be present, so a reply without them fails here
	/// instead of leaving the field empty.
	/// </summary>
	public void SetData( Dictionary<string, object> data )
	{
		// The clear count is rebuilt from the stage list below, so it starts at zero each call
		// instead of adding onto a previous reply's count.
		this.clear_cnt = 0;	// 初期化


		// ステータス
		if ( data.ContainsKey( "status" ) )
		{
			this.status = data.GetObject<int>( "status" );
		}
		if ( data.ContainsKey( "url" ) )
		{
			this.url = data.GetObject<string>( "url" );
		}
		List<object> tmpdata = new List<object>() ;
		
		if ( data.ContainsKey( "mission" ) )
		{
			var array = data.GetObject<Dictionary<string, object>>( "mission" );
			MissionDataVal.ship_plan_id = array.GetObject<int>("ship_plan_id");
			MissionDataVal.Tap_Url           = array.GetObject<string>( "tap_url" );
			
			// 図面
			MissionDataVal.ShipPlanData = new ShipPlanData();
			var array2 = array.GetObject<Dictionary<string, object>>( "ship_plan" );
			if ( array2.ContainsKey( "name" ) )
			{
				MissionDataVal.ShipPlanData.Name = array2.GetObject<string>( "name" );
			}
			if ( array2.ContainsKey( "ship_id" ) )
			{
				MissionDataVal.ShipPlanData.Ship_Id = array2.GetObject<int>( "ship_id" );
			}
			MissionDataVal.ShipPlanData.PieceDataList = new List<PieceData>();
			if ( array2.ContainsKey( "piece" ) )
			{
				// Starts as an empty dictionary so that if "piece" is not an object, the empty
				// catch leaves nothing to loop over and the piece list stays empty.
				Dictionary<string, object> bbArray = new Dictionary<string, object>();
				try
				{
					bbArray = array2.GetObject<Dictionary<string, object>>( "piece" );
				}
				catch
				{
			    // エラー発生時
				}
				// Only piece slots keyed "1" to "6" are read; any other key is ignored, and a
				// missing slot is skipped, so the list can hold fewer than six pieces and its
				// index is not the slot number.
				for( int i = 0 ; i < 6 ; i++ )
				{
					if( bbArray.ContainsKey( (i+1).ToString() ) )
					{
						PieceData pieceData = new PieceData();
	
						var array3 = new Dictionary<string, object>();
						array3 = bbArray.GetObject<Dictionary<string, object>>( (i+1).ToString() ); 
						pieceData.Id         = array3.GetObject<int>( "id" );
						pieceData.Piece_No   = array3.GetObject<int>( "piece_no" );
						pieceData.Count      = array3.GetObject<int>( "count" );
						MissionDataVal.ShipPlanData.PieceDataList.Add( pieceData );
					}
				}
			}
			if ( array.ContainsKey( "explanation_image" ) )
			{
				MissionDataVal.Explanation_Image = array.GetObject<string>( "explanation_image" );
			}
		}
		
		// ステージ
		if ( data.ContainsKey( "space_id" ) )
		{
			this.Space_Id = data.GetObject<int>( "space_id" );
		}
		if ( data.ContainsKey( "mission_id" ) )
		{
			this.Mission_Id = data.GetObject<int>( "mission_id" );
		}
		StageDataList = new List<StageData>();
		tmpdata.Clear();
		// The list is replaced, not filled, so the Clear on the line above does not affect what
		// gets parsed.
		tmpdata = data.GetObject<List<object>>( "stage" ) ;
		for ( int i = 0; i < tmpdata.Count; i++ )
		{
			StageData tmp = new StageData();
			Dictionary<string, object> array = new Dictionary<string, object>();
			array = tmpdata[i] as Dictionary<string, object>;
			tmp.Id           = array.GetObject<int> ("id");
			tmp.Use_Ap       = array.GetObject<int> ("use_ap");
			tmp.Story_id     = array.GetObject<string> ("story_id");
			tmp.Cleared_Count = array.GetObject<int> ("cleared_count");
			tmp.Clear_Flag   = array.GetObject<int> ("clear_flag");
			// An absent "auto_flg" means auto play is off; only the integer value 1 turns it on.
			if ( array.ContainsKey( "auto_flg" ) )
			{
				tmp.AutoFlag     = (array.GetObject<int>( "auto_flg" ) == 1 );
			}
			else
			{
				tmp.AutoFlag = false;
			}
			// Any positive clear flag counts as cleared; with three stages whose flags are 1, 0
			// and 2, clear_cnt ends at 2.
			if( tmp.Clear_Flag > 0 )
			{
				this.clear_cnt++;
			}
			tmp.Campaign_Name = array.GetObject<string>( "campaign_name" );
			tmp.Is_Daily_Unplayable = array.GetObject<int>( "is_daily_unplayable" );
			tmp.CanTakeOff = array.GetObject<int>( "can_take_off" );
			//ドロップアイテム
			tmp.DropDataList = new List<DropData>();
			List<object> tmpdataDrop  = array.GetObject<List<object>> ("drop");
			for (int j = 0; j < tmpdataDrop.Count; j++) {
				DropData tmp2 = new DropData();
				Dictionary<string, object> array2 = new Dictionary<string, object> ();
				array2 = tmpdataDrop [j] as Dictionary<string, object>;
				tmp2.Name = array2.GetObject<string> ("name");
				tmp2.Description = array2.GetObject<string> ("description");
				tmp2.Rank = array2.GetObject<int> ("rank");
				tmp2.Item_Type = array2.GetObject<int> ("item_type");
				tmp2.Item_Id = array2.GetObject<int> ("item_id");
				tmp.DropDataList.Add (tmp2);
			}
			tmp.DropRequirementCnt=0;
			//条件ドロップアイテム
			tmp.Requirement_DropList = new List<Requirement_Drop>();
			List<object> tmpdataRequirementDrop = array.GetObject<List<object>> ("requirement_drop");
			for (int k = 0; k < tmpdataRequirementDrop.Count; k++) {
				Requirement_Drop tmp3 = new Requirement_Drop();
				Dictionary<string, object> array3 = new Dictionary<string, object> ();
				array3 = tmpdataRequirementDrop [k] as Dictionary<string, object>;
				tmp3.Name = array3.GetObject<string> ("name");
				tmp3.Description = array3.GetObject<string> ("description");
				tmp3.Rank = array3.GetObject<int> ("rank");
				tmp3.Item_Type = array3.GetObject<int> ("item_type");
				tmp3.Item_Id = array3.GetObject<int> ("item_id");
				tmp3.Requirement = array3.GetObject<string>("requirement");
				// Only requirement drops whose clear flag is exactly 1 are counted in
				// DropRequirementCnt; a missing flag leaves Clear_Flag at 0 and adds nothing.
				if ( array3.ContainsKey( "clear_flag" ) ) {
					tmp3.Clear_Flag = array3.GetObject<int> ("clear_flag");
					if(tmp3.Clear_Flag ==1){
						tmp.DropRequirementCnt++;
					}
				}
				tmp.Requirement_DropList.Add(tmp3);
			}
			
			if ( array.ContainsKey( "condition" ) )
			{
				tmp.Condition     =  array.GetObject<string>( "condition" );

				// The raw condition text is passed through the colour conversion before it is
				// stored, so Condition never holds the server string unchanged.
				tmp.Condition = NameColorConvertRGB.ChangeNameColorRGB(tmp.Condition);
			}
			if( array.ContainsKey( "check_condition" ) ){
				tmp.Check_Condition = array.GetObject<int> ("check_condition");
			}
			if( array.ContainsKey( "boss_element" ) ){
				tmp.Boss_Element = array.GetObject<int>("boss_element");
			}
			StageDataList.Add (tmp);
		}
	
		// スタミナ
		if ( data.ContainsKey( "ap" ) )
		{
			this.Ap = data.GetObject<int>( "ap" );
		}
		if ( data.ContainsKey( "max_ap" ) )
		{
			this.Max_Ap = data.GetObject<int>( "max_ap" );
		}
		// Reset before the lookup so a reply without the key reads as false instead of keeping the
		// previous reply's value.
		this.IsMaxApCheck = false;
		if (data.ContainsKey("is_max_ap_check"))
		{
			this.IsMaxApCheck = data.GetObject<bool>("is_max_ap_check");
		}
	
		if ( data.ContainsKey( "crystal" ) )
		{
			this.Crystal = data.GetObject<int>( "crystal" );
		}
		//アイテム
		ItemDataVal = new ItemData();
		if ( data.ContainsKey( "item" ) )
		{
			var array = data.GetObject<Dictionary<string, object>>( "item" );
			ItemDataVal.Name        = array.GetObject<string> ("name");
			ItemDataVal.Description = array.GetObject<string> ("description");
			ItemDataVal.User_Id     = array.GetObject<int> ("user_id");
			ItemDataVal.Item_Id     = array.GetObject<int> ("item_id");
			ItemDataVal.Count       = array.GetObject<int> ("count");
		}
		
		// キャンペーンボーナス情報配列
		this.CampaignMissionDataList = new List<CampaignMissionData>();
		// Campaign bonus data is taken only when the value is exactly a dictionary; any other
		// shape, such as a list, leaves the list empty. There is at most one entry.
		object data_mis = data.GetObject<object>("campaignMission");
		if ( data_mis != null  && data_mis.GetType () == typeof(Dictionary<string, object>) ) {
			CampaignMissionData tmp = new CampaignMissionData ();
			Dictionary<string, object> array2 = data_mis as Dictionary<string, object>;
			tmp.Gold = array2.GetObject<int> ("gold");
			tmp.Exp = array2.GetObject<int> ("exp");
			tmp.Cp = array2.GetObject<int> ("cp");
			tmp.Ship_Exp = array2.GetObject<int>("ship_exp");
			tmp.Drop_Category = array2.GetObject<int>("drop_category");
			CampaignMissionDataList.Add (tmp); 
		}
		if( data.ContainsKey( "campaignAp" ) )
		{
			this.CampaignAp = data.GetObject<int> ("campaignAp");
		}
		
		// ランキング参加ミッション時：配列 所属できないとき：０（コレで判定できる）
		if ( data.ContainsKey( "isRanking" ) )
		{
			this.IsRanking = data.GetObject<int> ("isRanking");
		}
		
		// タイムランキング報酬
		if ( data.ContainsKey( "isReward" ) )
		{
			this.IsReward = data.GetObject<int> ("isReward");
		}
		
		// チュートリアルのTip
		if ( data.ContainsKey( "tip" ) ) {
			// TipDataVal is only replaced when "tip" is present, so a reply without it keeps the
			// earlier tip.
			this.TipDataVal = new TipData ();
			Dictionary<string, object> array = data.GetObject<Dictionary<string, object>>("tip");
			if( array != null ){
				if ( array.ContainsKey( "name" ) )
				{
					this.TipDataVal.Name = array.GetObject<string> ("name");
				}
				if ( array.ContainsKey( "description" ) )
				{
					this.TipDataVal.Description = array.GetObject<string> ("description");
				}
			}
		}
		
		//ポップアップ
		try
		{
			// Cleared first so that a missing key, a list value, or any failure while parsing
			// leaves no popup.
			this.PopDataList = null;

			if ( !data.ContainsKey( "pop" ) )
			{
				DebugUtils.Log ("■pop Null");
			}
			else if (data["pop"].GetType().Equals(typeof(List<object>) ) )
			{
				DebugUtils.Log ("■pop Null");
			}
			else if (data["pop"].GetType().Equals(typeof(Dictionary<string, object>) ) )
			{
				Dictionary<string, object> array = data.GetObject<Dictionary<string, object>>( "pop" );
				this.PopDataList = new PopData();
				this.PopDataList.Title = array.GetObject<string> ("title");
				this.PopDataList.MessageList = new List<object>();
				List<object> tmp = array.GetObject<List<object>> ("message");
				for ( int i = 0; i < tmp.Count; i++ ) {
					this.PopDataList.MessageList.Add(tmp[i]);
				}
			}
		} catch {
		    // エラー発生時
			DebugUtils.Log ("pop catch");
		}
		
		this.ExistMissionPoint = false;

		// EventMissionDataList is only replaced when the key holds a value, so otherwise the
		// earlier event data stays. "userInfo" is read without a guard.
		if ( data.ContainsKey("eventMission") && data["eventMission"] != null )
		{
			this.EventMissionDataList = new EventMissionData();
			Dictionary<string, object> array = new Dictionary<string, object>();
			array = data.GetObject<Dictionary<string, object>> ("eventMission");
			this.EventMissionDataList.Id = array.GetObject<int>("id");
			this.EventMissionDataList.Name = array.GetObject<string>("name");
			this.EventMissionDataList.Point_Name = array.GetObject<string>("point_name");
			this.EventMissionDataList.Point_Unit = array.GetObject<string>("point_unit");
			this.EventMissionDataList.Start_At = array.GetObject<string>("start_at");
			this.EventMissionDataList.End_At = array.GetObject<string>("end_at");
			this.EventMissionDataList.Close_At = array.GetObject<string>("close_at");
			this.EventMissionDataList.Now_Date = array.GetObject<string>("now_date");
			this.EventMissionDataList.Icon_Img = array.GetObject<string>("icon_img");

			this.EventMissionDataList.UserInfoDataList = new UserInfoData();
			Dictionary<string, object> userInfoArray = array.GetObject<Dictionary<string, object>>("userInfo");
			this.EventMissionDataList.UserInfoDataList.Point = userInfoArray.GetObject<int>("point");
			this.EventMissionDataList.UserInfoDataList.Total_Point = userInfoArray.GetObject<int>("total_point");
			this.EventMissionDataList.UserInfoDataList.Bonus_Rate = userInfoArray.GetObject<int>("bonus_rate");
			this.EventMissionDataList.UserInfoDataList.Bonus_End_At = userInfoArray.GetObject<string>("bonus_end_at");
			this.EventMissionDataList.UserInfoDataList.Bonus_Limit_Sec = userInfoArray.GetObject<long>("bonus_limit_sec");
			this.EventMissionDataList.UserInfoDataList.Icon_Img = userInfoArray.GetObject<string>("icon_img");
			// Records the client clock when this reply was parsed, so the remaining bonus seconds
			// can be measured from this moment.
			this.EventMissionDataList.UserInfoDataList.TimeStamp = Time.realtimeSinceStartup;
			this.EventMissionDataList.UserInfoDataList.Is_Story_View = userInfoArray.GetObject<int>("is_story_view");
		}

		if ( data.ContainsKey("raidInfo") )
		{
			Dictionary<string, object> tmp_raidInfo = null;
			if( data["raidInfo"] is Dictionary<string, object>)
			{
				tmp_raidInfo = data.GetObject<Dictionary<string, object>>("raidInfo");
			}
			if( tmp_raidInfo != null )
			{
			}

		}

		// ミッション受注状況の追加
		if ( data.ContainsKey("limit_misstion_clear") )
		{
			Dictionary<string, object> limit_misstion_clearList = data.GetObject<Dictionary<string, object>>("limit_misstion_clear");
			this.Limit_Misstion_ClearList = new List<object> ();

			// Enumerating the dictionary adds KeyValuePair entries, not just the values.
			foreach( object add in limit_misstion_clearList )
			{
				this.Limit_Misstion_ClearList.Add (add);

			}

		}

		if (  data.ContainsKey("weekly_misstion_clear_val") )
		{
			Weekly_Misstion_Clear_Val = data.GetObject<int>("weekly_misstion_clear_val");

		}

	}
	
	
	/// <summary>
	/// Returns false when the key holds a dictionary, recognised by "Dic" in its type name, or a
	/// list, and true when the key is missing or null.
	/// </summary>
	bool IsDicErrorCheck(Dictionary<string, object> dic , string key){
		
		if( !dic.ContainsKey( key ) ) {
			return true;
		}
		
		object tmpObj = dic.GetObject<object>(key);
		
		if( tmpObj == null ){
			return true;
		}
		
		string str = tmpObj.ToString();
		if( str != null && str.Contains("Dic") ){
			return false;
		}
		else
		{
			List<object> list = (List<object>) tmpObj;
			if( list != null || list.Count > 0){
				return false;
			}
		}
		
		return true;
	}
	
}
