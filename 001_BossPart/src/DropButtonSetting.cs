/*
 * On click, plays the select sound, finds the Scenes_StageDropList object and asks its controller
 * to show the drops for this button's selectType.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class DropButtonSetting : MonoBehaviour
{
	public StageDropListViewController.ENUM_DROP_TYPE selectType;

	public void OnClickDropButton()
	{
		SoundManager.PlaySelectSound();
		StageDropListViewController dropListView = GameObject.Find("Scenes_StageDropList").GetComponent<StageDropListViewController>();
		dropListView.DisplayDropChange(this.selectType);
	}
}
