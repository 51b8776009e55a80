/*
 * Collects part metadata for ships, split into six lists by part type, and turns it into text.
 * Callers fill the lists through AddBody, AddPartsIDs (with a caller-given path prefix) or
 * AddUniquePartsIDs (with a path built under Application.dataPath). They then read the lists back
 * with GetBodyName, the ToString overloads or WriteToFile. Each PartsMetaData is built from a path
 * and an ID; lists keep insertion order and accept duplicates.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace CreateMasterData
{
	/// <summary>
	/// 造船Data.
	/// </summary>
	public class PartsData
	{
		/// <summary>
		/// All six lists start empty, so the add, search and string methods can run before anything
		/// is added; the public setters can still replace a list afterwards, including with null.
		/// </summary>
		public PartsData()
		{
			Bodys = new List<PartsMetaData>();
			Bots = new List<PartsMetaData>();
			Heads = new List<PartsMetaData>();
			Sides = new List<PartsMetaData>();
			Tails = new List<PartsMetaData>();
			Tops = new List<PartsMetaData>();
		}

		public List<PartsMetaData> Bodys { get; set; }

		public List<PartsMetaData> Bots { get; set; }

		public List<PartsMetaData> Heads { get; set; }

		public List<PartsMetaData> Sides { get; set; }

		public List<PartsMetaData> Tails { get; set; }

		public List<PartsMetaData> Tops { get; set; }

		/// <summary>
		/// Gets the name of the body.
		/// </summary>
		/// <returns>The body name.</returns>
		/// <param name="bodyID">Body I.</param>
		public string GetBodyName(string bodyID)
		{
			// Linear search by exact, case-sensitive ID; the first matching entry wins when IDs
			// repeat, and null comes back when none match or Bodys is empty.
			foreach (var b in Bodys)
			{
				if (b.ID == bodyID)
				{
					return b.Name;
				}
			}
			return null;
		}

		/// <summary>
		/// Inits the body name.
		/// </summary>
		/// <param name="pathPrefix">Path prefix.</param>
		/// <param name="bodyID">Body I.</param>
		public void AddBody(string pathPrefix, string bodyID)
		{
			// The ID is not checked against Bodys, so adding the same body twice leaves two
			// entries.
			var partsData = new PartsMetaData(pathPrefix, bodyID);
			Bodys.Add(partsData);
		}

		/// <summary>
		/// Adds the parts I ds.
		/// </summary>
		/// <param name="pathPrefix">Path prefix.</param>
		/// <param name="partsType">Parts type.</param>
		/// <param name="newPartsIDs">New parts I ds.</param>
		public void AddPartsIDs(string pathPrefix, PartsTypes.PartsType partsType, List<string> newPartsIDs)
		{
			// Every entry from one call shares the same pathPrefix. Body has no case here and goes
			// to the default branch, which only logs; bodies are added through AddBody.
			switch (partsType)
			{
				case PartsTypes.PartsType.Bot:
				foreach (var partsID in newPartsIDs)
				{
					var partsData = new PartsMetaData(pathPrefix, partsID);
					Bots.Add(partsData);
				}
				break;

				case PartsTypes.PartsType.Head:
				foreach (var partsID in newPartsIDs)
				{
					var partsData = new PartsMetaData(pathPrefix, partsID);
					Heads.Add(partsData);
				}
				break;

				case PartsTypes.PartsType.Side:
				foreach (var partsID in newPartsIDs)
				{
					var partsData = new PartsMetaData(pathPrefix, partsID);
					Sides.Add(partsData);
				}
				break;

				case PartsTypes.PartsType.Tail:
				foreach (var partsID in newPartsIDs)
				{
					var partsData = new PartsMetaData(pathPrefix, partsID);
					Tails.Add(partsData);
				}
				break;

				case PartsTypes.PartsType.Top:
				foreach (var partsID in newPartsIDs)
				{
					var partsData = new PartsMetaData(pathPrefix, partsID);
					Tops.Add(partsData);
				}
				break;

				// Right, Dummy and Unknown also land here, add nothing and leave all lists
				// unchanged.
				default:
				Debug.LogError("Unknown PartsType:%d" + partsType);
				break;
			}
		}

		/// <summary>
		/// Adds the unique parts I ds.
		/// </summary>
		/// <param name="partsType">Parts type.</param>
		/// <param name="newPartsIDs">New parts I ds.</param>
		public void AddUniquePartsIDs(PartsTypes.PartsType partsType, List<string> newPartsIDs)
		{
			// Each ID gets its own path, made of the type folder plus the ID under this prefix;
			// for example, Head with ID "A1" gives dataPath + "/Resources/Parts/Head/A1".
			string pathPrefix = Application.dataPath + "/Resources/Parts";

			switch (partsType)
			{
				case PartsTypes.PartsType.Bot:
				foreach (var partsID in newPartsIDs)
				{
					var partsData = new PartsMetaData(pathPrefix + "/Bot/" + partsID, partsID);
					Bots.Add(partsData);
				}
				break;

				case PartsTypes.PartsType.Head:
				foreach (var partsID in newPartsIDs)
				{
					var partsData = new PartsMetaData(pathPrefix + "/Head/" + partsID, partsID);
					Heads.Add(partsData);
				}
				break;

				case PartsTypes.PartsType.Side:
				foreach (var partsID in newPartsIDs)
				{
					var partsData = new PartsMetaData(pathPrefix + "/Side/" + partsID, partsID);
					Sides.Add(partsData);
				}
				break;

				case PartsTypes.PartsType.Tail:
				foreach (var partsID in newPartsIDs)
				{
					var partsData = new PartsMetaData(pathPrefix + "/Tail/" + partsID, partsID);
					Tails.Add(partsData);
				}
				break;

				case PartsTypes.PartsType.Top:
				foreach (var partsID in newPartsIDs)
				{
					var partsData = new PartsMetaData(pathPrefix + "/Top/" + partsID, partsID);
					Tops.Add(partsData);
				}
				break;

				// As in AddPartsIDs, Body and the non-part types are only logged and nothing is
				// added.
				default:
				Debug.LogError("Unknown PartsType:%d" + partsType);
				break;
			}
		}

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="partsType">Parts type.</param>
		public string ToString(PartsTypes.PartsType partsType)
		{
			// Collects one string per entry of the chosen list, in list order.
			List<string> strList = new List<string>();

			switch (partsType)
			{
				case PartsTypes.PartsType.Body:
				foreach (var s in Bodys)
				{
					strList.Add(s.ToString());
				}
				break;

				case PartsTypes.PartsType.Bot:
				foreach (var s in Bots)
				{
					strList.Add(s.ToString());
				}
				break;

				case PartsTypes.PartsType.Head:
				foreach (var s in Heads)
				{
					strList.Add(s.ToString());
				}
				break;

				case PartsTypes.PartsType.Side:
				foreach (var s in Sides)
				{
					strList.Add(s.ToString());
				}
				break;

				case PartsTypes.PartsType.Tail:
				foreach (var s in Tails)
				{
					strList.Add(s.ToString());
				}
				break;

				case PartsTypes.PartsType.Top:
				foreach (var s in Tops)
				{
					strList.Add(s.ToString());
				}
				break;

				// Types with no list return null instead of an empty string.
				default:
				Debug.LogError("Unknown PartsType:%d" + partsType);
				return null;
			}

			// Entries are separated by "/": two entries give "a/b", one gives just "a", and an
			// empty list gives "".
			return string.Join("/", strList.ToArray());
		}

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns>The string.</returns>
		public new string ToString()
		{
			// Concatenates the six per-type strings in a fixed order; because the keyword new
			// hides object.ToString, this form runs only when called through a PartsData-typed
			// reference.
			return ("Body:[" + ToString(PartsTypes.PartsType.Body)
			        + "], Bot:[" + ToString(PartsTypes.PartsType.Bot)
			        + "], Head:[" + ToString(PartsTypes.PartsType.Head)
			        + "], Side:[" + ToString(PartsTypes.PartsType.Side)
			        + "], Tail:[" + ToString(PartsTypes.PartsType.Tail)
			        + "], Top:[" + ToString(PartsTypes.PartsType.Top) + "]");
		}

		/// <summary>
		/// Writes to file.
		/// </summary>
		/// <param name="filePath">File path.</param>
		public void WriteToFile(string filePath)
		{
			Debug.Log("[AllParts] Write to file:" + filePath);

			// Opens the file in append mode with Shift_JIS encoding, so each call adds a new
			// header plus rows after whatever the file already holds; the using block closes the
			// file even if a write throws.
			using(StreamWriter sw = new StreamWriter(filePath, true, Encoding.GetEncoding("shift_jis")))
			{
				// The column header is written before any rows, once per call.
				sw.WriteLine("ID,Name,Group,Power,Memo");

				// Rows go out grouped by type in the order Body, Head, Top, Bot, Tail, Side, which
				// differs from the order the lists are declared in.
				foreach (var partsData in Bodys)
				{
					sw.WriteLine(partsData.ToString());
				}

				foreach (var partsData in Heads)
				{
					sw.WriteLine(partsData.ToString());
				}

				foreach (var partsData in Tops)
				{
					sw.WriteLine(partsData.ToString());
				}

				foreach (var partsData in Bots)
				{
					sw.WriteLine(partsData.ToString());
				}

				foreach (var partsData in Tails)
				{
					sw.WriteLine(partsData.ToString());
				}

				foreach (var partsData in Sides)
				{
					sw.WriteLine(partsData.ToString());
				}
			}
		}
	}
}
