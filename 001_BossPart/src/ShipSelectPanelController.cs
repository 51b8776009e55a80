/*
 * Drives the dock's ship selection list and its detail area. Awake builds the scroll grid and four
 * detail views (standard, plan, trophy, mission) once and hides them. SetShips rebuilds the grid
 * from a dictionary, orders the items by generated names and then reveals them one per frame.
 * Update polls two delegate slots that share one action field: endEventTerm runs the action once
 * when its condition turns true, and loopEventTerm runs it every frame while its condition holds.
 * Leaving for another panel goes through BackEvent with GetReturnFlg, which starts close
 * animations and waits until they end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShipSelectPanelController : MonoBehaviour
{
	private const float startTime = 0.05f;

	private GameObject panelObject;

	private GameObject scrollObject;

	private GameObject gridObject;

	private GameObject gridItem;

	private GameObject shipDetailObject;

	private GameObject shipPlanDetailObject;

	private GameObject shipTrophyDetailObject;

	private GameObject shipMissionDetailObject;

	public bool selected;

	/// <summary>
	/// Grid items created by AddShipItemButton, sorted by name so that index order is the reveal
	/// order used by ItemAnimEvent.
	/// </summary>
	private List<GameObject> itemList;

	/// <summary>
	/// Index of the next item ItemAnimEvent reveals; the loop condition ends once it reaches
	/// itemList.Count.
	/// </summary>
	private int animIndex;

	public ShipSelectPanelController.EventTerm endEventTerm;

	public ShipSelectPanelController.EventTerm loopEventTerm;

	/// <summary>
	/// Shared by both event slots, so setting one kind of event also replaces the other's action.
	/// </summary>
	public Action action;

	/// <summary>
	/// Set when an owned ship is clicked; ShowShipDetail then leaves the standard detail view
	/// inactive, and Update activates it on the next frame and clears the flag.
	/// </summary>
	private bool isCurrentPartsActive;

	/// <summary>
	/// Number of leading items that ItemAnimEvent shows at once without animation; SetAnimSkipCount
	/// computes it before leaving the panel.
	/// </summary>
	private int animSkipCount;

	/// <summary>
	/// InitShipDetailView must run before any SetShips call, because AddShipItemButton and
	/// ShowShipDetail read components from shipDetailObject.
	/// </summary>
	private void Awake()
	{
		this.panelObject = GameObject.Find(UIManager.UIFRAME_PATH + "ShipSelectPanel");
		GameObject topLeftAnchor = this.panelObject.transform.FindChild("Anchor Top Left").gameObject;
		GameObject bottomRightAnchor = this.panelObject.transform.FindChild("Anchor Bottom Right").gameObject;
		this.InitScrollPanel(topLeftAnchor);
		this.InitShipDetailView(bottomRightAnchor);
		this.InitShipPlanDetailView(bottomRightAnchor);
		this.InitShipTrophyDetailView(bottomRightAnchor);
		this.InitShipMissionDetailView(bottomRightAnchor);
		this.InitShipSelectGridItem();
		NGUITools.SetActive(this.panelObject, false);
		this.itemList = new List<GameObject>();
		this.animIndex = 0;
		this.animSkipCount = 0;
	}

	private void InitScrollPanel(GameObject parentObject)
	{
		GameObject original = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/ScrollPanel/GridCommonScrollPanel", false, false);
		this.scrollObject = (UnityEngine.Object.Instantiate(original) as GameObject);
		this.scrollObject.transform.parent = parentObject.transform;
		this.scrollObject.transform.localScale = Vector3.one;
		this.scrollObject.transform.localPosition = original.transform.localPosition;
		this.gridObject = this.scrollObject.transform.FindChild("Grid").gameObject;
		// In the tutorial the scroll view is disabled, so the list cannot be dragged.
		if (BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL)
		{
			UIScrollView scrollView = this.scrollObject.GetComponent<UIScrollView>();
			scrollView.enabled = false;
		}
		UIPanel scrollPanel = this.scrollObject.GetComponent<UIPanel>();
		scrollPanel.SetAnchor(this.panelObject, 5, -5, 0x19F, -100);
		scrollPanel.rightAnchor.relative = 0f;
	}

	private void InitShipSelectGridItem()
	{
		this.gridItem = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/Grid/GridShipListItem", false, false);
	}

	private GameObject CreateGridItem(GameObject parentObject)
	{
		GameObject itemObject = UnityEngine.Object.Instantiate(this.gridItem) as GameObject;
		itemObject.transform.parent = parentObject.transform;
		itemObject.transform.localPosition = Vector3.zero;
		itemObject.transform.localScale = Vector3.one;
		// The item component goes on the child holding the Animation, not on the root, so later
		// lookups use GetComponentInChildren.
		ShipSelectGridItem shipSelectGridItem = itemObject.GetComponentInChildren<Animation>().gameObject.AddComponent<ShipSelectGridItem>();
		return itemObject;
	}

	private void InitShipDetailView(GameObject parentObject)
	{
		GameObject original = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/Detail/ShipDetailView", false, false);
		this.shipDetailObject = (UnityEngine.Object.Instantiate(original) as GameObject);
		this.shipDetailObject.transform.parent = parentObject.transform;
		this.shipDetailObject.transform.localPosition = original.transform.localPosition;
		this.shipDetailObject.transform.localScale = Vector3.one;
		ShipDetailView shipDetailView = this.shipDetailObject.AddComponent<ShipDetailView>();
		DockShipSelectButtonMessage partsSelectButtonMessage = shipDetailView.partsSelectButtonMessage;
		// target and functionName point at this controller's private handlers below, so renaming
		// those methods requires changing these strings.
		partsSelectButtonMessage.target = base.gameObject;
		partsSelectButtonMessage.functionName = "OnClickGoPartsSelectButton";
		DockShipSelectButtonMessage shipDetailButtonMessage = shipDetailView.shipDetailButtonMessage;
		shipDetailButtonMessage.target = base.gameObject;
		shipDetailButtonMessage.functionName = "OnClickGoShipDetailButton";
		NGUITools.SetActive(this.shipDetailObject, false);
	}

	private void InitShipPlanDetailView(GameObject parentObject)
	{
		GameObject original = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/Detail/ShipPlanDetailView", false, false);
		this.shipPlanDetailObject = (UnityEngine.Object.Instantiate(original) as GameObject);
		this.shipPlanDetailObject.transform.parent = parentObject.transform;
		this.shipPlanDetailObject.transform.localPosition = original.transform.localPosition;
		this.shipPlanDetailObject.transform.localScale = Vector3.one;
		this.shipPlanDetailObject.AddComponent<ShipPlanDetailView>();
		NGUITools.SetActive(this.shipPlanDetailObject, false);
	}

	private void InitShipTrophyDetailView(GameObject parentObject)
	{
		GameObject original = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/Detail/ShipTrophyDetailView", false, false);
		this.shipTrophyDetailObject = (UnityEngine.Object.Instantiate(original) as GameObject);
		this.shipTrophyDetailObject.transform.parent = parentObject.transform;
		this.shipTrophyDetailObject.transform.localPosition = original.transform.localPosition;
		this.shipTrophyDetailObject.transform.localScale = Vector3.one;
		this.shipTrophyDetailObject.AddComponent<ShipTrophyDetailView>();
		NGUITools.SetActive(this.shipTrophyDetailObject, false);
	}

	private void InitShipMissionDetailView(GameObject parentObject)
	{
		GameObject original = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/Detail/ShipMissionDetailView", false, false);
		this.shipMissionDetailObject = (UnityEngine.Object.Instantiate(original) as GameObject);
		this.shipMissionDetailObject.transform.parent = parentObject.transform;
		this.shipMissionDetailObject.transform.localPosition = original.transform.localPosition;
		this.shipMissionDetailObject.transform.localScale = Vector3.one;
		this.shipMissionDetailObject.AddComponent<ShipMissionDetailView>();
		NGUITools.SetActive(this.shipMissionDetailObject, false);
	}

	private void Start()
	{
	}

	/// <summary>
	/// The condition delegates are called here once per frame. With GetReturnFlg as the condition,
	/// each call also drives the close animations.
	/// </summary>
	private void Update()
	{
		if (this.isCurrentPartsActive)
		{
			NGUITools.SetActive(this.shipDetailObject, true);
			this.isCurrentPartsActive = false;
		}
		if (this.endEventTerm != null && this.endEventTerm())
		{
			if (this.action != null)
			{
				this.action();
				this.action = null;
			}
			this.endEventTerm = null;
		}
		if (this.loopEventTerm != null)
		{
			if (this.loopEventTerm())
			{
				if (this.action != null)
				{
					this.action();
				}
			}
			else
			{
				this.action = null;
				this.loopEventTerm = null;
			}
		}
	}

	/// <summary>
	/// Unity's Destroy only takes effect at the end of the frame, so DetachChildren removes the old
	/// items from the grid at once and a Reposition in the same frame does not lay them out.
	/// </summary>
	private void DestroyGridChildren()
	{
		UIGrid grid = this.gridObject.GetComponent<UIGrid>();
		int childCount = grid.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Transform child = grid.transform.GetChild(i);
			UnityEngine.Object.Destroy(child.gameObject);
		}
		grid.transform.DetachChildren();
	}

	private void RepositionMenu()
	{
		UIScrollView scrollView = this.scrollObject.GetComponent<UIScrollView>();
		bool wasEnabled = scrollView.enabled;
		scrollView.enabled = true;
		scrollView.enabled = wasEnabled;
		UIGrid grid = this.gridObject.GetComponent<UIGrid>();
		// Alphabetic sorting orders children by the names built in GetItemObjectName.
		grid.sorting = UIGrid.Sorting.Alphabetic;
		grid.Reposition();
	}

	/// <summary>
	/// currentShipData must not be null. Ships skipped in shop-model mode are never added, so
	/// itemList can be shorter than the dictionary. Every item is created hidden and then revealed
	/// by ItemAnimEvent.
	/// </summary>
	public void SetShips(Dictionary<string, DockShipData> shipDataDict, DockShipData currentShipData)
	{
		this.DestroyGridChildren();
		this.itemList.Clear();
		this.animIndex = 0;
		foreach (KeyValuePair<string, DockShipData> entry in shipDataDict)
		{
			DockShipData shipData = entry.Value;
			bool selected = false;
			if (shipData.bodyID == currentShipData.bodyID)
			{
				selected = true;
				this.ShowShipDetail(shipData);
			}
			this.AddShipItemButton(shipData, selected);
		}
		this.RepositionMenu();
		// Orders the list by name, as the grid does, so the reveal runs in display order.
		this.itemList.Sort((GameObject a, GameObject b) => string.Compare(a.name, b.name));
		for (int i = 0; i < this.itemList.Count; i++)
		{
			this.itemList[i].SetActive(false);
		}
		this.ItemAnimEvent();
	}

	public void ToggleVisibility()
	{
		this.SetVisibility(!this.IsVisibility());
	}

	public void SetVisibility(bool visibility)
	{
		NGUITools.SetActive(this.panelObject, visibility);
	}

	public bool IsVisibility()
	{
		return NGUITools.GetActive(this.panelObject);
	}

	/// <summary>
	/// In shop-model mode, ships not yet owned get no item. SetShipData receives true only for
	/// owned ships without plan data.
	/// </summary>
	private void AddShipItemButton(DockShipData shipData, bool selected)
	{
		bool isGet = shipData.isGet;
		if (BaseSingleton<GameWork>.Instance.isShowShopModel && !isGet)
		{
			return;
		}
		GameObject itemObject = this.CreateGridItem(this.gridObject);
		itemObject.name = this.GetItemObjectName(shipData);
		ShipSelectGridItem selectGridItem = itemObject.GetComponentInChildren<ShipSelectGridItem>();
		if (shipData.planDataList != null || !isGet)
		{
			selectGridItem.SetShipData(shipData, false);
		}
		else
		{
			selectGridItem.SetShipData(shipData, true);
		}
		selectGridItem.SetSelected(selected);
		Animation itemAnimation = itemObject.GetComponentInChildren<Animation>();
		// The animation is stopped and disabled so the item stays still until ItemAnimEvent
		// enables and plays it.
		itemAnimation.Stop();
		itemAnimation.enabled = false;
		this.shipDetailObject.GetComponent<ShipDetailView>().SetOpenAnim();
		// The click handler is placed on the animated child. It carries shipData and calls
		// OnClickShipSelectGridItem on this controller.
		DockShipSelectButtonMessage dockShipSelectButtonMessage = itemAnimation.gameObject.AddComponent<DockShipSelectButtonMessage>();
		dockShipSelectButtonMessage.target = base.gameObject;
		dockShipSelectButtonMessage.functionName = "OnClickShipSelectGridItem";
		dockShipSelectButtonMessage.shipData = shipData;
		this.itemList.Add(itemObject);
	}

	/// <summary>
	/// Builds a sort key. Owned ships without plan data get "0" plus (9 - rarity), so higher rarity
	/// comes first; rarity 3 gives "06_&lt;dbCode&gt;_&lt;bodyID&gt;". Plan or unowned ships get
	/// "1" plus rarity and sort after them, lowest rarity first; rarity 3 gives "13_...". With
	/// rarity from 0 to 9 the prefix stays two digits.
	/// </summary>
	private string GetItemObjectName(DockShipData shipData)
	{
		string sortPrefix = "0" + (9 - shipData.rarity).ToString();
		if (shipData.planDataList != null || !shipData.isGet)
		{
			sortPrefix = "1" + shipData.rarity.ToString();
		}
		return string.Concat(new object[]
		{
			sortPrefix,
			"_",
			shipData.dbCode,
			"_",
			shipData.bodyID
		});
	}

	/// <summary>
	/// Hides all four views, then shows exactly one, in this priority: plan data, trophy data,
	/// unowned (mission), and otherwise the standard view.
	/// </summary>
	private void ShowShipDetail(DockShipData shipData)
	{
		NGUITools.SetActive(this.shipDetailObject, false);
		NGUITools.SetActive(this.shipPlanDetailObject, false);
		NGUITools.SetActive(this.shipTrophyDetailObject, false);
		NGUITools.SetActive(this.shipMissionDetailObject, false);
		if (shipData.planDataList != null)
		{
			NGUITools.SetActive(this.shipPlanDetailObject, true);
			ShipPlanDetailView planDetailView = this.shipPlanDetailObject.GetComponent<ShipPlanDetailView>();
			planDetailView.SetShipPlanData(shipData);
		}
		else if (shipData.trophyData != null)
		{
			NGUITools.SetActive(this.shipTrophyDetailObject, true);
			ShipTrophyDetailView trophyDetailView = this.shipTrophyDetailObject.GetComponent<ShipTrophyDetailView>();
			trophyDetailView.SetShipTrophyData(shipData);
		}
		else if (!shipData.isGet)
		{
			NGUITools.SetActive(this.shipMissionDetailObject, true);
			ShipMissionDetailView missionDetailView = this.shipMissionDetailObject.GetComponent<ShipMissionDetailView>();
			missionDetailView.SetShipMissionData(shipData);
		}
		else
		{
			// While a click has set isCurrentPartsActive, the standard view is only filled here;
			// Update activates it on the next frame.
			if (!this.isCurrentPartsActive)
			{
				NGUITools.SetActive(this.shipDetailObject, true);
			}
			ShipDetailView shipDetailView = this.shipDetailObject.GetComponent<ShipDetailView>();
			shipDetailView.SetShipData(shipData);
		}
	}

	/// <summary>
	/// Returns early in the tutorial and when the clicked item is already selected. Otherwise it
	/// selects the clicked item and deselects every other item found two parents up. It shows the
	/// detail view and swaps the dock model only for owned ships. Dock input is enabled exactly
	/// when the ship is owned.
	/// </summary>
	private void OnClickShipSelectGridItem(GameObject sender)
	{
		Resources.UnloadUnusedAssets();
		SoundManager.PlaySelectSound();
		if (BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL)
		{
			return;
		}
		ShipSelectGridItem clickedItem = sender.GetComponent<ShipSelectGridItem>();
		if (clickedItem.IsSelected())
		{
			return;
		}
		ShipSelectGridItem[] componentsInChildren = sender.transform.parent.parent.GetComponentsInChildren<ShipSelectGridItem>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			ShipSelectGridItem shipSelectGridItem = componentsInChildren[i];
			shipSelectGridItem.SetSelected(sender == shipSelectGridItem.gameObject);
		}
		DockShipSelectButtonMessage buttonMessage = sender.GetComponent<DockShipSelectButtonMessage>();
		bool isGet = buttonMessage.shipData.isGet;
		if (isGet)
		{
			this.isCurrentPartsActive = true;
		}
		this.ShowShipDetail(buttonMessage.shipData);
		bool enable = true;
		if (!isGet)
		{
			enable = false;
		}
		else
		{
			DockManager.instance.ChangeShipModel(buttonMessage.shipData, true);
		}
		DockManager.instance.ChangeEnable(enable);
	}

	public delegate bool EventTerm();

	/// <summary>
	/// sender is the detail view's parts button, whose message holds the ship. The panel switch is
	/// deferred until GetReturnFlg reports that all close animations have ended. In the tutorial it
	/// also advances the tutorial step.
	/// </summary>
	private void OnClickGoPartsSelectButton(GameObject sender)
	{
		this.SetAnimSkipCount();
		SoundManager.PlaySelectSound();

		DockShipSelectButtonMessage message = sender.GetComponent<DockShipSelectButtonMessage>();
		DockManager.instance.SetCurrentShipData(message.shipData);
		this.BackEvent(delegate {
			return this.GetReturnFlg();
		}, delegate {
			DockUIManager.instance.HideShipSelectPanel();
			DockUIManager.instance.ShowPartsTypeSelectPanel(message.shipData);
			if (BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL)
			{
				DockTutorialManager.Instance().SetTotorialStep(DockTutorialManager.STEP.TUTORIAL_STEP3);
			}
		});
	}

	/// <summary>
	/// Arms the one-shot slot and clears the loop slot, so only one event kind is active at a time.
	/// </summary>
	public void BackEvent(ShipSelectPanelController.EventTerm eventTerm, Action action = null)
	{
		this.endEventTerm = eventTerm;
		this.action = action;
		this.loopEventTerm = null;
	}

	/// <summary>
	/// Arms the per-frame slot and clears the one-shot slot, replacing any pending BackEvent.
	/// </summary>
	public void LoopEvent(ShipSelectPanelController.EventTerm loopEventTerm, Action action = null)
	{
		this.loopEventTerm = loopEventTerm;
		this.action = action;
		this.endEventTerm = null;
	}

	/// <summary>
	/// With 12 items and animSkipCount 3, items 0 to 2 appear at once. Items 3 to 11 then appear
	/// one per frame with their animation playing. While animIndex stays below 10 after increment,
	/// RepositionMenu also reapplies alphabetic sorting; after that only the grid layout is
	/// refreshed.
	/// </summary>
	private void ItemAnimEvent()
	{
		if (this.itemList == null || this.itemList.Count <= 0)
		{
			return;
		}
		this.animIndex = this.animSkipCount;
		for (int i = 0; i < this.animIndex; i++)
		{
			this.itemList[i].SetActive(true);
			Animation itemAnimation = this.itemList[i].GetComponentInChildren<Animation>();
			itemAnimation.enabled = true;
		}
		this.LoopEvent(() => this.animIndex < this.itemList.Count, delegate
		{
			// Removes any SpringPanel so that a running scroll spring does not keep moving the
			// list while items are added.
			if (this.scrollObject.GetComponent<SpringPanel>() != null)
			{
				UnityEngine.Object.Destroy(this.scrollObject.GetComponent<SpringPanel>());
			}
			this.itemList[this.animIndex].SetActive(true);
			Animation itemAnimation = this.itemList[this.animIndex].GetComponentInChildren<Animation>();
			if (itemAnimation == null)
			{
				return;
			}
			itemAnimation.enabled = true;
			itemAnimation.Play();
			this.animIndex++;
			if (this.animIndex < 10)
			{
				this.RepositionMenu();
			}
			else
			{
				UIGrid grid = this.gridObject.GetComponent<UIGrid>();
				grid.Reposition();
			}
		});
	}

	/// <summary>
	/// Counts items from the start of the list until the first whose base sprite is visible. For
	/// example, five items scrolled out of view followed by a visible one gives 5. If no item is
	/// visible, the count is the whole list. Each item must have a GridShipList00/Base child.
	/// </summary>
	public void SetAnimSkipCount()
	{
		this.animSkipCount = 0;
		foreach (GameObject item in this.itemList)
		{
			UISprite baseSprite = item.transform.Find("GridShipList00/Base").GetComponent<UISprite>();
			if (baseSprite.isVisible)
			{
				break;
			}
			this.animSkipCount++;
		}
	}

	/// <summary>
	/// Returns early in the tutorial. Otherwise it waits for GetReturnFlg before opening the ship
	/// detail panel for the sender's ship.
	/// </summary>
	private void OnClickGoShipDetailButton(GameObject sender)
	{
		this.SetAnimSkipCount();
		SoundManager.PlaySelectSound();
		if (BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL)
		{
			return;
		}
		this.BackEvent(delegate
		{
			return this.GetReturnFlg();
		}, delegate
		{
			DockShipSelectButtonMessage buttonMessage = sender.GetComponent<DockShipSelectButtonMessage>();
			DockManager.instance.SetCurrentShipData(buttonMessage.shipData);
			DockUIManager.instance.HideShipSelectPanel();
			DockUIManager.instance.ShowShipDetailPanel(buttonMessage.shipData);
		});
	}

	/// <summary>
	/// Toggles only the scroll list; panelObject keeps its own active state.
	/// </summary>
	public void hideShipSelectPanel()
	{
		if (NGUITools.GetActive(this.scrollObject))
		{
			NGUITools.SetActive(this.scrollObject, false);
		}
	}

	public void showShipSelectPanel()
	{
		if (!NGUITools.GetActive(this.scrollObject))
		{
			NGUITools.SetActive(this.scrollObject, true);
		}
	}

	/// <summary>
	/// Polled each frame. The first call switches the detail view to its close animation and starts
	/// List_Close on each active item. Those items do not count as finished on that call, so it
	/// returns false. It returns true only when every item is inactive, has no Animation or has
	/// stopped playing, and the detail view's animation has stopped.
	/// </summary>
	public bool GetReturnFlg()
	{
		int finishedCount = 0;
		if (this.shipDetailObject.GetComponent<Animation>().clip.name != "ShipDetail_Close")
		{
			this.shipDetailObject.GetComponent<ShipDetailView>().SetCloseAnim();
		}
		foreach (GameObject item in this.itemList)
		{
			Animation itemAnimation = item.GetComponentInChildren<Animation>();
			if (item.activeSelf && itemAnimation != null && itemAnimation.clip.name != "List_Close")
			{
				itemAnimation.clip = itemAnimation.GetClip("List_Close");
				itemAnimation.Play();
			}
			else if (!item.activeSelf || itemAnimation == null || !itemAnimation.isPlaying)
			{
				finishedCount++;
			}
		}
		return finishedCount >= this.itemList.Count && !this.shipDetailObject.GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// Drops references and clears the event delegates so that no pending action runs after
	/// destruction.
	/// </summary>
	private void OnDestroy()
	{
		this.panelObject = null;
		this.scrollObject = null;
		this.gridObject = null;
		this.gridItem = null;
		this.shipDetailObject = null;
		this.shipPlanDetailObject = null;
		this.shipTrophyDetailObject = null;
		this.shipMissionDetailObject = null;
		this.itemList.Clear();
		this.itemList = null;
		this.endEventTerm = null;
		this.loopEventTerm = null;
		this.action = null;
	}
}
