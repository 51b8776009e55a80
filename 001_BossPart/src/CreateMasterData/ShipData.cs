/*
 * Holds one ship's body ID and its part IDs as five string lists, one per part type. Clone gives a
 * copy whose lists are separate, so ReplaceColor can rewrite the copy's IDs from the old body ID
 * to a new one without touching the original. The copy can then be printed per type or appended to
 * a file.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace CreateMasterData
{
	/// <summary>
	/// 造船Data.
	/// </summary>
	public class ShipData : ICloneable
	{
		/// <summary>
		/// The given ID becomes BodyID, which ReplaceColor later uses as the substring to find in
		/// every part ID.
		/// </summary>
		public ShipData(string shipID)
		{
			BodyID = shipID;
			BotIDs = new List<string>();
			HeadIDs = new List<string>();
			SideIDs = new List<string>();
			TailIDs = new List<string>();
			TopIDs = new List<string>();
		}

		public string BodyID { get; private set; }

		public List<string> BotIDs { get; set; }

		public List<string> HeadIDs { get; set; }

		public List<string> SideIDs { get; set; }

		public List<string> TailIDs { get; set; }

		public List<string> TopIDs { get; set; }

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Clone this instance.
		/// </summary>
		public ShipData Clone()
		{
			// MemberwiseClone shares BodyID and the list references, and the lists are then
			// swapped for new ones below. A list that is null stays null in the clone.
			ShipData clone = (ShipData)this.MemberwiseClone();

			// Listはパーツを入れ替えるため値コピー
			if (BotIDs != null)
			{
				clone.BotIDs = new List<string>();
				foreach (var id in BotIDs) clone.BotIDs.Add(id);
			}
			if (HeadIDs != null)
			{
				clone.HeadIDs = new List<string>();
				foreach (var id in HeadIDs) clone.HeadIDs.Add(id);
			}
			if (SideIDs != null)
			{
				clone.SideIDs = new List<string>();
				foreach (var id in SideIDs) clone.SideIDs.Add(id);
			}
			if (TailIDs != null)
			{
				clone.TailIDs = new List<string>();
				foreach (var id in TailIDs) clone.TailIDs.Add(id);
			}
			if (TopIDs != null)
			{
				clone.TopIDs = new List<string>();
				foreach (var id in TopIDs) clone.TopIDs.Add(id);
			}
			return clone;
		}

		/// <summary>
		/// 自分(Clone)のパーツ情報の色を変更します.
		/// </summary>
		/// <param name="newShipID"></param>
		public void ReplaceColor(string newShipID)
		{
			// Every part list must be non-null here, since each loop reads Count; null entries
			// inside a list are skipped. Each ID has all occurrences of the old body ID replaced:
			// with BodyID "S1" and newShipID "S2", "S1_HEADP01" becomes "S2_HEADP01", while IDs
			// not containing "S1" stay as they are.
			string origColor = BodyID;

			// Body
			this.BodyID = newShipID;

			// Bot
			for (int i = 0; i < BotIDs.Count; ++i)
			{
				if (BotIDs[i] != null) BotIDs[i] = BotIDs[i].Replace(origColor, newShipID);
			}

			// Head
			for (int i = 0; i < HeadIDs.Count; ++i)
			{
				if (HeadIDs[i] != null) HeadIDs[i] = HeadIDs[i].Replace(origColor, newShipID);
			}

			// Side
			for (int i = 0; i < SideIDs.Count; ++i)
			{
				if (SideIDs[i] != null) SideIDs[i] = SideIDs[i].Replace(origColor, newShipID);
			}

			// Tail
			for (int i = 0; i < TailIDs.Count; ++i)
			{
				if (TailIDs[i] != null) TailIDs[i] = TailIDs[i].Replace(origColor, newShipID);
			}

			// Top
			for (int i = 0; i < TopIDs.Count; ++i)
			{
				if (TopIDs[i] != null) TopIDs[i] = TopIDs[i].Replace(origColor, newShipID);
			}
		}

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="partsType">Parts type.</param>
		public string ToString(PartsTypes.PartsType partsType)
		{
			// Part lists are joined with ",", and an empty list gives ""; Right, Dummy and Unknown
			// return null.
			switch (partsType)
			{
				case PartsTypes.PartsType.Body:
				return this.BodyID;

				case PartsTypes.PartsType.Bot:
				return string.Join(",", BotIDs.ToArray());

				case PartsTypes.PartsType.Head:
				return string.Join(",", HeadIDs.ToArray());

				case PartsTypes.PartsType.Side:
				return string.Join(",", SideIDs.ToArray());

				case PartsTypes.PartsType.Tail:
				return string.Join(",", TailIDs.ToArray());

				case PartsTypes.PartsType.Top:
				return string.Join(",", TopIDs.ToArray());

				default:
				return null;
			}
		}

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns>The string.</returns>
		public new string ToString()
		{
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
			DebugUtils.Log("[" + BodyID + "] Write to file:" + filePath);

			// Appends with StreamWriter's default encoding and no header. Only part IDs are
			// written, one per line in the order Head, Top, Bot, Tail, Side; BodyID itself is not
			// written.
			using(StreamWriter sw = new StreamWriter(filePath, true))
			{
				foreach (string s in this.HeadIDs)
				{
					sw.WriteLine(s);
				}

				foreach (string s in this.TopIDs)
				{
					sw.WriteLine(s);
				}

				foreach (string s in this.BotIDs)
				{
					sw.WriteLine(s);
				}

				foreach (string s in this.TailIDs)
				{
					sw.WriteLine(s);
				}

				foreach (string s in this.SideIDs)
				{
					sw.WriteLine(s);
				}
			}
		}
	}
}
