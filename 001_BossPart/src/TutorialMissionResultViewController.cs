/*
 * Drives the tutorial mission result screen: it fills the labels, exp bars and images, counts the
 * numbers up with LeanTween tweens, and shows the level-up and first-clear popups. Two flows are
 * present. In one, the result PlayMaker FSM steps the screen by calling the On... handlers, and
 * each handler's final tween sends GO_NEXT when it completes; this flow reads values from the
 * result manager's status. In the other, score, gold, CP and exp count-ups are chained through
 * completion callbacks over displayMissionResultData, and lv_state then walks through the popups
 * while Update turns taps into popup closes. Init must finish after master data loads, because it
 * sends the first GO_NEXT.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialMissionResultViewController : BaseViewController
{
	// チュートリアルマネージャー取得 
	public PlayMakerFSM tutorial_manager_fsm;//チュートリアルを持つFSMのGameObjectを取得、取得後に呼び出すように変更しました
	// チュートリアルマネージャー取得終わり

	// リザルトマネージャー取得 
	public PlayMakerFSM	fsm; // リザルトを持つFSMのGameObjectを取得
	// リザルトマネージャー取得終わり

	private bool	WaitTouchFlg;

    // 変数
    private const int OFFSET_STATE = 0;//リザルト画面表示

    /// <summary>
    /// The lv_state values are visited in ascending order. Each *_STATE value is set once its
    /// popup's open animation has finished and taps are accepted. Each *_END value is set when that
    /// popup is dismissed or skipped, which lets CheckLvUpAnimation fall through to the next check.
    /// </summary>
    private const int USER_LVUP_STATE = 1;// USERLvUPポップアップ表示
    private const int USER_LVUP_STATE_END = 2;// USERLvUPポップアップ表示が終わったら

    private const int SHIP_LVUP_STATE = 3;// SHIPLvUPポップアップ表示
    private const int SHIP_LVUP_STATE_END = 4;// SHIPLvUPポップアップ表示が終わったら

    private const int FIRST_REWARD_STATE = 5;// 初回報酬取得ポップアップ表示
    private const int FIRST_REWARD_STATE_END = 6;//初回報酬取得ポップアップ表示が終わったら

    private const int EFFECT_END_STATE = 7;// 演出終了
    //変数
	private int				lv_state;

    // 画面に遷移する際に渡す引数
    private string play_id;
    /// <summary>
    /// Together with play_id, these ids are read by index from the current scene's page arguments
    /// in WaitReadyMapAction and passed unchanged to the mission result request.
    /// </summary>
    private string space_id;
    private string mission_id;
    private string stage_id;
    // 画面用の変数
    // 画面遷移前の値読み込み用のアニメーション
	public	Animation	opening_anim;
	// ウィンドウが表示されるアニメーション
	public	Animation	window_ResultOpen_anim;
	// ミッション名
	public	UILabel		area_name_lbl;
	// 取得スコア
	public	UILabel		score_lbl;

	// 獲得ゴールド合計
	public	UILabel		gold_total_lbl;
	// 獲得ゴールド(ドロップ分)
	public	UILabel		gold_drop_lbl;
	// 獲得コスト合計
	public	UILabel		cp_total_lbl;
	// 獲得コスト(ドロップ分)
	public	UILabel		cp_drop_lbl;
	// 船長のImage
	public	UITexture	leader_chara_img;
	// 船長の名前
	public	UILabel		user_name_lbl;
	// 船長の現在のレベル
	public	UILabel		user_lv_lbl;
	// 船長の獲得経験値
	public	UILabel		user_gained_exp_lbl;
	// 船長の熟練度ラベル
	public	UILabel		user_exp_bar_lbl;
	// 船長の熟練度ためるバー
	public	UISprite	user_exp_bar_sp;

	// 船のImage
	public	UITexture	ship_img;
	// 船名
	public	UILabel		ship_name_lbl;
	// 船の現在のレベル
	public	UILabel		ship_lv_lbl;
	// 船の獲得経験値
	public	UILabel		ship_gained_exp_lbl;
	public	UILabel		ship_current_exp_lbl;
	/// <summary>
	/// Shows the ship's progress within its current level as "current/max". CountUpAnimeShipExp
	/// updates it one point per frame, and ShipLvUpEff updates it by tween.
	/// </summary>
	public	UILabel		ship_exp_bar_lbl;
	public	UISprite	ship_exp_bar_sp;
	// メニューボタン
	public	GameObject	menu_button;

	/// <summary>
	/// These old-style user and ship popups are used only when neo_lv_up_popupui is null, meaning
	/// the neo level-up prefab did not load.
	/// </summary>
	public	GameObject UserLvUp_inPopUp;	// リザルト画面にあるUSERLvUpPopupのGameObject
	public	GameObject ShipLvUp_inPopUp;	// リザルト画面にあるSHIPLvUpPopupのGameObject
	public	GameObject FirstReward_inPopUp;	// リザルト画面にある
	/// <summary>
	/// Holds the Animation component whose Popup_* clips open and close both old-style level-up
	/// popups and the first-clear popup.
	/// </summary>
	public	GameObject PopUpObj;
	public	Animation user_lv_up_anim;	// 船長のLvが上がる瞬間表すアニメーション
	public	Animation ship_lv_up_anim;	// 船のLvが上がる瞬間表すアニメーション
	public	UserLvUpPopupUI user_lv_up_popupui;		// ユーザーのLvアップポップアップUI
	public	ShipLvUpPopupUI ship_lv_up_popupui;		// 船のLvアップポップアップUI
	protected Dictionary<string, object>	json_data;

	/// <summary>
	/// Init sets this once master data has loaded, and LoadingCheck stops waiting when it turns
	/// true.
	/// </summary>
	protected bool							is_loaded;
	public	TextAsset testMissionResultData;
    /// <summary>
    /// Holds the result from the mission result API. The callback-chained animations, Update and
    /// CheckLvUpAnimation all read it, and it is passed to the next scene, so these rely on
    /// WaitReadyMapAction's callback having set it.
    /// </summary>
    public	NewMissionResultModel		displayMissionResultData;
	// マネージャーが持つリザルトステータス
	private TutorialMissionResultManager.Status					status;
	// カウントアップ時間
	private float											countup_time = 0.3f;
	//------------------------------------------------------------------
	// ネオ版レベルアップポップアップ
	//------------------------------------------------------------------
	private NeoLvUpPopupUI		neo_lv_up_popupui;		// ネオ版レベルアップポップ
	/// <summary>
	/// Root of the instantiated neo level-up prefab. If loading fails, neo_lv_up_popupui stays
	/// null, and every popup branch tests that field to fall back to the old popups.
	/// </summary>
	private GameObject			NeoLvUp_inPopUp;		// ネオ版レベルアップポップアップUI
	// ユーザーか船がレベルアップしているかフラグ
	private bool				neo_lvup_flag;			// ネオ版ポップアップフラグ
	/// <summary>
	/// Holds the FSM state name captured by LoopActionUntilNextState; the sound loops stop once the
	/// FSM's active state differs from it.
	/// </summary>
	private string				current_state = string.Empty;

	// デフォルトのBGM
	protected override string DefaultBGM {
		// Returns a fixed BGM key to the base view controller.
		get{return "bgm_3003";}
	}

	/// <summary>
	/// If tutorial_manager_fsm is not assigned in the inspector, a scene object named TutorialFSM
	/// with a PlayMakerFSM must exist, because Find's result is dereferenced directly. status is
	/// read from the result manager here, so the manager instance must exist before this view
	/// awakes.
	/// </summary>
	public override void Awake()
	{
		if(tutorial_manager_fsm == null )
		{
			//チュートリアルFSMがNULLならゲーム内のオブジェクトから取得
			tutorial_manager_fsm = GameObject.Find("TutorialFSM").GetComponent<PlayMakerFSM>();			
		}
		// マネージャーを取得
		status = TutorialMissionResultManager.instance.status;
	}


	// Use this for initialization
	public void Start () 
	{
		// ネオ版レベルアップポップアップの読み込み
		LoadNeoLvUpPopup();
		// The neo popup is loaded synchronously before LoadingCheck starts, so all later popup
		// code can test neo_lv_up_popupui.
		StartCoroutine(LoadingCheck());
	}

	/// <summary>
	/// This empty override means the base class's OnEnable logic is not run for this view.
	/// </summary>
	protected override void OnEnable()
	{
	}

	/// <summary>
	/// Coroutine that yields once, then polls every frame until master data reports LoadComplete.
	/// It then hides the loading overlay and sets is_loaded so LoadingCheck stops. Next it fills
	/// the popups and the screen from status and records the scene change with the result manager.
	/// Only after all of that does it send GO_NEXT, so the FSM starts its animations with the data
	/// already in place.
	/// </summary>
	public IEnumerator Init()
    {
        yield return null;
        // MasterData読み込みが終わったらLoadCompleteがtrueになる
        while (!MasterDataManager.Instance.LoadComplete)
        {
            yield return null;
        }
		BaseSingleton<Loading>.Instance.SetActive(false);
		is_loaded = true;
		// LvUpのポップアップに情報を設定
		SetPopupData();
		setMissionResult();
		// シーンに遷移したことをマネージャーに知らせてシーンデータをとる
		TutorialMissionResultManager.instance.ChangeScenes("MissionResult_Tutorial");

		// FSMに遷移を指示する
		fsm.SendEvent("GO_NEXT");
	}


    // fsmから呼び出す内容

	protected void OnNextPage()
	{
		// Sends GO_NEXT to the tutorial FSM rather than the result FSM, moving the tutorial on to
		// its next page.
		Debug.Log("void OnNextPage()");
		// 次のページに進む
		tutorial_manager_fsm.SendEvent("GO_NEXT");
	}

	/// <summary>
	/// Shows the loading overlay only when loading outlasts both a 0.5 s grace period and the
	/// opening animation. It exits quietly once is_loaded turns true, and it stops checking after
	/// turning the overlay on once.
	/// </summary>
	protected IEnumerator LoadingCheck()
	{
		yield return new WaitForSeconds(0.5f);

		while(!is_loaded)
		{
			if(!opening_anim.isPlaying && !BaseSingleton<Loading>.Instance.activeSelf)
			{
				BaseSingleton<Loading>.Instance.SetActive(true);
				break;
			}

			yield return null;
		}
	}

	// ネオ版LvUpポップアップシーンのロード
	void LoadNeoLvUpPopup()
	{
		// Effects
		var obj = ResourceLoader.Load<UnityEngine.Object>("Effects/StageEffect/Prefabs/LevelUp");

		// If the prefab cannot be loaded, or its instance is not a GameObject, the method returns
		// early with the neo fields left null, and the old popups are used.
		if(obj == null)
			return;

		this.NeoLvUp_inPopUp	= UnityEngine.GameObject.Instantiate(obj) as GameObject;

		if(this.NeoLvUp_inPopUp == null)
			return;

		// SetParent with true keeps the world transform, which adjusts localScale to offset the
		// parent's scale. Resetting localScale to 1 then makes the popup follow the parent's
		// scale.
		this.NeoLvUp_inPopUp.transform.SetParent(transform, true);
		this.NeoLvUp_inPopUp.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		this.neo_lv_up_popupui	= this.NeoLvUp_inPopUp.GetComponent<NeoLvUpPopupUI>();

		// 消しておく
		this.NeoLvUp_inPopUp.SetActive(false);

		// The root and both of its sub-popups start hidden; the popup coroutines enable them one
		// at a time.
		this.neo_lv_up_popupui.user_popup.SetActive(false);
		this.neo_lv_up_popupui.ship_popup.SetActive(false);
	}


	/// <summary>
	/// Waits for the API manager singleton, then sets the mission manager's title and message. It
	/// shows the loading overlay, which setMissionResult hides again. Page arguments 0 to 3 are
	/// read as the play, space, mission and stage ids. On success, the JSON dictionary is parsed
	/// into a new NewMissionResultModel, and then the screen labels and the popup contents are
	/// filled.
	/// </summary>
	private IEnumerator WaitReadyMapAction()
	{
		Debug.Log("WaitReadyWorldAction Wait Start");
		while(BaseSingleton<GameApiManager>.Instance == null)
		{
			yield return null;
		}
		Debug.Log("WaitReadyWorldAction Wait End");
		MissionManager.instance.titleLabel.text = MissionManager.TitleLabel.MISSON_RESULT;
		MissionManager.instance.messageLabel.text = MissionManager.MessageLabel.MISSON_RESULT;

		BaseSingleton<Loading>.Instance.SetActive(true);

		MyPageSceneManager.Scene scene_data = MyPageSceneManager.GetCurrentScene();
		play_id = scene_data.pageArgs[0].ToString();
		space_id = scene_data.pageArgs[1].ToString();
		mission_id = scene_data.pageArgs[2].ToString();
		stage_id = scene_data.pageArgs[3].ToString();
		BaseSingleton<GameApiManager>.Instance.GetMissionResult(play_id, space_id, mission_id, stage_id,
			(result) =>
			{
				Debug.Log("■■■■■■ GameApiManager.Instance.GetMissionResult END");
				displayMissionResultData = new NewMissionResultModel();
				// displayMissionResultData is replaced before setMissionResultPopUp reads it.
				// setMissionResult itself fills the screen from status, not from this model.
				displayMissionResultData.SetData(((JsonWrapper)result).Dic);
				setMissionResult();
				setMissionResultPopUp();
			},(error) =>
			{
			});
	}

	// Update is called once per frame
	void Update () 
	{
		// Responds to a press of the primary mouse button, which Unity also raises for a touch by
		// default.
		if(Input.GetMouseButtonDown(0))
		{
			// Taps act only in the states that are set after an open animation completes, so taps
			// during animations are dropped. Each close moves lv_state on, which stops a
			// repeated tap from restarting it.
			if(lv_state == USER_LVUP_STATE)
			{
				lv_state = USER_LVUP_STATE_END;
				StartCoroutine("UserLvUpPopUpAnimationEnd");
			}
			else
			if(lv_state == SHIP_LVUP_STATE)
			{
				lv_state = SHIP_LVUP_STATE_END;
				StartCoroutine("ShipLvUpPopUpAnimationEnd");
			}
			else
			if(lv_state == FIRST_REWARD_STATE)
			{
				// In FIRST_REWARD_STATE, a tap starts the close animation. lv_state becomes
				// FIRST_REWARD_STATE_END only after the close finishes, and the next tap then
				// moves to the MissionResultItem1 page with the result data.
				if(this.displayMissionResultData.MissionResultDataList.ResultDetailData.FirstRewardData.Count > 0)
				{
					StartCoroutine("FirstRewardPopUpAnimationEnd");
				}
			}
			else
			if(lv_state == FIRST_REWARD_STATE_END)
			{
				MissionManager.instance.ChangeScenes(MyPageSceneManager.PAGE_NAMES.MissionResultItem1.ToString(), this.displayMissionResultData);
			}
		}
	}

	// リザルトの各パーツにとってきたリザルトロジックの中身を入れる
	public void setMissionResult()
	{
		// ミッション名
		area_name_lbl.text		= status.stage_name;
		// ミッションスコア
		score_lbl.text			= "0";
		// These counters start at 0 because the count-up tweens animate them from 0 up to their
		// targets.
		gold_total_lbl.text		= "0";
		gold_drop_lbl.text		= "0";
		cp_total_lbl.text		= "0";
		cp_drop_lbl.text		= "0";
		user_gained_exp_lbl.text= "0";
		ship_gained_exp_lbl.text= "0";

		user_name_lbl.text		= status.user_name;
		// The bars start at the before-mission values. For example, before_exp 30 and
		// before_max_exp 120 give the label "30/120" and a fillAmount of 0.25.
		user_lv_lbl.text		= "Lv " + status.before_lv;
		user_exp_bar_lbl.text	= status.before_exp + "/" + status.before_max_exp;
		user_exp_bar_sp.fillAmount = (float)status.before_exp / (float)status.before_max_exp;

		ship_name_lbl.text		= status.ship_name;
		ship_lv_lbl.text		= "Lv " + status.before_ship_lv;
		ship_exp_bar_lbl.text	= status.before_ship_exp + "/" + status.before_ship_max_exp;
		ship_exp_bar_sp.fillAmount = (float)status.before_ship_exp / (float)status.before_ship_max_exp;

		// The ship image path comes from status.ship_id. The leader icon is loaded only for a
		// positive leader_id; otherwise the leader texture is disabled.
		string path = AssetBundlePath.GetShipTexturePath(status.ship_id);
		Texture2D Ship_Data = ResourceLoader.Load<Texture2D>(path);
		ship_img.mainTexture = Ship_Data;
		
		if(status.leader_id > 0)
		{
			path = AssetBundlePath.GetCharacterTexturePath(
				AssetBundlePath.CharacterTextureType.Icon, status.leader_id );
			Texture2D ResultChara_Data = ResourceLoader.Load<Texture2D>(path);
			leader_chara_img.mainTexture = ResultChara_Data;
		}
		else
		{
			leader_chara_img.enabled = false;
		}

		// Hides the loading overlay shown by WaitReadyMapAction or LoadingCheck; this step is
		// skipped when the singleton is absent.
		if( BaseSingleton<Loading>.Instance != null )
		{
			BaseSingleton<Loading>.Instance.SetActive(false);
		}
	}

	/// <summary>
	/// Fills the popups from displayMissionResultData. With the neo popup, the before and after
	/// values go to its setters. Otherwise the label text is built directly: levels 4 and 5 give
	/// "4→ [ffff00]5", where the NGUI color tag turns the after value yellow.
	/// </summary>
	protected void setMissionResultPopUp()
	{

		if(neo_lv_up_popupui != null )
		{
			// ネオ版
			neo_lv_up_popupui.SetUserData( displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.lv,
				displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.lv,
				displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.cost,
				displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.cost );

			neo_lv_up_popupui.SetShipData(
				displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.name,
				displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.lv,
				displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.lv, 
				displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.hp_correction,
				displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.hp_correction, 
				displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.attack_correction,
				displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.attack_correction );
		}
		else
		{
			// 旧版
			//---------------------------------------------------------------
			// 船長のレベルとコストのポップアップパーツを呼び出す
			UserLvUpPopupUI user_lvup_pop_up =  UserLvUp_inPopUp.GetComponent<UserLvUpPopupUI>();
			user_lvup_pop_up.lv_lbl.text = displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.lv.ToString() + "→ [ffff00]" + displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.lv.ToString();
			user_lvup_pop_up.cost_lbl.text = displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.cost.ToString() + "→ [ffff00]" + displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.cost.ToString();
			//---------------------------------------------------------------
			
			// 船のレベルポップアップパーツを呼び出す
			ShipLvUpPopupUI ship_lvup_pop_up =  ShipLvUp_inPopUp.GetComponent<ShipLvUpPopupUI>();
			ship_lvup_pop_up.ship_name_sentence_lbl.text = "[abdfff]" + displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.name + "のLvがアップしました";
			ship_lvup_pop_up.lv_lbl.text			= displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.lv.ToString() + "→ [ffff00]" + displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.lv.ToString();
			ship_lvup_pop_up.hp_correction_lbl.text = displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.hp_correction.ToString() + "% → [ffff00]" + displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.hp_correction.ToString() + "%";
			ship_lvup_pop_up.atk_correction_lbl.text = displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.attack_correction.ToString() + "% → [ffff00]" + displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.attack_correction.ToString() + "%";
		}

		// Only the first first-clear reward is shown, always labelled with a count of one. Its
		// icon comes from ItemCategorySelector, chosen by the reward's category and id.
		if(this.displayMissionResultData.MissionResultDataList.ResultDetailData.FirstRewardData.Count>0 )
		{
			FirstClearPopupUI first_clear_pop_up = FirstReward_inPopUp.GetComponent<FirstClearPopupUI>();
			first_clear_pop_up.item_num_sentence_lbl.text = displayMissionResultData.MissionResultDataList.ResultDetailData.FirstRewardData[0].FirstRewardDetail.name + " x 1個";
			//第一引数はドロップするID 第二引数は種類, 第三引数テクスチャを貼る場所
			ItemCategorySelector(displayMissionResultData.MissionResultDataList.ResultDetailData.FirstRewardData[0].category, displayMissionResultData.MissionResultDataList.ResultDetailData.FirstRewardData[0].FirstRewardDetail.id, first_clear_pop_up.chara_image_texture);
		}
	}

	/// <summary>
	/// Loads a reward icon into setTexture from a path chosen by category. Categories 1, 2 and 3
	/// use the id as the file name in the item, parts and ships folders, and category 5 uses the
	/// character icon path. Categories 11 to 15 load the item texture named by the category number,
	/// not the id. Categories with empty cases, or with no case at all, leave the texture
	/// unchanged.
	/// </summary>
	public void ItemCategorySelector(int dropDataIdType, int dropDataId, UITexture setTexture)
	{
		switch (dropDataIdType)
			{
			case 1://アイテム
				setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/Mypage/Item/" + dropDataId.ToString());
				break;
			case 2://part
				setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/parts/" +  dropDataId.ToString());
				break;
			case 3://Ship
				setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/ships/" + dropDataId.ToString(), false, false);
				break;
			// Only the last digit of the id is kept. For id 34, 34 % 10 = 4, giving the path
			// Textures/ships/SHIP_PLAN_4, because the enum's ToString yields its member name.
			case 4://ShipPlan
				//ShipPlanは32は空母、33は戦艦、34は巡洋艦、35は駆逐艦、36は潜水艦なので最後の数字だけ引っ張って日本語名に変換
				setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/ships/" + StageListModel.ENUM_ITEMCATEGORY.SHIP_PLAN.ToString()  + "_" + (dropDataId % 10).ToString());
				break;
			case 5://Character
				setTexture.mainTexture = ResourceLoader.Load<Texture2D>(AssetBundlePath.GetCharacterTexturePath(
					AssetBundlePath.CharacterTextureType.Icon, dropDataId.ToString()));
				break;
			case 6://BossContents
				break;
			case 11://AttackUpMedal
				Debug.Log ("Textures/Mypage/Item/" + 11.ToString());
				setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/Mypage/Item/" +  11.ToString());
				break;
			case 12://DefenceUpMedal
				Debug.Log ("Textures/Mypage/Item/" + 12.ToString());
				setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/Mypage/Item/" + 12.ToString());
				break;
			case 13://SpeedUpMedal
				Debug.Log ("Textures/Mypage/Item/" + 13.ToString());
				setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/Mypage/Item/" + 13.ToString());
				break;
			case 14://ThreeWayUpMedal
				Debug.Log ("Textures/Mypage/Item/" + 14.ToString());
				setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/Mypage/Item/" + 14.ToString());
				break;
			case 15://PenetrateUpMedal
				Debug.Log ("Textures/Mypage/Item/" + 15.ToString());
				setTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/Mypage/Item/" + 15.ToString());
				break;
			case 16://MayakMedal
				break;
			case 21://DreScenario
				break;
			case 22://NewCharScenario
				break;
			case 101://GachaN3
				break;
			case 102://GachaN4
				break;
			case 103://Gacha２
				break;
			case 104://Gacha３
				break;
			case 111://LeaderSkill
				break;
			}
	}
    


	/// <summary>
	/// Plays the opening clear animation and its sound effect; StartOpenAnim waits for this clip to
	/// stop before opening the result window.
	/// </summary>
	private void ResultAnimationActionStart()
	{
		opening_anim.Play ("Opening_ClearwithLine");
		SoundManager.PlaySound ("se_mission_clear", true);
	}
	/// <summary>
	/// Polls every frame until opening_anim stops, then opens the window, which also starts the
	/// chained count-up.
	/// </summary>
	private IEnumerator StartOpenAnim()
	{
		while(opening_anim.isPlaying == true)
		{
			yield return null;
		}

		WindowResultOpenAnime();
	}

	private void WindowResultOpenAnime()
	{
		window_ResultOpen_anim.Play("Window_Result_Open");
		StartScoreUpAnime();
	}
	

	// スコア上昇アニメーション開始
	private void StartScoreUpAnime()
	{
		// カウントの音
		PlaySEResultCountLoop();

		// The score counts from 0 over countup_time seconds after a countup_time delay. Its
		// completion calls StartGoldUpAnime, so each step in the chain starts only when the
		// previous one finishes.
		CountUpOnLabel(score_lbl, 0, this.displayMissionResultData.MissionResultDataList.ResultDetailData.StageClearData.score, countup_time, countup_time, StartGoldUpAnime);
	}

	// ゴールド上昇アニメーション開始
	private void StartGoldUpAnime()
	{
		// カウントの音
		PlaySEResultCountLoop();

		// The total label, which shows drop plus enemy gold, starts with no delay and has no
		// callback. The drop label waits countup_time before counting, and its completion starts
		// the CP step, so the chain advances about 0.6 s after this call.
		CountUpOnLabel (gold_total_lbl, 0, this.displayMissionResultData.MissionResultDataList.ResultDetailData.dropGold + this.displayMissionResultData.MissionResultDataList.ResultDetailData.enemyGold, countup_time);
		CountUpOnLabel (gold_drop_lbl, 0, this.displayMissionResultData.MissionResultDataList.ResultDetailData.dropGold, countup_time, countup_time, StartCPUpAnime);		
	}

	// コスト上昇アニメーション開始
	private void StartCPUpAnime()
	{
		// カウントの音
		PlaySEResultCountLoop();

		// Follows the same pattern as gold: the total is drop plus enemy CP, and the drop label's
		// completion starts the user exp step.
		CountUpOnLabel (cp_total_lbl , 0, this.displayMissionResultData.MissionResultDataList.ResultDetailData.dropCp + this.displayMissionResultData.MissionResultDataList.ResultDetailData.enemyCp, countup_time);
		CountUpOnLabel (cp_drop_lbl, 0, this.displayMissionResultData.MissionResultDataList.ResultDetailData.dropCp, countup_time, countup_time, StartUserLVUpAnime);
	}

	// 船長経験値上昇アニメーション
	private void StartUserLVUpAnime()
	{
		Debug.Log("User経験値が増加するアニメ");
		// カウントの音
		PlaySEResultCountLoop ();
		// ゲージの音
		PlaySEResultGaugeLoop ();

		// The gained-exp label counts up to after minus before exp with no delay and no callback;
		// the bar coroutine decides when the chain moves on to the ship.
		CountUpOnLabel(this.user_gained_exp_lbl, 0, this.displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.exp - this.displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.exp, this.countup_time, 0, null);
		StartCoroutine(this.CountUpAnimeExp(this.StartShipLVUpAnime));
	}

	/// <summary>
	/// Fills the user bar one exp point per frame. maxValue is the exp span of the current level
	/// from the level table, and nowValue is that span minus nextRestExp. For example, TotalExp 100
	/// at level 5 and 250 at level 6 give maxValue 150, and restExp 40 gives nowValue 110. With 60
	/// exp gained, the bar reaches 150 after 40 frames, wraps to 0 at level 6 with the new span,
	/// then counts the remaining 20. With no exp gained, the loop is skipped and moveState runs at
	/// once.
	/// </summary>
	private IEnumerator CountUpAnimeExp(System.Action moveState)
    {
        Debug.Log("CountUpAnimeExp");

        int nowlv = displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.lv;
		int GetExp = this.displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.exp - this.displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.exp;
		int restExp = this.displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.nextRestExp;
		int maxValue = MasterDataManager.Instance.MUserLvList.Get(nowlv + 1).TotalExp - MasterDataManager.Instance.MUserLvList.Get(nowlv).TotalExp;
		int nowValue = MasterDataManager.Instance.MUserLvList.Get(nowlv + 1).TotalExp - MasterDataManager.Instance.MUserLvList.Get(nowlv).TotalExp - restExp;

		Debug.Log("nowValue=" + nowValue);
        
        user_exp_bar_lbl.text = nowValue + "/" + maxValue;
		this.user_exp_bar_sp.fillAmount = (float)nowValue / (float)maxValue;

        while (GetExp > 0)
        {
            restExp--;
            nowValue++;
            GetExp--;

			Debug.Log("restExp=" + restExp);
			
			Debug.Log("nowValue=" + nowValue);
			
            // Yielding 0 waits one frame, so fill speed depends on frame rate: 60 exp takes 60
            // frames.
            yield return 0;

            // 最大値を超えたらLvアップ
            if(nowValue >= maxValue)
            {
                // On reaching the span, the bar restarts at 0 for the next level, and the span is
                // re-read from the table, so a gain across several levels uses each level's own
                // span.
                nowValue = 0;

                nowlv += 1;

                //経験値最大値(次のレベルまでの経験値) 
                maxValue = MasterDataManager.Instance.MUserLvList.Get(nowlv + 1).TotalExp - MasterDataManager.Instance.MUserLvList.Get(nowlv).TotalExp;

                //残りの経験値を最大値で更新
                restExp = maxValue;

                // The level label is rewritten from the new level with the same "Lv " prefix that
                // setMissionResult uses.
                user_lv_lbl.text = "Lv " + nowlv;
            }

            user_exp_bar_lbl.text = nowValue + "/" + maxValue;
            user_exp_bar_sp.fillAmount = (float)nowValue / (float)maxValue;
        }

        // 終わったら遷移する
        moveState.Invoke();
    }


	// 船長経験値上昇アニメーションを終わったら次の船Lv上昇アニメーションを開始
	private void StartShipLVUpAnime()
	{
		Debug.Log("Ship経験値が増加するアニメ");
		// カウントの音
		PlaySEResultCountLoop ();
		// ゲージの音
		PlaySEResultGaugeLoop ();

		CountUpOnLabel(this.ship_gained_exp_lbl, 0, this.displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.exp - this.displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.exp, this.countup_time, 0, null);

		StartCoroutine(this.CountUpAnimeShipExp(this.EffectEnd));
	}

	/// <summary>
	/// Runs the same per-frame fill as CountUpAnimeExp, but reads its spans from the ship's growth
	/// table through GetTotalExp for this ship id, and it finishes by calling EffectEnd.
	/// </summary>
	private IEnumerator CountUpAnimeShipExp(System.Action MoveState)
    {
		Debug.Log("CountUpAnimeShipExp");

		int nowlv = displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.lv;
		Debug.Log("nowlv=" + nowlv);

		int GetExp = displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.exp - displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.exp;
		Debug.Log("GetExp=" + GetExp);
		int ship_id = displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.ship_id;
		Debug.Log("ship_id=" + ship_id);
		int restExp = displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.nextRestExp;
		Debug.Log("restExp=" + restExp);
		Debug.Log("MasterDataManager.Instance.MShipList.Get(ship_id).MGrow.GetTotalExp(nowlv + 1)=" + MasterDataManager.Instance.MShipList.Get(ship_id).MGrow.GetTotalExp(nowlv + 1));
		Debug.Log("MasterDataManager.Instance.MShipList.Get(ship_id).MGrow.GetTotalExp(nowlv)=" + MasterDataManager.Instance.MShipList.Get(ship_id).MGrow.GetTotalExp(nowlv));

		// For example, GetTotalExp of 200 at nowlv and 300 at nowlv + 1, with nextRestExp 30, give
		// maxValue 100 and a starting nowValue of 70, shown as "70/100" with a fill of 0.7.
		int maxValue = MasterDataManager.Instance.MShipList.Get(ship_id).MGrow.GetTotalExp(nowlv + 1) - MasterDataManager.Instance.MShipList.Get(ship_id).MGrow.GetTotalExp(nowlv);
		Debug.Log("maxValue=" + maxValue);

		int nowValue = MasterDataManager.Instance.MShipList.Get(ship_id).MGrow.GetTotalExp(nowlv + 1) - MasterDataManager.Instance.MShipList.Get(ship_id).MGrow.GetTotalExp(nowlv) - restExp;
		Debug.Log("nowValue=" + nowValue);

        
        ship_exp_bar_lbl.text = nowValue + "/" + maxValue;
		this.ship_exp_bar_sp.fillAmount = (float)nowValue / (float)maxValue;

		Debug.Log("ship_exp_bar_lbl.text=" + ship_exp_bar_lbl.text);

        while (GetExp > 0)
        {
            restExp--;
            nowValue++;
            GetExp--;
			Debug.Log("restExp=" + restExp);
			Debug.Log("nowValue=" + nowValue);
			Debug.Log("maxValue=" + maxValue);
			
            // The level check runs after the yield, so a bar that reaches its span is reset to 0
            // before its label is written, and a full "max/max" label is never displayed.
            yield return 0;
            // 最大値を超えたらLvアップ
			if(nowValue >= maxValue)
			{
				nowValue = 0;

				nowlv += 1;
				
				//経験値最大値(次のレベルまでの経験値) 
				maxValue = MasterDataManager.Instance.MShipList.Get(ship_id).MGrow.GetTotalExp(nowlv + 1) - MasterDataManager.Instance.MShipList.Get(ship_id).MGrow.GetTotalExp(nowlv);

				//残りの経験値を最大値で更新
				restExp = maxValue;

                // Same as the user bar, the level label is rewritten from the new level with the
                // "Lv " prefix.
                ship_lv_lbl.text = "Lv " + nowlv;
			}

			ship_exp_bar_lbl.text = nowValue + "/" + maxValue;
			ship_exp_bar_sp.fillAmount = (float)nowValue / (float)maxValue;
        }

		// 終わったら遷移する
		MoveState();
    }

	// 全ての演出が終わったらポップアップLvUpの表示、表示前だけはLvが上がるステートにしておく
	private void EffectEnd()
	{
		Debug.Log ("EffectEnd");
		// Resets lv_state so CheckLvUpAnimation begins with the user level check. The count and
		// gauge sound loops are started again and repeat until the FSM leaves its current state.
		lv_state = OFFSET_STATE;

		PlaySEResultCountLoop ();
		PlaySEResultGaugeLoop ();

		CheckLvUpAnimation();
	}

	// リザルト後にLvアップがないか確かめる
	private void CheckLvUpAnimation()
	{
		Debug.Log("CheckLvUpAnimation");

		// The checks run in order within one call: user, then ship, then first reward. When a step
		// has nothing to show, its popup is hidden and lv_state jumps to that step's END value, so
		// the next block runs immediately. When a step has a popup, a coroutine is started and
		// lv_state stays unchanged, so later blocks wait for a later call. With no level-ups and
		// no reward, a single call ends at FIRST_REWARD_STATE_END.
		if(lv_state == OFFSET_STATE)
		{
			Debug.Log ("OFFSET_STATE");
			// 船長Lvアップチェック
			if(this.displayMissionResultData.MissionResultDataList.ResultDetailData.BeforeUserData.lv<this.displayMissionResultData.MissionResultDataList.ResultDetailData.AfterUserData.lv)
			{
				if(neo_lv_up_popupui != null )
				{
					neo_lvup_flag = true;
					NeoLvUp_inPopUp.SetActive(true);
				}
				else
				{
					UserLvUp_inPopUp.SetActive(true);
				}

				StartCoroutine("UserLvUpPopUpAnimation");
			}
			else
			{
				if(neo_lv_up_popupui != null )
				{
					NeoLvUp_inPopUp.SetActive(false);
				}
				else
				{
					UserLvUp_inPopUp.SetActive(false);
				}
				lv_state = USER_LVUP_STATE_END;
			}
		}
	
		if(lv_state == USER_LVUP_STATE_END)
		{
			Debug.Log ("USER_LVUP_STATE_END");
			// 船Lvアップチェック
			if(this.displayMissionResultData.MissionResultDataList.ShipDetailData.BeforeShipData.lv<this.displayMissionResultData.MissionResultDataList.ShipDetailData.AfterShipData.lv)
			{
				// With the neo popup, the root is not activated again when neo_lvup_flag shows
				// that the user level-up already used it.
				if(neo_lv_up_popupui != null )
				{
					// ネオ版で親船時は、前にLvアップしているので表示をスルーする
					if(!this.neo_lvup_flag)
					{
						NeoLvUp_inPopUp.SetActive(true);
					}
				}
				else
				{
					ShipLvUp_inPopUp.SetActive(true);
				}

				StartCoroutine("ShipLvUpPopUpAnimation");
			}
			else
			{
				if(neo_lv_up_popupui != null )
				{
					NeoLvUp_inPopUp.SetActive(false);
				}
				else
				{
					ShipLvUp_inPopUp.SetActive(false);
				}

				lv_state = SHIP_LVUP_STATE_END;
			}
		}

		// This block is reached in the same call when neither level rose, or from
		// ShipLvUpPopUpAnimationEnd after the ship popup closes.
		if(lv_state == SHIP_LVUP_STATE_END)
		{
			Debug.Log ("SHIP_LVUP_STATE_END");
			if(this.displayMissionResultData.MissionResultDataList.ResultDetailData.FirstRewardData.Count > 0)
			{
				FirstReward_inPopUp.SetActive(true);
				StartCoroutine("FirstRewardPopUpAnimation");
			}
			else
			{
				FirstReward_inPopUp.SetActive(false);
				// With no first-clear reward, lv_state goes straight to FIRST_REWARD_STATE_END,
				// where the next tap in Update changes the scene.
				lv_state = FIRST_REWARD_STATE_END;
			}
		}

	}

	// 船長Lvアップポップアップ開始処理
	private IEnumerator UserLvUpPopUpAnimation()
	{
	    // ネオ版で表示
		if(neo_lv_up_popupui != null )
		{
			// The neo user popup appears 1 s after its root is enabled, and taps are accepted 0.4
			// s after that. The old popup accepts taps once its open clip ends.
			yield return new WaitForSeconds(1.0f);

			neo_lv_up_popupui.user_popup.SetActive(true);

			yield return new WaitForSeconds(0.4f);
        }
		else
		{
			yield return StartCoroutine(AnimationPlayeEnd(PopUpObj, "Popup_UserLvUp_Open"));
		}
		// Only from this point does Update treat a tap as closing the user popup.
		this.lv_state = USER_LVUP_STATE;
	}

	// 船長Lvアップポップアップ終了処理
	private IEnumerator UserLvUpPopUpAnimationEnd()
	{
		if(neo_lv_up_popupui != null )
		{
            // Fades the neo user popup to transparent over 0.2 s, waits the same length of time,
            // then hides the whole neo root.
            TweenAlpha.Begin(neo_lv_up_popupui.user_popup, 0.2f, 0.0f);

            yield return new WaitForSeconds(0.2f);

			NeoLvUp_inPopUp.SetActive(false);

            yield return null;
        }
		else
		{
			yield return StartCoroutine(AnimationPlayeEnd(PopUpObj, "Popup_UserLvUp_Close"));
			UserLvUp_inPopUp.SetActive(false);
		}

		// Hands control to the result FSM with GO_NEXT, unlike the ship close, which calls
		// CheckLvUpAnimation instead.
		lv_state = USER_LVUP_STATE_END;//2
		fsm.SendEvent("GO_NEXT");
	}


	// （注意、ビューでラベルのカウントを行っているため、カウントの場所の間隔は秒数で管理してねUIアニメーションと制御ここ始めたときのスタート時に指定した座標に自動的に戻す）
	private IEnumerator AnimationPlayeEnd(GameObject AnimeObj, string animeName)
		{

		// アニメーションを指し初め
		AnimeObj.GetComponent<Animation>().Play(animeName);

		// Polls until the clip stops. Yielding a plain value such as 2 waits a single frame in
		// Unity, not two.
		while(AnimeObj.GetComponent<Animation>().isPlaying == true)
		{
			yield return 2;
		}
	}


	// 船Lvアップポップアップ開始処理
	private IEnumerator ShipLvUpPopUpAnimation()
	{
		// When the user popup already used the neo root, the 1 s lead-in is skipped and the ship
		// sub-popup is shown straight away.
		if(neo_lv_up_popupui != null )
		{
			// ネオ版で親船時は、前にLvアップしているので表示をスルーする
			if(!this.neo_lvup_flag)
			{
				// 少し時間を開ける
				yield return new WaitForSeconds(1.0f);
			}

			neo_lv_up_popupui.ship_popup.SetActive(true);

			yield return new WaitForSeconds(0.4f);
        }
		else
		{
			yield return StartCoroutine(AnimationPlayeEnd(PopUpObj, "Popup_ShipLvUp_Open"));
		}

		// From this point, a tap in Update closes the ship popup.
		lv_state = SHIP_LVUP_STATE;
	}

	// 船Lvアップポップアップ終了処理
	private IEnumerator ShipLvUpPopUpAnimationEnd()
	{
		if(neo_lv_up_popupui != null )
		{
            // The neo ship close hides the root at once, with no fade.
            NeoLvUp_inPopUp.SetActive(false);

            yield return null;
        }
		else
		{

			yield return StartCoroutine(AnimationPlayeEnd(PopUpObj, "Popup_ShipLvUp_Close"));
			ShipLvUp_inPopUp.SetActive(false);
		}
		lv_state = SHIP_LVUP_STATE_END;

		// Re-enters CheckLvUpAnimation at SHIP_LVUP_STATE_END, which moves on to the first-clear
		// reward check.
		CheckLvUpAnimation();
	}

	// 初回達成報酬表示処理
	private IEnumerator FirstRewardPopUpAnimation()
	{
		// Taps close the reward popup only after its open clip has finished.
		yield return StartCoroutine(AnimationPlayeEnd(PopUpObj, "Popup_FirstClear_Open"));
		
		lv_state = FIRST_REWARD_STATE;
	}

	// 初回達成報酬終了処理
	private IEnumerator FirstRewardPopUpAnimationEnd()
	{
		// lv_state moves to FIRST_REWARD_STATE_END only after the close clip finishes, and the
		// popup is then hidden; the next tap changes the scene.
		yield return StartCoroutine(AnimationPlayeEnd(PopUpObj, "Popup_FirstClear_Close"));
		lv_state = FIRST_REWARD_STATE_END;

		FirstReward_inPopUp.SetActive(false);
	}

	/// <summary>
	/// The page arguments need at least three entries, and the first three must be strings;
	/// otherwise a UnityException is thrown before the base method is reached.
	/// </summary>
	public override void SetPageMoveArgs(object[] args)
	{
		if( !(args[0] is string) || !(args[1] is string) || !(args[2] is string) )
		{
			throw new UnityException("there is no score or skill use count, rush_count.");
		}

		base.SetPageMoveArgs(args);
	}
	
	// ====================================================
	// [FSM呼び出し用] スコア演出開始
	// ====================================================
	private void OnScoreAnim()
	{	CountUpOnLabel(score_lbl, 0, this.status.score, countup_time, countup_time, ()=>{fsm.SendEvent("GO_NEXT");});}

	// ====================================================
	// [FSM呼び出し用] ゴールド演出開始
	// ====================================================
	private void OnGoldAnim()
	{
		// This is the FSM-driven gold step. The total label runs with no delay and no callback,
		// while the drop label waits countup_time and sends GO_NEXT when it completes.
		CountUpOnLabel (gold_total_lbl, 0, this.status.total_gold, countup_time, 0f);
		CountUpOnLabel (gold_drop_lbl, 0, this.status.drop_gold, countup_time, countup_time, ()=>{fsm.SendEvent("GO_NEXT");});		
	}

	// ====================================================
	// [FSM呼び出し用] CP演出開始
	// ====================================================
	private void OnCpAnim()
	{
		// Uses the same timing as OnGoldAnim: GO_NEXT is sent about 0.6 s after the call, when the
		// drop CP label finishes.
		CountUpOnLabel (cp_total_lbl, 0, this.status.total_cp, countup_time, 0f);
		CountUpOnLabel (cp_drop_lbl, 0, this.status.drop_cp, countup_time, countup_time, ()=>{fsm.SendEvent("GO_NEXT");});
	}

	// ====================================================
	// [FSM呼び出し用] ユーザー経験値演出開始
	// ====================================================
	private void OnUserExpAnim()
	{
		// The gained-exp label has no callback; UserLvUpEff sends GO_NEXT when its last bar tween
		// ends.
		CountUpOnLabel(this.user_gained_exp_lbl, 0, this.status.get_exp, countup_time, 0, null);
		UserLvUpEff ();
	}

	// ====================================================
	// [FSM呼び出し用] 船経験値演出開始
	// ====================================================
	private void OnShipExpAnim()
	{
		// As in the user step, ShipLvUpEff's final tween sends GO_NEXT.
		CountUpOnLabel(this.ship_gained_exp_lbl, 0, this.status.get_ship_exp, countup_time, 0, null);
		ShipLvUpEff ();
	}

	// ====================================================
	// [FSM呼び出し用] Idleステート時のタップ
	// ====================================================
	private void OnTouchIdle()
	{
		// On an idle-state tap, a user level-up opens the level-up popup. Its open coroutine sets
		// lv_state to USER_LVUP_STATE, so the next tap closes it through Update, and the close
		// sends GO_NEXT. With no level-up, the FSM is advanced at once.
		if(this.status.before_lv < this.status.after_lv)
		{
			if(neo_lv_up_popupui != null )
			{
				neo_lvup_flag = true;
				NeoLvUp_inPopUp.SetActive(true);
			}
			else
			{
				UserLvUp_inPopUp.SetActive(true);
			}

			StartCoroutine("UserLvUpPopUpAnimation");
		}
		else
		{
			fsm.SendEvent("GO_NEXT");
		}
	}
	
	// ====================================================
	// [FSM呼び出し用] UserLvUp演出終了タップ
	// ====================================================
	private void OnTouchUserLvUp()
	{
		fsm.SendEvent("GO_NEXT");
	}
	
	// ====================================================
	// レベルアップのポップアップに情報を渡す
	// ====================================================
	protected void SetPopupData()
	{
		// Only the neo popup receives status values here; the old popups are filled by
		// setMissionResultPopUp.
		if(this.neo_lv_up_popupui != null)
			this.neo_lv_up_popupui.SetUserData(this.status.before_lv, this.status.after_lv, this.status.before_cost, this.status.after_cost);
	}
	
	// ====================================================
	// リザルトラベル演出
	// ====================================================
	/// <summary>
	/// Counts the up on label.
	/// </summary>
	/// <param name="target">Target.</param>	ラベルを指定
	/// <param name="start">Start.</param>		スタートの数
	/// <param name="end">End.</param>			エンドの数
	/// <param name="time">Time.</param>		演出の時間
	/// <param name="delay">Delay.</param>		演出のディレイ時間
	/// <param name="end_callback">End callback.</param>　演出が終わったときに処理
	private void CountUpOnLabel(UILabel target, int start, int end, float time, float delay = 0f, System.Action end_callback = null)
	{
		// Starts one LeanTween float tween on this GameObject from start to end, lasting time
		// seconds after delay. Each update writes the value truncated toward zero by the int cast,
		// and end_callback runs on completion.
		LeanTween.value(this.gameObject, (float newvalue)=>{target.text = ((int)newvalue).ToString();}, start, end, time).setDelay(delay).setOnComplete(end_callback);
		
	}
	
	/// <summary>
	/// Counts the up on exp bar label.
	/// </summary>
	/// <param name="target">Target.TextLabel</param>
	/// <param name="start">Start.初期値</param>
	/// <param name="end">End.終了値</param>
	/// <param name="maxvalue">Maxvalue.レベルMax値</param>
	/// <param name="time">Time.演出時間</param>
	/// <param name="delay">Delay before the count starts, the same as its bar sweep's.</param>
	/// <param name="end_callback">End callback.終了後の処理</param>
	private void CountUpOnExpBarLabel(UILabel target, int start, int end, int maxvalue, float time, float delay, System.Action end_callback = null)
	{
		// Uses the same tween as CountUpOnLabel but writes "value/maxvalue", with maxvalue fixed
		// for the whole tween.
		LeanTween.value(this.gameObject, (float newvalue)=>{target.text = ((int)newvalue).ToString() + "/" + maxvalue.ToString();}, start, end, time).setDelay(delay).setOnComplete(end_callback);
	}
	
	// ====================================================
	// ゲージレベルアップ演出
	// ====================================================
	// ユーザー経験値演出
	private void UserLvUpEff()
	{
		// Schedules every user bar tween up front without waiting. Each gained level gets a 0.5 s
		// segment that fills the bar to 1, and segment i starts after i × 0.5 s. For example,
		// going from 80/100 at Lv 4 to 30/120 at Lv 5: the bar runs 0.8→1 and the label 80→120
		// "/120" from 0 s, then the bar runs 0→0.25 and the label 0→30 from 0.5 s, and GO_NEXT is
		// sent at 1.0 s.
		int diff_lv = status.after_lv - status.before_lv;
		float start = (float)status.before_exp / status.before_max_exp;
		float end = (float)status.after_exp / status.after_max_exp;
		
		float duration = 0.5f;
		float delay = 0f;
		
		int s_user_label = status.before_exp;
		int e_user_label = status.after_exp;
		
		if(diff_lv > 0)
		{
			for(int i=0; i<diff_lv; i++)
			{
				ExpBarMoving(this.user_exp_bar_sp, start, 1f, duration, duration * delay);
				// Each level segment's label counts up to after_max_exp, and on completion it sets
				// the level label directly to after_lv.
				CountUpOnExpBarLabel(this.user_exp_bar_lbl, s_user_label, status.after_max_exp, status.after_max_exp, duration, duration * delay, ()=>{this.user_lv_lbl.text = "Lv " + status.after_lv;});
				// After the first segment, every later one starts from an empty bar and a label of
				// 0.
				start = 0f;
				s_user_label = 0;
				delay += 1f;
			}
		}
		
		// The final segment runs from the last start value to the after ratio. With no level
		// change it is the only segment; for example, 30/120 to 60/120 fills 0.25→0.5.
		ExpBarMoving(this.user_exp_bar_sp, start, end, duration, duration * delay);
		CountUpOnExpBarLabel(this.user_exp_bar_lbl, s_user_label, e_user_label, status.after_max_exp, duration, duration * delay, ()=>{fsm.SendEvent("GO_NEXT");});
	}
	
	// 船経験値演出
	private void ShipLvUpEff()
	{
		// The ship version of UserLvUpEff uses 1 s segments, so segment i starts after i seconds.
		// The level segments' labels count over countup_time, while their bars take the full
		// second.
		int diff_lv = status.after_ship_lv - status.before_ship_lv;
		float start = (float)status.before_ship_exp / status.before_ship_max_exp;
		float end = (float)status.after_ship_exp / status.after_ship_max_exp;
		
		float duration = 1f;
		float delay = 0f;
		
		int s_ship_label = status.before_ship_exp;
		int e_ship_label = status.after_ship_exp;
		
		int target_lv = 0;
		
		if(diff_lv > 0)
		{
			for(int i=0; i<diff_lv; i++)
			{
				ExpBarMoving(this.ship_exp_bar_sp, start, 1f, duration, duration * delay);
				target_lv = status.before_ship_lv;
				CountUpOnExpBarLabel(this.ship_exp_bar_lbl, s_ship_label, status.after_ship_max_exp, status.after_ship_max_exp, countup_time, duration * delay, ()=>{ship_lv_lbl.text = "Lv " + target_lv;});
				start = 0f;
				s_ship_label = 0;
				delay += 1f;
			}
		}
		
		// The final segment starts after diff_lv seconds, and its label's completion sends
		// GO_NEXT.
		ExpBarMoving(ship_exp_bar_sp, start, end, duration, duration * delay);
		target_lv = status.after_ship_lv;

		CountUpOnExpBarLabel(this.ship_exp_bar_lbl, s_ship_label, e_ship_label, status.after_ship_max_exp, duration, duration * delay, ()=>{fsm.SendEvent("GO_NEXT");});
	}

	/// <summary>
	/// Tweens a bar's fillAmount. Whenever the tweened value equals exactly 1, the level-up clip
	/// for the matching bar is restarted, with the bar identified by reference, so level segments,
	/// which end at 1, can trigger it.
	/// </summary>
	private void ExpBarMoving(UISprite target, float start, float end, float time, float delay)
	{
		LeanTween.value(
			this.gameObject, 
			(float newvalue)=>
			{
				target.fillAmount = newvalue;
				// ゲージがMAXになったらアニメーション
				if(newvalue == 1f)
				{
					if(target == user_exp_bar_sp)
					{
						user_lv_up_anim.Restart ("UserLvUp");
					}
					else if(target == ship_exp_bar_sp)
					{
						ship_lv_up_anim.Restart ("ShipLvUp");
					}
				}
			}, start, end, time).setDelay(delay);
	}

	/// <summary>
	/// Calls callback immediately, then again every time_span seconds, or every frame when
	/// time_span is 0, for as long as the FSM's active state name equals the one recorded at the
	/// start.
	/// </summary>
	IEnumerator LoopActionUntilNextState(System.Action callback, float time_span = 0f)
	{
		current_state = fsm.ActiveStateName;

		while(current_state.Equals(fsm.ActiveStateName))
		{
			callback();

			yield return time_span > 0f ?  new WaitForSeconds(time_span) : null;
		}
	}

	/// <summary>
	/// The count tick repeats every 0.05 s until the FSM changes state.
	/// </summary>
	private void PlaySEResultCountLoop()
	{
		// チュートリアルの時はSEを流さない
		if(BaseSingleton<GameWork>.Instance.mypage_work.tutorial_type != MyPageWork.TUTORIAL_TYPE.TRIAL)
			StartCoroutine( LoopActionUntilNextState(()=>{ SoundManager.PlayResultCount(); }, 0.05f) );
	}
	
	/// <summary>
	/// The gauge tick repeats every 0.1 s, half the rate of the count loop.
	/// </summary>
	private void PlaySEResultGaugeLoop()
	{
		// チュートリアルの時はSEを流さない
		if(BaseSingleton<GameWork>.Instance.mypage_work.tutorial_type != MyPageWork.TUTORIAL_TYPE.TRIAL)
			StartCoroutine( LoopActionUntilNextState(()=>{ SoundManager.PlayResultGauge(); }, 0.1f) );
	}
}
