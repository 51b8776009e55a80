/*
 * Names the kinds of ship parts and sorts part names into them by matching suffix patterns with
 * regular expressions. Neither method ever returns Body, and names that match nothing give
 * Unknown.
 */
using System.Text.RegularExpressions;

namespace CreateMasterData
{
	public class PartsTypes
	{
		/// <summary>
		/// 造船パーツ種類.
		/// </summary>
		public enum PartsType
		{
			Body,
			Bot,
			Head,
			Side,
			Tail,
			Top,
			Right,
			Dummy,
			Unknown,
		}

		/// <summary>
		/// Gets the type of the parts.
		/// </summary>
		/// <returns>The parts type.</returns>
		/// <param name="fileName">File name.</param>
		public static PartsType GetPartsType(string fileName)
		{
			// Patterns are tried in order and the first hit wins. Each type tag needs exactly two
			// digits at the end, so "X_BOTP01" is Bot but "X_BOTP001" falls through.
			if (Regex.IsMatch(fileName, "_BOTP\\d\\d$"))
			{
				return PartsType.Bot;
			}
			else
			if (Regex.IsMatch(fileName, "_HEADP\\d\\d$"))
			{
				return PartsType.Head;
			}
			else
			if (Regex.IsMatch(fileName, "_SIDEP\\d\\d$"))
			{
				return PartsType.Side;
			}
			else
			if (Regex.IsMatch(fileName, "_TAILP\\d\\d$"))
			{
				return PartsType.Tail;
			}
			else
			if (Regex.IsMatch(fileName, "_TOPP\\d\\d$"))
			{
				return PartsType.Top;
			}
			else
			if (Regex.IsMatch(fileName, "_R$"))
			{
				return PartsType.Right;
			}
			else
			if (Regex.IsMatch(fileName, "_DMY"))
			{
				// Unlike the other tests, the "_DMY" test has no end anchor, so "_DMY" anywhere in
				// the name gives Dummy unless an earlier pattern matched first.
				return PartsType.Dummy;
			}
			else
			{
				return PartsType.Unknown;
			}
		}

		/// <summary>
		/// Gets the type of the unique parts.
		/// </summary>
		/// <returns>The unique parts type.</returns>
		/// <param name="partsName">Parts name.</param>
		public static PartsType GetUniquePartsType(string partsName)
		{
			// Needs exactly four trailing digits right after the tag and no underscore, so
			// "UHEADP0001" is Head; Right and Dummy are never returned here.
			if (Regex.IsMatch(partsName, "UBOTP\\d\\d\\d\\d$"))
			{
				return PartsType.Bot;
			}
			else
			if (Regex.IsMatch(partsName, "UHEADP\\d\\d\\d\\d$"))
			{
				return PartsType.Head;
			}
			else
			if (Regex.IsMatch(partsName, "USIDEP\\d\\d\\d\\d$"))
			{
				return PartsType.Side;
			}
			else
			if (Regex.IsMatch(partsName, "UTAILP\\d\\d\\d\\d$"))
			{
				return PartsType.Tail;
			}
			else
			if (Regex.IsMatch(partsName, "UTOPP\\d\\d\\d\\d$"))
			{
				return PartsType.Top;
			}
			else
			{
				return PartsType.Unknown;
			}
		}
	}
}
