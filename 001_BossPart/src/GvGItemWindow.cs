/*
 * Runs an item-selection panel that Awake instantiates from a prefab under the UI frame and keeps
 * hidden. Open sets the title and, when the network setting is on, rebuilds the grid: either a
 * single no-item placeholder, or an optional free recovery item followed by one button per item,
 * with one button preselected. Each grid button carries its ItemData in a GvGItemButtonMessage and
 * sends OnClickSelectedItem to this object. That handler highlights the button, fills the detail
 * view, enables the use button to match, and points the use button at OnClickUseItem with the same
 * item. Close only hides the panel, and the static instance is the window that woke most recently.
 */
using UnityEngine;
using System.Collections.Generic;

//---------------------------------------------
/// <summary>
/// アイテムボタンが押されたら引数付きメッセージを飛ばす。
/// OnClickUseItemは親次第だける。
/// バトルPF以外にも使うため，引数を基本型にして汎用的に。
/// </summary>
//---------------------------------------------
public class GvGItemWindow : WindowFrame
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awoken window.
    /// </summary>
    public static GvGItemWindow instance { get; private set; }

	GameObject		panelObject;
    UILabel         titleLabel;
	GameObject		scrollPanelObject;
	GameObject		gridObject;

	// アイテム情報
	GameObject		gridItemResourceObject;
	GameObject		detailItemResourceObject;


	// 使用ボタンボタン
	GameObject		useButtonObject;
	public UIButton closeButton;

	/// <summary>
	/// Last highlighted grid button, kept so SetSelectedItemButton can clear its highlight before
	/// highlighting a new one.
	/// </summary>
	GameObject		preSlectedItem = null;

    /// <summary>
    /// Read by Open to show or hide the use button; Awake sets it to true and SetEnableUseButton
    /// changes it.
    /// </summary>
    bool            useButtonEnable = false;

	/// <summary>
	/// Method names that UIButtonMessage sends to this game object.
	/// </summary>
	static readonly string OnClickUseItemFunctionName		    = "OnClickUseItem";
	static readonly string OnClickSelectedItemFunctionName		= "OnClickSelectedItem";
	
	void Awake()
	{
        instance = this;

        useButtonEnable = true;

		// アイテムウィンドウパネル読み込み
		GameObject itemWindowPanel = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/ItemWindowPanel", false, false);
		panelObject = Object.Instantiate(itemWindowPanel) as GameObject;

        Transform bgTrans = panelObject.transform.FindChild("Background");
        // The background sprite is sized to the screen resolution.
        bgTrans.GetComponent<UISprite>().width = Screen.currentResolution.width;
        bgTrans.GetComponent<UISprite>().height = Screen.currentResolution.height;

		GameObject uiFrame = GameObject.Find(UIManager.UIFRAME_PATH);
		panelObject.transform.parent = uiFrame.transform;
		panelObject.transform.localPosition = new Vector3(0f, 0f, -150f);
		panelObject.transform.localScale = Vector3.one;

		// 使用ボタン
		useButtonObject = panelObject.transform.FindChild("ButtonLeft").gameObject;
		GameObject buttonLabel = useButtonObject.transform.FindChild("Button/Label").gameObject;
		UILabel buttonTitle = buttonLabel.GetComponent<UILabel>();
		buttonTitle.text = SystemStrings.Use;
		// Added once with no target; SetItemDetail fills in the target, function name and item
		// each time an item is shown.
		useButtonObject.AddComponent< GvGItemButtonMessage >();

		// アイテム詳細情報
		detailItemResourceObject = panelObject.transform.FindChild("status").gameObject;
		detailItemResourceObject.AddComponent< ItemDetailViewItem >();

        // タイトルラベル
        titleLabel = panelObject.transform.FindChild("TitleLabel").GetComponent<UILabel>();


		// アイテムグリッドパネル
		scrollPanelObject = panelObject.transform.FindChild("ScrollPanel").gameObject;
		// Open fills this grid and RepositionItemMenu lays it out.
		gridObject = scrollPanelObject.transform.FindChild("Grid").gameObject;

		// アイテムグリッドボタン
		gridItemResourceObject = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/ItemGridView00", false, false);

		// ウィンドウを閉じるボタン設定
		Transform	closeButtonTransform = panelObject.transform.Find("Close Button");
		
		// ボタンが押されるとOnClickCloseItemButtonを呼んでくれる
		closeButton = closeButtonTransform.GetComponent<UIButton>();
		// The prefab's close button sends OnClickCloseItemButton to this game object.
		UIButtonMessage	closeButtonMessage = closeButtonTransform.GetComponent< UIButtonMessage >();
		closeButtonMessage.target = gameObject;
		closeButtonMessage.functionName = "OnClickCloseItemButton";
	
		// Starts hidden; Open shows it and IsOpened reports its active state.
		NGUITools.SetActive(panelObject, false);
	}

	void DestroyGridChildren()
	{
		UIGrid	grid = gridObject.GetComponent< UIGrid >();

		// 子供を削除
		for(int i = grid.transform.childCount, index = 0;i > index;++index)
		{
			// The child count is read once before the loop, so each existing child is visited.
			Transform	child = grid.transform.GetChild(index);
			Destroy(child.gameObject);
		}

		// Destroy takes effect later in the frame, so the children are detached now so the
		// Reposition that follows does not lay out the old buttons.
		grid.transform.DetachChildren();
	}

	void RepositionItemMenu()
	{
		UIGrid grid			= gridObject.GetComponent< UIGrid >();
		grid.Reposition();

		UIPanel		panel	= scrollPanelObject.GetComponent< UIPanel >();
		Vector4		clipRegion = panel.baseClipRegion;

		// xを０にする
		clipRegion.x		= 0;
		// Resets the clip region's x offset so the list starts at the panel's left edge before the
		// scroll view resets.
		panel.baseClipRegion	= clipRegion;

		UIScrollView		scrollView = panel.GetComponent< UIScrollView >();
		// スクロールビューのResetPositionを追加で呼ぶ
		scrollView.ResetPosition();
	}

	public bool IsOpened()
	{
		// True while the panel is active, that is, between Open and Close.
		return NGUITools.GetActive(panelObject);
	}

	void AddNoItemButton()
	{
		GameObject	item = (GameObject)Object.Instantiate(gridItemResourceObject);

		// Gridのこの下になるように
		item.transform.parent			= gridObject.transform;
		// GridにはUIGrid以外にTransformが付いていますので，ポジションはTransformで操作
		item.transform.localPosition	= new Vector3(0f, 0f, 0f);
		item.transform.localScale		= Vector3.one;

		// A single placeholder; the detail view is cleared and the use button disabled.
		item.name						= "0";
        ItemGridViewItem it = item.AddComponent<ItemGridViewItem>();
        it.SetNoItemData();

        SetNoItemDetail();
    }

    void AddItemButton(int index, ItemData itemData, bool isSelected)
    {
        GameObject item = (GameObject)Object.Instantiate(gridItemResourceObject);

        // ※SortByNameを使用しているため、名前に桁数を付ける
        if (0 < itemData.GetRestUseNum())
        {
            // Names look like "3_105". Items with no uses left get the "disable_" prefix, so
            // ordering by name places them apart from the numbered ones.
            item.name = index.ToString() + "_" + itemData.itemID.ToString();
        }
        else
        {
            item.name = "disable_" + index.ToString() + "_" + itemData.itemID.ToString();
        }
        ItemGridViewItem gridItem = item.AddComponent<ItemGridViewItem>();
		gridItem.SetItemData(index, itemData);


        // Gridのこの下になるように
        item.transform.parent = gridObject.transform;
        // GridにはUIGrid以外にTransformが付いていますので，ポジションはTransformで操作
        item.transform.localPosition = new Vector3(0f, 0f, 0f);
        item.transform.localScale = Vector3.one;

		// アイテムが選択されたことを知るために，アイテムデータを記録
        GvGItemButtonMessage itemButtonMessage = item.AddComponent< GvGItemButtonMessage >();
		
		// ボタンが押されるとメッセージをとばす関数を登録
        itemButtonMessage.target = gameObject;
		itemButtonMessage.functionName = OnClickSelectedItemFunctionName;
		// Stored so OnClickSelectedItem can read the item back from the clicked button.
		itemButtonMessage.itemData = itemData;

		// 選択しているボタンを表示状態にする
		if(isSelected)
		{
			// Only the preselected button is highlighted and shown in the detail view at creation
			// time.
			SetSelectedItemButton(item);
			SetItemDetail(itemData, gridItem.Usable());
		}
	}


	// 無料の復活アビリティアイテムを追加可能かどうか調べ，可能なら追加する。
	bool AddFreeItemButton(int twitterCalled)
	{
        // twitterCalled of 0 means the free use is still available. The synthetic item takes id 0
        // and grid index 0 and is preselected.
        bool isFreeUse = (twitterCalled == 0);
        if (isFreeUse)
		{
			ItemData			itemData = new ItemData();
            itemData.itemID = 0;
            itemData.name = GvGStrings.RecoveryFreeItemName;
            itemData.description = GvGStrings.RecoveryFreeItemDescription;

            itemData.num = 1;
            itemData.rest = 1;
            itemData.isFreeItem = true;
            itemData.iconID = 2002;

			AddItemButton(0, itemData, true);
		}

        // A true result tells AddItemButtons not to preselect a second button.
        return isFreeUse;   // 無料使用可能か
	}

    void AddItemButtons(List<ItemData> items, bool canUseFreeItem, ItemData selectedItemData)
    {
        for(int i=0; i<items.Count; i++)
        {
            ItemData itemData = items[i];
            // Index is i + 1 because 0 is reserved for the free item. The chosen item is
            // preselected only when no free item was added.
            AddItemButton(i + 1, itemData, (itemData == selectedItemData && !canUseFreeItem));
        }
    }

	void SetSelectedItemButton(GameObject item)
	{
		// 選択したボタン画像を「表示」に
		ItemGridViewItem	itemGridViewItem = null;
		
		// イベント受けたアイテム選択ボタンを表示状態に
		if(preSlectedItem == null)
		{
		}
		else
		{
			// Removes the highlight from the button chosen earlier.
			itemGridViewItem = preSlectedItem.GetComponent<ItemGridViewItem>();
			itemGridViewItem.SetSelected(false);
		}

		itemGridViewItem = item.GetComponent<ItemGridViewItem>();
		itemGridViewItem.SetSelected(true);

		preSlectedItem = item;
	}

	// アイテム詳細情報の表示
	void SetItemDetail(ItemData itemData, bool usable)
	{
		// アイテム情報を表示
		ItemDetailViewItem	itemDetailViewItem  = detailItemResourceObject.GetComponent< ItemDetailViewItem >();
		itemDetailViewItem.SetItemData(itemData);

		// ボタンのモードを決めて
		UIButton	button		= useButtonObject.transform.GetComponent< UIButton >();
		// The use button is enabled only when the grid item reports it usable.
		button.isEnabled		= usable;

		// 押されたときに替わりにUseItemを呼ぶ関数を設定
		GvGItemButtonMessage	useButton		= useButtonObject.transform.GetComponent< GvGItemButtonMessage >();
		useButton.target		= gameObject;
		useButton.functionName	= OnClickUseItemFunctionName;
		// The use button sends OnClickUseItem to this object along with the item shown in the
		// detail view.
		useButton.itemData		= itemData;
	}

	void SetNoItemDetail()
	{
		ItemDetailViewItem itemDetailViewItem = detailItemResourceObject.GetComponent<ItemDetailViewItem>();
		itemDetailViewItem.SetNoItemData();

		// ボタンのモードを決めて
		UIButton button = useButtonObject.transform.GetComponent<UIButton>();
		// With no item to show, the use button is always disabled.
		button.isEnabled = false;

	}

    //---------------------------------------------
    /// <summary>
	/// アイテム選択時の処理
    /// </summary>
    /// <param name="sender">イベントを受けたボタン</param>
    //---------------------------------------------
	void OnClickSelectedItem(GameObject sender)
	{
        // sender is the clicked grid button; its message component supplies the item and its
        // ItemGridViewItem decides usability.
        SoundManager.PlaySelectSound();

		// メッセージから情報を取得
		GvGItemButtonMessage	itemMessage = sender.GetComponent< GvGItemButtonMessage >();

		// 選択したボタン画像を「表示」に
		SetSelectedItemButton(sender);

		// アイテムデータを持っているか
        ItemGridViewItem itemGridViewItem = sender.GetComponent<ItemGridViewItem>();
        SetItemDetail(itemMessage.itemData, itemGridViewItem.Usable());



	}

    //---------------------------------------------
    /// <summary>
    /// 使用ボタンの有効状態を設定
    ///      回復アビリティの前には無効にする
    /// </summary>
    //---------------------------------------------
    public void SetEnableUseButton(bool enable)
    {
        // Only takes effect on the next Open, which is where the use button is shown or hidden.
        useButtonEnable = enable;
    }

    //=============================================
    /// <summary>
    /// アイテムリストに表示する
    /// </summary>
    //=============================================
    public void Open(string title, List<ItemData> items, int twitterCalled)
    {
        titleLabel.text = title;
        NGUITools.SetActive(panelObject, true);


        // ※ 復活ボタンは選択できる必要がない
        useButtonObject.gameObject.SetActive(useButtonEnable);

        // The grid is rebuilt only when the network setting is on; otherwise the existing buttons
        // are kept and only repositioned.
        if (DebugConfig.GuildBattleSetting.is_valid_network)
        {
            DestroyGridChildren();

            // An empty list after the free use has been spent gets the no-item placeholder.
            if (items.Count <= 0 &&
                1 <= twitterCalled)
            {
                // tweet済みだが、アイテムを持っていないため、持ち物が無い扱い
                AddNoItemButton();
            }
            else
            {
                // まだ未使用ならば、無料使用のアイテムを追加
                bool canUseFreeItem = AddFreeItemButton(twitterCalled);

                // With no items but the free use still available, the grid holds only the free
                // item.
                if (0 < items.Count)
                {
                    // 最初はアイテムを持っているなら持っているアイテムの一番下のを選ぶ
                    ItemData initSelectedItemData = items[items.Count - 1];
                    // Scans from last to first and overwrites on each match, so the choice ends on
                    // the lowest-index item with uses left. For example, rest uses of [0, 2, 3]
                    // select index 1, and if none have uses left the last item stays selected.
                    for (int i = items.Count - 1; i >= 0; i--)
                    {
                        if (0 < items[i].GetRestUseNum() )
                        {
                            initSelectedItemData = items[i];
                        }
                    }

                    // アイテム追加
                    AddItemButtons(items, canUseFreeItem, initSelectedItemData);
                }
                else
                {
                    // アイテムを持っていない
                }
            }
        }

        // Runs on every Open, including when the grid was not rebuilt.
        RepositionItemMenu();
    }


    //-------------------------------------------------
    /// <summary>
    /// WindowFrameの機能。使うボタンがすでに有るので継承してClose()
    /// </summary>
    //-------------------------------------------------
    public void Close()
    {
        // Only hides the panel; the grid buttons stay until the next rebuild.
        NGUITools.SetActive(panelObject, false);
    }
}
