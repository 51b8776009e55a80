using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Stops and restarts the battle's world time (Time.timeScale); a timed stop calls back after the
/// given real seconds.
/// </summary>
public class WorldTimeManager : MonoBehaviour
{
	// Near-zero rather than zero, as BossContinueWindow stops time: MessageWindow (the tutorials'
	// captions) counts its closing waits in Time.deltaTime against durations scaled by
	// Time.timeScale, which never pass at a scale of exactly zero.
	public const float STOP_TIME = 0.00001f;

	private static WorldTimeManager _instance;
	private float defaultTimeScale = 1f;
	private Coroutine stopTimer;

	public static WorldTimeManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("WorldTimeManager").AddComponent<WorldTimeManager>();
			}
			return _instance;
		}
	}

	public static WorldTimeManager instance
	{
		get { return Instance; }
	}

	public bool IsStop { get; private set; }

	public void SetStopTime()
	{
		CancelTimer();
		if (!IsStop)
		{
			defaultTimeScale = Time.timeScale;
			IsStop = true;
		}
		Time.timeScale = STOP_TIME;
	}

	/// <summary>
	/// Stops time, and after seconds of real time calls onEnd (time stays stopped).
	/// </summary>
	public void SetStopTime(float seconds, Action onEnd)
	{
		SetStopTime();
		stopTimer = StartCoroutine(WaitRealTime(seconds, onEnd));
	}

	public void SetDefaultTime()
	{
		CancelTimer();
		if (IsStop)
		{
			Time.timeScale = defaultTimeScale;
			IsStop = false;
		}
	}

	private IEnumerator WaitRealTime(float seconds, Action onEnd)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
		{
			yield return null;
		}
		stopTimer = null;
		if (onEnd != null)
		{
			onEnd();
		}
	}

	private void CancelTimer()
	{
		if (stopTimer != null)
		{
			StopCoroutine(stopTimer);
			stopTimer = null;
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
