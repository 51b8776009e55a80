/*
 * Runs a scripted mission-select walkthrough whose steps are methods called by the state machine
 * inherited from BaseFSMEvents. Each step shows or hides panels, pointer fingers and the message
 * window, then either advances with GoNext or sends a named event (GO_SKIP, GO_LOOP, GO_CLOSE).
 * Start copies the static m_TutorialSw flag into m_swTrial and clears it, and most steps branch on
 * that copy. SetScene keeps the title, the message text and the active scene object on one shared
 * index, and GotoMission stores a fixed mission URL and switches to the web view scene.
 */
using System.Collections;
using UnityEngine;

public class TutorialMissionSelectManager : BaseFSMEvents
{
	private const int NUM_AREA_SELECT = 0;

	private const int NUM_STAGE_SELECT = 1;

	private const int NUM_PARTY_SELECT = 2;

	private const int NUM_MAP_SELECT = 3;

	public GameObject[] btns;

	public GameObject[] fingers;

	public GameObject[] selectPanel;

	public GameObject backgroundBlack;

	public GameObject backgroundTouch;

	public GameObject naviChara;

	public GameObject btnBackObj;

	public GameObject btnMenuObj;

	public UISprite messageWindow;

	public UILabel messageWindowLabel;

	public UITexture m_menuTexture;

	private bool m_swTrial;

	public UILabel m_missionName;

	public UILabel m_missionParam;

	public UITexture[] charIcon0;

	public UITexture[] charIcon1;

	public UITexture[] charIcon2;

	public UITexture[] charIcon3;

	public UITexture[] charIcon4;

	public UITexture[] shipIcons;

	private bool touchEnable;

	private int m_messageCnt;

	private string m_userName;

	public GameObject[] scene;

	public GameObject[] listBtns;

	public UILabel titleLabel;

	public UILabel messageLabel;

	/// <summary>
	/// Read once by Start, which copies it into m_swTrial and resets it to false, so a true value
	/// affects only the next Start.
	/// </summary>
	public static bool m_TutorialSw = false;

	/// <summary>
	/// Indexed by SetScene together with messageLabels and scene, so all three must line up for
	/// indices 0 to 3, the range the NUM_ constants name.
	/// </summary>
	private static readonly string[] titleLabels = new string[]
	{
		"ミッション選択",
		"飛行訓練",
		"出撃部隊 選択",
		"ミッション選択"
	};

	private static readonly string[] messageLabels = new string[]
	{
		"ミッションフラグを選択してください",
		"出撃する訓練を選択してください。",
		"ミッションに出撃させる部隊を選択してください。",
		"連盟から発せられたミッションを実行します"
	};

	/// <summary>
	/// One entry is shown per GuideSetMessageBase call, with every "&lt;username&gt;" replaced by
	/// m_userName; the entry count is what GuideCountMessage compares against.
	/// </summary>
	private static readonly string[] messageTalk = new string[]
	{
		"<username>、忙しいのに来てくれてありがとう\n今日は<username>に特別レッスンをさせてほしいの",
		"ミッションの敵艦隊が、\n今までとは違った艦隊を組んでいることが確認されたの",
		"これからは、今までとはだいぶ違う戦い方が必要になるよ",
		"最近の<username>、すっかり頼もしいし、訓練なんていらないかなぁって思ったんだけど……",
		"やっぱり、慣れない戦いで<username>が苦戦しちゃったら、ヤだし…",
		"ね？少しだけ、特別訓練の時間くれないかな？",
		"船員は、連盟に加盟する新人さんたちに協力してもらうからね。\nじゃあこの訓練機に乗って、早速行ってみよう！"
	};

	protected override void Awake()
	{
		AtlasUtil.CheckAndSetAllMaterialTexture();
		MypageNguiSetting.ResizeScreen();
	}

	private void Start()
	{
		// Scene 3 is shown first, whichever branch Start takes below.
		SetScene(3);
		messageWindow.gameObject.SetActive(false);
		TutorialTextureReatacher.ReattachCharIconTexture(charIcon0, TutorialTextureReatacher.CharId[0]);
		TutorialTextureReatacher.ReattachCharIconTexture(charIcon1, TutorialTextureReatacher.CharId[1]);
		TutorialTextureReatacher.ReattachCharIconTexture(charIcon2, TutorialTextureReatacher.CharId[2]);
		TutorialTextureReatacher.ReattachCharIconTexture(charIcon3, TutorialTextureReatacher.CharId[3]);
		TutorialTextureReatacher.ReattachCharIconTexture(charIcon4, TutorialTextureReatacher.CharId[4]);
		TutorialTextureReatacher.ReattachShipTexture(shipIcons, TutorialTextureReatacher.ShipId[0]);
		// Falls back to an empty name when the manager, the user or the name is null, so the
		// placeholder replacement always has a string.
		if (BaseSingleton<UserDataManager>.Instance != null && BaseSingleton<UserDataManager>.Instance.User != null && BaseSingleton<UserDataManager>.Instance.User.Name != null)
		{
			m_userName = BaseSingleton<UserDataManager>.Instance.User.Name;
		}
		else
		{
			m_userName = string.Empty;
		}
		m_swTrial = m_TutorialSw;
		m_TutorialSw = false;
		if (m_swTrial)
		{
			if (m_menuTexture != null)
			{
				m_menuTexture.mainTexture = ResourceLoader.Load<Texture2D>("Textures/Mission/MissionAirspace/mission_airspace100", true, false);
			}
			m_missionName.text = "[abe4ff]ミッション0\n[-]ハルの特別レッスン";
			m_missionParam.text = "1/1";
			btnBackObj.SetActive(true);
			btnMenuObj.SetActive(true);
			GoNext();
		}
		else
		{
			// Without the trial flag, GO_SKIP moves the state machine past the guided steps.
			fsm.SendEvent("GO_SKIP");
		}
	}

	private void MapOpenMessageWindow()
	{
		// In the trial branch these prompts are skipped and the window is left untouched.
		if (m_swTrial)
		{
			fsm.SendEvent("GO_SKIP");
			return;
		}
		messageWindowLabel.text = "マップ上のミッションフラグをタップしてみて";
		messageWindow.gameObject.SetActive(true);
		backgroundTouch.SetActive(true);
	}

	private void WorldOpenMessageWindow()
	{
		if (m_swTrial)
		{
			fsm.SendEvent("GO_SKIP");
			return;
		}
		messageWindowLabel.text = "（仮）出撃する空域を選択してみて";
		messageWindow.gameObject.SetActive(true);
		backgroundTouch.SetActive(true);
	}

	private void MapCloseMessageWindow()
	{
		backgroundTouch.SetActive(false);
	}

	private void WorldCloseMessageWindow()
	{
		backgroundTouch.SetActive(false);
	}

	/// <summary>
	/// The trial branch shows only panel 2, the other branch panels 0 and 1. After SetScene, one
	/// frame passes before the list buttons slide to local x 0, each starting 0.05 s after the
	/// last. With four buttons the loop takes 0.2 s, and the last 0.5 s tween ends before the 0.6 s
	/// wait runs out and GoNext fires.
	/// </summary>
	private IEnumerator MapTouchFlag()
	{
		if (m_swTrial)
		{
			selectPanel[0].SetActive(false);
			selectPanel[1].SetActive(false);
			selectPanel[2].SetActive(true);
		}
		else
		{
			selectPanel[0].SetActive(true);
			selectPanel[1].SetActive(true);
			selectPanel[2].SetActive(false);
		}
		SetScene(1);
		yield return new WaitForEndOfFrame();
		GameObject[] buttons = listBtns;
		foreach (GameObject button in buttons)
		{
			LeanTween.moveLocalX(button, 0f, 0.5f).setEase(LeanTweenType.easeOutExpo);
			yield return new WaitForSeconds(0.05f);
		}
		yield return new WaitForSeconds(0.6f);
		GoNext();
	}

	private IEnumerator WorldTouchPanel()
	{
		SetScene(0);
		yield return new WaitForEndOfFrame();
		GameObject[] buttons = listBtns;
		foreach (GameObject button in buttons)
		{
			LeanTween.moveLocalX(button, 0f, 0.5f).setEase(LeanTweenType.easeOutExpo);
			yield return new WaitForSeconds(0.05f);
		}
		yield return new WaitForSeconds(0.6f);
		GoNext();
	}

	private void ListShowFinger()
	{
		SetFingerPosition(0);
		fingers[0].SetActive(true);
		backgroundBlack.SetActive(true);
	}

	/// <summary>
	/// Finger 1 is placed here so that SelectShowFinger01 only has to activate it.
	/// </summary>
	private void ListTouchButton()
	{
		fingers[0].SetActive(false);
		SetScene(2);
		SetFingerPosition(1);
		GoNext();
	}

	private void SelectShowFinger01()
	{
		fingers[1].SetActive(true);
	}

	private void SelectTouchTroop()
	{
		fingers[1].SetActive(false);
	}

	private void SelectShowFinger02()
	{
		SetFingerPosition(2);
		fingers[2].gameObject.SetActive(true);
	}

	/// <summary>
	/// The trial branch returns to scene 0 and continues, while the other branch leaves through
	/// GotoMission.
	/// </summary>
	private void SelectTouchMissionButton()
	{
		if (m_swTrial)
		{
			SetScene(0);
			messageWindow.gameObject.SetActive(false);
			GoNext();
		}
		else
		{
			GotoMission();
			fsm.SendEvent("GO_SKIP");
		}
	}

	private void GuideOpenMessageWindow()
	{
		messageWindowLabel.text = string.Empty;
		m_messageCnt = 0;
		messageWindow.gameObject.SetActive(true);
		naviChara.gameObject.SetActive(true);
	}

	private void GuideSetMessage()
	{
		StartCoroutine(GuideSetMessageBase());
	}

	private IEnumerator GuideSetMessageBase()
	{
		m_missionName.text = null;
		yield return new WaitForEndOfFrame();
		// m_messageCnt is read before it is incremented, so the state machine must route to
		// GO_CLOSE before the count reaches messageTalk.Length, or this index runs past the array.
		string talk = messageTalk[m_messageCnt].Replace("<username>", m_userName);
		messageWindowLabel.text = talk;
		m_messageCnt++;
		backgroundTouch.SetActive(true);
		m_missionName.text = "[abe4ff]ミッション0\n[-]ハルの特別レッスン";
	}

	private void GuideCountMessage()
	{
		// With seven lines, the seventh call leaves the count at 7, which sends GO_CLOSE; any
		// lower count sends GO_LOOP to show the next line.
		if (m_messageCnt >= messageTalk.Length)
		{
			fsm.SendEvent("GO_CLOSE");
		}
		else
		{
			fsm.SendEvent("GO_LOOP");
		}
	}

	private void PlaySESelect()
	{
		if (!(SoundManager.Instance == null))
		{
			SoundManager.PlaySelectSound();
		}
	}

	private void PlaySEDecide()
	{
		SoundManager.PlayDecideSound();
	}

	private void SetScene(int index)
	{
		// Only scene[index] stays active, and index must be valid in both label arrays.
		titleLabel.text = titleLabels[index];
		messageLabel.text = messageLabels[index];
		for (int i = 0; i < scene.Length; i++)
		{
			scene[i].SetActive(i == index);
		}
	}

	private void SetFingerPosition(int index)
	{
		// fingers and btns share indices, so finger n is moved onto button n.
		fingers[index].transform.position = btns[index].transform.position;
	}

	private void GuideCloseMessageWindow()
	{
		GotoMission();
	}

	private void GotoMission()
	{
		// tutorial_type is "3" in the trial branch and "2" otherwise, and the space, mission,
		// stage and party IDs are fixed.
		BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.BaseURL + "/mission/connect?space_id=100&mission_id=1001&stage_id=10012&party_id=1001&tutorial_type=" + (m_swTrial ? "3" : "2");
		TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW, false);
	}

	public void TouchNext()
	{
		// Touches are ignored until TouchEnable(true) is called. In the trial branch an accepted
		// touch also hides the back and menu buttons that Start showed.
		if (touchEnable)
		{
			if (m_swTrial)
			{
				btnBackObj.SetActive(false);
				btnMenuObj.SetActive(false);
			}
			GoNext();
		}
	}

	private void TouchEnable(bool value)
	{
		touchEnable = value;
	}

	public void OnBackMyPage()
	{
		TFSceneManager.ChangeScene("MyPage", false);
	}
}
