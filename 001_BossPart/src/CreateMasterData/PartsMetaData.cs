/*
 * Loads one part's metadata from the tab-separated file "<pathPrefix>/<partsID>.txt" by reading
 * key/value rows. Name, group, power and memo start empty and take their values from the rows
 * whose keys match.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace CreateMasterData
{
	/// <summary>
	/// 艦パーツに情報を定義したテーブル読み込み用
	/// </summary>
	public class PartsMetaData {
		public PartsMetaData(string pathPrefix, string partsID) {
			Debug.Log("partsID:" + partsID);
			ID = partsID;
			Name = string.Empty;
			Group = string.Empty;
			Power = string.Empty;
			Memo = string.Empty;
			TSVParser parser = new TSVParser(pathPrefix + "/" + partsID + ".txt");

			List<string> columns = null;
			// Only rows with exactly two columns count, and unknown keys are ignored; if a key
			// repeats, the last row wins.
			while ((columns = parser.ReadLine()) != null) {
				if (columns.Count != 2) continue;
				string key = columns[0];
				string val = columns[1];

				if (key == "name") {
					Name = val;
				} else if (key == "group") {
					Group = val;
				} else if (key == "power") {
					Power = val;
				} else if (key == "memo") {
					Memo = val;
				}
			}
		}

		// コンソール出力用
		public string ToString()
		{
			// Comma-joined for console output; any comma inside a value is not escaped.
			return ID + "," + Name + "," + Group + "," + Power + "," + Memo;
		}

		public string ID;
		public string Name;
		public string Group;
		public string Power;
		public string Memo;
	}
}
