/*
 * Parses one gacha draw response into read-only objects: GachaChar for each drawn character,
 * GachaItem for bonus and gauge reward items, and OneMore for the offer to draw again. Every key
 * is optional, and a missing key leaves its field at 0, false or null. The constructor reads the
 * top-level dictionary and its nested treasure dictionary. It fills the lists through
 * SetListGacha, which also tracks the highest and lowest drawn rarity from master data, and then
 * settles the rarity bounds. Characters whose id is not in master data are reported and left out.
 */
using System;
using System.Collections.Generic;

public class GachaPage_ResultModel
{
    /// <summary>
    /// One drawn character. When the draw broke a limit, the Current values are the stats before
    /// the break and the After values those after it; otherwise only the Current values are filled
    /// and the After values stay 0.
    /// </summary>
    public class GachaChar
    {
        private int charId;
        /// <summary>
        /// Read from the response key rank.
        /// </summary>
        private int limitBreak;
        private int currentLv;
        private int currentMaxLv;
        private int currentPlus;
        private int currentHp;
        private int currentAtk;
        private int afterMaxLv;
        private int afterPlus;
        private int afterHp;
        private int afterAtk;
        private int potentialLv;
        /// <summary>
        /// Read from the key gvg_awakeing_skill_lv, spelled as the key is.
        /// </summary>
        private int awakeSkillLv;
        /// <summary>
        /// Read from the key quest_skill_lv.
        /// </summary>
        private int missionSkillLv;
        private int gvgRegularSkillLv;
        private int gvgRegularSkillTpCost;
        private int gvgRegularSkillUseCount;
        private int gvgSupportSkillLv;
        private int gvgSupportSkillTpCost;
        private int gvgSupportSkillUseCount;
        private bool isNew;
        private bool isBreak;
        private bool isMax;
        private int treasurePoint;

        #region Public Property
        public int CharId
        {
            get { return charId; }
        }

        public int LimitBreak
        {
            get { return limitBreak; }
        }

        public int CurrentLv
        {
            get { return currentLv; }
        }

        public int CurrentMaxLv
        {
            get { return currentMaxLv; }
        }

        public int CurrentPlus
        {
            get { return currentPlus; }
        }

        public int CurrentHp
        {
            get { return currentHp; }
        }

        public int CurrentAtk
        {
            get { return currentAtk; }
        }

        public int AfterMaxLv
        {
            get { return afterMaxLv; }
        }

        public int AfterPlus
        {
            get { return afterPlus; }
        }

        public int AfterHp
        {
            get { return afterHp; }
        }

        public int AfterAtk
        {
            get { return afterAtk; }
        }

        public int PotentialLv
        {
            get { return potentialLv; }
        }

        public int AwakeSkillLv
        {
            get { return awakeSkillLv; }
        }

        public int MissionSkillLv
        {
            get { return missionSkillLv; }
        }

        public int GvgRegularSkillLv
        {
            get { return gvgRegularSkillLv; }
        }

        public int GvgRegularSkillTpCost
        {
            get { return gvgRegularSkillTpCost; }
        }

        public int GvgRegularSkillUseCount
        {
            get { return gvgRegularSkillUseCount; }
        }

        public int GvgSupportSkillLv
        {
            get { return gvgSupportSkillLv; }
        }

        public int GvgSupportSkillTpCost
        {
            get { return gvgSupportSkillTpCost; }
        }

        public int GvgSupportSkillUseCount
        {
            get { return gvgSupportSkillUseCount; }
        }

        public bool IsNew
        {
            get { return isNew; }
        }

        public bool IsBreak
        {
            get { return isBreak; }
        }

        public bool IsMax
        {
            // True only when is_max is set and the draw was not a limit break, so a break hides
            // the max flag.
            get { return isMax && !isBreak; }
        }

        public int TreasurePoint
        {
            get { return treasurePoint; }
        }

        public MChar MChar
        {
            get
            {
                // A missing id is reported through GachaManager.OnError, and the property then
                // returns what a second lookup gives, which is null for that id; each access
                // repeats the lookup, and SetListGacha reads this property several times per
                // character.
                if (MasterDataManager.Instance.MCharList.Get(charId) == null)
                {
                    GachaManager.OnError("GachaPage_Result MChar error. charId is not exist. charid : " + charId, GachaErrorType.Exception);
                }
                return MasterDataManager.Instance.MCharList.Get(charId);
            }
        }
        #endregion

        public GachaChar(Dictionary<string, object> data)
        {
            // Each key is read only when present, so absent keys leave 0 or false.
            if (data.ContainsKey("id"))
                charId = data.GetObject<int>("id");

            if (data.ContainsKey("rank"))
                limitBreak = data.GetObject<int>("rank");

            if (data.ContainsKey("potential_lv"))
                potentialLv = data.GetObject<int>("potential_lv");

            if (data.ContainsKey("gvg_awakeing_skill_lv"))
                awakeSkillLv = data.GetObject<int>("gvg_awakeing_skill_lv");

            if (data.ContainsKey("quest_skill_lv"))
                missionSkillLv = data.GetObject<int>("quest_skill_lv");

            if (data.ContainsKey("gvg_regular_skill_lv"))
                gvgRegularSkillLv = data.GetObject<int>("gvg_regular_skill_lv");

            if (data.ContainsKey("gvg_regular_skill_tp"))
                gvgRegularSkillTpCost = data.GetObject<int>("gvg_regular_skill_tp");

            if (data.ContainsKey("gvg_regular_skill_max_use_num"))
                gvgRegularSkillUseCount = data.GetObject<int>("gvg_regular_skill_max_use_num");

            if (data.ContainsKey("gvg_support_skill_lv"))
                gvgSupportSkillLv = data.GetObject<int>("gvg_support_skill_lv");

            if (data.ContainsKey("gvg_support_skill_tp"))
                gvgSupportSkillTpCost = data.GetObject<int>("gvg_support_skill_tp");

            if (data.ContainsKey("gvg_support_skill_max_use_num"))
                gvgSupportSkillUseCount = data.GetObject<int>("gvg_support_skill_max_use_num");

            if (data.ContainsKey("treasure_point"))
                treasurePoint = data.GetObject<int>("treasure_point");

            // Only the key's presence and IsEmpty count, not the value itself: present and not
            // empty sets isBreak, and absent leaves it false. It has to be set before the branch
            // below, which decides where the stat keys go.
            if (data.ContainsKey("isBreak"))
            {
                if (data.IsEmpty("isBreak"))
                {
                    isBreak = false;
                }
                else
                {
                    isBreak = true;
                }
            }
            if (data.ContainsKey("is_new"))
                isNew = data.GetObject<bool>("is_new");

            if (data.ContainsKey("is_max"))
            {
                // A null is_max becomes false; otherwise its boolean value is kept.
                if (!data.GetObject<bool?>("is_max").HasValue)
                {
                    isMax = false;
                }
                else
                {
                    isMax = data.GetObject<bool?>("is_max").Value;
                }
            }

            if (data.ContainsKey("lv"))
                currentLv = data.GetObject<int>("lv");

            // Example: a limit-break entry with after_limit_break.before_max_lv 50 and top-level
            // max_lv 55 gives CurrentMaxLv 50 and AfterMaxLv 55, while a non-break entry with
            // max_lv 55 gives CurrentMaxLv 55 and AfterMaxLv 0.
            if (isBreak)
            {
                if (data.ContainsKey("after_limit_break"))
                {
                    Dictionary<string, object> _after_limit_break = new Dictionary<string, object>();
                    // On a break, the nested object holds the before_ stats, while the top-level
                    // max_lv, plus, hp and attack are the values after the break.
                    _after_limit_break = data.GetObject<Dictionary<string, object>>("after_limit_break");

                    if (_after_limit_break.ContainsKey("before_max_lv"))
                        currentMaxLv = _after_limit_break.GetObject<int>("before_max_lv");
                    if (_after_limit_break.ContainsKey("before_plus"))
                        currentPlus = _after_limit_break.GetObject<int>("before_plus");
                    if (_after_limit_break.ContainsKey("before_hp"))
                        currentHp = _after_limit_break.GetObject<int>("before_hp");
                    if (_after_limit_break.ContainsKey("before_attack"))
                        currentAtk = _after_limit_break.GetObject<int>("before_attack");
                }

                if (data.ContainsKey("max_lv"))
                    afterMaxLv = data.GetObject<int>("max_lv");
                if (data.ContainsKey("plus"))
                    afterPlus = data.GetObject<int>("plus");
                if (data.ContainsKey("hp"))
                    afterHp = data.GetObject<int>("hp");
                if (data.ContainsKey("attack"))
                    afterAtk = data.GetObject<int>("attack");
            }
            else
            {
                // Without a break, the top-level stats are the current ones.
                if (data.ContainsKey("max_lv"))
                    currentMaxLv = data.GetObject<int>("max_lv");
                if (data.ContainsKey("plus"))
                    currentPlus = data.GetObject<int>("plus");
                if (data.ContainsKey("hp"))
                    currentHp = data.GetObject<int>("hp");
                if (data.ContainsKey("attack"))
                    currentAtk = data.GetObject<int>("attack");
            }
        }
    }

    /// <summary>
    /// One reward item from the bonus list or the gauge gacha item list; its string fields stay
    /// null when their keys are missing.
    /// </summary>
    public class GachaItem
    {
        private int objectCategory;
        private int objectId;
        private int amount;
        private string name;
        private string unit;
        private string description;

        #region Public Property
        public int ObjectCategory
        {
            get { return objectCategory; }
        }

        public int ObjectId
        {
            get { return objectId; }
        }

        public int Amount
        {
            get { return amount; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Unit
        {
            get { return unit; }
        }

        public string Description
        {
            get { return description; }
        }
        #endregion

        public GachaItem(Dictionary<string, object> data)
        {
            if (data.ContainsKey("object_category"))
                objectCategory = data.GetObject<int>("object_category");

            if (data.ContainsKey("object_id"))
                objectId = data.GetObject<int>("object_id");

            if (data.ContainsKey("amount"))
                amount = data.GetObject<int>("amount");

            if (data.ContainsKey("name"))
                name = data.GetObject<string>("name");

            if (data.ContainsKey("unit"))
                unit = data.GetObject<string>("unit");

            if (data.ContainsKey("description"))
                description = data.GetObject<string>("description");
        }
    }

    /// <summary>
    /// The offer to draw again that comes with the result; it keeps only the response values and
    /// computes nothing.
    /// </summary>
    public class OneMore
    {
        private int gachaId;
        private int gachaApiType;
        private int itemId;
        private int objectCategory;
        private int gachaMaxCount;
        private int price;
        private int itemHaveCount;
        private string confirmMessage;
        private bool isOneMore;

        #region Public Property
        public int GachaId
        {
            get { return gachaId; }
        }

        public int GachaApiType
        {
            get { return gachaApiType; }
        }

        public int ItemId
        {
            get { return itemId; }
        }

        public int ObjectCategory
        {
            get { return objectCategory; }
        }

        public int GachaMaxCount
        {
            get { return gachaMaxCount; }
        }

        public int Price
        {
            get { return price; }
        }

        public int ItemHaveCount
        {
            get { return itemHaveCount; }
        }

        public string ConfirmMessage
        {
            get { return confirmMessage; }
        }

        public bool IsOneMore
        {
            get { return isOneMore; }
        }
        #endregion

        /// <summary>
        /// Most keys map to fields name for name; api_type fills GachaApiType and is_one_more fills
        /// IsOneMore.
        /// </summary>
        public OneMore(Dictionary<string, object> data)
        {
            if (data.ContainsKey("gacha_id"))
                gachaId = data.GetObject<int>("gacha_id");

            if (data.ContainsKey("api_type"))
                gachaApiType = data.GetObject<int>("api_type");

            if (data.ContainsKey("object_category"))
                objectCategory = data.GetObject<int>("object_category");

            if (data.ContainsKey("item_id"))
                itemId = data.GetObject<int>("item_id");

            if (data.ContainsKey("gacha_max_count"))
                gachaMaxCount = data.GetObject<int>("gacha_max_count");

            if (data.ContainsKey("price"))
                price = data.GetObject<int>("price");

            if (data.ContainsKey("item_have_count"))
                itemHaveCount = data.GetObject<int>("item_have_count");

            if (data.ContainsKey("confirm_message"))
                confirmMessage = data.GetObject<string>("confirm_message");

            // Only the integer 1 counts as true; 0, any other number or a missing key gives false.
            if (data.ContainsKey("is_one_more"))
                isOneMore = data.GetObject<int>("is_one_more") == 1 ? true : false;
        }
    }

    #region Field
    /// <summary>
    /// Null unless the response has bonusSheetResult.
    /// </summary>
    private GachaOmakeSheetModel bonusSheetModel;
    /// <summary>
    /// Null unless oneMore is present and is a dictionary.
    /// </summary>
    private OneMore oneMoreGacha;
    /// <summary>
    /// Copied from the response's token key, and null when that key is absent.
    /// </summary>
    private string token;
    private bool isTreasureRoute;

    /// <summary>
    /// Each SetListGacha call replaces this list rather than adding to it.
    /// </summary>
    private List<GachaChar> listGacha = new List<GachaChar>();
    private List<GachaItem> listGachaBonus = new List<GachaItem>();
    private List<GachaItem> listGaugeGachaItem = new List<GachaItem>();

    /// <summary>
    /// Both bounds start at 6. SetListGacha can only lower gachaMinRarity, and the end of the
    /// constructor then fixes both bounds.
    /// </summary>
    private int gachaMaxRarity = GACHA_MAX_RARITY;
    private int gachaMinRarity = GACHA_MAX_RARITY;
    /// <summary>
    /// Upper cap for the lowest rarity when the response has no min_rarity.
    /// </summary>
    private const int GACHA_MIN_THRESHOLD = 3;
    private const int GACHA_MAX_RARITY = 6;

    /// <summary>
    /// Highest rarity among the kept characters; it never drops below its starting value of 1.
    /// </summary>
    private int resultRarity = 1;
    #endregion

    #region Field(Property)
    public List<GachaChar> ListGacha
    {
        get { return listGacha; }
    }

    public GachaOmakeSheetModel BonusSheetModel
    {
        get { return bonusSheetModel; }
    }

    public List<GachaItem> ListGachaBonus
    {
        get { return listGachaBonus; }
    }

    public List<GachaItem> ListGaugeGachaItem
    {
        get { return listGaugeGachaItem; }
    }

    public OneMore OneMoreGacha
    {
        get { return oneMoreGacha; }
    }

    public string Token
    {
        get { return token; }
    }

    public int GachaMaxRarity
    {
        get { return gachaMaxRarity; }
    }

    public int GachaMinRarity
    {
        get { return gachaMinRarity; }
    }

    public int ResultRarity
    {
        get { return resultRarity; }
    }

    public bool IsTreasureRoute
    {
        get { return isTreasureRoute; }
    }
    #endregion

    /// <summary>
    /// Sections are read in a fixed order. The character list comes first because the rarity block
    /// at the end depends on how far SetListGacha lowered gachaMinRarity.
    /// </summary>
    public GachaPage_ResultModel(Dictionary<string, object> data)
    {
        // 各キャラの排出情報
        if (data.ContainsKey("gachaResultDetail"))
        {
            SetListGacha(data);
        }

        // 追加おまけシート
        if (data.ContainsKey("bonusSheetResult"))
        {
            // The as-cast turns a value that is not a dictionary into null, and that null is
            // passed to GachaOmakeSheetModel.
            Dictionary<string, object> nowBonus = data.GetObject<object>("bonusSheetResult") as Dictionary<string, object>;
            bonusSheetModel = new GachaOmakeSheetModel(nowBonus);
        }

        // ボーナスアイテム
        if (data.ContainsKey("gachaBonus"))
        {
            listGachaBonus.Clear();

            List<object> bonus = data.GetObject<List<object>>("gachaBonus");

            for (int i = 0; i < bonus.Count; ++i)
            {
                // Each element must be a dictionary; any other value becomes null here and then
                // fails on ContainsKey in the GachaItem constructor.
                Dictionary<string, object> bonusList = bonus[i] as Dictionary<string, object>;
                GachaItem gachaItem = new GachaItem(bonusList);

                listGachaBonus.Add(gachaItem);
            }
        }

        // gauge gacha
        if (data.ContainsKey("treasure"))
        {
            Dictionary<string, object> gaugeGacha = data.GetObject<Dictionary<string, object>>("treasure");

            // 各キャラの排出情報
            if (gaugeGacha.ContainsKey("gachaResultDetail"))
            {
                // This clears the list built from the top-level gachaResultDetail, so when both
                // lists exist the treasure list wins. resultRarity and gachaMinRarity are not
                // reset, so they still include the first list's characters.
                SetListGacha(gaugeGacha);
            }

            // Gauge gacha rewards go into their own list, kept apart from the gacha bonus items.
            if (gaugeGacha.ContainsKey("itemGetList"))
            {
                listGaugeGachaItem.Clear();

                List<object> bonus = gaugeGacha.GetObject<List<object>>("itemGetList");

                for (int i = 0; i < bonus.Count; ++i)
                {
                    Dictionary<string, object> nyukyoBonusList = bonus[i] as Dictionary<string, object>;
                    GachaItem gachaItem = new GachaItem(nyukyoBonusList);

                    listGaugeGachaItem.Add(gachaItem);
                }
            }
        }

        // 海域ルート排出チェック
        if (data.ContainsKey("isTreasureRoute"))
        {
            // Only the integer 1 marks a treasure route result.
            isTreasureRoute = data.GetObject<int>("isTreasureRoute") == 1;
        }

        // one_more
        if (data.ContainsKey("oneMore") && data.IsDictionary("oneMore"))
        {
            // This runs only when oneMore is a dictionary; any other value leaves OneMoreGacha
            // null.
            Dictionary<string, object> oneMore = data.GetObject<Dictionary<string, object>>("oneMore");
            oneMoreGacha = new OneMore(oneMore);
        }

        if (data.ContainsKey("token"))
        {
            token = data.GetObject<string>("token");
        }

        // Rarity
        if (data.ContainsKey("max_rarity"))
        {
            // A server-given max_rarity replaces the default of 6; drawn rarities never affect
            // this bound.
            gachaMaxRarity = data.GetObject<int>("max_rarity");
        }
        else
        {
            gachaMaxRarity = GACHA_MAX_RARITY;
        }
        if (data.ContainsKey("min_rarity"))
        {
            // A given min_rarity replaces whatever SetListGacha found.
            gachaMinRarity = data.GetObject<int>("min_rarity");
        }
        else
        {
            // Without min_rarity, the lowest drawn rarity is capped at 3. Drawn rarities 4 and 5
            // give 3, a drawn 2 stays 2, and an empty list leaves 6, which becomes 3.
            gachaMinRarity = gachaMinRarity >= GACHA_MIN_THRESHOLD ? GACHA_MIN_THRESHOLD : gachaMinRarity;
        }
    }

    /// <summary>
    /// Rebuilds listGacha from the gachaResultDetail array in data, whose elements must be
    /// dictionaries, and folds each kept character's master rarity into resultRarity and
    /// gachaMinRarity.
    /// </summary>
    private void SetListGacha(Dictionary<string, object> data)
    {
        listGacha.Clear();

        List<object> result = data.GetObject<List<object>>("gachaResultDetail");

        for (int i = 0; i < result.Count; ++i)
        {
            Dictionary<string, object> singleGacha = result[i] as Dictionary<string, object>;
            GachaChar gachaChar = new GachaChar(singleGacha);

            // Unknown ids are reported and skipped, so they do not appear in the list and do not
            // affect either rarity.
            if (MasterDataManager.Instance.MCharList.Get(gachaChar.CharId) == null)
            {
                GachaManager.OnError("Error: GachaPage_Result MChar error. charId is not exist. charid : " + gachaChar.CharId, GachaErrorType.Exception);
                continue;
            }

            listGacha.Add(gachaChar);

            // Example: rarities 3, 5 and 4 leave resultRarity at 5, and gachaMinRarity goes from 6
            // down to 3.
            if (gachaChar.MChar.Rarity > resultRarity)
                resultRarity = gachaChar.MChar.Rarity;

            if (gachaChar.MChar.Rarity < gachaMinRarity)
                gachaMinRarity = gachaChar.MChar.Rarity;
        }
    }
}
