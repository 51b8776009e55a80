using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace CreateMasterData
{
	/// <summary>
	/// TSV(タブ区切りファイル)を読み込みます.
	/// </summary>
	public class TSVParser
	{
		/// <summary>
		/// Stays null when the file does not exist; ReadLine then returns null as if at the end.
		/// </summary>
		private StreamReader sr;

		public TSVParser(string filePath)
		{
			FileInfo fileInfo = new FileInfo(filePath);
			if (fileInfo.Exists)
				sr = new StreamReader(fileInfo.OpenRead());
		}

		/// <summary>
		/// The reader is only closed when the finalizer runs, so the file stays open until garbage
		/// collection.
		/// </summary>
		~TSVParser()
		{
			if (sr != null) sr.Close();
		}

		public List<string> ReadLine()
		{
			if (sr == null || sr.Peek() == -1)
			{
				return null;
			}

			// Lines are trimmed first, so blank lines are skipped by recursion, and leading or
			// trailing tabs are dropped, taking any empty edge fields with them.
			string tmp = sr.ReadLine().Trim();
			if (tmp.Length == 0)
			{
				return ReadLine();
			}
			string[] vs = tmp.Split(new char[]{'\t'});
			return new List<string>(vs);
		}
	}
}
