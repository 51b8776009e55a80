/*
 * Turns one parsed server response, a dictionary keyed by field names, into typed mission data.
 * SetData reads status and url when present, then walks missionList, building one LimitMissionData
 * per entry together with that entry's own campaignMission reward rows. It then fills the campaign
 * detail, campaign AP and event mission blocks only when their keys carry values. When a block is
 * left out, its member keeps its earlier value, which is null on a fresh instance. The nested
 * classes only hold the converted fields.
 */
using System;
using System.Collections.Generic;

public class LimitMissionListModel
{
    public LimitMissionListModel()
    {
    }

    /// <summary>
    /// 全部入ってくるので適当にクラス化する
    /// </summary>
    public List<LimitMissionData> LimitMissionDataList;
    /// <summary>
    /// Built by SetData from the top-level campaignMission dictionary, so it holds at most one
    /// entry and is replaced only when that key has a value.
    /// </summary>
    public List<CampaignMissionDetailData> CampaignMissionDetailDataList;
    /// <summary>
    /// Filled from campaignAp, which may arrive as a list or as a single object, and left untouched
    /// when the key is absent or null.
    /// </summary>
    public List<CampaignApData> CampaignApDataList;
    /// <summary>
    /// Despite the name, this is a single EventMissionData object, not a list; it is set only when
    /// eventMission holds a dictionary.
    /// </summary>
    public EventMissionData EventMissionDataList;

    public int status { get; set; }
    public string url { get; set; }
    public int ap { get; set; }

    /// <summary>
    /// LimitMissionDataList is replaced by a new list on every call, while the optional blocks keep
    /// their old values when their keys are missing. Calling SetData twice on one instance can
    /// therefore mix data from two responses.
    /// </summary>
    public void SetData(Dictionary<string,object> data)
    {
        // status and url are optional; when absent they keep their previous values, which are 0
        // and null on a new instance.
        if (data.ContainsKey("status"))
            this.status = data.GetObject<int>("status");

        if (data.ContainsKey("url"))
            this.url = data.GetObject<string>("url");

        this.LimitMissionDataList = new List<LimitMissionData>();
        // Unlike status and url, missionList is read without a key check, so each response is
        // expected to carry it.
        var missionDataList = data.GetObject<List<object>>("missionList");
        for (int i = 0; i < missionDataList.Count; i++)
        {
            var limitMission = new LimitMissionData();
            Dictionary<string, object> work = new Dictionary<string, object>();
            // The as-cast yields null for any entry that is not a dictionary.
            work = missionDataList[i] as Dictionary<string,object>;
            limitMission.Id = work.GetObject<int>("id");
            limitMission.Is_Cleared = work.GetObject<int>("is_cleared");
            limitMission.Total_Stage_Count = work.GetObject<int>("total_stage_count");
            limitMission.Campaign_Name = work.GetObject<int>("campaign_name");
            limitMission.Condition = work.GetObject<string>("condition");
            limitMission.Check_Condition = work.GetObject<int>("check_condition");
            limitMission.Cleared_Count = work.GetObject<int>("cleared_count");
            limitMission.Can_Play = work.GetObject<int>("can_play");
            limitMission.Interval = work.GetObject<string>("interval");
            limitMission.CampaignAp = work.GetObject<int>("campaignAp");
            limitMission.EventMission = work.GetObject<int>("eventMission");
            limitMission.StoryID = work.GetObject<string>("story_id");
            limitMission.BannerImage = work.GetObject<string>("banner_image");

            limitMission.CampaignLimitMissionList = new List<CampaignLimitMissionData>();
            // Each mission carries its own campaignMission list of reward rows, and each row
            // becomes one CampaignLimitMissionData in the same order.
            var campaignMissionList = work.GetObject<List<object>>("campaignMission");
            for (int j = 0; j < campaignMissionList.Count; j++)
            {
                var campaignMission = new CampaignLimitMissionData();
                Dictionary<string, object> work_campaign = new Dictionary<string, object>();
                work_campaign = campaignMissionList[j] as Dictionary<string,object>;
                campaignMission.Gold = work_campaign.GetObject<int>("gold");
                campaignMission.Exp = work_campaign.GetObject<int>("exp");
                campaignMission.Cp = work_campaign.GetObject<int>("cp");
                campaignMission.Ship_Exp = work_campaign.GetObject<int>("ship_exp");
                campaignMission.Drop_Category = work_campaign.GetObject<int>("drop_category");
                limitMission.CampaignLimitMissionList.Add(campaignMission);
            }
            this.LimitMissionDataList.Add(limitMission);
        }

        // This top-level campaignMission is a single dictionary, separate from the per-mission
        // campaignMission lists read above, and it is stored as a one-element list.
        if (data.ContainsKey("campaignMission") && data.GetObject<Dictionary<string, object>>("campaignMission") != null)
        {
            this.CampaignMissionDetailDataList = new List<CampaignMissionDetailData>();
            var campaignMissionDetailData = new CampaignMissionDetailData();
            var campaignMission = data.GetObject<Dictionary<string, object>>("campaignMission");
            campaignMissionDetailData.Id = campaignMission.GetObject<int>("id");
            campaignMissionDetailData.Name = campaignMission.GetObject<int>("name");
            CampaignMissionDetailDataList.Add(campaignMissionDetailData);
        }

        if (data.ContainsKey("campaignAp") && data["campaignAp"] != null)
        {
            this.CampaignApDataList = new List<CampaignApData>();
            var campaignAp = data["campaignAp"];
            // campaignAp may be a list or one object. A list is iterated as it is, and anything
            // else is wrapped, so a lone {id:3,name:5} becomes a one-element list and yields one
            // CampaignApData. The missionDataList variable is reused here because the mission loop
            // is already done with it.
            missionDataList = campaignAp as List<object> ?? new List<object> { campaignAp };
            for (int i = 0; i < missionDataList.Count; i++)
            {
                var ap = new CampaignApData();
                Dictionary<string, object> work = new Dictionary<string, object>();
                work = missionDataList[i] as Dictionary<string,object>;
                ap.Id = work.GetObject<int>("id");
                ap.Name = work.GetObject<int>("name");
                CampaignApDataList.Add(ap);
            }
        }

        // The event block is copied field by field into a new EventMissionData, and the start and
        // end times stay as the strings the response sent.
        if (data.ContainsKey("eventMission") && data.GetObject<Dictionary<string,object>>("eventMission") != null)
        {
            this.EventMissionDataList = new EventMissionData();
            var eventMission = new Dictionary<string, object>();
            eventMission = data.GetObject<Dictionary<string, object>>("eventMission");
            this.EventMissionDataList.Id = eventMission.GetObject<int>("id");
            this.EventMissionDataList.Name = eventMission.GetObject<string>("name");
            this.EventMissionDataList.End_At = eventMission.GetObject<string>("end_at");
            this.EventMissionDataList.Start_At = eventMission.GetObject<string>("start_at");
            this.EventMissionDataList.Point_Name = eventMission.GetObject<string>("point_name");
            this.EventMissionDataList.Point_Unit = eventMission.GetObject<string>("point_unit");
        }
    }

    bool IsDicErrorCheck(Dictionary<string, object> dic, string key)
    {
        if (!dic.ContainsKey(key))
            return true;

        var Object = dic.GetObject<object>(key);

        if (Object == null)
            return true;

        var objectString = Object.ToString();
        if (objectString != null && objectString.Contains("Dic"))
            return false;

        var objectList = (List<object>)Object;
        if (objectList != null || objectList.Count > 0)
            return false;

        return true;
    }

    /// <summary>
    /// One reward row of a limit mission, taken from that mission's campaignMission list.
    /// </summary>
    public class CampaignLimitMissionData
    {
        public CampaignLimitMissionData()
        {
        }
        public int Gold { get; set; }
        public int Exp { get; set; }
        public int Cp { get; set; }
        public int Ship_Exp { get; set; }
        public int Drop_Category { get; set; }
    }

    /// <summary>
    /// One limit mission entry; flag-like values such as Is_Cleared and Can_Play are kept as the
    /// integers the response sent.
    /// </summary>
    public class LimitMissionData
    {
        public LimitMissionData()
        {
        }
        public int Id { get; set; }
        public int Is_Cleared { get; set; }
        public int Total_Stage_Count { get; set; }
        public int Campaign_Name { get; set; }
        /// <summary>
        /// SetData builds a fresh list for every mission, so this is set for each entry it
        /// finishes.
        /// </summary>
        public List<CampaignLimitMissionData> CampaignLimitMissionList;
        public string Condition { get; set; }
        public int Check_Condition { get; set; }
        public int Cleared_Count { get; set; }
        public int Can_Play { get; set; }
        public string Interval { get; set; }
        public int CampaignAp { get; set; }
        public int EventMission { get; set; }
        public string StoryID { get; set; }
        public string BannerImage{ get; set; }
    }

    /// <summary>
    /// The single campaign detail entry from the top-level campaignMission dictionary; Name is held
    /// as an int, as it was read.
    /// </summary>
    public class CampaignMissionDetailData
    {
        public CampaignMissionDetailData()
        {
        }
        public int Id { get; set; }
        public int Name { get; set; }
    }

    /// <summary>
    /// One element of the campaignAp payload, whether it arrived as a list or as a lone object.
    /// </summary>
    public class CampaignApData
    {
        public CampaignApData()
        {
        }
        public int Id { get; set; }
        public int Name { get; set; }
    }

    /// <summary>
    /// Event period and point labels, all kept as text, including the start and end times.
    /// </summary>
    public class EventMissionData
    {
        public EventMissionData()
        {
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Point_Name { get; set; }
        public string Point_Unit { get; set; }
        public string Start_At { get; set; }
        public string End_At { get; set; }
    }
}
