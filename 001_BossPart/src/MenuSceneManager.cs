/*
 * Runs the main menu scene. Awake clears caches, makes sure the MyPage scene stack has an entry
 * and looks up, by hierarchy path, any UI reference left unassigned. Start hides the title and
 * status UI, then CheckRedirect may ask the server for a redirect before ChangeNextScene opens the
 * stored page. SetSceneOnCurrent reconfigures the home button, title and background for each scene
 * name. SetInfoCount sizes the badge sprites. The static instance is set at the end of Awake and
 * cleared in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MenuSceneManager
/// </summary>
public class MenuSceneManager : BaseSceneManager
{
		/// <summary>
		/// Defaults to "MyPage"; ChangeNextScene overwrites it with the page it opens.
		/// </summary>
		public string sceneName = "MyPage";
		/// <summary>
		/// The menu_panel.
		/// </summary>
		public UnityEngine.GameObject menu_panel;

		/// <summary>
		/// The bg_switcher.
		/// </summary>
		public BgSwitcher bg_switcher;

		/// <summary>
		/// The title icon.
		/// </summary>
		public UISprite titleIcon;

		/// <summary>
		/// The scene title.
		/// </summary>
		public UnityEngine.GameObject sceneTitleUI;

		/// <summary>
		/// The player status.
		/// </summary>
		public UnityEngine.GameObject playerStatus;

		/// <summary>
		/// The tutorial camera.
		/// </summary>
		public UnityEngine.GameObject tutorialCamera;
		
		/// <summary>
		/// The tutorial panel.
		/// </summary>
		public UnityEngine.GameObject tutorialPanel;
		
		/// <summary>
		/// Hidden in Awake and again on every SetSceneOnCurrent call.
		/// </summary>
		public cfFullSizeCharacter fullSizeChar;
		
		/// <summary>
		/// If unassigned, Awake finds it on the object named "Panel_Menu" and sets its isMyPage
		/// bool to true.
		/// </summary>
		public PlayMakerFSM panel_menuFSM;
		

		/// <summary>
		/// The menu data.
		/// </summary>
		public MainMenuModel menuData;
		
		/// <summary>
		/// The home button.
		/// </summary>
		public UIButton homeButton;
		
		/// <summary>
		/// gift sprite
		/// </summary>
		public UISprite m_pGiftSprite;
		
		/// <summary>
		/// The m_p gift info object.
		/// </summary>
		public UnityEngine.GameObject m_pGiftInfoObj;
		
		/// <summary>
		/// The m_p event info object.
		/// </summary>
		public UnityEngine.GameObject m_pEventInfoObj;
		
		/// <summary>
		/// The info cnt setting.
		/// </summary>
		public string infoCnt;
		
		/// <summary>
		/// The un read cnt.
		/// </summary>
		public string unReadCnt;
		
		/// <summary>
		/// The on clicked.
		/// </summary>
		public bool OnClicked;
		
		/// <summary>
		/// Keeps each label's colour as first seen, so a label turned yellow for "99+" gets its own
		/// colour back once the count fits in two characters again.
		/// </summary>
		private Dictionary<UILabel, UnityEngine.Color> infoCountLabelColors = new Dictionary<UILabel, UnityEngine.Color>();
	
	#region Singleton
	
	/// <summary>
	/// Gets or sets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static MenuSceneManager instance { get; private set; }
	
	#endregion
	
	#region UNITY ENGINE CALLBACK
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	public override void Awake()
	{
		// Each menu load starts with the ship setting cache and the web view history emptied.
		ShipData.ClearSettingCache();
		
		WebViewHistory.Instance.history_set_list.Clear();
		
		// An empty stack is seeded with MyPage, so GetCurrentScene and ChangeNextScene always have
		// a page to open.
		if (MyPageSceneManager.sceneStack.Count == 0)
		{
			MyPageSceneManager.PushScene(MyPageSceneManager.SCENE_NAMES.MyPage.ToString(), MyPageSceneManager.PAGE_NAMES.MyPage.ToString(), string.Empty, null);
		}
		
		menuData = new MainMenuModel();
		
		// Each lookup runs only when the inspector field is null, and uses fixed hierarchy names.
		// The order matters: the gift sprite and info object are found under homeButton, titleIcon
		// under sceneTitleUI, and tutorialPanel under tutorialCamera.
		if (homeButton == null)
		{
			homeButton = UnityEngine.GameObject.Find("Frame/TopCamera/Top/MainPanel/Anchor_TopRight/Menu_Button/Button_home").GetComponent<UIButton>();
		}
		
		if (m_pGiftSprite == null)
		{
			m_pGiftSprite = homeButton.transform.FindChild("Background").GetComponent<UISprite>();
		}
		
		if (m_pGiftInfoObj == null)
		{
			m_pGiftInfoObj = homeButton.transform.FindChild("info").gameObject;
		}
		
		if (m_pEventInfoObj == null)
		{
			UnityEngine.GameObject eventBtn = UnityEngine.GameObject.Find("Frame/TopCamera/Top/MainPanel/Anchor_TopRight/Menu_Button/Button_event").gameObject;
			m_pEventInfoObj = eventBtn.transform.FindChild("info").gameObject;
		}
		
		if (sceneTitleUI == null)
		{
			sceneTitleUI = UnityEngine.GameObject.Find("TopCamera/Anchor_TopLeft").transform.FindChild("Title").gameObject;
		}
		
		if (titleIcon == null)
		{
			titleIcon = sceneTitleUI.transform.FindChild("Title_base").FindChild("icon").GetComponent<UISprite>();
		}
		
		if (playerStatus == null)
		{
			playerStatus = UnityEngine.GameObject.Find("PlayerStatus");
		}
		
		if (tutorialCamera == null)
		{
			tutorialCamera = UnityEngine.GameObject.Find("Frame").transform.FindChild("TutorialCamera").gameObject;
		}
		
		if (tutorialPanel == null)
		{
			tutorialPanel = tutorialCamera.transform.FindChild("Top").transform.FindChild("TutorialPanel").gameObject;
		}
		
		if (panel_menuFSM == null)
		{
			panel_menuFSM = UnityEngine.GameObject.Find("Panel_Menu").GetComponent<PlayMakerFSM>();
		}
		
		panel_menuFSM.FsmVariables.GetFsmBool("isMyPage").Value = true;
		
		fullSizeChar.gameObject.SetActive(false);
		
		// instance is assigned only after base.Awake returns.
		base.Awake();
		
		// is singleton
		instance = this;
	}
	
	void CheckRedirect()
	{
		// The loading overlay stays up until ChangeNextScene hides it.
		BaseSingleton<Loading>.Instance.SetActive(true);
		
		// The four pages this menu handles open directly, with no redirect request to the server.
		if (IsCheckMyPage() == false)
		{
			ChangeNextScene();
			return;
		}
		
		BaseSingleton<GameApiManager>.Instance.GetMyPageRedirectUrl((json) => {
			DebugUtils.Log("GameApiManager.Instance.GetMyPageRedirectUrl Success");
			Dictionary<string, object> redirect = (json as JsonWrapper).Dic;
			DebugUtils.Log("Dictionary<string, object> redirect");
			if (redirect.ContainsKey("redirect_url") == true)
			{
				DebugUtils.Log("redirect.ContainsKey");
				
				// A redirect answer clears the back action and resets the scene stack, the stacked
				// scenes and the web history to MyPage alone, so going back after the redirect
				// lands on MyPage.
				backAction = null;
				
				if (redirect != null)
				{
					DebugUtils.Log("redirect != null");
					DebugUtils.Log("Redirect Scene Clear And Set Mypage");
					MyPageSceneManager.sceneStack.Clear();
					MyPageSceneManager.PushScene(MyPageSceneManager.SCENE_NAMES.MyPage.ToString(), MyPageSceneManager.PAGE_NAMES.MyPage.ToString(), string.Empty, null);
					instance.stackScenesStack.Clear();
					WebViewHistory.Instance.history_set_list.Clear();
					
					string redirect_url = redirect.GetObject<string>("redirect_url");
					
					// The login bonus path has its own scene change and skips the purchase check.
					if (redirect_url == "/mypage/loginBonus")
					{
						MyPageSceneManager.ChangeSceneToLoginBonus();
						return;
					}
					else if (redirect_url != null && string.Empty != redirect_url)
					{
						// A relative path is prefixed with BaseURL, so "/event/top" becomes
						// BaseURL + "/event/top". A URL that already contains HttpString is kept
						// as given.
						redirect_url = (redirect_url.Contains(EnvironmentConfig.HttpString)) ? redirect_url : EnvironmentConfig.BaseURL + redirect_url;
						
						BaseSingleton<GameWork>.Instance.simple_webview_url = redirect_url;
						
						MyPageSceneManager.ChangeSceneAsync(TFSceneManager.SIMPLE_WEBVIEW, redirect_url, string.Empty, null);
						
						return;
					}
				}
				
				// Reached when redirect_url is null or empty: purchases are verified and the
				// stored page opens as if no redirect came.
				TFIAPManager.Instance.Verify();
				
				ChangeNextScene();
			}
			else
			{
				DebugUtils.Log("redirect.ContainsKey Not");
				TFIAPManager.Instance.Verify();
				
				ChangeNextScene();
			}
		}, (error) => {
			// On error the failure is only logged, and no scene change follows.
			DebugUtils.Log("error");
			UnityEngine.Debug.LogError(error);
		});
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Start()
	{
		base.Start();
		
		// Title and status stay hidden until SetSceneOnCurrent shows them for the chosen scene.
		sceneTitleUI.gameObject.SetActive(false);
		playerStatus.gameObject.SetActive(false);
		CheckRedirect();
	}
	
	/// <summary>
	/// Sets the scene on current.
	/// </summary>
	/// <param name="scenes">Scenes.</param>
	public override void SetSceneOnCurrent(BaseSceneManager.Scenes scenes)
	{
		// OnClicked blocks re-entry while a switch is running and is reset at the end of the
		// method.
		if (OnClicked == true)
		{
			return;
		}
		
		OnClicked = true;
		
		fullSizeChar.gameObject.SetActive(false);
		
		base.SetSceneOnCurrent(scenes);
		
		sceneTitleUI.gameObject.SetActive(false);
		playerStatus.gameObject.SetActive(false);
		
		instance.PageMoveCategory = scenes.name;
		
		DebugUtils.Log("******** scenes.name=" + scenes.name);
		
		switch (scenes.name)
		{
		// On MyPage the home button sends "GoPresent" rather than "GoHome", and only the player
		// status is shown.
		case "MyPage":
			homeButton.GetComponent<NGuiEventsToPlaymakerFsmEvents>().customEventsValues[0] = "GoPresent";
			playerStatus.gameObject.SetActive(true);
			break;
		// The title text and icon are set by AnimationEnd only once the title animation has
		// finished.
		case "PreparationTop":
			SetHomeIcon();
			
			bg_switcher.SwitchBg(currentScenes.name);
			
			sceneTitleUI.gameObject.SetActive(true);
			StartCoroutine(AnimationEnd());
			break;
		case "DockTop":
			SetHomeIcon();
			bg_switcher.SwitchBg(currentScenes.name);
			sceneTitleUI.gameObject.SetActive(true);
			messageLabel.text = MenuString.DOCK_MESSAGE_LABEL;
			titleIcon.spriteName = MenuString.ICON_DOCK;
			titleLabel.GetComponent<UILabel>().text = MenuString.DOCK_TITLE;
			break;
		// Fleet changes neither the background nor the title UI, so both stay hidden from the
		// steps above.
		case "Fleet":
			SetHomeIcon();
			messageLabel.text = MenuString.FLEET_MESSAGE_LABEL;
			titleIcon.spriteName = MenuString.ICON_FLEET;
			titleLabel.text = string.Empty;
			break;
		case "Profile":
			SetHomeIcon();
			break;
		default:
			break;
		}
		
		OnClicked = false;
	}
	
	/// <summary>
	/// Animations the end.
	/// </summary>
	/// <returns>The end.</returns>
	IEnumerator AnimationEnd()
	{
		// Polls once per frame while the title's Animation is still playing.
		while (sceneTitleUI.GetComponent<UnityEngine.Animation>().isPlaying == true)
		{
			yield return 0;
		}
		
		messageLabel.text = MenuString.PREPARATION_MESSAGE_LABEL;
		titleIcon.spriteName = MenuString.ICON_CREW;
		titleLabel.text = MenuString.PREPARATION_TITLE;
	}
	
	/// <summary>
	/// Sets the home icon.
	/// </summary>
	void SetHomeIcon()
	{
		// The home button sends "GoHome", shows the home sprites, and the gift badge is hidden.
		homeButton.GetComponent<NGuiEventsToPlaymakerFsmEvents>().customEventsValues[0] = "GoHome";
		
		m_pGiftSprite.spriteName = "home@2x";
		homeButton.normalSprite = "home@2x";
		homeButton.pressedSprite = "home_on@2x";
		
		MenuSceneManager.instance.m_pGiftInfoObj.SetActive(false);
	}
	
	/// <summary>
	/// Sets the button window.
	/// </summary>
	/// <param name='buttonObj'>
	/// Button object.
	/// </param>
	/// <param name='localPos'>
	/// Local position.
	/// </param>
	/// <param name='localRotato'>
	/// Local rotato.
	/// </param>
	/// <param name='depth'>
	/// Depth.
	/// </param>
	public void SetButtonWindow(UnityEngine.GameObject buttonObj, UnityEngine.Vector3 localPos, UnityEngine.Vector3 localRotato, int depth = 5)
	{
		// Instantiates the Tutorial_Finger prefab under buttonObj. The finger icon's depth is the
		// first child sprite's depth plus depth, so a depth of 10 with the default 5 gives 15.
		UnityEngine.GameObject windowResource = ResourceLoader.Load<UnityEngine.GameObject>("Tutorial/Tutorial_Finger", false, false);
		UnityEngine.GameObject windowPrefabs = UnityEngine.Object.Instantiate(windowResource) as UnityEngine.GameObject;
		windowPrefabs.transform.parent = buttonObj.transform;
		windowPrefabs.transform.FindChild("Finger_Rotation/Icon_Finger").GetComponent<UISprite>().depth = buttonObj.GetComponentInChildren<UISprite>().depth + depth;
		// The scale is copied from the prefab after the object is reparented.
		windowPrefabs.transform.localScale = windowResource.transform.localScale;
		windowPrefabs.transform.localPosition = localPos;
		windowPrefabs.transform.localRotation = UnityEngine.Quaternion.Euler(localRotato);
		windowPrefabs.SetActive(true);
	}
	
	
	/// <summary>
	/// Determines whether this instance is check my page.
	/// </summary>
	/// <returns><c>true</c> if this instance is check my page; otherwise, <c>false</c>.</returns>
	bool IsCheckMyPage()
	{
		// Returns false only when the current page is PreparationTop, Fleet, Profile or DockTop.
		// It returns true when there is no current scene, when the page is MyPage, and for any
		// other page name.
		MyPageSceneManager.Scene currentScene = MyPageSceneManager.GetCurrentScene();
		
		if (currentScene == null || currentScene.pageName.Equals(MyPageSceneManager.PAGE_NAMES.MyPage.ToString()))
		{
			return true;
		}
		else if (!currentScene.pageName.Equals("PreparationTop") &&
		         !currentScene.pageName.Equals("Fleet") &&
		         !currentScene.pageName.Equals("Profile") &&
		         !currentScene.pageName.Equals("DockTop"))
		{
			// not a page handled by this menu
			return true;
		}
		
		return false;		
	}
	
	/// <summary>
	/// Changes the next scene.
	/// </summary>
	void ChangeNextScene()
	{
		// Any page this menu does not handle is replaced by MyPage.
		if (IsCheckMyPage() == true)
		{
			sceneName = MyPageSceneManager.PAGE_NAMES.MyPage.ToString();
		}
		else
		{
			sceneName = MyPageSceneManager.GetCurrentScene().pageName;
		}
		BaseSingleton<Loading>.Instance.SetActive(false);
		
		PageMoveCategory = sceneName;
		ChangeScenes(sceneName);
	}
			
	/// <summary>
	/// Sets the event information count.
	/// </summary>
	public void SetInfoEventCnt()
	{
		SetInfoCount(instance.m_pEventInfoObj, infoCnt);
	}
	
	/// <summary>
	/// Sets the UN read count.
	/// </summary>
	/// <param name="unReadObj">unReadObj</param>
	public void SetUnReadCnt(UnityEngine.GameObject unReadObj)
	{
		SetInfoCount(unReadObj, unReadCnt);
	}
	
	/// <summary>
	/// Sets the information count.
	/// </summary>
	/// <param name="infoObj">Info object.</param>
	/// <param name="inInfoCount">inInfoCount.</param>
	public void SetInfoCount(UnityEngine.GameObject infoObj, string inInfoCount)
	{
		// A null object is ignored. A null or empty count, or "0", hides the badge.
		if (infoObj == null)
		{
			return;
		}
		
		string tmpInfoCount = inInfoCount;
		
		if (tmpInfoCount == null || tmpInfoCount.Length <= 0 || (tmpInfoCount.Equals("0") == true))
		{
			infoObj.SetActive(false);
		}
		else
		{
			infoObj.SetActive(true);
			UISprite baseSpr = infoObj.transform.FindChild ("Base").GetComponent<UISprite>();
			UILabel tmpLabel = infoObj.GetComponentInChildren<UILabel>();
			// The colour is stored only on first use, before any change to it, so the yellow set
			// below is never recorded as the label's own colour.
			if (infoCountLabelColors.ContainsKey(tmpLabel) == false)
			{
				infoCountLabelColors[tmpLabel] = tmpLabel.color;
			}
			
			tmpLabel.text = string.Empty;
			// A label named "Label_Request" shows a prefix before the count, and that prefix adds
			// to the text length used for sizing.
			if (tmpLabel.name.Equals("Label_Request") == true)
			{
				tmpLabel.text = "申請";
			}
			
			// Counts of up to two characters are shown as given. Anything longer shows "99+" in
			// yellow.
			if (tmpInfoCount.Length <= 2)
			{
				tmpLabel.text += tmpInfoCount;
				tmpLabel.color = infoCountLabelColors[tmpLabel];
			}
			else
			{
				tmpLabel.text += "99+";
				tmpLabel.color = UnityEngine.Color.yellow;
			}
			
			// The badge size follows the final text length. "5" gives a simple 43x43 sprite, "12"
			// a sliced 60x40 one, and "150" shown as "99+" gives 85x40. With the request prefix,
			// "5" is three characters and gives 85x40. Lengths over four keep the previous size.
			switch (tmpLabel.text.Length)
			{
				case 0:
				case 1:
					baseSpr.type = UIBasicSprite.Type.Simple;
					baseSpr.SetDimensions(43, 43);
				break;
					
				case 2:
					baseSpr.type = UIBasicSprite.Type.Sliced;
					baseSpr.SetDimensions(60, 40);
				break;
					
				case 3:
					baseSpr.type = UIBasicSprite.Type.Sliced;
					baseSpr.SetDimensions(85, 40);
				break;
					
				case 4:
					baseSpr.type = UIBasicSprite.Type.Sliced;
					baseSpr.SetDimensions(92, 40);
				break;
					
				default:
				break;
			}
		}
	}
	
	/// <summary>
	/// Raises the enabled event.
	/// </summary>
	void OnEnabled()
	{
		// Clears the re-entry guard used by SetSceneOnCurrent.
		OnClicked = false;
	}
	
	/// <summary>
	/// Sets the cancel back button.
	/// </summary>
	public void SetCancelBackButton()
	{
		backAction = null;
	}
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected override void OnDestroy ()
	{
		base.OnDestroy();	
		// Drops the background texture reference and clears the static instance so it does not
		// point at the destroyed manager.
		bg_switcher.bg_texture.mainTexture = null;
		instance = null;
	}
	
	#endregion
}
