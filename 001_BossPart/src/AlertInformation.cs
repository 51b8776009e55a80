/*
 * On OK, plays the select sound, hides the alert and, when a MissionManager instance exists, turns
 * its back button on again.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class AlertInformation : MonoBehaviour
{
	public UILabel titleLabel;

	public UILabel messageLabel;

	public void OnClickOkButton()
	{
		SoundManager.PlaySelectSound();
		base.gameObject.SetActive(false);
		MissionManager instance = MissionManager.instance;
		if (instance != null)
		{
			instance.BackButtonOn();
		}
	}
}
