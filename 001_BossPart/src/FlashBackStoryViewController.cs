/*
 * Fills a scrollable grid with one flashback button per distinct story id in the quest-story
 * master data. It rebuilds the list on every enable, then sizes the scrollbar and repositions the
 * grid. Each button's name carries the story id for the button's press handler.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FlashBackStoryViewController : BaseViewController {
	
	public GameObject StoryGrid;
	public GameObject Loading;
	public UIScrollBar GridScrollbar;
	private List<int> MasterQuestStoryIdList = new List<int>();

	/// <summary>
	/// Runs on every enable, removes the earlier story buttons and adds a button per story.
	/// </summary>
	protected override void OnEnable()
	{
		Loading.SetActive(false);

		var ButtonFlashback =ResourceLoader.Load<GameObject>("Prefabs/FlashBack/Button_FlashBack");

		// Distinct collapses stories that share an id, so each id gets exactly one button.
		MasterQuestStoryIdList = MasterDataManager.Instance.MQuestStoryList.Data.Select(story => story.Id).Distinct().ToList();
		Debug.Log("MasterQuestStoryIdList.count=" + MasterQuestStoryIdList.Count);
		// Walks backwards so removals don't shift the indices still to visit. Only children
		// holding a FlashBackButton are removed. Unparenting them first keeps the pending-destroy
		// objects out of the following Reposition.
		for (var c = StoryGrid.transform.childCount - 1; c >= 0; c--)
		{
			var child = StoryGrid.transform.GetChild(c);
			if (child.GetComponent<FlashBackButton>() == null) continue;
			child.parent = null;
			GameObject.Destroy(child.gameObject);
		}
		for (var i = 0; i < MasterQuestStoryIdList.Count; i++)
		{
			var storyItem = GameObject.Instantiate(ButtonFlashback) as GameObject;
			storyItem.GetComponent<FlashBackButton>().buttonLabel.text = MasterQuestStoryIdList[i].ToString();
			// The button's press handler uses this name as the story id.
			storyItem.name = MasterQuestStoryIdList[i].ToString();
			storyItem.transform.parent = StoryGrid.transform;
			storyItem.transform.localScale = new Vector3(1, 1, 1);
		}
		// The scrollbar size assumes about 20 buttons in view: 40 stories give 1/(40/20) = 0.5,
		// and 10 stories give 2.
		var scrollbarSize = 1.0f / (MasterQuestStoryIdList.Count / 20.0f);
		GridScrollbar.barSize = scrollbarSize;
		
		StoryGrid.GetComponent<UIGrid>().Reposition();
	}

	void Update()
	{
	}

}
