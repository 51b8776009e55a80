/*
 * Prepares the data needed before moving to the scene named by GameWork.GetNextNextScene, then
 * starts the change to that scene. Start maps that name to a SCENE_TYPE and, when the client data
 * version is older than the latest, parks the step in CONF_DOWNLOAD behind a dialog that leads to
 * the Download scene. Each frame, Update sends control to one per-type step machine and then
 * advances a separate tips download. The step machines share the step field, httpClient, window
 * and is_retry with the dialog callbacks. A callback ends an idle waiting step by setting step
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CommunicationManager : MonoBehaviour
{
    #region 関数
    // 関数 /////////////////////////////////////////
    private enum SCENE_TYPE
    {
        /// <summary>
        /// Value 0 of the enum, so scene_type stays MISSION_SCENE when Start matches none of the
        /// scene names.
        /// </summary>
        MISSION_SCENE,
        DOCK_SCENE,
        GVG_SCENE,
        SHOW_SHIP_SCENE,
        TOP_SCENE,
        CHAR_SCENE,
    }

    /// <summary>
    /// Holds the last instance whose Awake ran; Get returns it.
    /// </summary>
    static CommunicationManager instance;
    /// <summary>
    /// Seconds added up in the TIPS_WAIT step; reset to 0 when that step hands over to WAIT_COMM,
    /// so a retry waits the full time again.
    /// </summary>
    float tipsWaitTime = 0;
    /// <summary>
    /// Set once in Start and read every frame by Update and the request and parse switches.
    /// </summary>
    private SCENE_TYPE scene_type;

    void Awake()
    {
        Initialize.Check();
        instance = this;
        // Start runs after Awake, so a pending data download can still replace INIT with
        // CONF_DOWNLOAD before the first Update.
        step = STEP.INIT;
        tips_step = TIPS_STEP.INIT;
    }

    static CommunicationManager Get()
    {
        return instance;
    }

    #region 場面
    // 場面 /////////////////////////////////////////
    private enum STEP
    {
        INIT,
        START_COMM,
        WAIT_COMM,
        CONF_RETRY,
        WAIT_LOAD,
        LOAD,
        CONF_DOWNLOAD,
        START_CONSUME_AP,
        COMM_CONSUME_AP,
        WAIT_CONSUME_AP,
        CONSUME_AP_RETRY,
        TIPS_WAIT,
        END,
    }
    private enum TIPS_STEP
    {
        INIT,//TIPSの準備
        DOWNLOAD_TIPS,
        WAIT,
        END,
    }

    /// <summary>
    /// Shared by every Update handler and by the dialog close callbacks, which move it out of the
    /// idle CONF_RETRY and CONSUME_AP_RETRY steps.
    /// </summary>
    private STEP step;
    private TIPS_STEP tips_step;
    /// <summary>
    /// Added as a component for each request and destroyed after each response or retry, so a
    /// non-null value means a request is in flight or unread.
    /// </summary>
    private HttpClient httpClient;
    private MessageWindow window;
    /// <summary>
    /// Set by the Yes, No and OK buttons and read by the close callbacks to choose between sending
    /// again and leaving the scene.
    /// </summary>
    private bool is_retry;
    #endregion

    private GameObject window_panel;
    private float wait_timer;
    /// <summary>
    /// The WWW of the current tips attempt; the using block in DownloadFile disposes it after the
    /// callback has read it.
    /// </summary>
    private WWW www;
    /// <summary>
    /// While false, DownloadFile waits in half-second steps before its next attempt; DownloadFile
    /// sets it to true when it starts.
    /// </summary>
    private bool is_continue_download = true;



    void Start()
    {
        // Clears the shared mission battle work before any request or response can fill it.
        BaseSingleton<MissionBattleWork>.Instance.ClearWork();
        //resizeScreen
        NguiSetting.ResizeScreen();

        GameObject ui_frame = GameObject.Find(UIManager.UIFRAME_PATH);
        ui_frame.transform.localScale = NguiSetting.GetAdjustScreen();
        // Looked up by path under the UI frame; the lookup returns null when no such object
        // exists.
        window_panel = GameObject.Find(UIManager.UIFRAME_PATH + "WindowPanel");


        

        // The string comparisons below are exact, so "missionbattle" or a name with spaces matches
        // none of them.
        string next_next_scene = BaseSingleton<GameWork>.Instance.GetNextNextScene();
        if (next_next_scene == "MissionBattle")
        {
            scene_type = SCENE_TYPE.MISSION_SCENE;
        }
        else if (next_next_scene == "DockScene")
        {
            scene_type = SCENE_TYPE.DOCK_SCENE;
        }else if(next_next_scene == "GuildBattle")
        {
            scene_type = SCENE_TYPE.GVG_SCENE;
        }else if(next_next_scene == "ShowShip")
        {
            scene_type = SCENE_TYPE.SHOW_SHIP_SCENE;//Playmakerで画面をロードしてる
        }else if(next_next_scene == "CharScene")
        {
            scene_type = SCENE_TYPE.CHAR_SCENE;//Playmakerで画面をロードしてる
        }else if(next_next_scene == "Top")
        {
            scene_type = SCENE_TYPE.TOP_SCENE;//Playmakerで画面をロードしてる
        }

        //クライアントのデータバージョンとマスターバージョンを比較。開いた場合Downloadシーンへ飛ばす
        bool is_update = IsDataVersionCheck();
        // The download dialog only sets step; the Download scene is loaded from
        // OnDownloadCloseWindow.
        if (is_update)
        {
            CreateConfirmDownloadWindow();
            step = STEP.CONF_DOWNLOAD;
        }
    }


    void Update()
    {
        // MISSION_SCENE, DOCK_SCENE and SHOW_SHIP_SCENE share one HTTP step machine and differ
        // only in the request and how the response is stored.
        switch (scene_type)
        {
            case SCENE_TYPE.MISSION_SCENE:
            case SCENE_TYPE.DOCK_SCENE:
                UpdateSceneCommunication();
                break;
            case SCENE_TYPE.GVG_SCENE:
                // A guild battle in NORMAL tutorial mode connects to the socket server first; any
                // other mode goes straight to the next scene.
                if (BaseSingleton<GameWork>.Instance.guild_battle_work.tutorial_type == GuildBattleWork.TUTORIAL_TYPE.NORMAL)
                {
                    UpdateGuildBattleCommunication();
                }
                else
                {
                    UpdateGuildBattleTutorial();
                }
                break;
            case SCENE_TYPE.SHOW_SHIP_SCENE:
                UpdateSceneCommunication();
                break;
            case SCENE_TYPE.TOP_SCENE:
                UpdateTopScene();
                break;
            case SCENE_TYPE.CHAR_SCENE:
                UpdateCrewScene();
                break;
            default:
                break;
        }

        // Runs every frame after the scene handler, so the tips fetch goes on in parallel with the
        // request and the 4-second wait.
        UpdateTipsInfo();

    }

    private void UpdateTipsInfo()
    {
        switch (tips_step)
        {
            // INIT lasts one frame.
            case TIPS_STEP.INIT:
                //tipsはキャッシュしない。そのため常に新しいものを仕入れる
                GameWork gameWork = BaseSingleton<GameWork>.Instance;
                if(gameWork.tips_list != null)
                {
                    // When tips_list is null no download starts, is_download_file_finish stays
                    // false, and the machine stays in DOWNLOAD_TIPS.
                    StartDownloadFile( EnvironmentConfig.TipsPageURL, CbDownloadTipsText );
                }
                tips_step = TIPS_STEP.DOWNLOAD_TIPS;
                break;
            case TIPS_STEP.DOWNLOAD_TIPS:
                // The flag becomes true only once CbDownloadTipsText has accepted a response, so
                // tips_text is set by then.
                if(IsFinishDownloadFile())
                {
                    // 取得したダウンロードの内容をPageに登録
                    ParseTipsJson(tips_text);
                    gameWork = BaseSingleton<GameWork>.Instance;
                    // The window is opened once; the WAIT step then does nothing for the rest of
                    // the scene.
                    CreateTipsWindow( gameWork.tips_list.ToArray() );
                    tips_step = TIPS_STEP.WAIT;
                }
                break;
            case TIPS_STEP.WAIT:
                break;
        }
    }

    private bool is_download_file_finish = false;

    /// <summary>
    /// Cleared by StartDownloadFile and set at the end of the DownloadFile coroutine.
    /// </summary>
    private bool IsFinishDownloadFile()
    {
        return is_download_file_finish;
    }

    private void ParseTipsJson(string jsonStr)
    {
        DebugUtils.Log( jsonStr );
        // The JSON must be an object whose values are objects; with the as cast any other
        // top-level result gives null and the foreach below throws.
        Dictionary<string,object> tipsInfo = DataSerializer.Deserialize(jsonStr) as Dictionary<string,object>;
        GameWork gameWork = BaseSingleton<GameWork>.Instance;
        // Cleared first so that a second parse replaces the list and does not append to it.
        gameWork.tips_list.Clear();
        foreach (string key in tipsInfo.Keys)
        {
            // Each value is cast directly, and the "name" and "description" lookups use the
            // dictionary indexer, so a missing key throws KeyNotFoundException.
            Dictionary<string,object> tipDictionary = (Dictionary<string,object>)tipsInfo[key];
            string name = (string)tipDictionary["name"];
            string description = (string)tipDictionary["description"];
            // One entry per key; for example {"a":{"name":"Hint","description":"Tap"}} adds
            // "Hint\nTap".
            gameWork.tips_list.Add(name + "\n" + description);
        } 
    }

    private WWW CreateWWW(string url)
    {
        // Passes no form; the request type and headers are whatever HttpClient.CreateWWW builds.
        return HttpClient.CreateWWW(url, null);
    }

    private IEnumerator DownloadFile( string url, CallbackDownload cb_download )
    {
        // The coroutine starts no request until Unity's Caching reports ready, checking once per
        // frame.
        while (!Caching.ready)
        {
            yield return null;
        }
        is_continue_download = true;
        // The loop repeats the same URL until the callback returns true; with a null callback it
        // never breaks and the finish flag is never set.
        while (true)
        {
            while (!is_continue_download)
            {
                yield return new WaitForSeconds(0.5f);
            }
            // Each attempt uses a new WWW, and the using block disposes it once the callback
            // returns.
            using (this.www = CreateWWW(url))
            {
                yield return this.www;
                if (cb_download != null)
                {
                    // A false return, such as a network error in CbDownloadTipsText, starts the
                    // next attempt at once, with no delay unless is_continue_download is false.
                    if (cb_download(www))
                    {
                        break;
                    }
                }
            }
        }
        // Reached only after a successful callback, which lets IsFinishDownloadFile end the
        // DOWNLOAD_TIPS step.
        is_download_file_finish = true;
    }

    private void StartDownloadFile( string url, CallbackDownload cb_download )
    {
        // Cleared before the coroutine starts so that an earlier finished download is not taken as
        // done.
        is_download_file_finish = false;
        StartCoroutine(DownloadFile(url,cb_download));
    }

    /// <summary>
    /// Returns true to accept the response and stop DownloadFile, and false to make it download
    /// again.
    /// </summary>
    public delegate bool CallbackDownload(WWW www);

    private string tips_text;
    private bool CbDownloadTipsText(WWW www)
    {
        // Only a null error is success; the text is kept for ParseTipsJson.
        if (www.error == null)
        {
            tips_text = www.text;
            return true;
        }
        return false;
    }

    private GameObject panel;
    private MessageWindow mw;

    private void CreateTipsWindow(string[] message)
    {
        // Each call adds another TipsWindow component to this GameObject, and the same object is
        // held in mw under the base type.
        mw = gameObject.AddComponent<TipsWindow>();
        TipsWindow tipsWindow = (TipsWindow)mw;
        List<string> messages = new List<string>();
        for (int i = 0; i < message.Length; i ++)
        {
            messages.Add(message[i]);
        }

        // Opens with no second argument, CallbackClose as the button callback, the panel field,
        // and a size of 860 by 200.
        tipsWindow.Open( messages.ToArray(), null, new MessageWindow.CallbackButton(CallbackClose),  panel, 860,200 );
    }

    private void CallbackClose()
    {
        DebugUtils.Log("close");
        // Only drops the reference; the component itself is not destroyed here.
        mw = null;
    }


    void UpdateSceneCommunication()
    {
        switch (step)
        {
            // INIT lasts one frame before the request is sent.
            case STEP.INIT:
                step = STEP.START_COMM;
                break;
            case STEP.START_COMM:
                //send
                switch (scene_type)
                {
                    case SCENE_TYPE.MISSION_SCENE:
                        SendQuestDataRequest();
                        break;
                    case SCENE_TYPE.DOCK_SCENE:
                        SendDockSceneDataRequest();
                        break;
                    case SCENE_TYPE.SHOW_SHIP_SCENE:
                        SendShowShipDataRequest();
                        break;

                }

                // The step moves on right after the send, but the response is not read until the
                // wait below has passed.
                step = STEP.TIPS_WAIT;
                break;
            case STEP.TIPS_WAIT:
                tipsWaitTime += Time.deltaTime;
                // Frame times add up, so at 60 frames per second about 240 frames pass before
                // WAIT_COMM starts polling, even when the response came back sooner.
                if (tipsWaitTime > 4f)
                {
                    step = STEP.WAIT_COMM;
                    tipsWaitTime = 0;
                }
                break;
            case STEP.WAIT_COMM:
                // Polled once a frame; nothing happens until HttpClient has a response whose
                // isDone is true.
                WWW response = httpClient.GetResponse();
                if (response != null && response.isDone)
                {
                    DebugUtils.Log("URL:" + response.url);
                    // A non-null but empty error string is logged here as success, yet the check
                    // below sends it to the failure branch.
                    if (string.IsNullOrEmpty(response.error))
                    {
                        DebugUtils.Log("Response text=" + response.text.Span( 0, LongMessageDialog.MAX_MESSAGE_SIZE));
                    }
                    else
                    {
                        DebugUtils.Log("Response error=" + response.error);
                    }
                    foreach (KeyValuePair<string, string> Item in response.responseHeaders)
                    {
                        DebugUtils.Log(Item.Key + ":" + Item.Value.Span( 0, LongMessageDialog.MAX_MESSAGE_SIZE));
                    }
                    if (response.error == null)
                    {
                        string jsonStr = response.text;
                        Dictionary<string, object> json = null;
                        bool is_error = false;

                        // Read once here and used again after parsing to choose between consuming
                        // AP and the tutorial battle scene.
                        MissionBattleWork.TUTORIAL_TYPE type = BaseSingleton<MissionBattleWork>.Instance.tutorial_type;

                        //チュートリアルならは復号形式がちがう
                        if (type == MissionBattleWork.TUTORIAL_TYPE.NORMAL)
                        {
                            is_error = true;
                        }

                        // Only a mission response in NORMAL tutorial mode is decrypted; tutorial
                        // and other scene responses are parsed as plain text.
                        if (scene_type == SCENE_TYPE.MISSION_SCENE && is_error)
                        {
                            jsonStr = Encryptor.Decrypt(Encryptor.key2, Encryptor.iv2, jsonStr);
                            DebugUtils.Log("*****jsonStr aft=" + jsonStr);

                        }
                        DebugUtils.Log("■jsonStr : " + jsonStr.Span( 0, LongMessageDialog.MAX_MESSAGE_SIZE));
                        try
                        {
                            // A parse exception drops the response and opens the retry dialog.
                            json = DataSerializer.Deserialize(jsonStr);
                        }
                        catch (Exception e)
                        {
                            DebugUtils.LogError(e.Message);
                            StartRetry();
                            return;
                        }

                        // Parses the same text again to read "status"; any value but 0 is treated
                        // as a failure and opens the retry dialog.
                        int status = (int)DataSerializer.Deserialize(jsonStr, "status", typeof(int));
                        if (status != 0)
                        {
                            StartRetry();
                            return;
                        }
                        if (json != null)
                        {
                            string next_scene_name = BaseSingleton<GameWork>.Instance.GetNextNextScene();
                            bool is_failed_parse = false;
                            try
                            {
                                switch (scene_type)
                                {
                                    case SCENE_TYPE.MISSION_SCENE:
                                        // MissionBattleWork gets the data only in NORMAL mode; a
                                        // tutorial mission response is parsed and checked but not
                                        // stored.
                                        if (is_error)
                                        {
                                            BaseSingleton<MissionBattleWork>.Instance.Set(json);
                                        }
                                        break;
                                    case SCENE_TYPE.DOCK_SCENE:
                                        BaseSingleton<GameWork>.Instance.dock_work.dockJson = new DockJson(jsonStr);
                                        break;
                                    case SCENE_TYPE.SHOW_SHIP_SCENE:
                                        // Both the ship viewer and the dock scene store the
                                        // response as DockJson; the ship viewer also sets
                                        // isShowShopModel.
                                        BaseSingleton<GameWork>.Instance.isShowShopModel = true;
                                        BaseSingleton<GameWork>.Instance.dock_work.dockJson = new DockJson(jsonStr);
                                        break;
                                    case SCENE_TYPE.CHAR_SCENE:
                                        BaseSingleton<GameWork>.Instance.char_work.charJson = new CharJson(jsonStr);
                                        break;
                                }

                            }
                            catch (KeyNotFoundException e)
                            {
                                DebugUtils.Log(e.StackTrace);
                                DebugUtils.LogError(e.Message);
                                is_failed_parse = true;
                            }
                            catch (Exception e)
                            {
                                DebugUtils.Log(e.ToString());
                                DebugUtils.LogError(e.Message);
                                is_failed_parse = true;
                            }
                            // KeyNotFoundException and any other exception from the store step end
                            // the same way, in the retry dialog.
                            if (is_failed_parse)
                            {
                                StartRetry();
                                return;
                            }

                            // A NORMAL mission does not change scene yet; it first goes through
                            // the AP consume request in START_CONSUME_AP.
                            if (scene_type == SCENE_TYPE.MISSION_SCENE)
                            {
                                if (type == MissionBattleWork.TUTORIAL_TYPE.NORMAL)
                                {
                                    step = STEP.START_CONSUME_AP;
                                    
                                }
                                else
                                {
                                    // A tutorial mission always loads TutorialMissionBattle,
                                    // whatever name GetNextNextScene returns.
                                    TFSceneManager.ChangeSceneAsync("TutorialMissionBattle");
                                    step = STEP.END;
                                }
                            }
                            else
                            {
                                if (scene_type == SCENE_TYPE.SHOW_SHIP_SCENE)
                                {
                                    // The ship viewer always goes on to DockScene, not to the name
                                    // from GetNextNextScene.
                                    TFSceneManager.ChangeSceneAsync("DockScene");
                                }else
                                {
                                    TFSceneManager.ChangeSceneAsync(next_scene_name);
                                }
                                step = STEP.END;
                            }
                        }
                    }
                    else
                    {
                        DebugUtils.LogWarning(response.error);

                        //503はメンテナンス
                        if (response.error.IndexOf("503") >= 0)
                        {
                            // Any error text with "503" in it, such as "503 Service Unavailable",
                            // sends the user to the maintenance web view and ends the machine,
                            // with no retry dialog.
                            BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.MaintePageURL;
                            TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW, false);
                            step = STEP.END;
                            return;
                        }

                        StartRetry();
                        return;
                    }
                    // DownLoadのほうでも使うので、Destroyを追加
                    if (httpClient != null)
                    {
                        // Runs after a response has been handled; START_CONSUME_AP and a later
                        // START_COMM each add a new HttpClient.
                        Destroy(httpClient);
                    }
                    httpClient = null;

                }
                break;
            // CONF_RETRY and CONF_DOWNLOAD stay idle until a dialog close callback sets step
            // again.
            case STEP.CONF_RETRY:
                break;

        case STEP.CONF_DOWNLOAD:
                break;
            case STEP.START_CONSUME_AP:
                if (httpClient != null)
                {
                    Destroy(httpClient);
                    httpClient = null;
                }
                // Every attempt, the first and each retry, uses a new HttpClient component.
                httpClient = gameObject.AddComponent<HttpClient>();
                // The AP consume request is posted with no form fields.
                httpClient.Post(EnvironmentConfig.MissionConsumeApURL, null);
                step = STEP.COMM_CONSUME_AP;
                break;
            case STEP.COMM_CONSUME_AP:
                
                WWW response1 = httpClient.GetResponse();
                if (response1 != null && response1.isDone)
                {
                    string jsonStr = "";
                    DebugUtils.Log("URL:" + response1.url);
                    if (response1.error == null)
                    {

                        jsonStr = response1.text;
                        Dictionary<string, object> json = null;
                        try
                        {
                            json = DataSerializer.Deserialize(jsonStr);
                        }
                        catch
                        {

                            CreateConsumeApRetryWindow();
                            step = STEP.CONSUME_AP_RETRY;
                            return;
                        }
                        // The status key is read with GetObject; any value other than 0 opens the
                        // AP retry dialog, as a parse failure does.
                        int objects = DictionaryExtension.GetObject<int>(json,"status",false);
                        if (objects != 0)
                        {
                            CreateConsumeApRetryWindow();
                            step = STEP.CONSUME_AP_RETRY;
                            return;
                        }

                        // Stays in this step only until the step = STEP.END below in the same
                        // call.
                        step = STEP.WAIT_CONSUME_AP;

                        // DownLoadのほうでも使うので、Destroyを追加
                        if (httpClient != null)
                        {
                            Destroy(httpClient);
                        }
                        httpClient = null;
                        string next_scene_name = BaseSingleton<GameWork>.Instance.GetNextNextScene();
                        TFSceneManager.ChangeSceneAsync(next_scene_name);
                        step = STEP.END;
                    }
                    else
                    {
                        DebugUtils.LogWarning(response1.error);

                        //error時、jsonStrは空になる
                        if( response1.error.IndexOf("503") >= 0 )
                        {

                            BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.MaintePageURL;
                            TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW, false);
                            step = STEP.END;
                            return;
                        }else
                        {
                            // Non-503 errors do not use StartRetry; a separate dialog returns the
                            // machine to START_CONSUME_AP, not START_COMM.
                            CreateConsumeApRetryWindow();
                            step = STEP.CONSUME_AP_RETRY;
                            return;
                        }
                        
                    }
                    // DownLoadのほうでも使うので、Destroyを追加
                    if (httpClient != null)
                    {
                        Destroy(httpClient);
                    }
                    httpClient = null;

                }
                break;
            case STEP.WAIT_CONSUME_AP:
                break;
            case STEP.CONSUME_AP_RETRY:
                break;
            case STEP.END:
                break;
        }
    }
    /// <summary>
    /// Mirrors the error branch of COMM_CONSUME_AP for a caller that has only an error message:
    /// "503" in the text leads to the maintenance page and END, anything else to the AP retry
    /// dialog.
    /// </summary>
    private void ErrorQuestConsumeAp(string errorMessage)
    {
        DebugUtils.Log("ErrorQuestConsumeAp : " + errorMessage);
        //error時、jsonStrは空になる
        if (errorMessage.IndexOf("503") >= 0)
        {

            BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.MaintePageURL;
            TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW, false);
            step = STEP.END;
        }
        else
        {
            CreateConsumeApRetryWindow();
            step = STEP.CONSUME_AP_RETRY;
            return;
        }
    }

    private void OnQuestConsumeAp(object sender, EventArgs e)
    {
        DebugUtils.Log("OnQuestConsumeAp");
        // The sender must be an HttpClient whose response has finished; the error check reads
        // response.error directly.
        WWW response = ((HttpClient)sender).GetResponse();

        //バトルロードシーンでリトライが起きた場合、HTTP処理完了時は、レスポンスエラーの場合も含めて、
        //バトルロードシーンへの遷移を行う。ミッション選択画面へは遷移しない。
        if (response.error != null)
        {
            ErrorQuestConsumeAp(response.error);
        }
        else
        {
            string next_scene_name = BaseSingleton<GameWork>.Instance.GetNextNextScene();
            TFSceneManager.ChangeSceneAsync(next_scene_name);
            this.step = STEP.END;
        }
        return;

    }
    /// <summary>
    /// Routes cancel messages through the same 503 or retry choice as failed responses.
    /// </summary>
    private void OnCancelQuestConsumeAp(string errorMessage)
    {
        DebugUtils.Log("OnCancelQuestConsumeAp : " + errorMessage);
        ErrorQuestConsumeAp(errorMessage);
    }

    private void CreateConsumeApRetryWindow()
    {
        DebugUtils.Log("---------CreateConsumeApRetryWindow");
        // Adds a new MessageWindowYesNo component and keeps it in window so the button handlers
        // can close it.
        window = gameObject.AddComponent<MessageWindowYesNo>();
        ((MessageWindowYesNo)window).Open(SystemStrings.CommunicationFailedMessage, OnConsumeApRetryYes, OnConsumeApRetryNo, OnConsumeApCloseWindow, 720, 300);

    }

    private void OnConsumeApRetryYes()
    {
        // Only records the choice; the step is moved back to START_CONSUME_AP by
        // OnConsumeApCloseWindow.
        window.Close();
        is_retry = true;
    }
    private void OnConsumeApRetryNo()
    {
        window.Close();
        is_retry = false;
        step = STEP.END;
        // Resets the MyPage scene stack to a single MyPage entry before moving to the mission
        // list.
        MyPageSceneManager.sceneStack.Clear();
        MyPageSceneManager.PushScene(MyPageSceneManager.SCENE_NAMES.MyPage.ToString(),
            MyPageSceneManager.PAGE_NAMES.MyPage.ToString(),
            string.Empty,
            new List<object>());
        MyPageSceneManager.ChangeSceneToMissionList();
    }
    private void OnConsumeApCloseWindow()
    {
        window = null;
        // Removes whatever request component is left before the next attempt or the scene change.
        Destroy(httpClient);
        httpClient = null;

        // Retry sends a new AP consume request; the mission data request is not sent again.
        if (is_retry)
        {
            step = STEP.START_CONSUME_AP;
        }
        else
        {
            GameWork gameWork = BaseSingleton<GameWork>.Instance;
            // Without retry, a mission goes back to the Mission World page and anything else goes
            // to MyPage.
            if (gameWork.GetNextNextScene() == "MissionBattle")
            {
                MyPageSceneManager.ChangeSceneAsync(MyPageSceneManager.SCENE_NAMES.Mission.ToString(), MyPageSceneManager.PAGE_NAMES.World.ToString(), string.Empty, null);
            }
            else
            {
                MyPageSceneManager.ChangeSceneAsync(MyPageSceneManager.SCENE_NAMES.MyPage.ToString(), MyPageSceneManager.PAGE_NAMES.MyPage.ToString(), string.Empty, null);
            }
            step = STEP.END;
        }
    }

    void UpdateGuildBattleCommunication()
    {
        switch (step)
        {
            case STEP.INIT:
                step = STEP.START_COMM;
                break;
            case STEP.START_COMM:
                // Awake でインスタンスが生成されるので、かならずnullじゃないはず
                GvGNetworkManager.instance.ConnectToSocketIOBalancer();

                step = STEP.WAIT_COMM;
                break;
            case STEP.WAIT_COMM:
                // A connection failure is checked before success, so if both flags are true the
                // retry dialog opens.
                if (GvGNetworkManager.instance.IsConnectionFailed == true)
                {
                    StartRetry();
                }
                else if (GvGNetworkManager.instance.IsConnectedToSocketIO == true)
                {
                    // Once connected, the next scene comes from GetNextNextScene, and the socket
                    // connection is left open in GvGNetworkManager.
                    string next_scene_name = BaseSingleton<GameWork>.Instance.GetNextNextScene();
                    TFSceneManager.ChangeSceneAsync(next_scene_name);
                    step = STEP.END;
                }
                break;
            case STEP.CONF_RETRY:

                break;
            case STEP.CONF_DOWNLOAD:
                break;
            case STEP.END:
                break;
        }
    }
    void UpdateGuildBattleTutorial()
    {
        switch (step)
        {
            // The guild battle tutorial skips any communication and starts the scene change on its
            // first Update.
            case STEP.INIT:
                string next_scene_name = BaseSingleton<GameWork>.Instance.GetNextNextScene();
                TFSceneManager.ChangeSceneAsync(next_scene_name);
                step = STEP.END;
                break;
            
            case STEP.END:
                break;
        }
    }


    void UpdateCrewScene()
    {
        switch (step)
        {
            case STEP.INIT:
                // The character scene also sends no request here; INIT changes scene at once and
                // END idles.
                string next_scene_name = BaseSingleton<GameWork>.Instance.GetNextNextScene();
                TFSceneManager.ChangeSceneAsync(next_scene_name);
                step = STEP.END;
                break;
            
            case STEP.END:
                break;
        }
    }

    
    void UpdateTopScene()
    {
        switch (step)
        {
            case STEP.INIT:
                string next_scene_name = BaseSingleton<GameWork>.Instance.GetNextNextScene();
                BaseSingleton<GameWork>.Instance.next_next_scene = string.Empty;//GuildBattlePrepareでtopへ戻った際、再度ロードしてしまう
                TFSceneManager.ChangeSceneAsync(next_scene_name);
                step = STEP.END;
                break;
            
            case STEP.END:
                break;
        }
    }
    void StartRetry()
    {
        // The dialog opens first; its close callback later moves step out of CONF_RETRY.
        CreateRetryWindow();
        step = STEP.CONF_RETRY;
        // DownLoadのほうでも使うので、Destroyを追加
        if (httpClient != null)
        {
            // Destroying the client here makes the next START_COMM build a new one with a new
            // request.
            Destroy(httpClient);
        }
        httpClient = null;
    }



    void CreateRetryWindow()
    {
        // Each retry adds another MessageWindowYesNo component; window keeps only the newest.
        window = gameObject.AddComponent<MessageWindowYesNo>();
        ((MessageWindowYesNo)window).Open(SystemStrings.CommunicationFailedMessage, OnRetryYes, OnRetryNo, OnCloseWindow, 720, 300);

    }
    void CreateConfirmDownloadWindow()
    {
        // The dialog has a single OK button, so the only way on is the Download scene.
        window = gameObject.AddComponent<MessageWindowOk>();
        ((MessageWindowOk)window).Open(SystemStrings.ForceDownload, OnDownloadOk, OnDownloadCloseWindow, 720, 300);
    }

    void OnDownloadOk()
    {
        DebugUtils.Log("OK");
        window.Close();
        is_retry = true;
    }

    void OnDownloadCloseWindow()
    {
        // Runs whatever is_retry holds, so closing the download dialog always loads Download.
        TFSceneManager.ChangeScene("Download", false);
    }
    void OnRetryYes()
    {
        DebugUtils.Log("Yes");
        window.Close();
        is_retry = true;
    }
    void OnRetryNo()
    {
        DebugUtils.Log("No");
        window.Close();
        is_retry = false;
        // Loads Top at once; the close callback can also start a MyPage scene change, since
        // is_retry is false.
        TFSceneManager.ChangeScene("Top", false);
    }
    void OnCloseWindow()
    {
        DebugUtils.Log("OnCloseWindow");
        window = null;
        // Retry goes back to START_COMM, which sends the scene's HTTP request again or, for a
        // guild battle, reconnects the socket.
        if (is_retry)
        {
            step = STEP.START_COMM;
        }
        else
        {
            GameWork gameWork = BaseSingleton<GameWork>.Instance;
            // Without retry, a mission returns to the Mission World page and every other scene to
            // MyPage.
            if (gameWork.GetNextNextScene() == "MissionBattle")
            {
                MyPageSceneManager.ChangeSceneAsync(MyPageSceneManager.SCENE_NAMES.Mission.ToString(), MyPageSceneManager.PAGE_NAMES.World.ToString(), string.Empty, null);
            }
            else
            {
                MyPageSceneManager.ChangeSceneAsync(MyPageSceneManager.SCENE_NAMES.MyPage.ToString(), MyPageSceneManager.PAGE_NAMES.MyPage.ToString(), string.Empty, null);
            }
            step = STEP.END;
        }
    }
    #endregion

    #region パブリックメソッド
    // パブリックメソッド /////////////////////////////////////////
    public void SetSceneName(string scene_name)
    {
    }

    #endregion

    #region 通信
    // 通信 /////////////////////////////////////////
    void SendQuestDataRequest()
    {
        DebugUtils.Log("SendRequest");

        // The form sends all mission IDs from MissionBattleWork as strings, and the tutorial type
        // as the number of its enum value, for example "0" for a value of 0.
        WWWForm form = new WWWForm();

        // ListRequestKey.MISSION_SPACEID.name()
        MissionBattleWork mission_work = BaseSingleton<MissionBattleWork>.Instance;
        string mission_space_id = mission_work.space_id;
        // ListRequestKey.MISSION_MISSIONID.name()
        string mission_mission_id = mission_work.mission_id;
        // ListRequestKey.MISSION_AREAID.name()
        string mission_stage_id = mission_work.stage_id;
        // ListRequestKey.MISSION_PARTYID.name()
        string mission_party_id = mission_work.party_id;

        // ListRequestKey.MISSION_USER_BOSS_ID.name()
        string user_boss_id = mission_work.user_boss_id;

        // ListRequestKey.TUTORIAL_TYPE.name()
        string tutorial_type = ((int)mission_work.tutorial_type).ToString();

        form.AddField("space_id", mission_space_id);
        form.AddField("mission_id", mission_mission_id);
        form.AddField("stage_id", mission_stage_id);
        form.AddField("party_id", mission_party_id);
        form.AddField("tutorial_type", tutorial_type);

        // user_boss_id must not be null because Equals is called on it; the string "-1" leaves the
        // field out.
        if (!user_boss_id.Equals("-1"))
        {
            DebugUtils.Log("user_boss_id:" + mission_work.user_boss_id);
            form.AddField("user_boss_id", mission_work.user_boss_id);
        }

        // The cancel callback goes through StartRetry, the same path as a failed response.
        httpClient = gameObject.AddComponent<HttpClient>();
        httpClient.CancelReceivedCallback = OnHttpCancelReceived;


        // SCENE_1, SCENE_2 and TRIAL all post to the tutorial start URL; a type matching none of
        // the four checks sends nothing.
        if (mission_work.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.SCENE_1)
        {
            httpClient.Post(EnvironmentConfig.QuestTutorialStartURL, form);

        }
        if (mission_work.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.SCENE_2)
        {
            httpClient.Post(EnvironmentConfig.QuestTutorialStartURL, form);
        }
        if (mission_work.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.TRIAL)
        {
            httpClient.Post(EnvironmentConfig.QuestTutorialStartURL, form);
        }

        // Only NORMAL posts to the mission start URL, and only its response is decrypted in
        // WAIT_COMM.
        if (mission_work.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.NORMAL)
        {
            httpClient.Post(EnvironmentConfig.MissionStartURL, form);
        }
    }


    //船の画像を見る
    void SendShowShipDataRequest()
    {
        DebugUtils.Log("SendRequest");
        string user_id = BaseSingleton<GameWork>.Instance.show_ship_user_id;

        // With no user id set, it loads MyPage directly and returns without creating an
        // HttpClient.
        if (user_id == null || user_id.Length == 0)
        {
            TFSceneManager.LoadScene( "MyPage" );
            return;
        }
        httpClient = gameObject.AddComponent<HttpClient>();
        httpClient.CancelReceivedCallback = OnHttpCancelReceived;

        // The user id is appended to the query string as it is, with no escaping.
        string url = EnvironmentConfig.ShowShipDockInfoURL + "?user_id=" + user_id;
        httpClient.Get(url);
    }

    //ドックシーン？
    void SendDockSceneDataRequest()
    {
        DebugUtils.Log("SendRequest");

        httpClient = gameObject.AddComponent<HttpClient>();
        httpClient.CancelReceivedCallback = OnHttpCancelReceived;

        GameWork gameWork = BaseSingleton<GameWork>.Instance;
        // The dock tutorial type selects the URL; any value other than NORMAL uses the tutorial
        // dock URL.
        if (gameWork.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.NORMAL)
        {
            httpClient.Get(EnvironmentConfig.DockInfoURL);
        }
        else
        {
            httpClient.Get(EnvironmentConfig.DockTutorialInfoURL);
        }
    }

    void OnHttpCancelReceived(string errorMessage)
    {
        DebugUtils.Log("OnHttpCancelReceived: error=" + errorMessage);
        // A cancelled request is handled as a communication failure: retry dialog, CONF_RETRY, and
        // the client destroyed.
        StartRetry();
    }
    #endregion

    #region データバージョンチェック
    // データバージョンチェック /////////////////////////////////////////
    private bool IsDataVersionCheck()
    {
        GameWork gameWork = BaseSingleton<GameWork>.Instance;
        // Both versions must be decimal integer strings; Int32.Parse throws on null or non-numeric
        // text, which would stop Start.
        int version = Int32.Parse(gameWork.data_version);
        int latest_version = Int32.Parse(gameWork.latest_data_version);
        // Only a strictly older version returns true; for example "12" against "13" asks for the
        // download, while "13" against "13" does not.
        if (version < latest_version)
        {
            DebugUtils.Log("now data is older version");
            return true;
        }
        return false;
    }
    #endregion
}
