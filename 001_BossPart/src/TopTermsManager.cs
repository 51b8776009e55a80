/*
 * Drives the terms-of-use consent screen as a scene singleton. Awake registers the instance and
 * hides every window, then Start requests the user's terms state from GameApiManager. The response
 * fills the user ID label and the four terms texts and records the terms version, or marks the
 * user as already agreed when no terms block comes back. OpenWindow resets and shows the consent
 * window, the detail tabs switch pages through SetPage, and agreeing sends the stored version back
 * before closing the panel. The static accessors all go through instance, so they work only after
 * Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class TopTermsManager : MonoBehaviour
{
    static readonly string API_ERROR_MESSAGE = "通信に失敗しました";
    static readonly string API_ERROR_YES_BUTTON = "はい"; // 共通言語表にはいのデータがないのでハードコードで回避

    private bool _isAgree = false;
    public bool IsAgree
    {
        get
        {
            return _isAgree;
        }
        private set
        {
            _isAgree = value;
        }
    }

    public static TopTermsManager Instance
    {
        get { return instance; }
    }

    public static bool IsLoading
    {
        get { return Instance.isLoading; }
    }

    public static int UserId
    {
        get { return Instance.userId; }
    }

    /// <summary>
    /// Order matches pageInfo indices: Terms 0, Privacy 1, FundSettlement 2, SpecificTrade 3; Count
    /// sizes the array at 4.
    /// </summary>
    enum PageType
    {
        Terms,
        Privacy,
        FundSettlement,
        SpecificTrade,
        Count,
    }

    /// <summary>
    /// One tab of the detail window: its content root, the tab label and button that get restyled,
    /// and the label that receives the terms text.
    /// </summary>
    [System.Serializable]
    class PageInfo
    {
        public GameObject contentRoot;
        public UILabel tabLabel;
        public UIButton tabSprite;
        public UILabel termsLabel;
    };

    private static TopTermsManager instance;
    /// <summary>
    /// Filled from terms_version in the response and sent back by OnAgreeYesButton; stays null if
    /// the response carries none.
    /// </summary>
    private string termsVersion;

    [SerializeField]
    private Color SelectedTabLabelColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
    [SerializeField]
    private Color DefaultTabLabelColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    [SerializeField]
    private Color SelectedTabLabelShadowColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    /// <summary>
    /// Alpha 0 makes the shadow of an unselected tab invisible by default.
    /// </summary>
    [SerializeField]
    private Color DefaultTabLabelShadowColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
    [SerializeField]
    private Vector2 SelectedTabLabelShadowOffset = Vector2.zero;
    [SerializeField]
    private Vector2 DefaultTabLabelShadowOffset = Vector2.zero;

    [SerializeField]
    private string SelectedTabSpriteName = string.Empty;
    [SerializeField]
    private string DefaultTabSpriteName = string.Empty;

    /// <summary>
    /// True from startup until the terms request succeeds or fails; read through IsLoading.
    /// </summary>
    private bool isLoading = true;
    /// <summary>
    /// -1 means no user ID yet; reset to -1 when the request reports an error code.
    /// </summary>
    private int userId = -1;


    /// <summary>
    /// Tab currently shown in the detail window; null until SetPage first runs, and Init does not
    /// clear it.
    /// </summary>
    private PageInfo selectedPage = null;

    [SerializeField]
    private PopupWindow errorPopup;

    [SerializeField]
    private PageInfo[] pageInfo = new PageInfo[(int)PageType.Count];

    [SerializeField]
    private UIPanel termsPanel = null;
    [SerializeField]
    private UILabel userIdLabel = null;

    [SerializeField]
    private GameObject termsWindow = null;
    [SerializeField]
    private GameObject termsWindow_NG = null;

    [SerializeField]
    private GameObject termsWindow_Detail = null;
    [SerializeField]
    private GameObject termsDetail_Terms = null;
    [SerializeField]
    private GameObject termsDetail_Privacy = null;
    [SerializeField]
    private GameObject termsDetail_FundSettlement = null;
    [SerializeField]
    private GameObject termsDetail_SpecificTrade = null;


    /// <summary>
    /// Error-code callback for the terms request: ends loading and drops the user ID back to -1.
    /// </summary>
    void OnErrorGetUserTermsInfo(int errorCode, string errorMessage)
    {
        isLoading = false;
        userId = -1;
    }

    /// <summary>
    /// ユーザ-規約情報を取得する
    /// </summary>
    public static void GetUserTermsInfo()
    {
        // Resetting agreement first means IsNeedTermsWindow answers true until a response proves
        // agreement.
        Instance.IsAgree = false;
        TopTermsManager.Instance.isLoading = true;
        BaseSingleton<GameApiManager>.Instance.GetUserTermsApi(
            (result) =>
            {
                // 通信成功
                TopTermsManager.Instance.isLoading = false;

                var resultObj = ((JsonWrapper)result).Dic;

                if (resultObj == null)
                {
                    return;
                }

                if (resultObj.ContainsKey("user_id"))
                {
                    TopTermsManager.Instance.userId = resultObj.GetObject<int>("user_id", false);
                    // ユーザID表示
                    TopTermsManager.Instance.userIdLabel.text = "USER ID: " + TopTermsManager.UserId.ToString();
                }

                if (resultObj.ContainsKey("terms"))
                {
                    var termsObj = resultObj.GetObject<Dictionary<string, object>>("terms", false);
                    // Indices follow PageType, so use_policy goes to the Terms page and
                    // transaction_law to the SpecificTrade page.
                    if (termsObj.ContainsKey("use_policy"))
                    {
                        TopTermsManager.Instance.pageInfo[0].termsLabel.text = termsObj.GetObject<string>("use_policy", false);
                    }
                    if (termsObj.ContainsKey("privacy_policy"))
                    {
                        TopTermsManager.Instance.pageInfo[1].termsLabel.text = termsObj.GetObject<string>("privacy_policy", false);
                    }
                    if (termsObj.ContainsKey("payment_law"))
                    {
                        TopTermsManager.Instance.pageInfo[2].termsLabel.text = termsObj.GetObject<string>("payment_law", false);
                    }
                    if (termsObj.ContainsKey("transaction_law"))
                    {
                        TopTermsManager.Instance.pageInfo[3].termsLabel.text = termsObj.GetObject<string>("transaction_law", false);
                    }
                }
                else
                {
                    // 規約への同意語
                    // api的にはterms要素が無ければ同意済みであることは確かな模様
                    TopTermsManager.Instance.IsAgree = true;
                }

                if (resultObj.ContainsKey("terms_version"))
                {
                    TopTermsManager.Instance.termsVersion = resultObj.GetObject<string>("terms_version", false);
                }
            }
            , (errorMessage) =>
            {
                // 通信失敗
                TopTermsManager.Instance.isLoading = false;
            }
            , TopTermsManager.Instance.OnErrorGetUserTermsInfo
        );
    }

    public static bool IsNeedTermsWindow()
    {
        if (!TopTermsManager.Instance.IsAgree) {
            return true;
        }
        return false;
    }


    public static void OpenWindow()
    {
        // Init hides every sub-window and restores default tab styling before the main window and
        // panel are shown, so a reopened window starts from the same state.
        TopTermsManager.Instance.Init();
        TopTermsManager.Instance.termsWindow.SetActive(true);
        TopTermsManager.Instance.termsPanel.gameObject.SetActive(true);
    }

    public static void OpenErrorPopup(System.Action callback)
    {
        TopTermsManager.Instance.errorPopup.MessageText = API_ERROR_MESSAGE;
        TopTermsManager.Instance.errorPopup.YesButtonText = API_ERROR_YES_BUTTON;
        TopTermsManager.Instance.errorPopup.Open(callback, null);
    }

    public static void CloseWindow()
    {
        // Hides only the panel; the inner windows keep their state until the next OpenWindow calls
        // Init.
        TopTermsManager.Instance.termsPanel.gameObject.SetActive(false);
    }

    private void OnAgreeYesButton()
    {
        // Confirms the stored termsVersion; only a successful reply sets IsAgree and closes the
        // panel, while a failed one leaves the window open with nothing shown.
        BaseSingleton<GameApiManager>.Instance.UserConfirmTerms(
            termsVersion,
            (result) =>
            {
                // 通信成功
                IsAgree = true;
                CloseWindow();
            }
              , (errorMessage) =>
              {
                  // 通信失敗
              }
          );
    }

    private void OnAgreeNgButton()
    {
        // Declining shows the NG window; its close button shuts the panel without touching
        // IsAgree, so IsNeedTermsWindow still returns true.
        termsWindow_NG.SetActive(true);
    }

    private void OnAgreeNgWindowCloseButton()
    {
        CloseWindow();
    }

    private void OnTermsButton()
    {
        OpenDetailWindow();
        SetPage(PageType.Terms);
    }

    private void OnPrivacyButton()
    {
        OpenDetailWindow();
        SetPage(PageType.Privacy);
    }

    private void OnCloseDetailWindow()
    {
        termsWindow_Detail.SetActive(false);
    }

    private void OpenDetailWindow()
    {
        termsWindow_Detail.SetActive(true);
    }

    void SetTabInfoDefault(PageInfo info)
    {
        info.tabLabel.color = DefaultTabLabelColor;
        info.tabLabel.effectDistance = DefaultTabLabelShadowOffset;
        info.tabLabel.effectColor = DefaultTabLabelShadowColor;
        info.tabSprite.normalSprite = DefaultTabSpriteName;
    }

    void SetTabInfoSelected(PageInfo info)
    {
        info.tabLabel.color = SelectedTabLabelColor;
        info.tabLabel.effectDistance = SelectedTabLabelShadowOffset;
        info.tabLabel.effectColor = SelectedTabLabelShadowColor;
        info.tabSprite.normalSprite = SelectedTabSpriteName;
    }

    void SetPage(PageType tab)
    {
        // Restores the previous tab first; e.g. Terms then Privacy hides the Terms content, resets
        // its tab to default colours and sprite, then shows Privacy styled as selected.
        if (selectedPage != null)
        {
            selectedPage.contentRoot.SetActive(false);
            SetTabInfoDefault(selectedPage);
        }


        // The enum value indexes pageInfo directly, so the Inspector array must keep at least four
        // entries in PageType order.
        selectedPage = pageInfo[(int)tab];

        selectedPage.contentRoot.SetActive(true);
        SetTabInfoSelected(selectedPage);
    }

    private void OnDetailTab_Terms()
    {
        SetPage(PageType.Terms);
    }

    private void OnDetailTab_Privacy()
    {
        SetPage(PageType.Privacy);
    }

    private void OnDetailTab_FundSettlement()
    {
        SetPage(PageType.FundSettlement);
    }

    private void OnDetailTab_SpecificTrade()
    {
        SetPage(PageType.SpecificTrade);
    }


    private void InactiveAll()
    {
        termsWindow.SetActive(false);
        termsWindow_NG.SetActive(false);
        termsWindow_Detail.SetActive(false);

        termsDetail_Terms.SetActive(false);
        termsDetail_Privacy.SetActive(false);
        termsDetail_FundSettlement.SetActive(false);
        termsDetail_SpecificTrade.SetActive(false);
    }

    private void Init()
    {
        InactiveAll();

        // Resets every tab to default styling; selectedPage is left as is, so the next SetPage
        // hides it again before switching.
        for(int i = 0; i < pageInfo.Length; ++i)
        {
            SetTabInfoDefault(pageInfo[i]);
        }
    }

    void Awake()
    {
        instance = this;
        // The panel starts hidden; it appears only through OpenWindow.
        termsPanel.gameObject.SetActive(false);
        InactiveAll();

        IsAgree = false;
    }

    void Start()
    {
        // Start runs after this component's Awake, so instance is already set when the request and
        // its callbacks use it.
        GetUserTermsInfo();
    }
}
