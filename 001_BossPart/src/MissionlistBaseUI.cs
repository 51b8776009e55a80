/*
 * Builds the mission list's view. SetInfo clears the grid and adds one button per quest area of
 * the given stage from a prefab that LoadPrefab must have loaded, SetAp shows the stamina, and
 * Sort lays out the grid.
 */
using UnityEngine;

/// <summary>
/// The mission list screen's view: a button for each area of the stage and the stamina gauge.
/// </summary>
public class MissionlistBaseUI : MonoBehaviour
{
	private const string BUTTON_PREFAB_PATH = "Prefabs/Mission/Prepare/Button_Mission";

	public UIGrid grid;
	public UILabel apLabel;
	public bool isAnimate = true;

	private GameObject prefab;

	public void LoadPrefab()
	{
		if (prefab == null)
		{
			prefab = ResourceLoader.Load<GameObject>(BUTTON_PREFAB_PATH, false, false);
		}
	}

	public void SetAp()
	{
		MissionWork work = BaseSingleton<MissionWork>.Instance;
		// Shows current over maximum, as in 12/30, with only the current AP passed through
		// ColorDefine.SetApCol.
		apLabel.text = ColorDefine.SetApCol(work.ApNowCnt) + "/" + work.MaxApNowCnt;
	}

	public void SetInfo(MQuestStage stage, MissionListViewController controller)
	{
		foreach (Transform child in grid.transform)
		{
			Destroy(child.gameObject);
		}
		// A null stage leaves the grid empty, since the old buttons are already queued for
		// destruction.
		if (stage == null)
		{
			return;
		}
		foreach (MQuestArea area in stage.QuestAreas)
		{
			GameObject button = NGUITools.AddChild(grid.gameObject, prefab);
			button.name = "Button_Mission" + area.Id;
			MissionListButtonUI buttonUI = button.GetComponent<MissionListButtonUI>();
			if (buttonUI == null)
			{
				buttonUI = button.AddComponent<MissionListButtonUI>();
			}
			// Each button gets its data from its own area, which also supplies its name suffix.
			buttonUI.SetData(area);
		}
	}

	public void Sort()
	{
		grid.Reposition();
	}
}
