/*
 * TUserGvgInfo holds the guild-battle periods as two parallel lists of start and end times.
 * SetGuildBattleTimeData replaces both lists each time it is called, and it adds a pair only when
 * both of its times parse, so index i in one list always matches index i in the other.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CommonLogic;

/// <summary>
/// ユーザーギルド戦期間情報
/// </summary>
public class TUserGvgInfo
{
	public List<DateTime> entryTime { get; private set; }
	public List<DateTime> endTime { get; private set; }

	public void SetGuildBattleTimeData(List<object> data)
	{
		entryTime = new List<DateTime>();
		endTime = new List<DateTime>();
		for ( int cnt = 0 ; cnt < data.Count ; ++cnt )
		{
			// Each element must be a string-keyed dictionary, or the cast throws.
			Dictionary<string, object> period = (Dictionary<string, object>)data[ cnt ];
			// Periods without from_time are skipped; to_time is not checked for presence, only for
			// whether it parses.
			if ( period.ContainsKey( "from_time" ) )
			{
				string fromText = DictionaryExtension.GetObject<string>( period, "from_time" );
				string toText = DictionaryExtension.GetObject<string>( period, "to_time" );
				DateTime fromTime;
				if ( !DateTime.TryParse( fromText, out fromTime ) )
				{
					continue;
				}
				DateTime toTime;
				if ( !DateTime.TryParse( toText, out toTime ) )
				{
					continue;
				}
				entryTime.Add( fromTime );
				endTime.Add( toTime );
			}
		}
	}

	public TUserGvgInfo()
	{
		entryTime = new List<DateTime>();
		endTime = new List<DateTime>();
	}
}
