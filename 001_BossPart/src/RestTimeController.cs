/*
 * Runs a revival countdown: StartRevivalCountDown swaps the attack skill button for a disabled
 * revival button and opens a timer window, then Update counts down against endTime each frame. At
 * zero, ShowRevivalNow enables the button and attaches press, release and long-tap handlers, and
 * the label blinks until StopRevivalCountDown restores the attack button. The step field decides
 * both what Update does and whether a start or stop call takes effect.
 */
using UnityEngine;

public class RestTimeController : MonoBehaviour
{
	enum STEP{
		INIT,
		REVIVAL_COUNT_DOWN,
		REVIVAL_NOW,
		WAIT,
		END,
	};
	/// <summary>
	/// Only REVIVAL_COUNT_DOWN, REVIVAL_NOW and WAIT count as rest time, so a new countdown can
	/// start from either INIT or END.
	/// </summary>
	STEP step;

	GameObject rootMainPanel;

	GameObject attackSkillButtonObject;
	GameObject revivalButtonObject;
	GameObject windowObject;
	UILabel revivalTimeLabel;

	float remainingTime;
	System.DateTime endTime;
	bool isBlinkToHide;
	/// <summary>
	/// Local clock minus the access time given to SetDiffTime; it is taken off both the end time
	/// and Now, so a 90-second start reads 90 seconds on its first frame whatever the offset.
	/// </summary>
	private System.TimeSpan diffTime ;

	void Awake()
	{
		GameObject canvas = GameObject.Find( UIManager.UIFRAME_PATH );
		rootMainPanel = canvas.transform.FindChild("MainPanel").gameObject;
		attackSkillButtonObject = rootMainPanel.transform.FindChild("Anchor Bottom Left/Buttons/AttackSkillButton").gameObject;
		revivalButtonObject = rootMainPanel.transform.Find("Anchor Bottom Left/Buttons/RevivalButton").gameObject;
		NGUITools.SetActive(revivalButtonObject, false);
		step = STEP.INIT;
	}

	void Update()
	{
		switch(step){
		case STEP.INIT:
			break;

		case STEP.REVIVAL_COUNT_DOWN:
			UpdateRemainingTime();
			break;

		case STEP.REVIVAL_NOW:
			ShowRevivalNow();
			break;

		case STEP.WAIT:
			UpdateButtonAlpha();
			break;

		case STEP.END:
			break;
		}
	}

	public void StartRevivalCountDown(int restTime)
	{
		// When a countdown is already running only the time values below are reset, so the window
		// and button are set up once per rest period.
		if( !IsRestTime() ){
			NGUITools.SetActive(attackSkillButtonObject, false);
			NGUITools.SetActive(revivalButtonObject, true);

			UISprite targetSprite = revivalButtonObject.GetComponentInChildren<UISprite>();
			UIButton button = revivalButtonObject.GetComponent<UIButton>();
			if( button == null ) button = revivalButtonObject.AddComponent<UIButton>();
			button.tweenTarget = targetSprite.gameObject;
			button.isEnabled = false;

			//ポップアップ生成
			GameObject windowPrefab = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/RestTimeWindow");
			windowObject = GameObject.Instantiate(windowPrefab) as GameObject;
			windowObject.transform.parent = rootMainPanel.transform;
			windowObject.transform.localPosition = Vector3.zero;
			windowObject.transform.localScale = Vector3.one;
			windowPrefab = null;

			revivalTimeLabel = windowObject.transform.FindChild("TimeLabel").GetComponent<UILabel>();

			//経緯はわかりませんがスクリプトが複数付いてしまっている危険があるので
			//ここで削除しています。
			foreach( var button2 in revivalButtonObject.GetComponents<UIButtonMessage>() ){
				GameObject.Destroy(button2);
			}
			// Clearing these means the AddComponent calls in ShowRevivalNow leave one press, one
			// release and one long-tap handler; Unity applies Destroy at the end of the frame.
			GameObject.Destroy(revivalButtonObject.GetComponent<cfButton>());

			step = STEP.REVIVAL_COUNT_DOWN;
		}
		remainingTime = restTime;
		// Example: restTime 90 with diffTime 5 s puts endTime 85 s ahead of the local clock, and
		// UpdateRemainingTime compares it with Now minus 5 s, giving 90.
		endTime = System.DateTime.Now.AddSeconds(restTime) - diffTime;
	}

	public void StopRevivalCountDown()
	{
		if( IsRestTime() ){
			NGUITools.SetActive(windowObject, false);
			GameObject.Destroy(windowObject);
			NGUITools.SetActive(revivalButtonObject, false);
			NGUITools.SetActive(attackSkillButtonObject, true);
			step = STEP.END;
		}
	}

	void UpdateRemainingTime()
	{
		var timeSpan = endTime - (System.DateTime.Now - diffTime);
		// The span to endTime is reduced by this frame's deltaTime; once it is at or below zero
		// the label is pinned to 00:00 and the next Update runs ShowRevivalNow.
		float nextTime = (float)timeSpan.TotalSeconds - Time.deltaTime ;

		if( nextTime <= 0 ){
			SetRemainingTime(0);
			step = STEP.REVIVAL_NOW;
		}
		else{
			SetRemainingTime(nextTime);
		}
	}

	/// <summary>
	/// Blinks the label: alpha falls at 10/3 per second (about 0.3 s from 1 to 0) and rises at 1
	/// per second, reversing at each limit.
	/// </summary>
	void UpdateButtonAlpha()
	{
		float nextAlpha = revivalTimeLabel.color.a;
		if( isBlinkToHide ){
			nextAlpha -= Time.deltaTime * 10f / 3f;
			if( nextAlpha < 0 ){
				nextAlpha = 0;
				isBlinkToHide = false;
			}
		}
		else{
			nextAlpha += Time.deltaTime * 1f;
			if( 1 < nextAlpha ){
				nextAlpha = 1;
				isBlinkToHide = true;
			}
		}
		Color nextColor = new Color(1.0f, 1.0f, 1.0f, nextAlpha);
		revivalTimeLabel.color = nextColor;
	}

	void SetRemainingTime(float nextTime)
	{
		if( nextTime <= 0 ){
			revivalTimeLabel.text = "00:00";
		}
		else if( (int)nextTime != (int)remainingTime ){
			float nextTime2 = (float)System.Math.Ceiling(nextTime);
			int min = (int)(nextTime2 / 60);
			int sec = (int)(nextTime2 - min * 60);
			revivalTimeLabel.text = min.ToString("D2") + ":" + sec.ToString("D2");
		}
		remainingTime = nextTime;
	}

	void ShowRevivalNow()
	{
		// Runs for a single frame because step moves to WAIT at the end, so the handlers below are
		// added once.
		revivalTimeLabel.text = GvGStrings.RevivalNow;
		UIButton button = revivalButtonObject.GetComponent<UIButton>();
		button.isEnabled = true;

		button.tweenTarget.GetComponent<TweenColor>().to = Color.white;
		button.tweenTarget.GetComponent<TweenColor>().enabled = true;

		//長押しメッセージのセット
		UIButtonMessage shq = revivalButtonObject.AddComponent<UIButtonMessage>();
		shq.target = gameObject;
		shq.trigger = UIButtonMessage.Trigger.OnPress;
		shq.functionName = "OnPressButtonWithScale";

		UIButtonMessage shq2 = revivalButtonObject.AddComponent<UIButtonMessage>();
		shq2.target = gameObject;
		shq2.trigger = UIButtonMessage.Trigger.OnRelease;
		shq2.functionName = "OnReleaseButtonWithScale";

		cfButton cfq = revivalButtonObject.AddComponent<cfButton> ();
		// Only a long tap on the enabled button reaches OnClickRevivalNowButton.
		cfq.AddEvent (gameObject, "OnClickRevivalNowButton", cfButton.ButtonTrigger.LongTap);



		isBlinkToHide = true;
		step = STEP.WAIT;
	}

	void OnClickRevivalNowButton(GameObject sender)
	{
		GvGManager.instance.EmitWakeUp();
	}

	bool IsRestTime()
	{
		return (step == STEP.REVIVAL_COUNT_DOWN || step == STEP.REVIVAL_NOW || step == STEP.WAIT);
	}

	public void SetDiffTime( System.DateTime accessTime ){
		diffTime = System.DateTime.Now - accessTime ;
	}
	
	/// <summary>
	/// Skips the rest of the countdown so the next Update runs ShowRevivalNow; ignored outside rest
	/// time.
	/// </summary>
	public void SetEndTime()
	{
		if( !IsRestTime() ) return;
		SetRemainingTime(0);
		step = STEP.REVIVAL_NOW;
	}
}
