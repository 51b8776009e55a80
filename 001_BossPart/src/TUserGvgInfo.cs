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

	/// <summary>
	/// Rebuilds both lists. Entries without from_time, or with either time unparsable, are skipped,
	/// so entryTime[i] and endTime[i] always form a pair.
	/// </summary>
	public void SetGuildBattleTimeData(List<object> data)
	{
		entryTime = new List<DateTime>();
		endTime = new List<DateTime>();
		for ( int cnt = 0 ; cnt < data.Count ; ++cnt )
		{
			Dictionary<string, object> temp = (Dictionary<string, object>)data[ cnt ];
			if ( temp.ContainsKey( "from_time" ) )
			{
				string tempE = DictionaryExtension.GetObject<string>( temp, "from_time" );
				string tempF = DictionaryExtension.GetObject<string>( temp, "to_time" );
				DateTime tE;
				if ( !DateTime.TryParse( tempE, out tE ) )
				{
					continue;
				}
				DateTime tF;
				if ( !DateTime.TryParse( tempF, out tF ) )
				{
					continue;
				}
				entryTime.Add( tE );
				endTime.Add( tF );
			}
		}
	}

	public TUserGvgInfo()
	{
		entryTime = new List<DateTime>();
		endTime = new List<DateTime>();
	}
}
