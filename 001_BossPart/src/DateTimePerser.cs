/*
 * Converts between DateTime and "yyyy-MM-dd HH:mm:ss" text. Any value starting with the all-zero
 * date "0000-00-00" maps to DateTime.MinValue, because DateTime.Parse cannot read it.
 */
using UnityEngine;
using System;

/// <summary>
/// DateTimeとstringを変換する添付クラス
/// </summary>
public class DateTimePerser
{
	public static DateTime StringToDateTime(string value)
	{
		//ゼロ日付
		if(value.StartsWith("0000-00-00"))
		{
			return DateTime.MinValue;
		}
		
		// DateTime.Parse follows the current culture and throws FormatException on text it cannot
		// read.
		return DateTime.Parse(value);
	}
	
	public static string DateTimeToString(DateTime value)
	{
		return value.ToString("yyyy-MM-dd HH:mm:ss");
	}
}
