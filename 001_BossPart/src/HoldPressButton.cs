/*
 * Repeats an action while an NGUI button is held. OnPress sets the pressed flag and schedules the
 * next run intervalTime seconds later. Update fires the hold action each time real time passes
 * nextTime. Releasing the button or disabling the object runs the release action.
 */
using UnityEngine;

[RequireComponent (typeof (UIButton))]
public class HoldPressButton : MonoBehaviour {
	
	[SerializeField]
	private float intervalTime = 0.2f;
	[SerializeField]
	private bool callActionFirstPress = false;

	// 長押し中.
	public bool pressed { get; private set; }									
	// 次に処理をする時間.
	private float nextTime = 0;													
	// 長押し中に実行するメソッド.
	private System.Action actionHoldPress = null;								
	// 離した時に実行するメソッド.
	private System.Action actionRelease = null;									

	/// <summary>
	/// When disabled mid-press the release action is run here, so the held state still ends without
	/// an OnPress(false).
	/// </summary>
	void OnDisable()
	{
		if ( pressed ) {
			pressed = false;
			if (actionRelease != null) {
				actionRelease ();
			}
		}
	}

	void Update()
	{
		// Uses realtimeSinceStartup, so repeats keep going when Time.timeScale is zero. With
		// intervalTime 0.2 and a press at 10.0, the hold action fires at about 10.2, 10.4 and so
		// on.
		if ( pressed && ( nextTime < Time.realtimeSinceStartup ))
		{
			nextTime = Time.realtimeSinceStartup + intervalTime;
			if (actionHoldPress != null) {
				actionHoldPress ();
			}
		}
	}

	void OnPress (bool pressed)
	{
		this.pressed = pressed;

		// buf reset.
		nextTime = Time.realtimeSinceStartup + intervalTime;

		// With callActionFirstPress set, the hold action also runs once immediately on press, in
		// addition to the timed repeats.
		if( pressed && callActionFirstPress && actionHoldPress != null )
		{
			actionHoldPress ();
		}
		else if ( !pressed && actionRelease != null ) 
		{
			actionRelease ();
		}
	}

	/// <summary>
	/// 長押し中に実行する処理をセットする.
	/// </summary>
	/// <param name="action">Action.</param>
	public void SetActionHoldPress( System.Action action )
	{
		actionHoldPress = action;
	}

	public void SetActionRelease( System.Action action )
	{
		actionRelease = action;
	}
}
