/*
 * Turns an NGUI scroll view into a recycling grid: a fixed set of item objects is reused while a
 * data list of any length scrolls past. The set holds one more row or column than fits in the
 * panel along the scroll direction. Initialize must run first; it measures the prefab's
 * BoxCollider, works out spacing and cell counts, builds the grid and, in page mode, one centring
 * widget per page. UpdateScrollArea then sizes ItemRoot and its collider to the whole content,
 * maps each cell to a data index and fires the change callback for cells that have data. Each
 * LateUpdate moves any item that has left the clipped area to the opposite end, gives it the data
 * index it now stands for, and refreshes the page label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// ScrollView and Panel are both fetched from this same GameObject, so the panel is expected to sit
/// next to the required scroll view.
/// </summary>
[RequireComponent(typeof(UIScrollView))]
public class NguiScrollViewExtention : MonoBehaviour
{
  UIScrollView scrollView = null;

  UIPanel panel = null;

  [SerializeField]
  UIWidget itemRoot = null;

  [SerializeField]
  GameObject itemPrefab = null;

  [SerializeField]
  UILabel pageLabel = null;

  /// <summary>
  /// Cells per page across and down; with Custam spacing Initialize overwrites the matching count
  /// from the panel size, so the inspector value is used as given only for Auto.
  /// </summary>
  [SerializeField]
  int itemCountHorizon = 1;

  [SerializeField]
  int itemCountVertical = 1;

  [SerializeField]
  SpacingType horizonSpacingType = SpacingType.Auto;

  [SerializeField]
  int horizonSpacingValue = 1;

  [SerializeField]
  SpacingType verticalSpacingType = SpacingType.Auto;

  [SerializeField]
  int verticalSpacingValue = 1;

  [SerializeField]
  ScrollType scrollingType;

  [SerializeField]
  ScrollDirectionType scrollDirection;

  [SerializeField]
  AlignmentSequence alignmentType;

  /// <summary>
  /// Exists only after UpdatePageWidget has run, which Initialize does in page mode; NextPage and
  /// PrevPage centre on its children.
  /// </summary>
  UICenterOnChild pageWidgetParent;

  List<UIWidget> pageWidget = new List<UIWidget>();

  /// <summary>
  /// Filled from the caller's list by Initialize; grid cells hold indices into this list, not the
  /// data itself.
  /// </summary>
  List<object> itemDataList = new List<object>();

  /// <summary>
  /// Set before the prefab collider check, so even a failed call blocks later ones and the grid is
  /// built at most once.
  /// </summary>
  bool isInitialize = false;

  /// <summary>
  /// Grid size actually instantiated: the per-page counts plus one spare row or column in the
  /// scroll direction, which is what gets recycled.
  /// </summary>
  int runtimeItemCountHorizon;
  int runtimeItemCountVertical;

  Action<ItemInfo> onChangeViewItem;

  /// <summary>
  /// Indexed [row, column], that is [y, x], throughout the class.
  /// </summary>
  ItemInfo[,] itemInfoList;

  /// <summary>
  /// Replaced by the prefab collider size in Initialize; these defaults apply only before that.
  /// </summary>
  int itemWidth = 100;
  int itemHeight = 100;

  /// <summary>
  /// Gap in pixels between cells and also before the first cell, set by Initialize from the spacing
  /// settings.
  /// </summary>
  int spaceWidth = 0;
  int spaceHeight = 0;

  public UIScrollView ScrollView
  {
    get
    {
      if (scrollView == null)
        {
          scrollView = this.gameObject.GetComponent<UIScrollView> ();
        }
      return scrollView;
    }
  }

  public UIPanel Panel
  {
    get
    {
      if (panel == null)
        {
          panel = this.gameObject.GetComponent<UIPanel> ();
        }
      return panel;
    }
  }

  public UIWidget ItemRoot
  {
    get
    {
      return itemRoot;
    }

    set
    {
      itemRoot = value;
    }
  }

  public GameObject ItemPrefab
  {
    get
    {
      return itemPrefab;
    }

    set
    {
      itemPrefab = value;
    }
  }

  public UILabel PageLabel
  {
    get
    {
      return pageLabel;
    }

    set
    {
      pageLabel = value;
    }
  }

  public int ItemWidth
  {
    get
    {
      return itemWidth;
    }
  }

  public int ItemHeight
  {
    get
    {
      return itemHeight;
    }
  }

  /// <summary>
  /// Changing a count after Initialize does not rebuild the grid, because the parameterless
  /// Initialize runs only once.
  /// </summary>
  public int ItemCountHorizon
  {
    get
    {
      return itemCountHorizon;
    }
    set
    {
      itemCountHorizon = value;
    }
  }

  public int ItemCountVertical
  {
    get
    {
      return itemCountVertical;
    }
    set
    {
      itemCountVertical = value;
    }
  }

  public SpacingType HorizonSpacingType
  {
    get
    {
      return horizonSpacingType;
    }
    set
    {
      horizonSpacingType = value;
    }
  }

  public int HorizonSpacingValue
  {
    get
    {
      return horizonSpacingValue;
    }
    set
    {
      horizonSpacingValue = value;
    }
  }

  public SpacingType VerticalSpacingType
  {
    get
    {
      return verticalSpacingType;
    }
    set
    {
      verticalSpacingType = value;
    }
  }

  public int VerticalSpacingValue
  {
    get
    {
      return verticalSpacingValue;
    }
    set
    {
      verticalSpacingValue = value;
    }
  }

  public ScrollType ScrollingType
  {
    get
    {
      return scrollingType;
    }
    set
    {
      scrollingType = value;
    }
  }

  public ScrollDirectionType ScrollDirection
  {
    get
    {
      return scrollDirection;
    }
    set
    {
      scrollDirection = value;
    }
  }

  public AlignmentSequence AlignmentType
  {
    get
    {
      return alignmentType;
    }
    set
    {
      alignmentType = value;
    }
  }

  public bool IsPageScroll
  {
    get
    {
      return ScrollingType == ScrollType.Page;
    }
  }

  /// <summary>
  /// Horizontal: the negated x offset plus half a panel width, divided by the width. For a 400 wide
  /// panel at x = -500, (500 + 200) / 400 = 1.75 truncates to page 1. Vertical uses y / height with
  /// no half-page bias. -1 comes back only for a direction not handled.
  /// </summary>
  public int CurrentPage
  {
    get
    {
      switch (ScrollDirection)
        {
          case ScrollDirectionType.Horizon:
            return (int)((-ScrollView.transform.localPosition.x + (Panel.width / 2.0f)) / (int)Panel.width);
          case ScrollDirectionType.Vertical:
            return (int)((ScrollView.transform.localPosition.y) / (int)Panel.height);
        }
      return -1;
    }
  }

  /// <summary>
  /// Ceiling division of the item count by cells per page: 10 items at 2 x 3 per page give (9 / 6)
  /// + 1 = 2. An empty list with more than one cell per page still gives 1, since -1 / n truncates
  /// to 0.
  /// </summary>
  public int PageCount
  {
    get
    {
      return ((ItemDataList.Count - 1) / (ItemCountHorizon * ItemCountVertical)) + 1;
    }
  }

  public int RuntimeItemCountHorizon
  {
    get
    {
      return runtimeItemCountHorizon;
    }
  }

  public int RuntimeItemCountVertical
  {
    get
    {
      return runtimeItemCountVertical;
    }
  }

  public List<object> ItemDataList
  {
    get
    {
      return itemDataList;
    }
  }

  public Action<ItemInfo> OnChangeViewItem
  {
    get
    {
      return onChangeViewItem;
    }

    set
    {
      onChangeViewItem = value;
    }
  }

  int SpaceWidth
  {
    get
    {
      return spaceWidth;
    }
  }

  int SpaceHeight
  {
    get
    {
      return spaceHeight;
    }
  }

  /// <summary>
  /// SetParent keeps the world transform, so the local scale is reset to one afterwards; the cell
  /// is stored at [y, x] and named after its column and row.
  /// </summary>
  void AddItem(int x, int y)
  {
    GameObject item = GameObject.Instantiate (ItemPrefab) as GameObject;
    item.transform.SetParent (ItemRoot.transform);
    item.transform.localScale = Vector3.one;
    item.name = "item_" + x + "_" + y;
    itemInfoList [y, x] = new ItemInfo (item);

  }

  /// <summary>
  /// Horizon alignment fills rows within a page and lays pages side by side. With 3 x 2 per page,
  /// cell x = 3, y = 1 gets 1 * 3 + 0 + 1 * 6 = 9. Vertical alignment fills columns first. Cells
  /// past the data end keep their index with null data.
  /// </summary>
  void InitItemIndex()
  {
    int itemDataListIndex = 0;
    for (int x = 0; x < RuntimeItemCountHorizon; x++)
      {
        for (int y = 0; y < RuntimeItemCountVertical; y++)
          {
            switch (AlignmentType)
            {
                case AlignmentSequence.Horizon:
                  itemDataListIndex = (y * ItemCountHorizon) + (x % ItemCountHorizon)
                    + ((x / ItemCountHorizon) * (ItemCountHorizon * ItemCountVertical));
                  break;
                case AlignmentSequence.Vertical:
                  itemDataListIndex = (x * ItemCountVertical) + (y % ItemCountVertical)
                    + ((y / ItemCountVertical) * (ItemCountHorizon * ItemCountVertical));
                  break;
            }
            itemInfoList [y, x].SetIndexData (itemDataListIndex, ItemDataList.Count > itemDataListIndex ? ItemDataList [itemDataListIndex] : null);
          }
      }
  }

  /// <summary>
  /// Positions are relative to ItemRoot with y growing downwards; with width 100 and gap 10, column
  /// 0 is centred at 60 and column 1 at 170.
  /// </summary>
  void UpdateItemPosition()
  {
    for (int x = 0; x < RuntimeItemCountHorizon; x++)
      {
        for (int y = 0; y < RuntimeItemCountVertical; y++)
          {
            itemInfoList [y, x].ItemGameObject.transform.localPosition = new Vector3 (x * (ItemWidth + SpaceWidth) + SpaceWidth + (ItemWidth / 2), -y * (ItemHeight + SpaceHeight) - SpaceHeight - (ItemHeight / 2), 0.0f);
          }
      }
  }

  /// <summary>
  /// Sizes the scrollable content to the data list, re-seats every cell on the first indices, and
  /// fires the callback for cells that have data. Initialize must have run, since the grid and item
  /// size come from it.
  /// </summary>
  public void UpdateScrollArea (bool isResetScrollPosition = true)
  {
    int resultWidth = 0;
    int resultHeight = 0;

    // Content size in cells. Horizontal scroll with 3 x 2 per page and 8 items: Horizon alignment
    // gives 1 * 3 + 2 = 5 columns, because the 2 leftover items fill only the top row. Vertical
    // alignment gives 3 + ((2 - 1) / 2) + 1 = 4 columns, since leftovers stack in columns. Page
    // mode always reserves whole pages.
    switch (ScrollDirection)
      {
        case ScrollDirectionType.Horizon:
          resultHeight = ItemCountVertical;
          if (IsPageScroll)
              resultWidth = PageCount * ItemCountHorizon;
          else
            {
              switch (AlignmentType)
                {
                    case AlignmentSequence.Horizon:
                      resultWidth = (ItemDataList.Count / (ItemCountHorizon * ItemCountVertical)) * ItemCountHorizon;
                      if (ItemDataList.Count % (ItemCountHorizon * ItemCountVertical) >= ItemCountHorizon)
                          resultWidth += ItemCountHorizon;
                      else
                          resultWidth += (ItemDataList.Count % (ItemCountHorizon * ItemCountVertical));
                      break;
                    case AlignmentSequence.Vertical:
                      resultWidth = (ItemDataList.Count / (ItemCountHorizon * ItemCountVertical)) * ItemCountHorizon;
                      if (ItemDataList.Count % (ItemCountHorizon * ItemCountVertical) > 0)
                          resultWidth += ((ItemDataList.Count % (ItemCountHorizon * ItemCountVertical) - 1) / ItemCountVertical) + 1;
                      break;
                }
            }
          break;
        case ScrollDirectionType.Vertical:
          resultWidth = ItemCountHorizon;
          if (IsPageScroll)
              resultHeight = PageCount * ItemCountVertical;
          else
            {
              switch (AlignmentType)
                {
                    case AlignmentSequence.Vertical:
                      resultHeight = (ItemDataList.Count / (ItemCountHorizon * ItemCountVertical)) * ItemCountVertical;
                      if (ItemDataList.Count % (ItemCountHorizon * ItemCountVertical) >= ItemCountVertical)
                          resultHeight += ItemCountVertical;
                      else
                          resultHeight += (ItemDataList.Count % (ItemCountHorizon * ItemCountVertical));
                      break;
                    case AlignmentSequence.Horizon:
                      resultHeight = (ItemDataList.Count / (ItemCountHorizon * ItemCountVertical)) * ItemCountVertical;
                      if (ItemDataList.Count % (ItemCountHorizon * ItemCountVertical) > 0)
                          resultHeight += ((ItemDataList.Count % (ItemCountHorizon * ItemCountVertical) - 1) / ItemCountHorizon) + 1;
                      break;
                }
            }
          break;
      }
    // Must precede the visibility pass below, which reads ItemListIndex.
    InitItemIndex ();

    // Cells to pixels with a gap on both outer edges: 5 columns of 100 with gap 10 give 500 + 60 =
    // 560.
    resultWidth = (resultWidth * ItemWidth) + (SpaceWidth * (resultWidth + 1));
    resultHeight = (resultHeight * ItemHeight) + (SpaceHeight * (resultHeight + 1));

    // Content never shrinks below the panel, so a short list still fills the clipped area.
    if (resultWidth < Panel.width)
        resultWidth = (int)Panel.width;
    if (resultHeight < Panel.height)
        resultHeight = (int)Panel.height;

    BoxCollider myBoxCollider = ItemRoot.GetComponent<BoxCollider> ();
    // Shifts the collider centre right and down by half of any overflow past the panel size, so
    // the extra area extends from the top-left corner.
    myBoxCollider.center = new Vector3 ((resultWidth - Panel.width) / 2.0f, (Panel.height - resultHeight) / 2.0f);

    // Anchors ItemRoot at the panel's top-left corner; the recycling checks rely on this origin
    // when they compare item positions with the clip offset.
    ItemRoot.transform.localPosition = new Vector3 (-Panel.width / 2.0f, Panel.height / 2.0f, 0.0f);
    ItemRoot.width = resultWidth;
    ItemRoot.height = resultHeight;
    myBoxCollider.size = new Vector2 (resultWidth, resultHeight);

    if (isResetScrollPosition)
      {
        ScrollView.SetDragAmount (0.0f, 0.0f, false);
      }

    // Cells whose index has no data are hidden. Every other cell gets the callback before it is
    // shown, so the handler can fill it while still inactive.
    for (int x = 0; x < RuntimeItemCountHorizon; x++)
      {
        for (int y = 0; y < RuntimeItemCountVertical; y++)
          {
            if (itemInfoList [y, x].ItemListIndex < 0 || itemInfoList [y, x].ItemListIndex >= itemDataList.Count)
              {
                itemInfoList [y, x].ItemGameObject.SetActive (false);
              }
            else
              {
                OnChangeItemPosition (itemInfoList [y, x]);
                itemInfoList [y, x].ItemGameObject.SetActive (true);
              }
          }
      }
    // Puts every item back on the starting grid to match the indices just assigned, whether or not
    // the scroll position was reset.
    UpdateItemPosition ();
  }

  void OnChangeItemPosition (ItemInfo info)
  {
    if (OnChangeViewItem == null)
        return;
    OnChangeViewItem (info);
  }

  /// <summary>
  /// Runs every frame but acts only for vertical scrolling. The first pass recycles items that left
  /// through the top down to the bottom; the second recycles items that left through the bottom up
  /// to the top.
  /// </summary>
  void UpdateVerticalScroll()
  {
    if (ScrollDirection != ScrollDirectionType.Vertical)
        return;
    for (int x = 0; x < RuntimeItemCountHorizon; x++)
      {
        for (int y = 0; y < RuntimeItemCountVertical; y++)
          {
            ItemInfo info = itemInfoList [y, x];
            // Item y minus half its collider height is its bottom edge. Because ItemRoot sits at
            // the panel's top-left, a value of zero or more means that edge is at or above the top
            // of the visible area.
            float upperEndOffset = info.ItemGameObject.transform.localPosition.y - (info.ItemBoxCollider.size.y / 2.0f) - Panel.clipOffset.y;
            if (upperEndOffset >= 0)
              {

                int itemDataIndex = 0;
                switch (AlignmentType)
                  {
                      case AlignmentSequence.Horizon:
                        // With row filling, moving an item down by the whole runtime grid skips
                        // exactly H * (V + 1) entries.
                        itemDataIndex = itemInfoList [y, x].ItemListIndex + (RuntimeItemCountHorizon * RuntimeItemCountVertical);
                        break;
                      case AlignmentSequence.Vertical:
                        // Arithmetic example for 2 x 3 per page: index 2, which ends a column,
                        // becomes 2 + 12 - 2 = 12; index 0 becomes 0 + 7 = 7.
                        if (itemInfoList [y, x].ItemListIndex % ItemCountVertical == ItemCountVertical - 1)
                            itemDataIndex = itemInfoList [y, x].ItemListIndex + ((ItemCountHorizon * ItemCountVertical * 2) - (ItemCountVertical - 1));
                        else
                            itemDataIndex = itemInfoList [y, x].ItemListIndex + ((ItemCountHorizon * ItemCountVertical) + 1);
                        break;
                  }
                // No data that far: the item stays put and is tested again next frame.
                if (itemDataIndex >= itemDataList.Count)
                    continue;
                itemInfoList [y, x].ItemGameObject.SetActive (true);
                // Moves the item down by V + 1 cell pitches, the height of the runtime grid, so it
                // lands just below the lowest row.
                itemInfoList [y, x].ItemGameObject.transform.localPosition += new Vector3 (0.0f, -(ItemHeight + SpaceHeight) * (ItemCountVertical + 1), 0.0f);
                itemInfoList [y, x].SetIndexData (itemDataIndex, itemDataList [itemDataIndex]);
                OnChangeItemPosition (itemInfoList [y, x]);
              }
          }
      }
    for (int x = 0; x < RuntimeItemCountHorizon; x++)
      {
        for (int y = 0; y < RuntimeItemCountVertical; y++)
          {
            ItemInfo info = itemInfoList [y, x];
            // Item y plus half its height is its top edge; at or below minus the panel height
            // means it has left through the bottom.
            float lowEndOffset = info.ItemGameObject.transform.localPosition.y + (info.ItemBoxCollider.size.y / 2.0f) - Panel.clipOffset.y;
            if (lowEndOffset <= -Panel.height)
              {

                int itemDataIndex = 0;
                switch (AlignmentType)
                  {
                      case AlignmentSequence.Horizon:
                        itemDataIndex = itemInfoList [y, x].ItemListIndex - (RuntimeItemCountHorizon * RuntimeItemCountVertical);
                        break;
                      case AlignmentSequence.Vertical:
                        if (itemInfoList [y, x].ItemListIndex % ItemCountVertical == 0)
                            itemDataIndex = itemInfoList [y, x].ItemListIndex - ((ItemCountHorizon * ItemCountVertical * 2) - (ItemCountVertical - 1));
                        else
                            itemDataIndex = itemInfoList [y, x].ItemListIndex - ((ItemCountHorizon * ItemCountVertical) + 1);
                        break;
                  }
                ;
                if (itemDataIndex < 0)
                    continue;
                itemInfoList [y, x].ItemGameObject.SetActive (true);
                // Subtracting a vector with negative y moves the item up by the same V + 1
                // pitches.
                itemInfoList [y, x].ItemGameObject.transform.localPosition -= new Vector3 (0.0f, -(ItemHeight + SpaceHeight) * (ItemCountVertical + 1), 0.0f);
                itemInfoList [y, x].SetIndexData (itemDataIndex, itemDataList [itemDataIndex]);
                OnChangeItemPosition (itemInfoList [y, x]);
              }
          }
      }
  }

  /// <summary>
  /// Horizontal counterpart: the first pass recycles items that left through the left edge to the
  /// right end, the second pass does the reverse.
  /// </summary>
  void UpdateHorizonScroll()
  {
    if (ScrollDirection != ScrollDirectionType.Horizon)
        return;

    for (int x = 0; x < RuntimeItemCountHorizon; x++)
      {
        for (int y = 0; y < RuntimeItemCountVertical; y++)
          {
            ItemInfo info = itemInfoList [y, x];
            // Right edge of the item relative to the left edge of the visible area; zero or less
            // means it is fully out on the left.
            float rightEndOffset = info.ItemGameObject.transform.localPosition.x + (info.ItemBoxCollider.size.x / 2.0f) - Panel.clipOffset.x;
            if (rightEndOffset <= 0)
              {

                int itemDataIndex = 0;
                switch (AlignmentType)
                  {
                      case AlignmentSequence.Horizon:
                        // Traced for 3 x 2 per page with 4 runtime columns: index 0 becomes 7,
                        // which InitItemIndex would give column 4, row 0. Index 2 ends a page row
                        // and jumps to 2 + 12 - 2 = 12, the first cell of the third page.
                        if (itemInfoList [y, x].ItemListIndex % ItemCountHorizon == ItemCountHorizon - 1)
                            itemDataIndex = itemInfoList [y, x].ItemListIndex + ((ItemCountHorizon * ItemCountVertical * 2) - (ItemCountHorizon - 1));
                        else
                            itemDataIndex = itemInfoList [y, x].ItemListIndex + ((ItemCountHorizon * ItemCountVertical) + 1);
                        break;
                      case AlignmentSequence.Vertical:
                        // Column filling makes one shift by the whole runtime grid exactly (H + 1)
                        // * V entries.
                        itemDataIndex = itemInfoList [y, x].ItemListIndex + (RuntimeItemCountHorizon * RuntimeItemCountVertical);
                        break;
                  }
                ;
                if (itemDataIndex >= itemDataList.Count)
                    continue;
                itemInfoList [y, x].ItemGameObject.SetActive (true);
                itemInfoList [y, x].ItemGameObject.transform.localPosition += new Vector3 ((ItemWidth + SpaceWidth) * (ItemCountHorizon + 1), 0.0f, 0.0f);
                itemInfoList [y, x].SetIndexData (itemDataIndex, itemDataList [itemDataIndex]);
                OnChangeItemPosition (itemInfoList [y, x]);
              }
          }
      }
    for (int x = 0; x < RuntimeItemCountHorizon; x++)
      {
        for (int y = 0; y < RuntimeItemCountVertical; y++)
          {
            ItemInfo info = itemInfoList [y, x];
            // Left edge at or beyond the panel width means the item has left through the right
            // side.
            float leftEndOffset = info.ItemGameObject.transform.localPosition.x - (info.ItemBoxCollider.size.x / 2.0f) - Panel.clipOffset.x;
            if (leftEndOffset >= Panel.width)
              {

                int itemDataIndex = 0;
                switch (AlignmentType)
                  {
                      case AlignmentSequence.Horizon:
                        if (itemInfoList [y, x].ItemListIndex % ItemCountHorizon == 0)
                            itemDataIndex = itemInfoList [y, x].ItemListIndex - ((ItemCountHorizon * ItemCountVertical * 2) - (ItemCountHorizon - 1));
                        else
                            itemDataIndex = itemInfoList [y, x].ItemListIndex - ((ItemCountHorizon * ItemCountVertical) + 1);
                        break;
                      case AlignmentSequence.Vertical:
                        itemDataIndex = itemInfoList [y, x].ItemListIndex - (RuntimeItemCountHorizon * RuntimeItemCountVertical);
                        break;
                  }
                ;
                if (itemDataIndex < 0)
                    continue;
                itemInfoList [y, x].ItemGameObject.SetActive (true);
                itemInfoList [y, x].ItemGameObject.transform.localPosition -= new Vector3 ((ItemWidth + SpaceWidth) * (ItemCountHorizon + 1), 0.0f, 0.0f);
                itemInfoList [y, x].SetIndexData (itemDataIndex, itemDataList [itemDataIndex]);
                OnChangeItemPosition (itemInfoList [y, x]);
              }
          }
      }
  }

  /// <summary>
  /// Shows a 1-based page number, clamped because the half-page bias in CurrentPage can point one
  /// past the last page.
  /// </summary>
  void UpdateScrollValue()
  {
    if (PageLabel != null)
      {
        var current = CurrentPage + 1;
        if (current > PageCount)
            current = PageCount;
        PageLabel.text = current + "/" + PageCount;
      }
  }

  /// <summary>
  /// Relies on pageWidgetParent and pageWidget, which exist only after UpdatePageWidget has run in
  /// page mode.
  /// </summary>
  public void NextPage()
  {
    if (CurrentPage + 1 >= PageCount)
        return;

    pageWidgetParent.CenterOn (pageWidget [CurrentPage + 1].transform);
  }

  public void PrevPage()
  {
    if (CurrentPage - 1 < 0)
        return;

    pageWidgetParent.CenterOn (pageWidget [CurrentPage - 1].transform);
  }

  /// <summary>
  /// Copies the caller's list before calling Initialize, so PageCount and the page widgets already
  /// see the data, then lays out the content.
  /// </summary>
  public void Initialize (Action<ItemInfo> onChangeViewItem, System.Collections.IList itemList)
  {
    this.onChangeViewItem = onChangeViewItem;
    itemDataList.Clear ();
    for (int i = 0; i < itemList.Count; i++)
      {
        itemDataList.Add (itemList [i]);
      }
    Initialize ();
    UpdateScrollArea ();
  }

  public void Initialize ()
  {
    if (isInitialize)
        return;
    
    isInitialize = true;
    
    // Item size is read from the prefab's BoxCollider; without one the component disables itself,
    // which also stops LateUpdate.
    BoxCollider targetItemColider = ItemPrefab.GetComponent<BoxCollider> ();
    if (targetItemColider == null)
      {
        Debug.LogError (this.GetType ().ToString () + " : TargetItem is not have BoxCollider.");
        enabled = false;
        return;
      }

    switch (ScrollDirection)
      {
        case ScrollDirectionType.Vertical:
          ScrollView.movement = UIScrollView.Movement.Vertical;
          break;
        case ScrollDirectionType.Horizon:
          ScrollView.movement = UIScrollView.Movement.Horizontal;
          break;
      }

    itemWidth = (int)targetItemColider.size.x;
    itemHeight = (int)targetItemColider.size.y;

    switch (HorizonSpacingType)
      {
        case SpacingType.Auto:
          // Spreads the leftover panel width evenly over H + 1 gaps: panel 400, items 100, H = 3
          // gives (400 - 300) / 4 = 25.
          spaceWidth = ((int)Panel.width - (ItemWidth * ItemCountHorizon)) / (ItemCountHorizon + 1);
          break;
        case SpacingType.Custam:
          spaceWidth = HorizonSpacingValue;
          // Fits as many cells as the fixed gap allows, plus one when scrolling this way: panel
          // 400, item 100, gap 10 gives 390 / 110 = 3, then 4 when horizontal.
          ItemCountHorizon = ((int)Panel.width - SpaceWidth) / (ItemWidth + SpaceWidth) + (ScrollDirection == ScrollDirectionType.Horizon ? 1 : 0);
          break;

      }
    switch (VerticalSpacingType)
      {
        case SpacingType.Auto:
          spaceHeight = ((int)Panel.height - (ItemHeight * ItemCountVertical)) / (ItemCountVertical + 1);
          break;
        case SpacingType.Custam:
          spaceHeight = VerticalSpacingValue;
          ItemCountVertical = ((int)Panel.height - SpaceHeight) / (ItemHeight + SpaceHeight) + (ScrollDirection == ScrollDirectionType.Vertical ? 1 : 0);
          break;
      }
    // The extra row or column in the scroll direction is the spare that enters view while another
    // one leaves.
    runtimeItemCountHorizon = ItemCountHorizon + (ScrollDirection == ScrollDirectionType.Horizon ? 1 : 0);
    runtimeItemCountVertical = ItemCountVertical + (ScrollDirection == ScrollDirectionType.Vertical ? 1 : 0);
    itemInfoList = new ItemInfo[RuntimeItemCountVertical, RuntimeItemCountHorizon];
    for (int x = 0; x < RuntimeItemCountHorizon; x++)
      {
        for (int y = 0; y < RuntimeItemCountVertical; y++)
          {
            AddItem (x, y);
          }
      }

    // Page widgets need PageCount, so the data list should be filled before this runs.
    if (IsPageScroll)
        UpdatePageWidget ();

    InitItemIndex ();
    UpdateItemPosition ();
  }

  /// <summary>
  /// Rebuilds one panel-sized drag target per page under a UICenterOnChild, so dragging snaps to
  /// page centres. Destroy is deferred to the end of the frame, so the old parent still exists
  /// until then.
  /// </summary>
  public void UpdatePageWidget()
  {
    if (pageWidgetParent != null)
        Destroy (pageWidgetParent.gameObject);

    pageWidgetParent = new GameObject ("PageParent").AddComponent<UICenterOnChild> ();
    pageWidgetParent.transform.SetParent (ItemRoot.transform);
    pageWidgetParent.transform.localScale = Vector3.one;
    pageWidgetParent.transform.localPosition = Vector2.zero;

    pageWidget.Clear ();
    for (int i = 0; i < PageCount; i++)
      {
        UIWidget widget = new GameObject ("Page" + i).AddComponent<UIWidget> ();
        widget.gameObject.AddComponent<BoxCollider> ();
        widget.width = (int)Panel.width;
        widget.height = (int)Panel.height;

        widget.transform.SetParent (pageWidgetParent.transform);
        widget.transform.localScale = Vector3.one;
        switch (ScrollDirection)
          {
              case ScrollDirectionType.Horizon:
                // Page centres step by a panel width less one gap per page: panel 400, gap 25,
                // page 1 at 400 + 200 - 25 = 575.
                widget.transform.localPosition = new Vector3 (Panel.width * i + Panel.width / 2.0f - SpaceWidth * i, -Panel.height / 2.0f, 0.0f);
                break;
              case ScrollDirectionType.Vertical:
                widget.transform.localPosition = new Vector3 (Panel.width / 2.0f, -Panel.height * i - Panel.height / 2.0f + SpaceHeight * i, 0.0f);
                break;
          }
        BoxCollider colider = widget.gameObject.GetComponent<BoxCollider> ();
        colider.size = widget.localSize;

        // Each page gets its own collider, drag handler and ItemRoot's layer so the pages take
        // over dragging; ItemRoot's own drag handler is removed below.
        widget.gameObject.AddComponent<UIDragScrollView> ();
        widget.gameObject.layer = ItemRoot.gameObject.layer;
        pageWidget.Add (widget);
      }
    Destroy (ItemRoot.GetComponent<UIDragScrollView> ());
  }

  void Awake()
  {

  }

  /// <summary>
  /// Recycling runs before the label update so the label reads the position after this frame's
  /// scrolling; each scroll method returns at once for the other direction.
  /// </summary>
  void LateUpdate()
  {
    UpdateVerticalScroll ();
    UpdateHorizonScroll ();

    UpdateScrollValue ();

  }

  public enum ScrollType
  {
    Free,
    Page,
  }

  public enum ScrollDirectionType
  {
    Horizon,
    Vertical,
  }

  public enum AlignmentSequence
  {
    Horizon,
    Vertical,
  }

  public enum SpacingType
  {
    Auto,
    Custam,
  }

  /// <summary>
  /// One grid cell: its instance, its cached collider, and the data index and value it currently
  /// shows. The index can exceed the data count, in which case the data is null.
  /// </summary>
  public class ItemInfo
  {
    object itemData;

    int itemListIndex;

    GameObject itemGameObject = null;

    /// <summary>
    /// Its half size is what the recycling passes use to find the item's edges.
    /// </summary>
    BoxCollider itemBoxCollider;

    public ItemInfo (GameObject itemGameObject)
    {
      this.itemGameObject = itemGameObject;
      itemBoxCollider = itemGameObject.GetComponent<BoxCollider> ();
    }

    public void SetIndexData (int index, object data)
    {
      this.itemListIndex = index;
      this.itemData = data;
    }

    public object ItemData
    {
      get
      {
        return itemData;
      }
    }

    public int ItemListIndex
    {
      get
      {
        return itemListIndex;
      }

      set
      {
        itemListIndex = value;
      }
    }

    public GameObject ItemGameObject
    {
      get
      {
        return itemGameObject;
      }
    }

    public BoxCollider ItemBoxCollider
    {
      get
      {
        return itemBoxCollider;
      }
    }

  }

}
