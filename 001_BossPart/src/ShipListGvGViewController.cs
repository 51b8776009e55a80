/*
 * Shows the user's ships as horizontally scrolled pages of nine and lets one ship be picked for
 * the selected guild battle party. OnEnable resets to page one. Update keeps the loading indicator
 * matched to whether that page has loaded, then derives the page number from the scroll position.
 * The page buttons tween the panel by one page width, and page detection pauses until the tween
 * ends. Picking a ship locks touches, saves it, then closes the view and goes back.
 */
using UnityEngine;
using System.Collections;

public class ShipListGvGViewController : BaseViewController
{
	public ShipListGvGBaseUI m_uiShipListBase;
	
	public GameObject scroll_panel_obj;
	public UIPanel scroll_panel_uipanel;
	public GameObject move_next_page_obj;
	public GameObject move_prev_page_obj;
	public UILabel page_num_label;
	public PlayMakerFSM main_fsm;
	
	int currentPageNum = 1;
	
	
	private TUserShip m_selectBeforeShip;
	
	int maxPageNum;
	bool check_current_page_flag;
	
	float chara_page_width;
	
	private  void Start()
	{
		Loading.Instance.SetActive(true);
		
		// One grid cell width is used as one page width throughout the scroll math.
		chara_page_width = scroll_panel_obj.GetComponent<UIGrid> ().cellWidth;
	}
	
	private  void Update()
	{
		// Once a ship is picked, touchLock stays set, so SaveShip alone drives the loading
		// indicator.
		if (touchLock) {
			return;
		}
		if( m_uiShipListBase.IsLoadEnd( currentPageNum-1 ) )
		{
			Loading.Instance.SetActive(false);
		}else{
			Loading.Instance.SetActive(true);
		}
		
		CheckCurrentPage();
	}
	
	protected  override void OnEnable(){
		touchLock = false;
		check_current_page_flag = true;
		currentPageNum = 1;
		// Ceiling of ship count over nine: 9 ships give 8/9+1 = 1 page and 10 give 2. Zero ships
		// give -1/9+1 = 1, because integer division truncates toward zero.
		maxPageNum = (BaseSingleton<UserDataManager>.Instance.UserShips.Count - 1) / 9 + 1;
	
		CheckMovePageBtnsState();
		
		Vector3 tmp_pos = scroll_panel_obj.transform.localPosition;
		tmp_pos.x = 0;
		scroll_panel_obj.transform.localPosition = tmp_pos;
		scroll_panel_obj.GetComponent<UIPanel>().clipOffset = Vector2.zero;
		
		m_uiShipListBase.SetParam( m_selectBeforeShip);
		
	}
	
	public override void SetPageMoveArgs(object[] args)
	{
		m_selectBeforeShip = 	args[0] as TUserShip;	
	}
	
	private void CheckCurrentPage(){
		if (check_current_page_flag == false) {
			return;
		}
		
		float now_free_scroll_y_value = scroll_panel_obj.transform.localPosition.x;
		// The page changes once the panel passes 7/8 of a page beyond the current page's rest
		// position. With width 800, x below -700 moves page 1 to page 2, and on page 2, x above
		// -100 moves back.
		float detect_scroll_y = chara_page_width * 7.0f/8.0f;
		
		if (now_free_scroll_y_value < (chara_page_width * (currentPageNum - 1) * -1) - detect_scroll_y && currentPageNum < maxPageNum) {
			
			currentPageNum++;
			SetCurrentPageNumOnLabel();
			CheckMovePageBtnsState();
		}else if( now_free_scroll_y_value > (chara_page_width * (currentPageNum - 1) * -1) + detect_scroll_y && currentPageNum > 1 ){
			
			currentPageNum--;
			SetCurrentPageNumOnLabel();
			CheckMovePageBtnsState();
		}
	}
	
	private void SetCurrentPageNumOnLabel(){
	}
	
	private void CheckMovePageBtnsState(){
		if (maxPageNum == 1) {
			move_next_page_obj.SetActive(false);
			move_prev_page_obj.SetActive(false);
		} else if( currentPageNum == 1 ){
			move_next_page_obj.SetActive(true);
			move_prev_page_obj.SetActive(false);
		} else if( currentPageNum == maxPageNum ){
			move_next_page_obj.SetActive(false);
			move_prev_page_obj.SetActive(true);
		} else {
			move_next_page_obj.SetActive(true);
			move_prev_page_obj.SetActive(true);
		}
		
		page_num_label.text = "Page " + currentPageNum + " / " + maxPageNum;
		
	}
	
	private void OnNextPage(){
		
		if (currentPageNum >= maxPageNum) {
			return;
		}
		
		check_current_page_flag = false;
		// Only the position moves here. When the tween ends and detection resumes,
		// CheckCurrentPage sees the full page shift and updates the number and buttons.
		Vector2 tmp_pos = scroll_panel_obj.transform.localPosition;
		LeanTween.value(this.gameObject, OnMovingScrollPanelPos, tmp_pos.x, tmp_pos.x - chara_page_width, 0.45f).setEase(LeanTweenType.easeInOutSine).setOnComplete(OnMovingScrollPanelEnd);
		
	}
	
	private void OnPrevPage(){
		if (currentPageNum <= 1) {
			return;
		}
		check_current_page_flag = false;
		Vector3 tmp_pos = scroll_panel_obj.transform.localPosition;
		LeanTween.value(this.gameObject, OnMovingScrollPanelPos, tmp_pos.x, tmp_pos.x + chara_page_width, 0.45f).setEase(LeanTweenType.easeInOutSine).setOnComplete(OnMovingScrollPanelEnd);
	}
	
	private void OnMovingScrollPanelPos(float value)
	{
		Vector3 tmp_pos = scroll_panel_obj.transform.localPosition;
		scroll_panel_obj.transform.localPosition = new Vector3(value , tmp_pos.y , tmp_pos.z);
		
		Vector2 pos = scroll_panel_uipanel.clipOffset;
		// Offsetting the clip by the negated position keeps the visible window fixed while the
		// content slides.
		scroll_panel_uipanel.clipOffset = new Vector2( -value , pos.y );
	}
	
	private void OnMovingScrollPanelEnd(){
		check_current_page_flag = true;
	}
	
	IEnumerator SaveShip(int shipId) {
		
		Loading.Instance.SetActive (true);
		GuildBattlePartyUI.Instance.SelectedPartyInfo.SetShipId (shipId);
		yield return CharManager.instance.SaveGuildPartyShip (GuildBattlePartyUI.Instance.SelectedPartyId, shipId);
		yield return SelectShipSuccess (shipId);
		
		Loading.Instance.SetActive (false);

		yield return null;
	}
	
	bool touchLock = false;
	
	private void OnSelectedShip(){
		if (touchLock) {
			return;
		}
		touchLock = true;

		// Tapping the ship that already shows the active frame releases the lock and does nothing.
		bool alreadyActive = NGuiEventsToPlaymakerFsmEvents.currentTouch.current.GetComponent<ShipListGvGPartsUI>().m_objActiveFrame.activeSelf;
		if (alreadyActive) {
			touchLock = false;
			return;
		}

		m_uiShipListBase.DisableOutsideBoard (currentPageNum - 1);
		TUserShip ship = NGuiEventsToPlaymakerFsmEvents.currentTouch.current.GetComponent<ShipListGvGPartsUI>().m_shipInfo;

		StartCoroutine (SaveShip (ship.ShipId));

		// Page detection stays off until OnEnable runs again.
		check_current_page_flag = false;

	}

	IEnumerator SelectShipSuccess(int ship_id) {

		// Waits each frame for master data, then closes the view; the back navigation runs 0.5
		// seconds after the close event.
		while (!MasterDataManager.Instance.LoadComplete) {
			yield return null;
		}

		Loading.Instance.SetActive (false);
		
		main_fsm.SendEvent ("TransitionClose");
		this.WaitThenCallbackRoutine (0.5f, () => {
			CharManager.instance.OnBack(); 
		});
	}
}
