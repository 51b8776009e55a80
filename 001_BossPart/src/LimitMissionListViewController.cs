/*
 * Builds the limited-mission list screen. Each time the object is enabled it clears the grid and
 * requests special-mission data from the game API. Once the old buttons are actually gone, it
 * creates one button for each returned entry whose mission exists in master data. The request's
 * success callback reaches SetLimitMissionList either directly or through the ChildDestroyEnd
 * coroutine, using the EndDestroy delegate. Each banner downloads in its own coroutine. The static
 * LoadTexture coroutine and LoadComplete flag are shared by all instances and fetch stage, area
 * and bonus images once master data has loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class LimitMissionListViewController : BaseViewController
{
    /// <summary>
    /// Continuation run by ChildDestroyEnd once the grid has no children; it is set just before
    /// that coroutine starts.
    /// </summary>
    private Action EndDestroy;

	public TextAsset testLimitMissionListData;

    /// <summary>
    /// Parsed API response; a fresh model replaces it on each successful request, and
    /// SetLimitMissionList reads it.
    /// </summary>
    public LimitMissionListModel displayLimitMissionListData;
    
    public LimitMissonListViewUI ui;
    public PlayMakerFSM fsm;
    
	public GameObject[] anchor;
	
    public string missionID;
    
    /// <summary>
    /// Its IsBackEnabled is turned off while the list loads and turned back on after the buttons
    /// are built.
    /// </summary>
    public BaseSceneManager LimitMissionBaseSceneManager; 

	public UIGrid grid;

    #region Variable Prefab
    /// <summary>
    /// Button prefab, loaded lazily by LoadPrefab and released in OnDestroy.
    /// </summary>
    GameObject prefab;
    #endregion

    #region Method Prefab

    /// <summary>
    /// プレファブ読み込み
    /// </summary>
    public void LoadPrefab()
    {
        // The null check makes repeated calls reuse the first loaded prefab.
        if (prefab == null) { prefab = ResourceLoader.Load<GameObject>("Prefabs/Mission/Prepare/Button_LimitMission", false, false); }
    }
    private void DestroyChildObject()
	{
		foreach(Transform child in grid.gameObject.transform)
		{
            // Unity defers Destroy to the end of the frame, so childCount is unchanged right after
            // this loop; ChildDestroyEnd waits for that.
            Destroy(child.gameObject);
		}
	}
    private void InitGridPosition()
    {
        // Resets the grid to a fixed local position so each enable starts from the same placement.
        grid.transform.localPosition = new Vector3(0, -220, 0);
    }
    #endregion


    protected override void OnEnable()
    {

        
        InitGridPosition();//グリッドの位置を初期化

        // Transform.IsChildOf also returns true for the transform itself, so this test passes even
        // when the grid is empty; clearing an empty grid does nothing.
        if (grid.gameObject.transform.IsChildOf(grid.gameObject.transform))
        {//子が存在するのであれば
            DestroyChildObject();//子を削除

        }

		base.OnEnable ();
		MissionManager.instance.SetTitle(MissionManager.TitleLabel.MAP);
        // Back navigation stays disabled until SetLimitMissionList finishes.
        LimitMissionBaseSceneManager.IsBackEnabled = false;
        MyPageSceneManager.PushSceneRemoveAndCheck();

        // The loading overlay is hidden at the end of SetLimitMissionList.
        Loading.Instance.SetActive(true);
        GameApiManager.Instance.GetMissionGetSpMissionData(

            (result) =>
            {
                // A new model for each response keeps entries from an earlier request from mixing
                // in.
                displayLimitMissionListData = new LimitMissionListModel();
                DebugUtils.Log("Json Result =" + ((JsonWrapper)result).Text);
                displayLimitMissionListData.SetData(((JsonWrapper)result).Dic);

                // The same self-test as above, so the coroutine path runs; it waits until children
                // destroyed during OnEnable have left the grid before new buttons are added.
                if (grid.gameObject.transform.IsChildOf(grid.gameObject.transform))
                {//子が存在するのであれば
                    EndDestroy = SetLimitMissionList;//子のdestroyが終わってから、データを送る
                    StartCoroutine("ChildDestroyEnd");
                }
                else
                {

                    SetLimitMissionList();
                }

                return;
            },
            (error) =>
            {
                return;
            }


        );
    }

    private IEnumerator ChildDestroyEnd()
    {

        // Polls once per frame; with no children left it continues at once.
        while (grid.gameObject.transform.childCount != 0)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return 5;
        // Invokes the continuation OnEnable stored, which is SetLimitMissionList.
        EndDestroy();
    }
    public void SetLimitMissionList()
    {
        // Count is read once; entries missing from MMissionList are skipped, so fewer buttons than
        // entries can appear.
        int length = displayLimitMissionListData.LimitMissionDataList.Count;
        LoadPrefab();
        for (int i = 0; i < length; i++)
        {
            MMission MissionData = new MMission();
            // The lookup by the entry Id replaces the MMission created above; null means master
            // data lacks this mission.
            MissionData = MasterDataManager.Instance.MMissionList.Get(displayLimitMissionListData.LimitMissionDataList[i].Id);
            if (MissionData == null)
            {
                DebugUtils.LogError("MMission is not found");
                continue;
            }
            GameObject createButton = Instantiate(prefab) as GameObject;
            createButton.name = "Button_LimitMission" + displayLimitMissionListData.LimitMissionDataList[i].Id.ToString();
            // Assigning transform.parent keeps world position, scale and rotation, so the local
            // scale is reset to one right after.
            createButton.transform.parent = grid.transform;
            createButton.transform.localScale = new Vector3(1, 1, 1);
            LimitMissionListButton tmp = createButton.GetComponent<LimitMissionListButton>();
            tmp.MissionID = MissionData.Id.ToString();//Id
            // The stage is fetched with the same Id as the mission; OnStage reads it later.
            tmp.mQuestStage = MasterDataManager.Instance.MQuestStageList.Get(MissionData.Id);
            // The label is the fixed prefix followed by the server's Interval string; it is
            // cleared again below when Interval is empty.
            tmp.Label_LimitTime.text = "終了まで" + displayLimitMissionListData.LimitMissionDataList[i].Interval;
            tmp.story_id = displayLimitMissionListData.LimitMissionDataList[i].StoryID;
            tmp.total_stage_cnt = displayLimitMissionListData.LimitMissionDataList[i].Total_Stage_Count;
            // Overwritten on each iteration, so after the loop it holds the count of the last
            // entry that produced a button.
            BaseSingleton<MissionWork>.Instance.TotalStageCount_Work = displayLimitMissionListData.LimitMissionDataList[i].Total_Stage_Count;//今回はインスタンスで保存
            if (displayLimitMissionListData.LimitMissionDataList[i].Interval == string.Empty)
            {//期間の追加がなければ
                tmp.Label_LimitTime.text = string.Empty;
                tmp.Base_LimitTime.SetActive(false);
            }
            else
            {
                tmp.Base_LimitTime.SetActive(true);
            }
            // BannerImage is a path appended to the configured image host.
            string url = EnvironmentConfig.ImageHostURL + displayLimitMissionListData.LimitMissionDataList[i].BannerImage;
            // Buttons appear before their banners arrive, since each download runs in its own
            // coroutine.
            StartCoroutine(GetBannerTexture(tmp.Texture_Banner, url));
            grid.AddChild(createButton.transform);
            grid.Reposition();

        }
        // Also reached when the list is empty, so the overlay and the back button are restored
        // either way.
        Loading.Instance.SetActive(false);
        LimitMissionBaseSceneManager.IsBackEnabled = true;
        return;
    }

    /// <summary>
    /// Downloads one banner and assigns it to the given UITexture; on a network error it ends
    /// without touching the texture.
    /// </summary>
    IEnumerator GetBannerTexture(UITexture tex, string urlString)
    {
        using (WWW www = new WWW(urlString))
        {
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                Texture2D wTex = www.texture;

                // Allocated square at the downloaded height; LoadImageIntoTexture then replaces
                // its contents with the decoded image.
                Texture2D tex2d = new Texture2D(wTex.height, wTex.height, TextureFormat.RGBA32, false, true);

                tex2d.anisoLevel = 0;

                www.LoadImageIntoTexture(tex2d);
                tex2d.Apply();
                tex.mainTexture = tex2d;
                wTex=null;
                tex2d=null;

            }
            else
            {
                yield break;
            }
        }
    }

    // 画面の表示順
    IEnumerator SetUI()
    {
        // Anchors stay hidden until master data has loaded.
        foreach(GameObject go in anchor) {
            go.SetActive(false);
        }
        
        // マスタデータのロード待ち
        while(!MasterDataManager.Instance.LoadComplete)
        {
            yield return null;
        }
        
        foreach(GameObject go in anchor) {
            go.SetActive(true);
        }
		
		// ボタンに表示する情報設定
		ui.grid.gameObject.SetActive(false);// 非アクティブの段階でPrefabを設定できるようにtrueとは逆
		ui.LoadPrefab(); // プレハブ読み込み
		// ui.SetInfo, activating the grid, sorting and hiding the loading overlay all wait for
		// UpdateTime's callback; its success flag is not checked.
		UserDataManager.Instance.UpdateTime((success) => {
			ui.SetInfo(this);
			ui.grid.gameObject.SetActive(true);// 生成したらアクティブにする
			ui.Sort();        	
			Loading.Instance.SetActive(false);
		}, null);
    }
    
    /// <summary>
    /// Static flag shared by all instances: false while LoadTexture runs, true once every matching
    /// stage has been processed, including stages whose downloads failed.
    /// </summary>
    public static bool LoadComplete { get; set; }
    
    /// <summary>
    /// Downloads images one at a time for every stage flagged IsLimitMission and Period, writing
    /// into textures stored on the master-data stage objects themselves.
    /// </summary>
    public static IEnumerator LoadTexture()
    {
        LoadComplete = false;
        
        while(!MasterDataManager.Instance.LoadComplete)
        {
            yield return new WaitForEndOfFrame();
        }
        Debug.Log("WaitForEndOfFrame");
        // Filtered only after master data has loaded; an empty result sets LoadComplete true right
        // after the loop is skipped.
        List<MQuestStage> stageList = MasterDataManager.Instance.MQuestStageList.Data.Where(stage => stage.IsLimitMission && stage.Period).ToList();
		
		foreach(MQuestStage stage in stageList)
        {
            if( stage.StageListTexture == null) {
            	Debug.Log("StageListTexture");
            	// A 0x0 placeholder is created only when the stage has none, so repeated runs
            	// reuse and overwrite the same texture objects.
            	stage.StageListTexture = new Texture2D(0, 0, TextureFormat.RGBA32, false,  false);
			}
            using (WWW www = new WWW(stage.StageListImageURL))
            {
                // Each request finishes before the next starts, so the total time is the sum of
                // all downloads.
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    // On error the texture is left as it was, possibly still the empty
                    // placeholder.
                    www.LoadImageIntoTexture(stage.StageListTexture);
                }
            }

            // Area, bonus icon and bonus button images are fetched only when their URL is set; the
            // stage image is always requested.
            if( !string.IsNullOrEmpty(stage.AreaListImageURL))
            {
	        	if(stage.AreaListTexture == null) {
	            	stage.AreaListTexture = new Texture2D(0, 0, TextureFormat.RGBA32, false, false);
				}
	            using (WWW www = new WWW(stage.AreaListImageURL))
	            {
		            yield return www;
		            if (string.IsNullOrEmpty(www.error))
		            {
		                www.LoadImageIntoTexture(stage.AreaListTexture);
		            }
	            }
            }
            // ボーナス
            if(!string.IsNullOrEmpty(stage.LimitedIconURL)) {
            	if(stage.LimitedIconTexture == null) {
            		stage.LimitedIconTexture = new Texture2D(0, 0, TextureFormat.RGBA32, false, false);
				}
				using (WWW www = new WWW(stage.LimitedIconURL))
				{
	            	yield return www;
		            if (string.IsNullOrEmpty(www.error))
		            {
		                www.LoadImageIntoTexture(stage.LimitedIconTexture);
		            }
				}
            }
            if(!string.IsNullOrEmpty(stage.LimitedButtonURL)) {
            	if(stage.LimitedButtonTexture == null) {
            		stage.LimitedButtonTexture = new Texture2D(0, 0, TextureFormat.RGBA32, false, false);
				}
				using (WWW www = new WWW(stage.LimitedButtonURL))
				{
	            	yield return www;
		            if (string.IsNullOrEmpty(www.error))
		            {
		                www.LoadImageIntoTexture(stage.LimitedButtonTexture);
		            }
				}
            }
        }
        LoadComplete = true;
    }
    protected override string DefaultBGM
    {
        get
        {
            return "bgm_1001";
        }
    }
	public void OnStage()
	{
        // clicked_obj comes from the base controller and must carry a LimitMissionListButton, or
        // tmp is null.
        LimitMissionListButton tmp = clicked_obj.GetComponent<LimitMissionListButton>();
        // Nothing happens for ended or non-playable stages; otherwise the mission list opens with
        // the stage as its only parameter.
        if (!tmp.IsEnd && tmp.mQuestStage.IsPlay)
        {
            MissionManager.instance.ChangeScenes(LimitMissionManager.PageName.MISSON_LIST, new object[] { tmp.mQuestStage });
        }
	}
	void OnDestroy()
	{
		// Drops the prefab reference; a later LoadPrefab would load it again.
		prefab = null;
	}
}
