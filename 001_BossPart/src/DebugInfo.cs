/*
 * Shows build and server details in the GUIText named DebugInfo. On the scene named Top it
 * refreshes every frame, adding the user id once UID is above zero and the base URL only in debug
 * builds. On other scenes, debug builds show base URL and app version, and release builds destroy
 * the object.
 */
using System;
using UnityEngine;

public class DebugInfo : MonoBehaviour
{	
	private GUIText gui_text = null;					// 文字列表示
	private static bool is_debug;
	private int uid = -1;
	private string userIdStr = string.Empty;
	private GameObject go = null;
	private bool isTop = false;

	public int UID {
		get { return uid; }
		set { 
			uid = value; 
		}
	}
	
	void Awake()
	{
		userIdStr = string.Empty;
		isTop = false;
	}

	void Start()
	{
		go = GameObject.Find("DebugInfo");
		is_debug = UnityEngine.Debug.isDebugBuild; 
		gui_text = go.GetComponent<GUIText>();
		
		//トップページなら
		if("Top" == Application.loadedLevelName)
		{	
			isTop = true;
			DisplayInfoTopScene();
		}
		else if(go != null)
		{
			if(is_debug) gui_text.text = string.Empty;
			else Destroy(go);
		}
	}
	
	void Update ()
	{
		if(isTop){
			DisplayInfoTopScene();
		}else{
			if(is_debug == false) return;
			if(gui_text != null && !gui_text.text.Equals(CurrentBundleVersion.appVersion)){
				gui_text.text = "baseUrl:" + EnvironmentConfig.BaseURL + "\nappVersion:" + CurrentBundleVersion.appVersion;
			}
		}
	}

	void DisplayInfoTopScene()
	{
		if(!isTop) return;
		// userIdStr keeps its previous value, so the id line stays empty until UID is set above
		// zero.
		if(UID > 0){
			userIdStr = "UserId: " + UID;
		}
		if(is_debug){
			gui_text.text = userIdStr + "\nbaseUrl:" + EnvironmentConfig.BaseURL + "\nappVersion:" + CurrentBundleVersion.appVersion;
		}else{
			gui_text.text = userIdStr + "\nappVersion:" + CurrentBundleVersion.appVersion;
		}
	}
}
