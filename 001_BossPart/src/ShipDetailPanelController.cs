/*
 * Builds the ship detail panel: a body view with ShipDetailBodyGridItem under the top-left anchor,
 * and a parts title plus a scrolling parts grid under the top-right anchor. SetShipData fills the
 * body, rebuilds the grid as hidden items, and restores the saved positions. Update then reveals
 * one item per frame until all are shown. GetReturnFlg, polled by the caller, stops the reveal,
 * plays the close clips and reports when every item has finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShipDetailPanelController : MonoBehaviour
{
	// Start time to start animation

	private const float startTime = 0.05f;

	// If this panel already selected

	public bool selected = false;

	// Components

	private GameObject panelObject;
	private ShipDetailBodyGridItem detailBodyGridItem;
	private GameObject partsTitle;
	private GameObject scrollObject;
	private GameObject gridObject;
	private GameObject gridItem;

	// Parts type list
	UITable ShipDetailListViewTable;

	/// <summary>
	/// The saved positions of the view and the scroll panel; ResizeContentLayout writes them back.
	/// </summary>
	Vector3 originalPosition;
	Vector3 initScrollPosition;

	GameObject viewObject;

	/// <summary>
	/// Update reveals itemList[animIndex]; once animIndex reaches Count, nothing more is revealed.
	/// </summary>
	List<GameObject> itemList = null;
	int animIndex = 0;

	// MonoBehaviour method

	void Awake()
	{
		// Find control components

		this.panelObject = GameObject.Find(UIManager.UIFRAME_PATH + "ShipDetailPanel");
		GameObject anchorTopLeft = this.panelObject.transform.FindChild("Anchor Top Left").gameObject;
		GameObject anchorTopRight = this.panelObject.transform.FindChild("Anchor Top Right").gameObject;

		// Initialize components

		this.InitShipSelectGridItem();
		this.InitDetailListView(anchorTopLeft);
		this.InitScrollPanel(anchorTopRight);

		// Initialize panel

		NGUITools.SetActive(this.panelObject, false);

		// Initialize parts type list

		this.itemList = new List<GameObject>();
		this.animIndex = 0;
	}

	void InitShipSelectGridItem()
	{
		// Load prefab object

		this.gridItem = ResourceLoader.Load<GameObject> ("Prefabs/Dock/UI/Grid/GridShipDetailPartsListItem", false, false);
	}

	void InitDetailListView(GameObject parentObject)
	{
		// Create scroll panel

		GameObject loadedObject = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/ScrollPanel/ShipDetailListView", false, false);

		this.viewObject = UnityEngine.Object.Instantiate (loadedObject) as GameObject;
		this.viewObject.transform.parent = parentObject.transform;
		this.viewObject.transform.localPosition = loadedObject.transform.localPosition;
		this.viewObject.transform.localScale = Vector3.one;

		// Save original position

		this.originalPosition = this.viewObject.transform.localPosition;
		
		// Add grid item

		this.detailBodyGridItem = this.viewObject.AddComponent<ShipDetailBodyGridItem>();

		// Play open animation

		this.detailBodyGridItem.SetOpenAnim();

		// Restore position

		this.viewObject.transform.localPosition = this.originalPosition;
	}

	void InitScrollPanel(GameObject parentObject)
	{
		GameObject loadedObject = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/PartsTitle", false, false);
		this.partsTitle = UnityEngine.Object.Instantiate (loadedObject) as GameObject;
		this.partsTitle.transform.parent = parentObject.transform;
		this.partsTitle.transform.localPosition = loadedObject.transform.localPosition;
		this.partsTitle.transform.localScale = Vector3.one;

		// Create scroll panel

		loadedObject = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/ScrollPanel/GridShipDetailScrollPanel", false, false);

		// The prefab's own local position is used for placement and saved for ResizeContentLayout.
		this.initScrollPosition = loadedObject.transform.localPosition;
		this.scrollObject = UnityEngine.Object.Instantiate (loadedObject) as GameObject;
		this.scrollObject.transform.parent = parentObject.transform;
		this.scrollObject.transform.localPosition = this.initScrollPosition;
		this.scrollObject.transform.localScale = Vector3.one;

		// Keep parent position

		UIPanel uiPanel = this.scrollObject.GetComponent<UIPanel>();
		uiPanel.leftAnchor.relative = 1.0f;

		// Find grid component

		this.gridObject = this.scrollObject.transform.FindChild("Grid").gameObject;
	}

	GameObject CreateGridItem(GameObject parentObject)
	{
		// Create prefab instance

		GameObject itemObject = UnityEngine.Object.Instantiate (this.gridItem) as GameObject;
		itemObject.transform.parent = parentObject.transform;
		// Unlike the part-type panel, each item starts at the prefab's local position; the grid's
		// Reposition moves it afterwards.
		itemObject.transform.localPosition = this.gridItem.transform.localPosition;
		itemObject.transform.localScale = Vector3.one;

		// Add parts data component

		itemObject.AddComponent<ShipDetailPartsGridItem>();

		return itemObject;
	}

	// MonoBehaviour method

	// Use this for initialization

	void Start()
	{
		this.ResizeContentLayout ();
	}

	// Update is called once per frame

	void Update()
	{
		// Example with 4 items: frames 1 to 4 each activate one item, reposition the whole grid
		// and play its clip, and from frame 5 Update returns at once.
		if (this.animIndex >= this.itemList.Count) {
			return;
		}
		this.itemList [this.animIndex].SetActive (true);
		UIGrid grid = gridObject.GetComponent<UIGrid>();
		grid.Reposition ();
		Animation anim = this.itemList [this.animIndex].GetComponentInChildren<Animation> ();
		anim.enabled = true;
		anim.Play ();
		this.animIndex++;
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so DetachChildren is what empties the grid
	/// immediately.
	/// </summary>
	void DestroyGridChildren()
	{
		// Find grid object

		UIGrid grid = this.gridObject.GetComponent<UIGrid>();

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

		UIScrollView uiScrollView = this.scrollObject.GetComponent<UIScrollView>();
		// After the scroll is reset, the clip region's x offset is forced to 0 so the visible area
		// starts at the panel's origin.
		uiScrollView.ResetPosition();
		UIPanel uiPanel = this.scrollObject.GetComponent<UIPanel>();
		Vector4 clip = uiPanel.baseClipRegion;
		clip.x = 0;
		uiPanel.baseClipRegion = clip;

		// Reposition every item

		UIGrid grid = this.gridObject.GetComponent<UIGrid>();
		grid.Reposition();
	}

	void SetShipBodyData(DockShipData shipData)
	{
		// Set ship data

		this.detailBodyGridItem.SetShipData(shipData);

		// Play open animation

		this.detailBodyGridItem.SetOpenAnim();
	}

	/// <summary>
	/// Setting animIndex to 0 makes Update start the reveal on the next frame. Items are
	/// deactivated only after positioning, so the grid lays them out first.
	/// </summary>
	void SetShipPartsData(DockShipData shipData)
	{
		// Destroy grid children

		this.DestroyGridChildren();

		// Clear list components

		this.itemList.Clear();
		this.animIndex = 0;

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
			foreach (DockPartsData partsData in shipData.tops)
			{
				this.AddPartsTypeItemButton(shipData, partsData);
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

		for (int i = 0; i < this.itemList.Count; i++)
		{
			itemList[i].SetActive(false);
		}
	}

	public void SetShipData(DockShipData shipData)
	{
		// Set body data

		this.SetShipBodyData(shipData);

		// Set parts list

		this.SetShipPartsData(shipData);

		// Resize content layout

		this.ResizeContentLayout();
	}

	public void ResizeContentLayout()
	{
		// Called from Start and after every SetShipData, so both views return to their saved
		// positions.
		this.viewObject.transform.localPosition = this.originalPosition;
		this.scrollObject.transform.localPosition = this.initScrollPosition;
	}

	public void ToggleVisibility()
	{
		this.SetVisibility(!IsVisibility());
	}

	public void SetVisibility(bool visibility)
	{
		NGUITools.SetActive(this.panelObject, visibility);
	}

	public bool IsVisibility()
	{
		return NGUITools.GetActive(this.panelObject);
	}

	void AddPartsTypeItemButton(DockShipData shipData, DockPartsData partsData)
	{
		// Create grid item from prefab

		GameObject itemObject = this.CreateGridItem(this.gridObject);
		// Same naming as the part-type grid, for example "1_TOP0" for a location valued 1 and
		// named TOP, index 0.
		itemObject.name = ((int)partsData.location) + "_" + partsData.location + partsData.index;

		// Setup grid item data

		ShipDetailPartsGridItem gridScript = itemObject.GetComponent<ShipDetailPartsGridItem>();
		gridScript.SetPartsData(partsData);

		// Close anim
		
		Animation anime = itemObject.GetComponentInChildren<Animation> ();
		anime.Stop ();
		anime.enabled = false;

		// Add parts type item to list

		this.itemList.Add(itemObject);
	}

	/// <summary>
	/// Setting animIndex to Count halts Update's reveal; items not yet shown stay inactive and
	/// count as finished. The body close clip starts once, guarded by its clip name, and is not
	/// counted in the result, which depends only on the items. An empty list returns true on the
	/// first call.
	/// </summary>
	public bool GetReturnFlg() {
		int endIndex = 0;
		this.animIndex = itemList.Count;
		Animation anim = this.detailBodyGridItem.GetComponent<Animation> ();
		if (anim != null && anim.clip.name != "ShipDetailList_Close") {
			this.detailBodyGridItem.SetCloseAnim ();
		}
		foreach (var gameObject in this.itemList) {
			anim = gameObject.GetComponentInChildren<Animation>();
			if (gameObject.activeSelf && anim != null && anim.clip.name != "ShipDetailList_Close3") {
				anim.clip = anim.GetClip ("ShipDetailList_Close3");
				anim.Play ();
			} else if (! gameObject.activeSelf || anim == null || ! anim.isPlaying) {
				endIndex++;
			}
		}
		if (endIndex >= itemList.Count) {
			return true;
		}
		return false;
	}

	// MonoBehaviour method

	void OnDestroy()
	{
		// Drops the references and sets itemList to null.
		this.panelObject = null;
		this.detailBodyGridItem = null;
		this.partsTitle = null;
		this.scrollObject = null;
		this.gridObject = null;
		this.gridItem = null;
		this.viewObject = null;
		this.itemList.Clear ();
		this.itemList = null;
	}
}
