/*
 * Button handler toggles the target frame rate between 60 and 30 and relabels the button to show
 * the next switch; the object starts hidden.
 */
using UnityEngine;

public class DebugChangeFps : MonoBehaviour 
{
	/**
	*  ラベル
	*/
	public UILabel buttonLabel;

	private int currentFps;

	void Start()
	{
		currentFps = Application.targetFrameRate;
		gameObject.SetActive(false);
	}

	void OnChangeFpsButton()
	{
		// Any other rate, such as the unset value read in Start, switches to 60.
		if(currentFps == 60)
		{
			currentFps = 30;
			Application.targetFrameRate = currentFps;
			buttonLabel.text = "fps 30 -> 60";
		}
		else
		{
			currentFps = 60;
			Application.targetFrameRate = currentFps;
			buttonLabel.text = "fps 60 -> 30";
		}
	}
}
