/*
 * Fills a result panel for a limited-time event mission with the event name, a caption giving
 * bonus-time status or the time until the event ends, an icon downloaded from the image host, and
 * the points earned. SetInfo must run first. It builds the caption prefix and sets bonusTime to a
 * countdown in seconds, or to -1 when there is nothing to count. Update then lowers bonusTime by
 * real elapsed time and rewrites the caption as that prefix plus MM:SS. The icon loads in a
 * coroutine, so it appears some frames after SetInfo returns.
 */
using System;
using System.Collections;
using UnityEngine;

public class LimitMissionPointResultViewContoller : MonoBehaviour
{
    /// <summary>
    /// Seconds between caption refreshes in Update. The interval field is reset to this after each
    /// refresh.
    /// </summary>
    private const float INTERVAL_TIME = 0.015f;

    [SerializeField]
    private UILabel lblEventName;

    [SerializeField]
    private UILabel lblCaption;

    [SerializeField]
    private UITexture texIconImg;

    [SerializeField]
    private UILabel lblGetPointName;

    [SerializeField]
    private UILabel lblGetPoint;

    // ボーナス残り時間.
    private float bonusTime;

    // 前回処理時の実時間
    private float realNowTime;

    // キャプション頭文字
    private string prefixCaption;

    // タイマー更新タイミング.
    private float interval = INTERVAL_TIME;

    public void SetInfo(NewMissionResultModel.ResultDetail resultDetailData)
    {
        // イベントデータ取得
        NewMissionResultModel.EventMissionData eventMisionData = resultDetailData.EventMission;
        this.lblEventName.text = eventMisionData.Name;
        // Reset here so that the += in the normal branch does not append to the prefix from an
        // earlier call.
        this.prefixCaption = string.Empty;

        // ボーナス関連設定
        this.bonusTime = -1;
        // bonusTime stays at -1, which keeps Update from counting, unless one of the first two
        // branches parses an end time.
        if (resultDetailData.startBonusTime) {
            // ボーナスタイム突入.
            this.prefixCaption = "[FFFF00]ボーナスタイム突入!![-]終了まで ";
            this.lblCaption.text = this.prefixCaption + resultDetailData.bonusEndAt;
            TimeSpan span;
            // bonusEndAt is read as minutes and seconds. Prefixing "00:" turns it into
            // hours:minutes:seconds, so "05:30" becomes 00:05:30 and bonusTime becomes 330. If
            // parsing fails, the raw text stays in the caption and no countdown runs.
            if (TimeSpan.TryParse("00:" + resultDetailData.bonusEndAt, out span)) {
                this.bonusTime = (float)span.TotalSeconds;
                // Baseline for the first elapsed-time measurement in Update.
                this.realNowTime = Time.realtimeSinceStartup;
            }
        } else if (string.IsNullOrEmpty(resultDetailData.bonusEndAt) == false) {
            // ボーナスタイム中.
            this.prefixCaption = "[FFFF00]ボーナスタイム中 獲得" + eventMisionData.Point_Name + resultDetailData.bonusRate + "倍!![-]\n終了まで ";
            this.lblCaption.text = this.prefixCaption + resultDetailData.bonusEndAt;
            TimeSpan span;
            if (TimeSpan.TryParse("00:" + resultDetailData.bonusEndAt, out span)) {
                this.bonusTime = (float)span.TotalSeconds;
                this.realNowTime = Time.realtimeSinceStartup;
            }
        } else {
            // 通常.
            if (resultDetailData.isBonusTime) {
                this.prefixCaption = "[FFFF00]ボーナスタイム終了[-]\n";
            }
            this.prefixCaption += "イベント終了まで ";
            // In this branch the Interval text is shown as it is and is never counted down.
            this.lblCaption.text = this.prefixCaption + eventMisionData.Interval;
        }

        // アイコン指定.
        if (string.IsNullOrEmpty(eventMisionData.Icon_Img) == false) {
            // Clears the previous icon so it is not shown while the new one downloads. On a failed
            // download the texture stays empty.
            this.texIconImg.mainTexture = null;
            base.StartCoroutine(this.SetImage(eventMisionData.Icon_Img));
        }

        // 獲得Ptと量の指定
        this.lblGetPointName.text = "獲得" + eventMisionData.Point_Name + ":";
        this.lblGetPoint.text = eventMisionData.Mission_Point + " " + eventMisionData.Point_Unit;
    }

    private IEnumerator SetImage(string iconImg)
    {
        string path = EnvironmentConfig.ImageHostURL + "/" + iconImg;
        WWW wwwData = new WWW(path);
        yield return wwwData;

        if (wwwData.error == null) {
            this.texIconImg.mainTexture = wwwData.texture;
        } else {
            DebugUtils.LogError("icon path not found:" + path);
        }
    }

    private void Update()
    {
        // Once bonusTime drops below zero, refreshing stops and the caption keeps its last text.
        if (this.bonusTime >= 0) {
            // 経過時間を取得.
            float elapsRealTime = Time.realtimeSinceStartup - this.realNowTime;
            // realtimeSinceStartup keeps counting when Time.timeScale changes.
            this.realNowTime = Time.realtimeSinceStartup;

            // 更新.
            this.interval -= elapsRealTime;
            this.bonusTime -= elapsRealTime;

            // At 60 frames per second each frame takes about 0.0167 seconds from interval, so the
            // caption refreshes nearly every frame.
            if (this.interval < 0) {
                this.interval = INTERVAL_TIME;

                // 時間をMM:SSに変換.
                TimeSpan span = new TimeSpan(0, 0, Mathf.FloorToInt(this.bonusTime));
                // A negative floor means zero was crossed in this frame, so the caption is left as
                // it is.
                if (span.Seconds < 0) {
                    return;
                }
                this.lblCaption.text = this.prefixCaption + span.Minutes.ToString("D2") + ":" + span.Seconds.ToString("D2");
            }
        }
    }
}
