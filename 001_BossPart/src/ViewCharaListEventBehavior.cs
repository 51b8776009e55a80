/*
 * Closes the list on a tap and opens the CharaView scene for that character half a second later,
 * passing CharManager's current PageMoveCategory along.
 */
using UnityEngine;

public class ViewCharaListEventBehavior : BaseCharaListEventBehavior
{
	public ViewCharaListEventBehavior (CharaListViewController con) : base (con)
	{		
		con.m_downIcon.Clear ();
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
	public override void ContentClick (TUserChar crew_info)
	{
		con.disable_scroll_reset = true;
		// Unlike the build-up and potential modes, the close starts at once with no 0.33 s pause.
		con.fsm.SendEvent ("TransitionClose");
		WaitThenCallbackRoutine (0.5f, () => {
			CharManager.instance.ChangeScenes ("CharaView", crew_info, CharManager.instance.PageMoveCategory);
		});
	}
}
