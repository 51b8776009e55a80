/*
 * Handles a tap on a limited-event mission banner by building a MissionData from the parsed
 * MissionID. When story_id parses as an integer, it opens the Story scene with a thirteen-entry
 * packet; otherwise it switches MissionManager to the mission list page with a six-entry array.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 制限イベントバナー制御
/// </summary>
public class LimitMissionListButton : MonoBehaviour
{
	/// <summary>
	/// ミッションID
	/// </summary>
	public string MissionID;

	/// <summary>
	/// ステージ名
	/// </summary>
	public UILabel stageName = null;

	/// <summary>
	/// テクスチャバナー
	/// </summary>
	public UITexture Texture_Banner = null;

	/// <summary>
	/// 期限ラベル
	/// </summary>
	public UILabel Label_LimitTime = null;

	/// <summary>
	/// 残り時間オブジェクト
	/// </summary>
	public GameObject Base_LimitTime = null;

	/// <summary>
	/// ストーリーID
	/// </summary>
	public string story_id;
	/// <summary>
	/// 総ステージ数
	/// </summary>
	public int total_stage_cnt = 0;
	/// <summary>
	/// 終了済みか
	/// </summary>
	public bool IsEnd = false;
	/// <summary>
	/// ボタンのステージ
	/// </summary>
	public MQuestStage mQuestStage = null;
	/// <summary>
	/// Built fresh on each click and sent as the first element of the scene data.
	/// </summary>
	private MapViewModel.MissionData sendMissionData;

	/// <summary>
	/// バナーボタン押下
	/// </summary>
	public void OnClickBannerButton()
	{
		SoundManager.PlaySelectSound();
		this.sendMissionData = new MapViewModel.MissionData();
		// int.Parse throws when MissionID is not an integer.
		this.sendMissionData.Id = int.Parse(this.MissionID);
		int temp_int = 0;
		// A numeric story_id takes the story route, and an empty or non-numeric one goes straight
		// to the mission list; the story_id string, not the parsed number, is what gets sent.
		if(int.TryParse(this.story_id, out temp_int))
        {
			// Packet order: mission data, null, mission id, "0", null, story id, the Story scene
			// and page names, the loaded level name with the Map page name, the loaded level name
			// with the MissionList page name, then 0.
			List<object> packetList = new List<object>();
			packetList.Add(this.sendMissionData);
			packetList.Add(null);
			packetList.Add(this.MissionID);
			packetList.Add("0");
			packetList.Add(null);
			packetList.Add(this.story_id);
			packetList.Add(MyPageSceneManager.SCENE_NAMES.Story.ToString());
			packetList.Add(MyPageSceneManager.PAGE_NAMES.Story.ToString());
			packetList.Add(TFSceneManager.loadedLevelName);
			packetList.Add(MyPageSceneManager.PAGE_NAMES.Map.ToString());
			packetList.Add(TFSceneManager.loadedLevelName);
			packetList.Add(MyPageSceneManager.PAGE_NAMES.MissionList.ToString());
			packetList.Add(0);
			MyPageSceneManager.ChangeSceneAsync(MyPageSceneManager.SCENE_NAMES.Story.ToString(), MyPageSceneManager.PAGE_NAMES.Story.ToString(), packetList);
		}
		else
		{
			// Same leading entries as the story packet, with the story slot left null.
			MissionManager.instance.ChangeScenes(MissionManager.PageName.MISSON_LIST, new object[]
						{
							this.sendMissionData,
							null,
							this.MissionID,
							"0",
							null,
							null
						});
		}
	}
}
