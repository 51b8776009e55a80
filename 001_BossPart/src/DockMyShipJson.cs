/*
 * Converts one owned-ship entry of the dock response into typed fields, along with nested skill,
 * ship-plan and trophy records. Most keys are read only when IsEmpty reports them non-empty, so
 * absent values leave fields at their defaults (null, 0 or false). Numeric values are expected as
 * strings and parsed, while the correction floats and the skill texts go through GetObject. The
 * nested QuestSkillJson and GvGSkillJson classes also serve as base classes for the part-info
 * records in DockShipPartsInfoJson.
 */
using System.Collections.Generic;

public class DockMyShipJson
{
    public List<string> bot;
    public List<string> head;
    public List<string> side;
    public List<string> tail;
    public List<string> top;

    public string body;
    public long nextEXP;
    public long prevEXP;
    public float bonusHPCorrection;
    public int growType;
    public int maxLV;
    public int rarity;

    public string code;
    public string description;
    public bool is_get;
    public string name;
    public string id;
    public float bonusAttackCorrection;
    public QuestSkillJson questSkill;
    public GvGSkillJson gvgSkill;

    public int lv;
    public float hpCorrection;
    public float attackCorrection;
    public long exp;
    public long nextTotalEXP;
    public string message;
    public List<ShipPlanJson> shipPlans;
    public TrophyJson trophy;
    public bool privateOnlyFlag;

    public DockMyShipJson( Dictionary<string, object> json )
    {
    		// Each part-slot list is built only when its key is present, so a missing key leaves
    		// the list null rather than empty. The foreach casts every element to string, so a
    		// non-string element throws InvalidCastException.
    		if( !json.IsEmpty( "bot") )
    		{
        		bot = new List<string>();
    			foreach( string value in (List<object>)json[ "bot" ] ){ bot.Add( value ); }
    		}
    		
    		if( !json.IsEmpty( "head") )
    		{
        		head = new List<string>();
    			foreach( string value in (List<object>)json[ "head" ] ){ head.Add( value ); }
    		}
    		
    		if( !json.IsEmpty( "side") )
    		{
        		side = new List<string>();
    			foreach( string value in (List<object>)json[ "side" ] ){ side.Add( value ); }
    		}
    		
    		if( !json.IsEmpty( "tail") )
    		{
        		tail = new List<string>();
    			foreach( string value in (List<object>)json[ "tail" ] ){ tail.Add( value ); }
    		}

    		if( !json.IsEmpty( "top") )
    		{
        		top = new List<string>();
    			foreach( string value in (List<object>)json[ "top" ] ){ top.Add( value ); }
    		}
    		
    		if( !json.IsEmpty( "body" ) ){ body = (string)json[ "body" ]; }
			
    		// Experience values are parsed from strings as 64-bit integers, so "1200" becomes
    		// 1200, and a non-numeric string throws FormatException.
    		if( !json.IsEmpty( "next_exp" ) ){ nextEXP = long.Parse( (string)json[ "next_exp" ] ); }
    		if( !json.IsEmpty( "prev_exp" ) ){ prevEXP = long.Parse( (string)json[ "prev_exp" ] ); }
    		
    		bonusHPCorrection = json.GetObject<float>("bonus_hp_correction", false);
    		
    		if( !json.IsEmpty( "grow_type" ) ){ growType = int.Parse( (string)json[ "grow_type" ] ); }
    		if( !json.IsEmpty( "max_lv" ) ){ maxLV = int.Parse( (string)json[ "max_lv" ] ); }
    		if( !json.IsEmpty( "rarity" ) ){ rarity = int.Parse( (string)json[ "rarity" ] ); }
    		
    		if( !json.IsEmpty( "code" ) ){ code = (string)json[ "code" ]; }
    		if( !json.IsEmpty( "description" ) ){ description = (string)json[ "description" ]; }
    		// is_get is unboxed directly, so the deserialized value must already be a boolean, not
    		// a string.
    		if( !json.IsEmpty( "is_get" ) ){ is_get = (bool)json[ "is_get" ]; }
    		if( !json.IsEmpty( "name" ) ){ name = (string)json[ "name" ]; }
    		if( !json.IsEmpty( "id" ) ){ id = (string)json[ "id" ]; }
    		
    		bonusAttackCorrection = json.GetObject<float>("bonus_attack_correction", false);
    		
			// Nested skill objects are created only when their key is present, so questSkill and
			// gvgSkill stay null otherwise and callers must check before use.
			if( !json.IsEmpty( "quest_skill" ) ){ questSkill = new QuestSkillJson( (Dictionary<string, object>)json[ "quest_skill" ] ); }
			if( !json.IsEmpty( "gvg_skill" ) ){ gvgSkill = new GvGSkillJson( (Dictionary<string, object>)json[ "gvg_skill" ] ); }

			if( !json.IsEmpty( "lv" ) ){ lv = int.Parse( (string)json[ "lv" ] ); }
			hpCorrection = json.GetObject<float>("hp_correction", false);
			attackCorrection = json.GetObject<float>("attack_correction", false);
			
    		if( !json.IsEmpty( "exp" ) ){ exp = long.Parse( (string)json[ "exp" ] ); }
    		if( !json.IsEmpty( "next_total_exp" ) ){ nextTotalEXP = long.Parse( (string)json[ "next_total_exp" ] ); }
    		if( !json.IsEmpty( "message" ) ){ message = (string)json[ "message" ]; }
    		
			// The flag is true only for the integer 1; any other value, or no key at all, yields
			// false.
			if( json.ContainsKey( "private_only_flag" ) )
			{
				privateOnlyFlag = json.GetObject<int>( "private_only_flag", false ) == 1 ;
			}
			else
			{
				privateOnlyFlag = false;
			}
			
			if( !json.IsEmpty( "ship_plan" ) )
			{
        		shipPlans = new List<ShipPlanJson>();
				// Each plan entry must itself be a dictionary, and the list keeps the response
				// order.
				foreach( object item in (List<object>)json[ "ship_plan" ] )
				{
					ShipPlanJson value = new ShipPlanJson( (Dictionary<string, object>)item );
					shipPlans.Add( value );
				}
			}
			
			if( !json.IsEmpty( "trophy" ) ){ trophy = new TrophyJson( (Dictionary<string, object>)json[ "trophy" ] ); }
    }

	/// <summary>
	/// Reads the skill name and description with GetObject; DockShipPartsInfoJson.QuestSkillJson
	/// reuses it unchanged as its base.
	/// </summary>
	public class QuestSkillJson
	{
		public string name;
		public string description;

		public QuestSkillJson( Dictionary<string, object> json )
		{
			name = json.GetObject<string>( "name", false );
			description = json.GetObject<string>( "description", false );
		}
	}

	public class GvGSkillJson
	{
		public string name;
		public string description;

		public GvGSkillJson( Dictionary<string, object> json )
		{
			name = json.GetObject<string>( "name", false );
			description = json.GetObject<string>( "description", false );
		}
	}

    public class ShipPlanJson
    {
		public int count;
		public string name;
		public int pieceNO;
		public string planID;
		public string id;

		public ShipPlanJson( Dictionary<string, object> json )
		{
			if (!json.IsEmpty("count"))
			{
				object rawCount = json["count"];
				// count may arrive as a string or as a number. "3" is parsed to 3, while a boxed
				// long 3 is unboxed and narrowed to 3. A boxed number of any other type, such as
				// int or double, fails the unbox with InvalidCastException.
				if (rawCount.GetType() == typeof(string))
				{
					count = int.Parse((string)json["count"]);
				}
				else
				{
					count = (int)((long)json["count"]);
				}
			}
    		if( !json.IsEmpty( "name" ) ){ name = (string)json[ "name" ]; }
    		if( !json.IsEmpty( "piece_no" ) ){ pieceNO = int.Parse( (string)json[ "piece_no" ] ); }
    		if( !json.IsEmpty( "plan_id" ) ){ planID = (string)json[ "plan_id" ]; }
    		if( !json.IsEmpty( "id" ) ){ id = (string)json[ "id" ]; }
		}
    }

    /// <summary>
    /// Every trophy field except desc and name is parsed from a string, and tropyID is filled from
    /// the trophy_id key.
    /// </summary>
    public class TrophyJson
    {
		public int invalidFlag;
		public int orderID;
		public string desc;
		public string name;
		public int rank;
		public int tropyID;

		public TrophyJson( Dictionary<string, object> json )
		{
			if( !json.IsEmpty( "invalid_flag" ) ){ invalidFlag = int.Parse( (string)json[ "invalid_flag" ] ); }
			if( !json.IsEmpty( "order_id" ) ){ orderID = int.Parse( (string)json[ "order_id" ] ); }
			if( !json.IsEmpty( "desc" ) ){ desc = (string)json[ "desc" ]; }
			if( !json.IsEmpty( "name" ) ){ name = (string)json[ "name" ]; }
			if( !json.IsEmpty( "rank" ) ){ rank = int.Parse( (string)json[ "rank" ] ); }
			if( !json.IsEmpty( "trophy_id" ) ){ tropyID = int.Parse( (string)json[ "trophy_id" ] ); }
    	}
    }
}
