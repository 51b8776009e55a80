using UnityEngine;

public class DebugText : MonoBehaviour
{
	GUISkin mainmenuSkin;
	
	// Use this for initialization
	void Start ()
	{
		// The skin is created on Start, and OnGUI draws nothing with it.
		mainmenuSkin = new GUISkin();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void OnGUI()
	{
	}
}
