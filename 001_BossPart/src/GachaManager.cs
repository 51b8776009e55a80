/*
 * Runs the gacha scene. Awake publishes this object through a static field that every static
 * member reads. Start hides each page and starts Init, which waits for master data, scales the
 * layout and opens the Top page; pages are children of pagesParent named after GachaPageType
 * members. A draw goes from a confirmation popup to OnExecuteGacha, which fetches a token, calls
 * the crystal, point or ticket API, and on success fills gachaResult and switches to the Result
 * page. The popup's arguments are kept so the same draw can be offered again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaManager : BaseSceneManager
{
    #region Field
    public static readonly string CACHE_TEXTURE_CHARACTER_GROUP = "GachaCharacter";

    private Dictionary<int, Texture2D> fullSizeCharTextureCache = new Dictionary<int, Texture2D>();
    private Dictionary<string, Texture2D> bannerTextureCache = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Set in Awake. Every static member dereferences it, so none of them may be used before this
    /// scene's Awake has run.
    /// </summary>
    public static GachaManager instance;
    [SerializeField]
    private GameObject pagesParent;

    /// <summary>
    /// Name of the page on show. Before the first ChangePage it holds the enum's default value, and
    /// Start has already hidden that page.
    /// </summary>
    private GachaPageType currentPage;
    [SerializeField]
    private GachaResult gachaResult;
    [SerializeField]
    private GameObject title;
    [SerializeField]
    private GameObject titleResult;

    [SerializeField]
    private GameObject resizeTargetObject;
    [SerializeField]
    private UIWidget resizeTargetWidget; 
    #endregion

    #region Field(Property)
    public static GachaManager Instance
    {
        get { return instance; }
    }

    public static GachaPageType CurrentPage
    {
        get { return Instance.currentPage; }
    }

    public GachaResult GachaResult
    {
        get { return gachaResult; }
    }

    public static Dictionary<int, Texture2D> FullSizeCharTextureCache
    {
        get { return Instance.fullSizeCharTextureCache; }
    }

    public static Dictionary<string, Texture2D> BannerTextureCache
    {
        get { return Instance.bannerTextureCache; }
    }
    #endregion

    /// <summary>
    /// Coによるマスターデータダウンロードを待つ
    /// </summary>
    private IEnumerator Init()
    {
        BaseSingleton<Loading>.Instance.SetActive(true);
        // Polls once per frame until the master data download reports that it is complete. Nothing
        // here times out, so no page opens until then.
        while (true)
        {
            if (MasterDataManager.Instance.LoadComplete)
            {
                break;
            }
            yield return null;
        }
        yield return null;

        // Scale factor against a 1136-wide layout. A widget 1334 wide gives 1334 / 1136 ≈ 1.174,
        // applied equally on all three axes; the float literal makes the division floating-point.
        float size = resizeTargetWidget.width / 1136f;
        resizeTargetObject.transform.localScale = new Vector3(size, size, size);
        ChangePage(GachaPageType.Top);
        yield return null;
    }

    #region Unity event function
    public override void Awake()
    {
        // This has to come before base.Awake and any other use, because the static accessors read
        // this field.
        instance = this;

        PageMoveCategory = "GachaTop";
        SoundManager.PlayBgm("bgm_1005");
        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        // Sets the capacity values 30 * 1024 * 1024 (31,457,280) and 30 for the character texture
        // group before any page can load into it.
        CacheTextureManager.SetCapacity(CACHE_TEXTURE_CHARACTER_GROUP, 30 * 1024 * 1024, 30);

        // Hides the child of pagesParent named after each GachaPageType member, so every page
        // starts hidden and ChangePage decides which one shows. A member without a child of the
        // same name makes Find return null, and the .gameObject access then throws.
        string[] list = System.Enum.GetNames(typeof(GachaPageType));
        for (int i = 0; i < list.Length; ++i)
        {
            pagesParent.transform.Find(list[i]).gameObject.SetActive(false);
        }

        StartCoroutine(Init());
    }

    public override void Update()
    {
        base.Update();
    }
    #endregion

    #region Method
    public static void OnError(string message, GachaErrorType errorType)
    {
    }

    /// <summary>
    /// Hides the current page and sends it OnPageDisable, then shows the requested page and sends
    /// it OnPageEnable. DontRequireReceiver lets pages without those handlers pass silently. Asking
    /// for the page already on show disables and re-enables it, so that page receives both
    /// messages.
    /// </summary>
    public static void ChangePage(GachaPageType pageType)
    {
        GameObject page = Instance.pagesParent.transform.Find(Instance.currentPage.ToString()).gameObject;
        page.SetActive(false);
        page.SendMessage("OnPageDisable", SendMessageOptions.DontRequireReceiver);

        // Updated between the two lookups so that the second Find resolves the new page's child.
        Instance.currentPage = pageType;

        page = Instance.pagesParent.transform.Find(Instance.currentPage.ToString()).gameObject;
        page.SetActive(true);
        page.SendMessage("OnPageEnable", SendMessageOptions.DontRequireReceiver);

        Instance.ChangeTitle(pageType);
    }
    public static void MoveWebviewPage(string webviewUrl)
    {
        SoundManager.PlaySelectSound();

        // The web view URL is the base URL plus "/" plus the given path, so the path should not
        // start with a slash; a full address (the crystal shop's, EnvironmentConfig.CrystalPageURL)
        // is opened as it is.
        string url = webviewUrl.StartsWith(EnvironmentConfig.BaseURL) ? webviewUrl : EnvironmentConfig.BaseURL + "/" + webviewUrl;

        BaseSingleton<GameWork>.Instance.simple_webview_url = url;

        MyPageSceneManager.PushSceneCheck(TFSceneManager.loadedLevelName, Instance.PageMoveCategory);
        MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, url);
    }

    /// <summary>
    /// 海域ルート排出ガチャ対応
    /// ガチャラインナップ取得
    /// </summary>
    public static IEnumerator GetTreasureRouteApiResult(System.Action<Dictionary<string, object>> onFinished)
    {
        // Either callback sets this flag. The loop below yields one frame at a time until then, so
        // a caller can yield on this coroutine to wait for the request.
        bool isFinished = false;
        BaseSingleton<GameApiManager>.Instance.GetTreasureRoute(
        success =>
        {
            isFinished = true;
            // onFinished gets the response dictionary only on success; on error it is never called
            // and the coroutine just ends.
            onFinished(((JsonWrapper)success).Dic);
        },
        error =>
        {
            isFinished = true;
        });

        while (true)
        {
            if (isFinished)
            {
                break;
            }
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// 海域ルート排出ガチャ対応
    /// </summary>
    public static IEnumerator ExecuteTreasureRouteApi(System.Action<Dictionary<string, object>> onFinished)
    {
        bool isFinished = false;
        BaseSingleton<GameApiManager>.Instance.ExecuteTreasureRouteApi(
        success =>
        {
            isFinished = true;
            onFinished(((JsonWrapper)success).Dic);
        },
        error =>
        {
            isFinished = true;
        });

        while (true)
        {
            if (isFinished)
            {
                break;
            }
            yield return null;
        }
        yield return null;
    }

    public static IEnumerator GetCanTreasureRouteApiResult(System.Action<bool> onFinished)
    {
        bool isFinished = false;
        BaseSingleton<GameApiManager>.Instance.GetCanTreasureRoute(
        success =>
        {
            Dictionary<string, object> data = ((JsonWrapper)success).Dic;
            // False when the response lacks can_treasure_route; otherwise the stored value.
            bool isActive = data.ContainsKey("can_treasure_route") && data.GetObject<bool>("can_treasure_route");
            // The callback runs before the flag is set. On error it is not called at all, so the
            // caller gets no result.
            onFinished(isActive);
            isFinished = true;
        },
        error =>
        {
            isFinished = true;
        });

        while (true)
        {
            if (isFinished)
            {
                break;
            }
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Shows the loading overlay, fetches a draw token and then dispatches on gachaApiType: 1
    /// crystal, 2 point, 3 ticket. itemId is passed on only for tickets. Each path hides the
    /// overlay on error, and InitGachaResult hides it on success.
    /// </summary>
    public void OnExecuteGacha(int gachaApiType, int gachaId, int itemId, int gachaCount)
    {
        BaseSingleton<Loading>.Instance.SetActive(true);

        BaseSingleton<GameApiManager>.Instance.GetGachaToken(
            success =>
            {
                Dictionary<string, object> d = ((JsonWrapper)success).Dic;
                string token = d.GetObject<string>("token");

                switch (gachaApiType)
                {
                    case 2:
                        OnExecutePointGacha(gachaId, token, gachaCount);
                        break;
                    case 1:
                        OnExecuteCrystalGacha(gachaId, token, gachaCount);
                        break;
                    case 3:
                        OnExecuteTicketGacha(gachaId, itemId, token, gachaCount);
                        break;
                    default:
                        DebugUtils.LogError("Error : GachaPage_TopBanner. gachaType is undefined.");
                        break;
                }
            },
            error =>
            {
                BaseSingleton<Loading>.Instance.SetActive(false);
            });
    }

    /// <summary>
    /// The result model is built first, so the data is in place when the Result page and its Slot
    /// subpage receive OnPageEnable.
    /// </summary>
    private void InitGachaResult(Dictionary<string, object> data)
    {
        gachaResult.Initialize(data);

        BaseSingleton<Loading>.Instance.SetActive(false);

        ChangePage(GachaPageType.Result);
        gachaResult.ChangePage(GachaResultPageType.Slot);
    }

    private void OnExecutePointGacha(int gachaId, string token, int gachaCount)
    {
        BaseSingleton<GameApiManager>.Instance.ExecutePointGacha(
            gachaId,
            token,
            gachaCount,
            success =>
            {
                Dictionary<string, object> data = ((JsonWrapper)success).Dic;

                InitGachaResult(data);
            },
            error =>
            {
                BaseSingleton<Loading>.Instance.SetActive(false);
            });
    }

    private void OnExecuteCrystalGacha(int gachaId, string token, int gachaCount)
    {
        BaseSingleton<GameApiManager>.Instance.ExecuteCrystalGacha(
            gachaId,
            token,
            gachaCount,
            success =>
            {
                Dictionary<string, object> data = ((JsonWrapper)success).Dic;

                InitGachaResult(data);
            },
            error =>
            {
                BaseSingleton<Loading>.Instance.SetActive(false);
            });
    }

    private void OnExecuteTicketGacha(int gachaId, int ticketId, string token, int gachaCount)
    {
        BaseSingleton<GameApiManager>.Instance.ExecuteTabTicketGacha(
            gachaId,
            ticketId,
            token,
            gachaCount,
            success =>
            {
                Dictionary<string, object> data = ((JsonWrapper)success).Dic;

                InitGachaResult(data);
            },
            error =>
            {
                BaseSingleton<Loading>.Instance.SetActive(false);
            });
    }

    /// <summary>
    /// Top shows title and hides titleResult; every other page type does the reverse.
    /// </summary>
    private void ChangeTitle(GachaPageType pageType)
    {
        if (pageType == GachaPageType.Top)
        {
            title.SetActive(true);
            titleResult.SetActive(false);
        }
        else
        {
            title.SetActive(false);
            titleResult.SetActive(true);
        }
    } 
    #endregion


    #region 一覧型ガチャ画面
    public static readonly string PREPARE_PATH = "Prefabs/Gacha/Prepare";
    public static readonly string SCENES_PATH = "Prefabs/Gacha/Scenes/";
    public static readonly string PREFAB_SCENES_GACHA = "Scenes_Gacha";
    public static readonly string BANNER_PATH = "Prefabs/Gacha/Banner/";
    public static readonly string GACHA_WINDOW_OPEN = "gacha_window_open";
    public static readonly string GACHA_WINDOW_CLOSE = "gacha_window_close";

    /// <summary>
    /// Crystal10 is the only type that ShowPopUp turns into a ten-draw request; every other type
    /// draws once.
    /// </summary>
    public enum GachaType
    {
        Normal,
        Begginer,
        Crystal1,
        Crystal10,
        Star3,
        Star4,
        Star5,
    }

    /// <summary>
    /// 引いたガチャ(もう一回引く時に使う)
    /// </summary>
    public class GachaOneMoreArgs
    {
        /// <summary>
        /// Stored by ShowPopUp so that ShowOneMoreGacha can replay the same draw. price appears in
        /// the confirmation text.
        /// </summary>
        public int gachaId;
        public int price;
        public GachaType type;
        public int ticketId;
        public int rarity;

        public GachaOneMoreArgs(int gachaId, int price, GachaType type, int ticketId, int rarity)
        {
            this.gachaId = gachaId;
            this.price = price;
            this.type = type;
            this.ticketId = ticketId;
            this.rarity = rarity;
        }
    }

    public bool isResultListLoaded = false;
    public GachaType selectGachaType = GachaType.Normal;
    private GachaOneMoreArgs oneMoreArgs;
    private int oneMoreApiType;

    /// <summary>
    /// 所持アイテム数
    /// </summary>
    public int GetItem(int itemId)
    {
        TUserItem item;
        // The owned count of the item, or 0 when the user has no entry for that id.
        return BaseSingleton<UserDataManager>.Instance.UserItems.TryGetValue(itemId, out item) ? item.Count : 0;
    }

    public void ShowPopUpCrystal(GachaOneMoreArgs args) { ShowPopUp(args, 1); }
    public void ShowPopUpGachaPoint(GachaOneMoreArgs args) { ShowPopUp(args, 2); }
    public void ShowPopUpTicket(GachaOneMoreArgs args) { ShowPopUp(args, 3); }

    public void ShowWebView(string url)
    {
        MoveWebviewPage(url);
    }

    public bool CheckOneMoreGacha()
    {
        // True once any confirmation has been shown, until ResetOneMoreGacha runs; the draw itself
        // does not have to have happened.
        return oneMoreArgs != null;
    }

    public void ShowOneMoreGacha()
    {
        if (oneMoreArgs != null)
        {
            ShowPopUp(oneMoreArgs, oneMoreApiType);
        }
    }

    public void ResetOneMoreGacha()
    {
        oneMoreArgs = null;
    }

    /// <summary>
    /// 1でガチャ一覧の見出し、0で結果の見出し
    /// </summary>
    public void SetDispGachaWindow(int disp)
    {
        // Any non-zero value, such as 2, also selects the list header.
        ChangeTitle(disp != 0 ? GachaPageType.Top : GachaPageType.Result);
    }

    /// <summary>
    /// 戻って来た時に開くタブを覚える
    /// </summary>
    public void SetGachaTabIndexAndArgs(int index)
    {
        // Replaces the current scene's pageArgs with a one-element list that holds the tab index.
        // Nothing happens when there is no current scene.
        MyPageSceneManager.Scene scene = MyPageSceneManager.GetCurrentScene();
        if (scene != null)
        {
            scene.pageArgs = new List<object> { index };
        }
    }

    /// <summary>
    /// 確認して引く(apiType 1:クリスタル 2:ポイント 3:チケット)
    /// </summary>
    private void ShowPopUp(GachaOneMoreArgs args, int apiType)
    {
        selectGachaType = args.type;
        oneMoreArgs = args;
        oneMoreApiType = apiType;
        // Crystal10 gives a count of 10 and every other type gives 1. For example,
        // ShowPopUpCrystal with Crystal10 args and gachaId 7 leads to OnExecuteGacha(1, 7,
        // ticketId, 10) once OK is pressed.
        int count = args.type == GachaType.Crystal10 ? 10 : 1;
        System.Action execute = () => OnExecuteGacha(apiType, args.gachaId, args.ticketId, count);
        GachaPopUpBase popUp = GachaPopUpManager.Instance.CreateNormalPopUp(transform);
        // The currency word is chosen by apiType: 3 and 2 are mapped explicitly and anything else
        // reads as crystal. With apiType 2 and price 300 the text is ガチャポイント300を使ってガチャを引きますか？.
        popUp.label_message.text = (apiType == 3 ? "チケット" : apiType == 2 ? "ガチャポイント" : "クリスタル") + args.price + "を使ってガチャを引きますか？";
        popUp.action_ok = execute;
        popUp.FixDoubleButton();
    }
    #endregion
}
