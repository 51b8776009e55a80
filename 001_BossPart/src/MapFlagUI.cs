using UnityEngine;

/// <summary>
/// A mission flag on the area map: its picture (open, cleared or special), the clear mark and
/// the flag number, and the mission it opens.
/// </summary>
public class MapFlagUI : MonoBehaviour
{
	public enum MapFlagType
	{
		Red,
		Blue,
		Skull,
	}

	public int MissionID;

	public void CreateFlagSprite(MapFlagType type)
	{
		transform.FindChild("FlagSprite").GetComponent<UISprite>().spriteName = "map_flag_" + type.ToString().ToLower();
		// Special missions show no number or clear mark.
		if (type == MapFlagType.Skull)
		{
			SetClearFlag(false);
			NGUITools.SetActive(transform.FindChild("NumberLabel").gameObject, false);
		}
	}

	public void SetClearFlag(bool cleared)
	{
		NGUITools.SetActive(transform.FindChild("ClearSprite").gameObject, cleared);
	}

	public void SetFlagNumber(int number)
	{
		UILabel label = transform.FindChild("NumberLabel").GetComponent<UILabel>();
		label.text = number.ToString();
		NGUITools.SetActive(label.gameObject, true);
	}
}
