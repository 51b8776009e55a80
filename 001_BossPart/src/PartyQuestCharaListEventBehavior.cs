/*
 * Swaps a member of a mission ship's party. PageMoveArgs holds the slot's character, ship id,
 * section id and position id at indexes 0 to 3. The constructor marks the characters already on
 * that ship and hides unset when the slot is empty. The slot's current character is left out of
 * the list, and a tap opens the change popup. Confirming calls the party-change API and unsetting
 * calls the unset API. On success each re-syncs user data before closing the list, and failures go
 * to ConnectionError.
 */
using System.Collections;
using System.Linq;

public class PartyQuestCharaListEventBehavior : BaseCharaListEventBehavior
{
	TUserChar switching_chara;
	int ship_id;
	int section_id;
	int position_id;
	string reservation_pattern = "OrganizeMissionParty";
	public PartyQuestCharaListEventBehavior (CharaListViewController con) : base (con)
	{
		con.no_unset = (con.PageMoveArgs [0] == null);
		
		con.m_downIcon.Clear ();
		// ship_id is read here as well as in PageEnabled because the marking loop below needs it
		// before the page is enabled.
		ship_id = (int)con.PageMoveArgs [1];
		foreach (var user_char in BaseSingleton<UserDataManager>.Instance.UserChars) {
			var user_chara = user_char.Value;
			if (user_chara.shipId == ship_id) {
				con.m_downIcon.Add (user_chara.CharId);
			}
		}
		con.sort_category = sort_category;
		con.sort_order = sort_order;
		con.filter_color = filter_color;
		con.filterList = filterList;
	}
	
	public override void PageEnabled ()
	{
		this.con.list_ok_btn_obj.SetActive (false);
		con.cp_base_obj.SetActive (!con.list_ok_btn_obj.activeSelf);
		switching_chara = con.PageMoveArgs [0] as TUserChar;
		ship_id = (int)con.PageMoveArgs [1];
		section_id = (int)con.PageMoveArgs [2];
		position_id = (int)con.PageMoveArgs [3];
	}
	public override void PageDisabled ()
	{
		sort_category = con.sort_category;
		sort_order = con.sort_order;
		filter_color = con.filter_color;
	}
	public override void TakingCharaData (ref System.Collections.Generic.List<int> chara_data_list)
	{
		TUserChar chara = con.PageMoveArgs [0] as TUserChar;
		if (chara != null) {
			chara_data_list = chara_data_list.Where (p => p != chara.CharId).ToList ();
		}
	}
	public override void ContentClick (TUserChar crew_info)
	{	
		
		// Flags a character placed on another ship. For example, with ship_id 2, a character on
		// ship 3 gives true, while one on ship 0 or 2 gives false.
		bool other_lv_chara = crew_info != null && crew_info.shipId != 0 && crew_info.shipId != ship_id;
		
		con.chara_switching_ui_obj.SetActive (true);
		con.chara_switching_gvg_ui_obj.SetActive (false);
		
		con.chara_switching_ui.SetCharaInfo (switching_chara, crew_info, other_lv_chara);
		con.ReleaseBackButton ();
		con.fsm.SendEvent ("ShowMemberChangePopup");
	}
	public override void MemberChange (TUserChar crew_info)
	{
		con.SetBackButton ();
		BaseSingleton<Loading>.Instance.SetActive (true);
		BaseSingleton<GameApiManager>.Instance.MissionPartyChangeApi (crew_info.CharId, ship_id, section_id, position_id, 
			(object response) => {
			BaseSingleton<UserDataManager>.Instance.CheckPatternForReservation (reservation_pattern);
			BaseSingleton<UserDataManager>.Instance.SyncUserData ((string res2) => {
				con.StartCoroutine (ChangeCharaSuccess ());
			}, ConnectionError, false);
			// The local ship slot is updated right after the sync starts, without waiting for the
			// sync to finish.
			BaseSingleton<UserDataManager>.Instance.UserShips [ship_id].SetUserChar (crew_info, position_id);
		}, ConnectionError);
	}
	public override void UnsetClick ()
	{
		BaseSingleton<Loading>.Instance.SetActive (true);
		if (switching_chara != null) {
			// Unset uses the slot character's own ship and position, not the ids read from
			// PageMoveArgs.
			BaseSingleton<GameApiManager>.Instance.MissionPartyUnsetApi (switching_chara.shipId, switching_chara.positionId,
				(object response) => {
				BaseSingleton<UserDataManager>.Instance.CheckPatternForReservation (reservation_pattern);
				BaseSingleton<UserDataManager>.Instance.SyncUserData ((string res2) => {
					con.StartCoroutine (ChangeCharaSuccess ());
				}, ConnectionError, true);
			}, ConnectionError);
		}
	}
	IEnumerator ChangeCharaSuccess ()
	{
		while (!MasterDataManager.Instance.LoadComplete) {
			yield return null;
		}
		BaseSingleton<Loading>.Instance.SetActive (false);
		con.fsm.SendEvent ("TransitionClose");
		CharManager.instance.OnBack ();
	}
}
