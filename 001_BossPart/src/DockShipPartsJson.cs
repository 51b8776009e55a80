/*
 * Reads the five part-slot lists of the dock response's parts entry into string lists. A slot
 * whose key IsEmpty reports as empty stays null, not an empty list. Every list element must be a
 * string, or the cast in the loop throws.
 */
using System.Collections.Generic;

public class DockShipPartsJson
{
    public List<string> bot;
    public List<string> head;
    public List<string> side;
    public List<string> tail;
    public List<string> top;

    public DockShipPartsJson( Dictionary<string, object> json )
    {
        	// Logs on every construction, without the IsDebug check that DockJson applies to its
        	// own logging.
        	DebugUtils.Log("DockShipPartsJson");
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
    }
}
