/*
 * Turns a map response, given as a string-keyed dictionary, into a view model. SetData copies
 * optional top-level values and flags, then builds one MissionData per entry of "missionList".
 * Each mission's reward fields come from its nested "campaignMission" dictionary. Its position
 * comes from the master mission record found by the mission's id, scaled by the caller's
 * adjustment factors. Results accumulate in MissionDataList, and IsDicErrorCheck sorts a
 * dictionary entry into missing or null, nested dictionary, or list.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapViewModel
{
	public class CampaignMission
	{
		public int Id { get; set; }
		public int Name { get; set; }

		public CampaignMission()
		{
		}
	}

	public class CamPaignMissionData
	{
		public int Gold { get; set; }
		public int Exp { get; set; }
		public int Cp { get; set; }
		public int Ship_Exp { get; set; }
		public int Drop_Category { get; set; }

		public CamPaignMissionData()
		{
		}
	}

	public class CampaignAp
	{
		public int Id { get; set; }
		public int Name { get; set; }

		public CampaignAp()
		{
		}
	}

	public class EventMission
	{
		public int Id { get; set; }
		public int Name { get; set; }
		public int PointName { get; set; }
		public int PointUnit { get; set; }
		public string Start_At { get; set; }
		public string End_At { get; set; }

		public EventMission()
		{
		}
	}

	public class MissionData
	{
		public int Id { get; set; }
		public int Is_Cleared { get; set; }
		public int Is_Complete { get; set; }
		public int Total_Stage_Count { get; set; }
		public string Campaign_Name { get; set; }
		public int Clear_Stage_Cnt { get; set; }
		/// <summary>
		/// Holds at most one entry per mission. SetData fills it only when the response carries a
		/// dictionary-typed "campaignMission"; otherwise SetData leaves it empty, but never null.
		/// </summary>
		public List<CamPaignMissionData> camPaignMissionList;
		/// <summary>
		/// Plain integers read from the mission entry, not instances of the nested CampaignAp or
		/// EventMission classes.
		/// </summary>
		public int CampaignAp { get; set; }
		public int EventMission { get; set; }
		public float x_pos { get; set; }
		public float y_pos { get; set; }
		public string story_id { get; set; }
	}

	public int status { get; private set; }
	public string url { get; private set; }
	public int space_id { get; private set; }
	public int mission_id { get; private set; }
	public int ap { get; private set; }
	/// <summary>
	/// Like status, url, space_id and ap, these flags are only overwritten when their key is
	/// present, so a missing key keeps the previous value (0 on a new instance).
	/// </summary>
	public int isVisit { get; set; }
	public int isDailyQuest { get; set; }
	public int isSpecialQuest { get; set; }
	public int isFirstView { get; set; }
	public int isEventQuest { get; set; }
	public int isCollaboQuest { get; set; }

	public List<MissionData> MissionDataList = new List<MissionData>();
	private List<CampaignMission> campaignMissionList;
	private List<CampaignAp> campaignAp;
	private List<EventMission> eventMission;

	/// <summary>
	/// Appends to MissionDataList without clearing it, so calling this twice on one instance leaves
	/// both sets of missions in the list. adjustval_x and adjustval_y scale the master flag
	/// coordinates.
	/// </summary>
	public void SetData(Dictionary<string, object> data, float adjustval_x, float adjustval_y)
	{
		if (data.ContainsKey("status"))
			status = data.GetObject<int>("status");
		if (data.ContainsKey("url"))
			url = data.GetObject<string>("url");

		if (data.ContainsKey("space_id"))
			space_id = data.GetObject<int>("space_id");
		if (data.ContainsKey("ap"))
			ap = data.GetObject<int>("ap");


		// Each element is read as a Dictionary<string, object> describing one mission.
		List<object> missionList = data.GetObject<List<object>>("missionList");
		for (int i = 0; i < missionList.Count; i++)
		{
			MissionData missionData = new MissionData();
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic = missionList[i] as Dictionary<string, object>;
			missionData.Id = dic.GetObject<int>("id");
			missionData.Is_Cleared = dic.GetObject<int>("is_cleared");
			missionData.Is_Complete = dic.GetObject<int>("is_complete");
			missionData.Total_Stage_Count = dic.GetObject<int>("total_stage_count");
			missionData.Campaign_Name = dic.GetObject<string>("campaign_name");
			missionData.Clear_Stage_Cnt = dic.GetObject<int>("clear_stage_cnt");
			missionData.story_id = dic.GetObject<string>("story_id");

			missionData.camPaignMissionList = new List<CamPaignMissionData>();
			CamPaignMissionData camPaignMissionData = new CamPaignMissionData();

			object campaignMission = dic.GetObject<object>("campaignMission");
			// The exact-type comparison accepts only Dictionary<string, object>; any other type,
			// or null, leaves camPaignMissionList empty.
			if (campaignMission != null && campaignMission.GetType() == typeof(Dictionary<string, object>))
			{
				Dictionary<string, object> data_Dic = campaignMission as Dictionary<string, object>;
				camPaignMissionData.Gold = data_Dic.GetObject<int>("gold");
				camPaignMissionData.Exp = data_Dic.GetObject<int>("exp");
				camPaignMissionData.Cp = data_Dic.GetObject<int>("cp");
				camPaignMissionData.Ship_Exp = data_Dic.GetObject<int>("ship_exp");
				camPaignMissionData.Drop_Category = data_Dic.GetObject<int>("drop_category");
				missionData.camPaignMissionList.Add(camPaignMissionData);
			}
			MMission mMission = new MMission();
			// The position comes from master data looked up by the mission id, not from the
			// response.
			mMission = MasterDataManager.Instance.MMissionList.Get(missionData.Id);

			missionData.x_pos = mMission.FlagPosX * adjustval_x;
			missionData.y_pos = mMission.FlagPosY * adjustval_y;
			// The y value is negated after scaling, so FlagPosY 100 with adjustval_y 0.5 gives 50
			// and then -50.
			missionData.y_pos = missionData.y_pos * -1; 

			missionData.CampaignAp = dic.GetObject<int>("campaignAp");
			missionData.EventMission = dic.GetObject<int>("eventMission");
			MissionDataList.Add(missionData);
		}

		if (data.ContainsKey("isVisit"))
			isVisit = data.GetObject<int>("isVisit");
		if (data.ContainsKey("isDailyQuest"))
			isDailyQuest = data.GetObject<int>("isDailyQuest");
		if (data.ContainsKey("isSpecialQuest"))
			isSpecialQuest = data.GetObject<int>("isSpecialQuest");
		if (data.ContainsKey("isFirstView"))
			isFirstView = data.GetObject<int>("isFirstView");
		if (data.ContainsKey("isEventQuest"))
			isEventQuest = data.GetObject<int>("isEventQuest");
		if (data.ContainsKey("isCollaboQuest"))
			isCollaboQuest = data.GetObject<int>("isCollaboQuest");

	}

	/// <summary>
	/// Returns true when the key is absent or its value is null, and false when the value is a
	/// dictionary; any other value is cast to List&lt;object&gt; and checked.
	/// </summary>
	bool IsDicErrorCheck(Dictionary<string, object> dic, string key)
	{
		if (!dic.ContainsKey(key))
			return true;

		object obj = dic.GetObject<object>(key);

		if (obj == null)
			return true;

		string value = obj.ToString();

		// A Dictionary's ToString gives its type name, which contains "Dic", so this string test
		// is how a nested dictionary is recognised.
		if (value != null && value.Contains("Dic"))
			return false;

		List<object> list = (List<object>)obj;


		if (list != null || list.Count > 0)
			return false;

		
		return true;
	}
}
