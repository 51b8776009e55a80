/*
 * Startup driver that survives scene loads and advances a step enum once per frame in Update. It
 * shows the common object after one second and adds NotificationServiceManager, then passes two
 * flag waits. After at least two seconds it plays a fade-out animation, and once that stops it
 * changes to the previous scene, or to "Fox" when there is none. Awake registers the static
 * instance, calls SDK, targets 30 fps and initializes EnvironmentConfigBase. Check sends the game
 * back to this scene when no instance exists.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Initialize : MonoBehaviour 
{
	/// <summary>
	/// Seconds, measured on waitTime from Awake, before NEXT_SCENE may start the fade-out.
	/// </summary>
	const float WAIT_TIME = 2f;
	/// <summary>
	/// Set to 0 in Awake and grown by Time.deltaTime on every Update; both the one-second check in
	/// COMMON_ACTIVE and the WAIT_TIME check read it.
	/// </summary>
	private float waitTime;

#pragma warning disable
	[SerializeField]
	private GameObject common;
	[SerializeField]
	private Animation anim;
#pragma warning restore

	private enum STEP
	{
		INIT,
		COMMON_ACTIVE,
		READ_CONFIG,
		INIT_DOWNLOAD,
        INIT_NOTIFICATION,
		INIT_SOCIAL_ID,
		WAIT_SOCIAL_ID,
		INIT_APP_IDS,
		WAIT_APP_IDS,
		UPDATE_DOWNLOAD,
		INIT_SOUND,
		INIT_GVG,
		NEXT_SCENE,
		END,
	};
	private STEP step;
	readonly string first_scene_name	= "Fox";
    /// <summary>
    /// Becomes true when the fade-out starts, not when the scene changes, and IsFinish reports it.
    /// </summary>
    bool is_finish = false;

    # region DebugModeSetting

	bool isFinishedSocialId;
	bool isFinishedGetAppIdentifier;

	/// <summary>
	/// Set in Awake; Instance, Get and Check all read this field.
	/// </summary>
	private static Initialize initialize = null;
	public static Initialize Instance { get { return initialize; } }
	public static Initialize Get() { return initialize; }

    public static void Check()
    {
		// Time.deltaTime scales with timeScale, so a timeScale of 0 would stop waitTime from
		// growing and hold the step machine.
		Time.timeScale = 1;

        // With no Initialize alive, the Initialize scene is loaded; SDK is called in either case.
        if (Instance == null)
        {
            TFSceneManager.ChangeScene("Initialize", false);
        }

        SDK();
    }

    #endregion

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Awake()
    {
        // Set in Awake so Instance is available before Start methods in the same load run.
        initialize = this;
		is_finish = false;
		// Keeps this object, and with it Instance and the step machine, alive across the scene
		// change it starts.
		DontDestroyOnLoad( this.gameObject );

        SDK();

		waitTime = 0;
		// Update, and so the step machine, runs at this frame target.
		Application.targetFrameRate = 30;

		// サーバー情報
        EnvironmentConfigBase.Init();
		
		step = STEP.INIT;
    }

	void Start()
	{
		DebugUtils.Log ("Initialize Start.");

		// 3.7.0~ アセットバンドル倍増対応
		StartCoroutine(SetCachingSizeLmiit());
	}

	IEnumerator SetCachingSizeLmiit()
	{
		// Caching.ready is polled each frame, and the limit is set only after caching is ready.
		while(Caching.ready == false)
		{
			yield return null;
		}
		// バージョンアップだけの実装を入れる
		DebugUtils.Log ("Caching.maximumAvailableDiskSpace = 1.5GB");
		// 1.5 × 1024 × 1024 × 1024 = 1,610,612,736 bytes, computed as a double and cast to long.
		Caching.maximumAvailableDiskSpace = (long)(1.5 * 1024 * 1024 * 1024);
	}

	/// <summary>
	/// 更新処理
	/// 初期化処理はここで行う
	/// </summary>
	void Update()
	{
		waitTime += Time.deltaTime;

		switch (step)
		{
        case STEP.INIT:
			// 共通Prefabの名前を決める
			BaseSingleton<GameWork>.Instance.my_ship_info.SetDefaultPrefabName();
			step = STEP.COMMON_ACTIVE;
			break;

		case STEP.COMMON_ACTIVE:
        	// waitTime counts from Awake, so the common object appears about one second after
        	// startup.
        	if( waitTime < 1f )
            {
            	break;
            }
			common.SetActive(true);
			// The common object is kept across scene loads, like this one.
			DontDestroyOnLoad(common);
			step = STEP.READ_CONFIG;
			break;

		// READ_CONFIG and INIT_DOWNLOAD, like UPDATE_DOWNLOAD, INIT_SOUND and INIT_GVG later, only
		// move to the next step, so each takes one frame.
		case STEP.READ_CONFIG:
			step = STEP.INIT_DOWNLOAD;
			break;

		case STEP.INIT_DOWNLOAD:
			step = STEP.INIT_NOTIFICATION;
			break;

        case STEP.INIT_NOTIFICATION:
            // Added to this persistent object, so it survives scene changes as well.
            gameObject.AddComponent<NotificationServiceManager>();
            step = STEP.INIT_SOCIAL_ID;
			break;
		case STEP.INIT_SOCIAL_ID:
			// LocalUserIdが変わることがあるので、
			// フラグをチェックしながら、localUserIdを上書きして行く
			GetSocialLocalUserId();
			// GetSocialLocalUserId sets isFinishedSocialId at once, so WAIT_SOCIAL_ID passes on
			// the next frame.
			step = STEP.WAIT_SOCIAL_ID;
			break;
		case STEP.WAIT_SOCIAL_ID:
			if(isFinishedSocialId == true)
			{
				step = STEP.INIT_APP_IDS;
			}
			break;

		case STEP.INIT_APP_IDS:
			GetAppIdentifier();
			// GetAppIdentifier likewise sets its flag at once, so WAIT_APP_IDS passes on the next
			// frame.
			step = STEP.WAIT_APP_IDS;
			break;
		case STEP.WAIT_APP_IDS:
			if(isFinishedGetAppIdentifier == true)
			{
				step = STEP.UPDATE_DOWNLOAD;
			}
			break;
		
		case STEP.UPDATE_DOWNLOAD:
			step = STEP.INIT_SOUND;
			break;


		case STEP.INIT_SOUND:
			step = STEP.INIT_GVG;
			break;

		case STEP.INIT_GVG:
			step = STEP.NEXT_SCENE;
			break;
		

		case STEP.NEXT_SCENE:
            // With WAIT_TIME at 2 and waitTime counting from Awake, the fade never starts before
            // two seconds, however quickly the earlier steps finish.
            if( waitTime < WAIT_TIME )
            {
            	break;
            }

            // is_finish makes Play run once; later frames only wait for IsPlaying to turn false.
            if (is_finish == false)
            {
                anim.Play("Initialize_FadeOut_Anim");
                is_finish = true;
			}

            if (anim.IsPlaying("Initialize_FadeOut_Anim") == true)
			{
				break;
			}

            // When TFSceneManager reports no previous scene name, "Fox" is loaded; otherwise the
            // previous scene is loaded again.
            if (TFSceneManager.GetPrevSceneName() == string.Empty)
            {
                DebugUtils.Log("SceneManager.ChangeScene(" + first_scene_name + ")");
                TFSceneManager.ChangeScene(first_scene_name, false);
            }
            else
            {
                DebugUtils.Log("SceneManager.ChangeScene(" + TFSceneManager.GetPrevSceneName() + ")");
                TFSceneManager.ChangeScene(TFSceneManager.GetPrevSceneName(), false);
            }

			// A full garbage collection is forced once, after the scene change has been requested.
			System.GC.Collect();
			step = STEP.END;
			break;

		case STEP.END:
			break;

		default:
			break;
		}
	}

    public bool IsFinish()
    {
        return is_finish;
    }

    /// <summary>
    /// Outside Production nothing is sent; an exception from the plugin call is logged and not
    /// rethrown, so Awake and Check carry on.
    /// </summary>
    public static void SDK()
    {
        //リリース環境では、GAの初期化を行う。それ以外は抑制する。
        if(EnvironmentConfig.Environment == EnvironmentConfigBase.EnvironmentType.Production)
        {
            try
            {
                FoxPlugin.sendStartSession();
            }
            catch(Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

	void GetSocialLocalUserId()
	{
		isFinishedSocialId = true;
	}

	/// <summary>
	/// SocialのUserIDを取得
	/// </summary>
	void SocialLocalUserId()
	{
		if(PlayerPrefs.GetInt("GamecenterEnable", 0) == 1)
		{
			isFinishedSocialId = false;
			if(Social.localUser != null)
			{
				Social.localUser.Authenticate(
					(bool success) => {
						if(success == true)
						{
							DebugUtils.Log("Social.localUser.id:" + Social.localUser.id);
							PlayerPrefs.SetInt("GamecenterEnable", 1);
							PlayerPrefs.SetString("GameCenterPlayerID", Social.localUser.id);
						}
						else
						{
							DebugUtils.Log("non Social.localUser.id");
							PlayerPrefs.SetInt("GamecenterEnable", 0);
							PlayerPrefs.SetString("GameCenterPlayerID", null);
						}
						isFinishedSocialId = true;
					}
				);
			}
		}
	}

	void GetAppIdentifier()
	{
		isFinishedGetAppIdentifier = true;
	}

	void AppIdentifier()
	{
		isFinishedGetAppIdentifier = false;
		HttpObject httpObject = new GameObject("HttpObject").AddComponent<HttpObject> ();
		httpObject.transform.parent = this.transform;
		// ゲームセンターでサインインした場合はUUIDをゲームセンターIDにする
		httpObject.SetGameCenterPlayerID(PlayerPrefs.GetString("GameCenterPlayerID", null));
		string app_id_1 = httpObject.GetDesUUID ();
		string app_id_2 = httpObject.GetHashUUID ();
		string app_id_3 = httpObject.GetDesDeviceToken ();
		string app_id_4 = httpObject.GetEncodedGameCenterPlayerID();
		string userAgent = httpObject.GetUserAgent();
		string appVersion = httpObject.GetAppVersion();
		PlayerPrefs.SetString ("EncryptedDeviceUUID", app_id_1);			// 暗号化端末UUID
		// 1.13.3 rebuild の都合で、HashUUIDを暗号化端末UUID扱いに修正
		BaseSingleton<GameWork>.Instance.uuid = app_id_2;					// 生端末UUID
		PlayerPrefs.SetString ("EncryptedDeviceToken", app_id_3);			// 暗号化端末トークン
		PlayerPrefs.SetString ("EncodeGameCenterPlayerID", app_id_4);		// 暗号化ゲームセンターID
		BaseSingleton<GameWork>.Instance.userAgent = userAgent;				//UserAgent
		CurrentBundleVersion.appVersion = appVersion;
        DebugUtils.Log(
            "app_id_1:" + app_id_1 + "\n" +
			"app_id_2:" + app_id_2 + "\n" +
			"app_id_3:" + app_id_3 + "\n" +
			"app_id_4:" + app_id_4 + "\n" +
            "userAgent:" + userAgent + "\n" +
            "appVersion:" + appVersion
        );
        //実機のトークンを取得忘れていた
        StartCoroutine(DeviceToken());

		DebugUtils.Log("Destroy(httpObject);");
		Destroy( httpObject.gameObject );

		isFinishedGetAppIdentifier = true;
	}

	IEnumerator DeviceTokenFromNative( )
	{
		int loop_flg = 0;

		string deviceToken = null;
		string desDeviceToken = null;

        HttpObject httpObject = new GameObject("HttpObject").AddComponent<HttpObject> ();
        httpObject.transform.parent = this.transform;

        while (loop_flg == 0)
        {
            yield return null;

            if (loop_flg == 0)
            {
                loop_flg = httpObject.CheckDeviceToken();

                if (loop_flg != 0)
                {
                    if (loop_flg == 1)
                    {
                        DebugUtils.Log("DeviceTokenFromNative: success!!");

                        deviceToken = httpObject.GetDeviceToken();
                        httpObject.SetDeviceToken(deviceToken);
                        desDeviceToken = httpObject.GetDesDeviceToken();

                        PlayerPrefs.SetString("EncryptedDeviceToken", desDeviceToken);

                        // 通信機能クラスは解放しておく
                        Destroy(httpObject.gameObject);
                    }
                }
            }
        }
    }

    IEnumerator DeviceToken()
    {
        string deviceToken = null;

        while(deviceToken == null)
        {
            yield return null;

            if (deviceToken == null)
            {
                if(NotificationServiceManager.instance != null)
                {
                    deviceToken = NotificationServiceManager.instance.deviceToken;
                    if(deviceToken != null)
                    {
                        DebugUtils.Log("deviceToken:" + deviceToken);
                        HttpObject httpObject = new GameObject("HttpObject").AddComponent<HttpObject>();
                        httpObject.transform.parent = this.transform;
                        httpObject.SetDeviceToken(deviceToken);

                        string desDeviceToken = httpObject.GetDesDeviceToken();
                        DebugUtils.Log("desDeviceToken : " + desDeviceToken);

                        PlayerPrefs.SetString("EncryptedDeviceToken", desDeviceToken);

                        DebugUtils.Log("Destroy(httpObject);");
                        Destroy(httpObject.gameObject);
                    }
                }
            }
        }
    }
}
