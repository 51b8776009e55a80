/*
 * Hosts an in-game web page and bridges it to native game features. Start builds a WebViewObject,
 * loads the URL held on GameWork, registers callbacks for device identifiers, page messages and
 * menu buttons, and injects a window.Unity bridge script. The page sends base64-encoded JSON that
 * WebViewJSCallback decodes. It first passes the JSON to JavaScriptFunctionHandler for feature
 * commands such as sound, settings, history, back key and movies, then routes any "next_scene" key
 * to a native page or a loading screen. Replies go back through EvaluateJS calls to named page
 * functions. The Escape key, the back-button fields and the WaitBackSceneAsyncEnd coroutine share
 * a latch so that only one hardware-back action runs at a time.
 */
using System;
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Expects textureBg to be assigned before Start, because Start activates its GameObject without a
/// null check.
/// </summary>
public class SimpleWebView : MonoBehaviour
{
    /// <summary>
    /// Created in Start and set to null as soon as a scene change is dispatched from a page
    /// message.
    /// </summary>
    private WebViewObject webViewObject;
    /// <summary>
    /// GoBack and Reload forward to this only when it is non-null; both views are handled
    /// independently.
    /// </summary>
    private AwesomiumUnityWebTexture aweWebViewObject;
    /// <summary>
    /// Set to true when the page enables game-service sign-in and to false when it disables it.
    /// </summary>
    private bool gameCenterAuthFromServer = false;
    /// <summary>
    /// Latch for the hardware back key. Update sets it when Escape is forwarded to the page and
    /// ignores further presses while it is true. A getBackUrl that finds a URL clears it, and so
    /// does WaitBackSceneAsyncEnd once a back scene load finishes.
    /// </summary>
    private bool BackHardWareKeyAction = false;
    /// <summary>
    /// Changed only by the "setBackButtonEnable" command. Update ignores Escape until the page
    /// turns it on, and "getHardWareKeyState" reports it back to the page.
    /// </summary>
    private bool isBackHardWareKeyEnabled = false;
    /// <summary>
    /// One-shot override for the next "getBackUrl" reply. It is consumed and reset to null there,
    /// and cleared again on every object-form "setBackButtonEnable".
    /// </summary>
    private string BackHardWareKeyUrlToGoBack = null;
    public UITexture textureBg;

    /// <summary>
    /// Created by GameServiceAuth. GameServiceInitCallback asks it to sign in only when it exists.
    /// </summary>
    AndroidJavaObject ggsPlugin;
    /// <summary>
    /// These singletons are cached in Start, and every callback and handler below relies on Start
    /// having run first.
    /// </summary>
    private GameWork m_pGameWork;
    private GvGSetting m_pGvGSetting;
    private SoundManager m_pSoundMng;
    private WebViewHistory m_pWebViewHistory;
    private UserDataManager m_pUserDataManager;

    void Awake()
    {
        DebugUtils.Log("webViewObject Awake");
        // Page messages that change scene later raise this to 30 (see WebViewJSCallback).
        Application.targetFrameRate = 0;

        Initialize.Check();
    }

    void Start()
    {
        DebugUtils.Log("webViewObject Start");

        m_pGameWork = BaseSingleton<GameWork>.Instance;
        m_pGvGSetting = GvGSetting.GetInstance();
        m_pWebViewHistory = WebViewHistory.Instance;
        m_pUserDataManager = BaseSingleton<UserDataManager>.Instance;

        // The background texture is shown behind the web view while the page loads.
        NGUITools.SetActive(textureBg.gameObject, true);


        // URLを取得
        string url = m_pGameWork.simple_webview_url;
        // Passed as the last argument to Init.
        bool isProduction = (EnvironmentConfig.Environment == EnvironmentConfigBase.EnvironmentType.Production);
        // ゲームオブジェクト名webViewObjectのWebViewObjectをplugin.csから生成
        DebugUtils.Log("webViewObject.Init");
        // The GameObject name "WebViewObject" matters: the ClearCache command finds the object
        // again by this exact name.
        webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();

        // ベースＵＲＬと次に開くＵＲＬを設定
        webViewObject.baseUrl = EnvironmentConfig.BaseURL;
        webViewObject.nextUrl = url;

        // Url表示設定初期化
        webViewObject.Init(
            uuid => {
                UUIDCallback(uuid);
            },
            userAgent =>
            {
                UserAgentCallback(userAgent);
            },
            msg => {
                 WebViewJSCallback(msg);
             },
            buttonName => {
                GlobalMenuViewCallback(buttonName);
            },
            uuidhash => {
                UUIDHashCallback(uuidhash);
            },
            googleAccounthash => {
                GoogleAccountHashCallback(googleAccounthash);
            }, null,
            isProduction
            );
        // Zero margins make the view fill the whole screen.
        webViewObject.SetMargins(0, 0, 0, 0);
        webViewObject.LoadURL(url);
        DebugUtils.Log("GameWork.Instance.simple_webview_visivility : " + m_pGameWork.simple_webview_visivility);
        // The visibility flag applies to this view only and is then reset to true. If a caller
        // sets it to false before switching here, this view starts hidden and the next one opens
        // visible unless the caller sets the flag again.
        webViewObject.SetVisibility(m_pGameWork.simple_webview_visivility);
        m_pGameWork.simple_webview_visivility = true;


        // On the Apple platforms the bridge sends each message by briefly adding an iframe whose
        // src is "unity:" plus the message, so the native side can intercept the navigation; the
        // iframe is removed straight away.
        switch (Application.platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.IPhonePlayer:
                webViewObject.EvaluateJS(
                "window.addEventListener('load', function() {" +
                "\twindow.Unity = {" +
                "\t\tcall:function(msg) {" +
                "\t\t\tvar iframe = document.createElement('IFRAME');" +
                "\t\t\tiframe.setAttribute('src', 'unity:' + msg);" +
                "\t\t\tdocument.documentElement.appendChild(iframe);" +
                "\t\t\tiframe.parentNode.removeChild(iframe);" +
                "\t\t\tiframe = null;" +
                "\t\t}" +
                "\t}" +
                "}, false);");
                break;
        }

        // On every platform this second script waits for page load, then on a click installs a
        // window.Unity whose call hands the message to a page-level WebViewJSCallback function.
        webViewObject.EvaluateJS(
            "window.addEventListener('load', function() {" +
            "\twindow.addEventListener('click', function() {" +
                "\twindow.Unity = {" +
                "\t\tcall:function(msg) {" +
                "\t\tWebViewJSCallback(msg);" +
                "\t\t}" +
                "\t}, false);}, false);"
        );
		SetPurchaseAction();
    }
    
    void Update()
    {
        // Escape is acted on only after the page has enabled the back key through
        // "setBackButtonEnable".
        if (Input.GetKeyDown(KeyCode.Escape) && isBackHardWareKeyEnabled)
        {
            DebugUtils.Log("■Update() HistoryCount=" + m_pWebViewHistory.history_set_list.Count.ToString());
            DebugUtils.Log("■Update() GetKeyDown OnBack()");
            DebugUtils.Log("■BackHardWareKeyAction = true");
            // A back action is already in flight, so this press is dropped until the latch is
            // cleared.
            if (BackHardWareKeyAction)
            {
                return;
            }
            DebugUtils.Log("■Update() BackHardWareKeyAction = true;");
            BackHardWareKeyAction = true;
            // The page decides what "back" means; it can answer with a "getBackUrl" command, which
            // is handled in JavaScriptFunctionHandler.
            string script = @"OnClickAndroidHardWareKey();";
            DebugUtils.Log("■Send To Js OnClickAndroidHardWareKey();");

            webViewObject.EvaluateJS(script);
        }


    }

    /// <summary>
    /// Either view, or both, may exist; each non-null one is sent back one step in its own history.
    /// </summary>
    private void GoBack() {
        if (webViewObject != null)
        {
            webViewObject.GoBack();
        }
        if (aweWebViewObject != null)
        {
            aweWebViewObject.WebView.GoBack();
        }
    }

    /// <summary>
    /// Reloads whichever of the two views exist, in the same way as GoBack.
    /// </summary>
    private void Reload()
    {
        DebugUtils.Log("webViewObject Reload");
        if (webViewObject != null)
        {
            webViewObject.Reload();
        }
        if (aweWebViewObject != null)
        {
            aweWebViewObject.WebView.Reload();
        }
    }
    /// <summary>
    /// Stores the device UUID on GameWork for other code to read; nothing is persisted here.
    /// </summary>
    private void UUIDCallback(string uuid)
    {
        DebugUtils.Log("UUID:" + uuid);
        m_pGameWork.uuid = uuid;
    }

    /// <summary>
    /// The hash is kept both in PlayerPrefs under "EncryptedDeviceUUID" and on GameWork, so it is
    /// still there after a restart.
    /// </summary>
    private void UUIDHashCallback(string uuid_hash)
    {
        DebugUtils.Log("UUIDHASH:" + uuid_hash);

        PlayerPrefs.SetString("EncryptedDeviceUUID", uuid_hash);
        m_pGameWork.uuid_hash = uuid_hash;
    }

    /// <summary>
    /// Saved under "EncodeGameCenterPlayerID", a different PlayerPrefs key from the
    /// "GameCenterPlayerID" written by the game-service callbacks.
    /// </summary>
    private void GoogleAccountHashCallback(string ggac_hash)
    {
        DebugUtils.Log("GoogleAccountHASH:" + ggac_hash);

        PlayerPrefs.SetString("EncodeGameCenterPlayerID", ggac_hash);
        m_pGameWork.google_account_hash = ggac_hash;
    }

    private void UserAgentCallback(string userAgent)
    {
        DebugUtils.Log("User-Agent:" + userAgent);
        m_pGameWork.userAgent = userAgent;
    }

    /// <summary>
    /// Public and not one of the callbacks registered in Start; it writes the version to the static
    /// CurrentBundleVersion.appVersion.
    /// </summary>
    public void AppVersionCallback(string appVersion)
    {
        DebugUtils.Log("AppVersion:" + appVersion);
        CurrentBundleVersion.appVersion = appVersion;
    }

    /// <summary>
    /// Messages arrive as base64 of UTF-8 text. Convert.FromBase64String throws FormatException on
    /// malformed input, and decoded text that does not start with "{" is ignored. For example, the
    /// base64 of {"playSE":"x"} decodes to a JSON object, runs the playSE command and changes no
    /// scene.
    /// </summary>
    private void WebViewJSCallback(string base64_msg)
    {
        DebugUtils.Log("■WebViewJSCallback");

        DebugUtils.Log("■WebViewJSCallback base64_msg=" + base64_msg);

        //jsonデータ変換
        byte[] bytes = Convert.FromBase64String(base64_msg);
        string msg = Encoding.UTF8.GetString(bytes);

        if (msg.StartsWith("{"))
        {
            // Feature commands run before scene routing. A single message can therefore set a
            // value and leave the page in the same call.
            var jsonObj = DataSerializer.Deserialize(msg);
            JavaScriptFunctionHandler(jsonObj);

            if (jsonObj.ContainsKey("next_scene"))
            {
                // The value decides the route: a path containing "/" maps to a native page, and
                // any other value is taken as a scene name for LoadingManager.
                string scene_name = DictionaryExtension.GetObject<string>(jsonObj, "next_scene");
                DebugUtils.Log("■SimpleWebView WebViewJSCallback next_scene scene_name=" + scene_name);
                DebugUtils.Log("scene_name : " + scene_name);
                // For the Communication scene the data version and next_next_scene details are
                // saved on GameWork before the load starts, so the next scene can read them.
                if (scene_name == "Communication")
                {
                    //通信データバージョンを格納
                    SetLatestDataVersion(jsonObj);

                    ParseCommunicationJson(jsonObj);
                }


                // Applied to every scene change from the page, undoing the setting from Awake.
                Application.targetFrameRate = 30;

                //ここから　html画面内から、該当アクティビティの実行を管理する処理
                if (scene_name.Contains("/"))
                {
                    // Tutorial paths do not look up a page. They create the TutorialStepManager
                    // from its prefab when none exists yet and then let it decide the next step.
                    if (scene_name.Contains("tutorial/"))
                    {
                        if (BaseSingleton<TutorialStepManager>.Instance == null)
                        {
                            Instantiate(ResourceLoader.Load<GameObject>("Prefabs/Tutorial/TutorialStepManager"));
                        }
                        BaseSingleton<TutorialStepManager>.Instance.Check();
                    }
                    else if (!WebViewHistory.IsBack)
                    {
                        MyPageSceneManager.ScenePageName rel = null;
                        // An unknown path is logged as an error and falls back to the MyPage scene
                        // and page, so the page always leaves the web view.
                        if (!MyPageSceneManager.WebPathSceneRels.ContainsKey(scene_name))
                        {
                            DebugUtils.LogError("■SimpleWebView WebViewJSCallback Not Set nextScene=" + scene_name);
                            rel = new MyPageSceneManager.ScenePageName(MyPageSceneManager.SCENE_NAMES.MyPage.ToString(), MyPageSceneManager.PAGE_NAMES.MyPage.ToString());
                        }
                        else
                        {
                            rel = MyPageSceneManager.WebPathSceneRels[scene_name];
                        }

                        DebugUtils.Log("■SimpleWebView WebViewJSCallback Not Back rel.SceneName=" + rel.SceneName);
                        DebugUtils.Log("■SimpleWebView WebViewJSCallback Not Back rel.PageName=" + rel.PageName);

                        if (rel.PageName.Equals(MyPageSceneManager.PAGE_NAMES.BuildUp.ToString()))
                        {
                            // The "char_id" key is read without a presence check; BuildUp receives
                            // it as its only argument.
                            int charaId = DictionaryExtension.GetObject<int>(jsonObj, "char_id");

                            MyPageSceneManager.ChangeSceneAsync(rel.SceneName, rel.PageName, new List<System.Object> { charaId });
                            DebugUtils.Log("A:" + scene_name);

                        }
                        else if (rel.PageName.Equals(MyPageSceneManager.PAGE_NAMES.SallySelect.ToString()))
                        {

                            string objKey = "space_id";
                            string space_id = jsonObj.ContainsKey(objKey) ? DictionaryExtension.GetObject<int>(jsonObj, objKey).ToString() : null;

                            objKey = "mission_id";
                            string mission_id = jsonObj.ContainsKey(objKey) ? DictionaryExtension.GetObject<int>(jsonObj, objKey).ToString() : null;

                            objKey = "stage_id";
                            string stage_id = jsonObj.ContainsKey(objKey) ? DictionaryExtension.GetObject<int>(jsonObj, objKey).ToString() : null;

                            objKey = "user_boss_id";
                            string user_boss_id = jsonObj.ContainsKey(objKey) ? DictionaryExtension.GetObject<int>(jsonObj, objKey).ToString() : null;

                            objKey = "story_id";
                            string story_id = jsonObj.ContainsKey(objKey) ? DictionaryExtension.GetObject<int>(jsonObj, objKey).ToString() : null;

                            MyPageSceneManager.ChangeSceneAsync(rel.SceneName, rel.PageName, new List<System.Object> { string.Empty, string.Empty, stage_id, space_id, mission_id, story_id, user_boss_id });
                        }
                        else if (rel.PageName.Equals(MyPageSceneManager.PAGE_NAMES.World.ToString())
                                 || rel.PageName.Equals(MyPageSceneManager.PAGE_NAMES.Map.ToString())
                                 || rel.PageName.Equals(MyPageSceneManager.PAGE_NAMES.MissionList.ToString())
                                 || rel.PageName.Equals(MyPageSceneManager.PAGE_NAMES.LimitMissionList.ToString()))
                        {
                            string objKey = "space_id";
                            string space_id = jsonObj.ContainsKey(objKey) ? DictionaryExtension.GetObject<int>(jsonObj, objKey).ToString() : null;

                            objKey = "mission_id";
                            string mission_id = jsonObj.ContainsKey(objKey) ? DictionaryExtension.GetObject<int>(jsonObj, objKey).ToString() : null;

                            objKey = "stage_id";
                            string stage_id = jsonObj.ContainsKey(objKey) ? DictionaryExtension.GetObject<int>(jsonObj, objKey).ToString() : null;

                            MyPageSceneManager.ChangeSceneAsync(rel.SceneName, rel.PageName, new List<System.Object> { string.Empty, stage_id, mission_id, space_id, string.Empty, string.Empty });
                        }
                        //艦隊編成
                        else if (rel.PageName.Equals(MyPageSceneManager.PAGE_NAMES.Fleet.ToString()))
                        {
                            // The three fleet arguments default to empty strings when the page
                            // leaves them out.
                            string guild_id = string.Empty;
                            string img = string.Empty;
                            string bgm = string.Empty;
                            if (jsonObj.ContainsKey("guild_id")) { guild_id = DictionaryExtension.GetObject<string>(jsonObj, "guild_id"); }
                            if (jsonObj.ContainsKey("img")) { img = DictionaryExtension.GetObject<string>(jsonObj, "img"); }
                            if (jsonObj.ContainsKey("bgm")) { bgm = DictionaryExtension.GetObject<string>(jsonObj, "bgm"); }
                            MyPageSceneManager.ChangeSceneAsync(rel.SceneName, rel.PageName, new List<System.Object> { guild_id, img, bgm });
                        }
                        else if (rel.PageName.Equals(MyPageSceneManager.PAGE_NAMES.Story.ToString()))
                        {
                            Debug.Log("rel.PageName.Equals(Story)");
                            Debug.Log("rel.PageName.Equals(Story)");
                            if (jsonObj.ContainsKey("story_id")) { Debug.Log("json.ContainsKey(story_id)"); }
                            if (jsonObj.ContainsKey("mission_id")) { Debug.Log("json.ContainsKey(mission_id)"); }

                            // The Story argument list always has 13 entries: five nulls, the story
                            // id, the Story scene and page names, "SimpleWebView" three times,
                            // next_next_url and 0. The Story scene is loaded whatever rel names,
                            // and "story_id" and "next_next_url" are read without presence checks.
                            List<System.Object> argmentss = new List<System.Object>();
                            argmentss.Add(null);
                            argmentss.Add(null);
                            argmentss.Add(null);
                            argmentss.Add(null);
                            argmentss.Add(null);


                            argmentss.Add(DictionaryExtension.GetObject<int>(jsonObj, "story_id").ToString());
                            argmentss.Add(MyPageSceneManager.SCENE_NAMES.Story.ToString());
                            argmentss.Add(MyPageSceneManager.PAGE_NAMES.Story.ToString());

                            argmentss.Add("SimpleWebView");
                            argmentss.Add("SimpleWebView");
                            argmentss.Add("SimpleWebView");

                            argmentss.Add(DictionaryExtension.GetObject<string>(jsonObj, "next_next_url").ToString());
                            argmentss.Add(0);

                            Debug.Log("argmentss=" + argmentss.Count.ToString());
                            MyPageSceneManager.ChangeSceneAsync(MyPageSceneManager.SCENE_NAMES.Story.ToString(), MyPageSceneManager.PAGE_NAMES.Story.ToString(), argmentss);
                        }
                        //ガチャのタブの指定
                        else if (rel.PageName.Equals(MyPageSceneManager.PAGE_NAMES.Gacha_Top.ToString()))
                        {
                            // The gacha tab defaults to 0 when "tab_index" is missing.
                            int index = 0;
                            if (jsonObj.ContainsKey("tab_index")){index = DictionaryExtension.GetObject<int>(jsonObj, "tab_index");}
                            MyPageSceneManager.ChangeSceneAsync(rel.SceneName, rel.PageName, new List<System.Object> { index });
                        }
                        //キャラの詳細画面（プロフィールの遷移）
                        else if (rel.PageName.Equals(MyPageSceneManager.PAGE_NAMES.Profile.ToString()))
                        {
                            int userId;
                            // Without "user_id" the profile opens for the logged-in user.
                            if (jsonObj.ContainsKey("user_id")) { userId = DictionaryExtension.GetObject<int>(jsonObj, "user_id"); }
                            else { userId = BaseSingleton<UserDataManager>.Instance.User.UserId; }
                            MyPageSceneManager.ChangeSceneAsync(rel.SceneName, rel.PageName, new List<System.Object> { userId });
                        }
                        //自分のボード
                        else if (rel.PageName.Equals(MyPageSceneManager.PAGE_NAMES.Board.ToString()))
                        {
                            // "board_type" 0, or no key at all, gives GUILD_BOARD; any other
                            // number gives PROFILE_BOARD. The user id falls back to the logged-in
                            // user, as on Profile.
                            BoardType type = BoardType.GUILD_BOARD;
                            int userId = 0;
                            if (jsonObj.ContainsKey("board_type")) { type = DictionaryExtension.GetObject<int>(jsonObj, "board_type") == 0 ? BoardType.GUILD_BOARD : BoardType.PROFILE_BOARD; }
                            if (jsonObj.ContainsKey("user_id")) { userId = DictionaryExtension.GetObject<int>(jsonObj, "user_id"); }
                            else { userId = BaseSingleton<UserDataManager>.Instance.User.UserId; }
                            MyPageSceneManager.ChangeSceneAsync(rel.SceneName, rel.PageName, new List<System.Object> { type, userId });
                        }
                        else
                        {
                            // Every other mapped page is opened with no arguments.
                            MyPageSceneManager.ChangeSceneAsync(rel.SceneName, rel.PageName);
                            DebugUtils.Log("B:" + scene_name);
                        }
                    }
                    //戻る
                    else
                    {
						// The back load runs asynchronously; the coroutine clears the
						// hardware-back latch once it finishes.
						AsyncOperation ao = MyPageSceneManager.BackSceneAsync();
                        DebugUtils.Log("■WaitBackSceneAsyncEnd");
                        StartCoroutine(WaitBackSceneAsyncEnd(ao));
                        DebugUtils.Log("ao=" + ao.isDone.ToString());
                        DebugUtils.Log("C:" + scene_name);

                    }
                }
                else
                {
                    // A plain scene name goes through a LoadingManager added to this GameObject,
                    // and the web view component is removed so it does not stay over the next
                    // scene.
                    LoadingManager loaderMng = this.gameObject.AddComponent<LoadingManager>();
                    loaderMng.SetSceneName(scene_name);

                    DestroyObject(webViewObject);
                    DebugUtils.Log("webViewObject Destroy");
                }

                // Any scene change ends the use of this view, whatever branch ran above.
                webViewObject = null;
                DebugUtils.Log("webViewObject = null");
            }
            //ここまでが、javascript該当アクティビティの実行を管理する処理  
        }
    }

    /// <summary>
    /// Polls the operation once per frame and clears the back latch only when the load completes,
    /// so Escape stays blocked during the transition.
    /// </summary>
    private IEnumerator WaitBackSceneAsyncEnd(AsyncOperation ao)
    {
        while (!(ao.isDone))
        {
            yield return 0;
        }
        DebugUtils.Log("■BackHardWareKeyAction = false;");
        BackHardWareKeyAction = false;
        yield break;
    }

    /// <summary>
    /// JavaScriptから指示された機能を実行する処理
    /// </summary>
    /// <param name="json"></param>
    private void JavaScriptFunctionHandler(Dictionary<string, object> json)
    {
        if (json.ContainsKey("isTotalWar"))
        {
            bool isTotalWar = DictionaryExtension.GetObject<bool>(json, "isTotalWar");
            webViewObject.SetTotalWar(isTotalWar);
        }

        //キーボードをフォーカスアウトしたしたので、キーボード表示中の英字等を修復します
        if (json.ContainsKey("onFocusoutKeyboard"))
        {
            AndroidScreenChecker.RepairScreen();
        }

        //GameCenterの許諾有無をjsから受ける
        if (json.ContainsKey("setGameCenterEnable"))
        {
            DebugUtils.Log("json.ContainsKey:setGameCenterEnable");
            bool gc = DictionaryExtension.GetObject<bool>(json, "setGameCenterEnable");
            if (gc)
            {
                gameCenterAuthFromServer = true;
                GameServiceAuth();

            }
            else
            {
                PlayerPrefs.SetInt("GamecenterEnable", 0);
                PlayerPrefs.SetString("GameCenterPlayerID", null);
                webViewObject.SetGameCenterPlayerID();
                string script = @"GameCenterEnable(false);";
                webViewObject.EvaluateJS(script);
                gameCenterAuthFromServer = false;
            }
        }

        if (json.ContainsKey("showGPUDialog"))
        {
            DebugUtils.Log("json.ContainsKey:showGPUDialog");
            webViewObject.ShowGPUDialog("show");
        }

        if (json.ContainsKey("setBackgroundImage"))
        {
            DebugUtils.Log("json.ContainsKey:setBackgroundImage");
            string imageName = DictionaryExtension.GetObject<string>(json, "setBackgroundImage");
            // The image name is applied only while a web view exists.
            if (webViewObject != null)
            {
                Debug.Log("**********************************fileName=" + imageName.ToString());
                webViewObject.SetBackgroundImage(imageName);
            }
        }

        // SE and voice volumes are only stored in SoundSetting, while the BGM setter below also
        // passes the value straight to SoundManager so the music currently playing changes at
        // once.
        if (json.ContainsKey("setVolumeSE"))
        {
            DebugUtils.Log("json.ContainsKey:setVolumeSE");
            float vol = DictionaryExtension.GetObject<float>(json, "setVolumeSE");
            SoundSetting.Instance.Se = vol;

        }
        if (json.ContainsKey("setUserName"))
        {
            DebugUtils.Log("json.ContainsKey:setUserName");
            string userName = DictionaryExtension.GetObject<string>(json, "setUserName");
            // Only the cached local user record is renamed, and only when one is loaded.
            TUser user = BaseSingleton<UserDataManager>.Instance.User;
            if (user != null)
            {
                user.Name = userName;
            }
        }
        if (json.ContainsKey("setVolumeVOICE"))
        {
            DebugUtils.Log("json.ContainsKey:setVolumeVOICE");
            float vol = DictionaryExtension.GetObject<float>(json, "setVolumeVOICE");
            SoundSetting.Instance.Voice = vol;
        }
        if (json.ContainsKey("setVolumeBGM"))
        {
            DebugUtils.Log("json.ContainsKey:setVolumeBGM");
            float vol = DictionaryExtension.GetObject<float>(json, "setVolumeBGM");
            SoundSetting.Instance.Bgm = vol;
            SoundManager.SetBgmVolume(vol);
        }
        if (json.ContainsKey("getVolumeSE"))
        {
            DebugUtils.Log("json.ContainsKey:getVolumeSE");


            string script = @"resultGetVolumeSE(" + SoundSetting.Instance.Se + ");";
            webViewObject.EvaluateJS(script);
        }
        if (json.ContainsKey("getCharVoiceList"))
        {
            // The reply is a JavaScript array literal of single-quoted names with a trailing
            // comma, for example setCharVoiceList(['a','b',]); an empty list gives
            // setCharVoiceList([]).
            int id = DictionaryExtension.GetObject<int>(json, "getCharVoiceList");
            List<string> voiceList = SoundManager.HasVoiceList(id);

            string voiceListString = string.Empty;
            foreach(string voice in voiceList)
            {
                voiceListString += "'" + voice + "',";
            }
            string script = @"setCharVoiceList([" + voiceListString + "]);";
            webViewObject.EvaluateJS(script);
        }
        if (json.ContainsKey("existsAndroidApp"))
        {
            string bundleId = DictionaryExtension.GetObject<string>(json, "existsAndroidApp");
            // The page receives 1 when the given application is installed and 0 when it is not.
            int result = AndroidUtility.IsInstallApplication(bundleId) ? 1 : 0;

            string script = @"existsAndroidApp(" + result + ");";
            webViewObject.EvaluateJS(script);
        }
        if (json.ContainsKey("getVolumeVOICE"))
        {
            DebugUtils.Log("json.ContainsKey:getVolumeVOICE");


            string script = @"resultGetVolumeVOICE(" + SoundSetting.Instance.Voice + ");";
            webViewObject.EvaluateJS(script);
        }
        if (json.ContainsKey("getVolumeBGM"))
        {
            DebugUtils.Log("json.ContainsKey:getVolumeBGM");


            string script = @"resultGetVolumeBGM(" + SoundSetting.Instance.Bgm + ");";
            webViewObject.EvaluateJS(script);
        }
        if (json.ContainsKey("playSE"))
        {
            DebugUtils.Log("json.ContainsKey:playSE");
            string seName = DictionaryExtension.GetObject<string>(json, "playSE");
            SoundManager.PlaySound(seName);
        }

        if (json.ContainsKey("playSEIdentify"))
        {
            // Same as playSE but passes false as the second argument to PlaySound.
            string seName = DictionaryExtension.GetObject<string>(json, "playSEIdentify");

            SoundManager.PlaySound(seName,false);
        }
        if (json.ContainsKey("playVOICE"))
        {
            DebugUtils.Log("json.ContainsKey:playVOICE");
            string voiceName = DictionaryExtension.GetObject<string>(json, "playVOICE");
            // The voice path is the character id for the voice name, a slash, then the name; if
            // the lookup returns 12 for "v01" the path is "12/v01".
            string voicePath = SoundManager.GetCharIdFromVoiceName(voiceName) + "/" + voiceName;
            SoundManager.PlayVoice(voicePath);
        }
        if (json.ContainsKey("playVOICEIdentify"))
        {
            string voiceName = DictionaryExtension.GetObject<string>(json, "playVOICEIdentify");
            string voicePath = SoundManager.GetCharIdFromVoiceName(voiceName) + "/" + voiceName;

            SoundManager.PlayVoice(voicePath);
        }
        if (json.ContainsKey("playBGM"))
        {
            DebugUtils.Log("json.ContainsKey:playBGM");
            string bgmName = DictionaryExtension.GetObject<string>(json, "playBGM");
            SoundManager.PlayBgm(bgmName);
        }
        if (json.ContainsKey("stopBGM"))
        {
            DebugUtils.Log("json.ContainsKey:stopBGM");
            SoundManager.StopBgm();
        }
        if (json.ContainsKey("openURL"))
        {
            DebugUtils.Log("json.ContainsKey:stopBGM");
            String url = DictionaryExtension.GetObject<string>(json, "openURL");
            DebugUtils.Log("url: " + url);
            // Opens the URL outside the web view through Application.OpenURL.
            Application.OpenURL(url);
        }
        if (json.ContainsKey("setVisibilityNowLoading"))
        {
            DebugUtils.Log("json.ContainsKey:setVisibilityNowLoading");
            bool isvisivility = DictionaryExtension.GetObject<bool>(json, "setVisibilityNowLoading");
            webViewObject.SetVisibilityNowLoading(isvisivility);
        }
        if (json.ContainsKey("setMyPageButtons"))
        {
            DebugUtils.Log("json.ContainsKey:setMyPageButtons");
            bool isvisivility = DictionaryExtension.GetObject<bool>(json, "setMyPageButtons");
            webViewObject.SetMyPageButtons(isvisivility);
        }
        if (json.ContainsKey("setInformationCount"))
        {
            DebugUtils.Log("json.ContainsKey:setInformationCount");
            string info = string.Empty;
            string gift = string.Empty;
            // The counts come in a nested object with "info" and "gift" keys. When that object is
            // null both counts are sent as empty strings.
            Dictionary<string, object> informationCount = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "setInformationCount");
            if (informationCount != null)
            {
                info = DictionaryExtension.GetObject<string>(informationCount, "info");
                gift = DictionaryExtension.GetObject<string>(informationCount, "gift");
            }
            webViewObject.SetInformationCount(info, gift);
        }
        if (json.ContainsKey("setVisibilityMenuButton"))
        {
            DebugUtils.Log("json.ContainsKey:setVisibilityMenuButton");
            int visibility = DictionaryExtension.GetObject<int>(json, "setVisibilityMenuButton");
            bool isVisibility = true;
            // Only 1 shows the menu button; any other number hides it.
            if (visibility == 1)
            {
                isVisibility = true;
            }
            else
            {
                isVisibility = false;
            }
            webViewObject.SetVisibilityMenuButton(isVisibility);
        }
        if (json.ContainsKey("setVisibilityGvGEnemyAndSubCutin"))
        {
            DebugUtils.Log("json.ContainsKey:setVisibilityGvGEnemyAndSubCutin");
            int visibility = DictionaryExtension.GetObject<int>(json, "setVisibilityGvGEnemyAndSubCutin");
            // Both GvG cut-in settings use the same rule: 1 means visible and any other number
            // means hidden. The getters report them back as 1 or 0.
            m_pGvGSetting.VisibilityGvGEnemyAndSubCutin = (visibility == 1);
        }
        if (json.ContainsKey("setVisibilityGvGChatCutin"))
        {
            DebugUtils.Log("json.ContainsKey:setVisibilityGvGChatCutin");
            int visibility = DictionaryExtension.GetObject<int>(json, "setVisibilityGvGChatCutin");
            m_pGvGSetting.VisibilityGvGChatCutin = (visibility == 1);
        }
        if (json.ContainsKey("getVisibilityGvGEnemyAndSubCutin"))
        {
            DebugUtils.Log("json.ContainsKey:getVisibilityGvGEnemyAndSubCutin");


            string script = @"resultGetVisibilityGvGEnemyAndSubCutin(" + (m_pGvGSetting.VisibilityGvGEnemyAndSubCutin ? 1 : 0) + ");";
            webViewObject.EvaluateJS(script);
        }
        if (json.ContainsKey("getVisibilityGvGChatCutin"))
        {
            DebugUtils.Log("json.ContainsKey:getVisibilityGvGChatCutin");


            string script = @"resultGetVisibilityGvGChatCutin(" + (m_pGvGSetting.VisibilityGvGChatCutin ? 1 : 0) + ");";
            webViewObject.EvaluateJS(script);
        }
        if (json.ContainsKey("setStartMovie"))
        {
            DebugUtils.Log("json.ContainsKey:setStartMovie");
            int start = DictionaryExtension.GetObject<int>(json, "setStartMovie");
            // Stored in PlayerPrefs so it lasts across sessions. The getter below reports 0 when
            // it was never set.
            PlayerPrefs.SetInt("StartOPMovie", start);
        }
        if (json.ContainsKey("getStartMovie"))
        {
            DebugUtils.Log("json.ContainsKey:getStartMovie");

            string script = @"resultGetStartMovie(" + PlayerPrefs.GetInt("StartOPMovie", 0) + ");";
            webViewObject.EvaluateJS(script);
        }
        if (json.ContainsKey("getHardWareKeyState"))
        {
            // Replies with the JavaScript literals true or false.
            string script = @"resultGetHardWareKeyState(" + (isBackHardWareKeyEnabled ? "true" : "false") + ");";
            DebugUtils.Log(script);
            webViewObject.EvaluateJS(script);
        }
        if (json.ContainsKey("getHistoryData"))
        {
            DebugUtils.Log("json.ContainsKey:getHistoryData");
            string all_url = string.Empty;
            string send_String = string.Empty;
            // With no history the page gets resultGetHistoryData() with no argument.
            if (m_pWebViewHistory.history_set_list.Count > 0)
            {
                all_url = string.Empty;
                foreach (HistorySet set in m_pWebViewHistory.history_set_list)
                {
                    // The getHistoryJson outputs are joined, the last character is dropped, and
                    // the result is split on commas into an object keyed by index. For example,
                    // "a,b," becomes {"0":"a","1":"b"}.
                    all_url += set.getHistoryJson();
                }
                all_url = all_url.Substring(0, all_url.Length - 1);
                string[] url_array = all_url.Split(',');
                send_String = "{";
                for (int i = 0; i < url_array.Length; i++)
                {
                    send_String += "\"" + i.ToString() + "\":";
                    send_String += "\"" + url_array[i] + "\",";
                }
                send_String = send_String.Substring(0, send_String.Length - 1);
                send_String += "}";
            }
            DebugUtils.Log("send_String = " + send_String);
            string script = @"resultGetHistoryData(" + send_String + ");";
            webViewObject.EvaluateJS(script);
        }

        if(json.ContainsKey("playStoryChapter"))
        {
            // Expects "chapter,second" text. The first part is parsed as an int, so "3,abc" calls
            // PlayChapter(3, "abc").
            string[] args = DictionaryExtension.GetObject<string>(json, "playStoryChapter").Split(',');

            StoryManager.PlayChapter(int.Parse(args[0]), args[1]);
        }

        /* Potential */
        if (json.ContainsKey("usePotentialUpItem"))
        {
            // Leaves the web view for the potential item scene.
            MyPageSceneManager.ChangeSceneToUsePotentialItem();
        }


        if (json.ContainsKey("playOpeningMovie"))
        {
            DebugUtils.Log("json.ContainsKey:playOpeningMovie");
            // GameWork is pointed back at the MyPage URL and the web view scene, so the flow can
            // return to this view after the Movie scene. isFromSetting marks the movie as started
            // from settings.
            m_pGameWork.simple_webview_url = EnvironmentConfig.MyPageURL;
            m_pGameWork.next_next_scene = TFSceneManager.SIMPLE_WEBVIEW;
            MovieManager.isFromSetting = true;
            LoadingManager loaderMng = this.gameObject.AddComponent<LoadingManager>();
            loaderMng.SetSceneName("Movie");
            DestroyObject(webViewObject);
            webViewObject.Destroy();
            webViewObject = null;
        }

        if (json.ContainsKey("startMovie"))
        {
            DebugUtils.Log("json.ContainsKey:startMovie");
            // Same hand-off as playOpeningMovie but without setting MovieManager.isFromSetting.
            m_pGameWork.simple_webview_url = EnvironmentConfig.MyPageURL;
            m_pGameWork.next_next_scene = TFSceneManager.SIMPLE_WEBVIEW;

            LoadingManager loaderMng = this.gameObject.AddComponent<LoadingManager>();
            loaderMng.SetSceneName("Movie");


            DestroyObject(webViewObject);
            webViewObject.Destroy();
            webViewObject = null;
            DebugUtils.Log("webViewObject = null");
        }

        if (json.ContainsKey("ClearCache"))
        {
            DebugUtils.Log("json.ContainsKey:ClearCache");
            m_pGameWork.simple_webview_url = EnvironmentConfig.MyPageURL;
            m_pGameWork.next_next_scene = TFSceneManager.SIMPLE_WEBVIEW;
            // next_next_scene ends up as "Download"; the cache is cleared before the Download
            // scene is loaded, and the web view object is found by its name from Start.
            m_pGameWork.next_next_scene = "Download";
            GameWork.CacheClear();

            LoadingManager loaderMng = this.gameObject.AddComponent<LoadingManager>();
            loaderMng.SetSceneName("Download");
            GameObject aWebView = GameObject.Find("WebViewObject");
            DestroyObject(aWebView);
            webViewObject.Destroy();
            webViewObject = null;
            DebugUtils.Log("webViewObject = null");
        }
        if (json.ContainsKey("getBackUrl"))
        {
            DebugUtils.Log("json.ContainsKey:getBackUrl");
            //戻る先が存在する場合
            string url_to_back = m_pWebViewHistory.BackAndPeek();
            if (!string.IsNullOrEmpty(this.BackHardWareKeyUrlToGoBack))
            {
                url_to_back = this.BackHardWareKeyUrlToGoBack;
                this.BackHardWareKeyUrlToGoBack = null;
            }

            if (!string.IsNullOrEmpty(url_to_back))
            {
                // Backslashes are doubled first and single quotes then escaped, so the URL stays
                // inside the quoted JavaScript string argument.
                string script = @"resultGetBackUrl('" + url_to_back.Replace("\\", "\\\\").Replace("'", "\\'") + "');";
                DebugUtils.Log("■BackHardWareKeyAction=" + BackHardWareKeyAction);
                if (BackHardWareKeyAction)
                {
                    DebugUtils.Log("■BackHardWareKeyAction=True");
                    BackHardWareKeyAction = false;
                }
                webViewObject.EvaluateJS(script);
            }
            //戻り先が存在しない場合
            else
            {
                // With nothing to go back to, the game returns to MyPage.
                MyPageSceneManager.ChangeSceneToMyPage(string.Empty);
            }
        }
        if (json.ContainsKey("setCurrentUrl"))
        {
            DebugUtils.Log("json.ContainsKey:setCurrentUrl");
            string url = DictionaryExtension.GetObject<string>(json, "setCurrentUrl");

            // Each page reports its URL here, which builds the history used by getBackUrl and
            // getHistoryData.
            m_pWebViewHistory.Add(url);

            //予約BATTLEに関するチェックを行う
            m_pUserDataManager.CheckPatternForReservation(url);
        }

        if (json.ContainsKey("setBackButtonEnable"))
        {
            DebugUtils.Log("json.ContainsKey:setBackButtonEnable");
            // Two forms are accepted. The object form {"isEnabled":1,"urlToGoBack":"..."} sets the
            // flag when "isEnabled" is present and always resets the override first. Any other
            // form reads a top-level boolean "isEnabled" from the same message.
            if (json["setBackButtonEnable"].GetType() == typeof(Dictionary<string, object>))
            {
                Dictionary<string, object> backButtonSetting = json["setBackButtonEnable"] as Dictionary<string, object>;
                if (backButtonSetting.ContainsKey("isEnabled"))
                {
                    int isEnabled = DictionaryExtension.GetObject<int>(backButtonSetting, "isEnabled");
                    isBackHardWareKeyEnabled = (isEnabled == 1);
                }
                BackHardWareKeyUrlToGoBack = null;
                if (backButtonSetting.ContainsKey("urlToGoBack"))
                {
                    string urlToGoBack = DictionaryExtension.GetObject<string>(backButtonSetting, "urlToGoBack");
                    BackHardWareKeyUrlToGoBack = urlToGoBack;
                }
            }
            else
            {
                isBackHardWareKeyEnabled = DictionaryExtension.GetObject<bool>(json, "isEnabled");
            }
        }

        if (json.ContainsKey("applicationQuit"))
        {
            DebugUtils.Log("json.ContainsKey:applicationQuit");
            Application.Quit();
        }





    }

    private void GlobalMenuViewCallback(string buttonName)
    {
        // The select sound plays on every press, even when the button has no URL.
        SoundManager.PlaySelectSound();

        string url = GlobalMenuView.ConvertURLFromButtonName(buttonName);
        
	    // A null URL from GlobalMenuView leaves the current page loaded.
	    if(url != null){
            webViewObject.LoadURL(url);
        }
    }

    private void ParseCommunicationJson( Dictionary<string, object> json_obj )
    {
        // next_next_scene is stored on GameWork first, and scene-specific work data is filled in
        // after it, for the Communication scene to use.
        if( json_obj.ContainsKey("next_next_scene") ){
            string next_next_scene = (string)json_obj["next_next_scene"];
            m_pGameWork.next_next_scene = next_next_scene;

            if( next_next_scene == "MissionBattle" ) {
                MissionBattleWork wk = BaseSingleton<MissionBattleWork>.Instance;
                wk.party_id = DictionaryExtension.GetObject<string>(json_obj, "party_id");
                wk.space_id = DictionaryExtension.GetObject<string>(json_obj, "space_id");
                wk.mission_id = DictionaryExtension.GetObject<string>(json_obj, "mission_id");
                wk.stage_id = DictionaryExtension.GetObject<string>(json_obj, "stage_id");
                // The boss id defaults to "-1" when the key is missing; the other ids are read as
                // strings, and tutorial_type is read as an int and cast to the enum.
                wk.user_boss_id = (json_obj.ContainsKey("user_boss_id") ? (string)json_obj["user_boss_id"] : "-1");
                wk.tutorial_type = (MissionBattleWork.TUTORIAL_TYPE)DictionaryExtension.GetObject<int>(json_obj, "tutorial_type");
            } else if ( next_next_scene == "GuildBattle" ) {
                string tutorial_type = (string)json_obj["tutorial_type"];
                // For GuildBattle and DockScene the tutorial type arrives as a string and is
                // parsed to an int before the enum cast.
                m_pGameWork.guild_battle_work.tutorial_type = (GuildBattleWork.TUTORIAL_TYPE)int.Parse(tutorial_type);

            } else if ( next_next_scene == "DockScene" ) {
                string tutorial_type = (string)json_obj["tutorial_type"];
                m_pGameWork.dock_work.tutorial_type = (DockWork.TUTORIAL_TYPE)int.Parse(tutorial_type);
                // Keeps this component's GameObject alive through the scene load for DockScene
                // only.
                DontDestroyOnLoad( this );
            } else if ( next_next_scene == "ShowShip" ) {
                string user_id = (string)json_obj["user_id"];
                // The ShowShip user id is kept as a string on GameWork.
                m_pGameWork.show_ship_user_id = user_id;
            }
        }
    }


    void GameServiceAuth()
    {
        UnityEngine.Debug.Log("------mika----GameServiceAuth");
        // The Java plugin is given this GameObject's name, which it can use to reach the public
        // GameService callbacks below.
        ggsPlugin = new AndroidJavaObject("com.ggs.gameservice.GameServicePlugin");

        ggsPlugin.Call("Init", base.name);
    }

    public void GameServiceInitCallback(System.String code)
    {
        UnityEngine.Debug.Log("------mika----GameServiceInitCallback");
        if (ggsPlugin != null)
        {
            // Sign-in is requested only after the plugin has reported initialisation.
            ggsPlugin.Call("signIn");
        }
    }

    public void GameServiceIdCallback(System.String gameserviceid)
    {
        UnityEngine.Debug.Log("------mika----GameServiceIdCallback");
        // On success the enabled flag becomes 1, the id is stored, and the web view is told to
        // pick up the new player id.
        PlayerPrefs.SetInt("GamecenterEnable", 1);
        PlayerPrefs.SetString("GameCenterPlayerID", gameserviceid);
        webViewObject.SetGameCenterPlayerID();
    }

    public void GameServiceLoginFailedCallback(System.String code)
    {
        UnityEngine.Debug.Log("------mika----GameServiceLoginFailedCallback");
        // A failed login resets the same two PlayerPrefs keys that a disable from the page clears.
        PlayerPrefs.SetInt("GamecenterEnable", 0);
        PlayerPrefs.SetString("GameCenterPlayerID", null);
    }

    private void SetLatestDataVersion( Dictionary<string, object> json_obj )
    {
        if( json_obj.ContainsKey("data_version") ){
            // The value is cast to string directly, so the page must send "data_version" as a JSON
            // string.
            string latest_data_version = (string)json_obj["data_version"];
            m_pGameWork.latest_data_version = latest_data_version;
        }
    }


    private void SetPurchaseAction()
    {
    }
    void OnDestroy()
    {
        DebugUtils.Log("------sora----webview-----Script was destroyed");
    }

}
