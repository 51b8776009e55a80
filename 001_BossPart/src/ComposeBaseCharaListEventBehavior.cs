/*
 * Lets the player pick a base character for composing while leaving out those already chosen. The
 * chosen list arrives in PageMoveArgs[1], and its ids are filtered out of the shown data. A tap
 * returns both the pick and the chosen list to CharManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ComposeBaseCharaListEventBehavior : BaseCharaListEventBehavior
{
	List<TUserChar> selected_crew_info;
	List<int> selected_chara_ids;
	public ComposeBaseCharaListEventBehavior (CharaListViewController con) : base (con)
	{
		if (con.PageMoveArgs [1] is List<TUserChar>) {
			selected_crew_info = (con.PageMoveArgs [1] as List<TUserChar>).Where (data => {
				return data != null;
			}).ToList ();
			selected_chara_ids = selected_crew_info.Select (data => {
				return data.CharId;
			}).ToList ();
		}
		con.m_downIcon.Clear ();
		// Each chained assignment writes the static back to itself and into the controller, so the
		// statics and the controller agree from the start.
		sort_category = con.sort_category = sort_category;
		sort_order = con.sort_order = sort_order;
		filter_color = con.filter_color = filter_color;
		filterList = con.filterList = filterList;
	}
	
	public override void PageEnabled ()
	{
		this.con.list_ok_btn_obj.SetActive (false);
		con.cp_base_obj.SetActive (false);
	}
	public override void PageDisabled ()
	{
		sort_category = con.sort_category;
		sort_order = con.sort_order;
		filter_color = con.filter_color;
	}
	public override void TakingCharaData (ref List<int> chara_data_list)
	{
		chara_data_list = chara_data_list.Where (p => !selected_chara_ids.Contains (p)).ToList ();
	}
	public override void ContentClick (TUserChar crew_info)
	{
		con.fsm.SendEvent ("TransitionClose");
		WaitThenCallbackRoutine (0.5f, () => {
			CharManager.instance.OnReturn (crew_info, selected_crew_info);	
		});
	}
}
