/*
 * Builds the global menu view object on Start and handles each button press through a callback.
 * The callback plays a select sound and maps the pressed button's name to a page URL through a
 * static table. When a URL is found, it stores the URL in GameWork and starts an asynchronous
 * change to the simple webview scene. Buttons mapped to null, and names missing from the table,
 * only play the sound and leave the scene as it is.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalMenuView : MonoBehaviour
{
    /// <summary>
    /// Spawned at runtime in Start; the string its Init callback receives is handled as a button
    /// name by GlobalMenuViewCallback.
    /// </summary>
    private GlobalMenuViewObject menuViewObject;

    void Awake()
    {
    }

    void Start()
    {
        // A new GameObject is created here, so each Start adds one more view object to the scene.
        menuViewObject = new GameObject("GlobalMenuViewObject").AddComponent<GlobalMenuViewObject>();
        menuViewObject.Init(
            (msg) => { GlobalMenuViewCallback(msg); }
        );
    }

    /// <summary>
    /// ボタン押下処理
    /// </summary>
    private void GlobalMenuViewCallback(string buttonName)
    {
        //  効果音再生
        SoundManager.PlaySelectSound();

        // 開く画面を確定する
        string url = ConvertURLFromButtonName(buttonName);

        // A null URL comes either from a button that opens no page (the menu and close buttons) or
        // from an unknown name; in both cases the press only plays the sound.
        if(url != null)
        {
            DebugUtils.Log("GlobalMenuViewCallback: buttonName=" + buttonName + ", url=" + url);
            // The URL goes into GameWork before the scene change is requested, and is also passed
            // as an argument to the change itself.
            BaseSingleton<GameWork>.Instance.simple_webview_url = url;
            MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, url, string.Empty);
        }
    }

    /// <summary>
    /// Maps button names to page URLs; the values are read from EnvironmentConfig once, when this
    /// class is first initialized. A null value marks a button that opens no page, and both present
    /// buttons share one URL.
    /// </summary>
    static private readonly Dictionary<string, string> buttonAndURLRelations = new Dictionary<string, string>() {
        { "GlobalMenuInfoButton", EnvironmentConfig.InformationPageURL },        // お知らせページ
        { "GlobalMenuHomeButton", EnvironmentConfig.MyPageURL },                 // ホーム
        { "GlobalMenuPresentButton", EnvironmentConfig.PresentPageURL },         // プレゼント
        { "GlobalMenuMenuButton", null },                                        // メニュー
        { "SubMenuCloseButton", null },                                          // メニューを閉じる
        { "SubMenuKantaisenButton", EnvironmentConfig.KantaisenPageURL },        // 艦隊戦
        { "SubMenuTotalWarButton", EnvironmentConfig.TotalWarPageURL },          // 総力戦
        { "SubMenuMissionButton", EnvironmentConfig.MissionPageURL },            // 出撃
        { "SubMenuSeninButton", EnvironmentConfig.SeninPageURL },                // 戦隊
        { "SubMenuDockButton", EnvironmentConfig.DockPageURL },                  // 修復
        { "SubMenuSyoukaiButton", EnvironmentConfig.SyoukaiPageURL },            // 艦娘一覧
        { "SubMenuJissekiButton", EnvironmentConfig.JissekiPageURL },            // 戦果
        { "SubMenuSendanButton", EnvironmentConfig.SendanPageURL },              // 出撃の詳細
        { "SubMenuBosyuuButton", EnvironmentConfig.BosyuuPageURL },              // 募集
        { "SubMenuProfileButton", EnvironmentConfig.ProfilePageURL },            // プロフィール
        { "SubMenuSnsButton", EnvironmentConfig.SnsPageURL },                    // SNS連携
        { "SubMenuItemButton", EnvironmentConfig.ItemPageURL },                  // アイテム
        { "SubMenuShopButton", EnvironmentConfig.ShopPageURL },                  // ショップ
        { "SubMenuCrystalButton", EnvironmentConfig.CrystalPageURL },            // 精錬
        { "SubMenuKoukanButton", EnvironmentConfig.KoukanPageURL },              // 交換所
        { "SubMenuPresentButton", EnvironmentConfig.PresentPageURL },            // プレゼント
        { "SubMenuHelpButton", EnvironmentConfig.HelpPageURL },                  // ヘルプ
        { "SubMenuSetteiButton", EnvironmentConfig.SetteiPageURL },              // 設定
        { "SubMenuTasseiButton", EnvironmentConfig.TasseiPageURL },              // たっせー
        { "SubMenuInviteCodeButton", EnvironmentConfig.InviteCodePageURL },      // 招待コード
        { "SubMenuKisyuhenButton", EnvironmentConfig.KisyuhenPageURL },          // 機種変更
        { "SubMenuTanmatsuButton", EnvironmentConfig.TanmatsuPageURL }           // 端末切り替え
	};

    /// <summary>
    /// ボタン名からURLの取得
    /// </summary>
    /// <param name="buttonName">ボタン名</param>
    /// <returns>url</returns>
    public static string ConvertURLFromButtonName(string buttonName)
    {
        // ContainsKey guards the indexer, which would throw KeyNotFoundException for an unknown
        // name; a null buttonName makes ContainsKey throw ArgumentNullException.
        if (buttonAndURLRelations.ContainsKey(buttonName))
        {
            return buttonAndURLRelations[buttonName];
        }
        return null;
    }
}
