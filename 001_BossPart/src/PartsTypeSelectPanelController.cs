/*
 * Builds a scrolling grid of part-type buttons for one ship and reveals them one at a time.
 * SetPartsTypes turns the ship's head, top, bot, tail and side lists into hidden items, and
 * ItemAnimEvent then shows one item per frame through a loop condition and action that Update
 * polls. Clicking an item sets a one-shot end condition: GetReturnFlg plays every item's close
 * clip, and once they have all stopped the panel hands the slot to the parts select panel. The
 * reset button opens a confirm window, and confirming blanks every slot of the current ship and
 * rebuilds the list. In tutorial mode scrolling is off, only TOP items react, the first TOP item
 * gets a highlight sprite, and the dock and reset buttons are ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PartsTypeSelectPanelController : MonoBehaviour
{
	// Term

	public delegate bool EventTerm();

	// Start time to start animation

	private const float startTime = 0.05f;

	// If this panel already selected
	
	public bool selected = false;

	// Components

	private GameObject panelObject;
	private GameObject scrollObject;
	private GameObject gridObject;
	private GameObject gridItem;
	private GameObject resetButtonObject;

	// Parts type list

	List<GameObject> itemList = null;
	/// <summary>
	/// Index of the next item the reveal loop will show; it is reset to 0 each time the list is
	/// rebuilt.
	/// </summary>
	int animIndex = 0;

	// Back event

	public EventTerm endEventTerm = null;
	/// <summary>
	/// Repeating mode: action runs on every frame this returns true, and the first false clears
	/// both; action is shared with the one-shot mode, which is why BackEvent and LoopEvent each
	/// null the other condition.
	/// </summary>
	public EventTerm loopEventTerm = null;
	public Action action = null;

	// Sprite for the highlighted tutorial item

	private static readonly string BASE_ON_SPRITE_NAME = "WindowFlat_Panel01";

	/*
	 * MonoBehaviour method
	 */

	void Awake()
	{
		// Find control components

		panelObject = GameObject.Find(UIManager.UIFRAME_PATH + "PartsTypeSelectPanel");
		GameObject anchorTopLeft = panelObject.transform.FindChild("Anchor Top Left").gameObject;
		GameObject anchorBottomRight = panelObject.transform.FindChild("Anchor Bottom Right").gameObject;

		// Initialize components

		this.InitScrollPanel(anchorTopLeft);
		this.InitShipSelectGridItem();
		this.InitResetPartsButton(anchorBottomRight);

		// Hide panel

		NGUITools.SetActive(panelObject, false);

		// Initialize parts type list

		itemList = new List<GameObject>();
		animIndex = 0;
	}

	/// <summary>
	/// Pushes the current ship to the parts select panel whenever this component is enabled; a null
	/// current ship leaves that panel's previous value in place.
	/// </summary>
	void OnEnable()
	{
		// Update ship data

		if (DockShipPartsManager.instance.currentShipData != null) {
			DockUIManager.instance.partsSelectPanelController.shipData = DockShipPartsManager.instance.currentShipData;
		}
	}

	void InitScrollPanel(GameObject parentObject)
	{
		// Create scroll panel

		GameObject loadedObject = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/ScrollPanel/GridCommonScrollPanel", false, false);
		scrollObject = UnityEngine.Object.Instantiate (loadedObject) as GameObject;
		scrollObject.transform.parent = parentObject.transform;
		scrollObject.transform.localScale = Vector3.one;
		scrollObject.transform.localPosition = new Vector3(210.0f, -382.5f, 0.0f);

		// Find grid component

		gridObject = scrollObject.transform.FindChild("Grid").gameObject as GameObject;

		// Disable scrolling during tutorial

		if (BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL) {
			// While the tutorial runs, the scroll view stays disabled; RepositionMenu re-enables
			// it only for the duration of ResetPosition.
			UIScrollView scrollView = scrollObject.GetComponent<UIScrollView> ();
			scrollView.enabled = false;
		}
		UIPanel uiPanel = scrollObject.GetComponent<UIPanel>();
		uiPanel.rightAnchor.relative = 0;
	}

	void InitShipSelectGridItem()
	{
		// Holds the prefab asset itself, not an instance; CreateGridItem clones it for every item.
		gridItem = ResourceLoader.Load<GameObject> ("Prefabs/Dock/UI/Grid/GridPartsTypeListItem", false, false);
	}

	GameObject CreateGridItem(GameObject parentObject)
	{
		// Create item object from prefab

		GameObject itemObject = UnityEngine.Object.Instantiate (gridItem) as GameObject;
		itemObject.transform.parent = parentObject.transform;
		itemObject.transform.localPosition = Vector3.zero;
		itemObject.transform.localScale = Vector3.one;

		// Add parts type select grid item controller

		itemObject.AddComponent<PartsTypeSelectGridItem> ();
		
		return itemObject;
	}

	void InitResetPartsButton(GameObject parentObject)
	{
		// Create parts delete button

		GameObject loadedObject = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/RemoveButton", false, false);
		resetButtonObject = UnityEngine.Object.Instantiate (loadedObject) as GameObject;
		resetButtonObject.transform.parent = parentObject.transform;
		resetButtonObject.transform.localPosition = new Vector3(-184.0f, 70.0f, 0.0f);
		resetButtonObject.transform.localScale = Vector3.one;

		// Setup button response

		UIButtonMessage buttonMessage = resetButtonObject.GetComponent<UIButtonMessage>();
		buttonMessage.target = gameObject;
		buttonMessage.functionName = "OnClickResetPartsAllButton";
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// Example: after a click, GetReturnFlg returns false for several frames while the close
		// clips play; on the first true frame the panel switch runs once and the condition is
		// dropped.
		if (endEventTerm != null)
		{
			if (endEventTerm())
			{
				if (action != null)
				{
					action();
					action = null;
				}

				endEventTerm = null;
			}
		}

		// Example with 3 items: the condition animIndex < 3 holds for three frames, revealing
		// items 0, 1 and 2, and on the fourth frame it fails and the loop is cleared.
		if (loopEventTerm != null)
		{
			if (loopEventTerm())
			{
				if (action != null)
				{
					action();
				}
			}
			else
			{
				action = null;
				loopEventTerm = null;
			}
		}
	}

	/// <summary>
	/// Unity's Destroy takes effect only at the end of the frame, so DetachChildren is what removes
	/// the items from the grid at once and keeps a same-frame Reposition from counting them.
	/// </summary>
	void DestroyGridChildren()
	{
		// Find grid object

		UIGrid grid = gridObject.GetComponent<UIGrid>();

		// Destroy item objects

		for (int i = 0, imax = grid.transform.childCount; i < imax; ++i)
		{
			Transform item = grid.transform.GetChild(i);
			UnityEngine.Object.Destroy(item.gameObject);
		}

		// Clear items

		grid.transform.DetachChildren();
	}

	void RepositionMenu()
	{
		// Reset scroll panel position
		
		UIScrollView uiScrollView = scrollObject.GetComponent<UIScrollView>();
		// The prior enabled state is saved and restored, so ResetPosition can run even while the
		// tutorial keeps scrolling disabled.
		bool bEnableScrollView = uiScrollView.enabled;
		uiScrollView.enabled = true;
		uiScrollView.ResetPosition();
		uiScrollView.enabled = bEnableScrollView;
		
		// Reposition every item

		UIGrid grid = gridObject.GetComponent<UIGrid>();
		grid.Reposition();
	}

	/// <summary>
	/// Items are added in the order head, top, bot, tail, side, and null lists are skipped. All
	/// items are deactivated after positioning so that the reveal loop can show them one by one.
	/// The reset button is shown only when at least one item exists.
	/// </summary>
	public void SetPartsTypes(DockShipData shipData)
	{
		// Destroy grid children

		this.DestroyGridChildren();

		// Clear list components

		itemList.Clear();
		animIndex = 0;

		// Create ship parts list

		if (shipData.heads != null)
		{
			foreach (DockPartsData partsData in shipData.heads)
			{
				this.AddPartsTypeItemButton(shipData, partsData);
			}
		}
		if (shipData.tops != null)
		{
			bool bFirstTop = false;
			foreach (DockPartsData partsData in shipData.tops)
			{
				this.AddPartsTypeItemButton(shipData, partsData);

				// Use tutorial ui

				if (BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL && bFirstTop == false) {
					// The last list entry is the item just added; bFirstTop limits the highlight
					// to the first TOP item. Example: with 2 heads and 3 tops, item 2 gets the
					// sprite.
					itemList[itemList.Count - 1].GetComponentInChildren<UISprite>().spriteName = BASE_ON_SPRITE_NAME;
					bFirstTop = true;
				}
			}
		}
		if (shipData.bots != null)
		{
			foreach (DockPartsData partsData in shipData.bots)
			{
				this.AddPartsTypeItemButton(shipData, partsData);
			}
		}
		if (shipData.tails != null)
		{
			foreach (DockPartsData partsData in shipData.tails)
			{
				this.AddPartsTypeItemButton(shipData, partsData);
			}
		}
		if (shipData.sides != null)
		{
			foreach (DockPartsData partsData in shipData.sides)
			{
				this.AddPartsTypeItemButton(shipData, partsData);
			}
		}

		// Reposition every item

		this.RepositionMenu();

		// Close every items

		for (int i = 0; i < itemList.Count; i++)
		{
			itemList[i].SetActive(false);
		}
		resetButtonObject.SetActive(itemList.Count > 0);
		this.ItemAnimEvent();
	}

	public void ToggleVisibility()
	{
		this.SetVisibility(!IsVisibility());
	}

	public void SetVisibility(bool visibility)
	{
		NGUITools.SetActive(panelObject, visibility);
	}

	public bool IsVisibility()
	{
		return NGUITools.GetActive(panelObject);
	}

	void AddPartsTypeItemButton(DockShipData shipData, DockPartsData partsData)
	{
		// Create grid item from prefab

		GameObject itemObject = this.CreateGridItem(gridObject);

		// Setup grid item data

		PartsTypeSelectGridItem gridScript = itemObject.GetComponent<PartsTypeSelectGridItem>();
		// The name is the numeric location, an underscore, the location name and the index; for a
		// location valued 1 and named TOP, index 0 gives "1_TOP0".
		itemObject.name = ((int)partsData.location) + "_" + partsData.location + partsData.index;
		gridScript.SetPartsType(partsData);

		// Close anim

		Animation anime = itemObject.GetComponentInChildren<Animation> ();
		// The clip is stopped and disabled so a new item does not play on creation; ItemAnimEvent
		// re-enables and plays it when the item is revealed.
		anime.Stop ();
		anime.enabled = false;

		// Setup button response

		DockPartsTypeSelectButtonMessage buttonMessage = itemObject.AddComponent<DockPartsTypeSelectButtonMessage>();
		buttonMessage.target = gameObject;
		buttonMessage.functionName = "OnClickPartsTypeSelectGridItem";
		buttonMessage.shipData = shipData;
		buttonMessage.location = partsData.location;
		buttonMessage.index = partsData.index;

		// Add parts type item to list

		itemList.Add(itemObject);
	}

	/// <summary>
	/// The select sound plays before the tutorial check, so ignored non-TOP clicks still make a
	/// sound.
	/// </summary>
	void OnClickPartsTypeSelectGridItem(GameObject sender)
	{
		SoundManager.PlaySelectSound();
		DockPartsTypeSelectButtonMessage message = sender.GetComponent<DockPartsTypeSelectButtonMessage>();

		// if under tutorial, check location

		if (BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL && message.location != DockPartsData.PartsLocation.TOP)
		{
			return;
		}

		// GetReturnFlg is polled every frame until it returns true; message is captured by the
		// closure, so the slot chosen at click time is opened.
		this.BackEvent(
			// Wait to close for this panel's animation
			() => {
				return this.GetReturnFlg ();
			},
			// Jump to parts select panel
			() => {
				DockUIManager.instance.HidePartsTypeSelectPanel();
				DockUIManager.instance.ShowPartsSelectPanel(message.shipData, message.location, message.index);
				if (BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL) {
					DockTutorialManager.Instance().SetTotorialStep(DockTutorialManager.STEP.TUTORIAL_STEP6);
				}
			}
		);
	}

	/// <summary>
	/// Ignored during the tutorial; otherwise it swaps this panel for the ship select panel.
	/// </summary>
	void OnClickGoDockButton(GameObject sender)
	{
		if( BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL )
		{
			return;
		}
		SoundManager.PlaySelectSound();
		DockUIManager.instance.HidePartsTypeSelectPanel();
		DockUIManager.instance.ShowShipSelectPanel();
	}

	void OnClickResetPartsAllButton(GameObject sender)
	{
		if( BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL )
		{
			return;
		}
		// Clears DockManager's back action while the confirm window is open; SetBackAction is
		// passed to the window as its third callback and reinstalls it.
		ReleaseBackAction ();
		SoundManager.PlaySelectSound();

		// Current equipped flag

		bool currentEquipped = false;
		if ((! currentEquipped) && (IsEquippedShipParts (DockShipPartsManager.instance.currentShipData.heads, DockPartsData.PartsLocation.HEAD)))
			currentEquipped = true;
		if ((! currentEquipped) && (IsEquippedShipParts (DockShipPartsManager.instance.currentShipData.tops, DockPartsData.PartsLocation.TOP)))
			currentEquipped = true;
		if ((! currentEquipped) && (IsEquippedShipParts (DockShipPartsManager.instance.currentShipData.bots, DockPartsData.PartsLocation.BOT)))
			currentEquipped = true;
		if ((! currentEquipped) && (IsEquippedShipParts (DockShipPartsManager.instance.currentShipData.tails, DockPartsData.PartsLocation.TAIL)))
			currentEquipped = true;
		if ((! currentEquipped) && (IsEquippedShipParts (DockShipPartsManager.instance.currentShipData.sides, DockPartsData.PartsLocation.SIDE)))
			currentEquipped = true;

		// Open confirm window

		PartsResetConfirmWindow confirmWindow = PartsResetConfirmWindow.CreateWindow (
			currentEquipped,
			panelObject,
			new PartsResetConfirmWindow.CallbackButton (this.OnClickResetPartsAll),
			new PartsResetConfirmWindow.CallbackButton (this.OnClickPartsChangeCancelButton),
			new PartsResetConfirmWindow.CallbackButton (this.SetBackAction));
		// NGUITools.SetLayer applies the dock NGUI layer to the window and all of its children.
		NGUITools.SetLayer (confirmWindow.gameObject, DockUIManager.NGUI_LAYER_ID);
	}

	void OnClickPartsChangeCancelButton()
	{
		SoundManager.PlayCancelSound();
	}

	/// <summary>
	/// The sound plays before the tutorial check, so it is heard even when the reset is refused.
	/// The rebuild does not call RepositionMenu or touch the reset button; the reveal loop
	/// repositions items as it shows them. This method needs a PartsSelectPanelController on the
	/// same GameObject to send the reset request.
	/// </summary>
	public void OnClickResetPartsAll()
	{
		SoundManager.PlaySound ("se_1038", true);

		if( BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL )
		{
			return;
		}

		// Destroy grid children

		this.DestroyGridChildren();

		// Clear list components

		itemList.Clear();
		animIndex = 0;

		// Create ship parts list

		this.ResetShipParts(DockShipPartsManager.instance.currentShipData.heads, DockPartsData.PartsLocation.HEAD);
		this.ResetShipParts(DockShipPartsManager.instance.currentShipData.tops, DockPartsData.PartsLocation.TOP);
		this.ResetShipParts(DockShipPartsManager.instance.currentShipData.bots, DockPartsData.PartsLocation.BOT);
		this.ResetShipParts(DockShipPartsManager.instance.currentShipData.tails, DockPartsData.PartsLocation.TAIL);
		this.ResetShipParts(DockShipPartsManager.instance.currentShipData.sides, DockPartsData.PartsLocation.SIDE);

		// Close every items

		for (int i = 0; i < itemList.Count; i++)
		{
			itemList[i].SetActive(false);
		}
		this.ItemAnimEvent();
		PartsSelectPanelController partsSelectPanelController = this.gameObject.GetComponent<PartsSelectPanelController>();
		partsSelectPanelController.SendResetRequest();
	}

	// Back event

	public void BackEvent(EventTerm eventTerm, Action action = null)
	{
		this.endEventTerm = eventTerm;
		this.action = action;
		this.loopEventTerm = null;
	}

	public void LoopEvent(EventTerm loopEventTerm, Action action = null)
	{
		this.loopEventTerm = loopEventTerm;
		this.action = action;
		this.endEventTerm = null;
	}

	// Parts type animation

	void ItemAnimEvent()
	{
		if (itemList == null || itemList.Count <= 0)
		{
			return;
		}

		this.LoopEvent(
			() =>
			{
				return animIndex < itemList.Count;
			},
			() =>
			{
				// Enable hide game objects

				itemList[animIndex].SetActive(true);
				Animation anim = itemList[animIndex].GetComponentInChildren<Animation> ();
				if (anim == null)
				{
					return;
				}
				anim.enabled = true;
				anim.Play ();

				// Increment index

				animIndex++;
				if (animIndex < 10) {
					this.RepositionMenu ();
				} else {
					// メニューが多い場合はReposition多用しないようにする
					UIGrid grid = gridObject.GetComponent<UIGrid> ();
					grid.Reposition ();
				}
			}
		);
	}

	// Reset ship parts

	void ResetShipParts(List<DockPartsData> partsList, DockPartsData.PartsLocation location)
	{
		int index = 0;
		if ( partsList == null )
		{
			return;
		}
		foreach (DockPartsData partsData in partsList)
		{
			if ( partsData != null )
			{
				// Compare parts with default parts

				if (DockShipPartsManager.instance.currentShipData.GetPartsData(location, index) != null && DockShipPartsManager.instance.currentShipData.GetPartsData(location, index).dbCode != null)
				{
					DockPartsData resetPartsData = new DockPartsData (location, index, null);
					DockShipPartsManager.instance.ResetShipPartsData (resetPartsData);
				}

				// Create empty data

				partsData.id = null;
				partsData.dbCode = null;

				// Create parts type select button

				this.AddPartsTypeItemButton(DockShipPartsManager.instance.currentShipData, partsData);
				index++;
			}
		}
	}

	/// <summary>
	/// Uses the same non-null index counting as ResetShipParts and returns true at the first slot
	/// whose current part has a dbCode.
	/// </summary>
	bool IsEquippedShipParts(List<DockPartsData> partsList, DockPartsData.PartsLocation location)
	{
		int index = 0;
		if ( partsList == null )
		{
			return false;
		}
		foreach (DockPartsData partsData in partsList)
		{
			if ( partsData != null )
			{
				if (DockShipPartsManager.instance.currentShipData.GetPartsData(location, index) != null && DockShipPartsManager.instance.currentShipData.GetPartsData(location, index).dbCode != null)
				{
					return true;
				}
				index++;
			}
		}

		// Return equipped ship parts

		return false;
	}

	/// <summary>
	/// The first call switches every active item to the close clip and plays it, without counting
	/// those items. Later calls count items that are inactive, have no Animation, or have stopped
	/// playing. An empty list returns true at once. Example: with 3 items, one of them inactive,
	/// the first call gives 1 of 3 and returns false; once both close clips stop it gives 3 and
	/// returns true.
	/// </summary>
	public bool GetReturnFlg()
	{
		int endIndex = 0;
		Animation anim;
		foreach (var itemObject in itemList) {
			anim = itemObject.GetComponentInChildren<Animation>();
			if (itemObject.activeSelf && anim != null && anim.clip.name != "TypeList_Close") {
				anim.clip = anim.GetClip ("TypeList_Close");
				anim.Play ();
			} else if (! itemObject.activeSelf || anim == null || ! anim.isPlaying) {
				endIndex++;
			}
		}
		if (endIndex >= itemList.Count) {
			return true;
		}
		return false;
	}

	void ReleaseBackAction()
	{
		DockManager dockManager = this.gameObject.GetComponent<DockManager>();
		dockManager.backAction = null;
	}

	void SetBackAction()
	{
		DockManager dockListener = this.gameObject.GetComponent<DockManager> ();
		dockListener.SetBackAction();
	}

	// MonoBehaviour method

	void OnDestroy()
	{
		this.panelObject = null;
		this.scrollObject = null;
		this.gridObject = null;
		this.gridItem = null;
		this.resetButtonObject = null;
		this.itemList.Clear ();
		this.itemList = null;
		this.endEventTerm = null;
		this.loopEventTerm = null;
		this.action = null;
	}
}
