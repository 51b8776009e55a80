/*
 * Drives the main menu page: it waits for master and user data, fetches the page's data from the
 * server, and fills the top and side status panels, the character art, the background, the music,
 * the banners and the info badges from that data. Awake hides panels and starts Init; Init's API
 * callback runs InitScene, which sets endInit, and from then on Update, OnEnable and the fleet
 * battle timer act on the page. The fields isVisit, m_isTotalWar and button_ActiveBattle are
 * shared by the login flows, the timer and the tutorial highlights. First-visit and normal logins
 * branch into different flows: a stamp card, a message window, or gift popups. When a tutorial
 * message window closes, CallbackClose runs a stored endAction once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// View controller for the main menu page, hooked into Unity's Awake, OnEnable, Update, OnDisable
/// and OnDestroy lifecycle through BaseViewController.
/// </summary>
public class MenuSceneViewController : BaseViewController
{
    private const int MAX_GVG_CREW = 20;
    public TextAsset mypage_info_data;       // マイページのお知らせ情報リスト
    public MenuUserStatus menuUserStatus;    // 上部ステータスのインスタンス
    public MenuSideStatus menuSideStatus;    // 左側ステータスのインスタンス
    private GameObject m_pMenuSideStatusObj; // menuSideStatus Gameobject

    private GameObject bannerItem;           // バナーのテクスチャ部分
    public GameObject bannerList;            // バナーのオブジェクト

    public UIButton button_agency;           // ガチャボタン
    public UIButton button_Armory;           // 本日の戦略ボタン
    public UIButton button_FleetBattle;      // 艦隊決戦ボタン
    public UIButton button_Guild;            // 艦隊ボタン
    public UIButton button_Mission;          // 任務ボタン
    public UIButton button_FlashBack;        // フラッシュバックボタン
    public UIButton button_MugenBattle;      // 無限戦ボタン
    private UIButton button_ActiveBattle;    // 実行中の戦闘ボタン(艦隊決戦・かぐや姫無限戦争)
    public GameObject button_agencyInfo;     // ガチャ情報
    public GameObject button_GuildInfo;      // 艦隊情報
    public UILabel fleetBattleTime;          // 艦隊決戦時間

    public GameObject button_Alert;          // 注意ボタン

    public BaseSceneManager baseSceneManager;
    private bool isFleetBattlePreparation = false; // 艦隊決戦 true(準備時間)|false(決戦時間)
    private bool isButtonEff = false;         // 任務ボタンアニメーション　true(表示)|false(非表示)
    private bool endInit = false;             // 初期化終了フラグ
    private bool isVisit = false;             // マイページ初回訪問 true(初回)|false(通常)
    private bool isFirstGvG = false;          // 艦隊決戦初回参加 true(初回)|false(通常)
    private bool m_swBannerStartDisp = false; // バナーをスタート画面で非表示 true(非表示)|false(表示)
    /// <summary>
    /// Holds the isTotalWar value the battle button was last built for; -1 matches no real value,
    /// so the next UpdateTotalWarUI call always rebuilds the button.
    /// </summary>
    private int m_isTotalWar;                 // 無限戦UIフラグ 0:艦隊決戦 1:無限戦

    /// <summary>
    /// Parallel arrays read by the same index: AddBannerList pairs a name with a URL, and OnDestroy
    /// checks names against the banner textures.
    /// </summary>
    private string[] defaultBannerName = { "play_guide" };
    private string[] defaultBannerUrl = { EnvironmentConfig.BaseURL + "/mypage/playGuide" };

    public cfFullSizeCharacter textureChara;
    public UIButton menuEventButton;         // イベントボタン
    public UIButton menuGiftButton;          // メニューボタン

    public MenuGiftData mypage_popup;                     // 1.交換(イベント)の対象  2.プレゼントの対象
    // 記念キャンペーンログインボーナスウィンドウ
    public CampaignLoginBonusWindow campaign_loginbonus_window;
    // 記念キャンペーンログインボーナスプレハブ
    public GameObject campaignPopup;

    // とりあえず使おう
    public GameObject ArmoryObject;
    public GameObject btnArmoryObject;

    private float remainingTime = 60;                     // 対象となる時間
    /// <summary>
    /// Fallback character ID, kept only when page data, user leader and owned characters all give
    /// nothing.
    /// </summary>
    private int charaId = 11001;
    private Action endAction;                             // 終了時のアクション
    private MenuWindow menu_window;                       // メニューウインドウ
    private string imageName = string.Empty;              // 背景画像名
    private string imageBgm = string.Empty;               // 背景画像BGM
    private const float m_cfMAX_CUR_BATTLE_TIME = 0.5f;   // 戦闘時間替わるときのチャラ一瞬表示問題のため、更新周期の長さ調整
    /// <summary>
    /// Starts at the refresh period, so the first Update after init adds deltaTime, exceeds 0.5 and
    /// refreshes the countdown at once.
    /// </summary>
    private float m_fCurBattleTimeUpdateTimer = 0.5f;     // 戦闘時間更新タイマー

    /// <summary>
    /// Set when the server sent no entry time; updateFleetBattleButton then skips all countdown
    /// work and the label keeps NotEntry.
    /// </summary>
    private bool m_bNotEntry;
    private MenuSceneManager mMenuSceneMng;

    private UserDataManager m_pUserDataMng;
    private UIPanel m_pUIPanel;

    private MainMenuModel menuData;
    private MenuWindow m_pMenuWindow;
    private UISprite m_pChallengeSprite;
    private GameObject m_pBtnEffectObj;
    private UISprite m_pBtnCoverSprite;
    private GameObject m_pFleetBattleBtnEffectObj;

    public String NotEntry = "未設定";

    /// <summary>
    /// Runs once before any enable; it caches managers, starts loading, finds missing scene
    /// references by name and hides everything that waits for server data.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        menuData = MenuSceneManager.instance.menuData;

        m_pUserDataMng = BaseSingleton<UserDataManager>.Instance;


        //スタックリセット
        mMenuSceneMng = MenuSceneManager.instance;

        mMenuSceneMng.SetBackAction();
        // Unity runs the Init coroutine up to its first yield right here, before the reference
        // lookups below.
        StartCoroutine(Init());

        if (menuUserStatus == null)
        {
            menuUserStatus = GameObject.Find("PlayerStatus").GetComponent<MenuUserStatus>();
        }
        // menuSideStatus は menuSideStatus自体が非表示だと findできない
        m_pMenuSideStatusObj = menuSideStatus.gameObject;
        // The reference is cached while the object is active, because a Find on an inactive object
        // would fail, as the comment above notes.
        m_pMenuSideStatusObj.SetActive(false);

        bannerList.SetActive(false);

        if (button_Alert == null)
        {
            button_Alert = GameObject.Find("Button_Alert");
        }

        textureChara = MenuSceneManager.instance.fullSizeChar;

        var fsm = textureChara.CharTexture.GetComponent<PlayMakerFSM>();
        // Points the character's PlayMaker voice target at this object so its voice events reach
        // this controller; OnEnable sets it again after returning.
        fsm.FsmVariables.GetFsmGameObject( "voiceTarget" ).Value = this.gameObject;

        textureChara.gameObject.SetActive(false);

        m_pUIPanel = this.gameObject.GetComponent<UIPanel>();
        // Both the page panel and the status panel stay disabled until InitScene has filled them,
        // so nothing half-initialised is drawn.
        m_pUIPanel.enabled = false;
        menuUserStatus.transform.parent.parent.GetComponent<UIPanel>().enabled = false;

        if (menuEventButton == null)
        {
            menuEventButton = GameObject.Find("Button_event").GetComponent<UIButton>();
        }
        if (menuGiftButton == null)
        {
            menuGiftButton = GameObject.Find("Button_home").GetComponent<UIButton>();
        }
    }

    /// <summary>
    /// 全データ取得(キャッシュ初期化)
    /// </summary>
    IEnumerator Init()
    {
        // Shows the loading overlay, which stays up until AddBannerList finishes and hides it.
        BaseSingleton<Loading>.Instance.SetActive(true);
        while (!MasterDataManager.Instance.LoadComplete) yield return null;

        BaseSingleton<UserDataManager>.Instance.SyncUserData();
        while (BaseSingleton<UserDataManager>.Instance.NowLoading) yield return null;

        // The success callback parses the JSON into menuData and builds the scene; on failure only
        // the error is logged, so the overlay and the disabled panels stay as they are.
        BaseSingleton<GameApiManager>.Instance.GetMyPageResultApi(
            (json) => {
                // この場でインスタンタイズしてもいいかも
                menuData.SetData(((JsonWrapper)json).Dic, false);

                // 生成されるシーンをメインスレッドで書く
                InitScene();

                // 今回の処理が終わったらマネージャを消しておく
                base.gameObject.transform.Find("MenuManager").gameObject.SetActive(false);
            },
            (error) => {
                Debug.LogError( error );
            }
        );
    }

    /// <summary>
    /// The body has no yield, so calling InitScene runs it straight through and returns null; it
    /// does not need StartCoroutine.
    /// </summary>
    private IEnumerator InitScene()
    {
        // Resetting to -1 forces UpdateTotalWarUI to choose the active battle button even if the
        // mode matches the current value.
        m_isTotalWar = -1;
        UpdateTotalWarUI();


        UpdateBeginnerUI();

        if ( menuData.isTutorialEnd != 0 ) RightSegmentPlugin.send( "tutorial" );

        // codeporing
        this.isFirstGvG = menuData.is_gvgready == 0;
        // Both flags turn server zero values into true: is_gvgready 0 means a first fleet battle,
        // and isVisit 0 means a first visit.
        this.isVisit = menuData.isVisit == 0;

        // 大艦巨砲背景に変更
        this.imageName = menuData.Img;     
        SetTexBackground();

        // 大艦巨砲背景に変更
        this.imageBgm = menuData.Bgm;      
        SetBgm();

        // ユーザ名を変更
        BaseSingleton<UserDataManager>.Instance.User.Name = menuData.userName;

        //上部ステータス初期化
        menuUserStatus.InitStatus(menuData);

        // 左側ステータス初期化
        menuSideStatus.InitStatus( menuData, this.PlaySE0001 );

        // Turned back on only after both status panels are initialised, which reverses the
        // disabling done in Awake.
        menuUserStatus.transform.parent.parent.GetComponent<UIPanel>().enabled = true;

        //とりあえず描画してみる
        this.m_pUIPanel.enabled = true;

        textureChara.gameObject.SetActive(true);
        // Picks the character to show in this order: LeaderCharId from the page data, then the
        // user's LeaderCharIf, then the first owned character the dictionary yields. If all are
        // zero or empty, the 11001 default stays.
        if (m_pUserDataMng != null && m_pUserDataMng.User != null)
        {

            if (menuData.LeaderCharId != 0)
            {
                this.charaId = menuData.LeaderCharId;      // ペット表示
                DebugUtils.Log("Get Leader charaId = " + this.charaId);
            }
            else if (m_pUserDataMng.User.LeaderCharIf != 0)
            {
                this.charaId = m_pUserDataMng.User.LeaderCharIf;      // ペット表示
                DebugUtils.Log("Get Leader charaId = " + this.charaId);
            }
            else
            {
                // The loop breaks after one entry, so it only takes the first key the dictionary
                // enumerates.
                Dictionary<int, TUserChar> dic = BaseSingleton<UserDataManager>.Instance.UserChars;
                foreach (KeyValuePair<int, TUserChar> item in dic)
                {
                    this.charaId = item.Key;      // ペット表示
                    break;
                }
            }

        }

        if(menuData.is_ltv_first_gvg != 0){
            TFIAPManager.Instance.CPE_FirstGVG();
        }

        if(menuData.is_ltv_comp_sheet != 0){
            TFIAPManager.Instance.CPE_CompSheet();
        }

        // Loads the full-size art for the chosen character at its potential effect level; OnEnable
        // repeats the same call on each return.
        textureChara.LoadTexture(this.charaId, BaseSingleton<UserDataManager>.Instance.GetFullSizeCharPotentialEffectLv(this.charaId));
        this.menuUserStatus.SetPlayerStatus();

        // テンプレート化して使っていたのでリセットしておく
        MenuSceneManager.instance.unReadCnt = this.menuData.UnReadCount;
        // Copies this response's counts into the shared manager, because the manager's values may
        // still hold an earlier page's numbers.
        MenuSceneManager.instance.infoCnt = this.menuData.InfoCount;

        // ガチャ情報アイコンの初期化
        MenuSceneManager.instance.SetInfoCount(button_agencyInfo, this.menuData.CanGachaCount);
        // 艦隊バトル情報アイコンの初期化
        MenuSceneManager.instance.SetInfoEventCnt();
        // 艦隊情報アイコンの初期化
        MenuSceneManager.instance.SetUnReadCnt(button_GuildInfo);

        //バナーリストを非表示に
        bannerList.SetActive(false);
        //バナーのテクスチャと遷移先シーンをリンク
        this.bannerItem = ResourceLoader.Load<GameObject>("Prefabs/MyPage/Button_Banner00", false, false);

        // Banners are built in a separate coroutine, because each server image is downloaded and
        // awaited one at a time.
        StartCoroutine(AddBannerList());

        BaseSingleton<UserDataManager>.Instance.GvgEntryTime = MenuSceneManager.instance.menuData.entryTime;

        DateTime fleetTime = this.menuData.GetEntryTime();
        // DateTime(0) means no entry time was sent: the label shows NotEntry and the timer is
        // disabled. Otherwise remaining seconds are measured against server time, which is local
        // Now minus DiffTime.
        if(fleetTime == new DateTime (0)){
            this.fleetBattleTime.text = this.NotEntry;
            this.m_bNotEntry = true;
        }else{
            // remaining=entry_time - now =30=残り時間
            remainingTime = (float)(fleetTime - (DateTime.Now - this.menuData.DiffTime)).TotalSeconds;
            this.m_bNotEntry = false;
        }


        // 戦闘開始前（エントリー中）
        this.isFleetBattlePreparation = false;

        // From here on Update and OnEnable stop returning early, so the countdown and the AP
        // button effect start working.
        endInit = true;

        // ボタンボタン点滅表示判定
        if(m_pBtnEffectObj == null)m_pBtnEffectObj = this.button_Mission.transform.FindChild( "Button_Eff" ).gameObject;
        // The mission button effect starts hidden; Update shows it once AP reaches the maximum.
        m_pBtnEffectObj.SetActive(false);

        // スタート時のボタン表示設定
        if (this.menuData.FirstFlg) {
            // 初回訪問状態の判定
            if(this.isVisit){

                // スタックを初期化する必要あり
                MyPageSceneManager.sceneStack.Clear();
                // On a first visit the scene and web history stacks are emptied, so MyPage becomes
                // the only page the back navigation can reach.
                WebViewHistory.Instance.history_set_list.Clear();

                Debug.Log( "base.currentScenes.name=" + MyPageSceneManager.MypageSceneNames.ToString() );
                Debug.Log( "base.PageMoveCategory="   + MyPageSceneManager.MypageSceneNames.ToString() );

                MyPageSceneManager.PushScene (
                    MyPageSceneManager.SCENE_NAMES.MyPage.ToString(),
                    MyPageSceneManager.PAGE_NAMES.MyPage.ToString(),
                    string.Empty
                );

                // 初回訪問イベントの特殊処理
                TutorialStepManager.BreakSavePoint();

                // The first-visit tutorial hides banners, character and scroll bar and shows the
                // tutorial camera; SetIsVisitLogin shows them again later.
                bannerList.SetActive(false);
                textureChara.gameObject.SetActive( false );
                bannerList.transform.parent.FindChild("Scroll Bar").gameObject.SetActive(false);

                mMenuSceneMng.tutorialCamera.SetActive (true);
            }
            // Runs for every FirstFlg response, whether or not this is the first visit; the else
            // branch chooses the login event by isVisit.
            SetLoginBonus();//初回訪問時のみ

        } else {
            SetLoginEvent();
        }

        // キャンペーンウィンドウ
        SetCampaignLoginBonusPopup();
        // The return value is never used as an enumerator; null only satisfies the IEnumerator
        // signature.
        return null;
    }

    /// <summary>
    /// 艦隊決戦
    /// </summary>
    protected void UpdateTotalWarUI()
    {
        // Cheap early exit, because SetFleetBattleButton calls this on every countdown refresh;
        // the buttons are only rebuilt when isTotalWar changes.
        if (m_isTotalWar == BaseSingleton<UserDataManager>.Instance.isTotalWar) return;

        m_isTotalWar = BaseSingleton<UserDataManager>.Instance.isTotalWar;

        // 艦隊決戦してる場合は、艦隊決戦する
        // 無限戦が存在する場合は、無限戦開いてるか確認
        if (BaseSingleton<UserDataManager>.Instance.isTotalWar != 0)
        {
            // A nonzero isTotalWar shows the mugen battle button and hides the fleet button; zero
            // does the reverse. The shown one becomes button_ActiveBattle, which the timer and the
            // tutorial highlights use.
            button_ActiveBattle = this.button_MugenBattle;
            button_FleetBattle.gameObject.SetActive(false);
        }
        else
        {
            button_ActiveBattle = this.button_FleetBattle;
            button_MugenBattle.gameObject.SetActive(false);
        }
        button_ActiveBattle.gameObject.SetActive(true);

        // These child lookups are refreshed whenever the mode changes, so they always point at
        // the children of the button that is active now.
        m_pFleetBattleBtnEffectObj = button_ActiveBattle.transform.FindChild("Effect").gameObject;
        m_pFleetBattleBtnEffectObj.SetActive(false);
        m_pBtnCoverSprite = button_ActiveBattle.transform.FindChild("Button_Cover").GetComponent<UISprite>();

        if( BaseSingleton<UserDataManager>.Instance.isTotalWar != 0 ){
            // Only in mugen mode is the time label taken from the active button; in fleet mode
            // fleetBattleTime keeps the label assigned in the Inspector.
            fleetBattleTime = button_ActiveBattle.transform.FindChild("Label_Time").GetComponent<UILabel>();
        }
    }

    /// <summary>
    /// Sets up beginner hints: the fleet balloon is hidden first, then the balloon text and the
    /// mission and gacha button labels get the sprite names sent in beginnerData. An empty string
    /// leaves that element unchanged.
    /// </summary>
    private void UpdateBeginnerUI()
    {
        // 初期表示では、艦隊決戦
        GameObject FleetAppeal = GameObject.Find( "AppealBalloon_FleetBattle" );
        // Hidden even when beginnerData is null, so the balloon only appears when the server names
        // a sprite for it.
        if( FleetAppeal != null ) FleetAppeal.SetActive( false );

        if( menuData.beginnerData == null ) return;

        //　艦隊決戦(艦隊）
        if( !menuData.beginnerData.Fleet.Equals(string.Empty) && FleetAppeal != null ){
            // The balloon has to be active before its child can be found with GameObject.Find,
            // which skips inactive objects.
            FleetAppeal.SetActive( true );
            GameObject FleetObj = GameObject.Find("AppealBalloon_FleetBattle/Text_Appeal");
            FleetObj.GetComponent<UISprite>().spriteName = menuData.beginnerData.Fleet;

        }
        // 任務表　
        if (!menuData.beginnerData.Mission.Equals(string.Empty)) {
            GameObject missionObj = button_Mission.transform.FindChild("text").gameObject;
            if (missionObj != null) {
                missionObj.GetComponent<UISprite>().spriteName = menuData.beginnerData.Mission;
            }
        }
        // 造船所
        if (!menuData.beginnerData.Gacha.Equals(string.Empty)) {
            GameObject gachaObj = button_agency.transform.FindChild("text").gameObject;
            if (gachaObj != null) {
                gachaObj.GetComponent<UISprite>().spriteName = menuData.beginnerData.Gacha;
            }
        }
    }

    /// <summary>
    ///  アクティブになった時最初に呼ばれる処理
    /// </summary>
    protected override void OnEnable()
    {
        //呼ばれてから実行。Webview画面から戻ったらスタックをリセット。
        base.OnEnable();
        // The first enable happens before Init completes; this guard limits the refresh below to
        // later returns to the page.
        if( !endInit ) return;
        this.textureChara.CharTexture.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmGameObject( "voiceTarget" ).Value = this.gameObject;

        m_swBannerStartDisp = false;

        SetBgm();

        // Forces the battle button to be rebuilt, because isTotalWar may have changed while
        // another scene was open.
        m_isTotalWar = -1;
        UpdateTotalWarUI();

        // Resets the navigation state so that MyPage is the only entry on the stack, and clears
        // the scene stack, web history and back action.
        MyPageSceneManager.sceneStack.Clear();
        MyPageSceneManager.PushScene (
            MyPageSceneManager.SCENE_NAMES.MyPage.ToString(),
            MyPageSceneManager.PAGE_NAMES.MyPage.ToString(),
            string.Empty
        );

        MenuSceneManager.instance.stackScenesStack.Clear();
        WebViewHistory.Instance.history_set_list.Clear();
        MenuSceneManager.instance.backAction = null;

        SetTexBackground();

        GameObject scrollbar = bannerList.transform.parent.FindChild("Scroll Bar").gameObject;
        if(bannerList.transform.childCount < 0){
            scrollbar.SetActive(false);
            bannerList.SetActive(false);
        }else{
            scrollbar.SetActive(true);
            bannerList.SetActive(true);
        }
        textureChara.LoadTexture(this.charaId, BaseSingleton<UserDataManager>.Instance.GetFullSizeCharPotentialEffectLv(this.charaId));

        textureChara.gameObject.SetActive(true);
        textureChara.CharTexture.GetComponent<Animation>().Play();

        // 左側ステータス
        m_pMenuSideStatusObj.SetActive(false);

        // 戦力バトルボタン点滅表示などを止める
        m_pFleetBattleBtnEffectObj.SetActive( false );
        // Resets the scroll position and relays out the table, so banners added or changed while
        // the page was away line up from the top.
        bannerList.GetComponent<UIScrollView>().ResetPosition();
        bannerList.GetComponent<UITable>().Reposition();

        // 左列ステータスを初期化する
        menuSideStatus.SetStart();
        // The side status is deactivated, reset with SetStart, then activated again, so it
        // restarts from its initial state on each return.
        m_pMenuSideStatusObj.SetActive(true);

        // 情報アイコンを更新する
        MenuSceneManager.instance.SetInfoCount(button_agencyInfo, this.menuData.CanGachaCount);
        MenuSceneManager.instance.SetInfoCount(MenuSceneManager.instance.m_pGiftInfoObj, this.menuData.GiftCount);
        MenuSceneManager.instance.SetInfoEventCnt();
        MenuSceneManager.instance.SetUnReadCnt(button_GuildInfo);

        // Refreshes the gift box icon and the caution button from the cached menuData; it makes no
        // new server request.
        SetPageInfomation();
    }

    private void OnDisable()
    {
        // The caution button is hidden whenever the page is disabled; SetPageInfomation decides
        // again on the next enable.
        button_Alert.SetActive(false);
    }

    void Update()
    {
        // Nothing runs until InitScene has set endInit.
        if (!endInit) return;
        // Caches the MenuWindow component once a message window exists, so its MessageCount can be
        // read every frame.
        if ( menu_window != null && m_pMenuWindow == null )
        {
            m_pMenuWindow = menu_window.GetComponent<MenuWindow>();
        }
        // During the first-visit tutorial, when the window reaches its third message, a copy of
        // the next-challenge panel is placed in the window's copy layer and highlighted. Clearing
        // isVisit makes this happen once.
        if ( isVisit && menu_window != null && m_pMenuWindow.MessageCount == 3 )
        {
            if(m_pChallengeSprite == null) m_pChallengeSprite = this.menuSideStatus.nextChallenge.transform.FindChild("Base").GetComponent<UISprite>();
            if (m_pChallengeSprite == null)
            {
                Debug.Log("base(challenge) sprite is null.");
            }
            else
            {
                Vector3 relative = m_pChallengeSprite.gameObject.transform.localPosition;
                // The highlight anchor moves a third of the sprite's size left and up; for a
                // 300×90 sprite that is 100 left and 30 up.
                relative.x -= m_pChallengeSprite.localSize.x / 3f;
                relative.y += m_pChallengeSprite.localSize.y / 3f;

                // A clone is highlighted instead of the real panel, and the real side status is
                // hidden while the copy is shown.
                GameObject windowObj = GameObject.Instantiate(this.menuSideStatus.nextChallenge) as GameObject;
                windowObj.transform.parent = menu_window.copyWindow.transform;
                windowObj.transform.localScale = this.menuSideStatus.nextChallenge.transform.localScale;
                windowObj.transform.position = this.menuSideStatus.nextChallenge.transform.position;

                m_pMenuSideStatusObj.SetActive(false);
                menu_window.copyWindow.SetActive(true);

                mMenuSceneMng.SetButtonWindow(windowObj.gameObject, relative, Vector3.zero, 5);
                isVisit = false;
            }

        }

        // Once AP reaches MaxAP the mission button effect is switched on; the flag is not cleared
        // in this class, so this happens once per instance.
        if (!this.isButtonEff && menuUserStatus.userAp >= this.menuData.MaxAP)
        {
            this.isButtonEff = true;
            if (m_pBtnEffectObj == null) m_pBtnEffectObj = this.button_Mission.transform.FindChild("Button_Eff").gameObject;
            if (m_pBtnEffectObj == null)
            {
                Debug.Log("Button_Eff obj is null.");
            }
            else
            {
                m_pBtnEffectObj.SetActive(this.isButtonEff);
            }
        }

        // The countdown runs every frame but only does real work about every half second, because
        // of its own timer.
        updateFleetBattleButton();
    }

    /// <summary>
    /// 艦隊決戦残り時間更新
    /// remaining=entry_time - now =30=残り時間
    /// </summary>
    void updateFleetBattleButton()
    {
        // Skips all work when no entry time exists, so the label keeps its NotEntry text.
        if(m_bNotEntry == true)return;

        m_fCurBattleTimeUpdateTimer += Time.deltaTime;
        // Limits label updates to the 0.5s period, which keeps the label from flashing while the
        // time switches between phases.
        if(m_fCurBattleTimeUpdateTimer <= m_cfMAX_CUR_BATTLE_TIME) return;

        //当日結果表示中はremainingTime関係なしに表示
        DateTime targetTime,now,entryTime;

        // Server-adjusted current time; the same offset is used in InitScene, so the two
        // calculations agree.
        now = DateTime.Now - menuData.DiffTime;
        entryTime = menuData.GetEntryTime();

        // remaining=entry_time - now =30=残り時間
        remainingTime = (float)(entryTime - now).TotalSeconds;

        // A negative value means the entry time has passed: the battle is running and the count
        // targets the end time. Otherwise it counts down to the entry time.
        if (remainingTime < 0){ // 戦闘時間中
            this.SetFleetBattleButton(true);
            this.isFleetBattlePreparation = true;
            targetTime = menuData.GetEndTime();
        } else {
            this.SetFleetBattleButton(false);
            this.isFleetBattlePreparation = false;
            targetTime = menuData.GetEntryTime();
        }
        // Remaining seconds until the chosen target; Abs makes the value positive even after the
        // target has passed.
        remainingTime = Mathf.Abs((float)(targetTime - now).TotalSeconds);
        if(remainingTime < 0) remainingTime = 0;

        // 標準時間単位で出力するもの
        float rt = remainingTime;
        // For rt = 3725: second = 5, minute = 62, hours = 1, minute = 2.
        int second = (int)(rt % 60);
        int minute = (int)(rt / 60f);
        int hours = minute / 60;
        minute = minute % 60;

        // With the example values, during battle the label reads 00:02:05 with the hour field
        // fixed to 00. Before battle, with rt >= 60, it reads 01:02. Below 60 seconds, rt 42.3
        // gives 43秒.
        if (this.isFleetBattlePreparation) {    // 開催中
            this.fleetBattleTime.text = string.Format("00:{0:D2}:{1:D2}", minute, second);
        } else if(rt >= 60) {
            this.fleetBattleTime.text = string.Format("{0:D2}:{1:D2}", hours, minute);

        }else{
            this.fleetBattleTime.text = string.Format("{0:D2}秒", second + 1);
        }
        m_fCurBattleTimeUpdateTimer = 0f;
    }

    /// <summary>
    /// 艦隊決戦ボタンの表示設定
    /// </summary>
    void SetFleetBattleButton(bool inBattleTime)
    {
        // Called first so button_ActiveBattle, the cover sprite and the effect object belong to
        // the current mode before they are changed.
        UpdateTotalWarUI();

        // The running state uses a yellow tint, the ON cover sprite for the current mode and the
        // pulse effect; the waiting state uses a violet tint, the OFF sprite and no effect.
        if (inBattleTime) {
            // 開催中
            this.button_ActiveBattle.hover = new Color(0.9843f, 1f, 0f);
            this.button_ActiveBattle.pressed = new Color(0.9843f, 1f, 0f);

            if( BaseSingleton<UserDataManager>.Instance.isTotalWar != 0 )
                m_pBtnCoverSprite.spriteName = "Button_MugenBattle_ON";
            else
                m_pBtnCoverSprite.spriteName = "but_fleet_battle_on";

            //　開催中
            m_pFleetBattleBtnEffectObj.SetActive(true);

        } else {
            // 開催前
            this.button_ActiveBattle.hover = new Color(0.956f, 0.827f, 1f);
            this.button_ActiveBattle.pressed = new Color(0.956f, 0.827f, 1f);
            if( BaseSingleton<UserDataManager>.Instance.isTotalWar != 0 )
                m_pBtnCoverSprite.spriteName = "Button_MugenBattle_OFF";
            else
                m_pBtnCoverSprite.spriteName = "but_fleet_battle_off";

            m_pFleetBattleBtnEffectObj.SetActive(false);
        }
    }

    /// <summary>
    /// ボタンが押下された時の処理
    /// </summary>
    /// <param name="sender">Object.</param>
    public void OnClick(GameObject sender)
    {
        // tween.targetを参照したいため
        if (MenuSceneManager.instance.m_pGiftSprite == null)
            MenuSceneManager.instance.m_pGiftSprite = menuGiftButton.transform.FindChild("Background").GetComponent<UISprite>();

        // Except for the armory and guild buttons, the current level and page category are pushed
        // onto the MyPage scene stack before leaving.
        if (sender.name != "Button_Armory"
            && sender.name != "Button_Guild"
            && baseSceneManager != null) {

            MyPageSceneManager.PushSceneCheck (
                TFSceneManager.loadedLevelName,
                baseSceneManager.PageMoveCategory,
                string.Empty
            );
        }

        string BaseURL = string.Empty;
        GameWork gameWork = GameWork.Instance;

        // Chooses the destination by the sender GameObject's name, so renaming a button in the
        // scene sends it to the default branch, which only logs.
        switch (sender.name) {
        case "Button_Agency":
            // ガチャへ遷移
            PlaySE0001();
            MyPageSceneManager.ChangeSceneToGachaTop();
            break;
        case "Button_Armory":
            // 本日の戦略（武器）へ遷移
            PlaySE0001();
            mMenuSceneMng.PageMoveCategory = "PreparationTop";
            mMenuSceneMng.ChangeScenes( "PreparationTop" );
            break;
        case "Button_FleetBattle":
        case "Button_MugenBattle":
            // 艦隊決戦 or 無限戦争（mugen battle）へ遷移
            PlaySE0001();
            // Both battle modes open the same gvgready web page in the simple webview; the URL is
            // also stored in GameWork for that scene to read.
            BaseURL = EnvironmentConfig.BaseURL + "/gvgready";

            gameWork.simple_webview_url = BaseURL;
            MyPageSceneManager.ChangeSceneAsync(
                    TFSceneManager.SIMPLE_WEBVIEW,
                    BaseURL,
                    string.Empty, null
                );
            break;
        case "Button_Guild":
            // 艦隊へ遷移
            PlaySE0001();
            baseSceneManager.ChangeScenes ( MyPageSceneManager.PAGE_NAMES.Fleet.ToString() );
            break;
        case "Button_Mission":
            // 任務表へ遷移
            PlaySE0001();

            MyPageSceneManager.ChangeSceneToMissionList();
            break;
        case "Button_FlashBack":
            // フラッシュバックへ遷移
            PlaySE0001();
            MyPageSceneManager.ChangeSceneAsync(
                MyPageSceneManager.SCENE_NAMES.FlashBackStory.ToString(),
                MyPageSceneManager.PAGE_NAMES.FlashBackStory.ToString(),
                string.Empty, null
            );
            break;

        default:
            DebugUtils.Log( "unregistered event on button." );
            break;
        }
    }

    /// <summary>
    /// ボタンが押下された時の処理
    /// </summary>
    /// <param name="sender">Object.</param>
    public void OnClickCaution(GameObject sender)
    {
        // Only the Button_Alert sender acts; it opens the caution page in the simple webview.
        if(sender.name == "Button_Alert") {
            // 注意マークのonclick処理
            PlaySE0001();
            string BaseURL = EnvironmentConfig.BaseURL + "/mypage/caution";

            GameWork.Instance.simple_webview_url = BaseURL;
            MyPageSceneManager.ChangeSceneAsync(
                TFSceneManager.SIMPLE_WEBVIEW,
                BaseURL,
                string.Empty, null
            );
        }
    }

    /// <summary>
    /// Builds the banner list: first one item per usable server banner, then one per default
    /// banner. After that it lays out the table, sets the list's visibility and hides the loading
    /// overlay that Init showed.
    /// </summary>
    private IEnumerator AddBannerList()
    {
        int sCnt = menuData.bannerList.Count;//サーバから送られたバナーの数
        MainMenuModel.BannerData bData = null;
        Texture2D tex2d = null;

        //サーバが送ったデータからバナーを表示
        for (int i = 0; i < sCnt; i++) {
            bData = menuData.bannerList[i];
            if(bData != null){
                // Server image paths are relative and are joined to ImageHostURL; the same string
                // is the cache key read after the download.
                string pathname = EnvironmentConfig.ImageHostURL + "/" + bData.image_path;

                //ImagePoolと同じ処理......うーん
                yield return StartCoroutine( BaseSingleton<FullSizeImagePoolLoader>.Instance.LoadImageBanner( pathname ) );
                // The download coroutine above has finished when this line runs, so the texture is
                // read from the loader's cache under the same key.
                tex2d = BaseSingleton<FullSizeImagePoolLoader>.Instance.bannerImageTextureCache[ pathname ];

                //サーバから来る内容のURLが有効値ならタグをくっつける０５
                if(bData.image_path != null && bData.url != null && tex2d != null ){
                    // A banner is added only when it has both a path and a link and its texture
                    // loaded; otherwise it is skipped.
                    GameObject item = GameObject.Instantiate(bannerItem) as GameObject;
                    //Unity側がロードしたリソースのサイズ情報を取得する（TBI）
                    UITexture texture = item.transform.GetComponentInChildren<UITexture>();
                    texture.mainTexture = tex2d;
                    texture.MakePixelPerfect();
                    Vector2 setSize = new Vector2(tex2d.width,tex2d.height);
                    texture.SetDimensions((int)setSize.x, (int)setSize.y);
                    //サーバから読み込まれているのでずらしている
                    item.transform.parent = bannerList.transform;//リストの子供につける
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = bannerItem.transform.localPosition;//0にしたいので親の
                    // The click collider is sized to the texture's pixel size, so a 640×120 image
                    // gets a 640×120 collider.
                    item.GetComponent<BoxCollider>().size = setSize; //リソースからサイズをはかって書くのと一緒

                    MenuBannerItemButtonMessage message = item.AddComponent<MenuBannerItemButtonMessage>();
                    message.scene_link = bData.url;
                    message.texture_name = bData.image_path;

                    // Clicks are sent back to this object's OnClickBannerLink, with the link and
                    // the texture name stored on the item.
                    message.target = this.gameObject;
                    message.functionName = "OnClickBannerLink";
                    tex2d = null;

                }

            }
        }



        // デフォルトのバナー
        for( int i = 0; i < defaultBannerName.Length; ++i )
        {

            // Default banners come from local resources named after defaultBannerName and link to
            // the matching defaultBannerUrl entry.
            Texture2D setTexture = ResourceLoader.Load<Texture2D>( "Textures/MyPage/" + defaultBannerName[i], true );
            GameObject item = GameObject.Instantiate(bannerItem) as GameObject;
            //Unity側がロードしたリソースのサイズ情報を取得する（TBI）
            UITexture texture = item.transform.GetComponentInChildren<UITexture>();
            texture.mainTexture = setTexture;
            texture.MakePixelPerfect();
            float texWidth = setTexture.width;
            float texHeight = setTexture.height;
            Vector2 setSize = new Vector2(texWidth,texHeight);
            texture.SetDimensions((int)setSize.x, (int)setSize.y);

            //サーバから読み込まれているのでずらしている
            item.transform.parent = bannerList.transform;//リストの子供につける
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = bannerItem.transform.localPosition;//0にしたいので親の
            item.GetComponent<BoxCollider>().size = setSize; //リソースからサイズをはかって書くのと一緒

            MenuBannerItemButtonMessage message = item.AddComponent<MenuBannerItemButtonMessage>();
            message.scene_link = defaultBannerUrl[i];
            message.texture_name = defaultBannerName[i];

            message.target = this.gameObject;
            message.functionName = "OnClickBannerLink";
            setTexture = null;
        }


        // The list is activated before the scroll reset and table layout, and only afterwards its
        // final visibility is set.
        bannerList.SetActive(true);
        bannerList.GetComponent<UIScrollView>().ResetPosition();
        if(bannerList.GetComponent<UITable>() != null){
            UITable table = bannerList.GetComponent<UITable>();
            table.Reposition();
        }

        // If SetIsVisitLogin ran while the overlay was still up, it asked for the list to be shown
        // here; otherwise the list stays hidden during a first visit.
        if( m_swBannerStartDisp )
        {
            bannerList.SetActive(true);
            m_swBannerStartDisp = false;
        }
        else
        {
            bannerList.SetActive(!isVisit);
        }

        BaseSingleton<Loading>.Instance.SetActive(false);
    }

    /// <summary>
    /// バナークリック時の処理
    /// </summary>
    /// <param name="sender">Object.</param>
    private void OnClickBannerLink(GameObject sender)
    {
        // The click sender is a banner item, which carries its link in
        // MenuBannerItemButtonMessage.
        PlaySE0001();
        MenuBannerItemButtonMessage message = sender.GetComponent<MenuBannerItemButtonMessage>();
        DebugUtils.Log( "nextScene = " + message.scene_link );
        string scene_link = message.scene_link;

        // ガチャトップはフルアドレスで渡されない
        if( scene_link.Equals( "/gacha/" ) ) {
            // The gacha link comes as the bare path /gacha/ and goes to the native gacha top scene
            // instead of a webview.
            MyPageSceneManager.ChangeSceneToGachaTop();

        } else {

            // フルURLでない場合もあるので、URLを調整して渡す
            string gotoURL = scene_link.Contains(EnvironmentConfig.HttpString) ?
                scene_link : EnvironmentConfig.BaseURL + scene_link;


            // A link that contains HttpString is used as it is; any other link gets BaseURL in
            // front, so /event/top becomes BaseURL + /event/top.
            GameWork.Instance.simple_webview_url = gotoURL;
            MyPageSceneManager.ChangeSceneAsync(
                TFSceneManager.SIMPLE_WEBVIEW,
                gotoURL,
                string.Empty, null
            );
        }
    }

    /// <summary>
    /// 立ち絵のボイス再生
    /// </summary>
    private void OnClickCharaSe()
    {
        // Builds the voice path from charaId; for 11001 it is 11001/cv_11001_s.
        this.PlayVoice( charaId + "/cv_" + charaId + "_s"  ,"charaVoice");
    }

	/// <summary>
    /// メニュー窓を生成&起動
    /// </summary>
    /// <param name="mes_list">メッセージデータのリスト</param>
	private void OpenCaptionWindow(List<string> mes_list, char[] charaFace, string[] tipsName, int[] backWindow)
	{
        //menu窓生成
		MenuWindow menu_window = this.gameObject.AddComponent<MenuWindow>();
		// The new component shadows the field by name, so it is stored here for Update and
		// CallbackClose to reach.
		this.menu_window = menu_window;
        
        //起動
		menu_window.OpenTips(
			mes_list.ToArray(),
			new MenuWindow.CallbackButton( CallbackNext ),
			new MenuWindow.CallbackButton( CallbackClose ),
            850f,
            200f,
            charaFace,
            tipsName,
            backWindow
		);
	}

    /// <summary>
    /// チュートリアル メッセージ窓の「NEXT」ボタンクリック時の処理
    /// </summary>
    private void CallbackNext() {
        if( DebugUtils.IsDebug ) Debug.Log("next");
    }

    /// <summary>
    /// メッセージ窓終わった時の処理
    /// </summary>
    private void CallbackClose() {
        // Removes the MenuWindow component, then runs and clears the stored endAction, so each
        // message event's action runs at most once.
        if( DebugUtils.IsDebug ) Debug.Log("close");
        Destroy(this.menu_window);
        this.menu_window = null;
        if(this.endAction != null){
            this.endAction();
            this.endAction = null;
        }
    }

    /// <summary>
    /// Stores the action to run after the window closes, then opens the message window with the
    /// given messages, faces, tip names and optional back windows.
    /// </summary>
    public void SetMessageEvent( Action endAction, string[] messageArray, char[] charaFaceIndex, string[] tipsName, int[] backWindow = null)
    {
        this.endAction = endAction;

        var mes_list = new List<string>();
        foreach(string message in messageArray){
            mes_list.Add( message );
        }
        this.OpenCaptionWindow( mes_list, charaFaceIndex, tipsName, backWindow);
    }

    /// <summary>
    /// メッセージ送り
    /// </summary>
    public void OnClickSkipButton()
    {
        // Closes the open message window; it needs a window opened by SetMessageEvent first.
        this.menu_window.Close();
    }

    /// <summary>
    /// 初回訪問時のログインボーナスBox
    /// </summary>
    private void SetLoginBonus(){

        // 初回訪問画面からの戻る遷移への影響を避ける
        mMenuSceneMng.backAction = null;

        // Builds the login stamp card under the header. Its FSM gets this object as SceneObj at
        // the end.
        GameObject LoginBonusCard = ResourceLoader.Load<GameObject> ("Prefabs/MyPage/Bonus_StampCard");
        var bonusCard = GameObject.Instantiate(LoginBonusCard) as GameObject;
        bonusCard.transform.parent = mMenuSceneMng.header.transform;
        bonusCard.transform.localScale = LoginBonusCard.transform.localScale;
        bonusCard.transform.localPosition = LoginBonusCard.transform.localPosition;

        // ビギナーリスト
        if(menuData.isBeginnerSP != 0)
        {
            // When isBeginnerSP is set, the card face is replaced by the login_card_0 texture.
            Transform Card = bonusCard.transform.FindChild("LogInCard/Card");
            UITexture CardUITexture = Card.GetComponent<UITexture>();
            CardUITexture.mainTexture = ResourceLoader.Load<Texture>("Textures/Login/login_card_0", true);
        }

        GameObject LogInCard = bonusCard.transform.FindChild("LogInCard").gameObject;
        // boxColliderはスライスに対して適応されない
        var loginCollider = LogInCard.transform.FindChild("Black_board").gameObject.AddComponent<BoxCollider>();
        // The collider is added by hand and auto-resized from the sprite; it takes the sprite's
        // size when the card's dimensions change.
        LogInCard.transform.FindChild("Black_board").gameObject.GetComponent<UISprite>().autoResizeBoxCollider = true;

        UIGrid grid = LogInCard.transform.FindChild("Grid").GetComponent<UIGrid>();

        var loginStampPrefab = grid.transform.FindChild("01Stamp").gameObject;
        // Adds LogintDays minus one clones of the template stamp; each clone gets a leading 0 in
        // its name.
        for(int i = 0; i < menuData.LogintDays - 1; i++){
            var loginStamp = GameObject.Instantiate(loginStampPrefab) as GameObject;
            loginStamp.transform.parent = loginStampPrefab.transform.parent;
            loginStamp.transform.localScale = loginStampPrefab.transform.localScale;
            loginStamp.name = "0" + loginStamp.name;
        }

        // With the 1 prefix the template sorts after all clones under alphabetical order; for
        // LogintDays 3 the grid holds 001Stamp, 001Stamp, 101Stamp.
        loginStampPrefab.name = "1" + loginStampPrefab.name;

        grid.sorting = UIGrid.Sorting.Alphabetic;
        grid.Reposition();

        // The template is hidden after the layout, so LogintDays minus one stamps stay visible;
        // for 1 or fewer none are visible.
        loginStampPrefab.SetActive(false);

        bonusCard.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmGameObject("SceneObj").Value = this.gameObject;
    }


    /// <summary>
    /// イベントログインの時演出なし版でボタンを表示
    /// </summary>
    public void SetPageInfomation(){
        // GiftCount is a string: null, empty or "0" show the plain box, and any other value shows
        // the filled box with its badge.
        string gift = menuData.GiftCount;
        // プレゼント、交換獲得している時
        if (gift != null && gift.Length > 0 && !gift.Equals("0"))
        {
            MenuSceneManager.instance.m_pGiftSprite.spriteName = "presentbox2@2x";
            MenuSceneManager.instance.homeButton.normalSprite = "presentbox2@2x";
            MenuSceneManager.instance.homeButton.pressedSprite = "presentbox2_on@2x";
            MenuSceneManager.instance.SetInfoCount(MenuSceneManager.instance.m_pGiftInfoObj, gift);

        }
        else
        {
            MenuSceneManager.instance.m_pGiftSprite.spriteName = "presentbox@2x";
            MenuSceneManager.instance.homeButton.normalSprite = "presentbox@2x";
            MenuSceneManager.instance.homeButton.pressedSprite = "presentbox_on@2x";
        }

        // お知らせ実装
        if (menuData.c_message_id != 0 && !menuData.delete_flag)
        {
            // The caution notice runs inside [c_from_date, c_to_date): it has started when from is
            // at or before menuData.Now and has not ended while to is still after it.
            bool isStarted = DateTime.Compare(menuData.c_from_date, menuData.Now) <= 0;    // 開始日時が現在日時以下
            bool isNotEnded = DateTime.Compare(menuData.c_to_date, menuData.Now) > 0;       // 終了日時が現在日時を超過

            bool showFlg;
            // A default DateTime on either bound leaves that side open; for example default from
            // and to tomorrow shows the button.
            showFlg = (UserDataManager.IsDefaultDateTime(menuData.c_from_date) || isStarted) &&
                      (UserDataManager.IsDefaultDateTime(menuData.c_to_date) || isNotEnded);

            button_Alert.SetActive(showFlg);
        }
    }

    /// <summary>
    /// ログインボーナスからログインイベントへのつなぎ
    /// </summary>
    private void SetLoginEvent(){
        // Chooses the first-visit flow or the normal flow from the isVisit flag set in InitScene.
        if(isVisit){
            SetIsVisitLogin();
        }
        else{
            SetNormalLogin();
        }
    }

    /// <summary>
    /// 初回訪問witハイスピードログインナンバーゼロ
    /// </summary>
    public void SetIsVisitLogin(){
        // もう遷移していいよ
        this.gameObject.GetComponent<PlayMakerFSM>().enabled = false;

        // 初回訪問画面からの戻る遷移への影響を避ける
        mMenuSceneMng.backAction = null;

        // 立ち絵をもどす
        textureChara.gameObject.SetActive(true);

        //ページ表示として演出なしで情報を表示
        SetPageInfomation();

        // バナーを戻す
        bannerList.transform.parent.FindChild("Scroll Bar").gameObject.SetActive(true);

        //バナーを再生成 初回訪問でないと表示しなくたりしょうがないかも
            if( BaseSingleton<Loading>.Instance.container.activeSelf )
            {
                // If the loading overlay is still up, AddBannerList has not finished, so the flag
                // asks it to show the list when it does; otherwise the list is shown now if the
                // banner prefab has loaded.
                m_swBannerStartDisp = true;
            }
            else if(bannerItem != null)
            {
                bannerList.SetActive(true);
            }

        // The page FSM on this object stays disabled until the message window closes and the promo
        // gifts are handled; then it is enabled again and the back action restored.
        SetMessageEvent( () => {

            var baseSprite = button_ActiveBattle.transform.FindChild("Base").GetComponent<UISprite>();
            Vector3 pos = button_ActiveBattle.gameObject.transform.localPosition;
            pos.x -= baseSprite.localSize.x / 3;

            mMenuSceneMng.SetButtonWindow(button_ActiveBattle.gameObject, pos, Vector3.zero, 5);

            //メニューを引いて、ある程度したら情報表示する
            menuSideStatus.gameObject.SetActive(true);
            // Promo gifts go through the popup, and the FSM is only enabled again from the popup's
            // completion callback.
            if( menuData.PromoDataList != null && menuData.PromoDataList.Count > 0 )
            {
                if ( mypage_popup == null)
                    mypage_popup = MenuSceneManager.instance.header.transform.FindChild(
                        "Top/MainPanel"
                    ).FindChild("Mypage_popup").GetComponent<MenuGiftData>();

                mypage_popup.SetGiftDataList(
                    menuData.PromoDataList,
                    () => {
                        // フレグ操作でプレゼント終わり後にLogin_Eventを続き表示
                        this.gameObject.GetComponent<PlayMakerFSM>().enabled = true;
                        mMenuSceneMng.SetBackAction();
                    }
                );

            }
            else
            {
                mMenuSceneMng.SetBackAction();

                // フレグ操作でプレゼント終わり後にLogin_Eventを続き表示
                this.gameObject.GetComponent<PlayMakerFSM>().enabled = true;
            }
        },
            MenuString.Menu_FirstChallenge,
            MenuString.Menu_FirstChallengeFace,
            MenuString.Menu_FirstChallengeTipsname,
            MenuString.Menu_FirstChallengeBackWindow
        );

}

/// <summary>
/// 艦隊決戦初回の通常LOGIN_EVENT
/// </summary>
private void SetNormalLogin(){
        //ページ表示として演出なしで情報を表示
        SetPageInfomation();

        // Only on a first fleet battle, the active battle button is highlighted, offset left by a
        // third of its base sprite's width.
        if (isFirstGvG) {

            var baseSprite = button_ActiveBattle.transform.FindChild("Base").GetComponent<UISprite>();
            Vector3 pos = button_ActiveBattle.gameObject.transform.localPosition;
            pos.x -= baseSprite.localSize.x / 3;

            mMenuSceneMng.SetButtonWindow(button_ActiveBattle.gameObject, pos, Vector3.zero, 11);
        }

        // 通常のログインイベント後でもプレゼントは表示させる
        if( menuData.PromoDataList != null && menuData.PromoDataList.Count > 0 ) {
            // The popup is looked up only when mypage_popup is still null, so an assigned or
            // earlier-found instance is reused.
            if ( mypage_popup == null)
                mypage_popup = MenuSceneManager.instance.header.transform.FindChild(
                    "Top/MainPanel"
                ).FindChild("MenuGiftWindow").GetComponent<MenuGiftData>();

            mypage_popup.SetGiftDataList( menuData.PromoDataList, null );
        }
    }

    /// <summary>
    /// キャンペーンポップアップ
    /// guestに入ると表示しない
    /// campaignDescriptionTextに値を入れると表示
    /// </summary>
    private void SetCampaignLoginBonusPopup(){

        // Without campaign data no popup is created at all.
        if (menuData.CampaignLoginBonusData == null) return;

        // ガイド情報作る
        this.campaignPopup = GameObject.Instantiate(Resources.Load("Prefabs/MyPage/Popup_BeginnersBonus")) as GameObject;

        if (this.campaignPopup == null)
        {
            return;
        }

        // The popup is created inactive; it is placed and filled here, and
        // CampaignLoginBonusWindow gets the data.
        campaignPopup.SetActive (false);

        // ヘッダ最上層のウィンドーに格納
        // Mypage表示を0、*メニューの原画（ポップアップを）を1にすると出力するけど表示してくれない
        //又は立ち絵(mode=3)にすると表示してくれる
        Transform MypageParent = MenuSceneManager.instance.
            header.transform.FindChild("Top/MainPanel").FindChild("Mypage_popup");
        this.campaignPopup.transform.SetParent(MypageParent);
        GameObject Single_Button = this.campaignPopup.transform.FindChild("Popup").transform.FindChild("Button_Single").gameObject;
        GameObject Double_Button = this.campaignPopup.transform.FindChild("Popup").transform.FindChild("Button_Double").gameObject;

        // A campaign without a URL shows the single-button layout; with a URL, the two-button
        // layout.
        if(String.IsNullOrEmpty(menuData.CampaignLoginBonusData.URL)){
            Single_Button.SetActive( true );
            Double_Button.SetActive( false );
        }else{
            Single_Button.SetActive( false );
            Double_Button.SetActive( true );
        }

        this.campaign_loginbonus_window = this.campaignPopup.GetComponent<CampaignLoginBonusWindow> ();
        this.campaign_loginbonus_window.SetWindowData (menuData.CampaignLoginBonusData);
    }

    private void OnDestroy()
    {
        // ロード画面でエラーが出るので、初期表示Textureでないなら、初期表示のResouceを解放してから、参照を解放する
        int defaultBannerSrc_cnt = 0;
        // Walks the banner items and frees their textures; textures named after default banners
        // are unloaded from Resources, then every item's texture reference is cleared.
        foreach( Transform T in bannerList.transform)
        {

            UITexture mBackground;
            mBackground = T.FindChild("Background").GetComponent<UITexture>();


            if( mBackground != null )
            {
                // The counter advances only after a match and stops at the last index, so with the
                // single default name it stays 0.
                if( mBackground.mainTexture.name == defaultBannerName[defaultBannerSrc_cnt] )
                {
                    Resources.UnloadAsset( mBackground.mainTexture );

                    if( ( defaultBannerSrc_cnt + 1 ) < defaultBannerName.Length ) {
                        defaultBannerSrc_cnt++;
                    }
                }

                mBackground.mainTexture = null;
            }
        }

        m_pBtnCoverSprite = null;
        m_pChallengeSprite = null;

        this.baseSceneManager = null;

        // Lets Unity free assets no longer referenced now that the banner textures and cached
        // sprites are released.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Switches to the default MyPage background first, then puts the server-named bundle texture
    /// over it when imageName is set.
    /// </summary>
    private void SetTexBackground()
    {
        // 背景画像はデフォルトを入れておく
        MenuSceneManager.instance.bg_switcher.SwitchBg("MyPage");

        // ここでやめちゃうのがを
        if (string.IsNullOrEmpty(imageName)) {
            DebugUtils.LogWarning("Warning: MenuSceneViewController. imageName is null or empty.");
            return;
        }   

        // Loaded from the asset bundle by the name in menuData.Img; if it is not found an error is
        // logged.
        Texture2D Wallpaper_Texture = ResourceLoader.Load <Texture2D> ("Textures/bg/" + imageName, ResourceLoader.LoadType.Bundle);
        if (Wallpaper_Texture == null)
        {
            DebugUtils.LogError("Error: MenuSceneViewController. " + imageName + " is not found.");
        }
        MenuSceneManager.instance.bg_switcher.bg_texture.mainTexture = Wallpaper_Texture;
    }

    private void SetBgm()
    {
        // Plays the server BGM when one was sent; otherwise bgm_1001 is played only when the
        // inherited DefaultBGM is null.
        if (!string.IsNullOrEmpty(imageBgm))
        {
            PlayBGM(imageBgm);
        }
        else if (DefaultBGM == null)
        {
            PlayBGM("bgm_1001");
        }
    }
}
