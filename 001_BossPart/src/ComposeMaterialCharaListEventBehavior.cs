/*
 * Runs the material-selection list for composing. The base character comes from PageMoveArgs[0]
 * and any earlier picks from PageMoveArgs[1]. A tap toggles a character in or out of the
 * selection, up to five, and flips that row's highlight. Each row shows its inheritance rate
 * against the base. TakingCharaList writes the selection back into PageMoveArgs[1], and OK returns
 * the base and the selection to CharManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ComposeMaterialCharaListEventBehavior : BaseCharaListEventBehavior
{
	TUserChar base_crew_info;
	List<TUserChar> selected_crew_info;
	List<int> selected_chara_ids;
	List<CharaContentUI> content_list;
	
	public ComposeMaterialCharaListEventBehavior (CharaListViewController con) : base (con)
	{
		if (con.PageMoveArgs [0] is TUserChar) {
			base_crew_info = con.PageMoveArgs [0] as TUserChar;
		}
		if (con.PageMoveArgs [1] is List<TUserChar>) {
			selected_crew_info = (con.PageMoveArgs [1] as List<TUserChar>).Where (data => {
				return data != null;
			}).ToList ();
			selected_chara_ids = selected_crew_info.Select (data => {
				return data.CharId;
			}).ToList ();
		}
		con.m_downIcon.Clear ();
		sort_category = con.sort_category = sort_category;
		sort_order = con.sort_order = sort_order;
		filter_color = con.filter_color = filter_color;
	}
	
	public override void PageEnabled ()
	{
		this.con.list_ok_btn_obj.SetActive (true);
		con.cp_base_obj.SetActive (!con.list_ok_btn_obj.activeSelf);
		// Rows are gathered here, including inactive ones, because ContentClick finds the tapped
		// row in this list. The list is null until the page is enabled.
		content_list = con.scroll_panel_obj.GetComponentsInChildren<CharaContentUI> (true).ToList ();
	}
	public override void PageDisabled ()
	{
		sort_category = con.sort_category;
		sort_order = con.sort_order;
		filter_color = con.filter_color;
		filterList = con.filterList;
	}
	public override void CharaInfoApplying (CharaContentUI content_ui)
	{
		content_ui.SelectedChara (selected_chara_ids.Contains (content_ui.CharaInfo.CharId));
		// The rate is formatted with one decimal, so a rate of 12.345 shows as 継承率12.3%.
		content_ui.lv_with_max_lbl.text = "継承率" + base_crew_info.ComposeSuccessedPercent (content_ui.CharaInfo).ToString ("0.0") + "%";
	}
	public override void TakingCharaData (ref List<int> chara_data_list)
	{
		chara_data_list = chara_data_list.Where (p => p != base_crew_info.CharId).ToList ();
	}
	public override void TakingCharaList ()
	{
		con.PageMoveArgs [1] = selected_crew_info;
	}
	public override void ContentClick (TUserChar crew_info)
	{
		con.fsm.SendEvent ("SelectedChara");
		List<TUserChar> new_selected = new List<TUserChar> ();
		// Deselecting rebuilds both lists without the tapped id, which keeps the two lists the
		// same length and in the same order.
		if (selected_chara_ids.Contains (crew_info.CharId)) {
			selected_chara_ids = new List<int> ();
			foreach (TUserChar user_chara in selected_crew_info) {
				if (user_chara.CharId != crew_info.CharId) {
					new_selected.Add (user_chara);
					selected_chara_ids.Add (user_chara.CharId);
				}
			}
			selected_crew_info = new List<TUserChar> ();
			selected_crew_info = new_selected;
		} else {
			// With five already picked, a new pick is ignored and the row highlight is left as it
			// was.
			if (selected_chara_ids.Count () >= 5) {
				return;
			}
			selected_crew_info.Add (crew_info);
			selected_chara_ids.Add (crew_info.CharId);
		}
		CharaContentUI content = content_list.Where (ui => ui.CharaInfo == crew_info).First ();
		content.SelectedChara (!content.chara_selected);
	}
	public override void OkButtonClick ()
	{
		con.fsm.SendEvent ("TransitionClose");
		WaitThenCallbackRoutine (0.5f, () => {
			CharManager.instance.OnReturn (base_crew_info, selected_crew_info);	
		});
	}
}
