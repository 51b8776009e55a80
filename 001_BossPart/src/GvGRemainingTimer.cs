/*
 * Counts down to match end in an mm:ss label, then adds a time-up effect once. StartTimer records
 * the end time and the offset between the local clock and the access time. While in START, each
 * frame recomputes the remaining time from the clock rather than accumulating it. Reaching zero
 * moves to FINISH, which triggers the effect and settles in END. Before StartTimer, the step idles
 * in WAIT.
 */
using UnityEngine;
using System;


public class GvGRemainingTimer : MonoBehaviour
{
    public static GvGRemainingTimer instance { get; private set; }
    public float remainingTime = 0.0f;
    private DateTime matchEndTime;
    private TimeSpan diffTime;

    enum STEP
    {
        INIT,
        WAIT,
        START,
        FINISH,
        END
    }
    private GameObject frontPanelObject;
    private UILabel remainingTimeLabel;
    private STEP step;


    private void Awake()
    {
        instance = this;
        frontPanelObject = GameObject.Find(UIManager.UIFRAME_PATH + "FrontPanel");
        remainingTimeLabel = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Top/TimeLabel").GetComponent<UILabel>();
        step = STEP.WAIT;
    }
    

    private void Start()
    {
        step = STEP.INIT;
    }
    
    public void StartTimer(DateTime matchBeginTime,DateTime matchEndTime, DateTime accessTime) {
        // Local now minus access time, so DateTime.Now minus diffTime tracks the access-time
        // clock; a local clock 5 s ahead gives 5 s.
        diffTime = DateTime.Now - accessTime;
        this.matchEndTime = matchEndTime;
        TimeSpan timeSpan = matchEndTime - matchBeginTime;
        // A negative match duration goes straight to the time-up effect.
        if (timeSpan.TotalSeconds < 0) {
            step = STEP.FINISH;
        }
        else {
            remainingTime = (float) timeSpan.TotalSeconds;
            step = STEP.START;
        }
    }
    

    private void Update()
    {
        switch (step) {
            case STEP.INIT:
                step = STEP.WAIT;
                break;
            
            case STEP.WAIT:
                break;

            case STEP.START:
                UpdateRemainingTime();
                break;
            
            case STEP.FINISH:
                StartTimeUpEffect();
                step = STEP.END;
                break;

            case STEP.END:
                break;
        }
    }


    private void UpdateRemainingTime()
    {
        TimeSpan timeSpan = matchEndTime - (DateTime.Now - diffTime);
        // One frame's deltaTime is subtracted on top of the clock-based remainder.
        float nextTime = (float)timeSpan.TotalSeconds - Time.deltaTime;
        if (nextTime <= 0) {
            SetRemainingTime(0);
            step = STEP.FINISH;
        }
        else {
            SetRemainingTime(nextTime);
        }
    }


    private void SetRemainingTime(float nextTime)
    {
        if (nextTime <= 0) {
            remainingTimeLabel.text = "00:00";
        }
        else if ((int)nextTime != (int)remainingTime) {
            float ceiledTime = (float)Math.Ceiling(nextTime);
            int min = (int)(ceiledTime / 60);
            int sec = (int)(ceiledTime - (min * 60));
            remainingTimeLabel.text = min.ToString("D2") + ":" + sec.ToString("D2");
        }

        remainingTime = nextTime;
    }
    
    
    private void StartTimeUpEffect()
    {
        GvGTimeUpEffect timeUpEffect = gameObject.AddComponent<GvGTimeUpEffect>();
        timeUpEffect.StartEffect(frontPanelObject);
    }

    /// <summary>
    /// Recomputes the clock offset from a new access time without restarting the countdown.
    /// </summary>
    public void SetDiffTime(DateTime accessTime)
    {
        diffTime = DateTime.Now - accessTime;
    }
}
