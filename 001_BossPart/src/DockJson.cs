/*
 * Parses one serialized dock response into typed parts: a parts-info table under the response's
 * own keys, the parts lists, a table of owned ships and the set ship's ID. The constructor reads
 * the root keys in a fixed order. When a tutorial_type key is present, it writes the parsed value
 * into the shared GameWork dock work, so building this object changes state beyond its own fields.
 */
using System.Collections.Generic;

public class DockJson
{
    public Dictionary<string, DockShipPartsInfoJson> shipPartsInfoJsonDict;
    public DockShipPartsJson shipPartsJson;
    public Dictionary<string, DockMyShipJson> myShipJsonDict;
    public string setShipID;

    public DockJson( string json )
    {
        // The root must deserialize to a string-keyed dictionary. parts_info, parts, my_ship and
        // set_ship are read with the indexer, so a missing one throws KeyNotFoundException.
        Dictionary<string, object> rootJson = (Dictionary<string, object>)DataSerializer.Deserialize( json );
        
        if( DebugUtils.IsDebug )
        DebugUtils.Log( "DockJson(json)" );
        
        //partsInfo
        if( DebugUtils.IsDebug )
        DebugUtils.Log( "shipPartsInfoJsonDict" );
        
        shipPartsInfoJsonDict = new Dictionary<string, DockShipPartsInfoJson>();
        Dictionary<string, object> rootPartsInfoJson = (Dictionary<string, object>)rootJson[ "parts_info" ];
        foreach( KeyValuePair<string, object> keyValue in rootPartsInfoJson )
        {
            DockShipPartsInfoJson value = new DockShipPartsInfoJson( (Dictionary<string, object>)keyValue.Value );
            shipPartsInfoJsonDict.Add( keyValue.Key, value );
        }
        
        // set shipParts
        if( DebugUtils.IsDebug )
        DebugUtils.Log( "shipPartsJson" );
        shipPartsJson = new DockShipPartsJson( (Dictionary<string, object>)rootJson[ "parts" ] );
        
        // set myShip
        if( DebugUtils.IsDebug )
        DebugUtils.Log( "myShipJsonDict" );
        
        myShipJsonDict = new Dictionary<string, DockMyShipJson>();
        if( DebugUtils.IsDebug )
        DebugUtils.Log( "my_ship : " + DataSerializer.Serialize((Dictionary<string, object>)rootJson["my_ship"]) );
        foreach( KeyValuePair<string, object> keyValue in (Dictionary<string, object>)rootJson["my_ship"] )
        {
        	DockMyShipJson value = new DockMyShipJson( (Dictionary<string, object>)keyValue.Value );
    		myShipJsonDict.Add( keyValue.Key, value );
        }

        if( DebugUtils.IsDebug )
        DebugUtils.Log( "setShipID" );

        setShipID = (string)rootJson[ "set_ship" ];
        
        if( rootJson.ContainsKey("tutorial_type") )
        {
            string setShipTutorialID = (string)rootJson[ "tutorial_type" ];
            DockWork dockWork = BaseSingleton<GameWork>.Instance.dock_work;
            // The value arrives as a string such as "2", is parsed to 2 and cast to the enum; a
            // non-numeric string throws FormatException before dock_work is touched.
            dockWork.tutorial_type = (DockWork.TUTORIAL_TYPE)(int.Parse(setShipTutorialID));
            if( DebugUtils.IsDebug )
                DebugUtils.Log(string.Format("game work = {0} tutorial_type = {1}",dockWork,dockWork.tutorial_type));
        }
    }
}
