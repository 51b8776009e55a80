using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The window that shows the master data download's progress.
/// </summary>
public class MasterDataPopUpHandler : MonoBehaviour
{
	// The caller's progress runs to 20: ten for the download, ten for the update and load.
	private const float PROGRESS_MAX = 20f;

	public UILabel titleLabel;
	public UILabel messageLabel;
	public UISlider progressBar;

	public bool IsOpen { get; private set; }

	public void Open()
	{
		gameObject.SetActive(true);
		IsOpen = true;
	}

	// The window's close animation; the caller hears of the close after it.
	private const float CLOSE_TIME = 0.2f;

	public void Close(Action onClosed)
	{
		IsOpen = false;
		StartCoroutine(Closing(onClosed));
	}

	private IEnumerator Closing(Action onClosed)
	{
		yield return new WaitForSeconds(CLOSE_TIME);
		gameObject.SetActive(false);
		if (onClosed != null)
		{
			onClosed();
		}
	}

	public void SetTitle(string title)
	{
		titleLabel.text = title;
	}

	public void SetMessage(string message)
	{
		messageLabel.text = message;
	}

	public void SetProgress(float progress)
	{
		progressBar.value = Mathf.Clamp01(progress / PROGRESS_MAX);
	}
}
