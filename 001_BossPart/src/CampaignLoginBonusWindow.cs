/*
 * Shows a campaign login bonus popup with a title and caption. When OK is pressed, it either opens
 * the campaign page in the simple webview scene or closes the popup. SetWindowData fills the
 * labels and records the window as the static instance but leaves it hidden. OpenWindow later
 * makes it visible. The stored relative URL decides, at OK time, whether the click navigates or
 * only closes.
 */
using UnityEngine;
using System.Collections;
using Hashtable = System.Collections.Hashtable;

public class CampaignLoginBonusWindow : MonoBehaviour
{
    [SerializeField]
    private UILabel label_title;

    [SerializeField]
    private UILabel label_caption;

    public static CampaignLoginBonusWindow instance;

    public bool isOpen;


    private string URL { get; set; }
    private string Title { get; set; }
    private string Caption { get; set; }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// ウィンドウ情報の設定
    /// 非表示時に次のウィンドウがリソースをロードしている場合がある為、
    /// オープンしない
    /// </summary>
    /// <param name="data"></param>
    public void SetWindowData(MainMenuModel.CampaignLoginBonus data)
    {
        // The default caption is set first and is replaced below only when the data supplies a
        // non-empty caption, so an empty caption keeps the default text.
        if (string.IsNullOrEmpty(data.Caption))
        {
            Caption = "受け取れるアイテムがあるよ";
        }

        // The static instance always points to the window configured most recently.
        instance = this;
        URL = data.URL;
        Title = data.Title;
        if (!string.IsNullOrEmpty(data.Caption))
            Caption = data.Caption;

        label_title.text = Title;
        label_caption.text = Caption;
        // Configuring does not show the window, so isOpen stays false until OpenWindow runs.
        isOpen = false;
    }

    /// <summary>
    /// ウィンドウ情報をもとにウィンドウを表示
    /// </summary>
    public void OpenWindow()
    {
        gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        gameObject.SetActive(true);
        isOpen = true;
    }

    public void OnClickOKBtn()
    {
        // An empty URL means the bonus has no page to show, so OK behaves like the close button.
        if (string.IsNullOrEmpty(URL))
        {
            ClosePopup();
            return;
        }
        // The stored URL is relative and is appended to the base URL; the full address is both
        // saved on GameWork and passed to the scene change.
        string url = EnvironmentConfig.BaseURL + URL;
        BaseSingleton<GameWork>.Instance.simple_webview_url = url;
        MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, url);
    }

    // 閉じるボタン
    public void OnClickClose()
    {
        ClosePopup();
    }

    // ポップアップを閉じる
    public void ClosePopup()
    {
        // Closing only plays the Popup_Close clip; this method itself neither deactivates the
        // object nor clears isOpen.
        Animation animation = gameObject.GetComponent<Animation>();
        animation.Play("Popup_Close");
    }
}
