/*
 * Wraps a UI button and its label. Create clones a template under a parent and passes the copy to
 * the callback before returning it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DebugScript_Button : MonoBehaviour
{
	[SerializeField]
	private Button button;

	public Button Button
	{
		get { return button; }
	}

	[SerializeField]
	private Text text;
	
	public Text Text
	{
		get { return text; }
	}


	public DebugScript_Button Create(DebugScript_Button templete, Transform parent, Action<DebugScript_Button> onFinish)
	{
		DebugScript_Button button = Instantiate(templete);
		button.transform.SetParent(parent);
		
		onFinish.Invoke(button);

		return button;
	}
}
