/*
 * Lists the user's ships in a scroll view so the crew of one ship can be swapped with another's,
 * or so a ship can be picked for a quest. OnEnable takes an optional TUserShip from page_move_args
 * as the ship being swapped from, then refills the NguiScrollViewExtention's item list and lets it
 * call OnChangeViewItem to bind each visible row. SelectFormation reads the touched row's ship. It
 * sends "SameShip" when it matches the selected ship, replaces the party through the API and
 * resyncs user data when it differs, and opens the "PartyQuest" scene when nothing was selected.
 * Network failures go through ConnectError, which closes the transition and navigates back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class FormationViewController : BaseViewController {

	private static readonly string TITLE = " 部隊入れ替え";
	private static readonly string MESSAGE = "ミッションに参加する船の船員を入れ替えます。";

	public PlayMakerFSM fsm;
	public GameObject scroll_grid_obj;
	public UIScrollView scroll_view;

	private NguiScrollViewExtention scrollExtention;

	GameObject unit_pref;
	List<PartyFormationView> unit_view_list = new List<PartyFormationView>(); 
	Dictionary<int, TUserShip> ship_info_dic;

	[HideInInspector]
	public bool initialized = false;

	private TUserShip selected = null;

	private List<object> activeShipList = new List<object>();
	
	public override void Awake()
	{
		scrollExtention = transform.Find ("MainPanel/Anchor_Center/Scroll_FormationList").GetComponent<NguiScrollViewExtention> ();
	}

	void Start () {

	}

	void Update () {
	
	}

	protected override void OnEnable()
	{
		// The argument is used once: the array slot is cleared, so a later OnEnable with no new
		// argument takes the else branch and clears the selection. The title label is appended to,
		// not replaced.
		if (page_move_args != null && page_move_args.Length > 0 && page_move_args [0] is TUserShip) {
			selected = page_move_args [0] as TUserShip;
			page_move_args [0] = null;
			CharManager.instance.titleLabel.text += TITLE;
			CharManager.instance.messageLabel.text = MESSAGE;
		} else {
			selected = null;
		}

		// Only the first fill resets the scroll position; later re-enables keep the user's place
		// in the list.
		if (!initialized) {
			SetScrollViewItem (true);
			initialized = true;
		} else {
			SetScrollViewItem (false);
		}
	}

	/// <summary>
	/// Re-initializes the extension and rebinds its row callback before rebuilding ItemDataList
	/// from scratch, so each call reflects the current UserShips contents.
	/// </summary>
	private void SetScrollViewItem(bool isResetScrollPositon)
	{
		scrollExtention.Initialize ();
		scrollExtention.OnChangeViewItem = this.OnChangeViewItem;
		
		activeShipList.Clear ();
		scrollExtention.ItemDataList.Clear ();
		
		// Ships without members go straight into the item list, and ships with members are held
		// back and appended after them, each group keeping UserShips order. For example,
		// A(members), B(empty), C(members) becomes B, A, C.
		foreach (var ship in BaseSingleton<UserDataManager>.Instance.UserShips) {
			if (ship.Value.hasMembers) {
				activeShipList.Add (ship.Value);
			} else {
				scrollExtention.ItemDataList.Add (ship.Value);
			}
		}
		scrollExtention.ItemDataList.InsertRange (scrollExtention.ItemDataList.Count, activeShipList);
		scrollExtention.UpdateScrollArea (isResetScrollPositon);
	}

	private void OnChangeViewItem(NguiScrollViewExtention.ItemInfo item)
	{
		// ItemListIndex indexes ItemDataList, and the displayed number is that index plus one, so
		// the first row shows 1.
		TUserShip info = scrollExtention.ItemDataList [item.ItemListIndex] as TUserShip;
		PartyFormationView view = item.ItemGameObject.GetComponent<PartyFormationView>();
		
		// イベントをプレハブに渡す
		NGuiEventsToPlaymakerFsmEvents NGuiEvents = item.ItemGameObject.GetComponent<NGuiEventsToPlaymakerFsmEvents>();
		NGuiEvents.targetFSM = fsm;
		
		view.SetShipInfo(info, item.ItemListIndex + 1);
		
		// The "ChangeBaseTroop" marker is set in both branches, so the row shows it only while it
		// holds the selected ship, whatever state the row object was in before.
		if (selected != null && view.ShipInfo.ShipId == selected.ShipId) {
			item.ItemGameObject.transform.Find ("ChangeBaseTroop").gameObject.SetActive (true);
		} else {
			item.ItemGameObject.transform.Find ("ChangeBaseTroop").gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Clears the grid, creates one prefab instance per ship ordered by ShipId, and points each
	/// instance's events at fsm before ApplyShipData fills them. GetComponentsInChildren also
	/// returns the grid's own transform, which the check skips so the grid itself is not destroyed.
	/// </summary>
	void LoadPrefab(){


		// 不要かもしれない
		foreach (Transform t in scroll_grid_obj.GetComponentsInChildren<Transform>()) {
			if (t.gameObject != scroll_grid_obj) {
				NGUITools.Destroy (t.gameObject);
			}
		}

		// 船情報の辞書を造る
		ship_info_dic = BaseSingleton<UserDataManager>.Instance.UserShips.OrderByNum (p => p.Value.ShipId).ToDictionary (p => p.Key, p => p.Value);
		
		// The prefab is loaded from Resources once and cached in unit_pref for later calls.
		if(unit_pref == null){
			unit_pref = Resources.Load<GameObject> ("Prefabs/Crew/Prepare/Button_Formation00");
		}

		// プレハブにイベントを適用する
		ship_info_dic.Each ((pair,i) => {
			GameObject unit = Instantiate(unit_pref);
			ResetTransform(unit, scroll_grid_obj);
			
			unit_view_list.Add(unit.GetComponent<PartyFormationView>());
			unit_view_list[i].InitCharaImage();
			
			NGuiEventsToPlaymakerFsmEvents NGuiEvents = unit.GetComponent<NGuiEventsToPlaymakerFsmEvents>();
			NGuiEvents.targetFSM = fsm;
		});
		
		ApplyShipData();
		initialized = true;
	}

	/// <summary>
	/// Relies on unit_view_list positions matching the iteration order of ship_info_dic, because
	/// both are indexed by the same i. Only ships without members get their info applied.
	/// </summary>
	private void ApplyShipData(){
		// プレハブに情報を適用する
		ship_info_dic.Each ((pair, i) => {
			if(!pair.Value.hasMembers){
				unit_view_list[i].InitCharaImage();
				unit_view_list[i].SetShipInfo(pair.Value, i+1);
			}
		});
		
	}

	// 編成中のものにマーカーを付ける
	void CheckChanageTroop() {
		// Shows the swap marker only on the view whose ship has the selected ShipId; with no
		// selection every marker is hidden.
		for (int i = 0; i < unit_view_list.Count; i++) {
			// 入れ替えビューを表示するか調べる
			unit_view_list [i].chanageBaseTroop.SetActive (
				selected != null && unit_view_list [i].ShipInfo.ShipId == selected.ShipId);
		}
	}

	/// <summary>
	/// Each child starts 1000 units to the right and tweens back to x = 0 over 0.3 s, each one
	/// starting 0.1 s after the one before it. Because count is post-incremented, the break fires
	/// on the eighth child, so at most eight children animate, with delays 0.2 to 0.9 s at the
	/// default.
	/// </summary>
	void ContentOpeningAnim(float delay = 0.2f){
		int count = 0;

		foreach (Transform t in scroll_grid_obj.transform){
			// 初期位置ずらし
			t.localPosition += new Vector3 (1000f, 0f, 0f);
			LeanTween.moveLocalX (t.gameObject, 0f, 0.3f).setDelay (delay);
			delay += 0.1f;
			if (count++ > 6) break;
		}

	}

	void ContentClosingAnim(float delay = 0.2f){
	}

	void SelectFormation(){
		// The touched object is taken from the shared NGUI-to-PlayMaker touch state, so this must
		// run during that touch event.
		clicked_obj = NGuiEventsToPlaymakerFsmEvents.currentTouch.current;
		TUserShip ship_info = clicked_obj.GetComponent<PartyFormationView>().ShipInfo;
		if (selected != null) {
			if (selected.ShipId == ship_info.ShipId) {
				fsm.SendEvent ("SameShip");
			} else {
				// On success the reservation check runs first, then user data is resynced, and the
				// local ship is changed and the screen returned only after the sync succeeds. A
				// failure at either stage goes to ConnectError.
				BaseSingleton<GameApiManager>.Instance.ReplacePartyApi (selected.ShipId, ship_info.ShipId, success => {
					BaseSingleton<UserDataManager>.Instance.CheckPatternForReservation("ReplaceParty");
					BaseSingleton<UserDataManager>.Instance.SyncUserData (delegate(string success2) {
						selected.ChangeTUserChar (ship_info);
						CharManager.instance.OnReturn (ship_info);
					}, delegate(string error) {
						ConnectError ();
					}, true);
				}, error => {
					ConnectError ();
				});
			}
		} else {
			CharManager.instance.ChangeScenes ("PartyQuest", ship_info);
		}
	}

	/// <summary>
	/// Waits 0.3 s, sends "TransitionClose" to the FSM, then waits another 0.5 s before going back,
	/// so the back navigation happens 0.8 s after the error.
	/// </summary>
	private void ConnectError() {
		this.WaitThenCallbackRoutine (0.3f, () => {
			fsm.SendEvent("TransitionClose");
			this.WaitThenCallbackRoutine (0.5f, () => {
				CharManager.instance.OnBack();
			});
		});
	}
}
