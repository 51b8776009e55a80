/*
 * Turns one response, already decoded into a Dictionary<string, object>, into the nested data
 * classes held on this model. SetData walks the keys section by section: mission and ship plan
 * pieces, stages with their drops and conditional drops, stamina, item, campaign bonus, ranking
 * and reward flags, tip, popup, event mission and clear status. Most top-level keys are read only
 * when present, so a later SetData call leaves earlier values in place for keys it lacks.
 * clear_cnt, IsMaxApCheck, ExistMissionPoint, StageDataList, ItemDataVal, CampaignMissionDataList
 * and PopDataList are reset on every call. Counters such as clear_cnt and each stage's
 * DropRequirementCnt are computed while parsing.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageListModel
{
	/// <summary>
	/// One blueprint piece, filled from a numbered entry of the mission's ship_plan piece
	/// dictionary.
	/// </summary>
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
	
	/// <summary>
	/// A drop tied to a requirement; a Clear_Flag of exactly 1 counts toward the stage's
	/// DropRequirementCnt.
	/// </summary>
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
	
	/// <summary>
	/// One element of the stage array; AutoFlag is true only when auto_flg is 1, and Condition
	/// stays null when the response has no condition.
	/// </summary>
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
	
	/// <summary>
	/// At most one of these is built per SetData call, from a campaignMission dictionary.
	/// </summary>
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
	
	/// <summary>
	/// Filled only when the response's pop value is a dictionary; MessageList copies its message
	/// array element by element.
	/// </summary>
	public class PopData
	{
		public string Title        { get; set; }
		public List<object> MessageList;
	}
	
	//カテゴリテーブル
	public enum ENUM_ITEMCATEGORY
	{
		/// <summary>
		/// Values do not ascend in declaration order: implicit members count up from the nearest
		/// explicit one, so GACHAP is 12, PARTS_EXTEND is 22, GUILD_TITLE is 104, and the run
		/// starting at SUPPLY = 31 ends with KAITAISHO = 42.
		/// </summary>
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
		/// <summary>
		/// Not read from the response: SetData stores Time.realtimeSinceStartup here, the seconds
		/// elapsed since the app started, at the moment it parses the event.
		/// </summary>
		public float TimeStamp { get; set; }
		public int Is_Story_View {get;set;}
	}

	/// <summary>
	/// The date fields are kept as the raw strings from the dictionary, without parsing.
	/// </summary>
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
		/// <summary>
		/// A single object built from the event's userInfo dictionary, not a list.
		/// </summary>
		public UserInfoData UserInfoDataList;
	}
	
	public List<StageData> StageDataList;
	public ItemData ItemDataVal;
	public List<CampaignMissionData> CampaignMissionDataList;
	public TipData TipDataVal;
	public PopData PopDataList;
	public EventMissionData EventMissionDataList;
	
	/// <summary>
	/// Created once with the model and refilled in place by SetData; when a response has no mission
	/// key, its previous contents remain.
	/// </summary>
	public MissionData MissionDataVal = new MissionData();
	public List<RaidInfoData> RaidInfoDataaList;
	public RaidInfoData RaidInfoDataaVal;

	/// <summary>
	/// Holds the entries of the limit_misstion_clear dictionary, each a boxed
	/// KeyValuePair&lt;string, object&gt;.
	/// </summary>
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
	
	/// <summary>
	/// status and url, like the other scalar properties below, keep their previous values when a
	/// response lacks their keys.
	/// </summary>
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
	/// Keys guarded by ContainsKey are optional; stage, and within each stage drop,
	/// requirement_drop and several scalar fields, are read without such checks.
	/// </summary>
	public void SetData( Dictionary<string, object> data )
	{
		// clear_cnt is counted up in the stage loop, so it must start from zero here or it would
		// accumulate across calls.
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
			var missionDic = data.GetObject<Dictionary<string, object>>( "mission" );
			// ship_plan_id, tap_url and ship_plan are read without key checks, while name,
			// ship_id, piece and explanation_image are optional.
			MissionDataVal.ship_plan_id = missionDic.GetObject<int>("ship_plan_id");
			MissionDataVal.Tap_Url           = missionDic.GetObject<string>( "tap_url" );
			
			// 図面
			MissionDataVal.ShipPlanData = new ShipPlanData();
			var shipPlanDic = missionDic.GetObject<Dictionary<string, object>>( "ship_plan" );
			if ( shipPlanDic.ContainsKey( "name" ) )
			{
				MissionDataVal.ShipPlanData.Name = shipPlanDic.GetObject<string>( "name" );
			}
			if ( shipPlanDic.ContainsKey( "ship_id" ) )
			{
				MissionDataVal.ShipPlanData.Ship_Id = shipPlanDic.GetObject<int>( "ship_id" );
			}
			// Recreated even when there is no piece key, so the list is empty rather than null.
			MissionDataVal.ShipPlanData.PieceDataList = new List<PieceData>();
			if ( shipPlanDic.ContainsKey( "piece" ) )
			{
				Dictionary<string, object> bbArray = new Dictionary<string, object>();
				// If piece is not a dictionary, the exception is swallowed and bbArray stays
				// empty, so no pieces are added.
				try
				{
					bbArray = shipPlanDic.GetObject<Dictionary<string, object>>( "piece" );
				}
				catch
				{
			    // エラー発生時
				}
				// Only keys "1" to "6" are examined, in that order; keys "1", "3" and "7" give two
				// pieces, from "1" then "3".
				for( int i = 0 ; i < 6 ; i++ )
				{
					if( bbArray.ContainsKey( (i+1).ToString() ) )
					{
						PieceData pieceData = new PieceData();
	
						var pieceDic = new Dictionary<string, object>();
						pieceDic = bbArray.GetObject<Dictionary<string, object>>( (i+1).ToString() ); 
						pieceData.Id         = pieceDic.GetObject<int>( "id" );
						pieceData.Piece_No   = pieceDic.GetObject<int>( "piece_no" );
						pieceData.Count      = pieceDic.GetObject<int>( "count" );
						MissionDataVal.ShipPlanData.PieceDataList.Add( pieceData );
					}
				}
			}
			if ( missionDic.ContainsKey( "explanation_image" ) )
			{
				MissionDataVal.Explanation_Image = missionDic.GetObject<string>( "explanation_image" );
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
		// The stage array is read unconditionally, and each element must be a dictionary.
		tmpdata = data.GetObject<List<object>>( "stage" ) ;
		for ( int i = 0; i < tmpdata.Count; i++ )
		{
			StageData stageData = new StageData();
			Dictionary<string, object> stageDic = new Dictionary<string, object>();
			stageDic = tmpdata[i] as Dictionary<string, object>;
			stageData.Id           = stageDic.GetObject<int> ("id");
			stageData.Use_Ap       = stageDic.GetObject<int> ("use_ap");
			stageData.Story_id     = stageDic.GetObject<string> ("story_id");
			stageData.Cleared_Count = stageDic.GetObject<int> ("cleared_count");
			stageData.Clear_Flag   = stageDic.GetObject<int> ("clear_flag");
			// auto_flg counts only when it is exactly 1; any other value, or a missing key, gives
			// false.
			if ( stageDic.ContainsKey( "auto_flg" ) )
			{
				stageData.AutoFlag     = (stageDic.GetObject<int>( "auto_flg" ) == 1 );
			}
			else
			{
				stageData.AutoFlag = false;
			}
			// Any positive Clear_Flag counts as cleared: flags 1, 0 and 2 over three stages give
			// clear_cnt 2.
			if( stageData.Clear_Flag > 0 )
			{
				this.clear_cnt++;
			}
			stageData.Campaign_Name = stageDic.GetObject<string>( "campaign_name" );
			stageData.Is_Daily_Unplayable = stageDic.GetObject<int>( "is_daily_unplayable" );
			stageData.CanTakeOff = stageDic.GetObject<int>( "can_take_off" );
			//ドロップアイテム
			stageData.DropDataList = new List<DropData>();
			List<object> tmpdataDrop  = stageDic.GetObject<List<object>> ("drop");
			// Each drop element must be a dictionary; name, description, rank, item_type and
			// item_id are read without key checks.
			for (int j = 0; j < tmpdataDrop.Count; j++) {
				DropData dropData = new DropData();
				Dictionary<string, object> dropDic = new Dictionary<string, object> ();
				dropDic = tmpdataDrop [j] as Dictionary<string, object>;
				dropData.Name = dropDic.GetObject<string> ("name");
				dropData.Description = dropDic.GetObject<string> ("description");
				dropData.Rank = dropDic.GetObject<int> ("rank");
				dropData.Item_Type = dropDic.GetObject<int> ("item_type");
				dropData.Item_Id = dropDic.GetObject<int> ("item_id");
				stageData.DropDataList.Add (dropData);
			}
			// Reset before counting requirement drops whose clear_flag is exactly 1; a drop
			// without clear_flag keeps Clear_Flag at 0 and is not counted.
			stageData.DropRequirementCnt=0;
			//条件ドロップアイテム
			stageData.Requirement_DropList = new List<Requirement_Drop>();
			List<object> tmpdataRequirementDrop = stageDic.GetObject<List<object>> ("requirement_drop");
			for (int k = 0; k < tmpdataRequirementDrop.Count; k++) {
				Requirement_Drop requirementDrop = new Requirement_Drop();
				Dictionary<string, object> requirementDropDic = new Dictionary<string, object> ();
				requirementDropDic = tmpdataRequirementDrop [k] as Dictionary<string, object>;
				requirementDrop.Name = requirementDropDic.GetObject<string> ("name");
				requirementDrop.Description = requirementDropDic.GetObject<string> ("description");
				requirementDrop.Rank = requirementDropDic.GetObject<int> ("rank");
				requirementDrop.Item_Type = requirementDropDic.GetObject<int> ("item_type");
				requirementDrop.Item_Id = requirementDropDic.GetObject<int> ("item_id");
				requirementDrop.Requirement = requirementDropDic.GetObject<string>("requirement");
				if ( requirementDropDic.ContainsKey( "clear_flag" ) ) {
					requirementDrop.Clear_Flag = requirementDropDic.GetObject<int> ("clear_flag");
					if(requirementDrop.Clear_Flag ==1){
						stageData.DropRequirementCnt++;
					}
				}
				stageData.Requirement_DropList.Add(requirementDrop);
			}
			
			if ( stageDic.ContainsKey( "condition" ) )
			{
				stageData.Condition     =  stageDic.GetObject<string>( "condition" );

				// The raw condition string goes through NameColorConvertRGB before it is stored.
				stageData.Condition = NameColorConvertRGB.ChangeNameColorRGB(stageData.Condition);
			}
			if( stageDic.ContainsKey( "check_condition" ) ){
				stageData.Check_Condition = stageDic.GetObject<int> ("check_condition");
			}
			if( stageDic.ContainsKey( "boss_element" ) ){
				stageData.Boss_Element = stageDic.GetObject<int>("boss_element");
			}
			StageDataList.Add (stageData);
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
		// Cleared on every call, unlike Ap and Max_Ap, which keep their old values when their keys
		// are missing.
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
			var itemDic = data.GetObject<Dictionary<string, object>>( "item" );
			ItemDataVal.Name        = itemDic.GetObject<string> ("name");
			ItemDataVal.Description = itemDic.GetObject<string> ("description");
			ItemDataVal.User_Id     = itemDic.GetObject<int> ("user_id");
			ItemDataVal.Item_Id     = itemDic.GetObject<int> ("item_id");
			ItemDataVal.Count       = itemDic.GetObject<int> ("count");
		}
		
		// キャンペーンボーナス情報配列
		this.CampaignMissionDataList = new List<CampaignMissionData>();
		object data_mis = data.GetObject<object>("campaignMission");
		// Only an exact Dictionary<string, object> counts; null, a list or any other type leaves
		// CampaignMissionDataList empty, and it never holds more than one entry.
		if ( data_mis != null  && data_mis.GetType () == typeof(Dictionary<string, object>) ) {
			CampaignMissionData campaignData = new CampaignMissionData ();
			Dictionary<string, object> campaignDic = data_mis as Dictionary<string, object>;
			campaignData.Gold = campaignDic.GetObject<int> ("gold");
			campaignData.Exp = campaignDic.GetObject<int> ("exp");
			campaignData.Cp = campaignDic.GetObject<int> ("cp");
			campaignData.Ship_Exp = campaignDic.GetObject<int>("ship_exp");
			campaignData.Drop_Category = campaignDic.GetObject<int>("drop_category");
			CampaignMissionDataList.Add (campaignData); 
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
			// Created as soon as the key exists, with name and description each optional; when tip
			// is absent, the previous TipDataVal stays.
			this.TipDataVal = new TipData ();
			Dictionary<string, object> tipDic = data.GetObject<Dictionary<string, object>>("tip");
			if( tipDic != null ){
				if ( tipDic.ContainsKey( "name" ) )
				{
					this.TipDataVal.Name = tipDic.GetObject<string> ("name");
				}
				if ( tipDic.ContainsKey( "description" ) )
				{
					this.TipDataVal.Description = tipDic.GetObject<string> ("description");
				}
			}
		}
		
		//ポップアップ
		try
		{
			// Reset first, so a missing pop, a list-shaped pop or a failure leaves no popup from
			// an earlier call; an error after PopData is created leaves that partly filled object
			// in place.
			this.PopDataList = null;

			if ( !data.ContainsKey( "pop" ) )
			{
				DebugUtils.Log ("■pop Null");
			}
			else if (data["pop"].GetType().Equals(typeof(List<object>) ) )
			{
				// A pop sent as a list is treated the same as a missing one.
				DebugUtils.Log ("■pop Null");
			}
			else if (data["pop"].GetType().Equals(typeof(Dictionary<string, object>) ) )
			{
				Dictionary<string, object> popDic = data.GetObject<Dictionary<string, object>>( "pop" );
				this.PopDataList = new PopData();
				this.PopDataList.Title = popDic.GetObject<string> ("title");
				this.PopDataList.MessageList = new List<object>();
				List<object> messages = popDic.GetObject<List<object>> ("message");
				// Messages are copied as the raw objects from the array, without conversion.
				for ( int i = 0; i < messages.Count; i++ ) {
					this.PopDataList.MessageList.Add(messages[i]);
				}
			}
		} catch {
		    // エラー発生時
			DebugUtils.Log ("pop catch");
		}
		
		this.ExistMissionPoint = false;

		// A missing or null eventMission leaves the previous EventMissionDataList untouched;
		// otherwise a new one is built, and userInfo is read as a required nested dictionary.
		if ( data.ContainsKey("eventMission") && data["eventMission"] != null )
		{
			this.EventMissionDataList = new EventMissionData();
			Dictionary<string, object> eventMissionDic = new Dictionary<string, object>();
			eventMissionDic = data.GetObject<Dictionary<string, object>> ("eventMission");
			this.EventMissionDataList.Id = eventMissionDic.GetObject<int>("id");
			this.EventMissionDataList.Name = eventMissionDic.GetObject<string>("name");
			this.EventMissionDataList.Point_Name = eventMissionDic.GetObject<string>("point_name");
			this.EventMissionDataList.Point_Unit = eventMissionDic.GetObject<string>("point_unit");
			this.EventMissionDataList.Start_At = eventMissionDic.GetObject<string>("start_at");
			this.EventMissionDataList.End_At = eventMissionDic.GetObject<string>("end_at");
			this.EventMissionDataList.Close_At = eventMissionDic.GetObject<string>("close_at");
			this.EventMissionDataList.Now_Date = eventMissionDic.GetObject<string>("now_date");
			this.EventMissionDataList.Icon_Img = eventMissionDic.GetObject<string>("icon_img");

			this.EventMissionDataList.UserInfoDataList = new UserInfoData();
			Dictionary<string, object> userInfoArray = eventMissionDic.GetObject<Dictionary<string, object>>("userInfo");
			this.EventMissionDataList.UserInfoDataList.Point = userInfoArray.GetObject<int>("point");
			this.EventMissionDataList.UserInfoDataList.Total_Point = userInfoArray.GetObject<int>("total_point");
			this.EventMissionDataList.UserInfoDataList.Bonus_Rate = userInfoArray.GetObject<int>("bonus_rate");
			this.EventMissionDataList.UserInfoDataList.Bonus_End_At = userInfoArray.GetObject<string>("bonus_end_at");
			this.EventMissionDataList.UserInfoDataList.Bonus_Limit_Sec = userInfoArray.GetObject<long>("bonus_limit_sec");
			this.EventMissionDataList.UserInfoDataList.Icon_Img = userInfoArray.GetObject<string>("icon_img");
			this.EventMissionDataList.UserInfoDataList.TimeStamp = Time.realtimeSinceStartup;
			this.EventMissionDataList.UserInfoDataList.Is_Story_View = userInfoArray.GetObject<int>("is_story_view");
		}

		if ( data.ContainsKey("raidInfo") )
		{
			Dictionary<string, object> tmp_raidInfo = null;
			// Only a dictionary value is taken as raid info; any other type leaves tmp_raidInfo
			// null.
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

			// Enumerating the dictionary yields KeyValuePair<string, object> items, so the list
			// holds boxed key/value pairs in the dictionary's enumeration order.
			foreach( object add in limit_misstion_clearList )
			{
				this.Limit_Misstion_ClearList.Add (add);

			}

		}

		if (  data.ContainsKey("weekly_misstion_clear_val") )
		{
			// Like the other optional keys, this keeps its previous value when the response omits
			// it.
			Weekly_Misstion_Clear_Val = data.GetObject<int>("weekly_misstion_clear_val");

		}

	}
	
	
	/// <summary>
	/// Returns true when the key is missing or its value is null, and false when the value's
	/// ToString contains "Dic", as a Dictionary's type name does. Any other value is cast to
	/// List&lt;object&gt;: a list returns false, and a value of another type makes the cast throw
	/// InvalidCastException.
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
