/*
 * Handles a world button by playing the select sound and switching MissionManager to the MAP page,
 * passing a data array whose slot 3 holds the world id taken from the clicked object's name.
 */
using System;
using UnityEngine;

public class AirForceButton : MonoBehaviour
{
	public UITexture buttonTextture;

	public UILabel buttonLabel;

	public string airSpaceID;

	public int mapStartFlagCount;

	public void OnClickButton(GameObject obj)
	{
		SoundManager.PlaySelectSound();
		DebugUtils.Log("AirForceButton=" + obj.name);
		// Slot 0 holds the WORLD page name and slot 3 the button name with Button_World removed,
		// so Button_World2 yields 2; the last slot is 0 and the rest are null.
		object[] data = new object[]
		{
			MissionManager.PageName.WORLD.ToString(),
			null,
			null,
			obj.name.Replace("Button_World", string.Empty),
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			0
		};
		// Copied to the shared MissionWork singleton before the page change.
		BaseSingleton<MissionWork>.Instance.mapStartFlagCount = this.mapStartFlagCount;
		MissionManager.instance.ChangeScenes(MissionManager.PageName.MAP.ToString(), data);
	}
}
