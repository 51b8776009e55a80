/*
 * Reads one server response dictionary into state: status, url, ap, a list of AirSpaceData entries
 * built from the "list" array, six integer flags and an icon image name. SetData fills them. Each
 * top-level key except "list" is optional. When such a key is absent, its property keeps its
 * previous value, which is 0 or null on a new instance. IsDicErrorCheck decides whether a key
 * holds usable nested data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class AirSpaceModel
{
    /// <summary>
    /// SetData appends entries and never clears this list. Calling SetData twice on one instance
    /// keeps the first call's entries followed by the second call's.
    /// </summary>
    public List<AirSpaceData> AirSpaceList = new List<AirSpaceData>();

    public int status { get; private set; }

    public string url { get; private set; }

    public int ap { get; private set; }
	
	public class AirSpaceData
	{
		public int Id { get; set; }
		public int Is_Cleared { get; set; }
		public int Total_Mission_Count {get; set;}
	}
	
	public int isVisit          { get; set; }
	public int isDailyQuest     { get; set; }
	public int isSpecialQuest   { get; set; }
	public int isFirstView      { get; set; }
	public int isEventQuest     { get; set; }
	public int isCollaboQuest   { get; set; }
    public string iconImage	 	{ get; set; }
	
	public void SetData ( Dictionary<string, object> data )
	{
		if ( data.ContainsKey( "status" ) )
		{
			status = DictionaryExtension.GetObject< int >( data, "status" );
		}

		if ( data.ContainsKey( "url" ) )
		{
			url = DictionaryExtension.GetObject< string >( data, "url" );
		}

		if ( data.ContainsKey( "ap" ) )
		{
			ap = DictionaryExtension.GetObject< int >( data, "ap" );
		}
		
		// Unlike the other keys, "list" is read without a ContainsKey check. Each element is
		// expected to be a string-keyed dictionary whose "id", "is_cleared" and
		// "total_mission_count" become one AirSpaceData, in array order.
		var infoList = DictionaryExtension.GetObject< List<object> >( data, "list" );
		for ( int i = 0; i < infoList.Count; i++ )
		{
			AirSpaceData model = new AirSpaceData();
			Dictionary<string, object> airspaceData = new Dictionary<string, object>();
			airspaceData = infoList[ i ] as Dictionary<string, object>;
			model.Id = DictionaryExtension.GetObject< int >( airspaceData, "id" );
			model.Is_Cleared = DictionaryExtension.GetObject< int >( airspaceData, "is_cleared" );
			model.Total_Mission_Count = DictionaryExtension.GetObject< int >( airspaceData, "total_mission_count" );
			AirSpaceList.Add( model );
		}
		
		if ( data.ContainsKey( "isVisit" ) )
		{
			isVisit = DictionaryExtension.GetObject< int >( data, "isVisit" );
		}

		if ( data.ContainsKey( "isDailyQuest" ) )
		{
			isDailyQuest = DictionaryExtension.GetObject< int >( data, "isDailyQuest" );
		}
		if ( data.ContainsKey( "isSpecialQuest" ) )
		{
			isSpecialQuest = DictionaryExtension.GetObject< int >( data, "isSpecialQuest" );
		}
		if ( data.ContainsKey( "isFirstView" ) )
		{
			isFirstView = DictionaryExtension.GetObject< int >( data, "isFirstView" );
		}
		if ( data.ContainsKey( "isEventQuest" ) )
		{
			isEventQuest = DictionaryExtension.GetObject< int >( data, "isEventQuest" );
		}
		if ( data.ContainsKey( "isCollaboQuest" ) )
		{
			isCollaboQuest = DictionaryExtension.GetObject< int >( data, "isCollaboQuest" );
		}
		if ( data.ContainsKey( "icon_img" ) )
		{
			iconImage = DictionaryExtension.GetObject< string >( data, "icon_img" );
		}
	}
		
	/// <summary>
	/// Returns false for a nested dictionary (its ToString is the type name, which contains "Dic")
	/// or a non-empty List&lt;object&gt;. Returns true when the key is missing or its value is null
	/// or an empty list. For example, an empty array under the key yields true, and any dictionary
	/// yields false.
	/// </summary>
	private bool IsDicErrorCheck( Dictionary<string, object> dic, string key )
	{
		if ( !dic.ContainsKey( key ) )
		{
			return true;
		}
		
		object objvalue = DictionaryExtension.GetObject< object >( dic, key );
		if ( objvalue == null )
		{
			return true;
		}
		string strValue = objvalue.ToString();
		if ( strValue != null && strValue.Contains( "Dic" ) )
		{
			return false;
		}
		
		List<object> listvalue = (List<object>)objvalue;
		if ( listvalue != null && listvalue.Count > 0 )
		{
			return false;
		}
		return true;
	}	
}
