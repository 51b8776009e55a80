/*
 * Drives the GvG party formation screen. It waits for master and user data, then fills twenty crew
 * slots, the ship name and the status views from the selected party, and routes taps to character
 * views, ship change, party switching and auto formation. m_isDisp is the shared redraw request:
 * OnEnable, CheckLoading and the success callbacks set it, and the next Update clears it and
 * redraws. Each server call shows the Loading overlay and hides it in both its success and error
 * paths. Press timing runs only after loading finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PartyGvGViewController : BaseViewController
{
	#region variables

	/**
	* 最大クルー数
	*/
	private const int MAX_GVG_CREW = 20;

	/**
	* 最大部隊数
	*/
	private const int MAX_GVG_UNIT = 5;

	/**
	* キャラタップ時間
	*/
	private const float PRESS_HOLD_TIME = 1.0f;

	/**
	* 船名表示クラス
	*/
	public PartyGvGShipNameView m_winShipName;
	public PartyGvGStatusView m_winStatus;
	public PrefabScrollControll m_winCrew;
	public PlayMakerFSM main_fsm;
	public GameObject m_objAutoFormOn;
	public GameObject m_objAutoFormOff;
	public UILabel m_labelFormNo;


	/**
	* 表示の遅延用
	*/
	private bool m_isDisp = false;
	private string reservation_pattern = "OrganizeGvgParty";

	private GameObject[] m_objCrewView;
	private GameObject m_clickedObj;
	private float btn_pushing_time;
	private int m_changeShipId;
	private int m_maxGvGUnit = 0;

	private PartyGvGUnitView m_uview;

	public GameObject slide;

	public PartyGvGViewUI ui;

	public GameObject settingPopup;

	public UILabel[] gvgEntryTimeLbl;

	public UILabel[] gvgSupportFlagLbl;

	private bool m_isLoading;

	#endregion
	// Use this for initialization
	private void Start ()
	{
		m_isDisp = false;
		m_isLoading = false;

		// SetCrewData indexes this array from 0 to MAX_GVG_CREW-1, so it must hold at least twenty
		// entries.
		m_objCrewView = m_winCrew.SetPrefabsDirect ();

		// The coroutine hides the view and enables drawing and press handling only once data is
		// ready.
		StartCoroutine (CheckLoading ());

		SetAnimFinishedRedraw ();
	}

    protected override void OnEnable(){
		base.OnEnable ();
		// On the first activation Start runs after this and clears the flag again, so the initial
		// redraw waits for CheckLoading.
		m_isDisp = true;
		CharManager.instance.PageMoveCategory = "PartyGvG";

		// Both label arrays must be at least as long as GvgEntryTime; hours and minutes are
		// zero-padded, so 9:05 shows as 09:05.
		if(BaseSingleton<UserDataManager>.Instance.GvgEntryTime != null){
			for(int i = 0; i < BaseSingleton<UserDataManager>.Instance.GvgEntryTime.Count; i++){
				gvgEntryTimeLbl [i].text = string.Format("{0:D2}",BaseSingleton<UserDataManager>.Instance.GvgEntryTime[i].Hour) + ":" +
				string.Format ("{0:D2}", BaseSingleton<UserDataManager>.Instance.GvgEntryTime[i].Minute);
				// Shows one of two fixed texts depending on the support request flag for the same
				// index.
				gvgSupportFlagLbl [i].text = BaseSingleton<UserDataManager>.Instance.UserGvgSupportRequest.isSupport (i) ? "希望中" : "希望なし";
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (m_isDisp) {
			// Cleared before redrawing, so each request produces exactly one redraw.
			m_isDisp = false;
			SetCrewData ();

			int id = BaseSingleton<UserDataManager>.Instance.User.SelectedGvGPartyId;
			// Party id 1 gets its own label and the auto-formation toggle; other ids show one
			// lower, so id 3 displays the number 2.
			if (id == 1) {
				m_labelFormNo.text = "おすすめ部隊";
			} else {
				m_labelFormNo.text = string.Concat ("部隊", (id - 1));
			}

			m_objAutoFormOn.SetActive (id != 1);
			m_objAutoFormOff.SetActive (id == 1);

			m_winShipName.disp ();
			m_winStatus.disp ();

			// Restores y to 0, undoing the 10000 offset CheckLoading applied to keep the view
			// off-screen while loading.
			Vector3 pos = this.gameObject.transform.localPosition;
			pos.y = 0;
			this.gameObject.transform.localPosition = pos;
		}

		if (m_isLoading) {
			CheckPressHolding ();
		}
	}

	private void SetCrewData ()
	{
		if (BaseSingleton<UserDataManager>.Instance.User == null) {
			Debug.Log ("SetCrewData() UserDataManager.Instance.User == null!!!!!!");
		}

		// With no entry for the selected party id every slot is shown empty; otherwise slots 1 to
		// 20 are filled from CurrentSelectedParty, and positions without a character stay empty.
		if (!BaseSingleton<UserDataManager>.Instance.UserGvgPartyInfos.ContainsKey (BaseSingleton<UserDataManager>.Instance.User.SelectedGvGPartyId)) {
			for (int i = 0; i < MAX_GVG_CREW; i++) {
				PartyGvgCrewView crew = m_objCrewView [i].GetComponent<PartyGvgCrewView> ();
				crew.setEmpty (i + 1);
			}
		} else {
			for (int i = 0; i < MAX_GVG_CREW; i++) {
				PartyGvgCrewView crew = m_objCrewView [i].GetComponent<PartyGvgCrewView> ();
				TUserChar tUserChar = BaseSingleton<UserDataManager>.Instance.User.CurrentSelectedParty.GetUserChar (i + 1);
				if (tUserChar != null) {
					crew.setParam (tUserChar, (i + 1));
				} else {
					crew.setEmpty (i + 1);
				}
			}
		}

		m_winShipName.setParam ();
		m_winStatus.setParam ();
	}

	/// <summary>
	/// Counts the hold timer down by frame time; reaching zero counts as a long press and opens the
	/// character view. Zeroing the timer keeps OnCharaPressUp from also treating the release as a
	/// tap.
	/// </summary>
	private void CheckPressHolding ()
	{
		if (btn_pushing_time > 0.0f) {
			btn_pushing_time -= Time.deltaTime;
			if (btn_pushing_time <= 0.0f) {
				PlaySESelect ();

				btn_pushing_time = 0.0f;

				GoCharaView ();
			}
		}
	}

	/// <summary>
	/// Records the touched crew slot and starts the one-second hold timer.
	/// </summary>
	private void OnCharaPress ()
	{
		Debug.Log ("OnCharaPress");
		m_clickedObj = NGuiEventsToPlaymakerFsmEvents.currentTouch.current;
		btn_pushing_time = PRESS_HOLD_TIME;
	}

	private void OnCharaPressUp ()
	{
		Debug.Log ("OnCharaPressUp");
		// A positive timer means the release came before the hold time ran out, so it counts as a
		// tap; a long press or a cancel has already zeroed it.
		if (btn_pushing_time > 0.0f) {
			PlaySESelect ();

			// Manual editing is allowed only outside party 1; on party 1 the back action is
			// released and the FSM gets ProhibitedFormAuto.
			if (BaseSingleton<UserDataManager>.Instance.User.SelectedGvGPartyId != 1) {
				GoCharaList ();
			} else {
				CharManager.instance.ReleaseBackAction ();
				main_fsm.SendEvent ("ProhibitedFormAuto");
			}
		}
		btn_pushing_time = 0.0f;
	}

	private void OnCancelPress ()
	{
		Debug.Log ("OnCancelPress");
		btn_pushing_time = 0.0f;
	}

	public void OnSettingClose ()
	{
		settingPopup.SetActive (false);
	}

	public void OnSettingOpen ()
	{
		settingPopup.SetActive (true);
	}

	public override void SetPageMoveArgs (object[] args)
	{
		// Only the first argument is read; when non-null it is taken as the chosen ship, and its
		// id is kept in m_changeShipId so the success callback can apply it locally.
		if (args [0] != null) {
			TUserShip tUserShip = args [0] as TUserShip;	
			Debug.Log ("SetPageMoveArgs:" + tUserShip.Name);
			m_changeShipId = tUserShip.ShipId;
			BaseSingleton<Loading>.Instance.SetActive (true);
			BaseSingleton<GameApiManager>.Instance.ChangeShipGvGApi (BaseSingleton<UserDataManager>.Instance.User.SelectedGvGPartyId, m_changeShipId, ConnectedChangeShip, ConnectErrorChangeShip);
		}
	}

	private void ConnectedChangeShip (object success)
	{
		Debug.Log ("ComposeApi:ConnectedChangeShip");

		// Local party data changes only after the server confirms, then a redraw is requested.
		BaseSingleton<UserDataManager>.Instance.User.CurrentSelectedParty.ShipId = m_changeShipId;
		BaseSingleton<Loading>.Instance.SetActive (false);
		m_isDisp = true;
	}
	
	private void ConnectErrorChangeShip (string error)
	{
		Debug.Log ("ComposeApi:ConnectErrorChangeShip");
		// Only the overlay is hidden; the local ship and display stay unchanged.
		BaseSingleton<Loading>.Instance.SetActive (false);
	}

	/*
	 * 船のスキル確認
	 */
	private void GoSkillList ()
	{
		if (BaseSingleton<UserDataManager>.Instance.User.CurrentSelectedParty.UserShip == null) {
			Debug.Log ("GoSkillList:UserDataManager.Instance.User.CurrentSelectedParty.Ship is null!!!");
		}
		CharManager.instance.ChangeScenes ("SkillList", BaseSingleton<UserDataManager>.Instance.User.CurrentSelectedParty);
	}

	/*
	 * 船切り替え画面に遷移
	 */
	private void GoSelectShip ()
	{
		StartCoroutine (GoSceneSelectShip ());
	}

	private IEnumerator GoSceneSelectShip ()
	{
		BaseSingleton<Loading>.Instance.SetActive (true);
		// Waits a tenth of a second after showing the overlay before changing scene.
		yield return new WaitForSeconds (0.1f);
		CharManager.instance.ChangeScenes ("ShipListGvG", BaseSingleton<UserDataManager>.Instance.User.CurrentSelectedParty.UserShip);
	}

	/*
	 * キャラ編成
	 */
	private void GoCharaList ()
	{
		main_fsm.SendEvent ("TransitionClose");
		// The scene change runs half a second after TransitionClose. Section is 1 for position 1
		// and 2 for every other slot, so slot 5 opens with section 2.
		CoroutineExtensions.WaitThenCallbackRoutine (this, 0.5f, () => {
			PartyGvgCrewView crew = m_clickedObj.GetComponent<PartyGvgCrewView> ();
			TUserChar tUserChar = crew.TUserChar;
			int section = (crew.Position == 1) ? 1 : 2;
			int party = BaseSingleton<UserDataManager>.Instance.User.SelectedGvGPartyId;
			DebugUtils.Log("GoCharaList : party id : " + party + " : section id : " + section + " : position id : " + crew.Position);
			CharManager.instance.charaListViewController.initialized = true;
			CharManager.instance.ChangeScenes ("CharaList", tUserChar, party, section, crew.Position);
		});
	}

	private void GoCharaView ()
	{
		TUserChar tUserChar = m_clickedObj.GetComponent<PartyGvgCrewView> ().TUserChar;
		// An empty slot has no character, so a long press on it does nothing.
		if (tUserChar != null) {
			main_fsm.SendEvent ("TransitionClose");
			CoroutineExtensions.WaitThenCallbackRoutine (this, 0.5f, () => {
				CharManager.instance.ChangeScenes ("CharaView", tUserChar);
			});
		}
	}

	/**
	 * 隊切り替え実行
	 */
	private void ExecExchangeUnit ()
	{
		// The tapped object must carry a PartyGvGUnitView; it is kept in m_uview so the success
		// callback can read its partyId.
		m_uview = NGuiEventsToPlaymakerFsmEvents.currentTouch.current.GetComponent<PartyGvGUnitView>();

		BaseSingleton<Loading>.Instance.SetActive (true);
		BaseSingleton<GameApiManager>.Instance.ChangePartyGvGApi(m_uview.partyId, (success)=> {
			// The selected party id changes only on server success, before the shared handler
			// requests a redraw.
			BaseSingleton<UserDataManager>.Instance.User.SelectedGvGPartyId = m_uview.partyId;
			ConnectedExchangeUnit (success);
		}, ConnectErrorExchangeUnit);
		// The slide moves to x 530 as soon as the request is sent, without waiting for the
		// response.
		slide.transform.localPosition = new Vector3 (530, slide.transform.localPosition.y, 0);
	}

	private void ConnectedExchangeUnit (object success)
	{
		Debug.Log ("ComposeApi:ConnectedExchangeUnit");
		m_isDisp = true;
		BaseSingleton<Loading>.Instance.SetActive (false);
		// The popup closes on both success and error.
		main_fsm.Fsm.Event ("ClosePopup");
	}

	private void ConnectErrorExchangeUnit (string error)
	{
		Debug.Log ("ComposeApi:ConnectErrorExchangeUnit");
		BaseSingleton<Loading>.Instance.SetActive (false);
		main_fsm.Fsm.Event ("ClosePopup");
	}

	/**
	 * 自動編成実行
	 */
	void ConnnectAutoForm ()
	{
		// Fetches an auto-formation preview for the current party and ship; on success the popup
		// view is filled and the FSM gets POSITIVE, on failure NEGATIVE.
		TUserPartyGvgInfo data = BaseSingleton<UserDataManager>.Instance.User.CurrentSelectedParty;
		BaseSingleton<Loading>.Instance.SetActive (true);
		BaseSingleton<GameApiManager>.Instance.GetPartyGvGAutoFormationInfoApi(data.PartyId, data.ShipId, (success) => {
			BaseSingleton<Loading>.Instance.SetActive (false);
			ui.auto.SetInfo(success);
			main_fsm.SendEvent("POSITIVE");
		}, (error) => {
			BaseSingleton<Loading>.Instance.SetActive (false);
			main_fsm.SendEvent("NEGATIVE");
		});
	}

	/**
	 * 自動編成実行
	 */
	private void ExecAutoFormUnit ()
	{
		TUserPartyGvgInfo data = BaseSingleton<UserDataManager>.Instance.User.CurrentSelectedParty;
		BaseSingleton<Loading>.Instance.SetActive (true);
		// Unlike ExecExchangeUnit, the popup closes right after the request is sent, and the
		// callbacks send ClosePopup again.
		BaseSingleton<GameApiManager>.Instance.DoPartyGvGAutoFormationApi(data.PartyId, data.ShipId,  ConnectedAutoForm, ConnectErrorAutoForm);
		main_fsm.SendEvent ("ClosePopup");
	}

	private void ConnectedAutoForm (object success)
	{
		Debug.Log ("ComposeApi:ConnectedAutoForm");
		// After server success a reservation pattern check runs and user data is synced again; the
		// redraw happens only after the sync and master data load complete.
		BaseSingleton<UserDataManager>.Instance.CheckPatternForReservation (reservation_pattern);
		BaseSingleton<UserDataManager>.Instance.SyncUserData( ( res ) =>
			{
				StartCoroutine( AutoFormUnitSuccess());
			},ConnectErrorAutoForm, false );

	}

	private IEnumerator AutoFormUnitSuccess ()
	{
		// Checks once per frame until master data reports loaded before hiding the overlay and
		// redrawing.
		while (MasterDataManager.Instance.LoadComplete == false) {
			yield return null;
		}

		BaseSingleton<Loading>.Instance.SetActive (false);
		m_isDisp = true;
		main_fsm.Fsm.Event ("ClosePopup");
	}

	private void ConnectErrorAutoForm (string error)
	{
		Debug.Log ("ComposeApi:ConnectErrorAutoForm");
		BaseSingleton<Loading>.Instance.SetActive (false);
		main_fsm.Fsm.Event ("ClosePopup");
	}

	/**
	* Springを破棄する
	*/
	private void DestroySprings ()
	{
		SpringPanel scroll = slide.GetComponent<SpringPanel> ();
		if (scroll != null) {
			Destroy (scroll);
		}
	}

	/**
	* MasterDataのロード待ち
	*/
	private IEnumerator CheckLoading ()
	{
		Debug.Log ("CheckLoading1");
		// Moves the view 10000 units up so it is off-screen while data loads; the first redraw in
		// Update sets y back to 0.
		Vector3 pos = this.gameObject.transform.localPosition;
		pos.y = 10000;
		this.gameObject.transform.localPosition = pos;

		if (MasterDataManager.Instance.LoadComplete) {
			Debug.Log ("MasterDataManager.Instance.LoadComplete!!!!!!!!");
		}
		// Waits for master data first, then user data, checking at the end of each frame; only
		// then are redraw and press handling enabled.
		while (!MasterDataManager.Instance.LoadComplete) {
			yield return new WaitForEndOfFrame ();
		}
		while (BaseSingleton<UserDataManager>.Instance.IsSet == false) {
			yield return new WaitForEndOfFrame ();
		}

		Debug.Log ("crew_count:" + MasterDataManager.Instance.MCharList.Count);
		Debug.Log ("ship_count:" + MasterDataManager.Instance.MShipList.Count);
		Debug.Log ("parts_count:" + MasterDataManager.Instance.MPartsList.Count);

		if (BaseSingleton<UserDataManager>.Instance.User == null) {
			Debug.Log ("Start() UserDataManager.Instance.User == null!!!!!!");
		}

		m_isDisp = true;
		m_isLoading = true;
	}

	private void SetAnimFinishedRedraw()
	{
		// Attaches AnimFinishedRedraw to the slide and to MainPanel/Footer_base, with the crew
		// list and the footer as their targets; that child path must exist under this object.
		AnimFinishedRedraw dispController = slide.AddComponent<AnimFinishedRedraw> ();
		dispController.AddRedrawTarget(m_winCrew.gameObject);
		Transform footerObj = this.transform.FindChild ("MainPanel/Footer_base");
		AnimFinishedRedraw dispController2 = footerObj.gameObject.AddComponent<AnimFinishedRedraw> ();
		dispController2.AddRedrawTarget(footerObj.gameObject);
	}

	private void SetBackAction()
	{
		// Both back-action helpers skip the call when CharManager.instance is null.
		CharManager charManager = CharManager.instance;
		if (charManager != null)
		{
			charManager.SetBackAction();
		}
	}

	private void ReleaseBackAction()
	{
		CharManager charManager = CharManager.instance;
		if (charManager != null)
		{
			charManager.ReleaseBackAction();
		}
	}
}
