/*
 * Holds truce state from a JSON record: rest_truce_time seconds fix an end time from the local
 * clock, e.g. 90 at 12:00:00 gives 12:01:30.
 */
using System;
using System.Collections.Generic;
using GvG;

public class TruceInfoData
{
	public float restTruceTime;//停戦残り時間
	public DateTime restStartTime;//停戦残り開始日時
	public DateTime restEndTime;//停戦残り終了日時
	public bool isTruce;//停戦しているか
	public bool isMakeTruce;

	public TruceInfoData()
	{
	
	}

	public TruceInfoData( Dictionary<string, object> json, TimeSpan deffTime )
	{
		restTruceTime = json.GetObject<float>("rest_truce_time");

		//停戦開始から停戦終了までの時間を計算する
		restStartTime = System.DateTime.Now;
		restEndTime = System.DateTime.Now.AddSeconds(restTruceTime);

		//停戦しているとき、プレイヤーの停戦終了日時を変更する
		isTruce = json.GetObject<bool>("is_truce");
		// Writes the end time into the manager's current truceInfoData, not this new object, then
		// calls SetTruceTime.
		if( isTruce && GvGManager.instance != null && GvGManager.instance.fieldStatus != null ) {
			GvGManager.instance.fieldStatus.truceInfoData.restEndTime = restEndTime;
			GvGManager.instance.SetTruceTime();
		}
	}
}
