/*
 * Opens the Potential scene for a tapped character after a 0.33 s pause and the list's close
 * transition. Sort and filter choices are carried through the base statics.
 */
using UnityEngine;

public class PotentialCharaListEventBehavior : BaseCharaListEventBehavior
{
	public PotentialCharaListEventBehavior (CharaListViewController con) : base (con)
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
		// Set before the delayed close. The total delay before ChangeScenes is about 0.83 s.
		con.disable_scroll_reset = true;
		WaitThenCallbackRoutine (0.33333334f, () => {
			con.fsm.SendEvent ("TransitionClose");
			WaitThenCallbackRoutine (0.5f, () => {
				CharManager.instance.ChangeScenes ("Potential", crew_info);
			});
		});
	}
}
