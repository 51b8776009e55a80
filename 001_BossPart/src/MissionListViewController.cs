/*
 * Shows the stage list for one mission and sends the player on to web pages from it. OnEnable
 * reads the space, mission and tips IDs from the page arguments and requests the mission's stages
 * from the server. The reply becomes displayStageListData, which every later step reads. After the
 * old grid children are destroyed, SetMissionList makes one button per stage and fills in the AP
 * gauge, the title and description, the reward ship or blueprint panel, the back buttons and any
 * tips or notice popup. The button handlers write a URL into GameWork and switch to the simple web
 * view scene.
 */
using System;
using System.Collections;
using UnityEngine;

//ミッション内ステージ一覧
public class MissionListViewController : BaseViewController
{
	/// <summary>
	/// Used only by SetUI, which hands it the quest stage resolved from PageMoveArgs and asks it to
	/// load, set AP, fill and sort.
	/// </summary>
	public MissionlistBaseUI ui;

	public PlayMakerFSM fsm;

	public GameObject popupWindowPanel;

	public GameObject alertPopUpWindow;

	public GameObject popUpWindow;

	public GameObject apPopUpWindow;

    /// <summary>
    /// Width of this sprite is set from the AP ratio times GAUGE_LENGTH in SetMissionList.
    /// </summary>
    public UISprite apGauge;
    public UILabel apGaugeLabel;

    //ステージ名表示
    public GameObject MissionLabelObj;
    //クリアステージ数表示
    public UILabel clearStageLabel;

    //達成報酬船表示オブジェクト
    public GameObject shipObject;
    //建造設計図表示オブジェクト
    public GameObject designDrawingsObject;
    //達成報酬船・建造設計図用のヘッダー(説明分)
    public GameObject explainObject;
    //ステージ一覧から戻るボタンオブジェクト
    public GameObject flashBackButton;
    /// <summary>
    /// Used in place of flashBackButton, together with bonusListButton, when the server reply has
    /// IsReward set to a nonzero value.
    /// </summary>
    public GameObject flashBackButtonWithBonus;
    public GameObject bonusListButton;
    //ミッション名
    public UILabel missionName;
    //説明文
    public UILabel missionExplain;
    //説明文（船の表示がない場合）
    public UILabel missionExplainNotDisplayShip;
    //ミッションID
    private string missionID;
    //海域ID
    private string airSpaceID;
    //tipsID
    private string tipsID;

    /// <summary>
    /// May be left unassigned, so SetMissionList checks it for null before setting the title. The
    /// static global::MissionManager.instance is used elsewhere for the back button and scene
    /// changes.
    /// </summary>
    public MissionManager MissionManager;

	public BaseSceneManager basescenemanager;

    /// <summary>
    /// Kept inactive from OnEnable until SetMissionPointWithList has built the buttons, so a
    /// half-filled list is never shown.
    /// </summary>
    public GameObject stageListObject;
    public GameObject stageGuideObject;

    /// <summary>
    /// SetUI hides these while user data is loading and shows them again afterward.
    /// </summary>
    public GameObject[] anchor;

    public TextAsset testStageListData;
    //ミッション単位
    public StageListModel displayStageListData;

    /// <summary>
    /// Parent of the stage buttons. OnDisable and the reply in OnEnable destroy its children, and
    /// SetMissionList adds new ones.
    /// </summary>
    public UIGrid grid;

    //背景画像
    public GameObject BackGround;

    /// <summary>
    /// Holds the event banner and a LimitMissionBanner component. It is shown only when the mission
    /// has an explanation image.
    /// </summary>
    public GameObject missionObj;
    public UITexture missionBanner;

    public GameObject missionPointInfoObj;

    /// <summary>
    /// Button template cached by LoadPrefab, so the resource is loaded at most once per instance
    /// until OnDestroy clears it.
    /// </summary>
    private GameObject prefab;

    /// <summary>
    /// Gauge width at full AP. For example, 45 AP of 90 gives a ratio of 0.5 and a width of 135.
    /// </summary>
    public const float GAUGE_LENGTH = 270f;

	/// <summary>
	/// デフォルトのBGM
	/// </summary>
	protected override string DefaultBGM{ get { return "bgm_1001"; } }

    /// <summary>
    /// awake
    /// </summary>
    public override void Awake()
	{
	}

    /// <summary>
    /// enable
    /// </summary>
    protected override void OnEnable()
	{
		// Back navigation stays off while the list loads. It is turned back on at the end of
		// SetMissionList.
		basescenemanager.IsBackEnabled = false;

        MyPageSceneManager.PushSceneRemoveAndCheck();

        // Hides the list and guide until SetMissionPointWithList turns them on after the buttons
        // are built.
        stageListObject.SetActive(false);
        stageGuideObject.SetActive(false);
        GameObject.Find("TopCamera").transform.FindChild("Top").transform.gameObject.SetActive(true);

		base.OnEnable();

        // Loading overlay stays up until the end of SetMissionList.
        BaseSingleton<Loading>.Instance.SetActive(true);

        if (MyPageSceneManager.GetCurrentScene().pageArgs == null)
        {
            BaseSingleton<MissionWork>.Instance.MoveWorkObjList = MyPageSceneManager.GetCurrentScene().pageArgs;

            BaseSingleton<MissionWork>.Instance.SceneString = MyPageSceneManager.GetCurrentScene().sceneName;
            BaseSingleton<MissionWork>.Instance.PageString = MyPageSceneManager.GetCurrentScene().pageName;
        }

        // With no page_move_args, the IDs come from the current scene's pageArgs. Index 2 is the
        // mission, 3 is the space and 4 is the tips ID. A null tips slot becomes "0", which later
        // means no tips popup.
        if (page_move_args == null)
        {
            this.airSpaceID = MyPageSceneManager.GetCurrentScene().pageArgs[3].ToString();
            this.missionID = MyPageSceneManager.GetCurrentScene().pageArgs[2].ToString();
            if (MyPageSceneManager.GetCurrentScene().pageArgs[4] != null)
            {
                this.tipsID = MyPageSceneManager.GetCurrentScene().pageArgs[4].ToString();
            }
            else
            {
                this.tipsID = "0";
            }
        }
        else
        {
            // Same slot layout as pageArgs. The space and mission are read with "as string", so a
            // non-string value there gives null rather than an exception.
            this.airSpaceID = page_move_args[3] as string;
            this.missionID = page_move_args[2] as string;
            if (page_move_args[4] != null)
            {
                this.tipsID = page_move_args[4].ToString();
            }
            else
            {
                this.tipsID = "0";
            }
        }
		
        // Passes the three IDs to the server. The success callback builds the model and starts the
        // list build, and errors are ignored, so the loading overlay stays shown.
        BaseSingleton<GameApiManager>.Instance.GetMissionStage(
            airSpaceID,
            missionID,
            tipsID,
            result =>
            {

                displayStageListData = new StageListModel();
                displayStageListData.SetData(((JsonWrapper)result).Dic);

                if (grid.gameObject.transform.IsChildOf(grid.gameObject.transform))
                {
                    // Destroy only takes effect at the end of the frame, so the children still
                    // exist here. ChildDestroyEnd waits until they are gone before adding new
                    // buttons.
                    foreach (Transform n in grid.gameObject.transform)
                    {
                        Destroy(n.gameObject);
                    }
                    StartCoroutine(ChildDestroyEnd());
                }
                else
                {
                    StartCoroutine(SetMissionPointWithList());
                }
                //関係者無しのシーンを一つ削除
                if (MyPageSceneManager.GetPrevScene().pageName == displayStageListData.MissionDataVal.Tap_Url)
                {
                    MyPageSceneManager.sceneStack.Pop();
                }
            },
            error =>
            {
            });

    }


    /// <summary>
    /// Clears the built buttons and hides the banner and point panels so that the next OnEnable
    /// starts from an empty grid.
    /// </summary>
    void OnDisable()
    {
        if (grid.gameObject.transform.IsChildOf(grid.gameObject.transform))
        {
            foreach (Transform n in grid.gameObject.transform)
            {
                Destroy(n.gameObject);
            }
        }
        if (missionObj != null)
        {
            missionObj.SetActive(false);
        }
        if (missionPointInfoObj != null)
        {
            missionPointInfoObj.SetActive(false);
        }
    }

    //■効果時間が終了した時の通知を受けとる
    void OnBonusTimeEnd()
    {
        // Nulling the image first means a bonus-end banner refresh always downloads the image from
        // the new reply.
        displayStageListData.MissionDataVal.Explanation_Image = null;
        //データを再取得して画像を再取得しに行く
        BaseSingleton<GameApiManager>.Instance.GetMissionStage(
            airSpaceID,
            missionID,
            tipsID,
            result =>
            {
                DebugUtils.Log("API Text=" + ((JsonWrapper)result).Text);

                displayStageListData = new StageListModel();
                displayStageListData.SetData(((JsonWrapper)result).Dic);

                StartCoroutine(UpdateEventBanner());

            },
            error =>
            {
                //異常系なので何も行わず
                return;
            }
            );
    }

    /// <summary>
    /// Polls once per frame until the current model has an explanation image, then starts the
    /// download into missionBanner.
    /// </summary>
    IEnumerator UpdateEventBanner()
    {
        while (displayStageListData.MissionDataVal.Explanation_Image == null)
        {
            yield return null;
        }
        // 画像セット
        StartCoroutine(SetImage(displayStageListData.MissionDataVal.Explanation_Image));
    }

    /// <summary>
    /// Loads the stage button prefab from Resources on the first call and reuses it afterward.
    /// SetMissionList calls it before instantiating.
    /// </summary>
    public void LoadPrefab()
	{
		if (prefab == null) 
		{
			prefab = ResourceLoader.Load<GameObject>("Prefabs/Mission/Prepare/Button_StageList"); 

		}
	}

    /// <summary>
    /// Waits frame by frame until the grid has no children left, so that the old and new buttons
    /// are never mixed, then builds the new list.
    /// </summary>
    IEnumerator ChildDestroyEnd()
    {
        while (grid.gameObject.transform.childCount != 0)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return 5;
        

        StartCoroutine(SetMissionPointWithList());
    }


    /// <summary>
    /// Builds the buttons and waits two frames so the grid can lay them out. It then shows the
    /// list, sets up the banner and resets the scroll view after one more frame.
    /// </summary>
    IEnumerator SetMissionPointWithList()
    {
        SetMissionList();

        yield return null;
        yield return null;

        //location 1400 0 0にリポジションしたGridを表示するためのScrollView取得
        var scroll = grid.transform.parent.GetComponent<UIScrollView>();

        //本体。船の画像とかも全部この中にあるため全体
        stageListObject.SetActive(true);
        //探すところのガイド
        stageGuideObject.SetActive(true);

        //ミッション単位
        StageListModel.MissionData missionDataVal = displayStageListData.MissionDataVal;
        //説明文画像が無い場合は帯画像&ポイント管理オブジェクトを非表示
            if (!String.IsNullOrEmpty(missionDataVal.Explanation_Image))
        {
            // Clearing mainTexture first keeps the previous mission's banner from showing while
            // the new one downloads.
            missionObj.SetActive(true);

            //画像を持つオブジェクトをNullにして再度呼びなおす
            missionBanner.mainTexture = null;

            // 画像セット
            StartCoroutine(SetImage(missionDataVal.Explanation_Image));

            //ポイント管理オブジェクトの場合
            if (displayStageListData.EventMissionDataList != null)
            {
                // The point panel and LimitMissionBanner are set up only when the reply carries
                // event mission data, and only inside the banner branch.
                missionPointInfoObj.SetActive(true);
                //ミッション管理オブジェクト初期化
                missionObj.GetComponent<LimitMissionBanner>().SetInfo(displayStageListData.EventMissionDataList);
            }
        }

        yield return null;

        // Done after the extra frame so the scroll view measures the repositioned grid.
        scroll.ResetPosition();
    }

    IEnumerator SetImage(string explanationImage)
    {
        var path = EnvironmentConfig.ImageHostURL + "/" + explanationImage;
        WWW www = new WWW(path);
        yield return www;
        if (www.error == null)
        {
            missionBanner.mainTexture = www.texture;
        }
        else
        {
            DebugUtils.LogError("banner path not found:" + path);
        }
    }

    /// <summary>
    /// Makes one button per entry in StageDataList, using the stage master row for its icon and
    /// name. It then fills the mission-level UI from the MMission master and the reply. If the
    /// mission master is missing, it switches to the error web view and returns early.
    /// </summary>
    public void SetMissionList()
    {
        //測量
        int stageCount = displayStageListData.StageDataList.Count;

		// The prefab must be loaded before Instantiate, because Instantiate would fail on a null
		// prefab.
		LoadPrefab();
        for (int i = 0; i < stageCount; i++)
        {
            GameObject buttonObject = (GameObject)Instantiate(prefab);

            //リストのオブジェクト名にそれっぽいIDを設置してA地点などでの検索を容易にします(◎∇◎)
            buttonObject.name = "Button_MissionList" + displayStageListData.StageDataList[i].Id;

            buttonObject.transform.parent = grid.transform;
            buttonObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            // Starting position only, at cellHeight times the index. For example, cellHeight 100
            // and i = 3 gives y = 300. grid.repositionNow after the loop lays the buttons out
            // again.
            float ObjPosYNum = grid.cellHeight * i;
            buttonObject.transform.localPosition = new Vector3(0, ObjPosYNum, 0);

            StageListButton stageListButtonUI = buttonObject.GetComponent<StageListButton>();
            
            int buff;
            MMissionStage master = new MMissionStage();
            // Stage master row looked up by the stage Id from the server. Its Icon, IconViewType
            // and Name drive the button's number, badge and title.
            master = MasterDataManager.Instance.MMissionStagList.Get(displayStageListData.StageDataList[i].Id);

            stageListButtonUI.basescenemanager = this.basescenemanager;
            stageListButtonUI.crossBornSprite.gameObject.SetActive(false);
            // A numeric Icon is drawn as two digit sprites. For example, "12" gives
            // missionselect_num_1 and missionselect_num_2, and "7" gives missionselect_num_0 and
            // missionselect_num_7. The EX marker is shown only when Icon is exactly "EX".
            bool isNumberIcon = Int32.TryParse(master.Icon, out buff);
            if (isNumberIcon)
            {
                //ステージ数値　　十の位
                stageListButtonUI.stageNo_10.spriteName = "missionselect_num_" + (int.Parse(master.Icon) / 10).ToString();
                //ステージ数値　　一の位
                stageListButtonUI.stageNo_1.spriteName = "missionselect_num_" + (int.Parse(master.Icon) % 10).ToString();
            }
            else
            {
                if (master.Icon == "EX")
                {
                    stageListButtonUI.stageEX.SetActive(!isNumberIcon);
                }
            }
            // The digit sprites are hidden for any non-numeric icon, including "EX".
            stageListButtonUI.stageNo_10.transform.gameObject.SetActive(isNumberIcon);
            stageListButtonUI.stageNo_1.transform.gameObject.SetActive(isNumberIcon);

            //日程表アイコン札表示
            stageListButtonUI.SetIconView(master.IconViewType);

            // 海域IDを持たせておく
            stageListButtonUI.SpaceID = airSpaceID;
            //ミッションIDを持たせておく
            stageListButtonUI.MissionID = missionID;
            //名称
            stageListButtonUI.stageName.text = master.Name;
            //タイトルロゴ
            stageListButtonUI.campaign.text = displayStageListData.StageDataList[i].Campaign_Name;

            //必要APを持たせておく
            stageListButtonUI.useAp.text = displayStageListData.StageDataList[i].Use_Ap.ToString();

            //ExtraStoryID
            stageListButtonUI.story_id = displayStageListData.StageDataList[i].Story_id;

            //Ap用ポップアップ
            stageListButtonUI.apPopupObj = apPopUpWindow;

            //日替わりステージ オブジェクト取得
            if (displayStageListData.StageDataList[i].Is_Daily_Unplayable == 1  //日替わりステージ
             || displayStageListData.StageDataList[i].Check_Condition == 0)     //編成条件チェック数
            {
                DebugUtils.Log("Is_Daily_Unplayable = " + displayStageListData.StageDataList[i].Is_Daily_Unplayable);
                DebugUtils.Log("Check_Condition = " + displayStageListData.StageDataList[i].Check_Condition);

                //ボタン用Collider取得
                stageListButtonUI.missionBtnGO.GetComponent<Collider>().enabled = false;
                //ラベル変更
                stageListButtonUI.missionBtnGO.transform.FindChild("Label").GetComponent<UILabel>().text = "出航できません";
            }

            // Copies the account AP, recovery item count and crystals into MissionWork. These are
            // written on every pass with the same values, so they are not set at all when the
            // stage list is empty.
            BaseSingleton<MissionWork>.Instance.ApNowCnt = displayStageListData.Ap;
            BaseSingleton<MissionWork>.Instance.ApRecoveryCnt = displayStageListData.ItemDataVal.Count;
            BaseSingleton<MissionWork>.Instance.CrystalCnt = displayStageListData.Crystal;

            //クリアフラグ
            stageListButtonUI.clearSprite.gameObject.SetActive(displayStageListData.StageDataList[i].Clear_Flag > 0);
            
            //直前ステージ情報画像
            stageListButtonUI.iconInformationObj.transform.gameObject.SetActive(displayStageListData.StageDataList[i].Condition != "なし");
            
            //選択ステージ名を持たせておく
            stageListButtonUI.informationExplain = "『" + master.Name + "』";
            //ステージ開放条件を持たせておく
            stageListButtonUI.informationCondition = displayStageListData.StageDataList[i].Condition;
            //EXステージBOSS属性を持たせておく
            stageListButtonUI.informationBossEleMent = displayStageListData.StageDataList[i].Boss_Element;
            stageListButtonUI.autoFlag = displayStageListData.StageDataList[i].AutoFlag;

            //素材ドロップ情報
            int cnt = displayStageListData.StageDataList[i].Requirement_DropList.Count - displayStageListData.StageDataList[i].DropRequirementCnt;
            //素材ドロップ数
            stageListButtonUI.iconDropObj.transform.gameObject.SetActive(cnt > 0);
            if (stageListButtonUI.iconDropObj.transform.gameObject.activeSelf)
            {
                stageListButtonUI.dropCntLabel.text = cnt.ToString();
            }

            //すべてのリストオブジェクトはGridに直接くっつける
            stageListButtonUI.transform.parent = grid.transform;
        }
        // Has the UIGrid lay out all new children on its next update, replacing the manual
        // positions above.
        grid.repositionNow = true;

        //親子パネルナビで保持していたミッションIDからマスター情報を取得する
        MMission missionMaster = MasterDataManager.Instance.MMissionList.Get(displayStageListData.Mission_Id);

        //取得に失敗した時は異常エラーページに遷移
        if (missionMaster == null)
        {
            // With no master row for the mission, the error page is opened. The early return skips
            // the steps at the end that hide loading and re-enable back.
            BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.ErrorPageURL;
            TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW);
            return;
        }

        missionName.text = missionMaster.Name;
        // Label reads the current AP, colored by SetApCol, then "/" and the maximum. The maximum
        // and IsMaxApCheck are also stored in MissionWork.
        apGaugeLabel.text = ColorDefine.SetApCol(displayStageListData.Ap) + "/" + displayStageListData.Max_Ap.ToString();
        BaseSingleton<MissionWork>.Instance.MaxApNowCnt = displayStageListData.Max_Ap;
        BaseSingleton<MissionWork>.Instance.IsMaxApCheck = displayStageListData.IsMaxApCheck;
        // Float division, so AP above the maximum gives a ratio over 1, which is then clamped. For
        // example, 120 of 100 gives 1.2, clamped to 1 for a 270-wide gauge. A maximum of 0 with
        // positive AP gives infinity, which the same clamp turns into full width.
        float apNum = (float)displayStageListData.Ap / (float)displayStageListData.Max_Ap;

        //1.0を超えている場合は表示上最大にする
        if (apNum > 1.0f)
        {
            apNum = 1.0f;
        }

        // Width is truncated to an int, and the height is fixed at 14.
        apGauge.SetDimensions((int)(GAUGE_LENGTH * apNum), 14);

        //ステージ名を表示する初期設定
        MissionLabelObj.SetActive(true);
        clearStageLabel.gameObject.SetActive(true);
        //ステージはあるかをチェック
        if (missionMaster.Type == (int)MMission.MissionType.MISSION_TYPE_ADVENT)
        {
            //異形化のステージ
            clearStageLabel.text = displayStageListData.clear_cnt.ToString() + "/" + BaseSingleton<MissionWork>.Instance.TotalStageCount_Work.ToString();
        }
        else
        {
            //ステージ一覧ラベル削除
            MissionLabelObj.SetActive(false);
            clearStageLabel.gameObject.SetActive(false);
        }
        
        //達成報酬船 非表示
        shipObject.SetActive(false);
        //建造設計図 非表示
        designDrawingsObject.SetActive(false);
        //説明文 非表示
        explainObject.SetActive(false);


        //説明文
        missionExplainNotDisplayShip.transform.gameObject.SetActive(false);

        //戻るボタン制御
        if (displayStageListData.IsReward != 0)
        {
            flashBackButton.SetActive(false);
            flashBackButtonWithBonus.SetActive(true);
            bonusListButton.SetActive(true);
        }
        else
        {
            flashBackButton.SetActive(true);
            flashBackButtonWithBonus.SetActive(false);
            bonusListButton.SetActive(false);
        }

        string MissionDescription = string.Empty;

        // 半角回避 
        if (missionMaster.Description.Length > 0)
        {
            MissionDescription = NameColorConvertRGB.ChangeNameColorRGB(missionMaster.Description);
        }

        // An ADVENT mission with a nonzero ShipPlanId shows the reward ship. A BLUEPRINT mission
        // with a nonzero ShipPlanId shows the blueprint. Any other mission shows only the plain
        // description label.
        if (missionMaster.Type == (int)MMission.MissionType.MISSION_TYPE_ADVENT && missionMaster.ShipPlanId != 0)
        {
            //説明文(達成報酬艦あり)
            missionExplain.text = MissionDescription;

            //説明文表示
            explainObject.SetActive(true);

            //達成報酬艦設定
            shipObject.GetComponent<ShipSetting>().SetShipSettingData(displayStageListData.MissionDataVal.ship_plan_id);

            //達成報酬船 表示
            shipObject.SetActive(true);
        }
        //建造設計図
        else if (missionMaster.Type == (int)MMission.MissionType.MISSION_TYPE_BLUEPRINT && missionMaster.ShipPlanId != 0)
        {
            //説明文(達成報酬艦あり)
            missionExplain.text = MissionDescription;

            //説明文表示
            explainObject.SetActive(true);

            //設計図艦設定
            designDrawingsObject.GetComponent<DesignDrawings>().SetDesignDrawingData(displayStageListData.MissionDataVal.ShipPlanData);

            //建造設計図 表示
            designDrawingsObject.SetActive(true);
        }
        else
        {
            //説明文
            missionExplainNotDisplayShip.text = MissionDescription;
            missionExplainNotDisplayShip.transform.gameObject.SetActive(true);
        }
        
        if (MissionManager != null)
        {
            MissionManager.SetTitle(missionMaster.Name);
			MissionManager.SetTitleMessage(global::MissionManager.MessageLabel.MISSON_LIST);
        }

		//チュートリアルTips & Pptアラートの制御
		if (tipsID != "0" && tipsID != string.Empty)
        {
			alertPopUpWindow.SetActive(true);
            
            if (displayStageListData.TipDataVal == null)
            {
                //内容ハードコート
                alertPopUpWindow.GetComponent<AlertInformation>().titleLabel.text = "部隊編成をしよう！";
                alertPopUpWindow.GetComponent<AlertInformation>().messageLabel.text = "部隊に強力な船員を配置することで勝ちやすくなるよ！\n新しい船員は紹介所で紹介してもらおう！";
                Debug.Log("Tips=Null");
            }else
            {
                alertPopUpWindow.GetComponent<AlertInformation>().titleLabel.text = displayStageListData.TipDataVal.Name;
                alertPopUpWindow.GetComponent<AlertInformation>().messageLabel.text = displayStageListData.TipDataVal.Description;
            }
			global::MissionManager.instance.BackButtonOff();

            //通常は page_move_args には数字の文字列が入る
            //tutorial_step が入ったら tutorial_key が入る形
            if (page_move_args == null)
            {
                // Writes "0" back into the tips slot of whichever argument array was read in
                // OnEnable. A later enable then reads "0" and skips the tips popup.
                if (MyPageSceneManager.GetCurrentScene().pageArgs[4] != null)
                {
                    MyPageSceneManager.GetCurrentScene().pageArgs[4] = "0";
                }
            }
            else
            {
                Debug.Log("page_move_args != null");
                if (page_move_args[4] != null)
                {
                    page_move_args[4] = "0";
                }
            }

            //使い回すと文章が表示されないため、以下の項目を初期化しておく
			tipsID = "0";
		}

        //告知ポップ
        if (displayStageListData.PopDataList != null)
        {
            alertPopUpWindow.SetActive(true);
            Debug.Log("displayStageListData.PopDataVal.Name="+displayStageListData.PopDataList.Title);
            Debug.Log("displayStageListData.PopDataVal.Description=" + displayStageListData.PopDataList.MessageList[0].ToString());
            alertPopUpWindow.GetComponent<AlertInformation>().titleLabel.text = displayStageListData.PopDataList.Title;
            string buff = NameColorConvertRGB.ChangeNameColorRGB(displayStageListData.PopDataList.MessageList[0].ToString());
            alertPopUpWindow.GetComponent<AlertInformation>().messageLabel.text = buff;
            global::MissionManager.instance.BackButtonOff();
        }

        // Reached only after the master row was found. Loading is hidden and back is re-enabled
        // once everything is filled.
        BaseSingleton<Loading>.Instance.SetActive(false);

        // モーダルフラグを戻しておく
        basescenemanager.IsBackEnabled = true;
    }


    public override void SetPageMoveArgs(object[] args)
    {
        base.SetPageMoveArgs(args);
    }

    /// <summary>
    /// Hides the anchors until UserDataManager finishes loading. It then resolves PageMoveArgs[0]
    /// as an MQuestStage or as an int ID looked up in the master. Any other type leaves data null
    /// when it is passed to the UI.
    /// </summary>
    IEnumerator SetUI()
    {
        foreach (GameObject obj in anchor)
        {
            obj.SetActive(false);
        }
        while (BaseSingleton<UserDataManager>.Instance.NowLoading)
        {
            yield return null;
        }
        foreach (GameObject obj in anchor)
        {
            obj.SetActive(true);
        }
        BaseSingleton<Loading>.Instance.SetActive(false);
        MQuestStage data = null;
        if (PageMoveArgs[0] is MQuestStage)
        {
            data = PageMoveArgs[0] as MQuestStage;
        }
        else if (PageMoveArgs[0] is int)
        {
            data = MasterDataManager.Instance.MQuestStageList.Get((int)PageMoveArgs[0]);
        }
        ui.LoadPrefab();
        ui.SetAp();
        ui.SetInfo(data, this);
        ui.Sort();
    }

    void ToDrop()
    {
        // Runs the scene change as a coroutine that yields one frame after requesting it.
        StartCoroutine(InnerToDrop());

    }

    IEnumerator InnerToDrop()
    {
        // Reads the area from the MissionListButtonUI on the parent of the clicked object.
        // Animation is stopped before switching to the DROP page with that area.
        MQuestArea data = clicked_obj.transform.parent.GetComponent<MissionListButtonUI>().data;
        ui.isAnimate = false;
        global::MissionManager.instance.ChangeScenes(global::MissionManager.PageName.DROP, new object[] { data });
        yield return null;
    }

    void ToRanking()
    {
        MQuestArea data = clicked_obj.transform.parent.GetComponent<MissionListButtonUI>().data;


        // Builds the ranking URL from the clicked area. For example, stage 3 and area 7 give
        // "/quest/rankingWeekly?stage_id=3&area_id=7", followed by method=4 and the current space
        // and mission IDs.
        string rankingUrl = EnvironmentConfig.BaseURL + string.Format("/quest/rankingWeekly?stage_id={0}&area_id={1}", data.StageId, data.Id);

        // パラメータ付きでランキングページに遷移
        string url = rankingUrl;
        url += "&method=4"; //遷移元照合で使う
        url += "&space_id=" + airSpaceID;
        url += "&mission_id=" + missionID;
        BaseSingleton<GameWork>.Instance.simple_webview_url = url;
        MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, url);
    }

    void ToEventPage()
    {
        // Opens the event mission page only if the stage master has at least one stage of the
        // EVENT type.
        MQuestStage stage = MasterDataManager.Instance.MQuestStageList.Data.Find(obj => obj.Stage == MQuestStage.StageType.STAGE_TYPE_EVENT);
        if (stage != null)
        {
            string url = EnvironmentConfig.BaseURL + "/eventMission";
            BaseSingleton<GameWork>.Instance.simple_webview_url = url;
            MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, url);
        }
    }

    //フラッシュバック！
    public void OnFlashBack()
    {
		SoundManager.PlayDecideSound();
        // Maps the loaded scene name to the URL method: Mission gives "4", LimitMission gives "5",
        // and any other member gives "4". Enum.Parse throws if the level name is not a member of
        // SCENE_NAMES.
        MyPageSceneManager.SCENE_NAMES sceneName = (MyPageSceneManager.SCENE_NAMES)Enum.Parse(typeof(MyPageSceneManager.SCENE_NAMES), TFSceneManager.loadedLevelName);
        string method = string.Empty;
        switch (sceneName)
        {
            case MyPageSceneManager.SCENE_NAMES.Mission:
                method = "4";//通常
                break;
            case MyPageSceneManager.SCENE_NAMES.LimitMission:
                method = "5";//緊急
                break;
            default:
                method = "4";//念のため
                break;
        }
        // The query carries the method and the current space and mission IDs. The URL is stored in
        // GameWork for the web view scene.
        string url = EnvironmentConfig.FlashBackPageURL + "?method=" + method + "&space_id=" + airSpaceID + "&mission_id=" + missionID;
        BaseSingleton<GameWork>.Instance.simple_webview_url = url;
        Debug.Log("■OnFlashBack");
        Debug.Log("■url=" + url);

        //フラッシュバックページへ遷移
        MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, url);
    }

    //報酬一覧表示！
    public void OnRewardDisp()
    {
		SoundManager.PlayDecideSound();
        // Stores the space and mission IDs in MissionWork before leaving for the web view.
        BaseSingleton<MissionWork>.Instance.setWebview_Space_Id = airSpaceID;
        BaseSingleton<MissionWork>.Instance.setWebview_Mission_Id = missionID;

        MyPageSceneManager.SCENE_NAMES sceneName = (MyPageSceneManager.SCENE_NAMES)Enum.Parse(typeof(MyPageSceneManager.SCENE_NAMES), TFSceneManager.loadedLevelName);
        string method = string.Empty;
        switch (sceneName)
        {
            case MyPageSceneManager.SCENE_NAMES.Mission:
                method = "4";//通常
                break;
            case MyPageSceneManager.SCENE_NAMES.LimitMission:
                method = "5";//緊急
                break;
            default:
                method = "4";//念のため
                break;
        }
        string url = EnvironmentConfig.FlashBackPageURL + "?method=" + method + "&space_id=" + airSpaceID + "&mission_id=" + missionID;
        BaseSingleton<GameWork>.Instance.simple_webview_url = url;
        Debug.Log("■OnRewardDisp");
        Debug.Log("■url=" + url);

        //遷移時、バックした場合はこの画面に戻ってくる為保存しておく
        BaseSingleton<MissionWork>.Instance.MissionScenesBuf = global::MissionManager.instance.stackScenesStack.ToArray();

        BaseSingleton<MissionWork>.Instance.backUrl = "?method=" + method + "&space_id=" + airSpaceID + "&mission_id=" + missionID;

        foreach (var scenesData in BaseSingleton<MissionWork>.Instance.MissionScenesBuf)
        {
            Debug.Log("■■■OnRewardDisp scenesData.name = " + scenesData.name);
        }

        //報酬一覧ページへ遷移
        MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, url);
    }

    /// <summary>
    /// Clears the serialized and cached references when the object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        this.ui = null;
        this.fsm = null;
        this.popupWindowPanel = null;
        this.alertPopUpWindow = null;
        this.popUpWindow = null;
        this.apPopUpWindow = null;
        this.apGauge = null;
        this.apGaugeLabel = null;
        this.shipObject = null;
        this.designDrawingsObject = null;
        this.explainObject = null;
        this.MissionManager = null;
        this.basescenemanager = null;
        this.stageListObject = null;
        this.stageGuideObject = null;
        this.anchor = null;
        this.displayStageListData = null;
        this.grid = null;
        this.BackGround = null;
        this.missionObj = null;
        this.missionBanner = null;
        this.missionPointInfoObj = null;
        this.prefab = null;
    }

    //Tapクリック遷移処理
    public void MoveToEventTop()
    {
        Debug.Log("Move to mission point event top");
        // Nothing happens when the mission has an empty Tap_Url. Otherwise BaseURL plus Tap_Url is
        // stored in GameWork and the web view scene is opened.
        string URL = displayStageListData.MissionDataVal.Tap_Url;

        if (URL == string.Empty)
        {
            return;
        }

        BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.BaseURL + URL;
        MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, URL);
    }

}
