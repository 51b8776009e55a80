/*
 * Base record for log entries: the JSON constructor reads id, user_id, guildId and name, while
 * subclasses set time, message and telop text.
 */
using GvG;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GvG
{
	/// <summary>
	/// ログデータ。
	/// </summary>
	public class LogData
	{
		public long id;
		public long uniqueID;
		public int userID;
		public int guildID;
		public string userName;
		public DateTime dateTime;
		public string message;
		/// <summary>
		/// Protected with only a getter, so only subclasses can set it; it stays null unless one
		/// does.
		/// </summary>
		protected string telopMessage;

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public LogData()
		{
		}

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="json">Json</param>
		public LogData(Dictionary<string, object> json)
		{
			id = json.GetObject<long>("id");
			userID = json.GetObject<int>("user_id");
			guildID = json.GetObject<int>("guildId");
			userName = json.GetObject<string>("name");
		}

		public string GetTelopMessage()
		{
			return telopMessage;
		}
	}
}
