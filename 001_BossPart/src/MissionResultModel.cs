/*
 * Turns a mission-clear server response, given as a string-keyed dictionary, into one result
 * model. SetData first resets the lists and snapshots through Init. It then reads the stage, area
 * and ship ids, the score, and the before and after user and ship progress into two ParamData
 * snapshots, then builds nested data objects from the drop, first-reward, ship plan and completion
 * reward entries. Several properties store nothing themselves and look their value up in
 * MasterDataManager or UserDataManager on each read, using the ids SetData saved. Reward
 * constructors also register item ids with master lists through AddLoadingId as a side effect of
 * parsing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MissionResultModel
{
    /// <summary>
    /// Running Init here means the lists and both ParamData snapshots are non-null even before
    /// SetData is called.
    /// </summary>
    public MissionResultModel() { Init(); }

// Properties.
    ///////////////////////////////////////////////////
    public int AreaId { get; set; }
    /// <summary>
    /// Looked up in the area master on every access with AreaId as the key; nothing is cached, so
    /// changing AreaId changes what this returns.
    /// </summary>
    public MQuestArea QuestArea { get { return MasterDataManager.Instance.MQuestAreaList[AreaId]; } }

    ///////////////////////////////////////////////////
    public int StageId { get; set; }
    /// <summary>
    /// Same per-access lookup as QuestArea, keyed by StageId.
    /// </summary>
    public MQuestStage QuestStage { get { return MasterDataManager.Instance.MQuestStageList[StageId]; } }

    ///////////////////////////////////////////////////
    public int Score { get; set; }
    public bool IsHighScore { get; set; }

    ///////////////////////////////////////////////////
    public int GoldTotalNum { get; set; }
    /// <summary>
    /// The amount for this clear comes from the area master, while GoldTotalNum is the total read
    /// from the afterUser block in SetData.
    /// </summary>
    public int GoldDropNum { get { return QuestArea.Gold; } }

    ///////////////////////////////////////////////////
    public int CpTotalNum { get; set; }
    public int CpDropNum { get { return QuestArea.Cp; } }

    ///////////////////////////////////////////////////
    public TUser User { get { return UserDataManager.Instance.User; } }
    /// <summary>
    /// Gained experience is read from the area master, not from the response; the response supplies
    /// only the before and after progress in the ParamData snapshots.
    /// </summary>
    public int GainedUserExp { get { return QuestArea.Exp; } }

    ///////////////////////////////////////////////////
    public int UserShipId { get; set; }
    /// <summary>
    /// UserShipId is set from user_ship_id and is the key into the user's ship collection.
    /// </summary>
    public TUserShip UserShip { get { return UserDataManager.Instance.UserShips[UserShipId]; } }
    public int GainedShipExp { get { return QuestArea.ShipExp; } }

    ///////////////////////////////////////////////////
    public int LeaderCharId { get; set; }

    ///////////////////////////////////////////////////
    public ParamData BeforeParamData { get; set; }
    public ParamData AfterParamData { get; set; }

    ///////////////////////////////////////////////////
    public List<DropData> QuestDrops { get; set; }
    public List<DropData> QuestDropAdditions { get; set; }
    public List<FirstRewardData> FirstRewards { get; set; }
    public List<DropData> CharaDrops { get; set; }
    public List<ShipPlanData> ShipPlans { get; set; }
    public ShipCompRewardData ShipCompReward { get; set; }

// Methods.
    ///////////////////////////////////////////////////
    private void Init()
    {
        // Replaces both snapshots and all five lists with new empty instances; ShipCompReward and
        // the scalar properties are not touched here.
        BeforeParamData = new ParamData();
        AfterParamData = new ParamData();

        QuestDrops = new List<DropData>();
        QuestDropAdditions = new List<DropData>();
        FirstRewards = new List<FirstRewardData>();
        CharaDrops = new List<DropData>();
        ShipPlans = new List<ShipPlanData>();
    }

    ///////////////////////////////////////////////////
    public void SetData(Dictionary<string, object> data)
    {
        // Resetting first keeps a second SetData call from appending to the lists of the previous
        // result.
        Init();

        StageId = data.GetObject<int>("stage_id");
        AreaId = data.GetObject<int>("area_id");
        UserShipId = data.GetObject<int>("user_ship_id");

        // The areaClear block must be present, since score and is_highscore are read from it
        // without a null check.
        Dictionary<string, object> areaData = data.GetObject<Dictionary<string, object>>("areaClear");
        Score = areaData.GetObject<int>("score");
        IsHighScore = areaData.GetObject<bool>("is_highscore");

        // The server sends cumulative totals and the snapshot values are derived from them.
        // Example: currentTotalExp 1000, nextTotalExp 1500 and nextRestExp 200 give MaxUserExp 500
        // and CurrentUserExp 300.
        int nextRestExp = 0;
        int currentTotalExp = 0;
        int nextTotalExp = 0;
        Dictionary<string, object> user = data.GetObject<Dictionary<string, object>>("beforeUser");
        nextRestExp = user.GetObject<int>("nextRestExp");
        currentTotalExp = user.GetObject<int>("currentTotalExp");
        nextTotalExp = user.GetObject<int>("nextTotalExp");
        BeforeParamData.MaxUserExp = nextTotalExp - currentTotalExp;
        BeforeParamData.CurrentUserExp = BeforeParamData.MaxUserExp - nextRestExp;
        BeforeParamData.UserLv = user.GetObject<int>("lv");
        BeforeParamData.Cost = user.GetObject<int>("cost");

        // The same locals are reused for afterUser, so the before values must be stored before
        // this block overwrites them.
        user = data.GetObject<Dictionary<string, object>>("afterUser");
        nextRestExp = user.GetObject<int>("nextRestExp");
        currentTotalExp = user.GetObject<int>("currentTotalExp");
        nextTotalExp = user.GetObject<int>("nextTotalExp");
        AfterParamData.MaxUserExp = nextTotalExp - currentTotalExp;
        AfterParamData.CurrentUserExp = AfterParamData.MaxUserExp - nextRestExp;
        AfterParamData.UserLv = user.GetObject<int>("lv");
        AfterParamData.Cost = user.GetObject<int>("cost");

        // Leader, cp and gold are taken from the afterUser block only; beforeUser carries no
        // values for these properties here.
        LeaderCharId = user.GetObject<int>("leader_char_id");
        CpTotalNum = user.GetObject<int>("cp");
        GoldTotalNum = user.GetObject<int>("gold");

        // Ship progress uses the same formula as user progress, with separate locals for the
        // beforeShip and afterShip blocks.
        int nextRestExp2 = 0;
        int currentTotalExp2 = 0;
        int nextTotalExp2 = 0;
        Dictionary<string, object> ship = data.GetObject<Dictionary<string, object>>("beforeShip");
        nextRestExp2 = ship.GetObject<int>("nextRestExp");
        currentTotalExp2 = ship.GetObject<int>("currentTotalExp");
        nextTotalExp2 = ship.GetObject<int>("nextTotalExp");
        BeforeParamData.MaxShipExp = nextTotalExp2 - currentTotalExp2;
        BeforeParamData.CurrentShipExp = BeforeParamData.MaxShipExp - nextRestExp2;
        BeforeParamData.ShipLv = ship.GetObject<int>("lv");
        BeforeParamData.HpCorrection = ship.GetObject<int>("hp_correction");
        BeforeParamData.AtkCorrection = ship.GetObject<int>("attack_correction");

        ship = data.GetObject<Dictionary<string, object>>("afterShip");
        nextRestExp2 = ship.GetObject<int>("nextRestExp");
        currentTotalExp2 = ship.GetObject<int>("currentTotalExp");
        nextTotalExp2 = ship.GetObject<int>("nextTotalExp");
        AfterParamData.MaxShipExp = nextTotalExp2 - currentTotalExp2;
        AfterParamData.CurrentShipExp = AfterParamData.MaxShipExp - nextRestExp2;
        AfterParamData.ShipLv = ship.GetObject<int>("lv");
        AfterParamData.HpCorrection = ship.GetObject<int>("hp_correction");
        AfterParamData.AtkCorrection = ship.GetObject<int>("attack_correction");

        // Every dropList entry goes into QuestDrops regardless of its category; each entry is cast
        // to a dictionary and must carry drop_id and drop_no. A null or empty list leaves
        // QuestDrops empty.
        List<object> drops = data.GetObject<List<object>>("dropList");
        if (drops != null && drops.Count > 0) {
            drops.Each(delegate(object obj, int i) {
                Dictionary<string, object> drop = obj as Dictionary<string, object>;
                int dropId = drop.GetObject<int>("drop_id");
                int dropNo = drop.GetObject<int>("drop_no");
                QuestDrops.Add(new DropData(dropId, dropNo));
            });
        }

        // Additions are kept apart so they resolve against the addition master through
        // DropData.QuestDropAddition rather than QuestDrop.
        drops = data.GetObject<List<object>>("additionDropList");
        if (drops != null && drops.Count > 0) {
            drops.Each(delegate(object obj, int i) {
                Dictionary<string, object> addition = obj as Dictionary<string, object>;
                int dropId = addition.GetObject<int>("drop_id");
                int dropNo = addition.GetObject<int>("drop_no");
                QuestDropAdditions.Add(new DropData(dropId, dropNo));
            });
        }

        // Building each FirstRewardData can register a character id with MCharList, so parsing
        // this list has a side effect on master data.
        List<object> firstRewards = data.GetObject<List<object>>("first_reward");
        if (firstRewards != null && firstRewards.Count > 0) {
            firstRewards.Each(delegate(object obj, int i) {
                Dictionary<string, object> firstReward = obj as Dictionary<string, object>;
                int category = firstReward.GetObject<int>("category");
                int itemId = firstReward.GetObject<int>("item_id");
                string name = firstReward.GetObject<string>("name");
                int cnt = firstReward.GetObject<int>("count");
                string msg = firstReward.GetObject<string>("message");
                FirstRewards.Add(new FirstRewardData(category, itemId, name, cnt, msg));
            });
        }

        // Characters come in the drop list as drops of category 5.
        List<object> charaDrops = data.GetObject<List<object>>("dropList");
        // dropList is read a second time, so a character drop ends up in both QuestDrops and
        // CharaDrops.
        if (charaDrops != null && charaDrops.Count > 0) {
            charaDrops.Each(delegate(object obj, int i) {
                Dictionary<string, object> addition = obj as Dictionary<string, object>;
                int dropId = addition.GetObject<int>("drop_id");
                int dropNo = addition.GetObject<int>("drop_no");
                if (addition.GetObject<int>("drop_category") == (int)MQuestDrop.ItemCategory.CHARACTER) {
                    CharaDrops.Add(new DropData(dropId, dropNo));
                }
            });
        }

        // Each entry becomes a ShipPlanData from plan_id, piece_no and count; the OrderByNum call
        // afterwards is given PieceNo as its key.
        List<object> shipPlan = data.GetObject<List<object>>("user_ship_plan");
        if (shipPlan != null && shipPlan.Count > 0) {
            shipPlan.Each(delegate(object obj, int i) {
                Dictionary<string, object> addition = obj as Dictionary<string, object>;
                int planId = addition.GetObject<int>("plan_id");
                int pieceNo = addition.GetObject<int>("piece_no");
                int cnt = addition.GetObject<int>("count");
                ShipPlans.Add(new ShipPlanData(planId, pieceNo, cnt));
            });

            ShipPlans.OrderByNum(row => { return row.PieceNo; });
        }

        // The Dictionary indexer requires the shipPlanReward key to exist with a non-null value;
        // the exact type comparison skips the reward when the value is any other type.
        if (data["shipPlanReward"].GetType() == typeof(Dictionary<string, object>)) {
            Dictionary<string, object> shipPlanReward = data.GetObject<Dictionary<string, object>>("shipPlanReward");
            if (shipPlanReward != null && shipPlanReward.Count > 0) {
                int category = shipPlanReward.GetObject<int>("category");
                int cnt = shipPlanReward.GetObject<int>("count");
                int itemId = shipPlanReward.GetObject<int>("item_id");
                int planId = shipPlanReward.GetObject<int>("plan_id");
                ShipCompReward = new ShipCompRewardData(category, cnt, itemId, planId);
            }
        }
    }

// Sub-classes
    public class ParamData
    {
        /// <summary>
        /// These hold the derived values from SetData, not the raw totals; the ship fields follow
        /// the same rule as the user fields.
        /// </summary>
        public int CurrentUserExp;
        public int MaxUserExp;
        public int UserLv;
        public bool IsUserLvRised;

        public int CurrentShipExp;
        public int MaxShipExp;
        public int ShipLv;
        public bool IsShipLvRised;

        public int Cost;
        public int HpCorrection;
        public int AtkCorrection;
    }

    /// <summary>
    /// The drop id and number together select one row in the drop master or the addition master.
    /// </summary>
    public class DropData
    {
        public int DropId;
        public int DropNo;

        public DropData(int _drop_id, int _drop_no)
        {
            DropId = _drop_id;
            DropNo = _drop_no;
        }

        /// <summary>
        /// Scans the whole master list on each access; First throws InvalidOperationException when
        /// no row matches both DropId and DropNo.
        /// </summary>
        public MQuestDrop QuestDrop { get { return MasterDataManager.Instance.MQuestDropList.Data.Where(row => row.DropId == DropId && row.DropNo == DropNo).First(); } }
        /// <summary>
        /// Same lookup against the addition master, meant for entries that came from
        /// additionDropList.
        /// </summary>
        public MQuestDropAddition QuestDropAddition { get { return MasterDataManager.Instance.MQuestDropAdditionList.Data.Where(row => row.DropId == DropId && row.DropNo == DropNo).First(); } }
    }

    public class FirstRewardData
    {
        public int Category;
        public int ItemId;
        public string Name;
        public int Count;
        public string Message;

        public FirstRewardData(int _category, int _item_id, string _name, int _cnt, string _msg)
        {
            Category = _category;
            ItemId = _item_id;
            Name = _name;
            Count = _cnt;
            Message = _msg;

            // Only category 5 registers the item id with MCharList through AddLoadingId; other
            // categories register nothing.
            if (_category == 5) {
                MasterDataManager.Instance.MCharList.AddLoadingId(_item_id);
            }
        }
    }

    public class ShipPlanData
    {
        public int PlanId;
        public int Count;
        public int PieceNo;

        public ShipPlanData(int _plan_id, int _piece_no, int _count)
        {
            PlanId = _plan_id;
            Count = _count;
            PieceNo = _piece_no;
        }

        /// <summary>
        /// First throws InvalidOperationException when no piece row matches both PlanId and
        /// PieceNo.
        /// </summary>
        public MShipPlanPiece ShipPlanPiece { get { return MasterDataManager.Instance.MShipPlanPieceList.Data.Where(row => row.PlanId == PlanId && row.PieceNo == PieceNo).First(); } }
    }

    public class ShipCompRewardData
    {
        public int Category;
        public int Count;
        public int ItemId;
        public int PlanId;

        public ShipCompRewardData(int _category, int _count, int _item_id, int _plan_id)
        {
            Category = _category;
            Count = _count;
            ItemId = _item_id;
            PlanId = _plan_id;

            // Category 3 registers the item id with the ship list and category 2 with the parts
            // list; any other category registers nothing.
            if (_category == 3) {
                MasterDataManager.Instance.MShipList.AddLoadingId(_item_id);
            }
            else if (_category == 2) {
                MasterDataManager.Instance.MPartsList.AddLoadingId(_item_id);
            }
        }

        /// <summary>
        /// Neither property checks Category: Ship looks ItemId up in MShipList and Parts in
        /// MPartsList, which match categories 3 and 2 above.
        /// </summary>
        public MShip Ship { get { return MasterDataManager.Instance.MShipList.Get(ItemId); } }
        public MParts Parts { get { return MasterDataManager.Instance.MPartsList.Get(ItemId); } }
    }
}
