/*
 * Runs the panel that lists the parts a ship can fit into one slot, and saves the chosen part to
 * the server. Awake builds the scroll grid and the two detail views under the panel. SetParts then
 * rebuilds the grid for a ship, location and index, and hides every item so that Update can reveal
 * and animate them one per frame in name order. Clicking an unselected item selects it, previews
 * it on the ship model and opens the parts detail view. That view's decision button stores the
 * before and after parts on DockShipPartsManager and posts the visible ship's parts. A successful
 * reply commits the ship data and refreshes the items; a failure or a cancel opens a retry window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PartsSelectPanelController : MonoBehaviour
{
	// Panel表示までのアニメ時間
	private const float startTime = 0.05f;
	
	// パーツ情報
	public DockShipData shipData;
	/// <summary>
	/// Slot location and index from the last SetParts call; UpdatePartsItemButton and
	/// ResetPartsItemButton reuse them.
	/// </summary>
	private DockPartsData.PartsLocation location;
	private int index;
	
	// パネルとパーツ一覧を選択
	public bool selected = false;

	// データ構造
	private GameObject panelObject;	// 自分自身
	private GameObject scrollObject;	// UIScroll
	private GameObject gridObject;		// Grid
	private GameObject gridNoneItemPrefab;	// 空のGridItem
	private GameObject gridHaveItemPrefab;	// 保持パーツのGridItem
	private GameObject partsDetailObject;	// PartsDetailViewの表示オブジェクト
	private GameObject currentPartsDetailObject;	// CurrentPartsDetailViewの表示オブジェクト
	/// <summary>
	/// Items of the current grid, sorted by object name so that Update reveals them in the order
	/// the grid shows them.
	/// </summary>
	private List<GameObject> itemList;      // グリッド中のアイテムリスト
	/// <summary>
	/// Position in itemList of the next item Update reveals. GetReturnFlg sets it to the count to
	/// stop further reveals.
	/// </summary>
	private int animIndex;

	// WWW通信
	private HttpClient httpClient;
	
	// リトライ用ウィンドウ
	private MessageWindowYesNo retryWindow;

	// CurrentPartsDetailViewのアニメーションフラグ
	private bool isCurrentPartsActive = false;

	/// <summary>
	/// SetParts and Update depend on itemList, the grid and both detail views, all of which are
	/// created here. The panel starts hidden, and shipData starts as the manager's current ship.
	/// </summary>
	void Awake()
	{
		// 自分を取得
		panelObject = GameObject.Find(UIManager.UIFRAME_PATH + "PartsSelectPanel");
		// The list goes under the top-left anchor and both detail views under the bottom-right
		// anchor; both anchors are looked up by name.
		GameObject leftAnchorObject = panelObject.transform.FindChild("Anchor Top Left").gameObject;
		GameObject rightAnchorObject = panelObject.transform.FindChild("Anchor Bottom Right").gameObject;

		// PartsSelectPanel
		InitScrollPanel(leftAnchorObject);
		InitPartsDetailView(rightAnchorObject);
		
		// CurrentPartsDetailView
		InitCurrentPartsDetailView(rightAnchorObject);
		
		// GridItem
		InitPartsSelectGridItem();
		
		NGUITools.SetActive(panelObject, false);
		itemList = new List<GameObject>();
		animIndex = 0;
		
		// 装備変更対象のシップデータ取得
		shipData = DockShipPartsManager.instance.currentShipData;
	}

	/// <summary>
	/// スクロール関係の設定
	/// </summary>
	/// <param name="parentObject">親オブジェクト</param>
	private void InitScrollPanel(GameObject parentObject)
	{
		// The prefab's own local position is kept after reparenting so its authored layout holds;
		// scale is reset to one.
		GameObject prefabItem = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/ScrollPanel/GridCommonScrollPanel");
		scrollObject = GameObject.Instantiate(prefabItem) as GameObject;
		scrollObject.transform.parent = parentObject.transform;
		scrollObject.transform.localScale = Vector3.one;
		scrollObject.transform.localPosition = prefabItem.transform.localPosition;

		// The scroll prefab must have a child named Grid, because every list item is parented to
		// it.
		gridObject = scrollObject.transform.FindChild("Grid").gameObject;

		UIPanel pan = scrollObject.GetComponent<UIPanel>();
		pan.rightAnchor.relative = 0f;
	}

	/// <summary>
	/// パーツリストのグリッドアイテム初期化
	/// </summary>
	private void InitPartsSelectGridItem()
	{
		// Gridアイテムの取得
		gridNoneItemPrefab = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/Grid/GridPartsNoneItem");
		gridHaveItemPrefab = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/Grid/GridPartsHaveListItem");
	}

	/// <summary>
	/// パーツを選択しているGridを生成
	/// </summary>
	/// <param name="parentObject">親オブジェクト</param>
	/// <returns>生成したGridItemオブジェクト</returns>
	private GameObject CreatePartsNoneGridItem(GameObject parentObject)
	{
		// The grid lays the item out, so it starts at local zero.
		GameObject gridItemObject = GameObject.Instantiate(gridNoneItemPrefab) as GameObject;
		gridItemObject.transform.parent = parentObject.transform;
		gridItemObject.transform.localPosition = Vector3.zero;
		gridItemObject.transform.localScale = Vector3.one;

		// Renames the child base of the animated object to Base; the item must contain an
		// Animation component for this lookup to work.
		GameObject baseObject = gridItemObject.GetComponentInChildren<Animation>().transform.FindChild("base").gameObject;
		if (baseObject != null)
		{
			baseObject.gameObject.name = "Base";
		}

		// The empty-slot item gets PartsSelectGridItem, which OnClickPartsSelectGridItem reads for
		// the selection state.
		gridItemObject.AddComponent<PartsSelectGridItem>();

		return gridItemObject;
	}
	
	/// <summary>
	/// 部品の種類を表示しているGridを生成
	/// </summary>
	/// <param name="parentObject">親オブジェクト</param>
	/// <returns>生成したGridItemオブジェクト</returns>
	private GameObject CreatePartsHaveGridItem(GameObject parentObject)
	{
		GameObject gridItemObject = GameObject.Instantiate(gridHaveItemPrefab) as GameObject;
		gridItemObject.transform.parent = parentObject.transform;
		gridItemObject.transform.localPosition = Vector3.zero;
		gridItemObject.transform.localScale = Vector3.one;

		gridItemObject.AddComponent<PartsHaveSelectGridItem>();

		return gridItemObject;
	}
	
	/// <summary>
	/// 部品の詳細表示の設定
	/// </summary>
	/// <param name="parentObject">親オブジェクト</param>
	private void InitPartsDetailView(GameObject parentObject)
	{
		GameObject prefabItem = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/Detail/PartsDetailView");
		partsDetailObject = GameObject.Instantiate(prefabItem) as GameObject;
		
		partsDetailObject.transform.parent = parentObject.transform;
		partsDetailObject.transform.localPosition = prefabItem.transform.localPosition;
		partsDetailObject.transform.localScale = Vector3.one;

		// PartsDetailView is added at runtime, and its two button messages are then pointed at
		// this controller.
		PartsDetailView partsDetailView = partsDetailObject.AddComponent<PartsDetailView>();

		DockPartsSelectButtonMessage decideButtonMsg = partsDetailView.decisionButtonMessage;
		decideButtonMsg.target = base.gameObject;
		// Clicking decide sends OnClickPartsChangeButton to this object, which reads location,
		// index and partsData from the button's DockPartsSelectButtonMessage.
		decideButtonMsg.functionName = "OnClickPartsChangeButton";

		DockPartsSelectButtonMessage cancelButtonMsg = partsDetailView.cancelButtonMessage;
		cancelButtonMsg.target = base.gameObject;
		// Cancel is given an empty function name, so OnClickPartsChangeCancelButton is not
		// connected to it here.
		cancelButtonMsg.functionName = string.Empty;
	}
	
	/// <summary>
	/// 現在の部品の詳細表示の設定
	/// </summary>
	/// <param name="parentObject">親オブジェクト</param>
	private void InitCurrentPartsDetailView(GameObject parentObject)
	{
		GameObject prefabItem = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/Detail/CurrentPartsDetailView");
		currentPartsDetailObject = GameObject.Instantiate(prefabItem) as GameObject;

		currentPartsDetailObject.transform.parent = parentObject.transform;
		currentPartsDetailObject.transform.localPosition = prefabItem.transform.localPosition;
		currentPartsDetailObject.transform.localScale = Vector3.one;
		
		CurrentPartsDetailView currentPartsDetailView = currentPartsDetailObject.AddComponent<CurrentPartsDetailView>();
		// The open animation is set up at creation; ShowCurrentPartsDetail and Update set it again
		// before each showing.
		currentPartsDetailView.SetOpenAnim();
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// Delayed showing of the current-part view. ShowCurrentPartsDetail hides the view and
		// raises the flag, and the view comes back with its open animation only on a frame where
		// the parts detail view is inactive, so the two are not shown at the same time.
		if (isCurrentPartsActive && !partsDetailObject.activeSelf)
		{
			// パーツ詳細が非表示になったらアニメーションさせる
			currentPartsDetailObject.GetComponent<CurrentPartsDetailView>().SetOpenAnim();
			NGUITools.SetActive(currentPartsDetailObject, true);
			isCurrentPartsActive = false;
		}

		// Nothing to reveal: there are no items, or every item has already been revealed.
		if (itemList == null || animIndex >= itemList.Count || itemList.Count <= 0)
		{
			return;
		}

		// One item per frame: it is activated, its Animation is enabled and played, and then the
		// index advances. An item without an Animation returns before the index moves.
		itemList[animIndex].SetActive(true);
		var animation = itemList[animIndex].GetComponentInChildren<Animation>();
		if(animation == null)
		{
			return;
		}
		animation.enabled = true;
		animation.Play();
		animIndex++;

		// While animIndex after the increment is below 10 (the first 9 reveals), the scroll view
		// is reset and the grid laid out again. After that only the grid is laid out and the
		// scroll position is left alone; for example, revealing the 10th item makes animIndex 10
		// and calls only Reposition.
		if (animIndex < 10)
		{
			RepositionMenu();
		}
		else
		{
			UIGrid grid = gridObject.GetComponent<UIGrid>();
			grid.Reposition();
		}
	}

	/// <summary>
	/// グリッド内のGameObject削除
	/// </summary>
	private void DestroyGridChildren()
	{
		// グリッド情報初期化
		UIGrid grid = gridObject.GetComponent<UIGrid>();

		// Destroy only takes effect at the end of the frame, so the old children would still be
		// counted. DetachChildren empties the grid at once, so the items SetParts adds next are
		// its only children.
		int children = grid.transform.childCount;
		for (int index = 0; index < children; index++)
		{
			Transform child = grid.transform.GetChild(index);
			GameObject.Destroy(child.gameObject);
		}
		grid.transform.DetachChildren();
	}

	private void RepositionMenu()
	{
		// スクロールデータ初期化
		UIScrollView scroll = scrollObject.GetComponent<UIScrollView>();
		// The scroll view is enabled just for ResetPosition and then put back to its previous
		// enabled state.
		var enabled = scroll.enabled;
		{
			scroll.enabled = true;
			scroll.ResetPosition();
		}
		scroll.enabled = enabled;


		// グリッド情報初期化
		UIGrid grid = gridObject.GetComponent<UIGrid>();
		// Alphabetic sorting orders items by object name: the empty-slot item 0_... comes first,
		// then higher rarities. See GetItemObjectName.
		grid.sorting = UIGrid.Sorting.Alphabetic;
		grid.Reposition();
	}
	/// <summary>
	/// Visibility is the panel object's active state; toggling reads that state and sets the
	/// opposite.
	/// </summary>
	public void ToggleVisibility()
	{
		SetVisibility(!IsVisibility());
	}

	public void SetVisibility(bool visibility)
	{
		NGUITools.SetActive(panelObject, visibility);
	}

	public bool IsVisibility()
	{
		return NGUITools.GetActive(panelObject);
	}

	/// <summary>
	/// PartsSelectGridを選択しているパーツに応じて作成し直す
	/// </summary>
	/// <param name="shipData">表示前のシップデータ</param>
	/// <param name="location">呼び出し元パーツの位置</param>
	/// <param name="index">呼び出し元パーツのインデックス</param>
	public void SetParts(DockShipData shipData, DockPartsData.PartsLocation location, int index)
	{
		// Stored so that the later refresh and reset methods work on the same slot.
		this.shipData = shipData;
		this.location = location;
		this.index = index;

		// Old items are destroyed, and the reveal sequence restarts from the first item.
		DestroyGridChildren();
		itemList.Clear();
		animIndex = 0;

		// 非表示に
		NGUITools.SetActive(partsDetailObject, false);
		
		// A null part, or one with a null dbCode, counts as an empty slot.
		DockPartsData currentPartsData = shipData.GetPartsData(location, index);

		// For an empty slot the empty item is selected and both detail views are hidden; otherwise
		// the empty item is listed unselected.
		if (currentPartsData == null || currentPartsData.dbCode == null)
		{
			AddPartsNoneItemButton(location, index, true);
			NGUITools.SetActive(partsDetailObject, false);
			NGUITools.SetActive(currentPartsDetailObject, false);
		}
		else
		{
			AddPartsNoneItemButton(location, index, false);
		}
		
		// UI周りを作成
		List<DockPartsData> haveData = DockShipPartsManager.instance.GetHavePartsData(location);
		if (haveData != null)
		{
			// Filters: a ship with privateOnlyFlag only lists parts whose privateShipID is its
			// dbCode, and a part reserved for any other ship is skipped. A part with place_sub
			// above 0 belongs to slot place_sub - 1; for example, place_sub 2 only appears when
			// index is 1.
			foreach (DockPartsData i in haveData)
			{
				// 編成パーツはスキップ
				if (shipData.privateOnlyFlag &&
				    shipData.dbCode != i.privateShipID)
				{
					continue;
				}
				// 他の編成パーツならスキップ
				if (i.privateShipID != null && i.privateShipID != shipData.dbCode)
				{
					continue;
				}
				// 他の載せてるところの艤装
				if(i.place_sub > 0 && i.place_sub - 1 != index)
				{
					continue;
				}
				
				// The fitted part is listed as selected and also fills the current-part view.
				if (currentPartsData != null && currentPartsData.dbCode == i.dbCode)
				{
					ShowCurrentPartsDetail(location, index, i);
					AddPartsItemButton(location, index, i, true);
				}
				else 
				{
					// Other parts are listed only when count - rest differs from count, which
					// holds exactly when rest is not 0.
					if (i.count-i.rest != i.count)
					{
						AddPartsItemButton(location, index, i, false);
					}
				}
			}
		}
		
		// Layout runs while the items are still active. itemList is then sorted by the same names,
		// so Update reveals items from the top of the grid down.
		RepositionMenu();
		itemList.Sort(
			(GameObject a, GameObject b) => {return String.Compare(a.name, b.name);}
		);

		// All items start hidden, and Update activates them one per frame.
		for (int i = 0; i < itemList.Count; i++)
		{
			itemList[i].SetActive(false);
		}
	}

	/// <summary>
	/// 装備可能リストのパーツデータを更新し直す
	/// </summary>
	public void UpdatePartsItemButton()
	{
		UIGrid grid = gridObject.GetComponent<UIGrid>();

		// Both detail views are hidden first; only a matching selected item brings the
		// current-part view back, through Update.
		NGUITools.SetActive(currentPartsDetailObject, false);
		NGUITools.SetActive(partsDetailObject, false);
		List<DockPartsData> haveData = DockShipPartsManager.instance.GetHavePartsData(location);
		if (haveData != null)
		{
			for (int i = 0; i < haveData.Count; i++)
			{
				// Parts reserved for another ship are skipped.
				if (haveData[i].privateShipID != null && haveData[i].privateShipID != shipData.dbCode){
					continue;
				}
				
				// Starts at child 1. SetParts creates the empty-slot item first, and that item is
				// built with PartsSelectGridItem rather than PartsHaveSelectGridItem.
				for (int j = 1; j < grid.transform.childCount; j++)
				{
					Transform tempTransform = grid.transform.GetChild(j);
					PartsHaveSelectGridItem partsHaveSelectGridItem = tempTransform.GetComponent<PartsHaveSelectGridItem>();

					// Items are matched by displayed part name, so every item that shows the same
					// name is refreshed and keeps its selection.
					if (partsHaveSelectGridItem.displayPartsName == haveData[i].name)
					{
						partsHaveSelectGridItem.SetPartsData(haveData[i], partsHaveSelectGridItem.IsSelected());
						if (partsHaveSelectGridItem.IsSelected())
						{
							NGUITools.SetActive(partsDetailObject, false);
							ShowCurrentPartsDetail(location, index, haveData[i]);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// 空パーツのグリッドアイテムを生成
	/// </summary>
	/// <param name="location">パーツ位置</param>
	/// <param name="index">パーツインデックス</param>
	/// <param name="selected">選択状態</parmam>
	private void AddPartsNoneItemButton(DockPartsData.PartsLocation location, int index, bool selected)
	{
		GameObject item = CreatePartsNoneGridItem(gridObject);
		// The name 0_<location> puts the empty-slot item at the front under alphabetic sorting for
		// parts of rarity below 9.
		item.name = "0" + "_" + location;

		PartsSelectGridItem comp = item.GetComponent<PartsSelectGridItem>();
		comp.SetSelected(selected);

		Animation temp = item.GetComponentInChildren<Animation>();
		// The open clip is loaded but stopped and the Animation disabled, so the item stays still
		// until Update enables and plays it.
		temp.clip = temp.GetClip("ShipDetailList_Open2");
		temp.Stop();
		temp.enabled = false;

		// Clicks go to OnClickPartsSelectGridItem. The message carries the slot and a
		// DockPartsData built with null as its third argument, which stands for choosing the empty
		// slot.
		DockPartsSelectButtonMessage buttonMessage = item.AddComponent<DockPartsSelectButtonMessage>();
		buttonMessage.target = base.gameObject;
		buttonMessage.functionName = "OnClickPartsSelectGridItem";
		buttonMessage.location = location;
		buttonMessage.index = index;
		buttonMessage.partsData = new DockPartsData(location, index, null);

		// Added in creation order; SetParts sorts the list afterwards.
		itemList.Add(item);
	}
	
	/// <summary>
	/// パーツデータリストのグリッドアイテムを追加
	/// </summary>
	/// <param name="location">パーツ位置</param>
	/// <param name="index">パーツインデックス</param>
	/// <param name="partsData">パーツデータ</param>
	/// <param name="selected">選択状態</parmam>
	private void AddPartsItemButton(DockPartsData.PartsLocation location, int index, DockPartsData partsData, bool selected)
	{
		GameObject item = CreatePartsHaveGridItem(gridObject);
		// The rarity-based name decides this item's place in both the grid and itemList.
		item.name = GetItemObjectName(partsData, location);

		PartsHaveSelectGridItem comp = item.GetComponent<PartsHaveSelectGridItem>();
		comp.SetPartsData(partsData, selected);
		comp.SetSelected(selected);

		Animation temp = item.GetComponentInChildren<Animation>();
		temp.clip = temp.GetClip("ShipDetailList_Open2");
		temp.Stop();
		temp.enabled = false;

		// Clicks go to OnClickPartsSelectGridItem, carrying the slot and this owned part's data.
		DockPartsSelectButtonMessage buttonMessage = item.AddComponent<DockPartsSelectButtonMessage>();
		buttonMessage.target = base.gameObject;
		buttonMessage.functionName = "OnClickPartsSelectGridItem";
		buttonMessage.location = location;
		buttonMessage.index = index;
		buttonMessage.partsData = partsData;

		itemList.Add(item);
	}

	/// <summary>
	/// パーツの選択表示用グリッドアイテムのオブジェクト名取得
	/// </summary>
	/// <param name="partsData">パーツデータ</param>
	/// <param name="location">パーツ位置</param>
	/// <returns>パーツの選択表示用グリッドアイテムのオブジェクト名</returns>
	private string GetItemObjectName(DockPartsData partsData, DockPartsData.PartsLocation location)
	{
		// Lower rarity gives a larger prefix, so rarer parts sort first. For example, rarity 5
		// with dbCode X at HEAD gives 4_X_HEAD, and rarity 3 gives 6_X_HEAD.
		string name = (9 - partsData.rarity) + "_" + partsData.dbCode + "_" + location;
		return name;
	}

	/// <summary>
	/// 部品の性能と特殊効果の詳細pull-downを表示
	/// </summary>
	/// <param name="location">パーツ位置</param>
	/// <param name="index">パーツインデックス</param>
	/// <param name="partsData">パーツデータ</param>
	private void ShowPartsDetail(DockPartsData.PartsLocation location, int index, DockPartsData partsData)
	{
		// 表示
		NGUITools.SetActive(partsDetailObject, true);
		// The view is activated before its data and animation are set. The last argument tells it
		// whether the current-part view is showing.
		PartsDetailView partsDetailView = partsDetailObject.GetComponent<PartsDetailView>();

		// パーツデータ
		partsDetailView.SetPartsData(location, index, partsData, (NGUITools.GetActive(currentPartsDetailObject)));

		// アニメーション表示
		partsDetailView.SetOpenAnim();
	}
	
	/// <summary>
	/// 現在の装備部品の詳細表示
	/// </summary>
	/// <param name="location">パーツ位置</param>
	/// <param name="index">パーツインデックス</param>
	/// <param name="partsData">パーツデータ</param>
	private void ShowCurrentPartsDetail(DockPartsData.PartsLocation location, int index, DockPartsData partsData)
	{
		// Only raises the flag and fills the view. The view is hidden here, and Update activates
		// it once the parts detail view is inactive.
		isCurrentPartsActive = true;
		
		CurrentPartsDetailView currentPartsDetailView = currentPartsDetailObject.GetComponent<CurrentPartsDetailView>();
		
		// パーツデータ
		currentPartsDetailView.SetPartsData(location, index, partsData);

		// アニメーション表示
		currentPartsDetailView.SetOpenAnim();

		// 非表示に
		// SetPartsDetailViewのアニメーションでPartsDetailObjectが
		// 非表示になったらここで表示させる。
		NGUITools.SetActive(currentPartsDetailObject, false);
	}

	/// <summary>
	/// パーツアイテム選択時のイベント
	/// </summary>
	/// <param name="sender">パーツグリッドオブジェクト</param>
	private void OnClickPartsSelectGridItem(GameObject sender)
	{
		// Clicking the item that is already selected does nothing beyond these two steps.
		Resources.UnloadUnusedAssets();
		
		SoundManager.PlaySelectSound();
		
		PartsSelectGridItem partsSelectGridItem = sender.GetComponent<PartsSelectGridItem>();
		if (partsSelectGridItem.IsSelected())
		{
			return;
		}

		// Only the clicked item is marked selected among all PartsSelectGridItem components under
		// the grid.
		PartsSelectGridItem[] partsSelectGridItemArray = sender.transform.parent.GetComponentsInChildren<PartsSelectGridItem>();
		foreach (PartsSelectGridItem item in partsSelectGridItemArray)
		{
			item.SetSelected(sender == item.gameObject);
		}
		
		DockPartsSelectButtonMessage buttonMessage = sender.GetComponent<DockPartsSelectButtonMessage>();

		ShowPartsDetail(buttonMessage.location, buttonMessage.index, buttonMessage.partsData);

		// The ship model previews the part before any save; saving happens only through the detail
		// view's decision button.
		DockManager.instance.ChangeShipPartsModel(buttonMessage.location, buttonMessage.index, buttonMessage.partsData);

		// In tutorial mode, choosing a part moves the tutorial to step 9.
		if(BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL){
			DockTutorialManager.Instance().SetTotorialStep(DockTutorialManager.STEP.TUTORIAL_STEP9);
		}
	}

	/// <summary>
	/// 部品の性能と特殊効果の詳細pull-downのパーツ変更ボタン
	/// </summary>
	/// <param name="sender">呼び出し元ゲームオブジェクト</param>
	private void OnClickPartsChangeButton(GameObject sender)
	{
		// before comes from the manager's current ship and after from the decision button's
		// message; both are stored on DockShipPartsManager before the decide step.
		DockPartsSelectButtonMessage buttonMessage = sender.GetComponent<DockPartsSelectButtonMessage>();
		DockPartsData before = DockShipPartsManager.instance.currentShipData.GetPartsData(buttonMessage.location, buttonMessage.index);
		DockPartsData after = buttonMessage.partsData;

		DockShipPartsManager.instance.beforePartsData = before;
		DockShipPartsManager.instance.afterPartsData = after;

		OnClickPartsChangeDecideButton();

		// The tutorial moves to step 12 after the decide step, which sends no request in tutorial
		// mode.
		if(BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL){
			DockTutorialManager.Instance().SetTotorialStep(DockTutorialManager.STEP.TUTORIAL_STEP12);
		}

	}

	/// <summary>
	/// パーツ選択画面の決定クリック
	/// </summary>
    private void OnClickPartsChangeDecideButton()
    {
        SoundManager.PlaySound("se_1038", true);

		// In tutorial mode only the sound plays, and no request is sent.
		if(BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL){
			// TUTORIAL_MODEの場合は
			// 以下の処理はしない
			return;
		}
		
		// 装備情報変更通信処理
		SendShipDataRequest();
    }
	
	/// <summary>
	/// パーツ選択画面のキャンセルクリック
	/// </summary>
	private void OnClickPartsChangeCancelButton()
	{
		// Only plays the cancel sound.
		SoundManager.PlayCancelSound();
	}

	/// <summary>
	/// シップデータ変更通知のHttpリクエスト送信
	/// </summary>
	private void SendShipDataRequest()
	{
		// The loading indicator runs until a response or a cancel arrives.
		DockUIManager.instance.nowLoadingWindowPanel.StartAnimating();

		WWWForm form = new WWWForm();
		
		// フォームの中身格納
		try
		{
			// Sends the current ship's dbCode as ship_id and the visible ship data's parts JSON. A
			// thrown exception is only logged, and the post still goes out with whatever fields
			// were already added.
			form.AddField("ship_id", DockShipPartsManager.instance.currentShipData.dbCode);
			DebugUtils.Log(DockShipPartsManager.instance.currentShipData.dbCode);
			form.AddField("parts", DockShipPartsManager.instance.currentVisibleShipData.ToPartsJson());
			DebugUtils.Log(DockShipPartsManager.instance.currentVisibleShipData.ToPartsJson());
		}
		catch (Exception e)
		{
			DebugUtils.Log(e.Message);
		}
		
        // A new HttpClient component is added for each request; OnHttpResponseReceived destroys
        // it.
        httpClient = gameObject.AddComponent<HttpClient>();
        httpClient.HttpResponseReceived += OnHttpResponseReceived;
        httpClient.CancelReceivedCallback += OnhttpRequestCancel;
		httpClient.Post(EnvironmentConfig.DockSettingDoURL, form);
	}
	
	/// <summary>
	/// シップデータ変更通知のレスポンス受信
	/// </summary>
	/// <param name="sender">呼び出しもとのhttpクライアントオブジェクト</param>
	/// <param name="e">EventArgs</param>
	private void OnHttpResponseReceived(System.Object sender, EventArgs e)
	{
		// The indicator stops first on every response.
		DockUIManager.instance.nowLoadingWindowPanel.StopAnimating();

		WWW response = ((HttpClient)sender).GetResponse();
		
		// レスポンスをデバッグログへ
		DebugUtils.Log("URL:" + response.url);
        DebugUtils.Log("Response error=" + response.error);
        DebugUtils.Log("Response text=" + response.text);
		foreach (KeyValuePair<String, String> temp in response.responseHeaders)
		{
			DebugUtils.Log(temp.Key + ":" + temp.Value);
		}

        // Success needs both an empty error and an empty body; any text in the body is treated as
        // a failure.
        if (string.IsNullOrEmpty(response.error) && string.IsNullOrEmpty(response.text))
		{
			DebugUtils.Log("ship save succeed");

			// パーツ情報を更新
			DockManager.instance.CommitShipData();

			// グリッド上の艤装確認フラグの縁描画
			UpdatePartsItemButton();
		}
		else
		{
			DebugUtils.Log("failed to save");		
			CreateRetryWindow();
		}
		
		// The client component is removed on success and failure alike.
		Destroy(httpClient);
		httpClient = null;
	}
	
	/// <summary>
	/// 通信を強制中断した際の処理
	/// </summary>
	private void OnhttpRequestCancel(string errorMessage)
	{
		// A forced cancellation ends in the same retry window as a failed response.
		DebugUtils.Log(errorMessage);
		DockUIManager.instance.nowLoadingWindowPanel.StopAnimating();
		CreateRetryWindow();
	}

	/// <summary>
	/// リトライ用ウィンドウの生成
	/// </summary>
	private void CreateRetryWindow()
	{
		// Each call adds a new MessageWindowYesNo component, and retryWindow keeps only the newest
		// one.
		retryWindow = null;

		retryWindow = gameObject.AddComponent<MessageWindowYesNo>();
		// Yes resends the request, and No leaves for the Top scene.
		retryWindow.Open(SystemStrings.CommunicationFailedMessage, OnClickRetryButton, OnClickCancelButton, null);
		retryWindow.back_board.GetComponent<UISprite>().enabled = true; // リトライウインドウが透明になるので
		retryWindow.ChangeLayer(9);
	}
	
	/// <summary>
	/// リトライ用ウィンドウのYesボタン押下時の処理
	/// </summary>
	private void OnClickRetryButton()
	{
		// A retry builds the whole request again from the manager's current data.
		retryWindow.Close();
		
		DebugUtils.Log("retry button clicked");
		SendShipDataRequest();
	}
	
	/// <summary>
	/// リトライ用ウィンドウのNoボタン押下時の処理
	/// </summary>
	private void OnClickCancelButton()
	{
		retryWindow.Close();
		
		DebugUtils.Log("cancel button clicked");
		// Giving up leaves the dock and changes to the Top scene.
		TFSceneManager.ChangeScene("Top");
	}

	/// <summary>
	/// サーバに送られるパーツデータをすべてリセットして再送信
	/// </summary>
	public void ResetPartsItemButton()
	{
		// The same pass as UpdatePartsItemButton, except that each matching item is deselected
		// before its data is refreshed.
		UIGrid grid = gridObject.GetComponent<UIGrid>();
		
		NGUITools.SetActive(currentPartsDetailObject, false);
		NGUITools.SetActive(partsDetailObject, false);
		List<DockPartsData> haveData = DockShipPartsManager.instance.GetHavePartsData(location);
		if (haveData != null)
		{
			for (int i = 0; i < haveData.Count; i++)
			{
				if (haveData[i].privateShipID != null && haveData[i].privateShipID != shipData.dbCode){
					continue;
				}
				
				for (int j = 1; j < grid.transform.childCount; j++)
				{
					Transform tempTransform = grid.transform.GetChild(j);
					PartsHaveSelectGridItem partsHaveSelectGridItem = tempTransform.GetComponent<PartsHaveSelectGridItem>();
					
					if (partsHaveSelectGridItem.displayPartsName == haveData[i].name)
					{
						partsHaveSelectGridItem.SetSelected(false);
						partsHaveSelectGridItem.SetPartsData(haveData[i], partsHaveSelectGridItem.IsSelected());
						if (partsHaveSelectGridItem.IsSelected())
						{
							NGUITools.SetActive(partsDetailObject, false);
							ShowCurrentPartsDetail(location, index, haveData[i]);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Does not wait for the reply: the grid is reset right after posting, and a successful reply
	/// later runs UpdatePartsItemButton.
	/// </summary>
	public void SendResetRequest()
	{
		SendShipDataRequest();
		ResetPartsItemButton();
	}

	/// <summary>
	/// パーツ選択画面を閉じるアニメーション開始を自分に伝える
	/// </summary>
	public bool GetReturnFlg()
	{
		// Meant to be polled until it returns true: the first call starts the close animations,
		// and later calls count the items that have finished.
		int count = 0;
		// Setting animIndex to the count stops Update from revealing any more items.
		animIndex = itemList.Count;

		var animation = partsDetailObject.GetComponentInChildren<Animation>();
		if(animation != null)
		{
			partsDetailObject.GetComponent<PartsDetailView>().SetCloseAnim();
		}
		animation = currentPartsDetailObject.GetComponentInChildren<Animation>();
		if (animation != null)
		{
			currentPartsDetailObject.GetComponent<CurrentPartsDetailView>().SetCloseAnim();
		}

		foreach (GameObject item in itemList)
		{
			animation = item.GetComponentInChildren<Animation>();
			// An active item not yet on the close clip switches to it, starts playing and is not
			// counted in this call. An item counts when it is inactive, has no Animation, or has
			// stopped playing. An item still playing the close clip does not count.
			if(item.activeSelf && animation != null && animation.clip.name != "ShipDetailList_Close2" )
			{
				animation.clip = animation.GetClip("ShipDetailList_Close2");
				animation.Play();
			}
			else if (!item.activeSelf || animation == null || !animation.isPlaying)
			{
				count++;
			}
		}

		// An empty list returns true at once. Otherwise every item must count; for example, 5
		// items with 4 finished returns false. The detail views' close animations are not counted.
		if (count >= itemList.Count)
		{
			return true;
		}
		return false;
	}

	void OnDestroy()
	{
		// Drops the references this component holds and empties the item list; the GameObjects
		// themselves are not destroyed here.
		shipData = null;
		panelObject = null;
		scrollObject = null;
		gridObject = null;
		gridNoneItemPrefab = null;
		gridHaveItemPrefab = null;
		partsDetailObject = null;
		currentPartsDetailObject = null;
		httpClient = null;
		retryWindow = null;
		itemList.Clear();
	}
}
