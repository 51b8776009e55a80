/*
 * Runs the title screen. Awake resets the static uid, runs startup checks, sizes the screen and
 * prepares user data. Start plays the BGM, hides debug-only UI, shows the app version and starts a
 * one-second timer that fades the title in. Tapping start fetches terms info through
 * TopTermsManager when no user id is known, opens the terms window when needed, and otherwise
 * continues with the Download scene queued. The other buttons store a URL in GameWork and switch
 * through ChangeScene, which opens the simple web view unless a next-next scene was set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TopManager : MonoBehaviour
{
    public TweenAlpha tweenAlpha;
    public UITexture titleTexture;
    private bool isTimeout;
	public GameObject switchMenu;
	public GameObject menuBtn;
	public GameObject inquiryBtn;
	public GUIText guiTextAppVer;
	public GameObject settingMenu;

	public static int uid = -1;

    [SerializeField] UILabel appVersionLabel;
	
	void Awake()
	{
		// Reset on every Awake because static fields keep their value across scene loads.
		uid = -1;
		Initialize.Check();
        MypageNguiSetting.ResizeScreen();
        if (EnvironmentConfig.Environment == EnvironmentConfig.EnvironmentType.Production)
        {
			RightSegmentPlugin.send("login");
		}

		// If the singleton is unavailable, the buffer, date table and reservation setup is
		// skipped, but the checks and screen sizing above have already run.
		UserDataManager userDataManager = BaseSingleton<UserDataManager>.Instance;
		if(userDataManager == null){
			return;
		}

		BaseSingleton<UserDataManager>.Instance.newUserDataBuffer();
		BaseSingleton<UserDataManager>.Instance.initDateTable();
		BaseSingleton<UserDataManager>.Instance.CheckPatternForReservation("All");
    }
    
	// Use this for initialization
	void Start () {

		SoundManager.PlayBgm("bgm_1001");

        //デバッグボタン
		if(!Debug.isDebugBuild){
			// The path must exist in the scene, because the result of Find is used without a null
			// check.
			GameObject debugBtn = GameObject.Find ( UIManager.UIFRAME_PATH + "Panel_Title/Anchor_TopLeft/Button_Debug" );
			debugBtn.SetActive(false);
		}

		GameObject btnConfig = GameObject.Find ( UIManager.UIFRAME_PATH + "Panel_Title/Anchor_BottomRight/Button_Config/" );
		// Overrides the first custom event, so the config button sends "OpenAndroidMenu" to its
		// PlayMaker FSM.
		btnConfig.GetComponent<NGuiEventsToPlaymakerFsmEvents>().customEventsValues[0] = "OpenAndroidMenu";

        appVersionLabel.text = "APP VERSION: " + CurrentBundleVersion.GetAppVersion();

        // After 1.0 seconds, TimeOut sets isTimeout and enables tweenAlpha, so the title fades in
        // even if no texture ever arrives.
        StartCoroutine(TimeOut(1.0f));
		
		DestoryDebugSwitchEnv ();
	}

	private IEnumerator LoadTitleText()
	{
		string url = AssetBundleDef.GetDownloadURL ( "Title_text.png" );
		using (WWW www = HttpClient.CreateWWW(url))
		{
			yield return www;
			// Once the timeout has fired, a late texture is dropped so the image doesn't change
			// during the fade. On a download error the existing texture stays.
			if(isTimeout == false)
			{
				if (www.error == null)
				{
					titleTexture.mainTexture = www.texture;
				}
			}
		}

		yield return new WaitForEndOfFrame();

		tweenAlpha.enabled = true;
	}

	private IEnumerator TimeOut(float timeout)
	{
        yield return new WaitForSeconds(timeout);

		isTimeout = true;

		tweenAlpha.enabled = true;
    }

	private IEnumerator GetUserTerms()
	{
		TopTermsManager.GetUserTermsInfo();
		// Polls once per frame until loading ends. A UserId still at -1 after that means the fetch
		// failed, and an error popup is shown.
		while (TopTermsManager.IsLoading)
		{
			yield return null;
		}
		if (TopTermsManager.UserId == -1)
		{
			TopTermsManager.OpenErrorPopup(OnGetUserTermsError);
			Debug.Log("利用規約の取得に失敗");
		}
		yield return null;
	}
	private void OnGetUserTermsError()
	{
	}

	private void NextScene()
	{
        // ChangeScene reads this through GetNextNextScene, so the move goes to Download instead of
        // the web view.
        BaseSingleton<GameWork>.Instance.next_next_scene = "Download";
        changeSceneToNext();
	}

	//スタートボタンを押したとき
	public void OnStartClick()
	{
		// Taps are ignored while terms are loading. A tap with no user id only starts the fetch,
		// so the player must tap again to move on.
		if (TopTermsManager.IsLoading)
		{
			return;
		}
		if (TopTermsManager.UserId == -1)
		{
			StartCoroutine(GetUserTerms());
			return;
		}
        if (TopTermsManager.IsNeedTermsWindow())
        {
            TopTermsManager.OpenWindow();
        }
        else
        {
            NextScene();
        }
    }

    // データクリア確認ダイアログを表示
    private MessageWindow window;
    public void OnClearCache()
    {
		settingMenu.GetComponent<PlayMakerFSM>().SendEvent("CloaseEnvMenu");

        string _text = "[b]データ修復をしてよろしいですか？[/b]\n\n\nデータ修復を行うと、\nデータの再ダウンロードも実行されます。\n通信に時間がかかる場合があります。\n通信環境の良い場所で行ってください。";
        // window holds the open dialog so the yes/no handlers can close it. The close callbacks
        // set it back to null.
        window = gameObject.AddComponent<MessageWindowYesNo>();
        ((MessageWindowYesNo)window).Open(_text, OnClearYes, OnClearNo, OnCloseClearWindow, 720f, 420f);
    }
    private void OnClearYes()
    {
        SoundManager.PlaySound("se_0002");

        GameWork.CacheClear();

        this.window.Close();
    }
    private void OnClearNo()
    {
        SoundManager.PlaySound("se_0002");
        DebugUtils.Log("No");
        this.window.Close();
    }
    private void OnClearOk()
    {
        SoundManager.PlaySound("se_0002");
        DebugUtils.Log("No");
        this.window.Close();
    }
    bool isClean = false;
    bool isCleanCache = false;
    private void OnCloseClearWindow()
    {
        DebugUtils.Log("OnCloseWindow");

        window = null;
        // Returns early unless isClean is true. When it is true, the loading indicator shows until
        // Caching.ready, and then the completion dialog opens.
        if(!isClean) return;

        if (isCleanCache)
        {
            DebugUtils.Log("cache clear!");

        }
        else
        {
            DebugUtils.Log("none");
        }

        isClean = false;

        BaseSingleton<Loading>.Instance.SetActive(true);
        while (!Caching.ready)
        {
        }
        BaseSingleton<Loading>.Instance.SetActive(false);

        window = gameObject.AddComponent<MessageWindowOk>();

        ((MessageWindowOk)window).Open("データ修復が完了しました。\n\n次回ログイン時にデータダウンロードが発生します。\nご注意ください。",
                                       OnClearOk, OnCloseWindow, 760f, 320f
                                       );
    }
    private void OnCloseWindow()
    {
        DebugUtils.Log("OnCloseWindow");

        window = null;
    }


	// WebViewで機種変更ページを表示
	public void OnChangeDeviceClick()
	{
		DebugUtils.Log("OnChangeDeviceClick");
		// The web view scene reads simple_webview_url. ChangeScene goes there only when
		// GetNextNextScene returns an empty string.
		BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.DevicePageURL;
		changeSceneToNext();
	}

    // 複数端末で共有するとどうなる？
    public void OnChangeMultiDeviceClick()
    {
		DebugUtils.Log("OnChangeMultiDeviceClick");
        BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.MultiDevicePageURL;
        changeSceneToNext();
	}

    public void OnDebugClick()
    {
		DebugUtils.Log("OnDebugClick");
		BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.DebugPageURL;
		changeSceneToNext();
    }

	// 開発用
	public void OnPrefsClearClick()
	{
		PlayerPrefs.DeleteKey("MasterDataUpdateAt");
		DebugUtils.Log ("OnPrefsClearClick");
	}

	private void changeSceneToNext()
	{
        SoundManager.PlaySound("se_0002");
        ChangeScene();
	}

	private void OnPlaySound()
	{
        SoundManager.PlaySound("se_0002");
    }

	// 次のシーンに遷移する処理
	private void ChangeScene()
	{
		string nextScene = string.Empty;
		// For example, after NextScene sets "Download" that scene wins. With an empty value,
		// SIMPLE_WEBVIEW is used.
		if ( string.Empty != BaseSingleton<GameWork>.Instance.GetNextNextScene () )
		{
			nextScene = BaseSingleton<GameWork>.Instance.GetNextNextScene ();
		}
		else
		{
	        nextScene = TFSceneManager.SIMPLE_WEBVIEW;
		}
		
		TFSceneManager.ChangeScene(nextScene);
	}

	private void DestoryDebugSwitchEnv()
	{
		// Start calls this in every build, so the environment switch menu and its button are
		// removed whenever they are assigned.
		if (switchMenu != null)
		{
			GameObject.Destroy (switchMenu);
		}
		
		if (menuBtn != null)
		{
			GameObject.Destroy (menuBtn);
		}
	}

	void OnDestroy () {
	}

	public void OpenInquryWindow()
	{
		// Appends "/help/inquiry?top=1" to BaseURL and opens the page in the web view, the same
		// way as the other link buttons.
		BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.BaseURL + "/help/inquiry?top=1";
		changeSceneToNext();

	}
}
