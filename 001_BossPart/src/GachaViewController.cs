/*
 * Top controller of the gacha screen. Start builds one ScrollGachaList per tab in
 * GachaDataModel2.TabList, picks the starting tab from the page arguments and hands tab switching
 * to GachaTabManager. DelayDrawPointMenu keeps the panels nearly transparent until the tab manager
 * reports it has loaded, then reveals them in steps. Update drives the recommendation rotation:
 * every RECOMMEND_MAX_TIME seconds it advances recommendIndex on the visible list, and a negative
 * recommendChangeTime stops the rotation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

public class GachaViewController : BaseViewController
{
    public UILabel labelFooterGachaPoint;
    public UILabel labelFooterGachaCrystal;
    public UIPanel panel;
    public GameObject pointMenu_obj;

    private const float RECOMMEND_MAX_TIME = 3f;
    private int select_navi_btn;
    /// <summary>
    /// Seconds since the last recommendation change. A negative value means rotation is stopped,
    /// which a ScrollGachaList callback sets.
    /// </summary>
    private float recommendChangeTime;

    public GameObject window_popup;

    public GachaTabManager tabManager;
    public GameObject anchor_center;
    public GameObject top;

    private List<GameObject> scrollGachaList;
    private int scrollGachaIndex;
    private int recommendIndex;

    public List<GameObject> title_obj_other;

    private void OnEnable()
    {
        // Set to -1 so the first rotation step lands on index 0. Starting the timer at
        // RECOMMEND_MAX_TIME makes the next Update rotate at once; on the first activation, Start
        // then lowers it to 1.
        this.recommendIndex = -1;
        var instance = GachaManager.instance;
        this.recommendChangeTime = RECOMMEND_MAX_TIME;
        this.top.SetActive(true);
        instance.ResetOneMoreGacha();

        GachaManager.instance.SetBackAction();
    }

    private void OnDisable() {
        this.top.SetActive (false);
    }

    // Use this for initialization
	void Start () {
	    Debug.Log ("GachaViewController Start called.");
        scrollGachaList = new List<GameObject>();
        var model = GachaData.GachaDataModel2.Instance;
        var tabLength = model.TabList.Count;

        int def_tab = 0;
        MyPageSceneManager.Scene pageScene = MyPageSceneManager.GetCurrentScene ();
        object[] args = null;
        if (pageScene.pageArgs != null) {
            args = pageScene.pageArgs.ToArray ();
            // Only an int first argument picks the tab. An index past the last tab falls back to
            // 0; for example, 5 with 3 tabs gives 0.
            if (args.Length > 0 && (args [0] is int)) {
                def_tab = (int)args [0];
                if (def_tab >= tabLength) {
                    def_tab = 0;
                }
            }
        }
        this.scrollGachaIndex = def_tab;
        for (int i = 0; i < tabLength; i++) {
            var obj = GameObject.Instantiate (Resources.Load (GachaManager.PREPARE_PATH + "/Scroll_GachaList2")) as GameObject;
            // This callback stops the automatic rotation for good.
            obj.GetComponent<ScrollGachaList> ().Initialize (i, anchor_center.transform, () => {
                this.recommendChangeTime = -1f;
            });
            scrollGachaList.Add (obj);
        }
        // On a tab change, every list is hidden, the chosen one is shown and reset to its first
        // navi button, and the timer is set to 2.99 so the first recommendation appears about 0.01
        // s later.
        tabManager.Initialize (tabLength, def_tab, (index) => {
            foreach (var obj in scrollGachaList) {
                obj.SetActive (false);
            }
            scrollGachaList [index].SetActive (true);
            scrollGachaIndex = index;
            scrollGachaList [index].GetComponent<ScrollGachaList> ().SelectNaviBtn (0);
            this.recommendIndex = -1;
            this.recommendChangeTime = 2.99f;
            GachaManager.instance.SetGachaTabIndexAndArgs (index);
            Debug.Log ("tab" + index + "selected.");
        });
        this.pointMenu_obj.GetComponent<UISprite>().alpha = 0.01f;
        // With the timer at 1, the first rotation comes about 2 seconds after start.
        this.recommendChangeTime = 1f;
        
        // The panel starts invisible and goes to a near-invisible 0.01 in the
        // WaitThenCallbackRoutine callback. Full alpha waits for DelayDrawPointMenu.
        this.panel.alpha = 0f;
        this.WaitThenCallbackRoutine(0f, ()=>{
            this.panel.alpha = 0.01f;
        });
        this.StartCoroutine(DelayDrawPointMenu());
	}

    private IEnumerator DelayDrawPointMenu()
    {
        // Polls each frame until the tab manager has loaded. It then reveals in order: the other
        // title objects, the main panel, the top panel at the next frame end, the point menu, and
        // finally the current tab's list.
        while (tabManager.isLoaded == false) {
            yield return null;
        }
        foreach (var obj in this.title_obj_other) {
            obj.SetActive(true);
        }
        yield return null;
        this.panel.alpha = 1f;

        //上部フォントの描画ディレイ
        var topPanel = this.top.transform.FindChild("MainPanel").GetComponent<UIPanel>();
        yield return new WaitForEndOfFrame();
        topPanel.alpha = 1f;
        top.SetActive(true);

        this.pointMenu_obj.GetComponent<UISprite>().alpha = 1f;
        yield return new WaitForEndOfFrame();
        scrollGachaList [tabManager.nowIndex].SetActive (true);
    }

    
    // Update is called once per frame
	void Update () {
        this.UpdateRecommend();
	}

    public void SetFooterMenu(int point, int crystal)
    {
        this.labelFooterGachaPoint.text = point.ToString();
        this.labelFooterGachaCrystal.text = crystal.ToString();
    }

    private void UpdateRecommend()
    {
        if (recommendChangeTime < 0) return;
        this.recommendChangeTime += Time.deltaTime;
        if (this.recommendChangeTime >= RECOMMEND_MAX_TIME) {
            var scrollGacha = scrollGachaList [scrollGachaIndex].GetComponent<ScrollGachaList> ();
            // While the visible list is still loading, the timer is parked at 2.99. The check then
            // repeats next frame without advancing or losing the elapsed time.
            if (scrollGacha.LoadComplete == false) {
                recommendChangeTime = RECOMMEND_MAX_TIME - 0.01f;
                return;
            }
            this.recommendChangeTime = 0f;
            // The index wraps at the end: with 3 recommendations, index 2 advances to 3 and is
            // reset to 0.
            this.recommendIndex++;
            
            var model = GachaData.GachaDataModel2.Instance;
            if (this.recommendIndex >= model.TabList [this.scrollGachaIndex].recommendationList.Count) {
                this.recommendIndex = 0;
            }
            scrollGacha.ChangeRecommend (this.recommendIndex);

        }
    }
    

}
