/*
 * Limits the chat input to 30 characters. On submit it posts non-empty text through GvGManager,
 * but only while the input is selected, and then clears the field.
 */
using UnityEngine;
using GvG;

public class GvGChatInputReceiver : MonoBehaviour {

	UIInput uiInput = null;

	void Awake()
	{
		GameObject inputButton = GameObject.Find(UIManager.UIFRAME_PATH + "LogsPanel/Anchor Bottom Right/Logs/Buttons/CommentInputButton");
		if (inputButton != null)
		{
			uiInput = inputButton.GetComponent<UIInput>();
			uiInput.characterLimit = 30;
		}
	}

	public void OnSubmit()
	{
		string message = UIInput.current.value;
		if (message == string.Empty)
		{
			return;
		}

		// If the field is not selected, a submit still clears the text but posts nothing.
		if (uiInput.isSelected)
		{
			GvGManager.instance.EmitBBSPost(message);
		}
		uiInput.value = string.Empty;
	}

	private void OnInputChanged( GameObject sender )
	{
		DebugUtils.Log("OnInputChanged");
	}
}
