/*
 * Holds one guild battle party parsed from a dictionary: its name, id, stat totals, ship, passive
 * skills, potentials, and two maps from position id to character id, one for members and one for
 * awakening members. Empty positions are stored as -1. The ShipData, MemberChar and
 * AwakeningMember accessors resolve those ids through UserDataManager on every read, and they
 * throw when the user does not own the ship or character. SetChar, SetAwakeningChar, SetShipId and
 * CopyTo change the placements. ToStringMemberIds and ToStringAwakeningMemberIds turn them into
 * comma lists, IsCostOver checks a proposed placement against the user's cost, and
 * GetPassiveSkillList builds the skill display list.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// ギルドバトルの pvp_history_party.xml
/// </summary>
public class GuildBattlePartyPartyInfo
{
    private int partyId;
    private int shipId;
    private int totalHp;
    private int totalAttack;
    private int totalCost;
    private string partyName = string.Empty;

    private List<GuildBattlePartyPassiveSkillInfo> passiveSkillList = new List<GuildBattlePartyPassiveSkillInfo>();
    private List<GuildBattlePartyPotentialInfo> potentialList = new List<GuildBattlePartyPotentialInfo>();
    private Dictionary<int, int> memberCharId = new Dictionary<int, int>();
    private Dictionary<int, int> awakeningMemberId = new Dictionary<int, int>();
    private List<int> awakeningSkillList = new List<int>();

    /// <summary>
    /// xmlデータからパースする
    /// </summary>
    public GuildBattlePartyPartyInfo(Dictionary<string, object> data) {
        partyName = data.GetObject<string>("party_name");
        partyId = data.GetObject<int>("party_id");
        totalHp = data.GetObject<int>("total_hp");
        totalAttack = data.GetObject<int>("total_attack");
        totalCost = data.GetObject<int>("total_cost");

        // 船情報とパッシブスキル
        passiveSkillList.Clear();
        // Without "ship_info", shipId keeps its default of 0 and no passive skills are read.
        if (data.ContainsKey("ship_info")) {
            Dictionary<string, object> shipInfo = data.GetObject<Dictionary<string, object>>("ship_info");
            shipId = shipInfo.GetObject<int>("ship_id");
            if (shipInfo.ContainsKey("passive_skill")) {
                foreach (object skill in shipInfo.GetObject<List<object>>("passive_skill")) {
                    // Each list element is cast directly, so an element that is not a
                    // Dictionary<string, object> throws InvalidCastException.
                    passiveSkillList.Add(new GuildBattlePartyPassiveSkillInfo((Dictionary<string, object>)skill));
                }
            }
        }

        // 潜在情報
        potentialList.Clear();
        if (data.ContainsKey("potential_info")) {
            foreach (object potential in data.GetObject<List<object>>("potential_info")) {
                potentialList.Add(new GuildBattlePartyPotentialInfo((Dictionary<string, object>)potential));
            }
        }

        // メンバー情報
        memberCharId.Clear();
        if (data.ContainsKey("char_info")) {
            ParseMembers(data.GetObject<List<object>>("char_info"), memberCharId);
        }

        // 覚醒用メンバー情報
        awakeningMemberId.Clear();
        if (data.ContainsKey("awakening_char_info")) {
            ParseMembers(data.GetObject<List<object>>("awakening_char_info"), awakeningMemberId);
        }
    }

    /// <summary>
    /// 配置情報のリストを ( positionId -> charId ) に詰める。キャラがいない位置は -1
    /// </summary>
    private static void ParseMembers(List<object> list, Dictionary<int, int> target) {
        // A missing "char_id" marks the position empty with -1. Dictionary.Add throws
        // ArgumentException if the same position_id appears twice in one list.
        foreach (object item in list) {
            Dictionary<string, object> member = (Dictionary<string, object>)item;
            int positionId = member.GetObject<int>("position_id");
            int charId = member.ContainsKey("char_id") ? member.GetObject<int>("char_id") : -1;
            target.Add(positionId, charId);
        }
    }

    /// <summary>
    /// 動かせるか？
    /// </summary>
    public bool CanChanged {
        // Only the recommended party (partyId 1) is locked; every other id can be edited.
        get { return !IsRecommendedParty; }
    }

    /// <summary>
    /// おすすめ編成かどうか
    /// </summary>
    public bool IsRecommendedParty {
        get { return partyId == 1; }
    }
    
    /// <summary> 編成ID </summary>
    public int PartyId {
        get { return partyId; }
    }
    
    /// <summary> 編成名 </summary>
    public string PartyName {
        get { return partyName; }
        set { partyName = value; }
    }
    
    /// <summary> 船ID </summary>
    public int ShipId {
        get { return shipId; }
    }
    
    /// <summary> 船情報 </summary>
    public TUserShip ShipData {
        get { 
            // Throws instead of returning null when the user does not own the ship, so callers
            // must handle the exception.
            if (!BaseSingleton<UserDataManager>.Instance.UserShips.ContainsKey(ShipId)) { throw new System.Exception("持ってない船 : " + ShipId); }
            return BaseSingleton<UserDataManager>.Instance.UserShips[ShipId];
        }
    }
    
    /// <summary> パッシブスキルリスト </summary>
    public List<GuildBattlePartyPassiveSkillInfo> PassiveSkillList {
        get { return passiveSkillList; }
    }
    
    /// <summary> 潜在情報リスト </summary>
    public List<GuildBattlePartyPotentialInfo> PotentialList {
        get { return potentialList; }
    }
    
    /// <summary> メンバー情報 ( key->positionId , value -> charId ) </summary>
    public Dictionary<int, int> MemberCharId {
        get { return memberCharId; }
    }
    
    /// <summary> メンバーのcharIdのリスト </summary>
    public List<int> MemberCharIdList {
        // Values follow the dictionary's enumeration order and include -1 for empty positions.
        get {
            List<int> ret = new List<int>();
            foreach (KeyValuePair<int, int> p in MemberCharId) {
                ret.Add(p.Value);
            }
            return ret;
        }
    }
    
    /// <summary> メンバー情報 ( key->positionId , value -> charId ) </summary>
    public Dictionary<int, TUserChar> MemberChar {
        // Builds a new dictionary on every read. An empty position maps to null, and an unowned
        // character id throws. Callers that read it more than once resolve every member again each
        // time.
        get {
            Dictionary<int, TUserChar> ret = new Dictionary<int, TUserChar>();
            foreach (KeyValuePair<int, int> p in MemberCharId) {
                if (p.Value == -1) {
                    ret.Add(p.Key, null);
                } else {
                    if (!BaseSingleton<UserDataManager>.Instance.UserChars.ContainsKey(p.Value)) { throw new System.Exception("持ってないキャラID : " + p.Value); } 
                    ret.Add(p.Key, BaseSingleton<UserDataManager>.Instance.UserChars[p.Value]);
                }
            }

            return ret;
        }
    }

    /// <summary> メンバー情報 for レエルエル覚醒 ( key->positionId , value -> charId ) </summary>
    public Dictionary<int, int> AwakeningMemberId {
        get { return awakeningMemberId; }
    }

    /// <summary> 覚醒スキルIDリスト </summary>
    public List<int> AwakeningSkillList {
        get { return awakeningSkillList; }
    }

    /// <summary> 覚醒メンバー情報 for レエルエル覚醒 ( key->positionId , value -> charId ) </summary>
    public Dictionary<int, TUserChar> AwakeningMember {
        get {
            Dictionary<int, TUserChar> ret = new Dictionary<int, TUserChar>();
            foreach (KeyValuePair<int, int> p in AwakeningMemberId) {
                if (p.Value == -1) {
                    ret.Add(p.Key, null);
                } else {
                    if (!BaseSingleton<UserDataManager>.Instance.UserChars.ContainsKey(p.Value)) { throw new System.Exception("持ってないキャラID : " + p.Value); } 
                    ret.Add(p.Key, BaseSingleton<UserDataManager>.Instance.UserChars[p.Value]);
                }
            }
            
            return ret;
        }
    }
    
    /// <summary> HP合計 </summary>
    public int TotalHp {
        get { return totalHp; }
        set { totalHp = value; }
    }
    
    /// <summary> 攻撃力合計 </summary>
    public int TotalAttack {
        get { return totalAttack; }
        set { totalAttack = value; }
    }
    
    /// <summary> 配置コスト合計 </summary>
    public int TotalCost {
        get { return totalCost; }
        set { totalCost = value; }
    }

    /// <summary> HPレーティングスプライト名 </summary>
    public string HpRankSpriteName {
        get { return GuildBattlePartyUI.NumToSpriteName(TotalHp); }
    }
    
    /// <summary> 攻撃レーティングスプライト名 </summary>
    public string AttackRankSpriteName {
        get { return GuildBattlePartyUI.NumToSpriteName(TotalAttack); }
    }

    /// <summary>
    /// リーダーキャラ情報を取得する
    /// </summary>
    public TUserChar GetLeaderChar() {
        // Position 1 is the leader. This throws KeyNotFoundException if the party has no position
        // 1, and returns null if that position is empty.
        return MemberChar[1];
    }

    /// <summary>
    /// メンバー情報を変更する
    /// </summary>
    public void SetChar(int charId, int positionId) {
        // The indexer adds the position if it is missing and overwrites it otherwise; passing -1
        // empties the slot.
        memberCharId[positionId] = charId;
    }

    /// <summary>
    /// 船情報を変更する
    /// </summary>
    public void SetShipId(int shipId) {
        this.shipId = shipId;
    }
    
    public void SetChar(TUserChar tChar, int positionId) {
        memberCharId[positionId] = tChar.CharId;
    }
    
    public void SetAwakeningChar(TUserChar tChar, int positionId) {
        awakeningMemberId[positionId] = tChar.CharId;
    }

    public void SetAwakeningChar(int charId, int positionId) {
        awakeningMemberId[positionId] = charId;
    }

    /// <summary>
    /// 自身のデータを対象にコピーする
    /// (要するに to に ship と member の配置をコピーする)
    /// </summary>
    public void CopyTo(GuildBattlePartyPartyInfo to) {
        // Copying onto a party with the same PartyId, including itself, does nothing. Only the
        // ship and the two placement maps are copied; the name, totals and skill lists stay as
        // they are. Positions found only in the target keep their characters.
        if (this.PartyId == to.PartyId) { return; }

        // メンバー情報コピー
        to.shipId = this.shipId;
        foreach (KeyValuePair<int, int> pair in MemberCharId) {
            to.SetChar(pair.Value, pair.Key);
        }

        // 覚醒用メンバー情報コピー
        foreach (KeyValuePair<int, int> pair in awakeningMemberId) {
            to.SetAwakeningChar(pair.Value, pair.Key);
        }
    }

    /// <summary>
    /// コストが足りているか
    /// </summary>
    public bool IsCostOver(TUserChar tChar, int positionid) {
        // Returns true when putting tChar at positionid would push the stored TotalCost, minus the
        // cost of the character it replaces, above the user's cost limit. For example, a limit of
        // 100, TotalCost 90, a replaced cost of 10 and a new cost of 25 gives 105, which is over,
        // so the result is true.
        int currentCost = BaseSingleton<UserDataManager>.Instance.User.Cost;
        Dictionary<int, TUserChar> members = MemberChar;

        // Reading MemberChar resolves every member, so an unowned character anywhere in the party
        // throws here, not only at positionid.
        int t_deletedcost = ((members.ContainsKey(positionid) && members[positionid] != null) ? MemberChar[positionid].Cost : 0);
        int t_addcost = tChar.Cost;


        if (currentCost < TotalCost - t_deletedcost + t_addcost) { return true; } 
        return false;
    }

    /// <summary>
    /// 覚醒用キャラの配置を文字列化する
    /// </summary>
    public string ToStringAwakeningMemberIds() {
        // Walks positions 1 to Count and writes each id, leaving the field blank for empty or
        // missing positions. For example, {1:10, 2:-1, 3:30} gives "10,,30". Keys outside 1..Count
        // are never read, so {2:5} gives "".
        StringBuilder ret = new StringBuilder();
        int memberMax = AwakeningMemberId.Count;
        for (int memberIndex = 0; memberIndex < memberMax; memberIndex++) {
            int searchPosition = memberIndex + 1;
            int searchId = -1;
            if (AwakeningMemberId.ContainsKey(searchPosition)) {
                searchId = AwakeningMemberId[searchPosition];
            }

            if (searchId != -1) {
                ret.Append(searchId);
            }
            if (memberIndex < memberMax - 1) { ret.Append(','); }
        }
        return ret.ToString();
    }

    /// <summary>
    /// キャラの配置を文字列化する
    /// </summary>
    public string ToStringMemberIds() {
        // Uses the same rule as the awakening version: positions 1 to Count, blank fields for
        // empty slots, and a comma between each field but no trailing comma.
        StringBuilder ret = new StringBuilder();
        int memberMax = MemberCharId.Count;
        for (int memberIndex = 0; memberIndex < memberMax; memberIndex++) {
            int searchPosition = memberIndex + 1;
            int searchId = -1;
            if (MemberCharId.ContainsKey(searchPosition)) {
                searchId = MemberCharId[searchPosition];
            }

            if (searchId != -1) {
                ret.Append(searchId);
            }
            if (memberIndex < memberMax - 1) { ret.Append(','); }
        }
        return ret.ToString();
    }
    
    /// <summary>
    /// パッシブスキルの表示用リストを作成する
    /// </summary>
    public List<GuildBattlePartyPassiveSkillInfo> GetPassiveSkillList(TUserShip ship) {
        // The ship's own GvG skill is listed first and is always active. Each part with a GvG
        // skill is active only if CheckSkillCondition passes for the non-empty members. The passed
        // ship is used here, not ShipData.
        List<GuildBattlePartyPassiveSkillInfo> ret = new List<GuildBattlePartyPassiveSkillInfo>();

        if (ship.MShip.HasGvGSkill) {
            ret.Add(new GuildBattlePartyPassiveSkillInfo(ship.MShip.GvGSkill, GuildBattlePartyPassiveSkillInfo.PassiveSkillType.Ship, true));
        }

        for (int i = 0; i < ship.PartsList.Count; i ++) {
            MParts parts = ship.PartsList[i];
            if (parts.HasGvGSkill) {
                // Empty positions are dropped so that the condition check only sees characters
                // actually placed in the party.
                Dictionary<int, TUserChar> newMemberChar = new Dictionary<int, TUserChar>();
                foreach (KeyValuePair<int, TUserChar> pair in MemberChar) {
                    if (pair.Value == null) { continue; }
                    newMemberChar.Add(pair.Key, pair.Value);
                }
                bool isActive = parts.CheckSkillCondition(newMemberChar); // バトルに連れていった仲間
                ret.Add(new GuildBattlePartyPassiveSkillInfo(parts.GvGSkill, GuildBattlePartyPassiveSkillInfo.PassiveSkillType.Parts, isActive));
            }
        }

        return ret;
    }
}
