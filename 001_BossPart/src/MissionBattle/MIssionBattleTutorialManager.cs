/*
 * Drives battle tutorial steps: it loads the message text, registers talk events with
 * BattleStepManager, and animates a single finger icon that sweeps across target markers.
 * InitTutorialData is the entry point. It fetches the FSM component, starts the asynchronous text
 * load, builds the finger icon under the boss HUD window, disables the pause button and then calls
 * the overridable Init. Talk events open a CaptionWindow whose Next and Close callbacks set
 * isClick, clear the window and fire an optional click hook. Update runs an optional per-frame
 * hook, and MoveFingerIcon is meant to be polled every frame by subclasses.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace MissionBattle
{

public class MIssionBattleTutorialManager : BaseSingleton<MIssionBattleTutorialManager> 
{
	public static bool TutorialFlag = true;

	protected WorldTimeManager worldTimeManager;

	protected GameObject prefFingerIcon;
	protected GameObject fingerIcon;
	public CaptionWindow captionWindow;

	protected bool isClick;
	protected float fingerMoveRatio;

	protected bool isCheckStart = false;

	protected Dictionary<string, object> messageDict;
	public Dictionary<string, object> MessageDict
	{
		get
		{
			if (messageDict == null)
			{
				messageDict = DataSerializer.Deserialize(tutorialMessage);
			}
			return messageDict;
		}
	}

	protected string tutorialMessage;

	protected EventTerm clickedTerm;
	protected Action clickedAction;

	protected EventTerm openedEventTerm;
	protected Action openedAction;

	protected EventTerm updateEventTerm;
	protected Action updateAction;

	protected TutorialSceneFSMEvent fsm;

	/// <summary>
	/// The text load is asynchronous, so tutorialMessage can still be null while Init runs;
	/// MessageDict should only be read once InitTextData has finished.
	/// </summary>
	public void InitTutorialData (Dictionary<string, object> data)
	{
		fsm = GetComponent<TutorialSceneFSMEvent> ();
        Awake();
		StartCoroutine (InitTextData ());
		SetFingerIcon ();

		Init (data);
		worldTimeManager = WorldTimeManager.Instance;
	}

	protected virtual void Init (Dictionary<string, object> data)
	{
	}

	private IEnumerator InitTextData ()
	{
        Debug.Log(Application.streamingAssetsPath + "/tutorial_battle_message.txt");
        using (WWW www = new WWW(Application.streamingAssetsPath + "/tutorial_battle_message.txt"))
        {
			yield return www;
			if (! string.IsNullOrEmpty(www.error)) {
				// A download error is thrown from inside the coroutine, which ends it with
				// tutorialMessage left unset.
				throw new UnityException("www.error : " + www.error);
			}
			tutorialMessage = www.text;
		}

		DebugUtils.Log("tutorialMessage : " + tutorialMessage);
		DebugUtils.Log("char length : " + tutorialMessage.Length);
		yield return null;
	}

	private void SetFingerIcon ()
	{
		prefFingerIcon = ResourceLoader.Load<GameObject> ("Prefabs/Quest/FingerIcon");
        fingerIcon = Instantiate(prefFingerIcon) as GameObject;
        fingerIcon.transform.parent = BossPart.BossHudManager.Instance.panel_window_01.transform;
		fingerIcon.transform.localScale = Vector3.one;
		fingerIcon.transform.localPosition = Vector3.zero;
		fingerIcon.SetActive (false);

		// Disables the pause button as part of tutorial setup; nothing in this class enables it
		// again.
		BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_m_vc.SetBtnPauseEnable (false);
	}

	private void Update ()
	{
		if (updateEventTerm != null && updateAction != null)
		{
			if (updateEventTerm())
			{
				updateAction();
			}
		}
	}

	/// <summary>
	/// Sorts by local x ascending and breaks ties by y descending, e.g. (0,5) comes before (0,2)
	/// and (-1,0) before both.
	/// </summary>
	public static int CompareX(GameObject a, GameObject b)
	{
		Vector3 ap = a.transform.localPosition;
		Vector3 bp = b.transform.localPosition;

		if (ap.x < bp.x)
		{
			return -1;
		}
		else if (ap.x > bp.x)
		{
			return 1;
		}

		if (ap.y > bp.y)
		{
			return -1;
		}
		else if (ap.y < bp.y)
		{
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// Sorts by colour enum value first, so markers of one colour sit next to each other, in
	/// CompareX order within each colour.
	/// </summary>
	public static int CompareColor(GameObject a, GameObject b)
	{
		TargetMark.COLOR ac = a.GetComponent<TargetMark>().marker_color;
		TargetMark.COLOR bc = b.GetComponent<TargetMark>().marker_color;

		if (ac < bc)
		{
			return -1;
		}
		else if (ac > bc)
		{
			return 1;
		}

		return CompareX(a, b);
	}

	/// <summary>
	/// Returns false without moving when fewer than three markers are active or any list entry is
	/// null. Otherwise it sorts the shared marker list in place and advances the cycle by half of
	/// deltaTime, so a full sweep takes about two seconds. It then places the finger on the leg
	/// between the current matching marker and the next entry. COLOR.MAX counts every marker.
	/// </summary>
	protected bool MoveFingerIcon(TargetMark.COLOR listColor = TargetMark.COLOR.MAX)
	{
		List<GameObject> targetMarkerList = BaseSingleton<TargetMarkManager>.Instance.GetTargetMarkerList();
		int targetListCount = 0;
		for (int i = 0; i < targetMarkerList.Count; i++)
		{
			if (listColor == TargetMark.COLOR.MAX ||
				(targetMarkerList[i] != null && targetMarkerList[i].GetComponent<TargetMark>().marker_color == listColor))
			{
				targetListCount++;
			}
		}

		int markerCount =  BaseSingleton<TargetMarkManager>.Instance.GetActiveMarkerCount();
		if (markerCount < 3)
		{
			return false;
		}

		foreach(GameObject marker in targetMarkerList)
		{
			if (marker == null)
			{
				return false;
			}
		}

		fingerIcon.transform.localPosition = Vector3.zero;
		targetMarkerList.Sort(CompareColor);

		fingerMoveRatio = fingerMoveRatio + Time.deltaTime * 0.5f;

		if (fingerMoveRatio > 1.0f)
		{
			// Wraps the cycle back to the start, e.g. 1.1 becomes 0.1.
			fingerMoveRatio = fingerMoveRatio % 1.0f;
		}

		float t = 0.0f;
		// Each leg gets an equal share of the cycle, e.g. four matching markers give three legs of
		// span 1/3.
		float span = 1.0f / (targetListCount - 1);
		int k = 0;

		for (int i=0; i<targetMarkerList.Count; ++i)
		{
			if (listColor != TargetMark.COLOR.MAX &&
				targetMarkerList[i].GetComponent<TargetMark>().marker_color != listColor)
			{
				continue;
			}

			// Index k counts only matching markers, which sit next to each other in the sorted list,
			// so the leg boundaries follow positions among the matching markers.
			if (k + 1 >= targetListCount)
			{
				break;
			}
			if (fingerMoveRatio < span * (k+1))
			{
				Vector3 start = targetMarkerList[i].transform.localPosition;
				Vector3 end   = targetMarkerList[i +1].transform.localPosition;
				Vector3 diff = start - end;
				float diffMax = (diff.x > diff.y) ? diff.x : (diff.y > diff.z) ? diff.y : diff.z;
				// Example: ratio 0.5, span 1/3, k 1 and diffMax 0 give t = (0.5 − 0.333) × 2 ≈
				// 0.33, a third of the way along that leg; a larger diffMax scales t up.
				t = (fingerMoveRatio - span * k) * (diffMax * 0.002f + 2.0f);
				// Linear blend of start and end with t not clamped, so t above 1 places the finger
				// beyond end.
				Vector3 pos = start * (1.0f - t) + end * t;
				fingerIcon.transform.localPosition = pos;
				break;
			}
			k++;
		}

		return true;
	}

	protected void OpenCaptionWindow(List<string> mes_list)
	{
		OpenCaptionWindow(mes_list.ToArray());
	}

	protected void OpenCaptionWindow(params string[] messages)
	{
		captionWindow = gameObject.AddComponent<CaptionWindow>();
		captionWindow.Open(messages, CallbackNext, CallbackClose, 850f, 200f);

		if (openedEventTerm != null && openedAction != null)
		{
			if (openedEventTerm())
			{
				openedAction();
			}
		}
	}

	private void CallbackNext ()
	{
		DebugUtils.Log("next");
		isClick = true;

		if (clickedTerm != null && clickedAction != null)
		{
			if (clickedTerm())
			{
				clickedAction();
			}
		}
	}

	private void CallbackClose ()
	{
		DebugUtils.Log("close");
		Destroy(captionWindow);

		if (clickedTerm != null && clickedAction != null)
		{
			if (clickedTerm())
			{
				clickedAction();
			}
		}

		captionWindow = null;
	}

	/// <summary>
	/// Registers the event with BattleStepManager rather than holding it here. Its main action
	/// resolves keys through MessageDict (unknown keys are shown as is), opens the window, puts the
	/// step manager in WAIT and clears its mainAction so the window opens only once. The end term
	/// passes after at least one click with the window closed; world time is not touched.
	/// </summary>
	protected void SetTalkEvent(BattleStepManager.EventTerm beginTerm, Action endAction, params string[] keys)
	{
		BaseSingleton<BattleStepManager>.Instance.SetEvent(beginTerm,
		() =>
		{
        		isClick = false;
			List<string> keyList = new List<string>();
			foreach (var key in keys)
			{
				if (MessageDict.ContainsKey(key))
					keyList.Add(MessageDict[key].ToString());
				else
					keyList.Add(key);
			}
			OpenCaptionWindow(keyList);
			BaseSingleton<BattleStepManager>.Instance.step = BattleStepManager.STEP.WAIT;
			BaseSingleton<BattleStepManager>.Instance.mainAction = null;
		},
		() =>
		{
			bool ret = isClick && captionWindow == null;
			return ret;
		}, endAction);
	}

	protected void SetTalkEvent(BattleStepManager.EventTerm beginTerm, Action endAction, List<string> keys)
	{
		SetTalkEvent(beginTerm, endAction, keys.ToArray());
	}

	protected void SetOnClickMessageEvent(EventTerm term, Action action)
	{
		clickedTerm = term;
		clickedAction = action;
	}

	protected void SetWindowOpendMessageEvent(EventTerm term, Action action)
	{
		openedEventTerm = term;
		openedAction = action;
	}

	protected void SetUpdateEvent(EventTerm term, Action action)
	{
		updateEventTerm = term;
		updateAction = action;
	}

	public delegate bool EventTerm();

	/// <summary>
	/// Clears the static singleton reference so a later instance can register itself.
	/// </summary>
	private void OnDestroy()
	{
		worldTimeManager = null;

		prefFingerIcon = null;
		fsm = null;

		BaseSingleton<MIssionBattleTutorialManager>.instance = null;
	}
}

}
