/*
 * Holds two scene controllers. MovieManager stops the background music and plays a full-screen
 * movie. It then changes scene: to a settings web view if isFromSetting was set beforehand, and to
 * the tutorial check otherwise. MultiplatformManage starts the SDK, registers with the GCM plugin
 * and, when enabled earlier, signs in to a game service. Its Update waits for sign-in to settle
 * and a registration ID to arrive, has a hidden web view report UUID, user agent and app version,
 * then loads Top; the public callback methods set the fields Update polls.
 */
using System;
using UnityEngine;
using System.Collections;


public class MovieManager : MonoBehaviour {
	
	private enum MovieState
	{
		Wait,
		Init,
		InitWait,
		Download,
		DownloadWait,
		Play,
		PlayWait,
		Finish,
		FinishWait,
	}
	
	/// <summary>
	/// Static so that code running before this scene can set it; it is cleared when read, so it
	/// applies to one playback.
	/// </summary>
	public static bool isFromSetting = false;
	
	//ダウンロード先のローカルファイル名
	private static string MovieFilePath { get { return Application.persistentDataPath + "/movie00.mp4"; } }
	
	
	void Awake () {
		if(SoundManager.Instance != null){
			SoundManager.StopBgm();
		}
	}

	void OnDestroy () {
		System.IO.File.Delete(MovieFilePath);
	}

	
	// Use this for initialization
	void Start () {
		DebugUtils.Log("not UNITY_IPHONE.");
		StartCoroutine(PlayMovie("movie00.mp4"));
	}
	
	IEnumerator PlayMovie(string videoPath){				
		// On handheld platforms this call pauses the app until the movie ends or is tapped away,
		// so the code after the yields runs after playback.
		Handheld.PlayFullScreenMovie (videoPath, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);		
		yield return new WaitForSeconds(0.5f);
		yield return new WaitForEndOfFrame ();		
		DebugUtils.Log ("movie finish!!");
		OnClick ();
	}
	
	// Update is called once per frame
	void Update () {	
	}
	
	void OnClick(){
		DebugUtils.Log ("OnClick");
		changeSceneToNext();
	}	
	
	void changeSceneToNext(){
		// The flag is reset before the scene change, so a later playback takes the tutorial path
		// unless the flag is set again.
		if(isFromSetting) {
			isFromSetting = false;
			BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.SetteiPageURL;
			MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW,BaseSingleton<GameWork>.Instance.simple_webview_url,string.Empty,null);
		}
		else {
			TFSceneManager.ChangeScene("TutorialCheck", false);
		}
	}
	
	
	//########################################-プラットフォーム依存メソッド-##################################################	
	
	void InitWaitCallBack(){		
	}
	
	void DownloadWaitCallBack(){		
	}
	
	void PlayWaitCallBack(){
	}
	
	void OnTapScreenCallBack(){
	}
	
	void ErrorCallBackName(string errorCode){
		DebugUtils.Log("Unity MovieManager errorCode" + errorCode);
	}
	
	
}


public class MultiplatformManage : MonoBehaviour
{
	private MessageWindow window;

	private enum STEP
	{
		INIT = 0,
		GETUUID,
		END,
		ERROR,
	}

	private STEP step;

	private AndroidJavaObject gcmPlugin;
	private AndroidJavaObject ggsPlugin;
	private string registrationid;

	private bool is_uuidInited = false;

	private bool isGameServiceLoging = false;
	private bool m_swError = false;

	// Use this for initialization
	void Awake()
	{
	}

	void Start()
	{
		Debug.Log("===================MultiPlatFormManagerStart=================");
		Initialize.SDK();
		m_swError = false;
		registrationid = null;
		GCMInit();
		isGameServiceLoging = false;
		// Sign-in is tried only when a previous success stored 1; until it answers, Update holds
		// off on the registration check.
		if (PlayerPrefs.GetInt("GamecenterEnable") == 1)
		{
			GameServiceAuth();
		}else{
		}
	}

	// Update is called once per frame
	void Update()
	{
		// INIT waits while sign-in is pending. A received registration ID then starts GetUUID, and
		// a registration error opens one error window and parks in ERROR; GETUUID moves on once
		// is_uuidInited is set.
		switch (step)
		{
			case STEP.INIT:
			// Any unlisted value is handled the same as INIT.
			default:
				if (!isGameServiceLoging)
				{
					if (registrationid != null)
					{
						is_uuidInited = false;
						GetUUID ();
						step = STEP.GETUUID;
					}else if (m_swError){
						// The window is scaled to 70% and put, with all its children, on the NGUI
						// layer; both of its buttons quit the app through OnErrorClose.
						window = gameObject.AddComponent<MessageWindowOk>();
						((MessageWindowOk)window).Open(SystemStrings.RegistrationIDErrorMessage, new MessageWindow.CallbackButton(OnErrorClose), new MessageWindow.CallbackButton(OnErrorClose), 720f, 300f);
						window.WindowObj.layer = LayerMask.NameToLayer("NGUI Layer");
						NGUITools.SetChildLayer(window.WindowObj.transform, LayerMask.NameToLayer("NGUI Layer"));
						Vector3 scale = window.WindowObj.transform.localScale;
						scale.x = 0.7f;
						scale.y = 0.7f;
						window.WindowObj.transform.localScale = scale;
						step = STEP.ERROR;
					}
				}
				break;
			case STEP.GETUUID:
				if (is_uuidInited)
				{
					step = STEP.END;
				}
				break;
			case STEP.END:
				// Step stays END, so NextScene is called every frame until the scene change takes
				// effect.
				NextScene();
				break;
			case STEP.ERROR:
				break;
		}
	}

	/**
	* 遷移
	*/
	private void NextScene()
	{
		TFSceneManager.ChangeScene("Top",false);
	}

	/**
	* エラー画面を閉じる
	*/
	private void OnErrorClose()
	{
		Debug.Log("OnErrorClose");
		Application.Quit();
	}

	//GameServiceの認証
	private void GameServiceAuth()
	{
		ggsPlugin = new AndroidJavaObject("com.ggs.gameservice.GameServicePlugin");
		ggsPlugin.Call("Init",name);
		// Set before any reply comes so Update waits; GameServiceIdCallback and
		// GameServiceLoginFailedCallback both clear it.
		isGameServiceLoging = true;
	}

	// GameService認証チェック完了返り値
	public void GameServiceInitCallback(string code)
	{
		if (ggsPlugin != null)
		{
			ggsPlugin.Call ("signIn");
		}
	}

	// GameServiceからID受け取り
	public void GameServiceIdCallback(string gameserviceid)
	{
		Debug.Log("=====GameServiceIdCallback");
		isGameServiceLoging = false;
		// Neither sign-in outcome is a registration error: Update goes on waiting for the
		// registration ID, or for its own error.
		PlayerPrefs.SetInt ("GamecenterEnable", 1);
		PlayerPrefs.SetString ("GameCenterPlayerID", gameserviceid);
	}

	// 現在GameServiceにログインしていない場合
	public void GameServiceLoginFailedCallback(string code)
	{
		Debug.Log("=====GameServiceLoginFailedCallback");
		isGameServiceLoging = false;
		// A failure turns off automatic sign-in, so the next Start skips GameServiceAuth.
		PlayerPrefs.SetInt ("GamecenterEnable", 0);
		PlayerPrefs.SetString ("GameCenterPlayerID", null);
	}

	// GCMの登録
	public void GCMInit()
	{
		Debug.Log("=====GCMInit");
		gcmPlugin = new AndroidJavaObject("com.rennoto.skyforce.unity.push.GCMPlugin");
		gcmPlugin.Call("Init", name, EnvironmentConfig.BaseURL, EnvironmentConfig.GCMSenderId);
		Debug.Log("=====GCMInit:close");
	}

	// GCMからregistreationidを受け取る
	public void RegistrationCallback(string registrationId)
	{
		Debug.Log("=====RegistrationCallback");
		// The plugin reports failure with this exact text instead of an ID; m_swError is set and
		// registrationid stays null, so Update shows the error window.
		if (registrationId.Equals("retry error!!!"))
		{
			m_swError = true;
		}else{
			registrationid = registrationId;
		}
	}

	public void GetUUID()
	{
		is_uuidInited = false;
		DebugUtils.Log("Initialize : GetUUID()");
		WebViewObject webViewObject;
		// A hidden, temporary web view, parented to this object, supplies the three values and is
		// destroyed once all have arrived.
		webViewObject = new GameObject ("WebViewObject").AddComponent<WebViewObject>();		
		webViewObject.transform.parent = this.transform;
		bool isGetUUID = false;
		bool isGetUserAgent = false;
		bool isGetAppVersion = false;
		webViewObject.baseUrl = EnvironmentConfig.BaseURL;
		// The three callbacks may come in any order: each sets its own flag, and whichever finds
		// the other two already set destroys the web view and sets is_uuidInited, which lets
		// Update reach END.
		webViewObject.GetUUID((uuid)=>{
			isGetUUID = true;
			DebugUtils.Log("uuid : "+uuid);
			BaseSingleton<GameWork>.Instance.uuid = uuid;

			if(isGetUserAgent && isGetAppVersion){
				DebugUtils.Log("Destroy(webViewObject);");
				Destroy(webViewObject.gameObject);
				is_uuidInited = true;
			}
		},(userAgent)=>{
			isGetUserAgent = true;
			DebugUtils.Log("userAgent : "+userAgent);
			BaseSingleton<GameWork>.Instance.userAgent = userAgent;

			if(isGetUUID && isGetAppVersion){
				DebugUtils.Log("Destroy(webViewObject);");
				Destroy(webViewObject.gameObject);
				is_uuidInited = true;
			}
		},(appVersion)=>{
			isGetAppVersion = true;
			DebugUtils.Log("appVersion : "+appVersion);
			CurrentBundleVersion.appVersion = appVersion;

			if(isGetUUID && isGetUserAgent){
				DebugUtils.Log("Destroy(webViewObject);");
				Destroy(webViewObject.gameObject);
				is_uuidInited = true;
			}
		});
		webViewObject.SetVisibility (false);
	}
}
