/*
 * Builds the scrollable list of airspace buttons. OnEnable destroys the grid's old children and
 * shows the dark background and the grid. LoadPrefab must run before SetInfo, which makes one
 * button per airspace in the controller's AirSpaceModel and stacks them by cell height. SetInfo
 * gives each button its texture, id, name and the number of missions in all earlier airspaces,
 * then sets the scroll pivot and hides the loading overlay. The prefab is cached between calls and
 * released in OnDestroy.
 */
using UnityEngine;
using System;


public class WorldListBaseUI : MonoBehaviour {

    public UITexture            bgWorldMap;         // とりあえず空中マップ表示用
    public GameObject           bgBlack;
    public GameObject           grid;               //エリアのリストが表示されるグリッド
    public GameObject           mainPanel;          //親のゲームオブジェクト
    public PlayMakerFSM         fsmData;

    private GameObject          prefab;

    public void Start () {

    }


    public void OnEnable(){

        foreach (Transform n in grid.transform) {
                                            
            // Clears buttons from an earlier visit so SetInfo does not add duplicates; Destroy
            // only takes effect at the end of the frame.
            UnityEngine.Object.Destroy (n.gameObject);
        }

        bgBlack.SetActive(true);
        grid.SetActive(true);

    }


    public void LoadPrefab()
    {
        // Loads only once; later calls reuse the cached prefab until OnDestroy clears it.
        if (prefab == null)
        {
            prefab = ResourceLoader.Load<GameObject>("Prefabs/Mission/Prepare/Button_World", false);
        }
    }

	public void SetInfo(WorldViewController controller)
    {
		// Running total of missions in the airspaces before the current one: with mission counts
		// 5, 3 and 4, the buttons get 0, 5 and 8.
		int mapStartFlagCount = 0;
        int worldLength = controller.displayAirSpaceData.AirSpaceList.Count;
        for (int i = 0; i < worldLength; i++)
        {

            var spacePrefab = 
                UnityEngine.Object.Instantiate(prefab) as GameObject; 
                spacePrefab.name = "Button_World" + controller.displayAirSpaceData.AirSpaceList[i].Id.ToString();
                spacePrefab.transform.parent = grid.transform;
                spacePrefab.transform.localScale = new Vector3(1f, 1f, 1f);

                // Each button sits one cell below the previous one: with cellHeight 100, the third
                // button (i = 2) is placed at y = -200.
                float height  = (grid.GetComponent<UIGrid>().cellHeight) * (i);
                spacePrefab.transform.localPosition = new Vector3(0f, -height, 0f);


                //ここにボタン情報用の処理を記述
                var airForceButton = spacePrefab.GetComponent<AirForceButton>();
                
                ////エリアマスターデータ
				MMissionAirspace missionAirSpace = new MMissionAirspace();
                // The master record for this airspace id supplies the button's label text.
                missionAirSpace = MasterDataManager.Instance.MMissionAirSpaceList.Get(controller.displayAirSpaceData.AirSpaceList[i].Id);

                airForceButton.buttonTextture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/Mission/MissionAirspace/mission_airspace" + controller.displayAirSpaceData.AirSpaceList[i].Id.ToString());
                airForceButton.airSpaceID = controller.displayAirSpaceData.AirSpaceList[i].Id.ToString();
				if (i > 0) {
					mapStartFlagCount += controller.displayAirSpaceData.AirSpaceList [i-1].Total_Mission_Count;
				}
				airForceButton.mapStartFlagCount = mapStartFlagCount;
                airForceButton.buttonLabel.text = missionAirSpace.Airspace_Name;
                
                

        }


        // Resets the clip offset and grid position before the pivot is chosen and ResetPosition
        // runs.
        grid.GetComponent<UIPanel>().clipOffset = new Vector2(0f,0f);
        grid.transform.localPosition = new Vector3(0f,0f,0f);
        // More than three airspaces anchor the content at the bottom. On screens with a
        // width/height ratio of 1.51 or less (960×640 is 1.5, while 16:9 is about 1.78), the grid
        // is also lowered by 20. Three or fewer anchor at the top.
        if (worldLength > 3)
        {
	        float width               = Screen.width;
    		float height 			  = Screen.height; 

    		if (width/height <= 1.51f) {
        		grid.transform.localPosition = new Vector3(0f,-20f,0f);
        	}
        	
            grid.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Bottom;
        }
        else
        {
            grid.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Top;
        }
        grid.GetComponent<UIScrollView>().ResetPosition();

		// Hides the loading overlay that WorldViewController.OnEnable turned on.
		BaseSingleton<Loading>.Instance.SetActive(false);
        
    }

    void BgMapSizeInit()
    {
        // 背景地図画像のスプライト設定
        bgWorldMap.SetAnchor(mainPanel);

        // Zero offsets make the map's top and bottom edges sit exactly on mainPanel's after
        // anchoring.
        bgWorldMap.topAnchor.absolute = 0;
        bgWorldMap.bottomAnchor.absolute = 0;
    }

    void OnLimitedMission()
    {
        // Does nothing until the limited mission list has finished loading; webViewFlag then
        // decides between the web view and the limited mission page.
        if (LimitMissionListViewController.LoadComplete)
        {
            if (MissionManager.instance.webViewFlag) //WebViewで開く
            {
                string url = EnvironmentConfig.LimmitMissionPageURL;
                BaseSingleton<GameWork>.Instance.simple_webview_url = url;
				MyPageSceneManager.ChangeSceneAsync(
					TFSceneManager.SIMPLE_WEBVIEW ,
					url,
					string.Empty
				);
            }
            else
            {
                MissionManager.instance.ChangeScenes(MissionManager.PageName.LIMIT_MISSION);
            }
        }
    }
    void OnDestroy()
    {
        prefab = null;
    }

}
