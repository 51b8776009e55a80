/*
 * Turns full-screen off, then back on 0.1 seconds later, through the instance that Awake registers
 * before RepairScreen can work.
 */
using UnityEngine;

public class AndroidScreenChecker : MonoBehaviour {

	private static AndroidScreenChecker instance = null;

	public static void RepairScreen ()
	{
		Screen.fullScreen = false;
		instance.Invoke("FullScreenOff", 0.1f);
	}

	private void FullScreenOff ()
	{
		Debug.Log("FullScreenOff");
		Screen.fullScreen = true;
	}


	void Awake(){
		instance = this;
	}

}
