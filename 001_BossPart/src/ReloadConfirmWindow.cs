/*
 * Yes/No dialog offered after a socket error. Yes runs the stored callback and reconnects the
 * battle. No closes the network and switches to the web-view scene at the GvG ready URL.
 */
using System;
using UnityEngine;

public class ReloadConfirmWindow : MessageWindow
{
	
	private bool reConnecting = false;
	
	public static ReloadConfirmWindow CreateWindowYesNo(GameObject parentGameObject, string message, Action callback = null)
	{
		// yesCallback is static, so it is set before the component is added and is shared by every
		// instance; a second window replaces the first one's callback.
		yesCallback = callback;
		ReloadConfirmWindow window = parentGameObject.AddComponent<ReloadConfirmWindow>();
		window.OpenYesNo(message);
		return window;
	}
	
	private static Action yesCallback;

	// Use this for initialization
	public override void Awake ()
	{
		base.Awake();
	}
	
	// Use this for initialization
	public override void Start ()
	{
		base.Start();
	}
	
	// Update is called once per frame
	public override void Update ()
	{
		base.Update();
	}
	
	public void OpenYesNo(string message)
	{
		Open(message, SystemStrings.No, string.Empty, SystemStrings.Yes, string.Empty,
		     OnClickNoButton, null,
		     OnClickYesButton, null,
		     CallbackClosed, WINDOW_DEFAULT_SIZE_X, WINDOW_DEFAULT_SIZE_Y);
	}
	
	private void OnClickYesButton()
	{
		if (yesCallback != null) {
			yesCallback.Invoke();
		}
		reConnecting = true;
		GvGManager.instance.ReConnectBattle();
		Close();
	}
	
	private void OnClickNoButton()
	{
		reConnecting = false;
		
		GvGNetworkManager.instance.Close();
		
		Close();

		BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.GvGReadyURL;
		TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW);
	}
	
	private void CallbackClosed()
	{
		// After a reconnect the host object stays active. Otherwise it is deactivated, which for
		// NowLoadingWindowPanel hides the loading panel.
		if (!reConnecting) NGUITools.SetActive(gameObject, false);
	}
}
