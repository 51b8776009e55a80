using System;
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

	public void Close(Action onClosed)
	{
		IsOpen = false;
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
