/*
 * Pages the user's characters, sorted and filtered, across a horizontally scrolling panel built
 * from three page objects of nine buttons each. LoadPrefabsBeforehand builds these objects once
 * and sets initialized. Each later OnEnable then picks an event behavior from
 * CharManager.instance.PageMoveCategory, rebuilds chara_data_list in TakeCharaDataWithConditions,
 * and fills pages through ApplyCharaDataOnPage. Every frame, Update turns the panel's x position
 * into currentPageNum, refills the neighbouring page, and counts down a press timer that opens the
 * character view. Handlers such as OnCharaPress, SortContents and FilterContents read clicked_obj,
 * the last pressed button, and pass results to the chosen behavior.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharaListViewController : BaseViewController
{
	public GameObject scroll_panel_obj;
	public GameObject wrap_content;
	public UIScrollView scroll_panel_uiscrollview;
	public UIPanel scroll_panel_uipanel;
	public PlayMakerFSM fsm;
	public GameObject move_next_page_obj;
	public GameObject move_prev_page_obj;
	public GameObject list_ok_btn_obj;
	public GameObject cp_base_obj;
	public UILabel page_num_lbl;
	public UILabel cp_lbl;
	[SerializeField]
	private GameObject popupWarning;
	[SerializeField]
	private GameObject labelWarning;
	[SerializeField]
	private GameObject buttonWarning;
	private bool isFilter;
	public CharaSwitchingUI chara_switching_ui;
	public CharaSwitchingGvGUI chara_switching_gvg_ui;
	public GameObject chara_switching_ui_obj;
	public GameObject chara_switching_gvg_ui_obj;
	public StatusSortPopupUI status_sort_popup_ui;
	public StatusFilterPopupUI status_filter_popup_ui;
	public GameObject slide;
	private UserDataManager userDataManager;
	/// <summary>
	/// Three page objects placed one page width apart; LoadPrefabsBeforehand instantiates them and
	/// parents them under wrap_content.
	/// </summary>
	private GameObject[] chara_page_objs = new GameObject[3];
	/// <summary>
	/// Twenty-seven buttons, nine per page grid. List slot i uses button i % 27, so slot 27 on page
	/// 4 reuses button 0 of page 1.
	/// </summary>
	private GameObject[] chara_content_objs = new GameObject[27];
	/// <summary>
	/// Clear button parented to the first page's grid. When no_unset is false it is shown on page
	/// 1, in the first slot.
	/// </summary>
	private GameObject chara_unset_obj;
	/// <summary>
	/// Button 0 of the first page, shown or hidden opposite to chara_unset_obj by
	/// SwitchCharaUnsetObjActivity.
	/// </summary>
	private GameObject switching_content_obj;
	/// <summary>
	/// UserChars keys in display order; rebuilt by TakeCharaDataWithConditions and indexed by slot
	/// in ApplyCharaDataOnPage.
	/// </summary>
	private List<int> chara_data_list = new List<int>();
	/// <summary>
	/// Null until the first initialized OnEnable calls CheckPageMoveCategory; unknown categories
	/// leave the previous behavior in place.
	/// </summary>
	private BaseCharaListEventBehavior event_behavior;
	private float chara_page_width;
	/// <summary>
	/// Distance the panel must move past the current page's centre before CheckCurrentPage changes
	/// the page number.
	/// </summary>
	private float checkMargin;
	[HideInInspector]
	public bool disable_scroll_reset;
	[HideInInspector]
	public bool no_unset = true;
	[HideInInspector]
	public bool initialized;
	[HideInInspector]
	public TUserChar set_scroll_chara;
	/// <summary>
	/// Character ids that CheckCharaSelect reports as not selectable.
	/// </summary>
	public List<int> m_downIcon = new List<int>();
	/// <summary>
	/// Seconds left in a long press. OnCharaPress sets it to 0.5, OnCharaPressUp zeroes it, and
	/// reaching zero in Update opens the character view.
	/// </summary>
	public float btn_pushing_time;
	/// <summary>
	/// Set when a press lands on a button without a character. The next OnCharaContent then only
	/// clears it and sends SelectedChara.
	/// </summary>
	public bool m_iconMove;
	private bool m_isDragFinished;
	/// <summary>
	/// Page saved by GoCharaView and restored once by OnEnable; 1 means there is nothing to
	/// restore.
	/// </summary>
	private int m_memCurrentPage = 1;
	private bool m_bIsDebug;
	private CustomWrapContent wrapContent;
	public int currentPageNum
	{
		get;
		set;
	}
	public int maxPageNum
	{
		get;
		set;
	}
	/// <summary>
	/// Must be one of the keys handled in TakeCharaDataWithConditions, which throws on anything
	/// else.
	/// </summary>
	public string sort_category = "Rank";
	/// <summary>
	/// Only the exact string "high" sorts descending; any other value, including this default,
	/// sorts ascending.
	/// </summary>
	public string sort_order = "Low";
	public string filter_color = "All";
	/// <summary>
	/// Holds at most one value per FilterType; an All entry means no filter is active.
	/// </summary>
	public Dictionary<BaseCharaListEventBehavior.FilterType, string> filterList = new Dictionary<BaseCharaListEventBehavior.FilterType, string>
	{
		{
			BaseCharaListEventBehavior.FilterType.All,
			"All"
		}
	};
	public float deltaX;
	public override void Awake()
	{
		base.Awake();
		// Cached so debug log calls are made only in development builds.
		m_bIsDebug = Debug.isDebugBuild;
		this.userDataManager = BaseSingleton<UserDataManager>.Instance;
	}
	private void Start()
	{
		// The grid cell width doubles as the page width used for every page position and scroll
		// target.
		this.chara_page_width = this.scroll_panel_obj.GetComponent<UIGrid>().cellWidth;
		// For example, a page width of 1000 gives a margin of 875.
		this.checkMargin = this.chara_page_width * 0.875f;
		this.currentPageNum = 1;
		this.SetAnimFinishedRedraw();
	}
	protected override void OnEnable()
	{
		SoundManager.ReleaseAllVoice();
		this.SetTitleLocal();
		// Entering from these categories clears isFilter, so an empty list warning shows its
		// button until a non-empty list is built.
		if (CharManager.instance.PageMoveCategory == "CharaView" || CharManager.instance.PageMoveCategory == "BuildUp" || CharManager.instance.PageMoveCategory == "Potential")
		{
			this.isFilter = false;
		}
		List<object> pageArgs = MyPageSceneManager.GetCurrentScene().pageArgs;
		// A first page argument of "UsePotentialItem" forces the Potential category, which selects
		// that behavior and keeps only characters with potential.
		if (pageArgs.Count > 0 && pageArgs[0] != null && pageArgs[0].ToString() == "UsePotentialItem")
		{
			CharManager.instance.PageMoveCategory = "Potential";
		}
		if (this.chara_switching_ui_obj != null)
		{
			this.chara_switching_ui_obj.SetActive(false);
		}
		// Restores the page saved by GoCharaView once, then resets the saved value to 1.
		if (this.m_memCurrentPage != 1)
		{
			this.currentPageNum = this.m_memCurrentPage;
			this.m_memCurrentPage = 1;
		}
		// Return path that keeps the scroll position: rebuild the list and refill the pages around
		// the current page without resetting the scroll or choosing a new behavior.
		if (this.disable_scroll_reset)
		{
			this.disable_scroll_reset = false;
			this.TakeCharaDataWithConditions();
			base.StartCoroutine(this.ApplyCharaDataGradually(this.currentPageNum));
			this.cp_lbl.text = this.userDataManager.User.CP.ToString();
			return;
		}
		if (this.initialized)
		{
			this.no_unset = true;
			// The behavior is chosen first so that its TakingCharaData hook sees the rebuilt list.
			// The list must exist before ResetScrollPanel and the arrow state read maxPageNum.
			this.CheckPageMoveCategory();
			this.TakeCharaDataWithConditions();
			this.InitSortAndFilter();
			this.ResetScrollPanel();
			this.AdjustScrollViewOnMaxPage();
			this.event_behavior.PageEnabled();
			this.InitWrapContent();
		}
		else
		{
			// Before initialization, no behavior is chosen and no list is rebuilt; only the pages
			// around currentPageNum are refilled.
			base.StartCoroutine(this.ApplyCharaDataGradually(this.currentPageNum));
		}
		this.cp_lbl.text = this.userDataManager.User.CP.ToString();
		this.m_iconMove = false;
	}
	private void OnDisable()
	{
		if (this.event_behavior != null)
		{
			this.event_behavior.PageDisabled();
		}
	}
	public override void SetPageMoveArgs(object[] args)
	{
		base.SetPageMoveArgs(args);
	}
	/// <summary>
	/// With a single page, dragging and both arrows are disabled. Otherwise the scroll view is
	/// enabled and the arrows follow the current page.
	/// </summary>
	private void AdjustScrollViewOnMaxPage()
	{
		if (this.maxPageNum == 1)
		{
			this.scroll_panel_uiscrollview.enabled = false;
			this.move_next_page_obj.SetActive(false);
			this.move_prev_page_obj.SetActive(false);
		}
		else
		{
			if (!this.scroll_panel_uiscrollview.enabled)
			{
				this.scroll_panel_uiscrollview.enabled = true;
			}
			this.CheckMovePageBtnsState();
			if (this.maxPageNum == 2)
			{
				// Places the third page object at chara_page_width * 2, just past the two pages in
				// use.
				this.chara_page_objs[2].transform.localPosition = new Vector3(this.chara_page_width * (float)this.maxPageNum, 0f, 0f);
			}
		}
	}
	/// <summary>
	/// Chooses the behavior that handles clicks and list hooks for the current category. For
	/// Compose, page_move_args[2] selects base or material, and any other value keeps the previous
	/// behavior.
	/// </summary>
	private void CheckPageMoveCategory()
	{
		switch (CharManager.instance.PageMoveCategory)
		{
		case "BuildUp":
			this.event_behavior = new BuildUpCharaListEventBehavior(this);
			break;
		case "CharaList":
			this.event_behavior = new ViewCharaListEventBehavior(this);
			break;
		case "Compose":
			string composeTarget = this.page_move_args[2] as string;
			if (composeTarget.Equals("base"))
			{
				this.event_behavior = new ComposeBaseCharaListEventBehavior(this);
			}
			else if (composeTarget.Equals("material"))
			{
				this.event_behavior = new ComposeMaterialCharaListEventBehavior(this);
			}
			break;
		case "Formation":
			this.event_behavior = new PartyQuestCharaListEventBehavior(this);
			break;
		case "PartyGvG":
			this.event_behavior = new PartyGvgCharaListEventBehavior(this);
			break;
		case "UseItem":
			this.event_behavior = new UseItemCharaListEventBehavior(this);
			break;
		case "Potential":
			this.event_behavior = new PotentialCharaListEventBehavior(this);
			break;
		}
	}
	/// <summary>
	/// Returns to page 1. The panel x and clip offset are zeroed and the three page objects are
	/// laid out at 0, width and 2 × width.
	/// </summary>
	private void ResetScrollPanel()
	{
		Vector3 localPosition = this.scroll_panel_obj.transform.localPosition;
		this.scroll_panel_obj.transform.localPosition = new Vector3(0f, localPosition.y, localPosition.z);
		this.scroll_panel_uipanel.clipOffset = new Vector2(0f, 0f);
		for (int i = 0; i < this.chara_page_objs.Length; i++)
		{
			Vector3 pagePosition = this.chara_page_objs[i].transform.localPosition;
			this.chara_page_objs[i].transform.localPosition = new Vector3((float)i * this.chara_page_width, pagePosition.y, pagePosition.z);
		}
		this.currentPageNum = 1;
		this.SetCurrentPageNumOnLabel();
		// Page 2 is passed so the coroutine fills pages 1 through 3.
		base.StartCoroutine(this.ApplyCharaDataGradually(this.currentPageNum + 1));
		this.SwitchCharaUnsetObjActivity(this.currentPageNum);
		this.CheckMovePageBtnsState();
	}
	/// <summary>
	/// Fills pages page - 1 to page + 1, skipping any outside 1..maxPageNum, and waits a frame
	/// after each page to spread the work.
	/// </summary>
	private IEnumerator ApplyCharaDataGradually(int page)
	{
		int start_n = page - 1;
		int end_n = page + 1;
		foreach (Transform item in this.wrap_content.transform)
		{
			// Every button is activated first; ApplyCharaDataOnPage then hides the slots past the
			// end of the list.
			item.gameObject.SetActive(true);
		}
		for (int i = start_n; i <= end_n; i++)
		{
			if (i > 0 && i <= this.maxPageNum)
			{
				this.ApplyCharaDataOnPage(i);
				yield return new WaitForEndOfFrame();
			}
		}
		yield break;
	}
	/// <summary>
	/// One-time build of all page and button objects while every panel is transparent. The object
	/// is left inactive, end_action is called, and only then is initialized set.
	/// </summary>
	public IEnumerator LoadPrefabsBeforehand(Action end_action)
	{
		base.gameObject.SetActive(true);
		base.gameObject.GetComponentsInChildren<UIPanel>().Each(delegate(UIPanel panel, int i)
		{
			panel.alpha = 0f;
		});
		yield return new WaitForEndOfFrame();
		foreach (Transform item in this.wrap_content.transform)
		{
			// Removes anything already under wrap_content so the rebuild starts empty.
			UnityEngine.Object.Destroy(item.gameObject);
		}
		GameObject pagePrefab = Resources.Load<GameObject>("Prefabs/Crew/Prepare/Chara_page00");
		GameObject buttonPrefab = Resources.Load<GameObject>("Prefabs/Crew/Prepare/Button_CharaList00");
		GameObject clearButtonPrefab = Resources.Load<GameObject>("Prefabs/Crew/Prepare/Button_CharaClear");
		for (int i = 0; i < this.chara_page_objs.Length; i++)
		{
			this.chara_page_objs[i] = UnityEngine.Object.Instantiate<GameObject>(pagePrefab);
			// Suffixes the index so the three clones have distinct names.
			this.chara_page_objs[i].name += i.ToString();
			this.ResetTransform(this.chara_page_objs[i], this.wrap_content);
		}
		yield return new WaitForEndOfFrame();
		this.chara_unset_obj = UnityEngine.Object.Instantiate<GameObject>(clearButtonPrefab);
		GameObject parent = this.chara_page_objs[0].transform.FindChild("Grid").gameObject;
		this.ResetTransform(this.chara_unset_obj, parent);
		NGuiEventsToPlaymakerFsmEvents nGuiEventsToPlaymakerFsmEvents = this.chara_unset_obj.GetComponent<NGuiEventsToPlaymakerFsmEvents>();
		// Routes the clear button's NGUI events to this view's FSM.
		nGuiEventsToPlaymakerFsmEvents.targetFSM = this.fsm;
		for (int i = 0; i < this.chara_content_objs.Length; i++)
		{
			this.chara_content_objs[i] = UnityEngine.Object.Instantiate<GameObject>(buttonPrefab);
			this.chara_content_objs[i].name += i.ToString();
			// i / 9 is already integer division, so buttons 0–8 go to page 0, 9–17 to page 1 and
			// 18–26 to page 2.
			int pageIndex = Mathf.FloorToInt((float)(i / 9));
			parent = this.chara_page_objs[pageIndex].transform.FindChild("Grid").gameObject;
			this.ResetTransform(this.chara_content_objs[i], parent);
			nGuiEventsToPlaymakerFsmEvents = this.chara_content_objs[i].GetComponent<NGuiEventsToPlaymakerFsmEvents>();
			nGuiEventsToPlaymakerFsmEvents.targetFSM = this.fsm;
			nGuiEventsToPlaymakerFsmEvents.enabled = true;
			UIButton button = this.chara_content_objs[i].GetComponent<UIButton>();
			// Each button also calls StoreClickedObject on click.
			button.onClick.Add(new EventDelegate(this, "StoreClickedObject"));
			if (i == 0)
			{
				this.switching_content_obj = this.chara_content_objs[i];
				// Button 0 starts hidden; SwitchCharaUnsetObjActivity later decides whether it or
				// the clear button shows.
				this.switching_content_obj.SetActive(false);
			}
			if ((i + 1) % 9 == 0)
			{
				// Yields after every ninth button, so each page's buttons are created in their own
				// frame.
				yield return new WaitForEndOfFrame();
			}
		}
		base.GetComponentsInChildren<UIGrid>().Each(delegate(UIGrid grid, int i)
		{
			grid.enabled = true;
			grid.Reposition();
		});
		// The near-zero alpha keeps the scroll panel nearly invisible for one more frame after the
		// grids reposition.
		this.scroll_panel_obj.GetComponent<UIPanel>().alpha = 0.01f;
		yield return new WaitForEndOfFrame();
		base.gameObject.GetComponentsInChildren<UIPanel>().Each(delegate(UIPanel panel, int i)
		{
			panel.alpha = 1f;
		});
		base.gameObject.SetActive(false);
		yield return new WaitForEndOfFrame();
		end_action();
		this.initialized = true;
		yield break;
	}
	/// <summary>
	/// Adds CustomWrapContent only once; later page counts reach it through SetCharaListWidth.
	/// </summary>
	private void InitWrapContent()
	{
		if (this.wrapContent == null)
		{
			this.wrapContent = this.wrap_content.AddComponent<CustomWrapContent>();
			this.wrapContent.Init((int)this.chara_page_width, this.maxPageNum, true);
		}
	}
	private void InitSortAndFilter()
	{
		this.status_sort_popup_ui.SetSortParam(this.sort_category, this.sort_order);
		this.status_filter_popup_ui.SetSortParam(this.filter_color);
	}
	/// <summary>
	/// Fills the nine slots of one page, (page_num - 1) * 9 through page_num * 9 - 1. For page 2
	/// these are 9–17.
	/// </summary>
	private void ApplyCharaDataOnPage(int page_num)
	{
		int firstSlot = (page_num - 1) * 9;
		int lastSlot = page_num * 9 - 1;
		Dictionary<int, TUserChar> userChars = this.userDataManager.UserChars;
		string pageMoveCategory = CharManager.instance.PageMoveCategory;
		if (CharManager.instance.PageMoveCategory == null)
		{
			Debug.Log("CharManager.instance.PageMoveCategory is null!!!!");
		}
		// Flags handed to SetCharaInfo: material compose mode, and build-up mode combined with the
		// character being at max level.
		bool isMaterial = pageMoveCategory.Equals("Compose") && (this.page_move_args[2] as string).Equals("material");
		bool isBuildup = pageMoveCategory.Equals("BuildUp");
		for (int i = firstSlot; i <= lastSlot; i++)
		{
			// With the clear button present, every slot shows the previous list entry. Page 1 slot
			// 1 then shows entry 0.
			int listIndex = this.no_unset ? i : (i - 1);
			// Slot 0 is filled only when no_unset is true; otherwise the clear button occupies it.
			if ((i != 0 || this.no_unset) && listIndex < this.chara_data_list.Count)
			{
				if (listIndex < 0)
				{
					break;
				}
				TUserChar userChar = userChars[this.chara_data_list[listIndex]];
				GameObject contentObj = this.chara_content_objs[i % this.chara_content_objs.Length];
				if (!contentObj.activeSelf)
				{
					contentObj.SetActive(true);
				}
				CharaContentUI contentUI = contentObj.GetComponent<CharaContentUI>();
				contentUI.SetCharaInfo(userChar, isMaterial, this.CheckCharaSelect(userChar), isBuildup && userChar.IsMaxAllLv);
				contentUI.ChangeContentOnSorting(this.sort_category);
				contentUI.LoadCharaImage();
				contentUI.m_parentClass = this;
				// Lets the category behavior adjust each filled button after the common setup.
				this.event_behavior.CharaInfoApplying(contentUI);
			}
			else if (listIndex >= this.chara_data_list.Count)
			{
				GameObject contentObj = this.chara_content_objs[i % this.chara_content_objs.Length];
				if (contentObj.activeSelf)
				{
					contentObj.SetActive(false);
					contentObj.GetComponent<CharaContentUI>().HideContent();
				}
			}
		}
	}
	private void Update()
	{
		this.CheckCurrentPage();
		this.CheckPressHolding();
	}
	/// <summary>
	/// Page p is centred when the panel x equals -(p - 1) × width. For width 1000 on page 1, x
	/// below -875 moves to page 2, and on page 2, x above -125 moves back to page 1.
	/// </summary>
	private void CheckCurrentPage()
	{
		float x = this.scroll_panel_obj.transform.localPosition.x;
		float pageOffsetX = this.chara_page_width * (float)(this.currentPageNum - 1) * -1f;
		if (x < pageOffsetX - this.checkMargin && this.currentPageNum < this.maxPageNum)
		{
			this.currentPageNum++;
			this.SetCurrentPageNumOnLabel();
			// Only the pages between the edges need the next page refilled ahead, because the
			// first three are filled by ResetScrollPanel.
			if (this.currentPageNum > 2 && this.currentPageNum < this.maxPageNum)
			{
				base.StartCoroutine(this.MovePageObj("right"));
			}
			this.CheckMovePageBtnsState();
		}
		else if (x > pageOffsetX + this.checkMargin && this.currentPageNum > 1)
		{
			this.currentPageNum--;
			this.SetCurrentPageNumOnLabel();
			// The mirror case refills the page before the new current page.
			if (this.currentPageNum > 1 && this.currentPageNum < this.maxPageNum - 1)
			{
				base.StartCoroutine(this.MovePageObj("left"));
			}
			this.CheckMovePageBtnsState();
		}
	}
	/// <summary>
	/// Long-press countdown driven by Time.deltaTime. Releasing before 0.5 seconds zeroes the timer
	/// in OnCharaPressUp and cancels it.
	/// </summary>
	private void CheckPressHolding()
	{
		if (this.btn_pushing_time > 0f)
		{
			this.btn_pushing_time -= Time.deltaTime;
			if (this.btn_pushing_time <= 0f)
			{
				SoundManager.PlaySelectSound();
				this.btn_pushing_time = 0f;
				this.GoCharaView();
				this.m_iconMove = false;
			}
		}
	}
	/// <summary>
	/// Saves the current page for the next OnEnable, starts the close transition, and after 0.5
	/// seconds lets the behavior act before switching to CharaView with the character and category.
	/// </summary>
	private void GoCharaView()
	{
		if (this.clicked_obj == null)
		{
			return;
		}
		this.m_memCurrentPage = this.currentPageNum;
		TUserChar userChara = this.clicked_obj.GetComponent<CharaContentUI>().CharaInfo;
		if (userChara != null)
		{
			this.fsm.SendEvent("TransitionClose");
			CoroutineExtensions.WaitThenCallbackRoutine(this, 0.5f, delegate
			{
				this.event_behavior.TakingCharaList();
				CharManager.instance.ChangeScenes("CharaView", new object[]
				{
					userChara,
					CharManager.instance.PageMoveCategory
				});
			});
		}
	}
	/// <summary>
	/// Decides whether a character's button is selectable in the current mode. List.Find returns
	/// the match or 0, so any nonzero id in m_downIcon makes the character unselectable.
	/// </summary>
	private bool CheckCharaSelect(TUserChar crew)
	{
		if (this.m_downIcon.Find((int x) => x == crew.CharId) != 0)
		{
			return false;
		}
		if (CharManager.instance.PageMoveCategory.Equals("Compose"))
		{
			if ((this.page_move_args[2] as string).Equals("base"))
			{
				// A compose base is selectable unless Plus is 99.
				return crew.Plus != 99;
			}
			if ((this.page_move_args[2] as string).Equals("material"))
			{
				// A compose material must be unused, outside the GvG members and not the leader.
				return !crew.Used && !CharManager.instance.IsGvGMember(crew) && !this.userDataManager.User.CheckLeaderChar(crew.CharId);
			}
		}
		else if (CharManager.instance.PageMoveCategory.Equals("PartyGvG") && GuildBattlePartyUI.Instance.SelectedPartyInfo.IsCostOver(crew, (int)this.PageMoveArgs[3]))
		{
			return false;
		}
		return true;
	}
	private void SetCurrentPageNumOnLabel()
	{
		// Produces text such as "Page 2/5".
		this.page_num_lbl.text = string.Concat(new object[]
		{
			"Page ",
			this.currentPageNum,
			"/",
			this.maxPageNum
		});
	}
	/// <summary>
	/// Chooses between the clear button and button 0 for the first slot, and shows the empty-list
	/// warning only when no_unset is true.
	/// </summary>
	private void SwitchCharaUnsetObjActivity(int target_page)
	{
		if (this.no_unset)
		{
			this.chara_unset_obj.SetActive(false);
			this.switching_content_obj.SetActive(true);
		}
		else
		{
			// Without no_unset, the clear button shows on page 1. Button 0 shows on later pages,
			// where it may carry slot 27 and beyond.
			this.chara_unset_obj.SetActive(target_page == 1);
			this.switching_content_obj.SetActive(target_page > 1);
		}
		if (this.chara_data_list.Count == 0)
		{
			this.switching_content_obj.SetActive(false);
			if (this.no_unset)
			{
				this.SetPopupWarning(this.isFilter);
				this.popupWarning.SetActive(true);
			}
			else
			{
				this.popupWarning.SetActive(false);
			}
		}
		else
		{
			this.popupWarning.SetActive(false);
		}
	}
	/// <summary>
	/// With a filter result, the label is centred and the button hidden; otherwise the label sits
	/// 50 units higher above the button.
	/// </summary>
	private void SetPopupWarning(bool isFilter)
	{
		Vector3 localPosition = new Vector3(0f, 50f, 0f);
		if (isFilter)
		{
			this.labelWarning.transform.localPosition = Vector3.zero;
			this.buttonWarning.SetActive(false);
		}
		else
		{
			this.labelWarning.transform.localPosition = localPosition;
			this.buttonWarning.SetActive(true);
		}
	}
	/// <summary>
	/// Waits one frame, then refills the page beyond the new current page in the given direction.
	/// </summary>
	private IEnumerator MovePageObj(string move_vector)
	{
		yield return null;
		string direction = move_vector;
		if (direction != null)
		{
			if (!(direction == "right"))
			{
				if (direction == "left")
				{
					this.ApplyCharaDataOnPage(this.currentPageNum - 1);
				}
			}
			else
			{
				this.ApplyCharaDataOnPage(this.currentPageNum + 1);
			}
		}
		yield break;
	}
	private void CheckMovePageBtnsState()
	{
		if (this.maxPageNum == 1)
		{
			this.move_next_page_obj.SetActive(false);
			this.move_prev_page_obj.SetActive(false);
		}
		else if (this.currentPageNum == 1)
		{
			this.move_next_page_obj.SetActive(true);
			this.move_prev_page_obj.SetActive(false);
		}
		else if (this.currentPageNum == this.maxPageNum)
		{
			this.move_next_page_obj.SetActive(false);
			this.move_prev_page_obj.SetActive(true);
		}
		else
		{
			this.move_next_page_obj.SetActive(true);
			this.move_prev_page_obj.SetActive(true);
		}
		// Re-evaluated here so the clear button and warning follow every page change.
		this.SwitchCharaUnsetObjActivity(this.currentPageNum);
	}
	/// <summary>
	/// The clicked button's name encodes the sort as underscore-separated parts. For example,
	/// "Sort_ATK_high" gives category ATK and order high. The list is rebuilt and the view returns
	/// to page 1.
	/// </summary>
	private void SortContents()
	{
		string[] nameParts = this.clicked_obj.name.Split(new char[]
		{
			'_'
		});
		this.sort_category = nameParts[1];
		this.sort_order = nameParts[2];
		this.TakeCharaDataWithConditions();
		this.ResetScrollPanel();
		this.status_sort_popup_ui.SetSortParam(this.sort_category, this.sort_order);
		if (this.wrapContent != null)
		{
			this.wrapContent.SetCharaListWidth(this.maxPageNum);
		}
	}
	/// <summary>
	/// The second underscore-separated part of the button name is the filter value, which is mapped
	/// to its FilterType.
	/// </summary>
	private void FilterContents()
	{
		string[] nameParts = this.clicked_obj.name.Split(new char[]
		{
			'_'
		});
		string filterValue = nameParts[1];
		BaseCharaListEventBehavior.FilterType filterType;
		switch (filterValue)
		{
		case "Red":
		case "Green":
		case "Blue":
			filterType = BaseCharaListEventBehavior.FilterType.Color;
			break;
		case "Rarity1":
		case "Rarity2":
		case "Rarity3":
		case "Rarity4":
		case "Rarity5":
		case "Rarity6":
			filterType = BaseCharaListEventBehavior.FilterType.Rarity;
			break;
		case "Awakening":
			filterType = BaseCharaListEventBehavior.FilterType.Awakening;
			break;
		case "Favorite":
			filterType = BaseCharaListEventBehavior.FilterType.Favorite;
			break;
		default:
			filterType = BaseCharaListEventBehavior.FilterType.All;
			break;
		}
		// Toggles within a type. Choosing the same value again removes it; choosing another value
		// of the same type replaces it, so Red then Blue leaves only Blue.
		if (this.filterList.ContainsKey(filterType))
		{
			if (this.filterList[filterType] == filterValue)
			{
				this.filterList.Remove(filterType);
			}
			else
			{
				this.filterList.Remove(filterType);
				this.filterList.Add(filterType, filterValue);
			}
		}
		else
		{
			this.filterList.Add(filterType, filterValue);
		}
		// An empty dictionary falls back to All, choosing All clears every other filter, and any
		// real filter removes the All entry.
		if (this.filterList.Count == 0)
		{
			this.filterList.Add(BaseCharaListEventBehavior.FilterType.All, "All");
		}
		else if (filterValue == "All")
		{
			this.filterList.Clear();
			this.filterList.Add(BaseCharaListEventBehavior.FilterType.All, "All");
		}
		else if (this.filterList.ContainsKey(BaseCharaListEventBehavior.FilterType.All))
		{
			this.filterList.Remove(BaseCharaListEventBehavior.FilterType.All);
		}
		// Joins the values with trailing commas, such as "Red,Rarity5,", in dictionary enumeration
		// order for the filter popup.
		this.filter_color = string.Empty;
		foreach (KeyValuePair<BaseCharaListEventBehavior.FilterType, string> current in this.filterList)
		{
			this.filter_color += current.Value + ",";
		}
		this.TakeCharaDataWithConditions();
		this.ResetScrollPanel();
		this.status_filter_popup_ui.SetSortParam(this.filter_color);
		if (this.wrapContent != null)
		{
			this.wrapContent.SetCharaListWidth(this.maxPageNum);
		}
	}
	/// <summary>
	/// Builds chara_data_list in three steps: filter UserChars, sort them, then let the behavior
	/// edit the list. From the list length it derives maxPageNum.
	/// </summary>
	private void TakeCharaDataWithConditions()
	{
		Func<KeyValuePair<int, TUserChar>, object> orderByFunc = null;
		switch (this.sort_category)
		{
		case "ATK":
			// The comparers cast these values with (int), which unboxes the object, so each
			// selected stat must be a boxed int.
			orderByFunc = ((KeyValuePair<int, TUserChar> pair) => pair.Value.Attack);
			break;
		case "COST":
			orderByFunc = ((KeyValuePair<int, TUserChar> pair) => pair.Value.Cost);
			break;
		case "HP":
			orderByFunc = ((KeyValuePair<int, TUserChar> pair) => pair.Value.Hp);
			break;
		case "Lv":
			orderByFunc = ((KeyValuePair<int, TUserChar> pair) => pair.Value.Lv);
			break;
		case "Rank":
			// "Rank" sorts by Rarity, while "LimitBreak" below sorts by the Rank field.
			orderByFunc = ((KeyValuePair<int, TUserChar> pair) => pair.Value.Rarity);
			break;
		case "Plus":
			orderByFunc = ((KeyValuePair<int, TUserChar> pair) => pair.Value.Plus);
			break;
		case "LimitBreak":
			orderByFunc = ((KeyValuePair<int, TUserChar> pair) => pair.Value.Rank);
			break;
		case "Potential":
			orderByFunc = ((KeyValuePair<int, TUserChar> pair) => pair.Value.PotentialLv);
			break;
		default:
			throw new UnityException("unknown sort category. clicked button is something wrong.");
		}
		Dictionary<int, TUserChar> filteredChars = new Dictionary<int, TUserChar>();
		filteredChars.Clear();
		foreach (KeyValuePair<int, TUserChar> current in BaseSingleton<UserDataManager>.Instance.UserChars)
		{
			if (CharManager.instance.PageMoveCategory == "Potential" && !current.Value.HasCharPotential)
			{
				continue;
			}
			if (this.filterList == null)
			{
				this.filterList = new Dictionary<BaseCharaListEventBehavior.FilterType, string>
				{
					{
						BaseCharaListEventBehavior.FilterType.All,
						"All"
					}
				};
			}
			// Element 1, 2 and 3 stand for Red, Green and Blue. Only one colour can be stored, so
			// at most one of these checks rejects a character.
			if (this.filterList.ContainsKey(BaseCharaListEventBehavior.FilterType.Color))
			{
				if (this.filterList.ContainsValue("Red") && current.Value.Element != 1)
				{
					continue;
				}
				if (this.filterList.ContainsValue("Green") && current.Value.Element != 2)
				{
					continue;
				}
				if (this.filterList.ContainsValue("Blue") && current.Value.Element != 3)
				{
					continue;
				}
			}
			if (this.filterList.ContainsKey(BaseCharaListEventBehavior.FilterType.Rarity))
			{
				if (this.filterList.ContainsValue("Rarity1") && current.Value.Rarity != 1)
				{
					continue;
				}
				if (this.filterList.ContainsValue("Rarity2") && current.Value.Rarity != 2)
				{
					continue;
				}
				if (this.filterList.ContainsValue("Rarity3") && current.Value.Rarity != 3)
				{
					continue;
				}
				if (this.filterList.ContainsValue("Rarity4") && current.Value.Rarity != 4)
				{
					continue;
				}
				if (this.filterList.ContainsValue("Rarity5") && current.Value.Rarity != 5)
				{
					continue;
				}
				if (this.filterList.ContainsValue("Rarity6") && current.Value.Rarity != 6)
				{
					continue;
				}
			}
			if (this.filterList.ContainsKey(BaseCharaListEventBehavior.FilterType.Awakening) && this.filterList.ContainsValue("Awakening") && !current.Value.HasGvgAwakeningSkill)
			{
				continue;
			}
			if (this.filterList.ContainsKey(BaseCharaListEventBehavior.FilterType.Favorite) && this.filterList.ContainsValue("Favorite") && current.Value.Favorite != 1)
			{
				continue;
			}
			filteredChars.Add(current.Key, current.Value);
		}
		if (this.sort_order.Equals("high"))
		{
			// Descending by the sort key. Ties go to higher Rarity and then higher CharId in both
			// orders.
			this.chara_data_list = (from p in filteredChars.OrderByComparison((KeyValuePair<int, TUserChar> p1, KeyValuePair<int, TUserChar> p2) =>
			{
				int comparison = ((int)orderByFunc(p2)).CompareTo((int)orderByFunc(p1));
				if (comparison != 0)
				{
					return comparison;
				}
				comparison = p2.Value.Rarity.CompareTo(p1.Value.Rarity);
				if (comparison != 0)
				{
					return comparison;
				}
				return p2.Value.CharId.CompareTo(p1.Value.CharId);
			})
			select p.Key).ToList<int>();
		}
		else
		{
			// Ascending by the sort key, with the same descending tie breaks.
			this.chara_data_list = (from p in filteredChars.OrderByComparison((KeyValuePair<int, TUserChar> p1, KeyValuePair<int, TUserChar> p2) =>
			{
				int comparison = ((int)orderByFunc(p1)).CompareTo((int)orderByFunc(p2));
				if (comparison != 0)
				{
					return comparison;
				}
				comparison = p2.Value.Rarity.CompareTo(p1.Value.Rarity);
				if (comparison != 0)
				{
					return comparison;
				}
				return p2.Value.CharId.CompareTo(p1.Value.CharId);
			})
			select p.Key).ToList<int>();
		}
		if (this.event_behavior != null)
		{
			// The behavior may change the list before pages are counted.
			this.event_behavior.TakingCharaData(ref this.chara_data_list);
		}
		// Integer division truncates, so 0 characters give 1 page, 9 give 1 page and 10 give 2.
		this.maxPageNum = Mathf.FloorToInt((float)((this.chara_data_list.Count - 1) / 9)) + 1;
		if (this.wrapContent != null)
		{
			this.wrapContent.SetCharaListWidth(this.maxPageNum);
		}
		// Once any non-empty list is built, isFilter stays true until OnEnable clears it for
		// certain categories.
		if (this.chara_data_list.Count != 0)
		{
			this.isFilter = true;
		}
	}
	/// <summary>
	/// A press that hit an empty button, a missing clicked object, a button without a character or
	/// a disabled button only sends SelectedChara. Otherwise the behavior handles the click and a
	/// sound plays.
	/// </summary>
	private void OnCharaContent()
	{
		if (this.m_iconMove)
		{
			this.m_iconMove = false;
			this.fsm.SendEvent("SelectedChara");
		}
		else
		{
			if (this.clicked_obj == null)
			{
				if (this.m_bIsDebug)
				{
					Debug.Log("OnCharaContent clicked_obj is null.");
				}
				this.fsm.SendEvent("SelectedChara");
				return;
			}
			TUserChar charaInfo = this.clicked_obj.GetComponent<CharaContentUI>().CharaInfo;
			if (charaInfo == null)
			{
				this.fsm.SendEvent("SelectedChara");
				return;
			}
			if (!this.clicked_obj.GetComponent<CharaContentUI>().m_buttonEnable)
			{
				this.fsm.SendEvent("SelectedChara");
				return;
			}
			this.event_behavior.ContentClick(charaInfo);
			SoundManager.PlaySelectSound();
		}
	}
	private void OnUnsetContent()
	{
		this.event_behavior.UnsetClick();
	}
	/// <summary>
	/// Tweens the panel to -(currentPageNum) × width over 0.45 seconds. CheckCurrentPage updates
	/// the page number as the panel passes the margin.
	/// </summary>
	private void OnNextPage()
	{
		if (this.currentPageNum >= this.maxPageNum)
		{
			return;
		}
		float x = this.scroll_panel_obj.transform.localPosition.x;
		float targetX = this.chara_page_width * (float)this.currentPageNum * -1f;
		LeanTween.value(base.gameObject, new Action<float>(this.OnMovingScrollPanelPos), x, targetX, 0.45f).setEase(LeanTweenType.easeInOutSine);
	}
	private void OnPrevPage()
	{
		if (this.currentPageNum <= 1)
		{
			return;
		}
		float x = this.scroll_panel_obj.transform.localPosition.x;
		// The target is the previous page's centre. If the panel already sits there, the target
		// moves one page width right of the current x.
		float targetX = this.chara_page_width * (float)(this.currentPageNum - 2) * -1f;
		if (Mathf.Approximately(x, targetX))
		{
			targetX = x + this.chara_page_width;
		}
		LeanTween.value(base.gameObject, new Action<float>(this.OnMovingScrollPanelPos), x, targetX, 0.45f).setEase(LeanTweenType.easeInOutSine);
	}
	/// <summary>
	/// Moves to the current page's centre, either tweened over 0.45 seconds or at once.
	/// </summary>
	private void UpdatePageScroll(bool isTween = false)
	{
		if (isTween)
		{
			float x = this.scroll_panel_obj.transform.localPosition.x;
			float targetX = this.chara_page_width * (float)(this.currentPageNum - 1) * -1f;
			LeanTween.value(base.gameObject, new Action<float>(this.OnMovingScrollPanelPos), x, targetX, 0.45f).setEase(LeanTweenType.easeInOutSine);
		}
		else
		{
			float targetX = this.chara_page_width * (float)(this.currentPageNum - 1) * -1f;
			Vector3 localPosition = this.scroll_panel_obj.transform.localPosition;
			this.scroll_panel_obj.transform.localPosition = new Vector3(targetX, localPosition.y, localPosition.z);
			Vector2 clipOffset = this.scroll_panel_uipanel.clipOffset;
			this.scroll_panel_uipanel.clipOffset = new Vector2(-targetX, clipOffset.y);
		}
	}
	/// <summary>
	/// Called on every tween step. The clip offset mirrors the panel x so the visible region stays
	/// fixed on screen.
	/// </summary>
	private void OnMovingScrollPanelPos(float value)
	{
		Vector3 localPosition = this.scroll_panel_obj.transform.localPosition;
		this.scroll_panel_obj.transform.localPosition = new Vector3(value, localPosition.y, localPosition.z);
		Vector2 clipOffset = this.scroll_panel_uipanel.clipOffset;
		this.scroll_panel_uipanel.clipOffset = new Vector2(-value, clipOffset.y);
	}
	/// <summary>
	/// Starts a possible long press on the touched button. A button without a character sets
	/// m_iconMove instead of storing clicked_obj.
	/// </summary>
	private void OnCharaPress()
	{
		this.m_isDragFinished = false;
		if (this.m_iconMove)
		{
			return;
		}
		this.clicked_obj = null;
		GameObject current = NGuiEventsToPlaymakerFsmEvents.currentTouch.current;
		if (current == null)
		{
			if (this.m_bIsDebug)
			{
				Debug.Log("current touch obj is null.");
			}
			return;
		}
		TUserChar charaInfo = current.GetComponent<CharaContentUI>().CharaInfo;
		if (charaInfo == null)
		{
			if (this.m_bIsDebug)
			{
				Debug.Log("chara is null.");
			}
			this.m_iconMove = true;
			return;
		}
		this.clicked_obj = current;
		this.btn_pushing_time = 0.5f;
	}
	private void OnCharaPressUp()
	{
		this.m_isDragFinished = true;
		this.btn_pushing_time = 0f;
	}
	private void MemberChange()
	{
		TUserChar charaInfo = this.clicked_obj.GetComponent<CharaContentUI>().CharaInfo;
		this.event_behavior.MemberChange(charaInfo);
	}
	private void OnOkButton()
	{
		this.event_behavior.OkButtonClick();
	}
	public void ClearSelectedObj()
	{
		this.clicked_obj = null;
	}
	/// <summary>
	/// Adds an AnimFinishedRedraw to slide and registers its Footer_base child.
	/// </summary>
	private void SetAnimFinishedRedraw()
	{
		GameObject drawTarget = this.slide.transform.FindChild("Footer_base").gameObject;
		AnimFinishedRedraw animFinishedRedraw = this.slide.AddComponent<AnimFinishedRedraw>();
		animFinishedRedraw.AddRedrawTarget(drawTarget);
	}
	private void DragFinishedAnimation()
	{
		if (!this.m_isDragFinished)
		{
			return;
		}
	}
	/// <summary>
	/// Only Compose sets a title here, chosen by page_move_args[2]; other categories keep the
	/// current title.
	/// </summary>
	private void SetTitleLocal()
	{
		string pageMoveCategory = CharManager.instance.PageMoveCategory;
		if (pageMoveCategory != null)
		{
			if (!(pageMoveCategory == "Compose"))
			{
				return;
			}
			if ((this.page_move_args[2] as string).Equals("base"))
			{
				CharManager.instance.m_SceneTitleUI.SetTitle("Scenes_Compose_Base");
			}
			else if ((this.page_move_args[2] as string).Equals("material"))
			{
				CharManager.instance.m_SceneTitleUI.SetTitle("Scenes_Compose_Material");
			}
		}
	}
	/// <summary>
	/// Passing false makes the next OnEnable skip the full reset and only refill pages.
	/// </summary>
	private void OnReturnPrevScene(bool flag)
	{
		this.initialized = flag;
	}
	public void SetBackButton()
	{
		CharManager instance = CharManager.instance;
		if (instance != null)
		{
			instance.SetSendEventOnBack();
		}
	}
	public void ReleaseBackButton()
	{
		CharManager instance = CharManager.instance;
		if (instance != null)
		{
			instance.ReleaseBackAction();
		}
	}
	public void UpdateCp()
	{
	}
}
