/*
 * Scrolls a looping row of item islands past a fixed character as a gauge value rises, and spawns
 * a pickup effect each time the gauge crosses a multiple of 100. SetData stores the model and
 * draws the start position, and StartScroll sets the distance still to travel. Update then feeds
 * elapsed time through UpdateScroll into AddScrollPosition, which redraws every island through
 * SetScrollPosition. When the distance is used up, or ScrollForceFinish is called, ScrollFinish
 * stops the walk and cloud animations and runs the caller's callback; items picked up on the way
 * collect in GetItemInfo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(UIPanel))]
public class GachaGaugeGachaItemRoad : MonoBehaviour {

    /// <summary>
    /// Horizontal distance between neighbouring islands; one island spans GAUGE_OF_ONE_ITEM gauge
    /// units, so 100 gauge points move the row by 260 units.
    /// </summary>
    private const int ISLAND_VIEW_SPACE = 260;
    private const float CHARMOVING_CLOUD_SPEED = 8f;
    public const int GAUGE_OF_ONE_ITEM = 100;
    private const float SCROLL_SPEED = 50f;

    [SerializeField] private GachaGaugeGachaItemIsland itemIslandPrefab;
    [SerializeField] private GachaGaugeGachaItemGetEffect itemGetEffectPrefab;
    [SerializeField] private GameObject itemIslandParent;
    [SerializeField] private GameObject characterObject;
    [SerializeField] private Animator cloudAnimator;
    [SerializeField] private Animator characterWalk;

    private UIPanel _minePanel;
    private GaugeGachaModel modelData;

    /// <summary>
    /// currentScrollValue is the gauge value now drawn, scrollMoveValue the whole gauge units still
    /// to travel, and scrollValue the fraction of a unit carried between frames.
    /// </summary>
    private int currentScrollValue;
    private int scrollMoveValue;
    private float scrollValue;

    private Action onScrollFinished;

    private List<GachaGaugeGachaItemIsland> islandList = new List<GachaGaugeGachaItemIsland>();

    private List<ItemInfo> getItemInfo = new List<ItemInfo>();
    public List<ItemInfo> GetItemInfo
    {
        get { return getItemInfo; }
    }

    public UIPanel MinePanel
    {
        get
        {
            if (_minePanel == null)
            {
                _minePanel = gameObject.GetComponent<UIPanel>();
            }
            return _minePanel;
        }
    }

    public int CharBackItemCount
    {
        get
        {
            // Counts island slots from the panel's left world corner up to the character, plus
            // one, dividing as integers: a 600-unit gap gives 600 / 260 = 2, so 3.
            return (int)(characterObject.transform.position.x - MinePanel.worldCorners[0].x) / (ISLAND_VIEW_SPACE) + 1;
        }
    }

    public static int GaugeToItemCount(int gaugeValue)
    {
        // Integer division drops the partial item, so 250 gives 2.
        return gaugeValue / GAUGE_OF_ONE_ITEM;
    }

    public void SetData(GaugeGachaModel data)
    {
        if (data == null)
        {
            // A null model only hides the islands; any model stored earlier stays in place.
            SetActiveIslands(false);
            return;
        }

        SetActiveIslands(true);
        modelData = data;
        SetScrollPosition(modelData.FromGaugeValue);
    }

    public void StartScroll(Action onScrollFinished)
    {
        if (modelData == null)
        {
            GachaManager.OnError("財宝航路のModelDataがnull", GachaErrorType.Exception);
            return;
        }

        scrollValue = 0;

        getItemInfo.Clear();

        // ToGaugeValue is passed as the distance to move, not as an end position.
        SetScroll(modelData.FromGaugeValue, modelData.ToGaugeValue, onScrollFinished);
        characterWalk.SetBool("Walk", true);
    }

    public void SetScroll(int from, int moveValue, Action onScrollFinished)
    {
        cloudAnimator.speed = CHARMOVING_CLOUD_SPEED;
        SetScrollPosition(from);
        scrollMoveValue = moveValue;
        this.onScrollFinished = onScrollFinished;
    }

    void CreateItemIsland()
    {
        islandList.Clear();

        for (int i = 0; i < islandList.Count; i++)
        {
            Destroy(islandList[i].gameObject);
        }

        // The width is divided as a float and truncated after adding one, then doubled: a
        // 1280-wide panel gives 4.92 + 1 = 5.92, so 5, and 10 islands.
        int createCount = (int)(MinePanel.width / ISLAND_VIEW_SPACE + 1) * 2;
        for (int i = 0; i < createCount; i++)
        {
            var newObj = Instantiate(itemIslandPrefab);
            newObj.transform.SetParent(itemIslandParent.transform);
            newObj.transform.localScale = Vector3.one;
            newObj.transform.localPosition = new Vector3(0, 0, 0);
            newObj.gameObject.SetActive(true);
            islandList.Add(newObj);
        }

        SetScrollPosition(0);
    }

    public void SetActiveIslands(bool active)
    {
        itemIslandParent.gameObject.SetActive(active);
    }

    void AddScrollPosition(int scrollValue, bool isItemGetAnimation)
    {
        int preItemCount = GaugeToItemCount(currentScrollValue);
        int nowItemCount = GaugeToItemCount(currentScrollValue + scrollValue);

        // An effect plays only when this step moves the gauge into a new whole item: from 180,
        // adding 30 reaches 210, the count goes from 1 to 2, and the item passed is ItemList[1 %
        // count].
        if (preItemCount < nowItemCount && isItemGetAnimation && modelData.ItemList.Count > 0)
        {
            // ここでアイテム獲得演出
            GachaGaugeGachaItemGetEffect itemGetEffect = Instantiate(itemGetEffectPrefab);
            GachaGaugeGachaItemIsland charIsland = islandList[CharBackItemCount + 1];

            itemGetEffect.transform.parent = this.gameObject.transform.parent;
            itemGetEffect.transform.position = charIsland.GetIconPosition();
            itemGetEffect.transform.localScale = Vector3.one;

            // The index wraps with modulo, so the item list loops once the gauge passes its
            // length.
            GaugeGachaModel.ItemInfo itemInfo = modelData.ItemList[(preItemCount % modelData.ItemList.Count)];
            // Only animated steps record items here, so the distance jumped by ScrollFinish adds
            // nothing to this list.
            getItemInfo.Add(new ItemInfo(itemInfo.category, itemInfo.id));

            itemGetEffect.SetItemName(itemInfo.itemName);
            itemGetEffect.SetItemIcon(itemInfo.category, itemInfo.id);
            itemGetEffect.SetIslandSprite(itemInfo.islandType);
            itemGetEffect.SetAmount(itemInfo.amount);

            Destroy(itemGetEffect.gameObject, 3f);
        }

        SetScrollPosition(currentScrollValue + scrollValue);
    }

    public void ScrollForceFinish()
    {
        if (scrollMoveValue <= 0)
        {
            return;
        }

        ScrollFinish();
    }

    void SetScrollPosition(int gaugeValue)
    {
        if (modelData == null || modelData.ItemList.Count == 0)
        {
            return;
        }

        currentScrollValue = gaugeValue;

        int scrollValue = GaugeToItemCount(gaugeValue);                                                     //　すでに進んでいたアイテムの数
        float scrollValueFloat = (gaugeValue % GAUGE_OF_ONE_ITEM) / (float)GAUGE_OF_ONE_ITEM;               //　小数点付き（ゲージ値）
        // Places the first island so the character sits part way into its slot: at gauge 250 the
        // fraction is 0.5, and with CharBackItemCount 3 the first island starts 130 + 780 units
        // left of the character.
        float startPositionX = characterObject.transform.localPosition.x - (ISLAND_VIEW_SPACE * scrollValueFloat) - (ISLAND_VIEW_SPACE * CharBackItemCount);

        for (int i = 0; i < islandList.Count; i++)
        {
            // Chooses each island's item so the row follows the gauge and wraps around the list:
            // with 4 items, CharBackItemCount 3 and gauge 250, island 0 shows item (4 - 1 - 3 + 2
            // + 0) % 4 = 2.
            int islandItemIndex = ((modelData.ItemList.Count - 1 - CharBackItemCount) + scrollValue + i) % modelData.ItemList.Count;
            GaugeGachaModel.ItemInfo islandItemInfo = modelData.ItemList[islandItemIndex];
            islandList[i].transform.localPosition = new Vector3(startPositionX, 0, 0);
            islandList[i].SetIslandSprite(islandItemInfo.islandType);

            if (startPositionX > characterObject.transform.localPosition.x)
            {
                //島数分ループを回して、キャラより左にあるものは非表示、右にあるものは名前やアイコンをセット
                islandList[i].SetItemName(islandItemInfo.itemName);
                islandList[i].SetItemIcon(islandItemInfo.category, islandItemInfo.id);
                islandList[i].SetAmount(islandItemInfo.amount);
            }
            else
            {
                islandList[i].SetItemActive(false);
            }

            startPositionX += ISLAND_VIEW_SPACE;
        }
    }

    void ScrollFinish()
    {
        characterWalk.SetBool("Walk", false);
        cloudAnimator.speed = 1;
        // A scroll still in progress ends by jumping the rest of the distance without pickup
        // effects.
        if (scrollMoveValue > 0)
        {
            AddScrollPosition(scrollMoveValue, false);
            scrollMoveValue = 0;
        }

        if (onScrollFinished != null)
        {
            onScrollFinished();
        }
    }

    void UpdateScroll()
    {
        if (scrollMoveValue <= 0)
        {
            return;
        }

        float deltaScrollValue = SCROLL_SPEED * Time.deltaTime;
        scrollValue += deltaScrollValue;
        // Only whole gauge units are applied and the fraction stays in scrollValue for the next
        // frame, so 1.67 moves the gauge by 1 and keeps 0.67.
        if (scrollValue > 1)
        {
            int scrollValueInt = Mathf.FloorToInt(scrollValue);
            scrollValue -= scrollValueInt;
            scrollMoveValue -= scrollValueInt;
            // ここで描写更新
            AddScrollPosition(scrollValueInt, true);

            if (scrollMoveValue <= 0)
            {
                ScrollFinish();
            }
        }
    }

    void OnEnable()
    {
        if (modelData != null)
        {
            // Redraws from the model's start gauge value whenever the object is re-enabled,
            // whatever distance was already scrolled.
            SetScrollPosition(modelData.FromGaugeValue);
        }
    }

    void Awake()
    {
        CreateItemIsland();
    }

    void Update()
    {
        UpdateScroll();
    }

    public class ItemInfo
    {
        public ItemCategory category;
        public int id;
        public ItemInfo(ItemCategory category, int id)
        {
            this.category = category;
            this.id = id;
        }
    }
}
