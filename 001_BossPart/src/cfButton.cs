using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button that sends its targets a message (with itself as the argument) on a tap or when it
/// has been held down for a long tap.
/// </summary>
public class cfButton : MonoBehaviour
{
	public enum ButtonTrigger
	{
		Tap,
		LongTap
	}

	private const float LONG_TAP_TIME = 0.5f;

	[System.Serializable]
	private class ButtonEvent
	{
		public GameObject target;
		public string functionName;
		public ButtonTrigger trigger;
	}

	[SerializeField]
	private List<ButtonEvent> events = new List<ButtonEvent>();
	private bool isPressed = false;
	private bool longTapSent = false;
	private float pressTime = 0f;

	public void AddEvent(GameObject target, string functionName, ButtonTrigger trigger)
	{
		events.Add(new ButtonEvent { target = target, functionName = functionName, trigger = trigger });
	}

	public void ClearEvent()
	{
		events.Clear();
	}

	private void OnPress(bool pressed)
	{
		isPressed = pressed;
		longTapSent = false;
		pressTime = Time.realtimeSinceStartup;
	}

	private void OnClick()
	{
		if (!longTapSent)
		{
			Send(ButtonTrigger.Tap);
		}
	}

	private void Update()
	{
		if (isPressed && !longTapSent && Time.realtimeSinceStartup - pressTime >= LONG_TAP_TIME)
		{
			longTapSent = true;
			Send(ButtonTrigger.LongTap);
		}
	}

	private void Send(ButtonTrigger trigger)
	{
		foreach (ButtonEvent e in events.ToArray())
		{
			if (e.trigger == trigger && e.target != null)
			{
				e.target.SendMessage(e.functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
