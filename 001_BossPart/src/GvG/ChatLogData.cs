/*
 * Holds one chat entry, filled either from a JSON record (posted_at time and message on top of
 * LogData's fields) or from a BBSPostResult through SetChatData, which also marks whether the
 * given user wrote it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GvG;

namespace GvG
{
	/// <summary>
	/// チャットログデータ。
	/// </summary>
	public class ChatLogData : LogData
	{
		public bool isOwnLog;

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public ChatLogData()
		{
		}

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="json">Json</param>
		public ChatLogData(Dictionary<string, object> json)
			:base(json)
		{
			string postedAt = json.GetObject<string>("posted_at");
			if (postedAt != null) {
				// Same two-format fallback as the action log; an unparsable posted_at leaves
				// dateTime at DateTime.MinValue.
				if (!DateTime.TryParseExact(postedAt, "yyyy-MM-dd HH:mm:ss.fff", null, DateTimeStyles.None, out dateTime) &&
					!DateTime.TryParseExact(postedAt, "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out dateTime)) {
					DebugUtils.LogError("予期しない日付データフォーマット");
				}
			}
			message = json.GetObject<string>("message");
		}

		/// <summary>
		/// チャットデータセット
		/// </summary>
		/// <param name="result"></param>
		/// <param name="userID"></param>
		public void SetChatData(BBSPostResult result,int userID)
		{
			this.id = result.chatID;
			this.userName = result.name;
			this.dateTime = result.postedDate;
			this.message = result.message;
			// True only when the post's userID equals the passed one, e.g. 42 and 42; every other
			// case gives false.
			this.isOwnLog = result.userID == userID;
		}
	}
}
