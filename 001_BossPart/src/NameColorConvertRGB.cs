/*
 * Replaces color words in a string with six-digit hex RGB codes and leaves all other text
 * unchanged.
 */
using System;

public static class NameColorConvertRGB {
	//===============================
	//	設定されている文字列をRGB値に置き換える
	//===============================
	public static string ChangeNameColorRGB(string colorString)
	{
		// Each word is replaced everywhere it appears, checked in this fixed order, so
		// "[red]Name[white]" becomes "[FF0000]Name[FFFFFF]". Matching is case-sensitive, so "Red"
		// is left as it is. The IndexOf checks only skip Replace calls that would change nothing.
		if (colorString.IndexOf("white") >= 0)
		{
			colorString = colorString.Replace("white", "FFFFFF");
		}
		if (colorString.IndexOf("gray") >= 0)
		{
			colorString = colorString.Replace("gray", "A9A9A9");
		}
		if (colorString.IndexOf("red") >= 0)
		{
			colorString = colorString.Replace("red", "FF0000");
		}
		if (colorString.IndexOf("blue") >= 0)
		{
			colorString = colorString.Replace("blue", "2090FF");
		}
		if (colorString.IndexOf("green") >= 0)
		{
			colorString = colorString.Replace("green", "90FF90");
		}
		if (colorString.IndexOf("pink") >= 0)
		{
			colorString = colorString.Replace("pink", "FF69B4");
		}
		if (colorString.IndexOf("yellow") >= 0)
		{
			colorString = colorString.Replace("yellow", "FFFF00");
		}
		if (colorString.IndexOf("aqua") >= 0)
		{
			colorString = colorString.Replace("aqua", "00FFFF");
		}
		if (colorString.IndexOf("olive") >= 0)
		{
			colorString = colorString.Replace("olive", "99FF33");
		}
		return colorString;
	}
}
