/*
 * Reads one part-info entry from the dock response, stored in DockJson under its parts_info key.
 * Every field goes through GetObject with false as its second argument. The skill records and the
 * condition list are built only when GetObject returns a non-null value, so otherwise they stay
 * null.
 */
using System.Collections.Generic;
public class DockShipPartsInfoJson
{
    public int rest;
    public int count;
    public string mPartsID;
    public string code;
    public string name;
    public string privateShipID;
    public int rarity;
    public QuestSkillJson questSkill;
    public GvGSkillJson gvgSkill;
    public List<string> condition;
    public int place;
    public int place_sub;

    public DockShipPartsInfoJson( Dictionary<string, object> json )
    {
        rest = json.GetObject<int>("rest", false);
        count = json.GetObject<int>("count", false);
        
        mPartsID = json.GetObject<string>("m_parts_id", false);
        code = json.GetObject<string>("code", false);
        name = json.GetObject<string>("name", false);
        privateShipID = json.GetObject<string>("private_ship_id", false);
        rarity = json.GetObject<int>("rarity", false);
        
        place = json.GetObject<int>("place", false);
        place_sub = json.GetObject<int>("place_sub", false);
        
        Dictionary<string, object> quest_skillOrNull = json.GetObject<Dictionary<string, object>>("quest_skill", false);
		if( quest_skillOrNull != null )
		{
			questSkill = new QuestSkillJson( quest_skillOrNull );
		}
        
        Dictionary<string, object> gvg_skillOrNull = json.GetObject<Dictionary<string, object>>("gvg_skill", false);
		if( gvg_skillOrNull != null )
		{
			gvgSkill = new GvGSkillJson( gvg_skillOrNull );
		}
		
		List<object> conditionOrNull = json.GetObject<List<object>>("condition", false);
		if( conditionOrNull != null )
		{
			condition = new List<string>();
			
			// Each condition element is cast to string, so a non-string entry throws
			// InvalidCastException; the copy keeps the response order.
			foreach( string value in conditionOrNull )
			{
				condition.Add( value );
			}
		}
    }

	/// <summary>
	/// These subclasses add no members; they give the part records their own nested type names
	/// while reusing the owned-ship skill parsing.
	/// </summary>
	public class QuestSkillJson : DockMyShipJson.QuestSkillJson
	{
		public QuestSkillJson( Dictionary<string, object> json ) : base( json ) {}
	}

	public class GvGSkillJson : DockMyShipJson.GvGSkillJson
	{
		public GvGSkillJson( Dictionary<string, object> json ) : base( json ) {}
	}
}
