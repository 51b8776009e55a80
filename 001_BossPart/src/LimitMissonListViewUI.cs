/*
 * Fills a grid with one button for each limited mission in the controller's list data. LoadPrefab
 * has to run before SetInfo so that the button prefab is loaded, and Sort lays out the grid
 * afterwards.
 */
using UnityEngine;

/// <summary>
/// The limited mission list's view: a banner button for each limited mission.
/// </summary>
public class LimitMissonListViewUI : MonoBehaviour
{
	private const string BUTTON_PREFAB_PATH = "Prefabs/Mission/Prepare/Button_LimitMission";

	public UIGrid grid;

	private GameObject prefab;

	public void LoadPrefab()
	{
		if (prefab == null)
		{
			// Loaded once and kept; later calls do nothing while prefab is set.
			prefab = ResourceLoader.Load<GameObject>(BUTTON_PREFAB_PATH, false, false);
		}
	}

	public void SetInfo(LimitMissionListViewController controller)
	{
		foreach (Transform child in grid.transform)
		{
			// Destroy is deferred to the end of the frame, so the old buttons still sit in the
			// grid while this call runs.
			Destroy(child.gameObject);
		}
		if (controller.displayLimitMissionListData == null)
		{
			return;
		}
		foreach (LimitMissionListModel.LimitMissionData mission in controller.displayLimitMissionListData.LimitMissionDataList)
		{
			GameObject button = NGUITools.AddChild(grid.gameObject, prefab);
			button.name = "Button_LimitMission" + mission.Id;
			LimitMissionListButton buttonUI = button.GetComponent<LimitMissionListButton>();
			if (buttonUI == null)
			{
				buttonUI = button.AddComponent<LimitMissionListButton>();
			}
			buttonUI.MissionID = mission.Id.ToString();
			buttonUI.total_stage_cnt = mission.Total_Stage_Count;
			// A mission counts as ended only when it is marked cleared and its cleared count has
			// reached the stage total, as with Is_Cleared 1 and 3 of 3 stages.
			buttonUI.IsEnd = mission.Is_Cleared != 0 && mission.Cleared_Count >= mission.Total_Stage_Count;
		}
	}

	public void Sort()
	{
		grid.Reposition();
	}
}
