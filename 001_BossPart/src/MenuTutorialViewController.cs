/*
 * Runs the tutorial version of the my-page menu. It loads menu data from a serialized asset,
 * overrides level and experience for the current tutorial stage, and hands the result to
 * MenuUserStatus for display. Awake locks all five main menu buttons. Init and InitScene then pick
 * the caption messages, face list and target button for the stage stored in GameWork. The target
 * button is unlocked by endAction, which runs when the caption window closes, or at once when the
 * stage has no messages. OnClick then moves the highlight from screen to screen, with buttonObj
 * holding the current target.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuTutorialViewController : BaseViewController
{
	public enum TutorialType
	{
		None = 0,
		OLD_TUTO01,
		OLD_TUTO02,
		OLD_TUTO03,
		OLD_TUTO04,
		OLD_TUTO05,
		TUTO01_AGENCY01,
		TUTO02_ARMORY_CREW01,
		TUTO03_MISSION02,
		TUTO04_ARMORY_CREW02,
		TUTO05_MISSION03,
		TUTO06_AGENCY02,
		TUTO07_MISSION04,
		TUTO08_DOCK01,
		TUTO09_MISSION05,
		TUTO10_ARMORY_CREW03,
		TUTO11_FREET_BATTLE01,
	}

	/// <summary>
	/// Marks which menu area the current stage points at. InitScene sets it, and uses ARMORY_CREW
	/// and ARMORY_DOCK to pass preparation mode 0 or 1 to MenuTutorialManager.
	/// </summary>
	public enum TutorialFinger
	{
		None = 0,
		MISSION,
		ARMORY_CREW,
		ARMORY_DOCK,
		FLEET_BATTLE,
		GUILD,
		AGENCY,
	}

	public TextAsset mypage_info_data;
	public delegate bool NextEvent();

	/// <summary>
	/// Sprite name for the home button. OnClick switches it when entering the armory or dock,
	/// InitScene resets it, and SetHomeBtnSpriteImage applies it.
	/// </summary>
	private string homeBtnSpriteName = "presentbox@2x";

	private GameObject			naviChara; //!< ナビゲーション用キャラ格納場所
	private BoxCollider			backPanelCollider;
	private UISprite			naviCharaFace;
	[SerializeField]
	private GameObject			homeBtn;		// map遷移ボタン 「戻る」
	private UISprite			homeBtnSprite;

	private NextEvent			nextEvent;
	private System.Action		startAction;
	/// <summary>
	/// Runs when the caption window closes and is then cleared, so it fires at most once per
	/// assignment. InitScene sets it through SetWindowEvent to unlock the target button.
	/// </summary>
	private System.Action		endAction;
	private MenuWindow			caption_window;    

	private TutorialFinger 		tutorialFingerType;
	private MainMenuModel 		menuData;

	public MenuUserStatus 		menuUserStatus;
	private AudioSource 		charaSe;

	public UIButton				button_agency;
	public UIButton				button_Armory;
	public UIButton				button_FleetBattle;
	public UIButton				button_Guild;
	public UIButton				button_Mission;

	private bool 				isFleetBattlePreparation = false;
	private bool 				isButtonEff 	= false;

	/// <summary>
	/// Set at the end of InitScene; OnEnable skips its character hiding until then.
	/// </summary>
	private bool endInit 		 = false;

	public GameObject			textureChara;
	public GameObject[]			mypageTop;
	public GameObject			dockTop;
	public GameObject			ArmoryTop;

	/// <summary>
	/// Passed to MenuWindow.Open together with CallbackClose; it only plays the select sound.
	/// </summary>
	private void CallbackNext(){
		SoundManager.PlaySelectSound ();
	}

	/// <summary>
	/// Called by the caption window when it closes: drops the window reference, then runs endAction
	/// and clears it, so a later close cannot run the same action again.
	/// </summary>
	private void CallbackClose(){
		DebugUtils.Log ("close");
		GameObject.Destroy (caption_window);
		caption_window = null;
		if (endAction != null) {
			endAction ();
			endAction = null;
		}
	}

	/// <summary>
	/// Loads the base values from mypage_info_data, then overwrites level and experience by stage.
	/// For example, stages 1 to 3 show level 1 with 150 of 300 exp, and stages 4 and 5 show level 2
	/// with 0 of 320. Any other tutorial type keeps the deserialized values. The loading screen
	/// shown here is hidden again at the end of InitScene.
	/// </summary>
	private void Init()
	{
		Loading.Instance.SetActive(true);
		TutorialStepManager.Instance.ClearCheckableFlag ();
		menuData.SetData(DataSerializer.Deserialize(mypage_info_data.text), true);

		switch(BaseSingleton<GameWork>.Instance.mypage_work.tutorial_type)
		{
			case MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE1:
			case MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE2:
			case MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE3:			
					menuData.Lv			= 1;
					menuData.NowExp 	= 150;
					menuData.NextExp 	= 300;
			break;
			case MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE4:
			case MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE5:
					menuData.Lv			= 2;
					menuData.NowExp 	= 0;
					menuData.NextExp 	= 320;
			break;
		}
	}

	/// <summary>
	/// Finds any button not set in the inspector and turns off all five button colliders, so
	/// nothing can be pressed until the tutorial unlocks its target. It also hides the panel, which
	/// InitScene, called last, shows again.
	/// </summary>
	public override void Awake()
	{
		base.Awake ();
		menuData = new MainMenuModel ();

		if(menuUserStatus == null)
		{
			menuUserStatus = GameObject.Find ("PlayerStatus").GetComponent <MenuUserStatus> ();
		}

		if(button_Armory == null){
			button_Armory = this.transform.FindChild ("Anchor Bottom/Button_Armory").GetComponent<UIButton> ();
		}
		if(button_FleetBattle == null){
			button_FleetBattle 	= this.transform.FindChild ("Anchor Bottom/Button_FleetBattle").GetComponent<UIButton> ();	
		}
		button_FleetBattle.tweenTarget.GetComponent<UISprite> ().autoResizeBoxCollider = true;
		if(button_Guild == null){
			button_Guild 		= this.transform.FindChild ("Anchor Bottom/Button_Guild").GetComponent<UIButton> ();
		}
		if(button_agency == null){
			button_agency 		= this.transform.FindChild ("Anchor Bottom/Button_Agency").GetComponent<UIButton> ();
		}
		if(button_Mission == null){
			button_Mission 		= this.transform.FindChild ("Anchor Bottom/Button_Mission").GetComponent<UIButton> ();
		}
			button_Armory.GetComponent<Collider> ().enabled			= false;
			button_FleetBattle.GetComponent<Collider> ().enabled 	= false;
			button_Guild.GetComponent<Collider> ().enabled 			= false;
			button_agency.GetComponent<Collider> ().enabled 		= false;
			button_Mission.GetComponent<Collider> ().enabled 		= false;

		if(textureChara == null){
			textureChara = GameObject.Find("Image_Chara");
		}
		textureChara.SetActive(false);

		// テロップ透明化
		this.gameObject.GetComponent<UIPanel>().enabled = false;
		homeBtnSprite = homeBtn.GetComponent<UISprite>();

		Init();
		InitScene();		
	}

	/// <summary>
	/// The switch sets messages, faces, finger and target button together. Any other tutorial type
	/// leaves all of them empty, so no window opens and the FSM goes straight to idle.
	/// </summary>
	private void InitScene(){
		menuUserStatus.InitStatus(menuData);
		this.gameObject.GetComponent<UIPanel>().enabled = true;

		string[]	 messageArray =null;
		char[] 		chara_face =null;

		MyPageWork.TUTORIAL_TYPE tutorialType = BaseSingleton<GameWork>.Instance.mypage_work.tutorial_type;
		switch(tutorialType)
		{
			case MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE1: chara_face = MenuString.old_tuto_Face01 ; messageArray = MenuString.old_tuto_01; tutorialFingerType = TutorialFinger.AGENCY;		buttonObj = button_agency.gameObject;	break;
			case MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE2: chara_face = MenuString.old_tuto_Face02 ; messageArray = MenuString.old_tuto_02; tutorialFingerType = TutorialFinger.ARMORY_CREW;	buttonObj = button_Armory.gameObject;	break;
			case MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE3: chara_face = MenuString.old_tuto_Face03 ; messageArray = MenuString.old_tuto_03; tutorialFingerType = TutorialFinger.MISSION;		buttonObj = button_Mission.gameObject;	break;
			case MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE4: chara_face = MenuString.old_tuto_Face04 ; messageArray = MenuString.old_tuto_04; tutorialFingerType = TutorialFinger.ARMORY_DOCK;	buttonObj = button_Armory.gameObject;	break;
			case MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE5: chara_face = MenuString.old_tuto_Face05 ; messageArray = MenuString.old_tuto_05; tutorialFingerType = TutorialFinger.FLEET_BATTLE;	buttonObj = button_FleetBattle.gameObject;	break;
		}
			
		// Stays zero; the end action below captures it as the rotation passed to SetButtonWindow.
		Vector3 _tmpLocalRot = Vector3.zero;
		switch(tutorialFingerType)
		{
		case TutorialFinger.None :                                                                      break;
		case TutorialFinger.MISSION :                                                                   break;
		case TutorialFinger.ARMORY_CREW : MenuTutorialManager.instance.SetPreparation (0); break;
		case TutorialFinger.ARMORY_DOCK : MenuTutorialManager.instance.SetPreparation (1); break;
		case TutorialFinger.FLEET_BATTLE : break;
		case TutorialFinger.GUILD :                                                                     break;
		case TutorialFinger.AGENCY :                                                                    break;
		}

		// The unlock waits until the caption window closes. It then places the tutorial window on
		// the button, resets its scale, deepens its collider by 10, moves the FSM to idle, and
		// finally enables the collider that Awake turned off.
		if(buttonObj != null)
		{
			SetWindowEvent(
				() =>
				{
					MenuTutorialManager.instance.SetButtonWindow(buttonObj, _tmpLocalRot);
					buttonObj.transform.localScale = Vector3.one;
					Vector3 size = buttonObj.GetComponent<BoxCollider>().size;
					buttonObj.GetComponent<BoxCollider>().size =new Vector3(size.x, size.y, size.z + 10);
					GetComponent<PlayMakerFSM>().SendEvent("ToIdle");
					buttonObj.GetComponent<Collider>().enabled = true;
				});
		}
		else
		{
			GetComponent<PlayMakerFSM>().SendEvent("ToIdle");
		}

		// Without messages no window will close, so any pending end action runs now instead.
		if (messageArray != null)
		{
			SetMessageEvent(messageArray, chara_face);
		} 
		else
		{
			if (endAction != null)
			{
				endAction();
			}
			endAction = null;
		}
		// Must come after InitStatus because it blends from the renderExp that InitStatus set;
		// with stage 1 data, 150 of 300 exp gives a target fill of 0.625.
		menuUserStatus.SetPlayerStatus();

		button_agency.transform.FindChild ("info").gameObject.SetActive (false);
		button_Guild.transform.FindChild ("info").gameObject.SetActive (false);
		textureChara.SetActive(false);

		// The effect is hidden for every stage and shown again only for the fleet battle stage; D2
		// formats 30 and 0 as 30:00.
		button_FleetBattle.transform.FindChild ("Effect").gameObject.SetActive (false);
		if (button_FleetBattle.enabled) {
			if(tutorialFingerType == TutorialFinger.FLEET_BATTLE)
			{
				button_FleetBattle.transform.FindChild ("Label_Time").GetComponent <UILabel> ().text 	= string.Format ("{0:D2}", 30) + ":" + string.Format ("{0:D2}", 0);

				UISprite cover								= button_FleetBattle.transform.FindChild ("Button_Cover").GetComponent <UISprite> ();
				button_FleetBattle.GetComponent <UIButton> ().hover								= new Color (0xFB / 255.0f, 0xFF / 255.0f, 0x00 / 255.0f);
				button_FleetBattle.GetComponent <UIButton> ().pressed							= new Color (0xFB / 255.0f, 0xFF / 255.0f, 0x00 / 255.0f);
				cover.spriteName = "but_fleet_battle_on";

				button_FleetBattle.transform.FindChild ("Effect").gameObject.SetActive (true);
			}
			else
			{
				button_FleetBattle.transform.FindChild ("Label_Time").GetComponent <UILabel> ().text 	= NotEntry;
			}
		}


		endInit = true;

		homeBtnSpriteName = "presentbox@2x";

		SetHomeBtnSpriteImage ();
		Loading.Instance.SetActive(false);
	}

	public string NotEntry = "未設定";

	/// <summary>
	/// Plays the menu music when no DefaultBGM is set. After InitScene has run, every re-enable
	/// also hides the character image.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable ();

		if (DefaultBGM == null) {
			SoundManager.PlayBgm ("bgm_1001");
		}

		if (!endInit) {
			return;
		}
		textureChara.SetActive(false);
	}

	/// <summary>
	/// Shows the mission button effect on the first frame the displayed AP equals MaxAP.
	/// isButtonEff latches, so this happens once and Update never hides the effect again.
	/// </summary>
	private void Update()
	{			
		if(!isButtonEff  && menuUserStatus.userAp == menuData.MaxAP)
		{
			isButtonEff = true;
			button_Mission.transform.FindChild("Button_Eff").gameObject.SetActive(isButtonEff);
		}
	}    

	/// <summary>
	/// Adds the window as a component on this object and keeps it in caption_window so
	/// CallbackClose can destroy it. The sizes 850 and 200 are passed to Open along with the face
	/// list.
	/// </summary>
	private void OpenCaptionWindow(List <string> mes_list,char[] charaFace ){    
		MenuWindow _win = gameObject.AddComponent<MenuWindow> ();    
		caption_window = _win;
		_win.Open (mes_list.ToArray (), CallbackNext, CallbackClose, 850.0f, 200.0f, charaFace);
	}

	/// <summary>
	/// Copies the messages into a list, which OpenCaptionWindow turns back into an array for
	/// MenuWindow.Open.
	/// </summary>
	public void SetMessageEvent (string [] messageArray,char[] charaFaceIndex) {
		List <string> _labelList = new List<string>();
		foreach (string _labelStr in messageArray) {
			_labelList.Add (_labelStr);
		}

		OpenCaptionWindow (_labelList, charaFaceIndex);
	}

		
	/// <summary>
	/// Turns off both the button script and its box collider, so the button neither reacts nor
	/// receives touches; graying it out is optional.
	/// </summary>
	public void SetButtonGuildDisable(bool isGrayOut)
	{
		button_Guild.enabled = false;
		button_Guild.GetComponent<BoxCollider>().enabled = false;
		if( isGrayOut )
		{
			button_Guild.transform.FindChild("Button_Cover").GetComponent<UISprite>().color = Color.gray;
			button_Guild.transform.FindChild("text").GetComponent<UISprite>().color = Color.gray;
		}	
	}

	/// <summary>
	/// Same as the guild case, but graying also hides the time label instead of tinting a text
	/// sprite.
	/// </summary>
	public void SetButtonFleetBattleDisable(bool isGrayOut)
	{
		button_FleetBattle.enabled = false;
		button_FleetBattle.GetComponent<BoxCollider>().enabled = false;
		if( isGrayOut )
		{
			button_FleetBattle.transform.FindChild("Button_Cover").GetComponent<UISprite>().color = Color.gray;
			button_FleetBattle.transform.FindChild("Label_Time").gameObject.SetActive(false);
		}	
	}

	/// <summary>
	/// Grays out the guild button and gives the fleet battle button the highlight colors, cover
	/// sprite and effect that InitScene uses for the fleet battle stage. D2 pads 1 and 0 to 01 and
	/// 00 in the time label.
	/// </summary>
	public void InitFleetBattle()
	{
		SetButtonGuildDisable(true);
			UISprite cover											= button_FleetBattle.transform.FindChild ("Button_Cover").GetComponent <UISprite> ();
			button_FleetBattle.GetComponent <UIButton> ().hover		= new Color (0xFB/255.0f,0xFF/255.0f,0x00/255.0f);
			button_FleetBattle.GetComponent <UIButton> ().pressed	= new Color (0xFB/255.0f,0xFF/255.0f,0x00/255.0f);

			cover.spriteName ="but_fleet_battle_on";
			button_FleetBattle.transform.FindChild ("Effect").gameObject.SetActive (true);
			button_FleetBattle.transform.FindChild ("Label_Time").GetComponent <UILabel> ().text 	= ":" + string.Format ("{0:D2}", 1)+ ":" + string.Format ("{0:D2}", 0);
	}

	public void SetButtonArmoryDisable(bool isGrayOut)
	{
		button_Armory.enabled = false;
		button_Armory.GetComponent<BoxCollider>().enabled = false;
		if( isGrayOut )
		{
			button_Armory.transform.FindChild("Button_Cover").GetComponent<UISprite>().color = Color.gray;
			button_Armory.transform.FindChild("text").GetComponent<UISprite>().color = Color.gray;
		}	
	}

	/// <summary>
	/// Replaces any earlier pending end action, so only the latest one runs on close.
	/// </summary>
	private void SetWindowEvent(System.Action endAction)
	{
		this.endAction = endAction;
	}

	//ButtonEvent
	public void OnClick(GameObject sender)
	{
		SoundManager.PlaySelectSound();
		switch (sender.name)
		{
		case "Button_Armory":
			for (int i = 0; i < mypageTop.Length; i++)
			{
				mypageTop[i].SetActive(false);
			}
				
			// Deactivating and then reactivating the title UI makes it go through its disable and
			// enable again before the new title text is written.
			MenuTutorialManager.instance.sceneTitleUI.SetActive(false);
			MenuTutorialManager.instance.sceneTitleUI.SetActive(true);
			MenuTutorialManager.instance.sceneTitleUI.transform.FindChild("Message_base/Label_Message").GetComponent<UILabel>().text = MenuString.PREPARATION_MESSAGE_LABEL;
			MenuTutorialManager.instance.sceneTitleUI.transform.FindChild("Title_base/Label_Title").GetComponent<UILabel>().text = MenuString.PREPARATION_TITLE;

			MenuTutorialManager.instance.titleIcon.spriteName = MenuString.ICON_CREW;

			SoundManager.PlaySelectSound();
			ArmoryTop.SetActive(true);
			// Hides the old target before buttonObj is replaced, so the previous highlight does
			// not stay on screen.
			if(buttonObj != null) { buttonObj.SetActive(false); }
			// Relies on the enum's declaration order: stages up to TUTORIAL_MYPAGE3, such as
			// MYPAGE2, lead to the crew button, and later ones, such as MYPAGE4, lead to the dock
			// button.
			if (BaseSingleton<GameWork>.Instance.mypage_work.tutorial_type <= MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE3)
			{
				buttonObj =ArmoryTop.transform.FindChild("Button_CrewTop").gameObject;
				MenuTutorialManager.instance.SetButtonWindow(buttonObj,Vector3.zero);
			}
			else
			{
				buttonObj =ArmoryTop.transform.FindChild("Button_Dock").gameObject;
				MenuTutorialManager.instance.SetButtonWindow(buttonObj,Vector3.zero);
			}

			homeBtnSpriteName = "home@2x";
			buttonObj.transform.localScale = Vector3.one;
			// Same collider deepening as the InitScene end action; for example, a depth of 1
			// becomes 11.
			Vector3 armorySize = buttonObj.GetComponent<BoxCollider>().size;
			buttonObj.GetComponent<BoxCollider>().size =new Vector3(armorySize.x, armorySize.y, armorySize.z + 10);
			break;


		// Leaves the armory for the dock screen, switching music, background and titles, and makes
		// the ship list button the new target.
		case "Button_Dock":
			for (int i = 0; i < mypageTop.Length; i++)
			{
				mypageTop[i].SetActive(false);
			}

			SoundManager.PlayBgm ("bgm_1004");
			ArmoryTop.SetActive(false);
			dockTop.SetActive(true);
			homeBtnSpriteName = "home@2x";

			MenuTutorialManager.instance.bg_switcher.SwitchBg("DockTop");

			MenuTutorialManager.instance.sceneTitleUI.SetActive(false);
			MenuTutorialManager.instance.sceneTitleUI.SetActive(true);
			MenuTutorialManager.instance.sceneTitleUI.transform.FindChild("Message_base/Label_Message").GetComponent<UILabel>().text = MenuString.DOCK_MESSAGE_LABEL;
			MenuTutorialManager.instance.sceneTitleUI.transform.FindChild("Title_base/Label_Title").GetComponent<UILabel>().text = MenuString.DOCK_TITLE;
			MenuTutorialManager.instance.titleIcon.spriteName = MenuString.ICON_DOCK;

			if(buttonObj != null) { buttonObj.SetActive(false); }
			buttonObj =dockTop.transform.FindChild("Button_ShipList").gameObject;
			MenuTutorialManager.instance.SetDockButtonWindow(buttonObj);
			buttonObj.transform.localScale = Vector3.one;
			Vector3 dockSize = buttonObj.GetComponent<BoxCollider>().size;
			dockSize.z += 10;
			buttonObj.GetComponent<BoxCollider>().size = dockSize;
			// Turned off after enlarging, so the sprite does not resize the collider back to its
			// own size.
			buttonObj.GetComponent<UISprite>().autoResizeBoxCollider = false;
			break;

			default:
			SoundManager.PlaySelectSound();			
			BaseSingleton<TutorialStepManager>.Instance.Check();
			break;
		}
		// Applies whatever home sprite name the chosen case set; the default case leaves it
		// unchanged.
		SetHomeBtnSpriteImage();
	}

	/// <summary>
	/// Current tutorial target. InitScene sets it from the stage, and OnClick replaces it after
	/// hiding the old one.
	/// </summary>
	private GameObject buttonObj;

	/// <summary>
	/// Picks the web view address by stage, with an error log and a fallback page for any stage
	/// other than 4 and 5. It stores the address in GameWork before requesting the web view scene.
	/// </summary>
	public void OnClickWebView()
	{
		SoundManager.PlaySelectSound ();
		MyPageWork.TUTORIAL_TYPE tutorialType = BaseSingleton<GameWork>.Instance.mypage_work.tutorial_type;
		string url;
		switch(tutorialType)
		{						
		case MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE4:
			url = EnvironmentConfig.BaseURL + "/dock/connect?tutorial_type=1";
			break;
		case MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE5:
			url = EnvironmentConfig.BaseURL + "/tutorial/gvg";
			break;
		default:
			DebugUtils.LogError("tutorialType NONE");
			url = EnvironmentConfig.BaseURL + "/tutorial/voyage?scene=1";
			break;
		}
		BaseSingleton<GameWork>.Instance.simple_webview_url = url;
		TFSceneManager.ChangeSceneAsync (TFSceneManager.SIMPLE_WEBVIEW);
	}

	private void SetHomeBtnSpriteImage()
	{
		homeBtnSprite.spriteName = homeBtnSpriteName;
	}
}
