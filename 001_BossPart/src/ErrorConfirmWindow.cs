/*
 * Builds modal confirmation dialogs from a prefab under the UI frame and sets them up through
 * MessageWindow.Open. Each static CreateWindow call makes a new instance, stretches its background
 * to the screen resolution and returns the component. The Yes handler closes the network
 * connection and switches to the web view scene, while the No handler only closes the dialog.
 * Closing destroys the instantiated dialog object and deactivates the window.
 */
using UnityEngine;
using System;

public class ErrorConfirmWindow : MessageWindow
{
	public ErrorConfirmWindow() : base() {}
	
	static private ErrorConfirmWindow CreateWindow() {
		GameObject uiFrame				= GameObject.Find(UIManager.UIFRAME_PATH);
		GameObject window				= ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/DialogConfirmPanel");
		GameObject window_instance		= (GameObject)UnityEngine.Object.Instantiate( window );
		window_instance.transform.parent		= uiFrame.transform;
		// After reparenting, copies the prefab's local position and scale, so the dialog keeps its
		// prefab layout under the frame.
		window_instance.transform.localPosition	= window.transform.localPosition;
		window_instance.transform.localScale	= window.transform.localScale;
		UISprite backGround				= window_instance.transform.FindChild("Background").GetComponent<UISprite>();
		backGround.width  = Screen.currentResolution.width;
		backGround.height = Screen.currentResolution.height;
		window			= null;
		ErrorConfirmWindow msg_window = window_instance.AddComponent<ErrorConfirmWindow>();
		// back_ground is the whole instantiated dialog, so CallbackClosed removes the entire
		// window when it destroys it.
		msg_window.back_ground = window_instance;
		return msg_window;
	}

	static public ErrorConfirmWindow CreateWindowYesNo(string message)
	{
		ErrorConfirmWindow window = CreateWindow();
		window.OpenYesNo( message );
		return window;
	}
		
	static public ErrorConfirmWindow CreateWindowOKBack(string message)
	{
		ErrorConfirmWindow window = CreateWindow();
		window.OpenOKBack( message );
		return window;
	}
	
	static public ErrorConfirmWindow CreateWindowOKClose(string message)
	{
		ErrorConfirmWindow window = CreateWindow();
		window.OpenOKClose( message );
		return window;
	}
		
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{	
		base.Start();
	}
	
	public override void Update()
	{
		base.Update();
	}
	
	public void OpenYesNo( string message )
	{
		base.Open(message, SystemStrings.No, string.Empty, SystemStrings.Yes, string.Empty, OnClickNoButton, null, OnClickYesButton, null, this.CallbackClosed, WINDOW_DEFAULT_SIZE_X, WINDOW_DEFAULT_SIZE_Y);
	}

	public void OpenOKBack( string message )
	{
		// In OKBack, the Back button is wired to OnClickYesButton, so it also disconnects and
		// changes scene. In OKClose, the Close button only closes the dialog.
		base.Open(message, string.Empty, SystemStrings.Back, string.Empty, string.Empty, null, OnClickYesButton, null, null, this.CallbackClosed, WINDOW_DEFAULT_SIZE_X, WINDOW_DEFAULT_SIZE_Y);
	}

	public void OpenOKClose( string message )
	{
		base.Open(message, string.Empty, SystemStrings.Close, string.Empty, string.Empty, null, OnClickNoButton, null, null, this.CallbackClosed, WINDOW_DEFAULT_SIZE_X, WINDOW_DEFAULT_SIZE_Y);
	}

	private void OnClickYesButton()
	{
		// Closes the network connection and this dialog, then sets simple_webview_url to
		// GameWork.my_page before changing scene, so the web view scene can read the URL.
		GvGNetworkManager.instance.Close();
		this.Close();
		BaseSingleton<GameWork>.Instance.simple_webview_url = GameWork.my_page;
		TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW, false);
	}
	
	private void OnClickNoButton()
	{
		this.Close();
	}

	private void CallbackClosed()
	{
		if( back_ground != null )
		{
			GameObject.Destroy(this.back_ground);
		}
		NGUITools.SetActive(this.gameObject, false);
	}
}
