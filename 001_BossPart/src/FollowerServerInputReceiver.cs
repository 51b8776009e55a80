/*
 * Saves a server IP typed into an NGUI input in PlayerPrefs under SERVER_IP on submit, then clears
 * the field. Empty text is ignored.
 */
using UnityEngine;

public class FollowerServerInputReceiver : MonoBehaviour {
	public UIInput uiInput;

	void Awake () {
		uiInput = gameObject.GetComponent<UIInput>();
	}

	public void OnSubmit() {
		string serverIp = UIInput.current.value;
		if (serverIp == string.Empty) {
			Debug.Log("text is null.");
			return ;
		}
		// The value is saved only while the field is selected, but the field is cleared either
		// way.
		if( uiInput.isSelected ) {
			PlayerPrefs.SetString("SERVER_IP", serverIp );
		}
		uiInput.value = string.Empty;
	}

	void OnInputChanged(GameObject sender){
		DebugUtils.Log("OnInputChanged");
	}
}
