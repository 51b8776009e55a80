/*
 * Runs the list when it opens for build-up. On the first visit it shows a one-time tips panel. A
 * tapped character closes the list and opens the BuildUp scene for that character.
 */
using UnityEngine;

public class BuildUpCharaListEventBehavior : BaseCharaListEventBehavior
{
	public BuildUpCharaListEventBehavior (CharaListViewController con) : base (con)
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
		// IsBuildup is set to 1 locally only when the server call succeeds, so a failed call
		// leaves the tips to show again next time.
		if (BaseSingleton<UserDataManager>.Instance.UserVisited.IsBuildup == 0) {
			CharManager.instance.buildup_tips_obj.SetActive (true);
			BaseSingleton<GameApiManager>.Instance.SetVisited (TUserVisited.KEY_IS_BUILDUP,
				(object res) => {
					BaseSingleton<UserDataManager>.Instance.UserVisited.IsBuildup = 1;
				}, (string error) => {
				});
		}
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
		WaitThenCallbackRoutine (0.33333334f, () => {
			con.fsm.SendEvent ("TransitionClose");
			WaitThenCallbackRoutine (0.5f, () => {
				CharManager.instance.ChangeScenes ("BuildUp", crew_info);
			});
		});
	}
}
