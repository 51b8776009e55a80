/*
 * Shows a popup with a message and up to two buttons, all found by path under the child
 * "PopupWindow" on first access and cached in the private fields. Open stores the callbacks, lays
 * out and shows or hides each button, then activates the object. Each button handler runs its
 * stored callback and then deactivates the object.
 */
using UnityEngine;
using System;

public class PopupWindow : MonoBehaviour
{

	[SerializeField]
	private int buttonSpace = 150;

	private UIButton yesButton;
	private UIButton noButton;
	private UILabel yesButtonLabel;
	private UILabel noButtonLabel;
	private UILabel messageLabel;

	private Action OnYesButtonCallback;
	private Action OnNoButtonCallback;

	public UIButton YesButton
	{
		get
		{
			if(yesButton == null)
			{
				yesButton = gameObject.transform.Find("PopupWindow/Button_Yes").GetComponent<UIButton>();
			}

			return yesButton;
		}
	}

	public UIButton NoButton
	{
		get
		{
			if(noButton == null)
			{
				noButton = gameObject.transform.Find("PopupWindow/Button_No").GetComponent<UIButton>();
			}

			return noButton;
		}
	}
	

	private UILabel YesButtonLabel
	{
		get
		{
			if(yesButtonLabel == null)
			{
				yesButtonLabel = YesButton.transform.Find("Label").GetComponent<UILabel>();
			}

			return yesButtonLabel;
		}
	}

	private UILabel NoButtonLabel
	{
		get
		{
			if(noButtonLabel == null)
			{
				noButtonLabel = NoButton.transform.Find("Label").GetComponent<UILabel>();
			}

			return noButtonLabel;
		}
	}

	public string YesButtonText {
		get {
			return YesButtonLabel.text;
		}	
		set {
			YesButtonLabel.text = value;
		}	
	}
	public string NoButtonText {
		get {
			return NoButtonLabel.text;
		}	
		set {
			NoButtonLabel.text = value;
		}	
	}

	private UILabel MessageLabel
	{
		get
		{
			if(messageLabel == null)
			{
				messageLabel = gameObject.transform.Find("PopupWindow/Label_Message").GetComponent<UILabel>();
			}

			return messageLabel;
		}
	}

	public string MessageText {
		get {
			return MessageLabel.text;
		}	
		set {
			MessageLabel.text = value;
		}	
	}

	/// <summary>
	/// Button label text must be set before this runs, because a button whose label is empty loses
	/// its callback whatever was passed.
	/// </summary>
	private void SetCallback(Action yes, Action no)
	{
		if(YesButtonText != null && YesButtonText.Length > 0)
		{
			OnYesButtonCallback = yes;
		}
		else
		{
			OnYesButtonCallback = null;
		}
		
		if(NoButtonText != null && NoButtonText.Length > 0)
		{
			OnNoButtonCallback = no;
		}
		else
		{
			OnNoButtonCallback = null;
		}

		// Layout follows the stored callbacks, not the arguments. A single button is centred at x
		// = 0. If both callbacks are null, both buttons are still positioned but then hidden.
		if(OnYesButtonCallback != null && OnNoButtonCallback == null)
		{
			Vector3 pos = YesButton.gameObject.transform.localPosition;
			pos.x = 0;
			YesButton.gameObject.transform.localPosition = pos;
		}
		else if(OnYesButtonCallback == null && OnNoButtonCallback != null)
		{
			Vector3 pos = NoButton.gameObject.transform.localPosition;
			pos.x = 0;
			NoButton.gameObject.transform.localPosition = pos;
		}
		else
		{
			Vector3 pos = YesButton.gameObject.transform.localPosition;
			pos.x = -buttonSpace;
			YesButton.gameObject.transform.localPosition = pos;
			
			pos = NoButton.gameObject.transform.localPosition;
			pos.x = buttonSpace;
			NoButton.gameObject.transform.localPosition = pos;
		}


		YesButton.gameObject.SetActive(OnYesButtonCallback != null);
		NoButton.gameObject.SetActive(OnNoButtonCallback != null);
	}

	/// <summary>
	/// OnNoButton defaults to null, which leaves only a centred Yes button.
	/// </summary>
	public void Open(Action OnYesButton,Action OnNoButton = null)
	{
		SetCallback(OnYesButton,OnNoButton);
		
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}


	
	/// <summary>
	/// The callback is invoked without a null check, so this relies on the button being hidden
	/// whenever its callback is null.
	/// </summary>
	public void OnYesButton()
	{
		OnYesButtonCallback();
		Close();
	}

	public void OnNoButton()
	{
		OnNoButtonCallback();
		Close();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
