using UnityEngine;

/// <summary>
/// A button of the mission list: the quest area it opens.
/// </summary>
public class MissionListButtonUI : MonoBehaviour
{
	public MQuestArea data;
	public UILabel areaName;

	public void SetData(MQuestArea area)
	{
		data = area;
		if (areaName != null)
		{
			areaName.text = area.Name;
		}
	}
}
