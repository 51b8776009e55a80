/*
 * Turns the dock server response into ship and part objects, and turns a ship back into a JSON
 * list of equipped part codes. CharJson deserializes the whole response into part info keyed by
 * code, the part inventory, owned ships keyed by id and the selected ship id, and it may also set
 * the tutorial type on the shared GameWork. CharShipData is then built from one ship entry plus
 * the part info dictionary, turning each slot's part code into a part object. ToPartsJson writes
 * the slots back out as codes. CharPartsData and CharShipData each offer a Clone method that
 * rebuilds their lists, so replacing entries in a copy leaves the original lists as they were.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharJson
{
    /// <summary>
    /// Part info keyed by the same codes that the ship slot arrays refer to; CharShipData looks
    /// codes up here.
    /// </summary>
    public Dictionary<string, DockShipPartsInfoJson> shipPartsInfoJsonDict;

    public DockShipPartsJson shipPartsJson;

    /// <summary>
    /// Owned ships keyed by the keys of the "my_ship" object.
    /// </summary>
    public Dictionary<string, DockMyShipJson> myShipJsonDict;

    /// <summary>
    /// Read from "set_ship"; the value must be a string in the response, or the cast throws.
    /// </summary>
    public string setShipID;

    /// <summary>
    /// The keys parts_info, parts, my_ship and set_ship are required. The Dictionary indexer throws
    /// KeyNotFoundException when one is missing, and each cast throws InvalidCastException when a
    /// value has another type. Only tutorial_type is optional.
    /// </summary>
    public CharJson(string json)
    {
        Dictionary<string, object> data = DataSerializer.Deserialize(json);
        DebugUtils.Log("shipPartsInfoJsonDict");
        shipPartsInfoJsonDict = new Dictionary<string, DockShipPartsInfoJson>();
        Dictionary<string, object> partsInfo = (Dictionary<string, object>)data["parts_info"];
        // The keys come from a dictionary, so Add never meets a duplicate here.
        foreach (KeyValuePair<string, object> partsInfoPair in partsInfo)
        {
            DockShipPartsInfoJson shipPartsInfoJson = new DockShipPartsInfoJson((Dictionary<string, object>)partsInfoPair.Value);
            shipPartsInfoJsonDict.Add(partsInfoPair.Key, shipPartsInfoJson);
        }

        DebugUtils.Log("shipPartsJson");
        shipPartsJson = new DockShipPartsJson((Dictionary<string, object>)data["parts"]);

        DebugUtils.Log("myShipJsonDict");
        myShipJsonDict = new Dictionary<string, DockMyShipJson>();
        // Serializes the my_ship section only for this log line; the loop below reads the same
        // object again.
        DebugUtils.Log("my_ship:" + DataSerializer.Serialize((Dictionary<string, object>)data["my_ship"]));
        foreach (KeyValuePair<string, object> myShipPair in (Dictionary<string, object>)data["my_ship"])
        {
            DockMyShipJson myShipJson = new DockMyShipJson((Dictionary<string, object>)myShipPair.Value);
            myShipJsonDict.Add(myShipPair.Key, myShipJson);
        }

        DebugUtils.Log("setShipID");
        setShipID = (string)data["set_ship"];

        // When present, tutorial_type is a numeric string: int.Parse throws FormatException on
        // anything else, and the result is cast to the enum. Constructing this object therefore
        // changes the shared dock work state as a side effect.
        if (data.ContainsKey("tutorial_type"))
        {
            string tutorialType = (string)data["tutorial_type"];
            DebugUtils.Log("game work:" + BaseSingleton<GameWork>.Instance.dock_work);
            BaseSingleton<GameWork>.Instance.dock_work.tutorial_type = (DockWork.TUTORIAL_TYPE)int.Parse(tutorialType);
        }
    }
}

public class CharPartsData : System.ICloneable
{
    /// <summary>
    /// Slot group the part sits in; NONE with index -1 marks a part that is not placed in any slot.
    /// </summary>
    public PartsLocation location;

    /// <summary>
    /// Position within the slot group, matching the element's position in the ship's list for that
    /// group.
    /// </summary>
    public int index;

    public string id;

    public string dbCode;

    public string name;

    public string privateShipID;

    public int rarity; // レアリティ

    public int count; // 消費数

    public int rest;

    public int place;

    public int place_sub;

    public MissionSkillData missionSkill;

    public GvGSkillData gvgSkill;

    public enum PartsLocation : int
    {
        HEAD,
        TOP,
        BOT,
        TAIL,
        SIDE,
        /// <summary>
        /// NONE comes last, so the five real slot groups take the values 0 through 4.
        /// </summary>
        NONE
    }

    public List<string> skillCondition;

    /// <summary>
    /// For parts that are listed on their own rather than placed in a ship slot.
    /// </summary>
    public CharPartsData(DockShipPartsInfoJson shipPartsInfoJson)
      : this(CharPartsData.PartsLocation.NONE, -1, shipPartsInfoJson)
    {
    }

    /// <summary>
    /// A null info object leaves every data field at its default and leaves the skill objects and
    /// condition list null. This is how an empty slot is represented.
    /// </summary>
    public CharPartsData(CharPartsData.PartsLocation location, int index, DockShipPartsInfoJson shipPartsInfoJson)
    {
        this.location = location;
        this.index = index;
        if (shipPartsInfoJson != null)
        {
            this.id = shipPartsInfoJson.code;
            this.dbCode = shipPartsInfoJson.mPartsID;
            this.name = shipPartsInfoJson.name;
            this.privateShipID = shipPartsInfoJson.privateShipID;
            this.rarity = shipPartsInfoJson.rarity;
            this.count = shipPartsInfoJson.count;
            this.rest = shipPartsInfoJson.rest;
            this.place = shipPartsInfoJson.place;
            this.place_sub = shipPartsInfoJson.place_sub;
            // Skill objects are created only when the info contains them, so readers must check
            // them for null.
            if (shipPartsInfoJson.questSkill != null)
            {
                this.missionSkill = new CharPartsData.MissionSkillData(shipPartsInfoJson.questSkill);
            }
            if (shipPartsInfoJson.gvgSkill != null)
            {
                this.gvgSkill = new CharPartsData.GvGSkillData(shipPartsInfoJson.gvgSkill);
            }
            if (shipPartsInfoJson.condition != null)
            {
                // The conditions are copied into a new list, so later edits to this list do not
                // reach the JSON object's collection.
                this.skillCondition = new List<string>();
                foreach (string condition in shipPartsInfoJson.condition)
                {
                    this.skillCondition.Add(condition);
                }
            }
        }
    }

    /// <summary>
    /// Explicit interface implementation, so ICloneable callers get the same copy as the typed
    /// Clone.
    /// </summary>
    object System.ICloneable.Clone()
    {
        return (object)this.Clone();
    }

    public CharPartsData Clone()
    {
        // MemberwiseClone copies every field shallowly, so the skill objects stay shared with the
        // original; only the condition list is rebuilt.
        CharPartsData dockPartsData = (CharPartsData)this.MemberwiseClone();
        if (this.skillCondition != null)
        {
            dockPartsData.skillCondition = new List<string>();
            foreach (string condition in this.skillCondition)
            {
                dockPartsData.skillCondition.Add(condition);
            }
        }
        return dockPartsData;
    }

    public class MissionSkillData : DockShipData.MissionSkillData
    {
        public MissionSkillData(DockShipPartsInfoJson.QuestSkillJson json) : base((DockMyShipJson.QuestSkillJson)json) { }
    }

    public class GvGSkillData : DockShipData.GvGSkillData
    {
        public GvGSkillData(DockShipPartsInfoJson.GvGSkillJson json) : base((DockMyShipJson.GvGSkillJson)json) { }
    }
}

public class CharShipData : System.ICloneable
{
    public string bodyID;

    /// <summary>
    /// Each slot list is null when the ship entry has no array for that group. An empty slot is a
    /// part object built from null info rather than a null element.
    /// </summary>
    public List<DockPartsData> heads;

    public List<DockPartsData> tops;

    public List<DockPartsData> bots;

    public List<DockPartsData> tails;

    public List<DockPartsData> sides;

    public string dbCode;

    public string shipName; // 艦船名

    public int rarity; // レアリティ

    public int level; // レベル

    public int maxLevel; // レベル上限

    public long exp; // 経験値

    /// <summary>
    /// Used together with nextTotalEXP by GetEXPPercentage; the example there shows how.
    /// </summary>
    public long nextEXP;

    public long nextTotalEXP;

    public float hpCorrection;

    public float bonusHPCorrection;

    public float attackCorrection;

    public float bonusAttackCorrection;

    public MissionSkillData missionSkill;

    public GvGSkillData gvgSkill;

    public string message;

    public List<ShipPlanData> planDataList;

    public TrophyData trophyData;

    /// <summary>
    /// Every non-null part code in the ship's slot arrays must be a key of shipPartsInfoJsonDict,
    /// or the indexer throws KeyNotFoundException. A null code gives an empty slot object at that
    /// index, so list positions match the JSON array positions.
    /// </summary>
    public CharShipData(DockMyShipJson myShipJson, DockShipPartsJson shipPartsJson, Dictionary<string, DockShipPartsInfoJson> shipPartsInfoJsonDict)
    {
        this.bodyID = myShipJson.body;
        if (myShipJson.head != null)
        {
            this.heads = new List<DockPartsData>();
            int index = 0;
            foreach (string head in myShipJson.head)
            {
                DockPartsData partsData = null;
                if (head == null)
                {
                    partsData = new DockPartsData(DockPartsData.PartsLocation.HEAD, index, null);
                }
                else
                {
                    partsData = new DockPartsData(DockPartsData.PartsLocation.HEAD, index, shipPartsInfoJsonDict[head]);
                }
                this.heads.Add(partsData);
                // index counts every element, including empty slots, so it always equals the list
                // position.
                ++index;
            }
        }

        if (myShipJson.top != null)
        {
            this.tops = new List<DockPartsData>();
            int index = 0;
            foreach (string top in myShipJson.top)
            {
                DockPartsData partsData = null;
                if (top == null)
                {
                    partsData = new DockPartsData(DockPartsData.PartsLocation.TOP, index, null);
                }
                else
                {
                    partsData = new DockPartsData(DockPartsData.PartsLocation.TOP, index, shipPartsInfoJsonDict[top]);
                }
                this.tops.Add(partsData);
                ++index;
            }
        }

        if(myShipJson.bot != null)
        {
            this.bots = new List<DockPartsData>();
            int index = 0;
            foreach (string bot in myShipJson.bot)
            {
                DockPartsData partsData = null;
                if (bot == null)
                {
                    partsData = new DockPartsData(DockPartsData.PartsLocation.BOT, index, null);
                }
                else
                {
                    partsData = new DockPartsData(DockPartsData.PartsLocation.BOT, index, shipPartsInfoJsonDict[bot]);
                }
                this.bots.Add(partsData);
                ++index;
            }
        }

        if(myShipJson.tail != null)
        {
            this.tails = new List<DockPartsData>();
            int index = 0;
            foreach (string tail in myShipJson.tail)
            {
                DockPartsData partsData = null;
                if (tail == null)
                {
                    partsData = new DockPartsData(DockPartsData.PartsLocation.TAIL, index, null);
                }
                else
                {
                    partsData = new DockPartsData(DockPartsData.PartsLocation.TAIL, index, shipPartsInfoJsonDict[tail]);
                }
                this.tails.Add(partsData);
                ++index;
            }
        }
        if (myShipJson.side != null)
        {
            this.sides = new List<DockPartsData>();
            int index = 0;
            foreach (string side in myShipJson.side)
            {
                DockPartsData partsData = null;
                if (side == null)
                {
                    partsData = new DockPartsData(DockPartsData.PartsLocation.SIDE, index, null);
                }
                else
                {
                    partsData = new DockPartsData(DockPartsData.PartsLocation.SIDE, index, shipPartsInfoJsonDict[side]);
                }
                this.sides.Add(partsData);
                ++index;
            }
        }
       
        this.dbCode = myShipJson.id;
        this.shipName = myShipJson.name;
        this.rarity = myShipJson.rarity;
        this.level = myShipJson.lv;
        this.maxLevel = myShipJson.maxLV;
        this.exp = myShipJson.exp;
        this.nextEXP = myShipJson.nextEXP;
        this.nextTotalEXP = myShipJson.nextTotalEXP;
        this.hpCorrection = myShipJson.hpCorrection;
        this.bonusHPCorrection = myShipJson.bonusHPCorrection;
        this.attackCorrection = myShipJson.attackCorrection;
        this.bonusAttackCorrection = myShipJson.bonusAttackCorrection;
        // The skill, plan and trophy objects exist only when the JSON has them, and stay null
        // otherwise.
        if (myShipJson.questSkill != null)
        {
            this.missionSkill = new MissionSkillData(myShipJson.questSkill);
        }
        if (myShipJson.gvgSkill != null)
        {
            this.gvgSkill = new GvGSkillData(myShipJson.gvgSkill);
        }
        this.message = myShipJson.message;
        if (myShipJson.shipPlans != null)
        {
            this.planDataList = new List<ShipPlanData>();
            foreach (DockMyShipJson.ShipPlanJson shipPlanJson in myShipJson.shipPlans)
            {
                this.planDataList.Add(new ShipPlanData(shipPlanJson));
            }
        }

        if (myShipJson.trophy != null)
        {
            this.trophyData = new TrophyData(myShipJson.trophy);
        }
    }

    object System.ICloneable.Clone()
    {
        return (object)this.Clone();
    }

    public CharShipData Clone()
    {
        // The five slot lists are rebuilt with each part's Clone, so replacing a slot in the copy
        // leaves the original lists as they were. The skills, plan list and trophy remain shared
        // references.
        CharShipData dockShipData = (CharShipData)this.MemberwiseClone();
        if (this.heads != null)
        {
            dockShipData.heads = new List<DockPartsData>();
            foreach (DockPartsData head in this.heads)
            {
                dockShipData.heads.Add(head.Clone());
            }
        }
        if (this.tops != null)
        {
            dockShipData.tops = new List<DockPartsData>();
            foreach (DockPartsData top in this.tops)
            {
                dockShipData.tops.Add(top.Clone());
            }
        }
        if (this.bots != null)
        {
            dockShipData.bots = new List<DockPartsData>();
            foreach (DockPartsData bot in this.bots)
            {
                dockShipData.bots.Add(bot.Clone());
            }
        }
        if (this.tails != null)
        {
            dockShipData.tails = new List<DockPartsData>();
            foreach (DockPartsData tail in this.tails)
            {
                dockShipData.tails.Add(tail.Clone());
            }
        }
        if (this.sides != null)
        {
            dockShipData.sides = new List<DockPartsData>();
            foreach (DockPartsData side in this.sides)
            {
                dockShipData.sides.Add(side.Clone());
            }
        }

        return dockShipData;
    }

    /// <summary>
    /// Returns progress through the current level as a percentage. Example: nextTotalEXP 1500 and
    /// nextEXP 500 put the start of the level at 1000; with exp 1250 the progress is 250 of 500,
    /// giving 50. When nextEXP is zero or less the result is 0, and the value is never clamped.
    /// </summary>
    public float GetEXPPercentage()
    {
        // 現在のレベルに到達するまでの累積経験値.
        long nextEXP = this.nextTotalEXP - this.nextEXP;

        // 現在経験値から現在のレベルまでの累積経験値を引いた値.
        long tempEXP = this.exp - nextEXP;

        // 次のレベルに必要なEXP(レベルアップに必要なEXPのみ).
        long upEXP = this.nextEXP;

        float rate = 0.0f;
        if (0 < upEXP)
        {
            // Casting to float before dividing keeps the fraction that integer division would
            // drop.
            rate = tempEXP / (float)upEXP * 100.0f;
        }

        return rate;
    }

    /// <summary>
    /// Returns null for the NONE location, for a null slot list, or for an index at or past the end
    /// of the list.
    /// </summary>
    public DockPartsData GetPartsData(DockPartsData.PartsLocation location, int index)
    {
        DockPartsData partsData = null;
        switch (location)
        {
            case DockPartsData.PartsLocation.HEAD:
                // index <= Count - 1 is the same test as index < Count.
                if (this.heads != null && index <= this.heads.Count - 1)
                {
                    partsData = this.heads[index];
                }
                break;
            case DockPartsData.PartsLocation.TOP:
                if (this.tops != null && index <= this.tops.Count - 1)
                {
                    partsData = this.tops[index];
                }
                break;
            case DockPartsData.PartsLocation.BOT:
                if (this.bots != null && index <= this.bots.Count - 1)
                {
                    partsData = this.bots[index];
                }
                break;
            case DockPartsData.PartsLocation.TAIL:
                if (this.tails != null && index <= this.tails.Count - 1)
                {
                    partsData = this.tails[index];
                }
                break;
            case DockPartsData.PartsLocation.SIDE:
                if (this.sides != null && index <= this.sides.Count - 1)
                {
                    partsData = this.sides[index];
                }
                break;
            default:
                partsData = null;
                break;
        }

        return partsData;
    }

    /// <summary>
    /// Replaces one slot in place. When the list is null, the location is NONE, or the index is at
    /// or past the end, nothing changes and no error is reported. The list never grows here.
    /// </summary>
    public void SetPartsData(DockPartsData.PartsLocation location, int index, DockPartsData partsData)
    {
        switch (location)
        {
            case DockPartsData.PartsLocation.HEAD:
                if (this.heads != null && index <= this.heads.Count - 1)
                {
                    this.heads[index] = partsData;
                }
                break;
            case DockPartsData.PartsLocation.TOP:
                if (this.tops != null && index <= this.tops.Count - 1)
                {
                    this.tops[index] = partsData;
                }
                break;
            case DockPartsData.PartsLocation.BOT:
                if (this.bots != null && index <= this.bots.Count - 1)
                {
                    this.bots[index] = partsData;
                }
                break;
            case DockPartsData.PartsLocation.TAIL:
                if (this.tails != null && index <= this.tails.Count - 1)
                {
                    this.tails[index] = partsData;
                }
                break;
            case DockPartsData.PartsLocation.SIDE:
                if (this.sides != null && index <= this.sides.Count - 1)
                {
                    this.sides[index] = partsData;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Writes each present slot group as a list of part codes, in slot order, under head, top, bot,
    /// tail and side; a null slot list leaves its key out. The output holds only the equipped part
    /// codes, not the ship's other data.
    /// </summary>
    public string ToPartsJson()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        if(this.heads != null)
        {
            List<object> values = new List<object>();
            foreach (DockPartsData partsData in this.heads)
            {
                values.Add(partsData.dbCode);
            }
            data["head"] = values;
        }

        if(this.tops != null)
        {
            List<object> values = new List<object>();
            foreach (DockPartsData partsData in this.tops)
            {
                values.Add(partsData.dbCode);
            }
            data["top"] = values;
        }

        if(this.bots != null)
        {
            List<object> values = new List<object>();
            foreach (DockPartsData partsData in this.bots)
            {
                values.Add(partsData.dbCode);
            }
            data["bot"] = values;
        }

        if(this.tails != null)
        {
            List<object> values = new List<object>();
            foreach (DockPartsData partsData in this.tails)
            {
                values.Add(partsData.dbCode);
            }
            data["tail"] = values;
        }

        if(this.sides != null)
        {
            List<object> values = new List<object>();
            foreach (DockPartsData partsData in this.sides)
            {
                values.Add(partsData.dbCode);
            }
            data["side"] = values;
        }

        // ToString turns the serializer's result into the returned string.
        return  DataSerializer.Serialize(data).ToString();
    }

    /// <summary>
    /// ミッション・スキル・データ。
    /// </summary>
    public class MissionSkillData
    {

        /// <summary>
        /// 名前
        /// </summary>
        public string name;

        // <summary>
        // 説明
        // </summary>
        public string description;

        /// <summary>
        /// Initializes a new instance of the <see cref="CharShipData.MissionSkillData"/> class.
        /// </summary>
        /// <param name='json'>
        /// JSON.
        /// </param>
        public MissionSkillData(DockMyShipJson.QuestSkillJson json)
        {
            // json must not be null; the constructors above check for null before creating these
            // objects.
            name = json.name;
            description = json.description;
        }
    }

    /// <summary>
    /// GvG・スキル・データ。
    /// </summary>
    public class GvGSkillData
    {

        /// <summary>
        /// 名前
        /// </summary>
        public string name;

        // <summary>
        // 説明
        // </summary>
        public string description;

        /// <summary>
        /// Initializes a new instance of the <see cref="CharShipData.GvGSkillData"/> class.
        /// </summary>
        /// <param name='json'>
        /// JSON.
        /// </param>
        public GvGSkillData(DockMyShipJson.GvGSkillJson json)
        {
            // Same null rule as the mission skill: json must not be null, and the callers check
            // for null first.
            name = json.name;
            description = json.description;
        }
    }

    /// <summary>
    /// 艦船プランデータ
    /// </summary>
    public class ShipPlanData
    {
        public int count;

        public string name;

        public int pieceNO;

        public string planID;

        public string id;

        /// <summary>
        /// Copies the plan fields one to one from the JSON entry.
        /// </summary>
        public ShipPlanData(DockMyShipJson.ShipPlanJson json)
        {
            this.count = json.count;
            this.name = json.name;
            this.pieceNO = json.pieceNO;
            this.planID = json.planID;
            this.id = json.id;
        }

    }

    /// <summary>
    /// トロフィーデータ
    /// </summary>
    public class TrophyData
    {
        public int invalidFlag;

        public int orderID;

        public string desc;

        public string name;

        public int rank;

        public int tropyID;

        /// <summary>
        /// Copies the trophy fields one to one; the field names follow the JSON object.
        /// </summary>
        public TrophyData(DockMyShipJson.TrophyJson json)
        {
            this.invalidFlag = json.invalidFlag;
            this.orderID = json.orderID;
            this.desc = json.desc;
            this.name = json.name;
            this.rank = json.rank;
            this.tropyID = json.tropyID;
        }
    }
}
