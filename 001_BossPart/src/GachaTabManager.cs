/*
 * Builds the column of gacha tabs and tracks which tab is selected. Initialize creates the tabs,
 * lays them out, highlights now_index and starts LoadImages. LoadImages downloads each tab's
 * images in turn and sets isLoaded when done. selectTab moves the highlight and passes the new
 * index to the callback given to Initialize.
 */
using UnityEngine;
using System.Collections.Generic;
using GachaData;
using System;

public class GachaTabManager : MonoBehaviour {
	public int nowIndex { get; private set; }
    public bool isLoaded { get; set; }
    private List<GameObject> scrollTabList;
    private Action<int> tabCallBack;
    
    /// <summary>
    /// now_index must be below tab_count, because it indexes the new tab list. A tab_count of 0
    /// therefore fails at that lookup.
    /// </summary>
    public void Initialize(int tab_count, int now_index, Action<int> tabClickCallBack) {
        isLoaded = false;
        nowIndex = now_index;
        tabCallBack = tabClickCallBack;
        scrollTabList = new List<GameObject>();
        // 開放分のタブを作る
        GameObject prefab = Resources.Load(GachaManager.PREPARE_PATH + "/Scroll_Tab") as GameObject;
        for(int i = 0; i < tab_count; i++) {
            GameObject tmpScrollTab = Instantiate(prefab) as GameObject;
            tmpScrollTab.name = "Scroll_Tab" + i;
            tmpScrollTab.transform.parent = gameObject.transform;
            // Each tab starts at y = -i with unit scale and no rotation before the table
            // repositions it. x is then set back to 0 for every tab.
            tmpScrollTab.transform.localPosition = new Vector3(0, -i, 0);
            tmpScrollTab.transform.localEulerAngles = Vector3.zero;
            tmpScrollTab.transform.localScale = new Vector3(1, 1, 1);
            tmpScrollTab.GetComponent<GachaTabView>().Init(i, gameObject.transform);
            scrollTabList.Add(tmpScrollTab);
        }
        gameObject.GetComponent<UITable>().Reposition();
        gameObject.GetComponent<UIScrollView>().ResetPosition();

        foreach(var tab in scrollTabList) {
            Vector3 tmp = tab.transform.localPosition;
            tmp.x = 0;
            tab.transform.localPosition = tmp;
            tab.GetComponent<GachaTabView>().SwitchTab(false);
        }
        scrollTabList[nowIndex].GetComponent<GachaTabView>().SwitchTab(true);

        StartCoroutine(LoadImages());
    }

    private System.Collections.IEnumerator LoadImages() {
        yield return null;
        //最初の画像
        for(int i = 0; i < scrollTabList.Count; i++) {
            var tabPath = GachaDataModel2.Instance.TabList[i].tabImagePath;
            if(tabPath != null) {
                string path = EnvironmentConfig.ImageHostURL + "/" + tabPath;
                using(var www = new WWW(path)) {
                    yield return www;
                    scrollTabList[i].GetComponent<GachaTabView>().SetTexture(www.texture);
                }
            }
        }

        //優先表示
        for(int i = 0; i < scrollTabList.Count; i++) {
            var tabPath = GachaDataModel2.Instance.TabList[i].tabImagePathTitle;
            if(tabPath != null) {
                string path = EnvironmentConfig.ImageHostURL + "/" + tabPath;
                using(var www = new WWW(path)) {
                    yield return www;
                    scrollTabList[i].GetComponent<GachaTabView>().SetTitleTexture(www.texture);
                }
            }
        }

        // isLoaded becomes true only after both passes have finished.
        isLoaded = true;

        yield return null;
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public void selectTab(int index) {
        // Selecting the tab that is already selected does nothing: no sound, no highlight change
        // and no callback.
        if(nowIndex == index) return;
        SoundManager.instance.PlaySE(SoundManager.SE_SELECT);
		scrollTabList[nowIndex].GetComponent<GachaTabView>().SwitchTab(false);
		scrollTabList[index].GetComponent<GachaTabView>().SwitchTab(true);
        nowIndex = index;
        if(tabCallBack != null) tabCallBack(index);
    }
}
