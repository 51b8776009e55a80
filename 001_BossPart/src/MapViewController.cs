/*
 * Shows the mission map of one space: its background, one flag per mission point returned by the
 * game API, lines joining consecutive points, and a name plate for the selected flag. OnEnable
 * hides the flag and line layers, shows the loading indicator and starts WaitReadyMapAction. The
 * API callback in that coroutine builds displayMapViewData, and only after that can SetFlag,
 * SetLine, OpenNewFlag and SetMissionNameOnLabel run, because they index into it. Flags and lines
 * come from pooled lists, matched to missions by position. Selecting a flag opens its plate;
 * selecting the same flag again moves to its story or to its mission list. Flicks step the
 * selection through the active flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapViewController : BaseViewController
{
    public PlayMakerFSM fsm;
    public GameObject anchor_top;
    public GameObject anchor_center;
    public GameObject anchor_buttom_right;
    public GameObject anchor_bottom_left;
    public GameObject top_obj;
    public GameObject mission_name_map_plate_obj;
    public string spaceID;
    public UILabel mission_name_map_label;
    public UILabel mission_name_front_label;
    public UISprite mission_name_bg_img;
    public GameObject anchor_center_obj;
    public GameObject scroll_view_obj;
    public GameObject limited_mission_obj;
    public GameObject line_view_obj;
    public GameObject flag_view_obj;
    /// <summary>
    /// The selected flag. It is set to the last mission's flag once data loads, and changed by taps
    /// and flicks.
    /// </summary>
    private GameObject current_clicked_flag;
    public UISprite limited_mission_sprite;
    public UITexture limited_mission_texture;
    public UITexture mapTexture;
    public GameObject map;
    public GameObject mark;
    public UIPanel scrollPanel;
    public FlickAreaController_H FlickAreaCtrl_H;
    /// <summary>
    /// When true, OpenNewFlag replays the growth of the newest line, and InitFlagPosition jumps to
    /// the flag instead of tweening.
    /// </summary>
    private bool stageClearFlag;
    private MasterDataManager masterDataManager;
    public TextAsset testWorldMapData;
    public MapViewModel displayMapViewData;
    /// <summary>
    /// A value of 1 makes SetLine grow the newest line in steps.
    /// </summary>
    public int LineAnimation;
    [SerializeField]
    private BaseSceneManager sceneManager;
    [SerializeField]
    private TextAsset jsonStr;

    /// <summary>
    /// Pre-placed pools. Flag i and line i belong to mission i, so the mission count must not
    /// exceed either pool.
    /// </summary>
    public List<GameObject> flag_objs = new List<GameObject>();
    public List<GameObject> cloud_objs = new List<GameObject>();
    public List<GameObject> stage_line_objs = new List<GameObject>();
    /// <summary>
    /// Index of the flag whose plate is open. -1 means none, so the next selection of any flag
    /// opens a plate rather than navigating.
    /// </summary>
    private int prevFlagNo = -1;

    protected override string DefaultBGM
    {
        get { return "bgm_1001"; }
    }

    public override void Awake()
    {
        base.Awake();
        // Re-activates the "Top" child under TopCamera for this page.
        GameObject.Find("TopCamera").transform.FindChild("Top").transform.gameObject.SetActive(true);

        if (FlickAreaCtrl_H != null) {
            // A left flick selects the previous flag and a right flick the next one.
            FlickAreaCtrl_H.LeftFlick += OnPrevStage;
            FlickAreaCtrl_H.RightFlick += OnNextStage;
        }
    }

    public override void SetPageMoveArgs(params object[] args)
    {
        base.SetPageMoveArgs(args);
    }

    protected override void OnEnable()
    {
        // Back navigation is turned on again at the end of the API success callback, once the map
        // is built.
        this.sceneManager.IsBackEnabled = false;
        // ミッションヘッダ作成
        MissionManager instance = MissionManager.instance;
        if (instance != null) {
            instance.SetTitle(MissionManager.TitleLabel.MAP);
            instance.SetTitleMessage(MissionManager.MessageLabel.MAP);
        }

        // Cleared on every enable so the first selection opens a plate.
        this.prevFlagNo = -1;

        //　ページ遷移用データ作る
        MyPageSceneManager.PushSceneRemoveAndCheck();

        // Kept hidden until the API callback has positioned their children.
        line_view_obj.SetActive(false);
        flag_view_obj.SetActive(false);
        base.OnEnable();

       ((Loading)Loading.Instance).SetActive(true);

        //　移動の時はpage_argsがnull
        if (MyPageSceneManager.GetCurrentScene().pageArgs == null) {
            BaseSingleton<MissionWork>.Instance.MoveWorkObjList = MyPageSceneManager.GetCurrentScene().pageArgs;
            BaseSingleton<MissionWork>.Instance.SceneString = MyPageSceneManager.GetCurrentScene().sceneName;
            BaseSingleton<MissionWork>.Instance.PageString = MyPageSceneManager.GetCurrentScene().pageName;
        }

        // Started by name, so StopCoroutine can stop it with the same string.
        StartCoroutine("WaitReadyMapAction");
    }

    private IEnumerator WaitReadyMapAction()
    {
        // Yielding an int waits one frame, so this polls each frame until the API manager exists.
        while (BaseSingleton<GameApiManager>.Instance == null) {
            yield return 4;
        }

        // Without move args, the space ID and line-animation flag come from elements 3 and 12 of
        // the current scene's page args. With move args, element 3 gives the ID and lines are not
        // animated.
        if (page_move_args == null) {
            spaceID = MyPageSceneManager.GetCurrentScene().pageArgs[3].ToString();
            LineAnimation = (int)MyPageSceneManager.GetCurrentScene().pageArgs[12];
        } else {
            spaceID = page_move_args[3] as string;
            LineAnimation = 0;
        }

        //　マップの背景画像変更
        this.mapTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/Mission/Map/map_iland_" + spaceID);

        BaseSingleton<GameApiManager>.Instance.GetMissionMission(spaceID, (result) => {

            this.displayMapViewData = new MapViewModel();

            this.displayMapViewData.SetData(((JsonWrapper)result).Dic, 1.0f, 1.0f);

            DebugUtils.Log("API Text=" + ((JsonWrapper)result).Text);

            // Order matters: SetLine uses the same mission list, and OpenNewFlag counts the lines
            // SetLine left active.
            this.SetFlag();

            this.SetLine();

            line_view_obj.SetActive(true);
            flag_view_obj.SetActive(true);
           ((Loading)Loading.Instance).SetActive(false);

            this.OpenNewFlag();

            // The last mission's flag is the starting selection, so the list must hold at least
            // one mission.
            this.current_clicked_flag = this.flag_objs[this.displayMapViewData.MissionDataList.Count - 1];

            this.sceneManager.IsBackEnabled = true;

            // The plate is hidden first. With prevFlagNo at -1, the next call reopens it at the
            // last flag with its open animation.
            mission_name_map_plate_obj.SetActive(false);
            this.SetMissionNameOnLabel(this.displayMapViewData.MissionDataList.Count - 1);
        }, (error) => { });
    }

    public void SetFlag()
    {
        // Each mission gets the flag at the same index, placed at its map coordinates.
        int count = this.displayMapViewData.MissionDataList.Count;

        int i = 0;
        for (i = 0; i < count; i++) {
            MapViewModel.MissionData data = this.displayMapViewData.MissionDataList[i];
            flag_objs[i].transform.localPosition = new Vector3(data.x_pos, data.y_pos, 0);
            MapFlagUI flagImg = flag_objs[i].GetComponent<MapFlagUI>();
            flagImg.MissionID = data.Id;
            // Missions whose master Kind is 1 get a skull flag with no number or clear mark.
            // Others are blue when complete and red otherwise.
            bool isSpecial = MasterDataManager.Instance.MMissionList.Get(data.Id).Kind == 1;
            if (isSpecial) {
                flagImg.CreateFlagSprite(MapFlagUI.MapFlagType.Skull);
            } else {
                if (data.Is_Complete == 1) {
                    flagImg.CreateFlagSprite(MapFlagUI.MapFlagType.Blue);
                } else {
                    flagImg.CreateFlagSprite(MapFlagUI.MapFlagType.Red);
                }

                flagImg.SetClearFlag(data.Is_Cleared == 1);

                //　前章ミッションがある場合はフラグ番号をずらす必要があるので考慮する（特別ミッションがある場合も同様）
                flagImg.SetFlagNumber(i + 1 + BaseSingleton<MissionWork>.Instance.mapStartFlagCount);
            }
            flag_objs[i].SetActive(true);
        }
        // Starts at the mission count and hides every unused pooled flag.
        for (int j = i; j < flag_objs.Count; j++) {
            flag_objs[j].SetActive(false);
        }
    }

    public void SetLine()
    {
        // One line fewer than missions. Line i starts at mission i and points toward mission i+1.
        int count = this.displayMapViewData.MissionDataList.Count - 1;
        int i = 0;
        for (i = 0; i < count; i++) {
            stage_line_objs[i].transform.localPosition = new Vector3(displayMapViewData.MissionDataList[i].x_pos, displayMapViewData.MissionDataList[i].y_pos, 0);
            // Atan of dy/dx only gives angles from -90 to 90 degrees, so a leftward segment is
            // moved to the other half. From (0,0) to (-10,10), atan gives -45°, and -(180 - (-45))
            // is -225°, the same direction as 135°.
            double arctan = Math.Atan((displayMapViewData.MissionDataList[i + 1].y_pos - displayMapViewData.MissionDataList[i].y_pos) / (displayMapViewData.MissionDataList[i + 1].x_pos - displayMapViewData.MissionDataList[i].x_pos));
            double arc;
            if (displayMapViewData.MissionDataList[i + 1].x_pos - displayMapViewData.MissionDataList[i].x_pos >= 0) {
                arc = arctan * 180 / Math.PI;
            } else {
                arctan = -1 * (Math.PI - arctan);
                arc = arctan * 180 / Math.PI;
            }
            stage_line_objs[i].transform.localRotation = Quaternion.Euler(0, 0, (float)arc);
            // The length is the straight distance between the two points. SetDimensions truncates
            // it to whole pixels, with a height of 10.
            double length = Math.Sqrt(Math.Pow(displayMapViewData.MissionDataList[i + 1].x_pos - displayMapViewData.MissionDataList[i].x_pos, 2) + Math.Pow(displayMapViewData.MissionDataList[i + 1].y_pos - displayMapViewData.MissionDataList[i].y_pos, 2)); //  三平方の定理
            UISprite lineSprite = stage_line_objs[i].GetComponent<UISprite>();

            //　最近追加されたミッションポイントへのみアニメーション
            if ((i + 1 == count) && (LineAnimation == 1)) {
                StartCoroutine(LineAnimationDraw(stage_line_objs[i], length, lineSprite));
            } else {
                lineSprite.SetDimensions((int)length, 10);
                stage_line_objs[i].SetActive(true);
            }
        }
        // Hides the unused pooled lines. With one mission or none, every line is hidden.
        for (int j = i; j < stage_line_objs.Count; j++) {
            stage_line_objs[j].SetActive(false);
        }
    }

    /// <summary>
    /// 線を引く。
    /// </summary>
    /// <returns>The animation draw.</returns>
    /// <param name="AnimationLine">Animation line.</param>
    /// <param name="lineLength">Line length.</param>
    /// <param name="lineSprite">Line sprite.</param>
    private IEnumerator LineAnimationDraw(GameObject AnimationLine, double lineLength, UISprite lineSprite)
    {
        AnimationLine.SetActive(true);
        // The line grows in ten steps 0.1 s apart. For a length of 95, oneLength is 9.5 and is
        // cast to 9 before multiplying, giving widths 9, 18 … 90. The final call then sets the
        // exact 95.
        double oneLength = lineLength / 10;
        lineSprite.SetDimensions(0, 10);
        for (int i = 0; i < 10; i++) {
            lineSprite.SetDimensions((int)oneLength * (i + 1), 10);
            yield return new WaitForSeconds(0.1f);
        }
        lineSprite.SetDimensions((int)lineLength, 10);
    }

    private void InitFlagPosition()
    {
        // Coming from the quest-area page, the limited mission page or a stage clear, the view
        // jumps to the flag. Otherwise it tweens for 0.5 s.
        Vector3 pos = FocusFlagPosition();

        string url = string.Empty;
        if (BaseSingleton<GameWork>.Instance.simple_webview_url != null) {
            url = BaseSingleton<GameWork>.Instance.simple_webview_url;
        }
        if (url.StartsWith(EnvironmentConfig.QuestAreaURL + "?stage_id=") || url.Equals(EnvironmentConfig.LimmitMissionPageURL) || stageClearFlag) {
            scroll_view_obj.transform.position = pos;
        } else {
            LeanTween.move(scroll_view_obj, pos, 0.5f).setEase(LeanTweenType.easeInOutSine).setOnComplete(delegate () {
                var localPos = scroll_view_obj.transform.localPosition;
                // After the tween, the panel's clipOffset is set to the negated local position so
                // the clipping matches the moved view.
                scroll_view_obj.GetComponent<UIPanel>().clipOffset = new Vector2(-localPos.x, -localPos.y);
            });
        }

        SetMissionNameOnLabel(this.displayMapViewData.MissionDataList.Count - 1);
    }

    private void OnFlag()
    {
        SoundManager.PlaySelectSound();

        // The touched object comes from the NGUI-to-PlayMaker event bridge.
        if (NGuiEventsToPlaymakerFsmEvents.currentTouch != null) {
            clicked_obj = NGuiEventsToPlaymakerFsmEvents.currentTouch.current;
        }
        // Only flag objects change the selection, so tapping the plate keeps the flag selected
        // before.
        if (clicked_obj != null && clicked_obj.name.Contains("Flag")) {
            current_clicked_flag = clicked_obj;
        }

        if (clicked_obj == null) {
            return;
        }
        if (clicked_obj.name.Contains("Flag")) {
            // A name such as "Flag3" maps to mission index 2. The name must be "Flag" followed
            // only by digits, or int.Parse throws.
            string index = clicked_obj.name.Replace("Flag", string.Empty);
            SetMissionNameOnLabel(int.Parse(index) - 1);
        } else if (clicked_obj.name.Equals("MissionNamePlate")) {
            // prevFlagNo equals the flag whose plate is open, so tapping the plate acts as a
            // second selection and navigates.
            this.SetMissionNameOnLabel(this.prevFlagNo);
        }
    }

    private Vector3 FocusFlagPosition()
    {
        // 旗に合わせてネームプレートも移動させる
        Vector3 mnmPlatePos = current_clicked_flag.transform.position + new Vector3(0, -0.32f, 0);
        if (mission_name_map_plate_obj.transform.position != mnmPlatePos) {
            mission_name_map_plate_obj.transform.position = mnmPlatePos;
        }

        // The scroll position that would put the selected flag at the center anchor.
        Vector3 localPos = (scroll_view_obj.transform.position + anchor_center_obj.transform.position) - current_clicked_flag.transform.position;

        Vector2 viewSize = scrollPanel.GetViewSize() / 320f;
        Vector3 scalePos = new Vector3(viewSize.x, viewSize.y);

        Bounds mapColliderBounds = this.map.GetComponent<Collider>().bounds;
        Vector3 mapSize = mapColliderBounds.size - scalePos;
        mapSize = new Vector3((-1) * mapSize.x, 1 * mapSize.y, 0);

        // x is clamped between the negated width limit and 0.2, and y between 0 and the height
        // limit. Both limits come from the map collider size minus the scaled panel view size.
        float xPos = localPos.x < mapSize.x ? mapSize.x : (localPos.x > 0.2f ? 0.2f : localPos.x);
        float yPos = localPos.y < 0.0f ? 0.0f : (localPos.y > mapSize.y ? mapSize.y : localPos.y);

        return new Vector3(xPos, yPos, 0);
    }

    private void OnNextStage()
    {
        int target_index = 0;
        // Finds the selected flag's index among the active flags. Active flags always form the
        // front of flag_objs, so that index also works on the full list.
        flag_objs.Where(obj => obj.activeSelf).Each((obj, i) => {
            if (obj == this.current_clicked_flag) {
                target_index = i;
            }
        });
        int next_target_index = 0;
        // Past the last active flag, the selection wraps to the first.
        if (target_index + 1 < flag_objs.Where(obj => obj.activeSelf).Count()) {
            next_target_index = target_index + 1;
        }
        this.current_clicked_flag = flag_objs[next_target_index];

        // Only the selection changes here; further handling is left to the FSM's "TouchFlag"
        // event.
        fsm.SendEvent("TouchFlag");
    }

    private void OnPrevStage()
    {
        int target_index = 0;
        flag_objs.Where(obj => obj.activeSelf).Each((obj, i) => {
            if (obj == this.current_clicked_flag) {
                target_index = i;
            }
        });
        // Defaults to the last active flag, so stepping back from the first wraps around.
        int next_target_index = flag_objs.Where(obj => obj.activeSelf).Count() - 1;
        if (target_index > 0) {
            next_target_index = target_index - 1;
        }
        this.current_clicked_flag = flag_objs[next_target_index];
        fsm.SendEvent("TouchFlag");
    }

    private MQuestStage[] GetOpenedStageList()
    {
        // Master quest stages with Period set, sorted by Id.
        MQuestStage[] stageArray = masterDataManager.MQuestStageList.Data.
            Where(row => row.Period).
            OrderByNum(row => row.Id).ToArray();

        return stageArray;
    }

    private void ChangeMapContentActivity(bool active)
    {
        this.anchor_top.SetActive(active);
        this.anchor_center.SetActive(active);
        this.anchor_bottom_left.SetActive(active);
        this.anchor_buttom_right.SetActive(active);
    }

    private void SetMissionNameOnLabel(int flagNo)
    {
        MMission mapMission = new MMission();
        mapMission = MasterDataManager.Instance.MMissionList.Get(this.displayMapViewData.MissionDataList[flagNo].Id);
        // NGUI colour tags give text like "[abe4ff]3[ffffff] : 2/5", then the mission name, plus a
        // campaign line when that name is non-empty.
        string displayMissionText = "[abe4ff]" + mapMission.StageNo + "[ffffff]" + " : " + this.displayMapViewData.MissionDataList[flagNo].Clear_Stage_Cnt +
                                    "/" + this.displayMapViewData.MissionDataList[flagNo].Total_Stage_Count + "\n" + mapMission.Name;
        if (this.displayMapViewData.MissionDataList[flagNo].Campaign_Name.Equals(string.Empty) == false) {
            displayMissionText += "\n" + this.displayMapViewData.MissionDataList[flagNo].Campaign_Name;
        }

        this.mission_name_map_label.text = displayMissionText;

        // The background only ever grows: it is widened to the label size plus 10 when the label
        // is wider.
        if (this.mission_name_bg_img.width < this.mission_name_map_label.width) {
            this.mission_name_bg_img.SetDimensions(this.mission_name_map_label.width + 10, this.mission_name_map_label.height + 10);
        }

        // The first selection of a flag opens the plate 65 units below it. Selecting the same flag
        // again navigates away.
        if (flagNo != prevFlagNo) {
            mission_name_map_plate_obj.transform.localPosition = new Vector3(this.flag_objs[flagNo].transform.localPosition.x,
                                                   this.flag_objs[flagNo].transform.localPosition.y - 65, this.flag_objs[flagNo].transform.localPosition.z);
            mission_name_map_plate_obj.SetActive(true);
            mission_name_map_plate_obj.GetComponent<Animation>().Play("Map_MissionNamePlate_Open");
            prevFlagNo = flagNo;

        } else {
            int id = 0;
            BaseSingleton<MissionWork>.Instance.TotalStageCount_Work = this.displayMapViewData.MissionDataList[flagNo].Total_Stage_Count;
            // A numeric story_id opens the Story scene with 13 args. Elements 3 and 12 hold the
            // space ID and 0, the same positions WaitReadyMapAction reads for the space ID and
            // line-animation flag.
            if (int.TryParse(this.displayMapViewData.MissionDataList[flagNo].story_id, out id)) {
                List<object> argList = new List<object>();
                argList.Add(this.displayMapViewData.MissionDataList[flagNo]);
                argList.Add(null);
                argList.Add(this.displayMapViewData.MissionDataList[flagNo].Id.ToString());
                argList.Add(this.spaceID);
                argList.Add(null);
                argList.Add(this.displayMapViewData.MissionDataList[flagNo].story_id);
                argList.Add(MyPageSceneManager.SCENE_NAMES.Story.ToString());
                argList.Add(MyPageSceneManager.PAGE_NAMES.Story.ToString());
                argList.Add(MyPageSceneManager.SCENE_NAMES.Mission.ToString());
                argList.Add(MyPageSceneManager.PAGE_NAMES.Map.ToString());
                argList.Add(MyPageSceneManager.SCENE_NAMES.Mission.ToString());
                argList.Add(MyPageSceneManager.PAGE_NAMES.MissionList.ToString());
                argList.Add(0);   // 今ストーリー開いてきたのではないですよ
                MyPageSceneManager.ChangeSceneAsync(MyPageSceneManager.SCENE_NAMES.Story.ToString(),
                    MyPageSceneManager.PAGE_NAMES.Story.ToString(), argList);
            } else {
                // Otherwise it opens the mission list with the first six of those arguments.
                MissionManager.instance.ChangeScenes(MissionManager.PageName.MISSON_LIST, new object[6]{
                    this.displayMapViewData.MissionDataList[flagNo],
                    null,
                    this.displayMapViewData.MissionDataList[flagNo].Id.ToString(),
                    this.spaceID,
                    null,
                    this.displayMapViewData.MissionDataList[flagNo].story_id
                });
            }
        }
    }

    public void ChangeMapTexture()
    {
        // Toggles between the two map textures by checking for "_s" in the current texture name.
        // The mark is shown only with "map_s".
        if (mapTexture.mainTexture.name.Contains("_s")) {
            mapTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/Mission/map");
            mark.gameObject.SetActive(false);
        } else {
            mapTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/Mission/map_s");
            mark.gameObject.SetActive(true);
        }
    }

    bool isOpenStage()
    {
        bool isOpen = false;

        var prevScene = MyPageSceneManager.GetPrevScene();
        // With no previous scene the result is false. Otherwise it is true only after a quest
        // result or story scene whose first move arg converts to true.
        if (prevScene == null) {
            return isOpen;
        }

        if (prevScene.sceneName.IndexOf("/quest/result") != -1 ||
            prevScene.sceneName.IndexOf("/quest/story") != -1) {
            isOpen = Convert.ToBoolean(page_move_args[0]);
        }
        return isOpen;
    }

    /// <summary>
    /// 解放された新規ミッションポイントがあれば、表示。
    /// </summary>
    private void OpenNewFlag()
    {
        // Runs only after a stage clear and counts the lines SetLine left active.
        if (!stageClearFlag) {
            return;
        }

        int lineCount = 0;

        // 表示しているミッションポイント数を取得する。
        stage_line_objs.Each((lineObj, i) => {
            if (lineObj.activeSelf) {
                lineCount++;
            }
        });

        if (lineCount < 1) {
            return;
        }

        // 最新のポイント2つの線を削除する。
        var lineSprite = stage_line_objs[lineCount - 1].GetComponent<UISprite>();
        var dimX = lineSprite.width;
        lineSprite.SetDimensions(0, lineSprite.height);


        // アニメーション
        this.NewLineAnimation(lineSprite, lineCount - 1, dimX, 0.6f);
    }

    private void NewLineAnimation(UISprite lineSprite, int lineCount, int dimX, float speed)
    {
        // アニメーション
        LeanTween.value(stage_line_objs[lineCount], (value) => {
            lineSprite.SetDimensions((int)value, lineSprite.height);
        }, 0, dimX, speed).setDelay(0.3f).setEase(LeanTweenType.linear); ;
    }

    private void OnDestroy()
    {
        DebugUtils.Log("MapViewController OnDestroy called..");

        // Drops this view's references to scene objects and model data. The lists are emptied
        // before being nulled.
        mapTexture.mainTexture = null;
        mapTexture = null;
        fsm = null;
        anchor_bottom_left = null;
        anchor_buttom_right = null;
        anchor_center = null;
        anchor_top = null;
        top_obj = null;
        flag_objs.Clear(); flag_objs = null;
        cloud_objs.Clear(); cloud_objs = null;
        stage_line_objs.Clear(); stage_line_objs = null;
        mission_name_map_plate_obj = null;
        mission_name_bg_img = null;
        anchor_center_obj = null;
        scroll_view_obj = null;
        limited_mission_obj = null;
        line_view_obj = null;
        flag_view_obj = null;
        current_clicked_flag = null;
        limited_mission_sprite = null;
        limited_mission_texture = null;
        map = null;
        mark = null;
        scrollPanel = null;
        FlickAreaCtrl_H = null;
        masterDataManager = null;
        displayMapViewData = null;
        sceneManager = null;
    }
}
