using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Leads the first-play tutorial from one step to the next: at the end of each step it asks the
/// server for the tutorial's save point and opens the scene, or the web page, the server names.
/// It lives across the tutorial's scenes until the save point is broken on the first My Page visit.
/// </summary>
public class TutorialStepManager : BaseSingleton<TutorialStepManager>
{
	private bool isChecking = false;

	protected override void Awake()
	{
		base.Awake();
		if (instance == this)
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	/// <summary>
	/// The current step is done; a second call before the answer does nothing.
	/// </summary>
	public void Check()
	{
		if (isChecking)
		{
			return;
		}
		isChecking = true;
		BaseSingleton<GameApiManager>.Instance.GetTutorialSavePoint(OnSavePoint, error =>
		{
			DebugUtils.LogError("TutorialStepManager: " + error);
			isChecking = false;
		});
	}

	public void ClearCheckableFlag()
	{
		isChecking = false;
	}

	/// <summary>
	/// The tutorial is over: the manager goes away with its save point.
	/// </summary>
	public static void BreakSavePoint()
	{
		if (instance != null)
		{
			Destroy(instance.gameObject);
			instance = null;
		}
	}

	private void OnSavePoint(object result)
	{
		isChecking = false;
		Dictionary<string, object> dic = ((JsonWrapper)result).Dic;
		// The step the tutorial's My Page and mission result show.
		BaseSingleton<GameWork>.Instance.mypage_work.tutorial_type = (MyPageWork.TUTORIAL_TYPE)dic.GetObject<int>("tutorial_type", false);
		string url = dic.GetObject<string>("url");
		if (!string.IsNullOrEmpty(url))
		{
			BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.BaseURL + url;
			TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW, false);
			return;
		}
		string scene = dic.GetObject<string>("scene");
		if (!string.IsNullOrEmpty(scene))
		{
			// A scene that opens on one of its pages is entered as My Page's screens are: into its
			// history with that page, which the scene reads.
			string page = dic.GetObject<string>("page");
			if (!string.IsNullOrEmpty(page))
			{
				MyPageSceneManager.PushScene(scene, page);
			}
			TFSceneManager.ChangeScene(scene, false);
		}
	}
}
