/*
 * Swaps a member of a guild battle party. The constructor marks the current party members and
 * reads the slot from PageMoveArgs, which holds the slot's character, party id, section id and
 * position id at indexes 0 to 3. A tap opens the guild-battle change popup with the old and new
 * character. Confirming or unsetting updates the party through GuildBattlePartyUI, then saves and
 * closes the list.
 */
using System.Collections;

public class PartyGvgCharaListEventBehavior : BaseCharaListEventBehavior
{
	TUserChar switching_chara;
	int party_id;
	int section_id;
	public int position_id;
	public PartyGvgCharaListEventBehavior (CharaListViewController con) : base (con)
	{
		int selected_party_id = GuildBattlePartyUI.Instance.SelectedPartyId;

		position_id =(int)con.PageMoveArgs [3];

		DebugUtils.Log ("selected_party_id : " + selected_party_id + " : position_id : " + position_id);

		// Unset is hidden when the slot is empty or at position 1, so position 1 cannot be emptied
		// from here.
		con.no_unset = (con.PageMoveArgs [0] == null || position_id == 1);

		con.m_downIcon.Clear ();
		// Null entries are empty slots and are skipped. Each filled slot adds its character id to
		// m_downIcon.
		foreach (var user_char in GuildBattlePartyUI.Instance.SelectedPartyInfo.MemberChar) {
			if (user_char.Value == null) {
				continue;
			}
			con.m_downIcon.Add (user_char.Value.CharId);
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
		party_id = (int)con.PageMoveArgs [1];
		section_id = (int)con.PageMoveArgs [2];
		position_id = (int)con.PageMoveArgs [3];
	}
	public override void PageDisabled ()
	{
		sort_category = con.sort_category;
		sort_order = con.sort_order;
		filter_color = con.filter_color;
	}
	public override void ContentClick (TUserChar crew_info)
	{
		con.chara_switching_ui_obj.SetActive (false);
		con.chara_switching_gvg_ui_obj.SetActive (true);
		con.chara_switching_gvg_ui.SetCharaInfo (switching_chara, crew_info);
		con.ReleaseBackButton ();
		con.fsm.SendEvent ("ShowMemberChangePopup");
	}
	public override void MemberChange (TUserChar crew_info)
	{
		con.SetBackButton ();

		GuildBattlePartyUI.Instance.OnChangeMember (crew_info.CharId, party_id, section_id, position_id);
		con.StartCoroutine (ChangeCharaSuccess ());
	}
	public override void UnsetClick ()
	{
		// Passing an id of -1 to OnChangeMember clears the slot.
		GuildBattlePartyUI.Instance.OnChangeMember (-1, party_id, section_id, position_id);
		con.StartCoroutine (ChangeCharaSuccess ());
	}
	IEnumerator ChangeCharaSuccess ()
	{
		// Waits for master data to finish loading, then shows the overlay while SaveGuildParty
		// runs.
		while (!MasterDataManager.Instance.LoadComplete) {
			yield return null;
		}
		BaseSingleton<Loading>.Instance.SetActive (true);
		yield return CharManager.instance.SaveGuildParty (party_id);

		con.fsm.SendEvent ("TransitionClose");
		
		CharManager.instance.OnBack ();
		BaseSingleton<Loading>.Instance.SetActive (false);
	}
}
