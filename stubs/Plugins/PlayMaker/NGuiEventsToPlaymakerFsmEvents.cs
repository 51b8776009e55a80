// Stand-in for PlayMaker's NGUI add-on: NGuiEventsToPlaymakerFsmEvents, which turns an NGUI click into an event on its FSM.
using UnityEngine;

public class NGuiEventsToPlaymakerFsmEvents : MonoBehaviour
{
	public class Touch { public GameObject current; }

	/// <summary>The touch that sent the latest event (its current is the clicked object).</summary>
	public static Touch currentTouch;

	public PlayMakerFSM targetFSM;
	/// <summary>Event names; [0] is sent on click.</summary>
	public string[] customEventsValues = new string[1];

	void OnClick()
	{
		if (!enabled) return;
		string ev = customEventsValues.Length > 0 ? customEventsValues[0] : null;
		if (string.IsNullOrEmpty(ev)) return;
		currentTouch = new Touch { current = gameObject };
		PlayMakerFSM fsm = targetFSM != null ? targetFSM : GetComponent<PlayMakerFSM>();
		if (fsm != null) fsm.SendEvent(ev);
	}
}
