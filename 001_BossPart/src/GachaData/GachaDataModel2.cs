/*
 * Holds gacha screen data parsed from nested string-keyed dictionaries in one shared model.
 * GachaDataModel2.SetData walks numbered tab entries and builds one TabData per tab. Each TabData
 * builds its paid-currency draws, new-user offer, normal draw, tickets and recommended characters,
 * and each recommendation builds its three skill records. Every class follows the same pattern: a
 * constructor that takes a dictionary just calls SetData, ClearData resets fields, and ToString
 * returns a debug string. Parsing only ever adds to the lists, so loading again without calling
 * ClearData on Instance keeps the earlier tabs and entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GachaData
{
    /// <summary>
    /// Singleton container. The private constructor and the static readonly _instance make Instance
    /// the only object of this type, and every reader shares the same TabList.
    /// </summary>
    public class GachaDataModel2
    {
        #region child class

        /// <summary>
        /// One gacha tab. The outer model sets name and index after construction, and SetData fills
        /// everything else from the tab's own dictionary.
        /// </summary>
        public class TabData
        {
            #region child class

            /// <summary>
            /// One ticket-priced draw in a tab, built from one element of the tab's "ticket" list.
            /// </summary>
            public class TicketData
            {
                public TicketData()
                {
                }

                public TicketData(Dictionary<string, object> data)
                {
                    SetData(data);
                }

                public string image_path { get; set; }

                public int gacha_id { get; set; }

                public int price { get; set; }

                public int ticketId { get; set; }

                public int ticketNum { get; set; }

                public void SetData(Dictionary<string, object> data)
                {
                    // Only the nested "detail" block is optional here. When it is absent,
                    // image_path keeps its current value, which is null on a fresh object.
                    if (data.ContainsKey("detail"))
                    {
                        Dictionary<string, object> detail = data.GetObject<Dictionary<string, object>>("detail");
                        image_path = detail.GetObject<string>("image_path");
                    }

                    // Unlike the other SetData methods in this file, these four keys are read
                    // without a ContainsKey guard.
                    gacha_id = data.GetObject<int>("gacha_id");
                    price = data.GetObject<int>("price");
                    ticketId = data.GetObject<int>("ticketId");
                    ticketNum = data.GetObject<int>("ticketNum");
                }

                /// <summary>
                /// The image path is reset to an empty string, while the other ClearData methods in
                /// this file reset strings to null.
                /// </summary>
                public void ClearData()
                {
                    image_path = string.Empty;
                    gacha_id = 0;
                    price = 0;
                    ticketId = 0;
                    ticketNum = 0;
                }
            }

            /// <summary>
            /// A single standard draw. TabData fills it from the first element of the "gachap"
            /// list.
            /// </summary>
            public class NormalData
            {
                public NormalData()
                {
                }

                public NormalData(Dictionary<string, object> data)
                {
                    SetData(data);
                }

                public int gacha_id { get; set; }

                public int price { get; set; }

                public void SetData(Dictionary<string, object> data)
                {
                    gacha_id = data.GetObject<int>("gacha_id");
                    price = data.GetObject<int>("price");
                }

                public void ClearData()
                {
                    gacha_id = 0;
                    price = 0;
                }

                public override string ToString()
                {
                    return string.Format("[NormalData: gacha_id={0}, price={1}]", gacha_id, price);
                }
            }

            /// <summary>
            /// A paid-currency draw. TabData keeps up to two of these, crystalData and
            /// crystal11Data, taken from the tab's "crystal" dictionary.
            /// </summary>
            public class CrystalData
            {
                #region public variables

                /// <summary>
                /// Stays null until SetData sees a "detail" key. GetImagePath relies on this null
                /// to fall through to the other draw.
                /// </summary>
                public CrystalData.DetailData detailData;

                #endregion

                #region constructor

                public CrystalData()
                {
                }

                public CrystalData(Dictionary<string, object> data)
                {
                    SetData(data);
                }

                #endregion

                #region getter setters

                public int gachaId { get; set; }

                public string name { get; set; }

                public int price { get; set; }

                public int num { get; set; }

                #endregion

                #region public methods

                /// <summary>
                /// detailData is kept and only its fields are reset. After a clear, GetImagePath
                /// still finds a non-null detailData here and returns its null imagePath instead of
                /// falling back to crystal11Data.
                /// </summary>
                public void ClearData()
                {
                    gachaId = 0;
                    name = null;
                    if (detailData != null)
                    {
                        detailData.ClearData();
                    }
                }

                /// <summary>
                /// Every key is optional, and a missing key leaves the current value. Calling
                /// SetData on an object that already holds values therefore merges the new data
                /// into it instead of replacing it.
                /// </summary>
                public void SetData(Dictionary<string, object> data)
                {
                    if (data.ContainsKey("gacha_id"))
                    {
                        gachaId = data.GetObject<int>("gacha_id");
                    }

                    if (data.ContainsKey("name"))
                    {
                        name = data.GetObject<string>("name");
                    }

                    if (data.ContainsKey("price"))
                    {
                        price = data.GetObject<int>("price");
                    }

                    // The count is read from "max_gacha_num", not from a key named num.
                    if (data.ContainsKey("max_gacha_num"))
                    {
                        num = data.GetObject<int>("max_gacha_num");
                    }

                    if (data.ContainsKey("detail"))
                    {
                        Dictionary<string, object> detail = data.GetObject<Dictionary<string, object>>("detail");
                        // A new DetailData object replaces any earlier one instead of updating it,
                        // so references to the old object do not see the new values.
                        detailData = new DetailData(detail);
                    }
                }

                public override string ToString()
                {
                    return string.Format(
                        "[CrystalData: gachaId={0}, name={1}, detailData={2}]",
                        gachaId,
                        name,
                        detailData.ToString());
                }

                #endregion

                #region child class

                /// <summary>
                /// Image path and detail id of a paid draw, read from that draw's "detail" block.
                /// Both keys are optional; on a fresh object a missing key leaves 0 or null.
                /// </summary>
                public class DetailData
                {
                    #region constructor

                    public DetailData()
                    {
                    }

                    public DetailData(Dictionary<string, object> data)
                    {
                        SetData(data);
                    }

                    #endregion

                    #region getter/setters

                    public int gachaDetailId { get; set; }

                    public string imagePath { get; set; }

                    #endregion

                    #region public methods

                    public void ClearData()
                    {
                        gachaDetailId = 0;
                        imagePath = null;
                    }

                    public void SetData(Dictionary<string, object> data)
                    {
                        if (data.ContainsKey("gacha_detail_id"))
                        {
                            gachaDetailId = data.GetObject<int>("gacha_detail_id");
                        }

                        if (data.ContainsKey("image_path"))
                        {
                            imagePath = data.GetObject<string>("image_path");
                        }
                    }

                    public override string ToString()
                    {
                        return string.Format(
                            "[DetailData: gachaDetailId={0}, imagePath={1}]",
                            gachaDetailId,
                            imagePath);
                    }

                    #endregion
                }

                #endregion
            }

            /// <summary>
            /// The offer shown to new users, read from the tab's "newuser" dictionary. SetData also
            /// reads a nested "detail" block to get the tab image.
            /// </summary>
            public class NewUserData
            {
                #region constructor

                public NewUserData()
                {
                }

                public NewUserData(Dictionary<string, object> data)
                {
                    SetData(data);
                }

                #endregion

                #region getter/setters

                /// <summary>
                /// rest_days, login_days and is_play each change only when their key is present, as
                /// the checks in SetData show.
                /// </summary>
                public int rest_days { get; set; }

                public int login_days { get; set; }

                public bool is_play { get; set; }

                public int gacha_id { get; set; }

                public int price { get; set; }

                public string image_path_with_tab { get; set; }

                #endregion

                #region public methods

                public void ClearData()
                {
                    rest_days = 0;
                    login_days = 0;
                    is_play = false;
                    price = 0;
                    gacha_id = 0;
                }

                public void SetData(Dictionary<string, object> data)
                {
                    if (data.ContainsKey("rest_days"))
                    {
                        rest_days = data.GetObject<int>("rest_days");
                    }

                    if (data.ContainsKey("login_days"))
                    {
                        login_days = data.GetObject<int>("login_days");
                    }

                    if (data.ContainsKey("is_play"))
                    {
                        is_play = data.GetObject<bool>("is_play");
                    }

                    if (data.ContainsKey("price"))
                    {
                        price = data.GetObject<int>("price");
                    }

                    if (data.ContainsKey("gacha_id"))
                    {
                        gacha_id = data.GetObject<int>("gacha_id");
                    }

                    // Only image_path_with_tab is taken from "detail". If either the block or that
                    // key is missing, the property keeps its current value.
                    if (data.ContainsKey("detail"))
                    {
                        var detail = data.GetObject<Dictionary<string, object>>("detail");
                        if (detail.ContainsKey("image_path_with_tab"))
                        {
                            image_path_with_tab = detail.GetObject<string>("image_path_with_tab");
                        }
                    }
                }

                /// <summary>
                /// Prints only the three login-related fields; gacha_id, price and the image path
                /// are left out.
                /// </summary>
                public override string ToString()
                {
                    return string.Format(
                        "[NewUserData: rest_days={0}, login_days={1}, is_play={2}]",
                        rest_days,
                        login_days,
                        is_play);
                }

                #endregion
            }

            /// <summary>
            /// A recommended character in a tab, built from one element of the "recommendation"
            /// list. It has only the dictionary constructor, so SetData always runs and the three
            /// skill fields are set once construction completes.
            /// </summary>
            public class RecommendationData
            {
                #region constructor

                public RecommendationData(Dictionary<string, object> data)
                {
                    SetData(data);
                }

                #endregion

                #region public variables

                /// <summary>
                /// SetData always assigns each of these skill fields: either a record parsed from
                /// the data or a default record whose isExist is false.
                /// </summary>
                public GachaDataModel2.TabData.GvGRegularSkillData gvgRegularSkillData;
                public GachaDataModel2.TabData.GvGSupportSkillData gvgSupportSkillData;
                public GachaDataModel2.TabData.QuestSkillData questSkillData;

                #endregion

                #region getter/setters

                public int id { get; set; }

                public int rarity { get; set; }

                public int cost { get; set; }

                public int maxHp { get; set; }

                public int maxAttack { get; set; }

                public int element { get; set; }

                public string name { get; set; }

                public int intro_view { get; set; }

                #endregion

                #region public methods

                /// <summary>
                /// The skill objects are reset in place rather than dropped, so they stay non-null
                /// after a clear and ToString can still format them.
                /// </summary>
                public void ClearData()
                {
                    id = 0;
                    rarity = 0;
                    cost = 0;
                    maxHp = 0;
                    maxAttack = 0;
                    element = 0;
                    name = null;
                    intro_view = 0;
                    if (gvgRegularSkillData != null)
                    {
                        gvgRegularSkillData.ClearData();
                    }

                    if (gvgSupportSkillData != null)
                    {
                        gvgSupportSkillData.ClearData();
                    }

                    if (questSkillData != null)
                    {
                        questSkillData.ClearData();
                    }
                }

                /// <summary>
                /// The scalar keys are optional and keep their current value when absent. The three
                /// skill fields are reassigned on every call, whatever the input contains.
                /// </summary>
                public void SetData(Dictionary<string, object> data)
                {
                    if (data.ContainsKey("id"))
                    {
                        id = data.GetObject<int>("id");
                    }

                    if (data.ContainsKey("rarity"))
                    {
                        rarity = data.GetObject<int>("rarity");
                    }

                    if (data.ContainsKey("cost"))
                    {
                        cost = data.GetObject<int>("cost");
                    }

                    if (data.ContainsKey("max_hp"))
                    {
                        maxHp = data.GetObject<int>("max_hp");
                    }

                    if (data.ContainsKey("max_attack"))
                    {
                        maxAttack = data.GetObject<int>("max_attack");
                    }

                    if (data.ContainsKey("element"))
                    {
                        element = data.GetObject<int>("element");
                    }

                    if (data.ContainsKey("name"))
                    {
                        name = data.GetObject<string>("name");
                    }

                    if (data.ContainsKey("intro_view"))
                    {
                        intro_view = data.GetObject<int>("intro_view");
                    }

                    // Writes the parsed id and rarity to the Unity console on every call, for
                    // example "[id]:12 [rarity]:5".
                    Debug.Log("[id]:" + id + " [rarity]:" + rarity);
                    // A skill value is read as a dictionary only when the key is present and the
                    // value's runtime type is not exactly List<object>. A list value or a missing
                    // key gives a default object with isExist false, so callers test isExist, not
                    // null. The check is an exact type match, so a value of any other type still
                    // reaches the dictionary read.
                    if (data.ContainsKey("gvg_regular_skill") &&
                        !data["gvg_regular_skill"].GetType().Equals(typeof(List<object>)))
                    {
                        Dictionary<string, object> gvgData = data.GetObject<Dictionary<string, object>>("gvg_regular_skill");
                        gvgRegularSkillData = new GvGRegularSkillData(gvgData);
                    }
                    else
                    {
                        gvgRegularSkillData = new GvGRegularSkillData();
                    }

                    // Same rule as for the regular skill: a list value or a missing key means no
                    // support skill.
                    if (data.ContainsKey("gvg_support_skill") &&
                        !data["gvg_support_skill"].GetType().Equals(typeof(List<object>)))
                    {
                        Dictionary<string, object> gvgData = data.GetObject<Dictionary<string, object>>("gvg_support_skill");
                        gvgSupportSkillData = new GvGSupportSkillData(gvgData);
                    }
                    else
                    {
                        gvgSupportSkillData = new GvGSupportSkillData();
                    }

                    // Same rule for the quest skill. The local variable is still named gvgData
                    // here, but it holds the quest skill block.
                    if (data.ContainsKey("quest_skill") &&
                        !data["quest_skill"].GetType().Equals(typeof(List<object>)))
                    {
                        Dictionary<string, object> gvgData = data.GetObject<Dictionary<string, object>>("quest_skill");
                        questSkillData = new QuestSkillData(gvgData);
                    }
                    else
                    {
                        questSkillData = new QuestSkillData();
                    }
                }

                public override string ToString()
                {
                    return string.Format(
                        "[RecommendationData: id={0}, rariry={1}, cost={2}, maxHp={3}, maxAttack={4}, element={5}, name={6}, intro_view={7}, gvgRegulerSkill={8}, gvgSupportSkill={9}, questSkill={10}]",
                        id,
                        rarity,
                        cost,
                        maxHp,
                        maxAttack,
                        element,
                        name,
                        intro_view,
                        gvgRegularSkillData.ToString(),
                        gvgSupportSkillData.ToString(),
                        questSkillData.ToString());
                }

                #endregion
            }

            /// <summary>
            /// isExist tells a record parsed from data apart from the placeholder that the
            /// parameterless constructor makes. The support and quest skill classes below have the
            /// same shape and rules.
            /// </summary>
            public class GvGRegularSkillData
            {
                #region constructor

                public GvGRegularSkillData()
                {
                    isExist = false;
                }

                public GvGRegularSkillData(Dictionary<string, object> data)
                {
                    SetData(data);
                }

                #endregion

                #region getter/setters

                public string name { get; set; }

                public string description { get; set; }

                public int maxLv { get; set; }

                public bool isExist { get; set; }

                #endregion

                #region public methods

                public void ClearData()
                {
                    name = null;
                    description = null;
                    maxLv = 0;
                    isExist = false;
                }

                public void SetData(Dictionary<string, object> data)
                {
                    if (data.ContainsKey("name"))
                    {
                        name = data.GetObject<string>("name");
                    }

                    if (data.ContainsKey("description"))
                    {
                        description = data.GetObject<string>("description");
                    }

                    if (data.ContainsKey("max_lv"))
                    {
                        maxLv = data.GetObject<int>("max_lv");
                    }

                    // Set to true even when none of the three keys was present, so an empty
                    // dictionary still counts as an existing skill.
                    isExist = true;
                }

                public override string ToString()
                {
                    return string.Format(
                        "[GvGRegularSkillData: name={0}, description={1}, maxLv={2}]",
                        name,
                        description,
                        maxLv);
                }

                #endregion
            }

            /// <summary>
            /// Same shape and rules as GvGRegularSkillData, filled from the "gvg_support_skill"
            /// block.
            /// </summary>
            public class GvGSupportSkillData
            {
                #region constructor

                public GvGSupportSkillData()
                {
                    isExist = false;
                }

                public GvGSupportSkillData(Dictionary<string, object> data)
                {
                    SetData(data);
                }

                #endregion

                #region getter/setters

                public string name { get; set; }

                public string description { get; set; }

                public int maxLv { get; set; }

                public bool isExist { get; set; }

                #endregion

                #region public methods

                public void ClearData()
                {
                    name = null;
                    description = null;
                    maxLv = 0;
                    isExist = false;
                }

                public void SetData(Dictionary<string, object> data)
                {
                    if (data.ContainsKey("name"))
                    {
                        name = data.GetObject<string>("name");
                    }

                    if (data.ContainsKey("description"))
                    {
                        description = data.GetObject<string>("description");
                    }

                    if (data.ContainsKey("max_lv"))
                    {
                        maxLv = data.GetObject<int>("max_lv");
                    }

                    // Marked true no matter which of the keys were found.
                    isExist = true;
                }

                public override string ToString()
                {
                    return string.Format(
                        "[GvGSupportSkillData: name={0}, description={1}, maxLv={2}]",
                        name,
                        description,
                        maxLv);
                }

                #endregion
            }

            /// <summary>
            /// Same shape and rules as the two GvG skill classes, filled from the "quest_skill"
            /// block.
            /// </summary>
            public class QuestSkillData
            {
                #region constructor

                public QuestSkillData()
                {
                    isExist = false;
                }

                public QuestSkillData(Dictionary<string, object> data)
                {
                    SetData(data);
                }

                #endregion

                #region getter/setters

                public string name { get; set; }

                public string description { get; set; }

                public int maxLv { get; set; }

                public bool isExist { get; set; }

                #endregion

                #region public methods

                public void ClearData()
                {
                    name = null;
                    description = null;
                    maxLv = 0;
                    isExist = false;
                }

                public void SetData(Dictionary<string, object> data)
                {
                    if (data.ContainsKey("name"))
                    {
                        name = data.GetObject<string>("name");
                    }

                    if (data.ContainsKey("description"))
                    {
                        description = data.GetObject<string>("description");
                    }

                    if (data.ContainsKey("max_lv"))
                    {
                        maxLv = data.GetObject<int>("max_lv");
                    }

                    // As with the other skill records, a parsed dictionary always sets this to
                    // true, even when it is empty.
                    isExist = true;
                }

                public override string ToString()
                {
                    return string.Format(
                        "[QuestSkillData: name={0}, description={1}, maxLv={2}]",
                        name,
                        description,
                        maxLv);
                }

                #endregion
            }

            #endregion

            #region constructor

            public TabData()
            {
            }

            public TabData(Dictionary<string, object> data)
            {
                SetData(data);
            }

            #endregion

            #region getter/setters

            /// <summary>
            /// Set by GachaDataModel2.SetData to the tab's numeric key as text, for example "1".
            /// </summary>
            public string name { get; set; }

            /// <summary>
            /// Zero-based position of the tab: tab key n gives index n - 1, so key "1" gives 0.
            /// </summary>
            public int index { get; set; }

            /// <summary>
            /// This and the other scalar tab fields change only when SetData finds their key.
            /// </summary>
            public int crystalNum { get; set; }

            public int gachaPoint { get; set; }

            public int infoCount { get; set; }

            public string tabImagePath { get; set; }

            public string tabImagePathTitle { get; set; }

            /// <summary>
            /// Holds the first entry enumerated from the "crystal" dictionary. GetGachaId(0) reads
            /// it, and GetImagePath prefers it.
            /// </summary>
            public CrystalData crystalData { get; set; }

            /// <summary>
            /// Holds the last of any further entries from "crystal". GetGachaId reads it for every
            /// index other than 0.
            /// </summary>
            public CrystalData crystal11Data { get; set; }

            public NewUserData newUserData { get; set; }

            public NormalData normalData { get; set; }

            /// <summary>
            /// True only when the most recent SetData call found a "newuser" key. newUserData may
            /// still hold an object from an earlier call, so test this flag rather than the object
            /// for null.
            /// </summary>
            public bool HasNewUserData { get; private set; }

            #endregion

            #region public variables

            /// <summary>
            /// Filled by SetData in the order of the "recommendation" list. Only ClearData empties
            /// it.
            /// </summary>
            public List<RecommendationData> recommendationList = new List<RecommendationData>();

            /// <summary>
            /// Filled by SetData in the order of the "ticket" list. Only ClearData empties it.
            /// </summary>
            public List<TicketData> ticketList = new List<TicketData>();

            #endregion

            #region public methods

            /// <summary>
            /// crystalData, crystal11Data, newUserData and normalData keep their objects with reset
            /// fields instead of becoming null. The two lists are emptied.
            /// </summary>
            public void ClearData()
            {
                name = null;
                index = 0;
                crystalNum = 0;
                gachaPoint = 0;
                infoCount = 0;
                tabImagePath = null;
                tabImagePathTitle = null;
                // Each entry is reset before the list is cleared, so any reference to it held
                // elsewhere sees zeroed fields.
                foreach (RecommendationData reco in recommendationList)
                {
                    reco.ClearData();
                }

                if (recommendationList != null)
                {
                    recommendationList.Clear();
                }

                if (crystalData != null)
                {
                    crystalData.ClearData();
                }

                if (crystal11Data != null)
                {
                    crystal11Data.ClearData();
                }

                if (newUserData != null)
                {
                    newUserData.ClearData();
                }

                if (normalData != null)
                {
                    normalData.ClearData();
                }

                // Tickets are reset before removal for the same reason as recommendations.
                foreach (TicketData t in ticketList)
                {
                    t.ClearData();
                }

                ticketList.Clear();
            }

            /// <summary>
            /// Prefers the first paid-currency draw's image and falls back to the second; a draw
            /// whose "detail" was not sent has no detailData and is skipped, and null comes back
            /// when neither draw has one.
            /// </summary>
            public string GetImagePath()
            {
                if (crystalData != null && crystalData.detailData != null)
                {
                    return crystalData.detailData.imagePath;
                }

                if (crystal11Data != null && crystal11Data.detailData != null)
                {
                    return crystal11Data.detailData.imagePath;
                }

                return null;
            }

            /// <summary>
            /// 指定インデックスのクリスタルガチャのガチャIDを返却
            /// </summary>
            /// <returns>The gacha identifier, or -1 if none.</returns>
            /// <param name="crystalIndex">Crystal index.</param>
            public int GetGachaId(int crystalIndex)
            {
                // Index 0 selects crystalData, and every other value, negatives included, selects
                // crystal11Data. For example, GetGachaId(1) with no second crystal entry returns
                // -1. A parsed draw whose gacha_id key was absent returns 0, not -1.
                if (crystalIndex == 0)
                {
                    if (crystalData != null)
                    {
                        return crystalData.gachaId;
                    }
                }
                else
                {
                    if (crystal11Data != null)
                    {
                        return crystal11Data.gachaId;
                    }
                }

                return -1;
            }

            /// <summary>
            /// チケットID比較
            /// </summary>
            /// <returns>The ticket data with the given id, or null.</returns>
            /// <param name="objectId">Object identifier.</param>
            public TicketData GetTicketData(int objectId)
            {
                // Any followed by First scans the list twice. When ticketIds repeat, the ticket
                // added first wins, and an empty list returns null.
                if (ticketList.Any(ticket => ticket.ticketId == objectId))
                {
                    return ticketList.First(ticket => ticket.ticketId == objectId);
                }

                return null;
            }

            /// <summary>
            /// データをセットする
            /// </summary>
            public void SetData(Dictionary<string, object> data)
            {
                // Every top-level key is optional, and the scalars keep their previous values when
                // their key is absent.
                if (data.ContainsKey("crystalNum"))
                {
                    crystalNum = data.GetObject<int>("crystalNum");
                }

                if (data.ContainsKey("gachaPoint"))
                {
                    gachaPoint = data.GetObject<int>("gachaPoint");
                }

                if (data.ContainsKey("infoCount"))
                {
                    infoCount = data.GetObject<int>("infoCount");
                }

                if (data.ContainsKey("image_path"))
                {
                    tabImagePath = data.GetObject<string>("image_path");
                }

                if (data.ContainsKey("image_path_title"))
                {
                    tabImagePathTitle = data.GetObject<string>("image_path_title");
                }

                // Each element is cast with as and appended, so a second SetData on the same tab
                // adds to the existing list instead of replacing it.
                if (data.ContainsKey("recommendation"))
                {
                    List<object> recommendationData = data.GetObject<List<object>>("recommendation");
                    foreach (object reco in recommendationData)
                    {
                        Dictionary<string, object> dict = reco as Dictionary<string, object>;
                        recommendationList.Add(new RecommendationData(dict));
                    }
                }

                // Entries are assigned in enumeration order. The first becomes crystalData and
                // each later one overwrites crystal11Data, so with entries A, B and C the tab ends
                // up with A and C. Which entry counts as first depends on the dictionary's
                // enumeration order, not on its key names.
                if (data.ContainsKey("crystal"))
                {
                    Dictionary<string, object> crystalDict = data.GetObject<Dictionary<string, object>>("crystal");
                    bool isFirst = true;
                    foreach (KeyValuePair<string, object> item in crystalDict)
                    {
                        // item.Value is not used; the value is read again by its key through
                        // GetObject.
                        Dictionary<string, object> d = crystalDict.GetObject<Dictionary<string, object>>(item.Key);
                        if (isFirst)
                        {
                            crystalData = new CrystalData(d);
                            isFirst = false;
                        }
                        else
                        {
                            crystal11Data = new CrystalData(d);
                        }
                    }
                }

                // Reset before the check so that a tab reloaded without "newuser" reports no
                // offer.
                HasNewUserData = false;
                if (data.ContainsKey("newuser"))
                {
                    // The value is read as object and cast with as, so a value that is not a
                    // dictionary becomes null before it reaches NewUserData.
                    Dictionary<string, object> newUserDict = data.GetObject<object>("newuser") as Dictionary<string, object>;
                    newUserData = new NewUserData(newUserDict);
                    HasNewUserData = true;
                }

                // Only the first element of "gachap" is used and any further elements are ignored.
                // An empty list makes the indexer throw ArgumentOutOfRangeException.
                if (data.ContainsKey("gachap"))
                {
                    List<object> normalList = data.GetObject<List<object>>("gachap");
                    normalData = new NormalData(normalList[0] as Dictionary<string, object>);
                }

                // Tickets are appended in list order, and GetTicketData searches them in that
                // order.
                if (data.ContainsKey("ticket"))
                {
                    List<object> ticket = data.GetObject<List<object>>("ticket");
                    for (int i = 0; i < ticket.Count; i++)
                    {
                        Dictionary<string, object> dict = ticket[i] as Dictionary<string, object>;
                        ticketList.Add(new TicketData(dict));
                    }
                }
            }

            public override string ToString()
            {
                // Recommendations are separated by spaces, but the draw strings after them are
                // appended with no separator.
                string msg = string.Format("[GachaDataModel: crystalNum={0}, gachaPoint={1}]", crystalNum, gachaPoint);
                for (int i = 0; i < recommendationList.Count; i++)
                {
                    msg += " " + recommendationList[i].ToString();
                }

                if (crystalData != null)
                {
                    msg += crystalData.ToString();
                }

                if (crystal11Data != null)
                {
                    msg += crystal11Data.ToString();
                }

                if (newUserData != null)
                {
                    msg += newUserData.ToString();
                }

                if (normalData != null)
                {
                    msg += normalData.ToString();
                }

                return msg;
            }

            #endregion
        }

        #endregion

        #region constructor

        /// <summary>
        /// Private so that Instance stays the only object of this type.
        /// </summary>
        private GachaDataModel2()
        {
        }

        #endregion

        #region getter/setters

        public static GachaDataModel2 Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion

        /// <summary>
        /// Created when the type is initialized. readonly keeps Instance pointing at this same
        /// object from then on.
        /// </summary>
        private static readonly GachaDataModel2 _instance = new GachaDataModel2();

        /// <summary>
        /// A public mutable field shared through Instance. SetData appends to it and ClearData
        /// empties it.
        /// </summary>
        public List<TabData> TabList = new List<TabData>();

        #region public methods

        /// <summary>
        /// Each tab's contents are cleared before the tabs are removed, so a tab object referenced
        /// elsewhere is left empty.
        /// </summary>
        public void ClearData()
        {
            foreach (TabData data in TabList)
            {
                data.ClearData();
            }

            if (TabList != null)
            {
                TabList.Clear();
            }
        }

        /// <summary>
        /// Reads tabs from the keys "1", "2", "3" and so on, in order, and stops at the first
        /// missing number. For example, keys "1", "2" and "4" give two tabs named "1" and "2" with
        /// index 0 and 1; "4" is never read, and data without "1" adds no tabs. Tabs are appended
        /// to TabList, so a second call without ClearData keeps the earlier tabs as well.
        /// </summary>
        public void SetData(Dictionary<string, object> data)
        {
            int n = 1;
            while (true)
            {
                // string.Empty + n turns the counter into its decimal text, which is the form the
                // keys are matched in.
                if (data.ContainsKey(string.Empty + n))
                {
                    // Logs once to the Unity console for each tab found.
                    Debug.Log("tab exist..");
                    Dictionary<string, object> d = data.GetObject<Dictionary<string, object>>(string.Empty + n);

                    TabData tab = new TabData(d);
                    // Name and index are set after the TabData constructor has already run
                    // SetData, so neither is available while the tab is being parsed.
                    tab.name = string.Empty + n;
                    tab.index = n - 1;
                    TabList.Add(tab);
                    n++;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Joins every tab's string with no separator and wraps the result in one outer bracket.
        /// </summary>
        public override string ToString()
        {
            string msg = string.Empty;
            foreach (TabData td in TabList)
            {
                msg += td.ToString();
            }

            return string.Format("[GachaDataModel: {0}]", msg);
        }

        #endregion
    }
}
