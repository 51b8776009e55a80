/*
 * Base component for tutorial scenes: it loads the tutorial message table from streaming assets,
 * opens caption windows built from message keys and moves a finger hint icon across target
 * markers. Subclasses chain steps by registering talk events with BossBattleStepManager; each
 * opens a caption when its begin condition holds and sets the step to WAIT, and its end condition
 * turns true only after a click and the window's close, when the end action can register the next
 * step. Three optional condition/action pairs hook window opening, each click and every frame. The
 * text loads asynchronously, so subclasses wait for tutorialMessage before reading MessageDict.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MissionBattle;
using BossPart;

public class TutorialManager : BaseSingleton<TutorialManager> {

	protected GameObject prefFingerIcon;
	protected GameObject fingerIcon;
	public CaptionWindow captionWindow;
	/// <summary>
	/// Set by the Next and Close callbacks and cleared when each talk opens, so an end check only
	/// counts clicks on the current window.
	/// </summary>
	protected bool isClick = false;
	protected float fingerMoveRatio = 0f;
	protected bool isCheckStart;
	protected System.Collections.Generic.Dictionary<string, object> messageDict;

	protected string tutorialMessage;
	
	/// <summary>
	/// Deserialized on first read and then cached for good, so it must not be read before
	/// AwakeEvent has stored the downloaded text.
	/// </summary>
	public Dictionary<string, object> MessageDict {
		get {
			if(messageDict == null) {
				messageDict = DataSerializer.Deserialize(tutorialMessage);
			}
			return messageDict;
		}
	}
	
	protected TutorialManager.EventTerm clickedTerm;
	protected System.Action clickedAction;

	protected TutorialManager.EventTerm openedEventTerm;
	protected System.Action openedAction;

	protected TutorialManager.EventTerm updateEventTerm;
	protected System.Action updateAction;

	public bool isEnemyMoveWait = false;

	protected TutorialSceneFSMEvent fsm;

	// Use this for initialization
	protected override void Awake ()
	{
		fsm = GetComponent<TutorialSceneFSMEvent>();
		base.Awake ();
		StartCoroutine(AwakeEvent());
	}
	
	private IEnumerator AwakeEvent() {
		Debug.Log(Application.streamingAssetsPath +"/tutorial_battle_message.txt");
		using (WWW www = new WWW (Application.streamingAssetsPath +"/tutorial_battle_message.txt")) {
			yield return www;
			// On a load error the coroutine ends by throwing, tutorialMessage stays null, and
			// subclass loops waiting for it never finish.
			if(!string.IsNullOrEmpty(www.error)) {
				throw new UnityException("www.error : "+www.error);
			}
			tutorialMessage = www.text;
		}
		DebugUtils.Log("tutorialMessage : "+tutorialMessage);
		DebugUtils.Log("char length : "+tutorialMessage.Length);
		yield return null;
	}
	
	// Use this for initialization
	protected virtual void Start () {
		//! 手書きアイコン
		prefFingerIcon = ResourceLoader.Load<GameObject>("Prefabs/Quest/FingerIcon", false, false);
		fingerIcon = (GameObject)Instantiate(prefFingerIcon);
		fingerIcon.transform.parent = GameObject.Find(UIManager.UIFRAME_PATH+"TutorialPanel").transform;
		fingerIcon.transform.localScale = Vector3.one;
		fingerIcon.transform.localPosition = Vector3.zero;
		fingerIcon.SetActive(false);

		//! 戦闘スタート待ち
		MissionBattleManager.Instance.IsPause = false;
	}
	
	void Update() {
		if(updateEventTerm != null && updateAction != null && updateEventTerm()) {
			updateAction();
		}
	}

	/// <summary>
	/// Orders by x ascending and breaks ties by y descending: for a at (10, 5) and b at (10, 8) it
	/// returns 1, so b sorts first.
	/// </summary>
	public static int CompareX(GameObject a, GameObject b) {
		Vector3 a_pos = a.transform.localPosition;
		Vector3 b_pos = b.transform.localPosition;
		if(a_pos.x < b_pos.x) {
			return -1;
		} else if(a_pos.x > b_pos.x) {
			return 1;
		} else if(a_pos.y > b_pos.y) {
			return -1;
		} else if(a_pos.y < b_pos.y) {
			return 1;
		} else {
			return 0;
		}
	}

	public static int CompareColor(GameObject a, GameObject b) {
		Element.ELEMENT a_color = a.GetComponent<BossTargetMark>().marker_color;
		Element.ELEMENT b_color = b.GetComponent<BossTargetMark>().marker_color;
		if(a_color < b_color) {
			return -1;
		} else if(a_color > b_color) {
			return 1;
		} else {
			return CompareX(a, b);
		}
	}
	 
	/// <summary>
	/// Returns false when fewer than two markers are active or any list entry is null or destroyed,
	/// so a caller can end a step on !MoveFingerIcon(); otherwise it advances the icon along the
	/// colour-sorted markers and returns true. The default MAX counts markers of every colour.
	/// </summary>
	protected bool MoveFingerIcon(Element.ELEMENT listColor = Element.ELEMENT.MAX) {
		List<GameObject> markerList = BossTargetMarkManager.Instance.GetTargetMarkerList();

		int marker_num_per_color = 0; 
		for(int i = 0 ; i < markerList.Count ; i++) {
			if(listColor == Element.ELEMENT.MAX || (markerList[i] != null && markerList[i].GetComponent<BossTargetMark>().marker_color == listColor)) {
				marker_num_per_color++;
			}
		}

		int activeMarkerCount = BossTargetMarkManager.Instance.GetActiveMarkerCount();
		if(activeMarkerCount < 2) {
			return false;
		}

		foreach(GameObject marker in markerList) {
			if(marker == null) {
				return false;
			}
		}

		fingerIcon.transform.localPosition = Vector3.zero;
		markerList.Sort(CompareColor);
		fingerMoveRatio += Time.deltaTime * 0.5f;

		// A loop lasts a third of a unit per marker and the ratio grows by half the frame time, so
		// with three markers r is 1 and a loop takes 2 seconds before the modulo wraps it.
		float r = 0.33333334f * marker_num_per_color;
		if(fingerMoveRatio > r) {
			fingerMoveRatio = fingerMoveRatio % r;
		}

		// 次の座標までの割合に変換
		float ratio = 0f;
		// Each gap between neighbouring markers gets r / (n - 1) of the loop: with three markers
		// ratio1 is 0.5, and a fingerMoveRatio of 0.7 falls in the second gap with 0.2 of
		// progress.
		float ratio1 = r / (marker_num_per_color - 1);
		int k = 0;
		for(int i = 0 ; i < markerList.Count ; i++) {
			if(listColor != Element.ELEMENT.MAX && markerList[i].GetComponent<BossTargetMark>().marker_color != listColor) {
				continue;
			}
			// The index k counts only the markers of that colour, which sit next to each other in
			// the sorted list, so the segment bounds use positions within that colour.
			if(k + 1 >= marker_num_per_color) {
				break;
			}
			if(fingerMoveRatio < ratio1 * (k + 1)) {
				Vector3 from_pos = markerList[i].transform.localPosition;
				Vector3 to_pos = markerList[i + 1].transform.localPosition;
				Vector3 distance = (from_pos - to_pos);
				// diff is distance.x when it exceeds distance.y, otherwise the larger of y and z;
				// it scales the progress, e.g. diff 100 gives a factor of 2.2, so progress 0.2
				// becomes ratio 0.44, and the ratio is not clamped to 1.
				float diff = distance.x > distance.y ? distance.x : (distance.y > distance.z ? distance.y : distance.z);
				ratio = (fingerMoveRatio - ratio1 * k) * (diff * 0.002f + 2f);
				Vector3 newPos = from_pos * (1f - ratio) + to_pos * ratio;
				fingerIcon.transform.localPosition = newPos;
				break;
			}
			k++;
		}
		return true;
	}

	protected void OpenCaptionWindow(List<string> mes_list) {
		OpenCaptionWindow(mes_list.ToArray());
	}

	protected void OpenCaptionWindow(params string[] messages) {
		captionWindow = gameObject.AddComponent<CaptionWindow>();
		captionWindow.Open(messages,
							CallbackNext,
							CallbackClose,
		                   	850, 200);
		if(openedEventTerm != null && openedAction != null &&  openedEventTerm()) {
			openedAction();
		}
	}

	private void CallbackNext() {
		DebugUtils.Log("next");
		isClick = true;
		if(clickedTerm != null && clickedAction != null &&  clickedTerm()) {
			clickedAction();
		}
	}

	/// <summary>
	/// The click hook runs before the field is set to null, and Unity only destroys the component
	/// at frame end, so a hook testing captionWindow != null still passes on Close; nulling the
	/// field afterwards is what lets a talk's end condition succeed.
	/// </summary>
	private void CallbackClose() {
		DebugUtils.Log("close");
		Destroy(captionWindow);
		if(clickedTerm != null && clickedAction != null && clickedTerm()) {
			clickedAction();
		}
		captionWindow = null;
	}

	/// <summary>
	/// The main action clears isClick, maps each key to its message text, falling back to the key
	/// itself when the table lacks it, opens the window, sets the step to WAIT and clears the
	/// manager's mainAction.
	/// </summary>
	protected void SetTalkEvent(BossBattleStepManager.EventTerm beginTerm, System.Action endAction, params string[] keys) {
		BossBattleStepManager.Instance.SetEvent(
			beginTerm,
		    () => {
				isClick = false;
				List<string> mes_list = new List<string>();
				foreach(string key in keys) {
					if(MessageDict.ContainsKey(key)) {
						mes_list.Add(MessageDict[key].ToString());
					} else {
						mes_list.Add(key);
					}
				}
				OpenCaptionWindow(mes_list);
				BossBattleStepManager.Instance.step = BossBattleStepManager.STEP.WAIT;
				BossBattleStepManager.Instance.mainAction = null;
			},
			() => {
				return (isClick && captionWindow == null);
			},
		    endAction
		);
	}

	protected void SetTalkEvent(BossBattleStepManager.EventTerm beginTerm, System.Action endAction, List<string> keys) {
		SetTalkEvent(beginTerm, endAction, keys.ToArray());
	}

	/// <summary>
	/// Each setter replaces the previous pair; the subclasses' click actions null both fields so
	/// they run on a single click.
	/// </summary>
	protected void SetOnClickMessageEvent(TutorialManager.EventTerm term, System.Action action) {
		clickedTerm = term;
		clickedAction = action;
	}

	protected void SetWindowOpendMessageEvent(TutorialManager.EventTerm term, System.Action action) {
		openedEventTerm = term;
		openedAction = action;
	}

	protected void SetUpdateEvent(TutorialManager.EventTerm term, System.Action action) {
		updateEventTerm = term;
		updateAction = action;
	}
	
	public delegate bool EventTerm();
}
