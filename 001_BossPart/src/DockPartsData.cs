/*
 * Holds one ship part for the dock screen, copied from a parsed part-info record together with
 * where it sits on the ship. The slot is given as a location and an index. The one-argument
 * constructor marks a part that is not placed with NONE and -1. Clone gives each copy its own
 * skill-condition list, while the remaining fields are copied member by member.
 */
using System;
using System.Collections.Generic;

public class DockPartsData : System.ICloneable
{
    public enum PartsLocation
    {
        HEAD,
        TOP,
        BOT,
        TAIL,
        SIDE,

        NONE,
    }

    public PartsLocation location;
    public int index;

    public string id;
    public string dbCode;
    public string name;
    public string privateShipID;
    public int rarity;
    public int count;
    public int rest;
    public int place;
    public int place_sub;

    public MissionSkillData missionSkill;
    public GvGSkillData gvgSkill;
    public List<string> skillCondition;

    public DockPartsData(DockShipPartsInfoJson shipPartsInfoJson) : this(PartsLocation.NONE, -1, shipPartsInfoJson) {}

    public DockPartsData(PartsLocation location, int index, DockShipPartsInfoJson shipPartsInfoJson)
    {
        this.location = location;
        this.index = index;

        // A null record leaves every copied field at its default, so the object carries only its
        // location and index.
        if (shipPartsInfoJson != null)
        {
            // id takes the record's code, and dbCode takes its m_parts_id value.
            this.id = shipPartsInfoJson.code;
            this.dbCode = shipPartsInfoJson.mPartsID;
            this.name = shipPartsInfoJson.name;
            this.privateShipID = shipPartsInfoJson.privateShipID;
            this.rarity = shipPartsInfoJson.rarity;
            this.count = shipPartsInfoJson.count;
            this.rest = shipPartsInfoJson.rest;
            this.place = shipPartsInfoJson.place;
            this.place_sub = shipPartsInfoJson.place_sub;

            if (shipPartsInfoJson.questSkill != null)
            {
            	this.missionSkill = new MissionSkillData(shipPartsInfoJson.questSkill);
            }
            if (shipPartsInfoJson.gvgSkill != null)
            {
            	this.gvgSkill = new GvGSkillData(shipPartsInfoJson.gvgSkill);
            }
            if (null != shipPartsInfoJson.condition)
            {
            	this.skillCondition = new List<string>();
                foreach (var condition in shipPartsInfoJson.condition)
                {
                    this.skillCondition.Add(condition);
                }
            }
        }
    }

    object ICloneable.Clone()
    {
        return Clone();
    }

    public DockPartsData Clone()
    {
        // MemberwiseClone shares reference fields, so missionSkill and gvgSkill still point at the
        // same objects as the original. Only skillCondition is replaced below, so a copy's list
        // can change without touching the source.
        DockPartsData clone = (DockPartsData)MemberwiseClone();
        if (null != skillCondition)
        {
        	clone.skillCondition = new List<string>();
            foreach (var condition in skillCondition)
            {
            	clone.skillCondition.Add(condition);
            }
        }

        return clone;
    }

    public class MissionSkillData : DockShipData.MissionSkillData
    {
        public MissionSkillData(DockShipPartsInfoJson.QuestSkillJson json) : base(json) {}
    }

    public class GvGSkillData : DockShipData.GvGSkillData
    {
        public GvGSkillData(DockShipPartsInfoJson.GvGSkillJson json) : base(json) {}
    }
}
