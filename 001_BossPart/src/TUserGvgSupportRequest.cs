/*
 * TUserGvgSupportRequest keeps two lists of integers: entry ids from match data and support flags
 * from support data. isSupport uses an entry id as a position in the flag list. Both setters
 * append, so Init must be called first to clear the earlier contents.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 周囲が使用する挑戦者ユーザー変数群
/// </summary>
public class TUserGvgSupportRequest
{
	List<int> entryList = new List<int>();
	List<int> supportList = new List<int>();

	public TUserGvgSupportRequest()
	{

	}

	public void Init()
	{
		entryList.Clear();
		supportList.Clear();
	}

	public void SetSupportData(List<object> supportData)
	{
		foreach ( var data in supportData )
		{
			int tempResult = 0;
			string tempStr = data.ToString();
			// A value that fails to parse is added as 0, so the list keeps one element per input
			// item and the positions stay aligned.
			int.TryParse(tempStr, out tempResult);
			supportList.Add( tempResult );
		}
	}

	public void SetMatchData(List<object> matchData)
	{
		for (var cnt = 0; cnt < matchData.Count; ++cnt )
		{
			var dic = (Dictionary<string, object>)matchData[cnt];
			if ( !dic.ContainsKey( "entry_id" ) )
			{
				continue;
			}
			var tempC = CommonLogic.DictionaryExtension.GetObject<int>(dic, "entry_id");	//ユーザーID
			if ( tempC == 0 )
			{
				//データ自体は入ってくるが0は無効
				continue;
			}
			entryList.Add( tempC );
		}
	}

	/// <summary>
	/// Takes the entry id at index and reads the flag stored at that position in supportList; it is
	/// true only for a flag of 1. With entryList [2] and supportList [0, 0, 1], index 0 gives true.
	/// An index or id that is out of range gives false.
	/// </summary>
	public bool isSupport( int index )
	{
		if ( entryList.Count <= index )
		{
			return false;
		}
		if ( supportList.Count <= entryList[ index ] )
		{
			return false;
		}
		return ( supportList[ entryList[ index ] ] == 1 );
	}
}
