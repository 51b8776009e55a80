/*
 * Wraps one guild-battle party record held in the base model's data dictionary. Members is built
 * once from UserDataManager's party rows as a map from position string to character id and is
 * stored back into Data. UserChars, TotalCost, IsCostOver and the passive skill lists all derive
 * from Members by looking characters up in UserDataManager. Stored totals for HP and attack map to
 * ranks 1 to 7 and to rank icon sprite names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TUserPartyGvgInfo : BaseModel
{
    private static readonly string KEY_PARTY_ID = "party_id";
    private static readonly string KEY_SHIP_ID = "ship_id";
    private static readonly string KEY_T_USER_PARTY_GVG = "t_user_party_gvg";
    private static readonly string KEY_TOTAL_HP = "total_hp";
    private static readonly string KEY_TOTAL_ATTACK = "total_attack";

    /// <summary>
    /// Built once per instance on the first read of Members. Later changes to the party rows in
    /// UserDataManager are not picked up after that.
    /// </summary>
    private Dictionary<string, object> members;

    private Dictionary<int, TUserChar> userCharList;

    private List<PassiveSkill> passiveSkillList;

    public TUserPartyGvgInfo() { }
    public TUserPartyGvgInfo(Dictionary<string, object> data)
        : base(data) { }

    public int PartyId {
        get { return GetInt(TUserPartyGvgInfo.KEY_PARTY_ID); }
    }
    public int ShipId {
        get { return GetInt(TUserPartyGvgInfo.KEY_SHIP_ID); }
        set { Data[TUserPartyGvgInfo.KEY_SHIP_ID] = value; }
    }

    public Dictionary<string, object> Members {
        get
        {
            if (members == null)
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();

                // Each row becomes key PositionId as a string and value CharId, for example
                // position 2 with char 105 becomes "2" → 105. Two rows with the same position
                // would make Dictionary.Add throw.
                BaseSingleton<UserDataManager>.Instance.UserGvgParties
                    .Where(obj => obj.PartyId == PartyId)
                    .Each((obj, i) => dic.Add(obj.PositionId.ToString(), obj.CharId));

                // The dictionary is stored in Data and read back, so Data and members share one
                // dictionary, and SetUserChar edits appear in Data too.
                Data[KEY_T_USER_PARTY_GVG] = dic;
                members = Data[TUserPartyGvgInfo.KEY_T_USER_PARTY_GVG] as Dictionary<string, object>;
            }
            return members;
        }
    }

    public Dictionary<int, TUserChar> UserChars {
        get {
            if (userCharList == null)
            {
                userCharList = new Dictionary<int, TUserChar>();
            }
            // The same dictionary is cleared and refilled on every read, so a dictionary returned
            // earlier changes when UserChars is read again.
            userCharList.Clear();

            foreach (KeyValuePair<string, object> pair in Members)
            {
                // Keys come from position numbers, so int.Parse succeeds for dictionaries built by
                // Members.
                int pos = int.Parse(pair.Key);
                if (IsSetUserChar(pos))
                {
                    TUserChar crew = GetUserChar(pos);
                    userCharList[pos] = GetUserChar(pos);
                }
            }

            return userCharList;
        }
    }

    public TUserShip UserShip
    {
        get {
            if (ShipId != 0)
            {
                return BaseSingleton<UserDataManager>.Instance.UserShips[ShipId];
            }

            return null;
        }
    }

    public bool IsSetUserChar(int position)
    {
        if (Members == null)
        {
            return false;
        }

        if (!Members.ContainsKey(position.ToString()))
        {
            return false;
        }

        // Values may be stored as numbers or strings. Convert.ToString handles both, and an empty
        // value or "0" counts as an empty seat.
        string val = System.Convert.ToString(Members[position.ToString()]);

        return !String.IsNullOrEmpty(val) && !val.Equals("0");
    }

    public TUserChar GetUserChar(int position)
    {
        if (!IsSetUserChar(position))
        {
            return null;
        }

        int id = int.Parse(Members[position.ToString()].ToString());
        return BaseSingleton<UserDataManager>.Instance.UserChars[id];
    }

    public void SetUserChar(TUserChar crew, int position)
    {
        if (crew == null)
        {
            // A null crew removes the position key, so IsSetUserChar for that position returns
            // false afterwards.
            Members.Remove(position.ToString());
        }
        else
        {
            Members[position.ToString()] = crew.CharId;
        }
    }

    public void SetUserChar(int crew, int position)
    {
        TUserChar uc = null;
        // Character id 0 clears the position instead of looking up a character.
        if (crew != 0)
        {
            uc = BaseSingleton<UserDataManager>.Instance.UserChars[crew];
        }
        SetUserChar(uc, position);
    }

    public int TotalCost
    {
        get
        {
            int total = 0;
            // UserChars is rebuilt here, so the total reflects the current Members.
            foreach (KeyValuePair<int, TUserChar> pair in UserChars)
            {
                total += pair.Value.Cost;
            }
            return total;
        }
    }

    public bool IsCostOver(TUserChar crew, int position)
    {
        // Example: total 50, the seat holds cost 10 and the new crew costs 15, giving 55. The
        // result is true only if 55 is strictly greater than the user's Cost. A null crew only
        // subtracts the seated cost.
        int cost = TotalCost;
        if (IsSetUserChar(position))
        {
            // The seat is set, so UserChars was built with this position and the lookup finds it.
            cost -= UserChars[position].Cost;
        }

        if (crew != null)
        {
            cost += crew.Cost;
        }

        return cost > (BaseSingleton<UserDataManager>.Instance.User.Cost);

    }

    /// <summary>
    /// Rebuilt on every read; empty when no ship is set, since UserShip is null when ShipId is 0. The ship's
    /// own skill is always possible, while part skills depend on the current crew.
    /// </summary>
    public List<PassiveSkill> PassiveSkillList
    {
        get
        {
            if (passiveSkillList == null)
            {
                passiveSkillList = new List<PassiveSkill>();
            }
            passiveSkillList.Clear();

            if (UserShip == null)
            {
                return passiveSkillList;
            }

            if (UserShip.MShip.HasGvGSkill)
            {
                passiveSkillList.Add
                (
                    new PassiveSkill(UserShip.MShip.GvGSkill, true)
                );
            }

            foreach (MParts parts in UserShip.PartsList)
            {
                if (parts.HasGvGSkill)
                {
                    bool possible = parts.CheckSkillCondition(UserChars);
                    MPassiveSkillGuild gvgSkill = parts.GvGSkill;
                    passiveSkillList.Add
                    (
                        new PassiveSkill(gvgSkill, possible)
                    );
                }
            }
            return passiveSkillList;
        }
    }

    /// <summary>
    /// Works like PassiveSkillList, but for a given ship and with a new list on every call. Part
    /// conditions are still checked against this party's crew. The ship must not be null because
    /// its MShip is read at once.
    /// </summary>
    public List<PassiveSkill> GetPassiveSkillList(TUserShip ship)
    {
        List<PassiveSkill> skillList = new List<PassiveSkill>();

        if (ship.MShip.HasGvGSkill)
        {
            skillList.Add(new PassiveSkill(ship.MShip.GvGSkill, true));
        }

        foreach (MParts parts in ship.PartsList)
        {
            if (parts.HasGvGSkill)
            {
                bool possible = parts.CheckSkillCondition(UserChars);
                MPassiveSkillGuild gvgSkill = parts.GvGSkill;
                skillList.Add(new PassiveSkill(gvgSkill, possible));
            }
        }

        return skillList;
    }

    public int TotalHp { get { return data.GetObject<int>(KEY_TOTAL_HP, false); } set { Data[KEY_TOTAL_HP] = value; } }
    public int TotalAttack { get { return data.GetObject<int>(KEY_TOTAL_ATTACK, false); } set { Data[KEY_TOTAL_ATTACK] = value; } }

    public int GetPassiveSkillHpUpRate(int element)
    {
        // Adds SkillRate over possible skills with category 1, condition 0 and SkillRate3 equal to
        // element. For example, two matching skills with 10 and 5 give 15. With no ship the list
        // is empty and the result is 0.
        int rate = 0;
        foreach (PassiveSkill skill in PassiveSkillList)
        {
            if (
                skill.Possible
                && skill.Value.SkillCategoryId == 1
                && skill.Value.ConditionId == 0
                && skill.Value.SkillRate3 == element)
            {
                rate = rate + skill.Value.SkillRate;
            }
        }
        return rate;
    }

    public int GetPassiveSkillAtkUpRate(int element)
    {
        // Uses the same filter as the HP rate but adds SkillRate2 instead.
        int rate = 0;
        foreach (PassiveSkill skill in PassiveSkillList)
        {
            if (
                skill.Possible
                && skill.Value.SkillCategoryId == 1
                && skill.Value.ConditionId == 0
                && skill.Value.SkillRate3 == element)
            {
                rate = rate + skill.Value.SkillRate2;
            }
        }
        return rate;
    }

    public int AttackRank { get { return GetRank(TotalAttack); } }
    public int HpRank { get { return GetRank(TotalHp); } }
    public string HpRankSpriteName { get { return RankName(HpRank); } }
    public string AttackRankSpriteName { get { return RankName(AttackRank); } }

    public static int GetRank(int num)
    {
        // Each bound is exclusive: 2999 gives rank 1, 3000 gives 2, 7999 gives 2, 8000 gives 3,
        // and 80000 or more gives 7. Negative values give 1.
        if (num < 3000) return 1;
        if (num < 8000) return 2;
        if (num < 13000) return 3;
        if (num < 25000) return 4;
        if (num < 40000) return 5;
        if (num < 80000) return 6;
        return 7;
    }

    public static string RankName(int rank) {
        // Any rank outside 1 to 6, including 0, gets the "rank_icon_ss" name.
        switch (rank)
        {
            case 1: return "rank_icon_e";
            case 2: return "rank_icon_d";
            case 3: return "rank_icon_c";
            case 4: return "rank_icon_b";
            case 5: return "rank_icon_a";
            case 6: return "rank_icon_s";
            default: return "rank_icon_ss";
        }
    }

    /// <summary>
    /// Pairs a guild passive skill with whether its condition is met. Possible is false when a
    /// part's condition fails for the current crew, and only skills marked possible are counted by
    /// the rate methods.
    /// </summary>
    public class PassiveSkill
    {
        public PassiveSkill(MPassiveSkillGuild gvgSkill, bool possible)
        {
            this.Value = gvgSkill;
            this.Possible = possible;
        }

        public bool Possible { get; private set; }
        public MPassiveSkillGuild Value { get; private set; }
    }
}
