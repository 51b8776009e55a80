/*
 * Builds and fills the challenge top screen. CreateInstances creates nine list rows in a
 * grid-positioned scroll panel and nine panel tiles in a 3x3 layout, wiring each click to the
 * instance's own OnListButton or OnPanelButton. UpdateViews then fills both sets from one rank's
 * block of achievement master rows. CreateInstances must run first, because UpdateViews indexes
 * elements 0 to 8 of both instance lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeTopController : BaseViewController
{
	public GameObject scroll_panel_obj;
	public GameObject chara_panel_obj;

	/// <summary>
	/// Hidden in the inspector because CreateInstances fills it at runtime. A second call appends
	/// another nine entries.
	/// </summary>
	[HideInInspector]
	public List<GameObject> scroll_view_instance_list;

	[HideInInspector]
	public List<GameObject> panel_view_instance_list;

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	// Use this for initialization
	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	/// <summary>
	///   リストの生成
	///   挑戦状況
	/// </summary>
	public void CreateInstances()
	{
		for (int i = 0; i < 9; i++)
		{
			UnityEngine.Object original = Resources.Load("Prefabs/Challenge/ChallengeListView");
			GameObject listViewObj = UnityEngine.Object.Instantiate(original) as GameObject;
			listViewObj.transform.parent = scroll_panel_obj.transform;
			listViewObj.transform.localPosition = Vector3.zero;
			listViewObj.transform.localEulerAngles = Vector3.zero;
			listViewObj.transform.localScale = Vector3.one;
			// The delegate targets whichever MonoBehaviour GetComponent returns first, so that
			// component must have OnListButton.
			listViewObj.GetComponent<UIEventTrigger>().onClick = this.CreateEventDelegate(listViewObj.GetComponent<MonoBehaviour>(), "OnListButton");
			this.scroll_view_instance_list.Add(listViewObj);
		}
		// Asks the grid to lay out the nine new children instead of leaving them all at the
		// origin.
		scroll_panel_obj.GetComponent<GridReposition>().repositionNow = true;

		for (int i = 0; i < 9; i++)
		{
			UnityEngine.Object original = Resources.Load("Prefabs/Challenge/ChallengePanelView");
			GameObject panelViewObj = UnityEngine.Object.Instantiate(original) as GameObject;
			panelViewObj.transform.parent = chara_panel_obj.transform;
			// Column is i % 3 and row is i / 3 (integer division): i=0 lands at (-140, 140), i=4
			// at (0, 0) and i=8 at (140, -140).
			float offsetX = i % 3 * 140f;
			float offsetY = i / 3 * -140f;
			panelViewObj.transform.localPosition = new Vector3(-140f + offsetX, 140f + offsetY, 0f);
			panelViewObj.transform.localEulerAngles = Vector3.zero;
			panelViewObj.transform.localScale = Vector3.one;
			panelViewObj.GetComponent<UIEventTrigger>().onClick = this.CreateEventDelegate(panelViewObj.GetComponent<MonoBehaviour>(), "OnPanelButton");
			this.panel_view_instance_list.Add(panelViewObj);
		}
	}

	/// <summary>
	///   Viewを更新
	/// </summary>
	/// <param name="achievementRank"></param>
	public void UpdateViews(int achievementRank)
	{
		List<MAchievement> data = MasterDataManager.Instance.MAchievementList.Data;

		// Ranks above 5 use the rank-5 block.
		if (achievementRank > 5)
		{
			//ランクは5ランクが上限
			achievementRank = 5;
		}

		for (int i = 0; i < 9; i++)
		{
			// Each rank owns a block of 10 master rows, of which the first 9 are shown: rank 2
			// reads data[10] to data[18], and rank 5 needs at least 49 rows.
			int index = (achievementRank - 1) * 10;
			MAchievement mAchievement = data[index + i];
			ChallengeListView listView = this.scroll_view_instance_list[i].GetComponent<ChallengeListView>(); 
			listView.setView( mAchievement.ItemType, mAchievement.AchievementName, string.Empty + mAchievement.ItemId, i + 1, string.Empty + mAchievement.ItemType, mAchievement.AchievementType, false);
		}
		for (int i = 0; i < 9; i++)
		{
			int index = (achievementRank - 1) * 10;
			MAchievement mAchievement = data[index + i];
			ChallengePanelView panelView = this.panel_view_instance_list[i].GetComponent<ChallengePanelView>();
			// The cleared flag comes from index parity: panels 0, 2, 4, 6 and 8 show their face
			// side and the rest show their back.
			panelView.setView(mAchievement.AchievementName, i + 1, mAchievement.AchievementType, i%2 == 0);
		}
	}

	/// <summary>
	///   コールバック
	/// </summary>
	/// <param name="target"></param>
	/// <param name="methodName"></param>
	/// <returns></returns>
	private List<EventDelegate> CreateEventDelegate(MonoBehaviour target, string methodName)
	{
		var delegates = new List<EventDelegate>();
		var eventDelegate = new EventDelegate();
		eventDelegate.target = target;
		eventDelegate.methodName = methodName;
		delegates.Add(eventDelegate);
		return delegates;
	}
}
