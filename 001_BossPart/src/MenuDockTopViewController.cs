/*
 * Controls the dock menu's top page. Awake hides the panel, shows the loading overlay and starts
 * SetInfo, which waits for master data, fetches badge counts and advances the dock reservation
 * flag. SetInfo then syncs user data before level-gating the Production button and revealing the
 * panel. Button clicks turn the button's name into a dock page path and open it in the simple
 * webview scene.
 */
using System.Collections.Generic;
using System.Collections;
using System;

public class MenuDockTopViewController : BaseViewController
{
    public UnityEngine.GameObject impossible;
    public UnityEngine.GameObject button_Production;
    public UnityEngine.GameObject dockPageTop;

    // シーンマネージャのスクリプト取得用
    public BaseSceneManager basescenemanager;

    public override void Awake()
    {
        base.Awake();

        Loading.Instance.SetActive(true);

        if (dockPageTop == null)
        { dockPageTop = transform.Find("MainPanel").gameObject; }

        // The panel stays hidden until the user sync finishes, so the level-gated button is never
        // seen before its state is set.
        dockPageTop.SetActive(false);

        if (button_Production == null)
        { button_Production = transform.Find("MainPanel/Anchor_Center/Button_Production").gameObject; }

        if (impossible == null)
        { impossible = button_Production.transform.Find("Impossible").gameObject; }

        StartCoroutine(SetInfo());
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        MenuSceneManager.instance.SetBackAction();

        if (DefaultBGM == null)
        {
            SoundManager.PlayBgm("bgm_1004");
        }
    }

    private IEnumerator SetInfo()
    {
        while (!MasterDataManager.Instance.LoadComplete)
        {
            yield return null;
        }



        BaseSingleton<GameApiManager>.Instance.GetBadgeCount(json =>
        {
            Dictionary<string, object> dic = ((JsonWrapper)json).Dic;

            // infoCount is optional; when it is absent, the menu's info count is left unchanged.
            if (dic.ContainsKey("infoCount"))
            {
                MenuSceneManager.instance.infoCnt = dic.GetObject<int>("infoCount").ToString();
                MenuSceneManager.instance.SetInfoEventCnt();
            }

            // 入渠フラグを進める
            BaseSingleton<UserDataManager>.Instance.CheckPatternForReservation("dock/index");

            BaseSingleton<UserDataManager>.Instance.SyncUserData(res =>
            {
                // The threshold is level 10. At Lv 9 the collider is off and the Impossible
                // overlay shows; at Lv 10 the button is clickable and the overlay is hidden.
                button_Production.GetComponent<UnityEngine.Collider>().enabled = (BaseSingleton<UserDataManager>.Instance.User.Lv >= 10);
                impossible.SetActive((BaseSingleton<UserDataManager>.Instance.User.Lv < 10));
                dockPageTop.SetActive(true);

                Loading.Instance.SetActive(false);
            });

        }, error =>
        {
            // Errors are only logged, so the loading overlay stays on and the panel stays hidden.
            UnityEngine.Debug.LogError(error);
        });
    }



    public void OnClick(UnityEngine.GameObject target)
    {
        SoundManager.PlaySound("se_0001");
        // ボタンクリック時
        var genNowPageName = target.name.Replace("Button_", string.Empty);

        string url = EnvironmentConfig.DockPageURL;

        switch (genNowPageName)
        {
            case "ShipList": url += "/connect"; break;
            case "PartList": url += "/partsCategory"; break;
            case "Production": url += "/makeList"; break;
        }

        if (basescenemanager != null)
        {
            // The current scene is pushed with its page category only when a scene manager is
            // assigned; otherwise it is not pushed at all.
            MyPageSceneManager.PushSceneCheck(TFSceneManager.loadedLevelName, basescenemanager.PageMoveCategory);
        }
        BaseSingleton<GameWork>.Instance.simple_webview_url = url;
        MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, url);
    }
}
