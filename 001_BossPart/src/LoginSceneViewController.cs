/*
 * Runs the daily login bonus screen. Awake fills any unassigned references by hierarchy path and
 * starts Init, which waits for master data and a user sync, then requests the bonus. The API
 * success callback parses the response and calls InitScene. InitScene picks the normal or beginner
 * island map, sets PlayMaker FSM flags, moves the ship to today's island in a seven-day cycle and
 * starts GetCardTexture. Only after all four card downloads does isLoading turn true, which lets
 * the player click a card and then tap through to MyPage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Hashtable = System.Collections.Hashtable;

public class LoginSceneViewController : BaseViewController
{
    //最大日数　ログボが一周するのは7日間
    private const int MAX_DAYS = 7;

    //ログインページ
    public GameObject loginPage;
    //ログインシーンのカメラ
    public GameObject loginCamera;

    public TextAsset login_info_data;

    //ログインボーナスの情報
    private LoginBonusModel loginData;
    //カードの画像設定用
    public GameObject[] itemSprite;

    //船アイコン
    public GameObject ship_icon;
    //島アイコンの配列
    public GameObject[] Island;

    //ポップアップ
    public GameObject popupPanel;
    //ポップアップのカード
    public GameObject popupCardFace;
    //ポップアップメッセージテキスト
    public UILabel label_Message;
    //ポップアップ名前テキスト
    public UILabel label_Name;

    //アイテムテキスト
    public UILabel label_itemData;
    //アイテム名前テキスト
    public UILabel label_itemName;

    //日数
    public GameObject dayCount;

    //準備完了判定
    private bool isLoading = false;
    //FSM
    private PlayMakerFSM fsm;
    //カードのテクスチャ
    private Texture[] itemTexture;
    //バナー画像候補
    private Dictionary<string, object> json_data;

    /// <summary>
    /// Every reference left empty in the inspector is looked up under LogInCamera/Panel/page,
    /// except popupPanel, which has no fallback and must be assigned before Awake runs.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        if (loginCamera == null)
            loginCamera = GameObject.Find("LogInCamera");

        if (loginPage == null)
            loginPage = loginCamera.transform.Find("Panel").Find("page").gameObject;

        if (loginData == null)
            loginData = new LoginBonusModel();

        // The whole array is rebuilt if fewer than four slots are set; the four slots match the
        // four textures GetCardTexture loads.
        if (itemSprite == null || itemSprite.Length < 4)
        {
            Transform cardsTransform = loginCamera.transform.Find("Panel").Find("page").Find("Cards");
            itemSprite = new GameObject[4];
            itemSprite[0] = cardsTransform.Find("Card01").gameObject;
            itemSprite[1] = cardsTransform.Find("Card02").gameObject;
            itemSprite[2] = cardsTransform.Find("Card03").gameObject;
            itemSprite[3] = cardsTransform.Find("Card04").gameObject;
        }

        // There is one island per day of the seven-day cycle, indexed 0 to 6.
        if (Island == null || Island.Length < 7)
        {
            Transform islandTransform = loginCamera.transform.Find("Panel").Find("page").Find("LogIn_Island");

            Island = new GameObject[7];
            Island[0] = islandTransform.Find("Island_1").gameObject;
            Island[1] = islandTransform.Find("Island_2").gameObject;
            Island[2] = islandTransform.Find("Island_3").gameObject;
            Island[3] = islandTransform.Find("Island_4").gameObject;
            Island[4] = islandTransform.Find("Island_5").gameObject;
            Island[5] = islandTransform.Find("Island_6").gameObject;
            Island[6] = islandTransform.Find("Island_7").gameObject;
        }

        if (popupCardFace == null)
            popupCardFace = popupPanel.transform.Find("CardFace").gameObject;

        if (label_Name == null)
            label_Name = popupPanel.transform.Find("Label_Name").GetComponent<UILabel>();

        if (label_Message == null)
            label_Message = popupPanel.transform.Find("Label_Message").GetComponent<UILabel>();

        if (label_itemData == null)
            label_itemData = popupPanel.transform.Find("Label_ItemData").GetComponent<UILabel>();

        if (label_itemName == null)
            label_itemName = popupPanel.transform.Find("Label_ItemName").GetComponent<UILabel>();

        StartCoroutine("Init");

    }

    /// <summary>
    /// Shows the loading overlay and waits first for master data and then for the user sync before
    /// calling the bonus API. The error callback only logs, so on failure the overlay stays up and
    /// isLoading never becomes true.
    /// </summary>
    private IEnumerator Init()
    {
        BaseSingleton<Loading>.Instance.SetActive(true);

        while (!MasterDataManager.Instance.LoadComplete) yield return null;

        // ユーザーデータ取得
        BaseSingleton<UserDataManager>.Instance.SyncUserData();
        while (UserDataManager.Instance.NowLoading) yield return null;

        BaseSingleton<GameApiManager>.Instance.GetLoginBonusApi(suc =>
        {
            // JSONデータを解析
            loginData = new LoginBonusModel();
            // The response is read as a JsonWrapper dictionary into a fresh model, and the page is
            // shown before InitScene configures it.
            loginData.SetData(((JsonWrapper)suc).Dic);
            loginPage.SetActive(true);
            InitScene();
        }, error =>
            {
                Debug.LogError(error);
            }
        );
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SoundManager.PlayBgm("bgm_1001");
    }


    //初期化処理
    private void InitScene()
    {
        // A nonzero IsBeginnerSP swaps to the beginner map. The default island group is hidden,
        // and Island and ship_icon are rebound to the beginner group's children, so the loops and
        // tween below act on the visible map.
        if (loginData.IsBeginnerSP != 0)
        {
            Transform island_default = loginPage.transform.Find("LogIn_Island");
            island_default.gameObject.SetActive(false);
            Transform ila_beginner = loginPage.transform.Find("LogIn_Beginner");
            ila_beginner.gameObject.SetActive(true);

            Island = new GameObject[7];
            Island[0] = ila_beginner.Find("Island_1").gameObject;
            Island[1] = ila_beginner.Find("Island_2").gameObject;
            Island[2] = ila_beginner.Find("Island_3").gameObject;
            Island[3] = ila_beginner.Find("Island_4").gameObject;
            Island[4] = ila_beginner.Find("Island_5").gameObject;
            Island[5] = ila_beginner.Find("Island_6").gameObject;
            Island[6] = ila_beginner.Find("Island_7").gameObject;
            ship_icon = ila_beginner.Find("Ship_Icon").gameObject;

            var title_side = loginPage.transform.Find("Title/Title_Side").gameObject;
            title_side.SetActive(true);
        }

        fsm = loginCamera.GetComponent<PlayMakerFSM>();

        // A remainder of 0 marks the last day of a cycle, for example day 14 gives true.
        // isExcellentLuck is true when the card at toDayCardIndex has rank 1.
        fsm.FsmVariables.GetFsmBool("isSevenDays").Value = ((loginData.loginDays % 7) == 0);
        fsm.FsmVariables.GetFsmBool("isExcellentLuck").Value = (loginData.Card[loginData.toDayCardIndex].Rank == 1);

        // until counts the islands already passed. For day 10, 10 % 7 = 3, so islands 0 and 1 are
        // dimmed and the ship goes to Island[2]. For day 7 (or 0), six islands are dimmed and the
        // branch below highlights Island[6].
        int until = (loginData.loginDays % 7) == 0 ? 6 : (loginData.loginDays % 7) - 1;
        for (int i = 0; i < until; i++)
        {
            Island[i].GetComponent<UISprite>().spriteName = (loginData.IsBeginnerSP == 0) ? "irand_icon_off" : "Island_BeginnerBonus_Off";
        }

        if ((loginData.loginDays % 7) == 0)
        {
            Island[6].GetComponent<UISprite>().spriteName = (loginData.IsBeginnerSP == 0) ? "castle_active" : "Island_BeginnerBonus";
            // Only the x position is tweened, over 0.6 seconds.
            LeanTween.moveX(ship_icon, Island[6].transform.position.x, 0.6f);
        }
        else
        {
            LeanTween.moveX(ship_icon, Island[(loginData.loginDays % 7) - 1].transform.position.x, 0.6f);
        }

        StartCoroutine(GetCardTexture());
    }

    //カードのテクスチャを取得する
    private IEnumerator GetCardTexture()
    {
        // Downloads the four card images one after another from the TexPass of
        // loginData.Card[0..3]. Each image is copied into a new ARGB32 texture without mipmaps and
        // stored at the same index, and the overlay is hidden once all four attempts finish.
        itemTexture = new Texture[4];
        Texture2D wTex = null;
        for (int i = 0; i < itemTexture.Length; i++)
        {
            string pathname = loginData.Card[i].TexPass;
            using (WWW www = new WWW(pathname))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    wTex = www.texture;
                    Texture2D tex2d = new Texture2D(wTex.height, wTex.height, TextureFormat.ARGB32, false, true);
                    tex2d.anisoLevel = 0;
                    www.LoadImageIntoTexture(tex2d);
                    tex2d.Apply();
                    wTex = null;
                    if (tex2d == null)
                        yield break;
                    else
                        itemTexture[i] = (Texture)tex2d;
                    tex2d = null;
                }
                else
                {
                    // A failed download leaves that slot null, so its card shows no image, and the
                    // loop continues with the next card.
                    continue;
                }
            }
        }
        // This flag gates Update, so touch input is ignored until every texture attempt has
        // finished.
        isLoading = true;

        BaseSingleton<Loading>.Instance.SetActive(false);
    }

    void Update()
    {
        // The exit happens only while the FSM is in touchIdle; the FSM gets GO_NEXT before the
        // scene change to MyPage starts.
        if (!isLoading)
            return;
        //画面をタッチするとMyPageへ
        if (fsm.ActiveStateName == "touchIdle" && Input.GetMouseButtonDown(0))
        {
            fsm.SendEvent("GO_NEXT");
            MyPageSceneManager.ChangeSceneToMyPage();
        }
    }


    //カードクリックで表面を表示
    public void OnClick(GameObject sender)
    {
        // Whichever card is clicked shows loginData.Card[0] and itemTexture[0], both on the card
        // and in the popup. The remaining three slots receive entries 1 to 3 through SetCardFace
        // below.
        LoginBonusModel.CardData cardData = loginData.Card[0];


        GameObject sp = sender.transform.Find("CardFace").gameObject;
        sp.transform.Find("Icon_Item").GetComponent<UITexture>().mainTexture = itemTexture[0];
        popupCardFace.transform.Find("Icon_Item").GetComponent<UITexture>().mainTexture = itemTexture[0];

        //獲得アイテムのラベル
        sp.transform.Find("Label_GET").GetComponent<UILabel>().text = GetLabelName(cardData);
        popupCardFace.transform.Find("Label_GET").GetComponent<UILabel>().text = GetLabelName(cardData);

        //コメント
        label_Message.text = loginData.Word;
        label_Name.text = loginData.WordName;

        string itemName = string.Empty;
        // Category 12 joins ItemId and ItemName with no separator, category 1 shows the name with
        // Num, and any other category shows the name with ItemId. For example, category 1, "Coin",
        // Num 500 gives "Coin×500" plus the acquired suffix.
        if (cardData.ItemCategory == 12)
        {
            itemName = string.Empty + cardData.ItemId + cardData.ItemName;
        }
        else if (cardData.ItemCategory == 1)
        {
            itemName = string.Empty + cardData.ItemName + "×" + cardData.Num;
        }
        else
        {
            itemName = string.Empty + cardData.ItemName + "×" + cardData.ItemId;
        }
        label_itemName.text = itemName + "獲得";
        //アイテムの説明
        label_itemData.text = loginData.Description;

        UILabel daycount = dayCount.transform.Find("Label_Count").GetComponent<UILabel>();
        // Beginner mode hides the number and swaps in the beginner counter texture, which
        // OnDestroy unloads. Otherwise the days left are 7 - loginDays % 7: day 10 shows 4, and
        // day 14 shows 7.
        if (loginData.IsBeginnerSP != 0)
        {
            daycount.gameObject.SetActive(false);
            dayCount.GetComponent<UITexture>().mainTexture = ResourceLoader.Load<Texture>("Textures/MyPage/LogInBonus_Count_Beginner", true);
        }
        else
        {
            daycount.text = string.Empty + (7 - ((loginData.loginDays) % 7)).ToString();
        }

        // j starts at 1 because entry 0 went to the clicked card, and slots are matched by
        // GameObject name. Clicking Card03 (slot 2) gives slots 0, 1 and 3 entries 1, 2 and 3.
        int j = 1;
        for (int i = 0; i < itemSprite.Length; i++)
        {
            //カードクリックでテクスチャ差し替え
            if (itemSprite[i].name != sender.name)
            {
                SetCardFace(i, j);
                j++;
            }
        }

        GameObject cf = sp.transform.Find("Icon_Fortune").gameObject;
        GameObject cfp = popupCardFace.transform.Find("Icon_Fortune").gameObject;

        string fortuneName;
        // Rank 1 hides the fortune icon, switches both faces to card_1 and returns early. Ranks 2
        // to 4 pick a fortune sprite, and any other rank falls back to the rank 4 sprite.
        switch (cardData.Rank)
        {
            case 1:
                cf.SetActive(false);
                cfp.SetActive(false);
                sp.GetComponent<UISprite>().spriteName = "card_1";
                popupCardFace.GetComponent<UISprite>().spriteName = "card_1";
                return;
            case 2:
                fortuneName = "tyuukiti";
                break;
            case 3:
                fortuneName = "syoukiti";
                break;
            case 4:
                fortuneName = "suekiti";
                break;
            default:
                fortuneName = "suekiti";
                break;
        }
        cf.GetComponent<UISprite>().spriteName = fortuneName;
        cfp.GetComponent<UISprite>().spriteName = fortuneName;
    }

    /// <summary>
    /// Fills one non-clicked card slot with data entry dataIndex, using the same rank rules as
    /// OnClick but touching only the card, not the popup.
    /// </summary>
    private void SetCardFace(int itemIndex, int dataIndex)
    {
        LoginBonusModel.CardData cardData = loginData.Card[dataIndex];

        GameObject sp = itemSprite[itemIndex].transform.Find("CardFace").gameObject;

        sp.transform.Find("Icon_Item").GetComponent<UITexture>().mainTexture = itemTexture[dataIndex];
        sp.transform.Find("Label_GET").GetComponent<UILabel>().text = GetLabelName(cardData);

        GameObject cf = sp.transform.Find("Icon_Fortune").gameObject;

        string fortuneName;
        switch (cardData.Rank)
        {
            case 1:
                cf.SetActive(false);
                sp.GetComponent<UISprite>().spriteName = "card_1";
                return;
            case 2:
                fortuneName = "tyuukiti";
                break;
            case 3:
                fortuneName = "syoukiti";
                break;
            case 4:
                fortuneName = "suekiti";
                break;
            default:
                fortuneName = "suekiti";
                break;
        }
        cf.GetComponent<UISprite>().spriteName = fortuneName;
    }

    // ラベルを作る
    private string GetLabelName(LoginBonusModel.CardData cardData)
    {
        string labelName = string.Empty;

        if (cardData.ItemCategory == 1)
        {
            labelName = cardData.ItemName + "\n" + cardData.Num + "GET";
        }
        else
        {
            labelName = cardData.ItemName + "\n" + cardData.ItemId + "GET";
        }
        return labelName;
    }

    /// <summary>
    /// Releases the textures on the day counter and popup panel, including the beginner counter
    /// texture loaded in OnClick.
    /// </summary>
    private void OnDestroy()
    {
        if (dayCount != null)
            Resources.UnloadAsset(dayCount.GetComponent<UITexture>().mainTexture);

        if (popupPanel != null)
            Resources.UnloadAsset(popupPanel.GetComponent<UITexture>().mainTexture);
    }
}
