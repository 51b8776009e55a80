/*
 * Shows a truce countdown window over the battle background. StartTruce stores the end time and
 * enters BELT_EFFECT; Update waits there while a BeltEffect added by StartCrushEffect still
 * exists, then StartTruceCountDown shows the window and background and UpdateRemainingTime counts
 * toward endTime. After zero a 1.5 s buffer runs, finishedDelegate fires, both objects are hidden
 * and the step stays at END.
 */
using UnityEngine;

public class TruceTimeController : MonoBehaviour
{
	public delegate void TimerFinishedDelegate();
	public TimerFinishedDelegate finishedDelegate;

	enum STEP{
		INIT,
		WAIT,
		BELT_EFFECT,
		START,
		FINISH,
		END,
	};
	/// <summary>
	/// IsTruce is true for BELT_EFFECT, START and FINISH, so StartTruce is ignored while any of
	/// these runs.
	/// </summary>
	STEP step;

	GameObject rootPanelObject;

	GameObject panelObject;
	GameObject bgTextureObj;
	UILabel remainingTimeLabel;

	float remainingTime;
	System.DateTime endTime;
	System.TimeSpan diffTime;

	BeltEffect be;

	float restTimeSecond;
	float finishTime;

	/// <summary>
	/// Seconds spent in FINISH after the count reaches zero before finishedDelegate is called.
	/// </summary>
	readonly float BUFFER_TIME = 1.5f;

	bool truceStart ;			// バトルが開始できるか

	void Awake()
	{
		rootPanelObject = GameObject.Find( UIManager.UIFRAME_PATH + "BackPanel" );

		//ポップアップ生成
		GameObject windowPrefab = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/TruceTimeWindow");
		panelObject = GameObject.Instantiate(windowPrefab) as GameObject;
		panelObject.transform.parent = rootPanelObject.transform;
		panelObject.transform.localScale = Vector3.one;
		panelObject.transform.localPosition = windowPrefab.transform.localPosition;
		windowPrefab = null;

		GameObject mainPanel = GameObject.Find( UIManager.UIFRAME_PATH + "MainPanel" );
		bgTextureObj = mainPanel.transform.FindChild("BGTexture").gameObject;
		remainingTimeLabel = panelObject.transform.FindChild("TimeLabel").GetComponent<UILabel>();
		NGUITools.SetActive(panelObject, false);
		bgTextureObj.SetActive( false );
		truceStart = false ;
	}

	void Start()
	{
		step = STEP.INIT;
	}

	void Update()
	{
		switch(step){
		case STEP.INIT:
			step = STEP.WAIT;
			break;

		case STEP.WAIT:
			break;

		case STEP.BELT_EFFECT:
			// be compares equal to null once Unity destroys the belt component, and stays null if
			// StartCrushEffect was never called, so the countdown then starts on the next frame.
			if( be == null ) StartTruceCountDown(restTimeSecond);
			break;

		case STEP.START:
			UpdateRemainingTime();
			break;

		case STEP.FINISH:
			UpdateFinishTime();
			break;

		case STEP.END:
			// Repeated every frame in END, so GetTruceStart reports false once the truce has
			// finished or been stopped.
			truceStart = false ;
			break;
		}
	}

	void UpdateRemainingTime()
	{
		var timeSpan = endTime - (System.DateTime.Now - diffTime);
		float nextTime = (float)timeSpan.TotalSeconds - Time.deltaTime ;

		if( nextTime <= 0 ){
			// Passing -1 makes the whole-second part differ from any remaining value in [0,1),
			// forcing a final 00:00 redraw.
			SetRemainingTime(-1);
			finishTime = BUFFER_TIME;
			step = STEP.FINISH;
		}else{
			SetRemainingTime(nextTime);
		}
	}

	void UpdateFinishTime()
	{
		finishTime -= Time.deltaTime;

		if( finishTime <= 0 ){
			if( finishedDelegate != null ){
				finishedDelegate();
			}
			NGUITools.SetActive(panelObject, false);
			bgTextureObj.SetActive( false );

			step = STEP.END;
		}
	}

	void SetRemainingTime(float nextTime)
	{
		// Example: going from 61.2 to 60.9 changes the integer part, the value rounds up to 61 and
		// the label reads 01:01.
		if( (int)nextTime != (int)remainingTime ){
			if( nextTime < 0 ){
				nextTime = 0;
			}
			float nextTime2 = (float)System.Math.Ceiling(nextTime);
			int min = (int)(nextTime2 / 60);
			int sec = (int)(nextTime2 - min * 60);
			remainingTimeLabel.text = min.ToString("D2") + ":" + sec.ToString("D2");
		}
		remainingTime = nextTime;
	}


	// 休戦エフェクト表示から行う
	public void StartTruce(float restTimeSecond, System.TimeSpan diffTime)
	{
		this.diffTime = diffTime;

		// diffTime is stored before this check, so a call during a truce still updates the offset.
		if( IsTruce() ) return ;

		this.restTimeSecond = restTimeSecond;
		endTime = System.DateTime.Now.AddSeconds(restTimeSecond) - diffTime;

		// 休戦エフェクト開始
		step = STEP.BELT_EFFECT;

	}

	public void SetEndTime(float restTimeSecond, System.TimeSpan diffTime)
	{
		this.diffTime = diffTime;
		endTime = System.DateTime.Now.AddSeconds(restTimeSecond) - diffTime;
	}

	// エフェクトを出さない場合はStopTruceCountTimeを呼ぶ
	public void StartCrushEffect( long ownCapitalHP )
	{
		be = this.gameObject.AddComponent<BeltEffect>();
		BeltEffect.TYPE type;
		if( ownCapitalHP <= 0 ){
			type = BeltEffect.TYPE.MY_CAPITAL_CRUSH;
		}
		else{
			type = BeltEffect.TYPE.RIVAL_CAPITAL_CRUSH;
		}
		be.Init( type, rootPanelObject );
	}

	public void StartTruceCountDown(float restTimeSecond)
	{
		// この時点でbgについているUITexturのmainTextureはnullのはずなので、改めて設定する
		UITexture tex = bgTextureObj.GetComponent<UITexture>();
		if( tex.mainTexture == null ){
			var mainTex = ResourceLoader.Load<Texture>("Textures/bg/bg_fleet_6", ResourceLoader.LoadType.Bundle);
			tex.mainTexture = mainTex;
		}
		// Only the sign of restTimeSecond matters past this point; the running count reads endTime
		// set by StartTruce or SetEndTime.
		var nowDateTime = System.DateTime.Now - diffTime;
		var endDateTime = nowDateTime.AddSeconds(restTimeSecond);
		if( endDateTime < nowDateTime ){
			DebugUtils.Log("endDateTime:" + endDateTime + ", nowTime:" +nowDateTime);
			step = STEP.END;
			return ;
		}

		NGUITools.SetActive(panelObject, true);
		bgTextureObj.SetActive( true );
		var newtime = (float)(endDateTime - nowDateTime).TotalSeconds;
		SetRemainingTime(newtime);
		step = STEP.START;
		truceStart = true ;
	}

	public void StopTruceCountTime()
	{
		step = STEP.END;
	}

	public bool IsTruce()
	{
		return (step == STEP.BELT_EFFECT || step == STEP.START || step == STEP.FINISH );
	}

	void OnDemoClick(GameObject sender)
	{
		StartTruceCountDown(3);
	}

	public void SetDiffTime( System.DateTime accessTime ){
		diffTime = System.DateTime.Now - accessTime ;
	}
	
	public void SetEndTime()
	{
		SetRemainingTime(-1);
		// A zero buffer makes the next FINISH update call finishedDelegate at once.
		finishTime = 0;
		step = STEP.FINISH;
	}
	
	public bool GetTruceStart()
	{
		return truceStart ;
	}
	
}
