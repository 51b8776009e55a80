/*
 * Turns a server response dictionary into a party-selection model holding top-level flags plus a
 * list of parties, each with an optional ship, stat totals and a fixed five-slot character lineup.
 * SetData is the only code that fills the model: it reads each party entry in order and pads the
 * lineup so that slot positions line up with one-based "pos" values. Optional top-level keys keep
 * their previous values when absent, so reusing an instance across calls can mix old and new data.
 */
using System;
using System.Collections.Generic;

public class PartyListModel
{
    public int status {get;set;}
    public string url {get;set;}
    public int Space_Id{get;set;}
    public int Mission_Id{get;set;}
    public int Stage_Id{get;set;}
    public int User_Boss_Id{get;set;}
    public int CanTakeOff{get;set;}
    /// <summary>
    /// Stays null until SetData runs, and is replaced with a new list on each call.
    /// </summary>
    public List<PartyData> PartyDataList;

    public class ShipData
    {
        public int Party_Id{get;set;}
        public int Ship_Id{get;set;}
        public int Max_Lv{get;set;}
        public int Lv{get;set;}
    }

    public class CharData
    {
        /// <summary>
        /// Holds "empty" for a slot that no character fills.
        /// </summary>
        public string Char_Id{get;set;}
        public int Pos{get;set;}
        public int MaxLv{get;set;}
        public int NowLv{get;set;}
    }

    public class PartyData
    {
        public ShipData ShipDataDetail;
        public List<CharData> CharDataList;
        public int Total_Hp{get;set;}
        public int Attack_Flame{get;set;}
        public int Attack_Wind{get;set;}
        public int Attack_Aqua{get;set;}
        public int Can_Start{get;set;}
    }

    /// <summary>
    /// Rebuilds PartyDataList from "partyList" and copies the scalar fields that are present;
    /// nested values come from the GetObject extension.
    /// </summary>
    public void SetData(Dictionary<string, object> data)
	{
        // Only these guarded keys are optional; the unguarded reads below expect their keys to
        // exist.
        if(data.ContainsKey("status"))
        {
            status = data.GetObject<int>("status");
        }
        if(data.ContainsKey("url"))
        {
            url = data.GetObject<string>("url");
        }

        //partyList
        PartyDataList = new List<PartyData>();
        // Read without a ContainsKey check, unlike the scalar fields around it.
        List<object> PartyListDetail = data.GetObject<List<object>>("partyList");

        for (int i = 0; i < PartyListDetail.Count; i++)
        {
            PartyData partyData = new PartyData();

            Dictionary<string, object> partyListIndex = new Dictionary<string, object>();
            partyListIndex = PartyListDetail[i] as Dictionary<string, object>;

            // When a party has no "ship" key, ShipDataDetail stays null, so readers must check it.
            if(partyListIndex.ContainsKey("ship"))
            {
                ShipData shipDataDetail = new ShipData();
                Dictionary<string, object> ship = partyListIndex.GetObject<Dictionary<string, object>>("ship");

                shipDataDetail.Party_Id = ship.GetObject<int>("party_id");
                shipDataDetail.Ship_Id = ship.GetObject<int>("ship_id");
                shipDataDetail.Max_Lv = ship.GetObject<int>("max_lv");
                shipDataDetail.Lv = ship.GetObject<int>("lv");

                partyData.ShipDataDetail = new ShipData();
                partyData.ShipDataDetail = shipDataDetail;
            }

            partyData.Total_Hp = partyListIndex.GetObject<int>("total_hp");
            partyData.Attack_Flame = partyListIndex.GetObject<int>("attack_flame");
            partyData.Attack_Wind = partyListIndex.GetObject<int>("attack_wind");
            partyData.Attack_Aqua = partyListIndex.GetObject<int>("attack_aqua");
            partyData.Can_Start = partyListIndex.GetObject<int>("can_start");

            // Always receives exactly five entries, one per slot, whatever the length of "chars".
            partyData.CharDataList = new List<CharData>();
            List<object> charList = partyListIndex.GetObject<List<object>>("chars");

            // j walks "chars" and only advances on a match, so entries must be sorted by ascending
            // pos. Example: entries with pos 2 and 4 give slot 0 empty, slot 1 filled, slot 2
            // empty, slot 3 filled, slot 4 empty. Entries with a repeated pos, or a pos above 5,
            // are never matched.
            int j = 0;
            for (int posIndex = 0; posIndex < 5; posIndex++)
            {
                CharData charData = new CharData();

                Dictionary<string, object> charPosIndex = new Dictionary<string, object>();

                charData.Char_Id = "empty";
                charData.MaxLv = 0;
                charData.NowLv = 0;

                if(j < charList.Count)
                {
                    charPosIndex = charList[j] as Dictionary<string, object>;
                    // Set before the match test, so an empty slot carries the pos of the next
                    // unmatched entry, or 0 once the list is used up.
                    charData.Pos = charPosIndex.GetObject<int>("pos");

                    // pos is one-based while posIndex is zero-based.
                    if(posIndex == charData.Pos - 1)
                    {
                        charData.Char_Id = charPosIndex.GetObject<string>("char_id");

                        // max_lv and lv are optional per character and stay 0 when missing.
                        if(charPosIndex.ContainsKey("max_lv"))
                        {
                            charData.MaxLv = charPosIndex.GetObject<int>("max_lv");
                        }

                        if(charPosIndex.ContainsKey("lv"))
                        {
                            charData.NowLv = charPosIndex.GetObject<int>("lv");
                        }

                        j++;
                    }
                }
                partyData.CharDataList.Add(charData);
            }
            PartyDataList.Add(partyData);
        }

        if(data.ContainsKey("space_id"))
        {
            Space_Id = data.GetObject<int>("space_id");
        }
        if(data.ContainsKey("mission_id"))
        {
            Mission_Id = data.GetObject<int>("mission_id");
        }
        if(data.ContainsKey("stage_id"))
        {
            Stage_Id = data.GetObject<int>("stage_id");
        }
        if(data.ContainsKey("user_boss_id"))
        {
            User_Boss_Id = data.GetObject<int>("user_boss_id");
        }
        if(data.ContainsKey("canTakeOff"))
        {
            CanTakeOff = data.GetObject<int>("canTakeOff");
        }
    }
}
