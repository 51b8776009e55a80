/*
 * Drives the mission result screen. After it is enabled, it requests the result for four page
 * arguments, fills the score, currency, user and ship panels, and runs one chain of animations:
 * score, gold, CP, the user experience gauge, the ship experience gauge, and then the level-up and
 * first-clear popups. Each step starts the next, either from a tween completion callback or from
 * the last call of a coroutine, while lv_state records which popup is open so Update can turn each
 * tap into closing it, skipping animation or leaving for the item result page. A second path,
 * driven by the PlayMakerFSM through "GO_NEXT" events, fills the same widgets from result_model
 * after Init deserializes JSON. When the LevelUp effect prefab loads, one combined popup replaces
 * the separate user and ship level-up popups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @brief 戦闘終了画面のビューコントローラ
 * 
 */
public class MissionResultViewController : BaseViewController
{
	/// <summary>
	/// Stages of the popup sequence that runs after the gauges finish. For each popup, one value
	/// means it is open and waiting for a tap, and the matching _END value means that stage is
	/// done. CheckLvUpAnimation moves forward through them, and Update reads them to route taps.
	/// </summary>
	const int OFFSET_STATE = 0;
	const int USER_LVUP_STATE = 1;
    const int USER_LVUP_STATE_END = 2;
    const int SHIP_LVUP_STATE = 3;
	const int SHIP_LVUP_STATE_END = 4;
	const int FIRST_REWARD_STATE = 5;
    const int FIRST_REWARD_STATE_END = 6;
    const int EFFECT_END_STATE = 7;
    /// <summary>
    /// Stays at OFFSET_STATE during the whole count-up chain, so taps in that phase reach
    /// SkipLvUpAnim. OnEnable and EffectEnd set it back to OFFSET_STATE.
    /// </summary>
    int lv_state = OFFSET_STATE;
	/// <summary>
	/// Gate for the sound loops: LoopActionUntilNextState keeps repeating while this is below
	/// SE_END_STATE. The gauge steps set it to SE_START_STATE when they begin and to SE_END_STATE
	/// when their coroutine finishes, and OnEnable puts it back to 0.
	/// </summary>
	int se_state = 0;
    const int SE_OFFSET_STATE = 0;
    const int SE_START_STATE = 1;
    const int SE_END_STATE = 2;
	/// <summary>
	/// Filled from the current scene's page arguments 0 to 3 in WaitReadyMapAction and passed to
	/// GetMissionResult in this order.
	/// </summary>
	private string play_id;
	private string space_id;
	private string mission_id;
	private string stage_id;

	/// <summary>
	/// Receives "GO_NEXT", "OpenUserLvUp" and "OpenShipLvUp" from the result_model path; the
	/// API-driven path sends it no events.
	/// </summary>
	public PlayMakerFSM fsm;
    public UILabel titlename;
    public Animation window_ResultOpen_anim;

    //game info
    public UILabel area_name_lbl;
    public UILabel score_lbl;
    public UILabel gold_total_lbl;
    public UILabel gold_drop_lbl;
    public UILabel cp_total_lbl;
    public UILabel cp_drop_lbl;

    //user info
    public UITexture leader_chara_img;
    public UILabel user_name_lbl;
    public UILabel user_lv_lbl;
    public UILabel user_gained_exp_lbl;
    public UILabel user_exp_bar_lbl;
    public UISprite user_exp_bar_sp;


    //ship info
    public UITexture ship_img;
    public UILabel ship_name_lbl;
    public UILabel ship_lv_lbl;
    public UILabel ship_gained_exp_lbl;
	public UILabel ship_current_exp_lbl; //添付変更
    public UILabel ship_exp_bar_lbl;
    public UISprite ship_exp_bar_sp;

	//TopMenu
	public GameObject TopObj;
	public GameObject iconobj;
    public GameObject titleobj;
    public GameObject MessageBaseobj;

    //Objs
    public GameObject TitleBaseobj;
    public GameObject ButtonBack;
    public GameObject menu_button;


    //Popupinfo
    public GameObject UserLvUp_inPopUp;
    public GameObject ShipLvUp_inPopUp;
    public GameObject FirstReward_inPopUp;
    public GameObject PopUpObj;
    public Animation user_lv_up_anim;
    public Animation ship_lv_up_anim;
    public UserLvUpPopupUI user_lv_up_popupui;
    public ShipLvUpPopupUI ship_lv_up_popupui;

    public BaseSceneManager basesceneManager;

    /// <summary>
    /// Backing model for the FSM-driven path. Init fills it from deserialized JSON, and the On*Anim
    /// handlers, SetResultJsonDataOnUI, SetPopupData and the *LvUpEff gauge methods read it.
    /// </summary>
    protected MissionResultModel result_model;
    public MissionResultModel ResultModel { get { return result_model; } }

    protected Dictionary<string, object> json_data;

    /// <summary>
    /// Set true at the end of Init; LoadingCheck polls it to decide whether to show the loading
    /// indicator.
    /// </summary>
    protected bool is_loaded = false;
    /// <summary>
    /// Seconds each count-up tween lasts. ResultAnimationActionStart sets 0.3 and SkipLvUpAnim
    /// drops it to 0.01. The gauge coroutines yield a frame per point only while this is above
    /// 0.01, so after a skip the remaining points finish within one frame.
    /// </summary>
    private float countup_time = 10.0f;

	public TextAsset testMissionResultData = null;
	/// <summary>
	/// Parsed API response, created in the success handler of WaitReadyMapAction. The tap-driven
	/// path reads it from setMissionResult through to the scene change in Update, which hands this
	/// object to the next page.
	/// </summary>
	public NewMissionResultModel displayMissionResultData = null;

    public GameObject limitMissionObj;

    /// <summary>
    /// BGM名
    /// </summary>
    protected override string DefaultBGM
    {
        get
        {
            return "bgm_3003";
        }
    }

    #region ネオ進化対応
    /// <summary> ネオ進化次元用ポップアップ </summary>
    private NeoLvUpPopupUI neo_lv_up_popupui = null;
    /// <summary>
    /// Instance of the LevelUp effect prefab made by LoadNeoLvUpPopup. In every popup method,
    /// whether neo_lv_up_popupui is non-null decides between this combined popup and
    /// UserLvUp_inPopUp / ShipLvUp_inPopUp.
    /// </summary>
    private GameObject NeoLvUp_inPopUp = null;
    /// <summary>ネオ進化次元用ポップアップを表示したか</summary>
    private bool neo_lvup_flag = false;
    #endregion ネオ進化対応

    /// <summary>
    /// True while CountUpAnimeExp or CountUpAnimeShipExp is running. Clearing the user flag from
    /// SkipLvUpAnim makes CountUpAnimeExp stop and jump to the final values. The ship flag is set
    /// and cleared only inside CountUpAnimeShipExp.
    /// </summary>
    private bool isPlayingUserLvUpGaugeAnim = false;
    private bool isPlayingShipLvUpGaugeAnim = false;

    /// <summary>
    /// Slot 0 holds the main or total label tween of the current step, and slot 1 the delayed drop
    /// label tween. SkipLvUpAnim shortens both, and ResultAnimationActionStart clears them.
    /// </summary>
    private LTDescr[] nowCountUpTween = new LTDescr[ 2 ];

    /// <summary>
    /// Final user gauge values after the mission, computed in setMissionResult and applied by
    /// SetFinalUserLvUpGaugeResult when the user gauge is skipped. lastExpPer holds the ratio
    /// divided by 100, which SetFinalUserLvUpGaugeResult multiplies back: 120 of 400 is stored as
    /// 0.003 and drawn as a fill of 0.3.
    /// </summary>
    public int lastExp = 0;
    public float lastExpPer = 0;
    public int lastNextExp = 0;

    public override void Awake()
    {
    }

    /// <summary>
    /// True when the ship's level before the mission equals its max_lv. setMissionResult,
    /// StartShipLVUpAnime and CountUpAnimeShipExp then show the last completed level span as full
    /// and count no ship experience.
    /// </summary>
    private bool maxLvFlg = false;
    private int tweenCount;

    /// <summary>
    /// Start runs once per component while OnEnable runs on every activation, so the combined popup
    /// is instantiated once and reused for later results.
    /// </summary>
    public virtual void Start()
    {
        maxLvFlg = false;
        LoadNeoLvUpPopup();
    }

    /// <summary>
    /// Disables back navigation, hides the Top header until setMissionResult shows it again, shows
    /// the loading indicator, and resets the tap, sound and popup state before the result request
    /// starts. The coroutine is started by name.
    /// </summary>
    protected override void OnEnable()
    {
        basesceneManager.IsBackEnabled = false;
        //========================Top Camera===================================//
        (GameObject.Find("TopCamera") as GameObject).transform.FindChild("Top").transform.gameObject.SetActive(false);//Top Camera ON
        //========================Top Camera===================================//
        base.OnEnable();
        // Kept hidden until the parsed result reports an event mission.
        limitMissionObj.SetActive(false);
        BaseSingleton<Loading>.Instance.SetActive(true);
        se_state = 0;
        lv_state = OFFSET_STATE;
        neo_lvup_flag = false;
		StartCoroutine ("WaitReadyMapAction");
    }

	/// <summary>
	/// Waits for the API manager singleton before requesting. Any yielded value that is not one of
	/// Unity's special instructions waits one frame, so the loop polls once per frame.
	/// </summary>
	private IEnumerator WaitReadyMapAction() 
	{
		while (BaseSingleton<GameApiManager>.Instance == null)
		{
			yield return 4;
		}

        MissionManager.instance.titleLabel.text = MissionManager.TitleLabel.MISSON_RESULT;
		MissionManager.instance.messageLabel.text = MissionManager.MessageLabel.MISSON_RESULT;

        //ここでAPIを呼んで、MissionResaultを持ってくる
        BaseSingleton<Loading>.Instance.SetActive(true);
        // Reads entries 0 to 3 of the current scene's page arguments as the play, space, mission
        // and stage ids.
        var scene_data = MyPageSceneManager.GetCurrentScene();
		play_id = scene_data.pageArgs[0].ToString();
		space_id = scene_data.pageArgs[1].ToString();
		mission_id = scene_data.pageArgs[2].ToString();
		stage_id = scene_data.pageArgs[3].ToString();

        // The handler runs in this order: build the model, fill the panels and start the animation
        // chain, report a level-up to TFIAPManager when is_ltv_level_up is non-zero, show the
        // event-mission panel if one exists, then fill the popup texts. The popups appear only
        // after the chained tweens and gauges end, so their texts are in place before
        // CheckLvUpAnimation shows them.
        System.Action<object> successHandler = (result) =>
			{
				DebugUtils.Log ("■■■■■■ Mission Result Json =" + ((JsonWrapper)result).Text);
				displayMissionResultData = new NewMissionResultModel(); // データ取得
				displayMissionResultData.SetData(((JsonWrapper)result).Dic);
				setMissionResult ();

                if ( displayMissionResultData.is_ltv_level_up != 0 )
                {
                    TFIAPManager.Instance.CPE_LvUp();
                }

                if (displayMissionResultData.MissionResultDataList.ResultDetailData.EventMission != null)
                {
                    limitMissionObj.SetActive(true);
                    limitMissionObj.GetComponent<LimitMissionPointResultViewContoller>().SetInfo(
                        displayMissionResultData.MissionResultDataList.ResultDetailData);
                }

                setMissionResultPopUp ();
            };
		// The error handler is empty, so on a failed request the loading indicator stays on and no
		// animation starts.
		System.Action<string> errorHandler = (error) =>
			{
            };

        BaseSingleton<GameApiManager>.Instance.GetMissionResult(play_id, space_id, mission_id, stage_id, successHandler, errorHandler);
    }

    void Update()
    {
        // One tap does one thing, chosen by lv_state: close the open user or ship popup, close the
        // first-clear popup when a reward exists, leave for MissionResultItem1 once every stage is
        // done, or skip the current animation in every other state. That last branch includes the
        // count-up phase and the moments while a popup is still opening.
        if (Input.GetMouseButtonDown(0))
        {
            if (lv_state == USER_LVUP_STATE)
            {
                StartCoroutine("UserLvUpPopUpAnimationEnd");

            }
            else if (lv_state == SHIP_LVUP_STATE)
            {
                StartCoroutine("ShipLvUpPopUpAnimationEnd");
            }
            else if (lv_state == FIRST_REWARD_STATE)
            {
                if (displayMissionResultData.MissionResultDataList.ResultDetailData.FirstRewardData.Count > 0)
                    StartCoroutine("FirstRewardPopUpAnimationEnd");
            }
            else if (lv_state == FIRST_REWARD_STATE_END)
            {
                // The next page receives the whole parsed result as its single argument.
                object[] array = {displayMissionResultData};
                MissionManager.instance.ChangeScenes(MyPageSceneManager.PAGE_NAMES.MissionResultItem1.ToString(), array);
            }
            else
                SkipLvUpAnim();
        }
    }

    #region ネオ進化対応
    /// <summary>
    /// Loads the combined level-up popup. If the prefab or its instance is missing, it returns
    /// early and leaves neo_lv_up_popupui null, so the separate popups are used instead.
    /// </summary>
    private void LoadNeoLvUpPopup()
    {
        var resource = ResourceLoader.Load<Object>("Effects/StageEffect/Prefabs/LevelUp");
        if (resource == null)
        {
            return;
        }

        NeoLvUp_inPopUp = Instantiate(resource) as GameObject;
        if (NeoLvUp_inPopUp == null)
        {
            return;
        }

        // SetParent with worldPositionStays true adjusts the local scale to keep the world scale,
        // so the scale is then forced back to 1 to follow PopUpObj's scale.
        NeoLvUp_inPopUp.transform.SetParent(PopUpObj.transform, true);
        NeoLvUp_inPopUp.transform.localScale = new Vector3(1f, 1f, 1f);

        neo_lv_up_popupui = NeoLvUp_inPopUp.GetComponent<NeoLvUpPopupUI>();

        // The root and both sub-popups start hidden; CheckLvUpAnimation and the popup coroutines
        // turn them on when needed.
        NeoLvUp_inPopUp.SetActive(false);
        neo_lv_up_popupui.user_popup.SetActive(false);
        neo_lv_up_popupui.ship_popup.SetActive(false);
    }
    #endregion ネオ進化対応

	/// <summary>
	/// Fills the panels with the before-mission values that the counters start from and stores the
	/// after-mission user gauge for skipping. It adjusts the ship gauge for a ship at max level,
	/// loads the images, plays the leader voice and sets up the header. Last, it hides the loading
	/// indicator and starts the animation chain.
	/// </summary>
	public void setMissionResult()
    {
		DebugUtils.Log ("setMissionResult");

        area_name_lbl.text = displayMissionResultData.MissionResultDataList.ResultDetailData.StageInfoData.name;

        score_lbl.text = displayMissionResultData.MissionResultDataList.ResultDetailData.StageClearData.score.ToString();
        // The currency labels start at zero because StartGoldUpAnime and StartCPUpAnime count them
        // up from 0.
        gold_total_lbl.text = "0";
        gold_drop_lbl.text = "0";
        cp_total_lbl.text = "0";
        cp_drop_lbl.text = "0";
        user_gained_exp_lbl.text =
            displayMissionResultData.MissionResultDataList.ResultDetailData.StageInfoData.exp.ToString();
        ship_gained_exp_lbl.text =
            displayMissionResultData.MissionResultDataList.ResultDetailData.StageInfoData.ship_exp.ToString();
        user_name_lbl.text = displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.name;
        user_lv_lbl.text = "Lv " +
                           displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.lv.ToString();
        // Shows progress within the current level. The span is TotalExp(lv+1) minus TotalExp(lv),
        // and the progress is that span minus nextRestExp. Example: TotalExp 1000 at Lv 5 and 1300
        // at Lv 6 with nextRestExp 120 gives "180/300".
        user_exp_bar_lbl.text =
            (MasterDataManager.Instance.MUserLvList.Get(
                displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.lv + 1).TotalExp -
             MasterDataManager.Instance.MUserLvList.Get(
                 displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.lv).TotalExp -
             displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.nextRestExp).ToString() +
            "/" +
            (MasterDataManager.Instance.MUserLvList.Get(
                displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.lv + 1).TotalExp -
             MasterDataManager.Instance.MUserLvList.Get(
                 displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.lv).TotalExp)
                .ToString();
        // gaugeExp is read as a percentage, so 60 becomes a fill of 0.6.
        user_exp_bar_sp.fillAmount = displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.gaugeExp/100f;
        // Same span arithmetic on the after-mission level: with TotalExp 1300 at Lv 6, 1700 at Lv
        // 7 and exp 1420, lastExp is 120 and lastNextExp is 400.
        int nextLvExp = MasterDataManager.Instance.MUserLvList.Get(displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.lv +1).TotalExp;
        int nowLvExp = MasterDataManager.Instance.MUserLvList.Get(displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.lv).TotalExp;
        lastExp = displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.exp - nowLvExp;
        lastNextExp = nextLvExp - nowLvExp; // カンストしてたら計算おかしくなる
        lastExpPer = (float)lastExp / (float)lastNextExp / 100f;

        // The name comes from the after data, while the level label starts from the before level
        // that CountUpAnimeShipExp counts up from.
        ship_name_lbl.text = displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.name;
        ship_lv_lbl.text = "Lv " +
                           displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.lv.ToString();

        int shipNowLv = displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.lv;
        int shipId = displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.ship_id;

        maxLvFlg = false;

        // At max level the gauge uses the span from max_lv − 1 to max_lv and is drawn full; for
        // max_lv 50 that is the 49→50 span.
        if (displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.lv ==
            displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.max_lv)
        {
            maxLvFlg = true;
            shipNowLv--;
            displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.gaugeExp = 100;
        }

        // Same progress/span formula as the user bar, using this ship's growth table and the level
        // that may have been lowered above.
        ship_exp_bar_lbl.text =
                //根本的な修正ができていればリストの[)もinに変更する必要があります
                        (MasterDataManager.Instance.MShipList.Get(shipId).MGrow.GetTotalExp(shipNowLv + 1) -
                        MasterDataManager.Instance.MShipList.Get(shipId).MGrow.GetTotalExp(shipNowLv) -
                        displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.nextRestExp).ToString() +
            "/" +
            (MasterDataManager.Instance.MShipList.Get(shipId).MGrow.GetTotalExp(shipNowLv + 1) -
             MasterDataManager.Instance.MShipList.Get(shipId).MGrow.GetTotalExp(shipNowLv)).ToString();
        ship_exp_bar_sp.fillAmount =
            displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.gaugeExp / 100;

        //艦の画像を表示
        string resourcepath = AssetBundlePath.GetShipTexturePath(displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.ship_id);
        Texture2D texture = ResourceLoader.Load<Texture2D>(resourcepath);
        ship_img.mainTexture = texture;


        //リーダーキャラクター画像の表示
        if (displayMissionResultData.MissionResultDataList.ResultDetailData.leader_char_id > 0)
        {
            resourcepath = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, displayMissionResultData.MissionResultDataList.ResultDetailData.leader_char_id);
            texture = ResourceLoader.Load<Texture2D>(resourcepath);
            leader_chara_img.mainTexture = texture;
        }
        else
        {
            leader_chara_img.enabled = false;
        }

        //------------------------------------------------------
		//ボイス
		//------------------------------------------------------
		if (displayMissionResultData.MissionResultDataList.ResultDetailData.can_play_voice == true)
		{
			SoundManager.PlayVoice(
				displayMissionResultData.MissionResultDataList.ResultDetailData.leader_char_id,
				SoundManager.VoiceType.Result);
		}

		//---------------------------------------------
		//headerUI
		//---------------------------------------------
		//仕様1）headerエリア表示
		//仕様2）taitleエリア表示
		//仕様3）backボタンは非表示
		//仕様4）miniiconは任務完了にする
		//仕様5）statusボタンは非表示
		//-------------------------------------------//
		//GAME OBJECT
		//仕様1）headerエリア
		GameObject TopCamera;
		// Shows again the Top header that OnEnable hid. The title, back button, icon and menu
		// button are looked up by fixed child paths, overwriting the inspector references in
		// TopObj, titleobj, TitleBaseobj, ButtonBack, iconobj and menu_button.
		TopCamera = GameObject.Find("TopCamera");
        TopObj = TopCamera.transform.FindChild("Top").gameObject;
		TopObj.SetActive(true);
        //仕様2）taitleエリア
		titleobj = TopObj.transform.FindChild("MainPanel/Anchor_TopLeft/Title").gameObject;
		titleobj.SetActive(true);
        //仕様2-1）タイトル文字
        MissionManager missionmanager = MissionManager.instance;
        if (missionmanager != null)
        {
            missionmanager.SetTitle(MissionManager.TitleLabel.MISSON_RESULT);
            missionmanager.SetTitleMessage(MissionManager.MessageLabel.MISSON_RESULT);
		}

        //仕様3）taitle_baseボタン
        TitleBaseobj = titleobj.transform.FindChild("Title_base").gameObject;
        TitleBaseobj.SetActive(true);
        //仕様4）backボタン
        ButtonBack = TitleBaseobj.transform.FindChild ("Button_back").gameObject;
		ButtonBack.SetActive(false);
        //仕様5）miniイメージボタン
        iconobj = TitleBaseobj.transform.FindChild ("icon").gameObject;
		iconobj.SetActive(true);
        //仕様5）status
        menu_button = TopObj.transform.FindChild("MainPanel/Anchor_TopRight/Menu_Button").gameObject;
        menu_button.SetActive(false);

        // Loading ends only after all panels are filled, and the chain starts last so the counters
        // begin from the values set above.
        BaseSingleton<Loading>.Instance.SetActive(false);

        ResultAnimationActionStart ();

	}
    /// <summary>
    /// Fills the level-up and first-clear popup texts. It runs even when nothing levelled up;
    /// CheckLvUpAnimation decides later which popups to show.
    /// </summary>
    void setMissionResultPopUp(){
        // Corrections are stored in tenths of a percent: 125 becomes 12.5 and is shown as "12.5%".
        float BeforehpCollection = displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.hp_correction / 10.0f;
        float AfterhpCollection = displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.hp_correction / 10.0f;
        float BeforeAttackCollection = displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.attack_correction / 10.0f;
        float AfterAttackCollection = displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.attack_correction / 10.0f;

        #region ネオ進化対応
        // The combined popup receives the raw values through its own setters; otherwise the
        // separate popups' labels are built here.
        if (neo_lv_up_popupui != null)
        {
            neo_lv_up_popupui.SetUserData(displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.lv,
                                          displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.lv,
                                          displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.cost,
                                          displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.cost);

            neo_lv_up_popupui.SetEnableApMessage(displayMissionResultData.MissionResultDataList.ResultDetailData.lvUpResult.nowAp);

            neo_lv_up_popupui.SetShipData(displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.name,
                                          displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.lv,
                                          displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.lv,
                                          BeforehpCollection, AfterhpCollection,
                                          BeforeAttackCollection, AfterAttackCollection);
        }
        else
        {
            UserLvUpPopupUI userlvuppobUI = UserLvUp_inPopUp.GetComponent<UserLvUpPopupUI>();
            // "[ffff00]" is an NGUI colour tag, so the new value after the arrow is drawn yellow,
            // e.g. "5→ [ffff00]6".
            userlvuppobUI.lv_lbl.text =
                displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.lv.ToString() +
                "→ [ffff00]" +
                displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.lv.ToString();

            userlvuppobUI.cost_lbl.text =
                displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.cost.ToString() +
                "→ [ffff00]" +
                displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.cost.ToString();

            ShipLvUpPopupUI shiplvuppopupUI = ShipLvUp_inPopUp.GetComponent<ShipLvUpPopupUI>();
            shiplvuppopupUI.ship_name_sentence_lbl.text = "[abdfff]" +
                                                          displayMissionResultData.MissionResultDataList.
                                                              ShipDetailData.BeforeShipData.name +
                                                          "のLvがアップしました";
            shiplvuppopupUI.lv_lbl.text =
                displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.lv.ToString() +
                "→ [ffff00]" +
                displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.lv.ToString();

            shiplvuppopupUI.hp_correction_lbl.text = BeforehpCollection.ToString() + "% → [ffff00]" +
                                                     AfterhpCollection.ToString() + "%";
            shiplvuppopupUI.atk_correction_lbl.text = BeforeAttackCollection.ToString() + "% → [ffff00]" +
                                                      AfterAttackCollection.ToString() + "%";
        }
        #endregion ネオ進化対応

        // Only the first reward entry is shown, even when the list holds several.
        if ( displayMissionResultData.MissionResultDataList.ResultDetailData.FirstRewardData.Count > 0 )
        {
            FirstClearPopupUI firstclearpopupui = FirstReward_inPopUp.GetComponent<FirstClearPopupUI>();
            var data = displayMissionResultData.MissionResultDataList.ResultDetailData.FirstRewardData[0];
            // Falls back to the child named "gained_item_label" when the reference is not
            // assigned.
            if (firstclearpopupui.gained_item_lbl == null)
            {
                DebugUtils.Log("find fained_item_lbl");
                firstclearpopupui.gained_item_lbl =
                    firstclearpopupui.transform.FindChild("gained_item_label").GetComponent<UILabel>();
            }
            firstclearpopupui.gained_item_lbl.text = data.FirstRewardDetail.gained;
            // Category 5, which ItemCategorySelector treats as a character, always shows a count
            // of 1; other categories show the reward's cnt.
            int cnt = 1;
            if (data.category != 5)
            {
                cnt = data.FirstRewardDetail.cnt;
            }
            firstclearpopupui.item_num_sentence_lbl.text = data.FirstRewardDetail.name + " x " + cnt;
            ItemCategorySelector(data.category, data.FirstRewardDetail.id, firstclearpopupui.chara_image_texture);
        }
    }
	
	//==============================================================//
	//ミッション完了画面で進化素材のアイコンが表示されないバグを修正
	//==============================================================//
	public void ItemCategorySelector(int dropDataIdType, int dropDataId, UITexture setTexture)
	{
		// Picks the icon for a reward category. Categories 1 to 5 use fixed resource folders, and
		// the resource categories from StageListModel share the item folder, indexed by the
		// category number itself. Categories with an empty case, and any category not listed,
		// leave the texture and width unchanged. Item-style icons get width 96 and ship and
		// character images get 200, while categories 2 and 4 keep the current width.
		switch (dropDataIdType)
		{
		//アイテム
		case 1:
			setTexture.width = 96;
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/MyPage/Item/" + dropDataId);
			break;
		//バルジパーツ
		case 2:
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/parts/" + dropDataId);
			break;
		//艦船
		case 3:
			//画像の変更
			setTexture.width = 200;
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/ships/" + dropDataId);

			break;
		//艦船 設計図
		case 4:
			// Blueprint images are keyed by the last decimal digit of the id, so 1023 loads the
			// "_3" texture.
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/ships/" + StageListModel.ENUM_ITEMCATEGORY.SHIP_PLAN.ToString() + "_" + dropDataId % 10);
			break;
		//キャラクター
		case 5:
			//画像の変更
			setTexture.width = 200;
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>(AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, dropDataId.ToString()));
			break;
		//建造ドック
		case 6:
			break;
		//燃料
		case (int)StageListModel.ENUM_ITEMCATEGORY.SUPPLY:
			setTexture.width = 96;
			Debug.Log("Textures/MyPage/Item/" + (int)StageListModel.ENUM_ITEMCATEGORY.SUPPLY);
			// The path uses the category number, not dropDataId, so every drop of one resource
			// category shows the same icon.
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/MyPage/Item/" + (int)StageListModel.ENUM_ITEMCATEGORY.SUPPLY);
			break;
			//弾
		case (int)StageListModel.ENUM_ITEMCATEGORY.AMMO:
			setTexture.width = 96;
			Debug.Log("Textures/MyPage/Item/" + (int)StageListModel.ENUM_ITEMCATEGORY.AMMO);
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/MyPage/Item/" + (int)StageListModel.ENUM_ITEMCATEGORY.AMMO);
			break;
			//鋼材
		case (int)StageListModel.ENUM_ITEMCATEGORY.STEEL:
			setTexture.width = 96;
			Debug.Log("Textures/MyPage/Item/" + (int)StageListModel.ENUM_ITEMCATEGORY.STEEL);
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/MyPage/Item/" + (int)StageListModel.ENUM_ITEMCATEGORY.STEEL);
			break;
			//ボーキ
		case (int)StageListModel.ENUM_ITEMCATEGORY.BAUXITE:
			setTexture.width = 96;
			Debug.Log("Textures/MyPage/Item/" + (int)StageListModel.ENUM_ITEMCATEGORY.BAUXITE);
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/MyPage/Item/" + (int)StageListModel.ENUM_ITEMCATEGORY.BAUXITE);
			break;
			//リペアキット
		case (int)StageListModel.ENUM_ITEMCATEGORY.REPAIR_KIT:
			setTexture.width = 96;
			Debug.Log("Textures/MyPage/Item/" + (int)StageListModel.ENUM_ITEMCATEGORY.REPAIR_KIT);
			setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/MyPage/Item/" + (int)StageListModel.ENUM_ITEMCATEGORY.REPAIR_KIT);
			break;
			
			//PT
		case (int)StageListModel.ENUM_ITEMCATEGORY.GOLD:
			break;			
			
			//CP
		case (int)StageListModel.ENUM_ITEMCATEGORY.CP:
			break;
			
		case (int)StageListModel.ENUM_ITEMCATEGORY.CRYPT:
			break;

		case (int)StageListModel.ENUM_ITEMCATEGORY.FURNITURE1:
			break;
		case (int)StageListModel.ENUM_ITEMCATEGORY.FURNITURE2:
			break;
		case (int)StageListModel.ENUM_ITEMCATEGORY.FURNITURE3:
			break;
		case (int)StageListModel.ENUM_ITEMCATEGORY.FURNITURE4:
			break;
		case (int)StageListModel.ENUM_ITEMCATEGORY.EXTENSION_SHIP_DOCK:
			break;
		case (int)StageListModel.ENUM_ITEMCATEGORY.KAITAISHO:
			break;
			
		}
	}

    #region アニメーション、リザルトと数値の表記


    /// <summary>
    /// Runs once per result. Restoring 0.3 here also undoes a 0.01 left by a skip on an earlier
    /// showing, and clearing the slots keeps SkipLvUpAnim from touching finished tweens.
    /// </summary>
    private void ResultAnimationActionStart()
    {
        //ここでリザルト関係の表示を使おうとした場合は安定しない可能性があります
        countup_time = 0.3f;

        nowCountUpTween[0] = null;
        nowCountUpTween[1] = null;

        WindowResultOpenAnime();

    }

    /// <summary>
    /// Starts the score counter in the same frame as the window slide, without waiting for the clip
    /// to end.
    /// </summary>
    private void WindowResultOpenAnime()
    {
        //---------------------------------------------
        //リザルトウィンドウ
        //---------------------------------------------
        //結果のアニメション
        //仕様）ステータスを画面中央へスライド
        window_ResultOpen_anim.Play("Window_Result_Open");
        StartScoreUpAnime();
    }

    /// <summary>
    /// Each step of the chain starts the next from the completion callback of its last tween:
    /// score, gold, CP, user gauge, ship gauge, then EffectEnd.
    /// </summary>
    private void StartScoreUpAnime()
    {
        PlaySEResultCountLoop();
        //ゲージのアニメーション開始

        nowCountUpTween[0] = CountUpOnLabel(score_lbl, 0, displayMissionResultData.MissionResultDataList.ResultDetailData.StageClearData.score, countup_time, 0.0f, () => StartGoldUpAnime());


        //ゲージが上がりきったらnextメソッドを実行
    }

    /// <summary>
    /// The total label counts to base plus drop right away, and the drop label starts one
    /// countup_time later; its completion starts the CP step. A multiplier suffix appears only when
    /// the campaign gold rate is above 1: 1.5 gives "[FFFF00](x1.5)" after both numbers.
    /// </summary>
    private void StartGoldUpAnime()
    {
        PlaySEResultCountLoop();
        //総獲得量の部分

        float goldRate = 1;
        var campaign = displayMissionResultData.MissionResultDataList.ResultDetailData.campaign;
        string goldRateStr = string.Empty;
        if (campaign != null) { goldRate = campaign.gold_rate; }
        if (goldRate > 1)
        {
            goldRateStr = (goldRate == 0) ? string.Empty : "[FFFF00](x" + goldRate.ToString("F1") + ")";
        }

        nowCountUpTween[0] = CountUpOnLabel(gold_total_lbl, 0, displayMissionResultData.MissionResultDataList.ResultDetailData.dropGold + displayMissionResultData.MissionResultDataList.ResultDetailData.baseGold, countup_time, 0f, null, goldRateStr);
        nowCountUpTween[1] = CountUpOnLabel(gold_drop_lbl, 0, displayMissionResultData.MissionResultDataList.ResultDetailData.dropGold, countup_time, countup_time, () => StartCPUpAnime(), goldRateStr);
    }

    private void StartCPUpAnime()
    {
        PlaySEResultCountLoop();
        // A campaign rate of zero or less counts as 1, and the result is then multiplied by the
        // area-wide cpRate. Example: campaign 2 and cpRate 1.5 give 3, shown as "(x3.0)"; with no
        // campaign, only cpRate applies.
        float cpRate = 1;
        var campaign = displayMissionResultData.MissionResultDataList.ResultDetailData.campaign;
        string cpRateStr = string.Empty;
        if (campaign != null)
        {
            cpRate = campaign.cp_rate;
            cpRate = ((cpRate <= 0) ? 1 : cpRate);
        }

        // 地球圏時の全体CP設定値で更に補正がかかります。
        cpRate *= displayMissionResultData.MissionResultDataList.ResultDetailData.cpRate;
        if (cpRate > 1)
        {
            cpRateStr = (cpRate == 0) ? string.Empty : "[FFFF00](x" + cpRate.ToString("F1") + ")";
        }


        nowCountUpTween[0] = CountUpOnLabel(cp_total_lbl, 0, displayMissionResultData.MissionResultDataList.ResultDetailData.dropCp + displayMissionResultData.MissionResultDataList.ResultDetailData.baseCp, countup_time, 0f, null, cpRateStr);
        nowCountUpTween[1] = CountUpOnLabel(cp_drop_lbl, 0, displayMissionResultData.MissionResultDataList.ResultDetailData.dropCp, countup_time, countup_time, () => StartUserLVUpAnime(), cpRateStr);
    }

    /// <summary>
    /// The gained experience label counts to after.exp − before.exp while CountUpAnimeExp moves the
    /// gauge. The gauge coroutine, not the label tween, decides when the ship step starts.
    /// </summary>
    private void StartUserLVUpAnime()
    {
        PlaySEResultCountLoop();
        PlaySEResultGaugeLoop();
        //キャラクター情報バー　名前等の情報更新

        float expRate = 1;
        // From here se_state stays below SE_END_STATE until CountUpAnimeExp finishes, which keeps
        // the sound loops started above playing.
        se_state = SE_START_STATE;
        var campaign = displayMissionResultData.MissionResultDataList.ResultDetailData.campaign;
        string expRateStr = string.Empty;
        if (campaign != null)
        {
            expRate = campaign.exp_rate;
            expRate = ((expRate <= 0) ? 1 : expRate);
        }

        // 地球圏時の全体経験値設定値で更に補正がかかります。
        expRate *= displayMissionResultData.MissionResultDataList.ResultDetailData.expRate;
        if (expRate > 1)
        {
            expRateStr = (expRate == 0) ? string.Empty : "[FFFF00](x" + expRate.ToString("F1") + ")";
        }

        nowCountUpTween[0] = CountUpOnLabel(user_gained_exp_lbl, 0,
            displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.exp -
            displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.exp, countup_time, 0,
            null, expRateStr);

        StartCoroutine(CountUpAnimeExp(() => StartShipLVUpAnime()));
    }

    /// <summary>
    /// Moves the user gauge one experience point per frame and rolls over to the next level when
    /// the bar fills. Example: span 300, start 180, gain 150. After 120 frames the bar reaches 300,
    /// resets to 0, the level label goes up by one and the next span, say 400, is loaded; the last
    /// 30 points end at "30/400". A skip clears isPlayingUserLvUpGaugeAnim, which breaks out and
    /// shows the stored final values instead.
    /// </summary>
    private IEnumerator CountUpAnimeExp(System.Action moveState)
    {
        //数値を使うメソッド
        int nowlv = displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.lv;
        int GetExp = displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.exp - displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.exp;
        int restExp = displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.nextRestExp;
        int maxValue = MasterDataManager.Instance.MUserLvList.Get(nowlv + 1).TotalExp - MasterDataManager.Instance.MUserLvList.Get(nowlv).TotalExp;
        int nowValue = MasterDataManager.Instance.MUserLvList.Get(nowlv + 1).TotalExp - MasterDataManager.Instance.MUserLvList.Get(nowlv).TotalExp - restExp;

        user_exp_bar_lbl.text = nowValue.ToString() + "/" + maxValue.ToString();
        user_exp_bar_sp.fillAmount = (float)nowValue / (float)maxValue;

        //増えていく数値
        int appValue = 1;
        isPlayingUserLvUpGaugeAnim = true;

        //経験値の上昇がなくなるまで
        while (GetExp > 0)
        {
            if (!isPlayingUserLvUpGaugeAnim)
            {
                SetFinalUserLvUpGaugeResult();
                break;
            }
            //今取得経験値より引いて
            restExp -= appValue;
            //今の値を表示用に更新
            nowValue += appValue;

            GetExp -= appValue;
            //経験値アニメーション一周分
            if (countup_time > 0.01f)
            {
                yield return 0;
            }
            //最大値まで増えていったら、次のレベルに到達
            if (nowValue >= maxValue)
            {
                // With one point per step nowValue meets maxValue exactly, so resetting to 0
                // starts the new level empty.
                nowValue = 0;
                nowlv++;
                //経験値計算
                maxValue =
                    MasterDataManager.Instance.MUserLvList.Get(nowlv + 1).TotalExp - MasterDataManager.Instance.MUserLvList.Get(nowlv).TotalExp;
                restExp = maxValue;
                user_lv_lbl.text = "Lv " + nowlv.ToString();


            }
            //表示の変更
            user_exp_bar_lbl.text = nowValue.ToString() + "/" + maxValue.ToString();
            user_exp_bar_sp.fillAmount = (float)nowValue / (float)maxValue;
        }

        // The bar keeps whatever the loop or the skip branch last drew; moveState then starts the
        // ship step.
        isPlayingUserLvUpGaugeAnim = false;
        se_state = SE_END_STATE;
        moveState.Invoke();
    }

    /// <summary>
    /// At max level the gained ship experience is forced to 0, so the gauge loop does not run. A
    /// negative nextRestExp is folded back into exp: exp 5200 with nextRestExp −30 becomes 5170 and
    /// 0, so the counted gain stops at the level boundary.
    /// </summary>
    private void StartShipLVUpAnime()
    {
        if (maxLvFlg)
        {
            displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.exp =
                displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.exp;
        }
        else if (displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.nextRestExp < 0)
        {
            //本来APIレベルで行うことではないので、緊急対応
            displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.exp +=
                displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.nextRestExp;
            displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.nextRestExp = 0;
        }
        PlaySEResultCountLoop();
        PlaySEResultGaugeLoop();
        se_state = SE_START_STATE;
        nowCountUpTween[0] = CountUpOnLabel(ship_gained_exp_lbl, 0,
            displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.exp -
            displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.exp, countup_time, 0.0f, null,
            string.Empty);

        // The end of the ship gauge calls EffectEnd, which begins the popup sequence.
        StartCoroutine(CountUpAnimeShipExp(() => EffectEnd()));
    }

    /// <summary>
    /// Same per-frame gauge as the user version, for the ship. At max level the span runs from
    /// max_lv − 1 to max_lv and a full bar does not raise the level. After a level-up the next span
    /// comes from GetNextMaxExp, not from the TotalExp difference used for the starting span.
    /// </summary>
    private IEnumerator CountUpAnimeShipExp(System.Action MoveState)
    {
        //数値を使うメソッド
        int nowlv = displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.lv;
        int GetExp = displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.exp -
                     displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.exp;
        int shipId = displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.ship_id;
        int restExp = displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.nextRestExp;
        int nextValue;

        if (maxLvFlg)
        {
            nextValue = nowlv;
            nowlv--;
        }
        else
        {
            nextValue = nowlv + 1;
        }

        //仕様変更があるか調査　次に必要なEXP
        int maxValue = MasterDataManager.Instance.MShipList.Get(shipId).MGrow.GetTotalExp(nextValue) - MasterDataManager.Instance.MShipList.Get(shipId).MGrow.GetTotalExp(nowlv);
        int nowValue = MasterDataManager.Instance.MShipList.Get(shipId).MGrow.GetTotalExp(nextValue) - MasterDataManager.Instance.MShipList.Get(shipId).MGrow.GetTotalExp(nowlv) - restExp;

        ship_exp_bar_lbl.text = nowValue.ToString() + "/" + maxValue.ToString();
        ship_exp_bar_sp.fillAmount = (float)nowValue / (float)maxValue;

        //増えていく数値
        int appValue = 1;
        isPlayingShipLvUpGaugeAnim = true;

        //経験値の上昇がなくなるまで
        while (GetExp > 0)
        {
            if (!isPlayingShipLvUpGaugeAnim)
            {
                break;
            }

            //今取得経験値より引いて
            restExp -= appValue;
            //今の値を表示用に更新
            nowValue += appValue;

            GetExp -= appValue;
            //経験値アニメーション一周分
            if (countup_time > 0.01f)
            {
                yield return 0;
            }
            //最大値まで増えていったら、次のレベルに到達
            if (nowValue >= maxValue)
            {
                nowValue = 0;
                if (!maxLvFlg)
                {
                    nowlv++;
                }
                maxValue = MasterDataManager.Instance.MShipList.Get(shipId).MGrow.GetNextMaxExp(nowlv);
                restExp = maxValue;
                ship_lv_lbl.text = "Lv " + nowlv.ToString();
            }
            //表示の変更
            ship_exp_bar_lbl.text = nowValue.ToString() + "/" + maxValue.ToString();
            ship_exp_bar_sp.fillAmount = (float)nowValue / (float)maxValue;
        }

        isPlayingShipLvUpGaugeAnim = false;
        se_state = SE_END_STATE;
        MoveState();
    }

    /// <summary>
    /// Restarts the popup stage machine from OFFSET_STATE before checking which popups to show.
    /// </summary>
    private void EffectEnd()
    {
        lv_state = OFFSET_STATE;
        PlaySEResultCountLoop();
        PlaySEResultGaugeLoop();
        CheckLvUpAnimation();
    }

    /// <summary>
    /// Moves through user level-up, ship level-up and first-clear reward in that order within one
    /// call. A stage with nothing to show sets its _END state and the next if block runs at once; a
    /// stage with something to show starts its popup coroutine and stops there. The close
    /// coroutines call back in here, so each call resumes at the stage lv_state points to. Example:
    /// no user level-up but a ship level-up goes from OFFSET to USER_LVUP_STATE_END and opens the
    /// ship popup in the same call. The result-window sound plays once for each stage checked.
    /// </summary>
    private void CheckLvUpAnimation()
    {
        //ユーザーのレベルアップチェック
        if (lv_state == OFFSET_STATE)
        {
            if (displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.lv < displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.lv)
            {
                #region ネオ進化対応
                if (neo_lv_up_popupui != null)
                {
                    neo_lvup_flag = true;
                    // The container stays active after the user panel closes, which is why
                    // neo_lvup_flag is kept for the ship step.
                    NeoLvUp_inPopUp.SetActive(true);
                }
                else
                {
                    UserLvUp_inPopUp.SetActive(true);
                }
                #endregion ネオ進化対応
                StartCoroutine("UserLvUpPopUpAnimation");
            }
            else
            {
                #region ネオ進化対応
                if (neo_lv_up_popupui != null)
                {
                    NeoLvUp_inPopUp.SetActive(false);
                }
                else
                {
                    UserLvUp_inPopUp.SetActive(false);
                }
                #endregion ネオ進化対応
                lv_state = USER_LVUP_STATE_END;
            }
            SoundManager.PlayResultWindow();
        }
        //艦船のレベルアップチェック
        if (lv_state == USER_LVUP_STATE_END)
        {
            if (displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.lv < displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.lv)
            {
                #region ネオ進化対応
                if( neo_lv_up_popupui != null )
                {
                    if( neo_lvup_flag == false )
                    {
                        NeoLvUp_inPopUp.SetActive(true);
                    }
                }
                else
                {
                    ShipLvUp_inPopUp.SetActive(true);
                }
                #endregion ネオ進化対応
                StartCoroutine("ShipLvUpPopUpAnimation");
            }
            else
            {
                #region ネオ進化対応
                if (neo_lv_up_popupui != null)
                {
                    NeoLvUp_inPopUp.SetActive(false);
                }
                else
                {
                    ShipLvUp_inPopUp.SetActive(false);
                }
                #endregion ネオ進化対応
                lv_state = SHIP_LVUP_STATE_END;
            }
            SoundManager.PlayResultWindow();
        }
        //初回クリア報酬が発生したか判定
        if (lv_state == SHIP_LVUP_STATE_END)
        {
            if (displayMissionResultData.MissionResultDataList.ResultDetailData.FirstRewardData.Count > 0)
            {
                FirstReward_inPopUp.SetActive(true);
                StartCoroutine("FirstRewardPopUpAnimation");
            }
            else
            {
                FirstReward_inPopUp.SetActive(false);
                lv_state = FIRST_REWARD_STATE_END;
            }
            SoundManager.PlayResultWindow();
        }
    }

    #endregion

    /// <summary>
    /// For the combined popup it waits one second, makes the user panel fully opaque at once, shows
    /// it and allows 0.4 seconds; for the separate popup it plays the open clip. Only then does
    /// USER_LVUP_STATE let a tap close it.
    /// </summary>
    private IEnumerator UserLvUpPopUpAnimation()
    {
        #region ネオ進化対応
        if (neo_lv_up_popupui != null)
        {
            yield return new WaitForSeconds(1f);
            TweenAlpha.Begin(neo_lv_up_popupui.user_popup, 0f, 1f);
            neo_lv_up_popupui.user_popup.SetActive(true);
            yield return new WaitForSeconds(0.4f);
        }
        else
        {
            yield return StartCoroutine(AnimationPlayeEnd(PopUpObj, "Popup_UserLvUp_Open"));
        }
        #endregion ネオ進化対応
        lv_state = USER_LVUP_STATE;
    }

    /// <summary>
    /// The combined popup's user panel fades out over 0.2 seconds and is hidden, leaving the
    /// container active for the ship panel; the separate popup plays its close clip and is
    /// deactivated. The stage machine then continues with the ship check.
    /// </summary>
    private IEnumerator UserLvUpPopUpAnimationEnd()
    {
        #region ネオ進化対応
        if (neo_lv_up_popupui != null)
        {
            TweenAlpha.Begin(neo_lv_up_popupui.user_popup, 0.2f, 0f);
            yield return new WaitForSeconds(0.2f);
            neo_lv_up_popupui.user_popup.SetActive(false);
            yield return null;
        }
        else
        {
            yield return StartCoroutine(AnimationPlayeEnd(PopUpObj, "Popup_UserLvUp_Close"));
            UserLvUp_inPopUp.SetActive(false);
        }
        #endregion ネオ進化対応
        lv_state = USER_LVUP_STATE_END;
        SoundManager.PlayResultWindow();
        CheckLvUpAnimation();
    }

    /// <summary>
    /// Returns as soon as the clip is reported playing, so callers move on while it is still
    /// running.
    /// </summary>
    private IEnumerator AnimationPlayeEnd(GameObject AnimeObj, string animeName)
    {
        AnimeObj.GetComponent<Animation>().Play(animeName);
        // アニメーションが、開始されるまで
        while (!AnimeObj.GetComponent<Animation>().isPlaying)
        {
            yield return 2;
        }
    }

    /// <summary>
    /// When the combined container is already visible from the user step, the one-second lead-in is
    /// skipped.
    /// </summary>
    private IEnumerator ShipLvUpPopUpAnimation()
    {
        #region ネオ進化対応
        if (neo_lv_up_popupui != null)
        {
            if (neo_lvup_flag == false)
            {
                yield return new WaitForSeconds(1f);
            }
            neo_lv_up_popupui.ship_popup.SetActive(true);
            yield return new WaitForSeconds(0.4f);
        }
        else
        {
            yield return StartCoroutine(AnimationPlayeEnd(PopUpObj, "Popup_ShipLvUp_Open"));
        }
        #endregion ネオ進化対応
        lv_state = SHIP_LVUP_STATE;
    }

    /// <summary>
    /// Hides the whole combined container, user panel included, after the ship panel.
    /// </summary>
    private IEnumerator ShipLvUpPopUpAnimationEnd()
    {
        #region ネオ進化対応
        if (neo_lv_up_popupui != null)
        {
            NeoLvUp_inPopUp.SetActive(false);
            yield return null;
        }
        else
        {
            yield return StartCoroutine(AnimationPlayeEnd(PopUpObj, "Popup_ShipLvUp_Close"));
            ShipLvUp_inPopUp.SetActive(false);
        }
        #endregion ネオ進化対応
        lv_state = SHIP_LVUP_STATE_END;
        SoundManager.PlayResultWindow();
        CheckLvUpAnimation();
    }

    /// <summary>
    /// Sets FIRST_REWARD_STATE once the open clip has started; after that a tap closes the popup.
    /// </summary>
    private IEnumerator FirstRewardPopUpAnimation()
    {
        yield return StartCoroutine(AnimationPlayeEnd(PopUpObj, "Popup_FirstClear_Open"));
        lv_state = FIRST_REWARD_STATE;
    }

    /// <summary>
    /// Does not call CheckLvUpAnimation; FIRST_REWARD_STATE_END makes the next tap in Update leave
    /// for the item result page.
    /// </summary>
    private IEnumerator FirstRewardPopUpAnimationEnd()
    {
        yield return StartCoroutine(AnimationPlayeEnd(PopUpObj, "Popup_FirstClear_Close"));
        lv_state = FIRST_REWARD_STATE_END;
        FirstReward_inPopUp.SetActive(false);
        SoundManager.PlayResultWindow();
    }

    /// <summary>
    /// Entry point of the FSM-driven path. It waits for user data loading to finish, fills
    /// result_model, hides loading, fills the panels and popups, then sends "GO_NEXT" to the FSM.
    /// </summary>
    public virtual IEnumerator Init (string json)
	{
        while (BaseSingleton<UserDataManager>.Instance.NowLoading)
        {
            yield return null;
        }

        json_data = DataSerializer.Deserialize (json);
		result_model.SetData (json_data);

		BaseSingleton<Loading>.Instance.SetActive (false);
		is_loaded = true;

		SetResultJsonDataOnUI ();
		SetPopupData ();

		fsm.SendEvent("GO_NEXT");
	}

    //PlayMakerからOnEnterで処理することを推奨
    public override void SetPageMoveArgs(object[] args)
    {
		// The first three arguments must be strings; anything else throws before the base class
		// stores them.
		if (args [0] is string == false || args [1] is string == false || args [2] is string == false) {
			throw new UnityException ("there is no score or skill use count, rush_count.");
		} 

		base.SetPageMoveArgs (args);
    }

	/// <summary>
	/// After half a second, if loading is still unfinished and the indicator is hidden, it shows
	/// the indicator once and stops; if Init finishes first, nothing is shown.
	/// </summary>
	protected IEnumerator LoadingCheck ()
	{		
		yield return new WaitForSeconds (0.5f);

		while (!is_loaded) {
			if (!BaseSingleton<Loading>.Instance.activeSelf) {
				BaseSingleton<Loading>.Instance.SetActive (true);
				break;
			}
			yield return null;
		}
	}

	#region リザルト計算用のスクリプト
	/// <summary>
	/// FSM state handlers. Each one starts its label tweens from result_model and, where the step
	/// ends, sends "GO_NEXT" from the last tween's completion. For gold and CP, the drop label
	/// starts one countup_time after the total label.
	/// </summary>
	void OnScoreAnim ()
	{
		CountUpOnLabel (score_lbl, 0, result_model.Score, countup_time, 0, () => fsm.SendEvent ("GO_NEXT"));
	}

	void OnGoldAnim ()
	{
		CountUpOnLabel (gold_total_lbl, 0, result_model.GoldTotalNum, countup_time);
		CountUpOnLabel (gold_drop_lbl, 0, result_model.GoldDropNum, countup_time, countup_time, () => fsm.SendEvent ("GO_NEXT"));
	}

	void OnCpAnim ()
	{
		CountUpOnLabel (cp_total_lbl, 0, result_model.CpTotalNum, countup_time, 0);
		CountUpOnLabel (cp_drop_lbl, 0, result_model.CpDropNum, countup_time, countup_time, () => fsm.SendEvent ("GO_NEXT"));
	}

	/// <summary>
	/// For experience steps, the gauge methods send "GO_NEXT" instead of the label tween.
	/// </summary>
	void OnUserExpAnim ()
	{
		CountUpOnLabel (user_gained_exp_lbl, 0, result_model.GainedUserExp, countup_time);
		UserLvUpEff ();
	}

	void OnShipExpAnim ()
	{
		CountUpOnLabel (ship_gained_exp_lbl, 0, result_model.GainedShipExp, countup_time);
		ShipLvUpEff ();
	}

	/// <summary>
	/// On a tap after the idle step, the user level-up popup opens only if the user level rose;
	/// otherwise the FSM moves on.
	/// </summary>
	void OnTouchIdle ()
	{
		//タップして進行を進める処理
		if (result_model.BeforeParamData.UserLv < result_model.AfterParamData.UserLv) {
			fsm.SendEvent ("OpenUserLvUp");
		} else {
			fsm.SendEvent ("GO_NEXT");
		}
	}

	/// <summary>
	/// After the user popup, the ship popup opens only if the ship level rose.
	/// </summary>
	void OnTouchUserLvUp ()
	{
		if (result_model.BeforeParamData.ShipLv < result_model.AfterParamData.ShipLv) {
			fsm.SendEvent ("OpenShipLvUp");
		} else {
			fsm.SendEvent ("GO_NEXT");
		}
	}

	void OnSkipResult ()
	{			
	}

    /// <summary>
    /// Hands result_model to the item result page, as the tap path hands over
    /// displayMissionResultData.
    /// </summary>
    protected virtual void OnNextPage ()
    {				
		Debug.Log ("void OnNextPage()");
		MissionManager.instance.ChangeScenes(MyPageSceneManager.PAGE_NAMES.MissionResultItem1.ToString(),new object[]{result_model});
    }

	/// <summary>
	/// Fills the panels from result_model with the before-mission values. Unlike setMissionResult,
	/// the gained experience labels start at "0" and the bars use CurrentExp / MaxExp directly.
	/// </summary>
	protected void SetResultJsonDataOnUI ()
	{		
		area_name_lbl.text = result_model.QuestArea.Name;
		score_lbl.text = result_model.Score.ToString ();
		gold_total_lbl.text = "0";
		gold_drop_lbl.text = "0";
		cp_total_lbl.text = "0";
		cp_drop_lbl.text = "0";

		user_name_lbl.text = result_model.User.Name;
		user_lv_lbl.text = "Lv " + result_model.BeforeParamData.UserLv;
		user_gained_exp_lbl.text = "0";
		user_exp_bar_lbl.text = result_model.BeforeParamData.CurrentUserExp + "/" + result_model.BeforeParamData.MaxUserExp;
		user_exp_bar_sp.fillAmount = (float)result_model.BeforeParamData.CurrentUserExp / (float)result_model.BeforeParamData.MaxUserExp;

		ship_name_lbl.text = result_model.UserShip.Name;
		ship_lv_lbl.text = "Lv " + result_model.BeforeParamData.ShipLv;
		ship_gained_exp_lbl.text = "0";
		ship_exp_bar_lbl.text = result_model.BeforeParamData.CurrentShipExp + "/" + result_model.BeforeParamData.MaxShipExp;
		ship_exp_bar_sp.fillAmount = (float)result_model.BeforeParamData.CurrentShipExp / (float)result_model.BeforeParamData.MaxShipExp;

		//艦の画像を表示
		string resourcepath = AssetBundlePath.GetShipTexturePath(result_model.UserShip.ShipId);
		Texture2D texture = ResourceLoader.Load<Texture2D>(resourcepath);
		ship_img.mainTexture = texture;

		//リーダーキャラクター画像の表示
		if (result_model.LeaderCharId > 0) {
            resourcepath = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, result_model.LeaderCharId);
			texture = ResourceLoader.Load<Texture2D>(resourcepath);
			leader_chara_img.mainTexture = texture;
		} else {
			leader_chara_img.enabled = false;
		}
	}

	/// <summary>
	/// The FSM path passes popup values through the popup components' SetData rather than writing
	/// labels.
	/// </summary>
	protected void SetPopupData ()
	{		
		user_lv_up_popupui.SetData (result_model.BeforeParamData.UserLv, result_model.AfterParamData.UserLv,
			result_model.BeforeParamData.Cost, result_model.AfterParamData.Cost);
		ship_lv_up_popupui.SetData (result_model.UserShip.MShip.Name, result_model.BeforeParamData.ShipLv,
			result_model.AfterParamData.ShipLv, result_model.BeforeParamData.HpCorrection,
			result_model.AfterParamData.HpCorrection, result_model.BeforeParamData.AtkCorrection,
			result_model.AfterParamData.AtkCorrection);
	}

    /// <summary>
    /// 指定UILabelにカウントアップアニメをさせる
    /// </summary>
    /// <param name="target"></param>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="time"></param>
    /// <param name="delay"></param>
    /// <param name="end_callback"></param>
    private LTDescr CountUpOnLabel(UILabel target, int start, int end, float time, float delay = 0f, System.Action end_callback = null, string suffix = "")
    {
        // Tweens a float from start to end with LeanTween and writes its truncated integer plus
        // the suffix to the label on each update; halfway from 0 to 1234 shows 617. The returned
        // LTDescr lets SkipLvUpAnim shorten the tween by changing its time.
        return LeanTween.value(gameObject, (float newvalue) =>
        {
            target.text = ((int)newvalue).ToString() + suffix;
        }, (float)start, (float)end, time).setDelay(delay).setOnComplete(end_callback);
    }

    /// <summary>
    /// 経験値ゲージ側のラベル用　最大値と現在値が分かれているため分かれているのですが、オーバーフローの場合は計算し直します。
    /// </summary>
    /// <param name="target"></param>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="maxvalue"></param>
    /// <param name="time"></param>
    /// <param name="end_callback"></param>
    private void CountUpOnExpBarLabel(UILabel target, int start, int end, int maxvalue, float time, System.Action end_callback = null)
    {
        // Unlike CountUpOnLabel it has no delay or suffix and returns nothing, and the divisor
        // shown after "/" stays fixed for the whole tween.
        LeanTween.value(gameObject, (float newvalue) =>
        {
            target.text = ((int)newvalue).ToString() + "/" + maxvalue.ToString();
        }, (float)start, (float)end, time).setOnComplete(end_callback);
    }

    /// ///////////////////////////////////////////////
    /// 経験値ゲージアニメ部分
    /// ///////////////////////////////////////////////
    void UserLvUpEff()
    {
        // Schedules one bar tween per level gained, each from the current fill to 1 and delayed by
        // moveTime times its index, then a last tween to the after fill. Example: Lv 5 → 7 with
        // before fill 0.4, after fill 0.25 and moveTime 0.5 gives 0.4→1 at 0 s, 0→1 at 0.5 s and
        // 0→0.25 at 1.0 s. The last label tween's completion sends "GO_NEXT".
        int userlvdiff = result_model.AfterParamData.UserLv - result_model.BeforeParamData.UserLv;
        float user_before_exp_val = (float)result_model.BeforeParamData.CurrentUserExp / (float)result_model.BeforeParamData.MaxUserExp;
        float user_after_exp_val = (float)result_model.AfterParamData.CurrentUserExp / (float)result_model.AfterParamData.MaxUserExp;
        float moveTime = 0.5f;
        float times = 0f;
        int before_gauge = result_model.BeforeParamData.CurrentUserExp;
        int after_gauge = result_model.AfterParamData.CurrentUserExp;
        int target_lv = 0;
        var user = result_model.User;

        if (userlvdiff > 0)
        {
            for (int i = 0; i < userlvdiff; i++)
            {
                ExpBarMoving(user_exp_bar_sp, user_before_exp_val, 1f, moveTime, moveTime * times);
                target_lv = result_model.BeforeParamData.UserLv + i;
                // The lambda captures the variable target_lv, not its value, so the level it
                // writes is whatever target_lv holds when the tween ends.
                CountUpOnExpBarLabel(user_exp_bar_lbl, before_gauge, user.GetNextMaxExp(target_lv), user.GetNextMaxExp(target_lv), moveTime, () =>
                {
                    user_lv_lbl.text = "Lv " + target_lv.ToString();
                });
                user_before_exp_val = 0f;
                before_gauge = 0;
                times++;
            }
        }
        ExpBarMoving(user_exp_bar_sp, user_before_exp_val, user_after_exp_val, moveTime, moveTime * times);
        target_lv = result_model.AfterParamData.UserLv;
        CountUpOnExpBarLabel(user_exp_bar_lbl, before_gauge, after_gauge, user.GetNextMaxExp(target_lv), moveTime, () =>
        {
            fsm.SendEvent("GO_NEXT");
        });
    }

    /// <summary>
    /// Same schedule as UserLvUpEff for the ship, with one second per segment and the ship growth
    /// table supplying the label values.
    /// </summary>
    void ShipLvUpEff()
    {
        int shiplvdiff = result_model.AfterParamData.ShipLv - result_model.BeforeParamData.ShipLv;
        float ship_before_exp_val = (float)result_model.BeforeParamData.CurrentShipExp / (float)result_model.BeforeParamData.MaxShipExp;
        float ship_after_exp_val = (float)result_model.AfterParamData.CurrentShipExp / (float)result_model.AfterParamData.MaxShipExp;
        float moveTime = 1f;
        float times = 0f;
        int before_gauge = result_model.BeforeParamData.CurrentShipExp;
        int after_gauge = result_model.AfterParamData.CurrentShipExp;
        int target_lv = 0;
        var mship = result_model.UserShip.MShip.MGrow;

        if (shiplvdiff > 0)
        {
            for (int i = 0; i < shiplvdiff; i++)
            {
                ExpBarMoving(ship_exp_bar_sp, ship_before_exp_val, 1f, moveTime, moveTime * times);
                target_lv = result_model.BeforeParamData.ShipLv + i;
                CountUpOnExpBarLabel(ship_exp_bar_lbl, before_gauge, mship.GetNextMaxExp(target_lv), mship.GetNextExp(target_lv), countup_time, () =>
                {
                    ship_lv_lbl.text = "Lv " + target_lv.ToString();
                });
                ship_before_exp_val = 0f;
                before_gauge = 0;
                times++;
            }
        }
        ExpBarMoving(ship_exp_bar_sp, ship_before_exp_val, ship_after_exp_val, moveTime, moveTime * times);
        target_lv = result_model.AfterParamData.ShipLv;
        CountUpOnExpBarLabel(ship_exp_bar_lbl, before_gauge, after_gauge, mship.GetNextExp(target_lv), moveTime, () =>
        {
            fsm.SendEvent("GO_NEXT");
        });
    }

    /// <summary>
    /// Tweens a gauge fill after the given delay. When exactly 1 is written, as at the end of a
    /// segment that fills the bar, it calls Restart on the level-up Animation of the matching bar.
    /// </summary>
    void ExpBarMoving(UISprite target, float start, float end, float time, float delay)
    {
        LeanTween.value(gameObject, (float newvalue) =>
        {
            target.fillAmount = newvalue;
            if (newvalue == 1f)
            {
                if (target == user_exp_bar_sp)
                {
                    user_lv_up_anim.Restart("UserLvUp");
                }
                else if (target == ship_exp_bar_sp)
                {
                    ship_lv_up_anim.Restart("ShipLvUp");
                }
            }
        }, start, end, time).setDelay(delay);
    }

    /// <summary>
    /// Checks se_state before each call, then waits time_span seconds, or one frame when it is 0,
    /// so the sound stops within one interval of se_state reaching SE_END_STATE.
    /// </summary>
    IEnumerator LoopActionUntilNextState(System.Action callback, float time_span = 0)
    {
        while (se_state < SE_END_STATE)
        {
            callback.Invoke();
            yield return (time_span > 0) ? new WaitForSeconds(time_span) : null;
        }
    }

    /// <summary>
    /// Count tick every 0.05 seconds for as long as the gate stays open.
    /// </summary>
    void PlaySEResultCountLoop()
    {
        StartCoroutine(LoopActionUntilNextState(() =>
        {
            SoundManager.PlayResultCount();
        }, 0.05f));
    }

    /// <summary>
    /// Gauge tick every 0.1 seconds for as long as the gate stays open.
    /// </summary>
    void PlaySEResultGaugeLoop()
    {
        StartCoroutine(LoopActionUntilNextState(() =>
        {
            SoundManager.PlayResultGauge();
        }, 0.1f));
    }

    #endregion

    //リザルトをスキップさせる
    public void SkipLvUpAnim()
    {
        // While the user gauge runs, a tap only stops that gauge. Otherwise it makes later tweens
        // last 0.01 seconds, shortens the running ones to 0.01 so their completions fire almost at
        // once, and lets the gauge coroutines finish without yielding. Each completion starts the
        // next step with the new countup_time, so the rest of the chain also runs quickly.
        if( isPlayingUserLvUpGaugeAnim )
        {
            isPlayingUserLvUpGaugeAnim = false;
        }
        else
        {
            countup_time = 0.01f;
            foreach( var tween in nowCountUpTween )
            {
                if( tween != null ) tween.time = 0.01f;
            }

        }
    }

    /// <summary>
    /// Shows the after-mission level and the values stored by setMissionResult; lastExpPer × 100
    /// gives back lastExp / lastNextExp.
    /// </summary>
    public void SetFinalUserLvUpGaugeResult()
    {
        user_lv_lbl.text = "Lv " + displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.lv.ToString();
        user_exp_bar_lbl.text = lastExp +" / "+ lastNextExp;
        user_exp_bar_sp.fillAmount = lastExpPer * 100;
    }
}
