/*
 * Defines the shared base for every character list mode. Each subclass receives the list
 * controller and answers its page and click hooks. Sort and filter choices live in static fields
 * so they carry over from one list page to the next: constructors copy them into the controller,
 * and PageDisabled copies them back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class BaseCharaListEventBehavior
{
	protected CharaListViewController con;
	/// <summary>
	/// Shared by every subclass. Constructors read it into the controller, and PageDisabled writes
	/// the controller's value back.
	/// </summary>
	public static string sort_category = "Rank";
	public static string sort_order = "high";
	public static string filter_color = "All";
	/// <summary>
	/// Has no initializer, so it stays null until SetDefaultSortSetting runs.
	/// </summary>
	public static Dictionary<FilterType, string> filterList;

	public BaseCharaListEventBehavior(CharaListViewController con)
	{
		this.con = con;
	}
	public abstract void PageEnabled ();
	public virtual void PageDisabled ()
	{
	}
	public abstract void ContentClick (TUserChar crew_info);
	public virtual void UnsetClick ()
	{
	}
	public virtual void MemberChange (TUserChar crew_info)
	{
	}	
	public virtual void OkButtonClick ()
	{
	}
	public virtual void CharaInfoApplying (CharaContentUI content_ui)
	{
	} 
	public virtual void TakingCharaData (ref List<int> chara_data_list)
	{
	}
	public virtual void TakingCharaList ()
	{
	}
	protected Coroutine WaitThenCallbackRoutine (float wait, System.Action callback)
	{
		return con.StartCoroutine (DoCallbackRoutine (wait, callback));
	}
	IEnumerator DoCallbackRoutine (float wait, System.Action callback)
	{
		// A zero wait yields null, which still puts off the callback by one frame instead of
		// running it at once.
		yield return wait != 0 ? new WaitForSeconds (wait) : null;
		callback ();
	}
	public virtual void ConnectionError (string error)
	{
		// Closes the page 0.3 s after the error, then 0.5 s later hides the loading overlay and
		// goes back, 0.8 s in all.
		WaitThenCallbackRoutine (0.3f, () => {
			con.fsm.SendEvent ("TransitionClose");
			WaitThenCallbackRoutine (0.5f, () => {
				BaseSingleton<Loading>.Instance.SetActive (false);
				CharManager.instance.OnBack ();
			});
		});
	}
	public enum FilterType
	{
		All,
		Color,
		Rarity,
		Awakening,
		Favorite,
	}
	//===================================================================================================
	// 初期状態に戻す処理
	//===================================================================================================
	public static void SetDefaultSortSetting ()
	{
		sort_category = "Rank";
		sort_order = "high";
		filter_color = "All";
		filterList = new Dictionary<FilterType, string> () {
			{ FilterType.All, "All"}
		};
	}

}
