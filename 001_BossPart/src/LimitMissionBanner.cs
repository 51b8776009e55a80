/*
 * Renders a limited-event banner. SetInfo shows the point total, the time left until the event
 * ends in its largest non-zero unit and an optional bonus countdown, and starts downloading the
 * point icon. Update counts the bonus time down with realtimeSinceStartup, which is unaffected by
 * Time.timeScale, and refreshes the mm:ss label only after INTERVAL_TIME has elapsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
/// <summary>
/// 制限イベントバナー制御クラス
/// </summary>
public class LimitMissionBanner : MonoBehaviour
{
	/// <summary>
	/// Seconds that must elapse between refreshes of the bonus label.
	/// </summary>
	private const float INTERVAL_TIME = 0.015f;

	/// <summary>
	/// 背景
	/// </summary>
	[SerializeField]
	private UITexture texBackground;

	/// <summary>
	/// ポイントラベル
	/// </summary>
	[SerializeField]
	private UILabel lblPoint;

	/// <summary>
	/// ポイントイメージ
	/// </summary>
	[SerializeField]
	private UITexture texPoint;

	/// <summary>
	/// 残り時間ラベル
	/// </summary>
	[SerializeField]
	private UILabel lblTime;

	/// <summary>
	/// 時間単位ラベル
	/// </summary>
	[SerializeField]
	private UILabel lblUnit;

	/// <summary>
	/// ボーナスタイムオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject objBonusTime;

	/// <summary>
	/// ボーナスタイム
	/// </summary>
	[SerializeField]
	private UILabel lblBonusTime;

	/// <summary>
	/// ボーナスタイム残り時間
	/// </summary>
	private float bonusTime;

	/// <summary>
	/// 現在の実時間（Time.realtimeSinceStartup）
	/// </summary>
	private float realNowTime;

	/// <summary>
	/// インターバル
	/// </summary>
	private float interval = INTERVAL_TIME;

	/// <summary>
	/// ステージデータセットアップ
	/// </summary>
	/// <param name="eventMissionData">ステージリストデータ</param>
	public void SetInfo(StageListModel.EventMissionData eventMissionData)
	{
		this.lblPoint.text = eventMissionData.UserInfoDataList.Point + eventMissionData.Point_Unit;
		// The DateTime.Now value does not survive a failed parse, because TryParseExact sets the
		// out value to DateTime.MinValue; the failure is only logged.
		System.DateTime dtNow = DateTime.Now;
		if (!DateTime.TryParseExact(eventMissionData.Now_Date, "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out dtNow))
		{
			DebugUtils.LogError("予期しない日付データフォーマット");
		}

		DateTime dtEnd;
		if (!DateTime.TryParseExact(eventMissionData.End_At, "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out dtEnd))
		{
			DebugUtils.LogError("予期しない日付データフォーマット");
		}

		// Both ends come from the event data, so the device clock does not enter the remaining
		// time.
		TimeSpan lastTime = dtEnd - dtNow;

		// Days are shown plus one, so 2 days 5 hours shows 03 days. Under a day, the largest
		// non-zero unit among hours, minutes and seconds is shown, e.g. 45 minutes shows 45.
		if (lastTime.Days > 0)
		{
			int days = lastTime.Days + 1;
			this.lblTime.text = days.ToString("D2");
			this.lblUnit.text = "日";
		}
		else if (lastTime.Hours > 0)
		{
			this.lblTime.text = lastTime.Hours.ToString("D2");
			this.lblUnit.text = "時間";
		}
		else if (lastTime.Minutes > 0)
		{
			this.lblTime.text = lastTime.Minutes.ToString("D2");
			this.lblUnit.text = "分";
		}
		else if (lastTime.Seconds > 0)
		{
			this.lblTime.text = lastTime.Seconds.ToString("D2");
			this.lblUnit.text = "秒";
		}
		else
		{
			// A remaining time of zero or less shows 00 in the day unit.
			this.lblTime.text = 0.ToString("D2");
			this.lblUnit.text = "日";
		}

		if (eventMissionData.UserInfoDataList.Bonus_Limit_Sec > 0)
		{
			this.objBonusTime.SetActive(true);
			// The bonus seconds are shown as mm:ss, e.g. 125 seconds shows 02:05.
			lastTime = new System.TimeSpan(0, 0, (int)eventMissionData.UserInfoDataList.Bonus_Limit_Sec);
			this.lblBonusTime.text = lastTime.Minutes.ToString("D2") + ":" + lastTime.Seconds.ToString("D2");
			// realNowTime starts from realtimeSinceStartup, so the first Update subtracts only the
			// time elapsed since setup.
			this.realNowTime = UnityEngine.Time.realtimeSinceStartup;
			this.bonusTime = eventMissionData.UserInfoDataList.Bonus_Limit_Sec;
		}
		else
		{
			this.objBonusTime.SetActive(false);
		}

		if (!string.IsNullOrEmpty(eventMissionData.Icon_Img))
		{
			// The old icon is cleared so it does not show while the download runs.
			this.texPoint.mainTexture = null;
			StartCoroutine(this.SetImage(eventMissionData.Icon_Img));
		}
	}

	private IEnumerator SetImage(string iconImg)
	{
		// Icon paths are relative to EnvironmentConfig.ImageHostURL.
		string path = EnvironmentConfig.ImageHostURL + "/" + iconImg;
		var www = new WWW(path);
		yield return www;

		// On a download error the icon stays empty and only an error is logged.
		if (www.error == null)
		{
			this.texPoint.mainTexture = www.texture;
		}
		else
		{
			DebugUtils.LogError("icon path not found:" + path);
		}
	}
	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// Runs only while bonus time remains; at zero the last label stays as it is.
		if (bonusTime > 0)
		{
			// Real time elapsed since the previous frame, or since SetInfo on the first pass, is
			// subtracted from both the refresh interval and the bonus time.
			float fPast = UnityEngine.Time.realtimeSinceStartup - realNowTime;
			this.realNowTime = UnityEngine.Time.realtimeSinceStartup;
			this.interval -= fPast;
			this.bonusTime -= fPast;
			// Clamped at zero so the label never shows negative time.
			this.bonusTime = this.bonusTime > 0 ? this.bonusTime : 0;
			if (this.interval < 0)
			{
				this.interval = INTERVAL_TIME;
				// Flooring drops the fraction: 59.9 seconds shows 00:59.
				TimeSpan lastTime = new System.TimeSpan(0, 0, Mathf.FloorToInt(this.bonusTime));
				this.lblBonusTime.text = lastTime.Minutes.ToString("D2") + ":" + lastTime.Seconds.ToString("D2");
			}
		}
	}
}
