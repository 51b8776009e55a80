/*
 * Builds action log entries in three ways: from a JSON record, where LogData reads the shared
 * fields and this class adds timestamp, message and an optional telop text, or from an
 * AwakeSkillExeResult or AwakeingSkillReady paired with the acting member's MemberStatus. The two
 * skill constructors follow one path: parse executeDate, look up the skill's master record by
 * skillID, move the time back by that skill's execution time at its level, and write a fixed
 * preparation-start message naming the skill. Only the AwakeingSkillReady path sets
 * isAwakeSkillInit.
 */
using GvG;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GvG
{
	/// <summary>
	/// アクションログデータ。
	/// </summary>
	public class ActionLogData : LogData
	{
		public bool isOwnGuildLog;
		public bool isAwakeSkillInit;


		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public ActionLogData()
		{
		}

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="json">Json</param>
		public ActionLogData(Dictionary<string, object> json)
			:base(json)
		{
			string timestamp = json.GetObject<string>("timestamp");
			if (timestamp != null) {
				// Tries the millisecond format first, then whole seconds; when both fail,
				// TryParseExact leaves dateTime at DateTime.MinValue and only an error is logged.
				if (!DateTime.TryParseExact(timestamp, "yyyy-MM-dd HH:mm:ss.fff", null, DateTimeStyles.None, out dateTime) &&
					!DateTime.TryParseExact(timestamp, "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out dateTime)) {
					DebugUtils.LogError("予期しない日付データフォーマット");
				}
			}
			message = json.GetObject<string>("messages");
			
			// Any exception from reading telop_message is swallowed, so telopMessage stays null
			// when the key is absent or unreadable.
			try {
				telopMessage = json.GetObject<string>("telop_message");
			} catch {
			}
		}

		/// <summary>
		/// 秘奥義のログ
		/// </summary>
		/// <param name="result"></param>
		/// <param name="memStt"></param>
		public ActionLogData(AwakeSkillExeResult result, MemberStatus memStt)
		{
			string executeDate = result.executeDate;
			if (executeDate != null) {
				if (!DateTime.TryParseExact(executeDate, "yyyy-MM-dd HH:mm:ss.fff", null, DateTimeStyles.None, out dateTime) &&
					!DateTime.TryParseExact(executeDate, "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out dateTime)) {
					DebugUtils.LogError("予期しない日付データフォーマット");
				}
			}
			
			// Without a master record the constructor returns early, leaving userName and message
			// unset but dateTime already parsed.
			MGvgAwakeningSkill masterData = MasterDataManager.Instance.MGvgAwakeningSkillList.Get(result.skillID);
			if(masterData == null)
			{
				return;
			}
			//文字設定 秘奥義の開始によってに表示する文字を変える
			dateTime = dateTime.AddSeconds(-masterData.GetExecuteTime(result.skillLV));
			userName = memStt.userName;
			message = string.Format("【秘奥義】{0}準備開始!!", masterData.Name);
		}

		/// <summary>
		/// 秘奥義のログ
		/// </summary>
		/// <param name="result"></param>
		/// <param name="memStt"></param>
		public ActionLogData(AwakeingSkillReady result, MemberStatus memStt)
		{
			// Set first, so the flag stays true even when the master lookup below fails and the
			// constructor returns early.
			isAwakeSkillInit = true;
			string executeDate = result.executeDate;
			if (executeDate != null) {
				if (!DateTime.TryParseExact(executeDate, "yyyy-MM-dd HH:mm:ss.fff", null, DateTimeStyles.None, out dateTime) &&
					!DateTime.TryParseExact(executeDate, "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out dateTime)) {
					DebugUtils.LogError("予期しない日付データフォーマット");
				}
			}
			MGvgAwakeningSkill masterData = MasterDataManager.Instance.MGvgAwakeningSkillList.Get(result.skillID);
			if(masterData == null)
			{
				return;
			}
			//文字設定 秘奥義の開始によってに表示する文字を変える
			dateTime = dateTime.AddSeconds(-masterData.GetExecuteTime(result.skillLV));
			userName = memStt.userName;
			message = string.Format("【秘奥義】{0}準備開始!!", masterData.Name);
		}
	}
}
