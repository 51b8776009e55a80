/*
 * Shows the continue prompt after a mission loss, with world time stopped and the pause button
 * disabled while it is open. Choosing to continue either closes at once on stage "1" or posts a
 * continue request and waits in OnHttpResponseReceived. A successful response spends one crystal,
 * resumes time and runs the ok callback. Other errors open a retry window whose close restarts the
 * request, and a 503 jumps to the maintenance page. isSelectContinue and retry_window together
 * block repeat choices while a request or retry is pending.
 */
using System;
using UnityEngine;
using MissionBattle;



public class ContinueWindow : MessageWindow {

    private enum STEP {
        INIT = 0,   // 初期化
        SELECT,     // 選択
        COMM,       // 通信
        END         // 終了
    }
    bool isSelectContinue = false;
    GameObject window_item = null;
    MessageWindowYesNo retry_window = null;
    STEP step;
    HttpClient httpClient = null;
    /// <summary>
    /// Attaches the window to the given object and disables the pause button, which CallbackClose
    /// re-enables; only ok_callback is stored.
    /// </summary>
    static public ContinueWindow CreateWindow(GameObject add_game_object,System.Action ok_callback = null, System.Action cancel_callback = null)
    {
        ContinueWindow mw = add_game_object.AddComponent<ContinueWindow>();
		BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_m_vc.SetBtnPauseEnable (false); // ミッション中断
        mw.ok_action = ok_callback;
        mw.Open();
        return mw;
    }
    public override void Awake(){
        base.Awake();
        GameObject prefab = ResourceLoader.Load<GameObject>("Prefabs/Quest/UI/ContinueWindow");
        window_item = Instantiate ( prefab );
        prefab = null;
        WindowParts parts = new WindowParts();

        parts.Init(window_item);


        // The label is filled once here from the current crystal count.
        GameObject label_obj = window_item.transform.Find("LabelCristalNum").gameObject;
        UILabel label = label_obj.GetComponent<UILabel>();
        label.text = BaseSingleton<MissionBattleWork>.Instance.Model.crystal.ToString();

        step = STEP.INIT;
    }
	public override void Start() {
        // Time stays stopped until a continue succeeds, which calls SetDefaultTime.
        WorldTimeManager.Instance.SetStopTime ();
        if(QuestCameraManager.Instance){
		    QuestCameraManager.Instance.PauseShakeCamera(false);
        }
        base.Start();
	}
    public override void Update() {
        base.Update();
        switch (step) {
            case STEP.INIT:
                step = STEP.SELECT;
                break;
            case STEP.SELECT:
                if (IsOpened() && retry_window == null) {
                }
                break;
            case STEP.COMM:
                break;
            case STEP.END:
                break;
        }
    }
    // ウインドウを開く
    public void Open(){
        isSelectContinue = false;
        MessageWindow.OpenParam param = new MessageWindow.OpenParam();
        param.Init(window_item, SystemStrings.No, string.Empty,
                   SystemStrings.Yes, string.Empty,
                   CallbackRight, null, CallbackLeft, null, CallbackClose);        

        base.Open(param);
    }

    // ==================================================================
    // 通信
    // ==================================================================
    void OnHttpResponseReceived(object sender, EventArgs e)
    {
        WWW www = ((HttpClient)sender).GetResponse();
        DebugUtils.Log("URL:" + www.url);
        DebugUtils.Log("Response error=" + www.error);
        DebugUtils.Log("Response text=" + www.text);

        // A null error means the request succeeded; the crystal count then decides whether the
        // continue goes ahead.
        if (www.error == null) {
            DebugUtils.Log("continue ok");
            // 通信リトライウインドウを閉じる
            if (retry_window != null) {
                retry_window.Close();
            }
            MissionBattleModel missionBattleModel = BaseSingleton<MissionBattleWork>.Instance.Model;
            // クリスタル足りないと、

            if (missionBattleModel.crystal <= 0)
            {
                Debug.Log("クリスタルが足りない");
                httpClient.HttpResponseReceived -= OnHttpResponseReceived;
                isSelectContinue = false;
                step = STEP.SELECT;

            } else {

                // One crystal is spent locally before the window closes and the caller's continue
                // callback runs.
                missionBattleModel.crystal--;
                DebugUtils.Log("left");
                Close();
                WorldTimeManager.Instance.SetDefaultTime();
                if(ok_action!=null)
                {
                    ok_action();
                }
                // リリース
                httpClient.HttpResponseReceived -= OnHttpResponseReceived;
                httpClient.Post(EnvironmentConfig.MissionContinueURL+"?crystal=1", null);
                
            }
        
        } else {
            // A 503 anywhere in the error text switches to the maintenance web view and returns
            // before the client is destroyed.
            if (www.error.IndexOf("503") >= 0) {
                BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.MaintePageURL;

				TFSceneManager.ChangeScene( TFSceneManager.SIMPLE_WEBVIEW, false );
				return;

            } else {
                DebugUtils.Log("continue failed");
                CreateRetryWindow();
            }
        }
        Destroy(httpClient);
        httpClient = null;
    }
    // ==================================================================
    // クエストやり直し通信開始
    // ==================================================================
    void StartContinueComm()
    {
        // Each attempt adds a fresh HttpClient to this object; OnHttpResponseReceived destroys it
        // after handling, except on a 503.
        httpClient = base.gameObject.AddComponent<HttpClient>();
        httpClient.HttpResponseReceived += OnHttpResponseReceived;
        httpClient.Post(EnvironmentConfig.MissionContinueURL+"?crystal=0", null);
        Debug.Log("StartContinueComm MissionContinueURL called..");
    }
    void CallbackLeft(){
        Debug.Log("CallbackLeft called..");
        // Ignores presses while a retry window exists or a choice is already being handled, so one
        // tap starts at most one request.
        if (retry_window != null || isSelectContinue == true) {
            return;
        }
        isSelectContinue = true;
        SoundManager.StopAllVoice();
        BaseSingleton <MissionBattleManager>.Instance.OnPlayVoice(SoundManager.VoiceType.MissionStart);
	    SoundManager.PlayDecideSound();

        // コンティニュー用クエストならばOK
        if (BaseSingleton<GameWork>.Instance.quest_battle_work.stage_id == "1" ) {
            Close();
            WorldTimeManager.Instance.SetDefaultTime();
            if(QuestCameraManager.Instance){
                    QuestCameraManager.Instance.PauseShakeCamera(true);
            }
        }else{
            //ここで通信データを飛ばす。
            StartContinueComm();
            step = STEP.COMM;
        }
    }

    void CallbackRight(){
        Debug.Log("CallbackRight called..");
        if (retry_window != null || isSelectContinue == true) {
            return;
        }
        isSelectContinue = true;
        SoundManager.PlayDecideSound();
        DebugUtils.Log("right");

        // Giving up hands control to MissionPageUtil.MissionLoseEnd; isSelectContinue stays set,
        // so later presses are ignored.
        MissionPageUtil.MissionLoseEnd (2);
    }

    void CallbackClose(){
		BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_m_vc.SetBtnPauseEnable (true); // ミッション中断

        // Destroys only this component, not the object it was added to.
        Destroy(this);
    }



    // 通信リトライウインドウを生成
    void CreateRetryWindow()
    {
        MessageWindowYesNo window_yes_no = base.gameObject.AddComponent<MessageWindowYesNo>();
        retry_window = window_yes_no;
        // CbRetryClose is passed as the close callback, so the request restarts whenever the retry
        // window closes, including after CbRetryLeft closes it.
        window_yes_no.Open(SystemStrings.CommunicationFailedMessage, CbRetryLeft, CbRetryRight, CbRetryClose, WINDOW_DEFAULT_SIZE_X, WINDOW_DEFAULT_SIZE_Y);

        // 深度下げる
        UIPanel panel = window_yes_no.message_obj.transform.parent.GetComponent<UIPanel>();
        if( panel != null ) {
            panel.depth += 1;
        }
    }
    // リトライ通信(YES)
    void CbRetryLeft()
    {
        SoundManager.PlayDecideSound();
        retry_window.Close();
    }
    // トップに戻る(NO)
    void CbRetryRight()
    {
        SoundManager.PlayCancelSound();
        // Leaving for the top scene abandons the pending continue.
        TFSceneManager.ChangeScene("Top", false);
    }
    // リトライ通信(ウインドウクローズ)
    void CbRetryClose()
    {
        StartContinueComm();
    }

    private System.Action ok_action;
}
