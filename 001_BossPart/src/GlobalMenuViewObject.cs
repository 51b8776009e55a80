using System;
using UnityEngine;

/// <summary>
/// Receives the global menu's button presses (sent to this object as a message with the button's
/// name) and passes the name to the menu's owner.
/// </summary>
public class GlobalMenuViewObject : MonoBehaviour
{
	private Action<string> callback;

	public void Init(Action<string> callback)
	{
		this.callback = callback;
	}

	public void OnButtonPressed(string buttonName)
	{
		if (callback != null)
		{
			callback(buttonName);
		}
	}
}
