/*
 * Shows the list with unset always hidden and does nothing on tap. It only carries the shared sort
 * and filter settings in and out.
 */
using UnityEngine;

public class UseItemCharaListEventBehavior : BaseCharaListEventBehavior
{
	public UseItemCharaListEventBehavior (CharaListViewController con) : base (con)
	{		
		con.no_unset = true;
		con.sort_category = sort_category;
		con.sort_order = sort_order;
		con.filter_color = filter_color;
		con.filterList = filterList;
	}
	public override void PageEnabled ()
	{
		this.con.list_ok_btn_obj.SetActive (false);
		con.cp_base_obj.SetActive (!con.list_ok_btn_obj.activeSelf);
	}
	public override void PageDisabled ()
	{
		sort_category = con.sort_category;
		sort_order = con.sort_order;
		filter_color = con.filter_color;
	}
	/// <summary>
	/// Taps are ignored in this mode.
	/// </summary>
	public override void ContentClick (TUserChar crew_info)
	{
	}
}
