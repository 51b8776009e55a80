/*
 * Keeps one instance across scene loads that draws recent AddLog text on screen; any later copy
 * destroys its own object in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugTestGUI : MonoBehaviour {
	
	static DebugTestGUI instance = null;

	List< string > logList = new List< string >();

	void Awake()
	{
		if( instance != null )
		{
			Destroy( this.gameObject );
			return ;
		}
		
		instance = this;
		DontDestroyOnLoad(this.gameObject);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{

	}

	static public void AddLog( string text )
	{
		// Only repeats in a row are skipped: A, A, B, A is stored as A, B, A. An instance must
		// already exist here.
		if( instance.logList.Count == 0 || instance.logList[instance.logList.Count-1] != text )
		{
			instance.logList.Add( text );
		}
	}

	void OnGUI()
	{
		int LogCount = 0;
		// Draws newest first, 15 pixels per row, and stops after 30 lines.
		for(int i = logList.Count-1;i>=0; i--)
		{
			GUI.Label(new Rect(10, 10 + (LogCount * 15), 500, 20), logList[i]);
            ++LogCount;
            if (LogCount >= 30)
            {
                break;
            }
		}
	}
}
