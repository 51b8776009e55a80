/*
 * Runs the menu scene during the tutorial: it finds header UI and tutorial overlay parts, exposes
 * itself through the static instance, and offers calls that disable chosen buttons or spotlight a
 * button. SetButtonWindow and SetDockButtonWindow both hide every child of tutorialPanel, show the
 * black background and move the given button into the panel. Only SetButtonWindow places and shows
 * the finger pointer. scenes_obj_list is inherited from BaseSceneManager.
 */
using UnityEngine;


/// <summary>
/// メニューの画面スクリプト
/// </summary>
public class MenuTutorialManager : BaseSceneManager {
	public GameObject menuTutoView;
	public GameObject menu_panel;
	public BgSwitcher bg_switcher;
	public UISprite titleIcon;
	public GameObject sceneTitleUI;
	public GameObject playerStatus;
	public GameObject tutorialPanel;
	public GameObject fingerIcon;
	public GameObject bg_Black;

	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened instance.
	/// </summary>
	public static MenuTutorialManager instance { get; private set; }

	public override void Awake () {
		base.Awake ();

		// If either header reference is unset, both are looked up again under
		// Top/MainPanel/Anchor_TopLeft.
		if( sceneTitleUI == null || playerStatus == null ){
			Transform anchor_TopLeft = GameObject.Find( "Top" ).transform.FindChild( "MainPanel" ).FindChild( "Anchor_TopLeft" );
			sceneTitleUI = anchor_TopLeft.FindChild( "Title" ).gameObject;
			playerStatus = anchor_TopLeft.FindChild( "PlayerStatus" ).gameObject;
		}

		if( titleIcon == null ){
			titleIcon = sceneTitleUI.transform.FindChild( "Title_base" ).FindChild( "icon" ).GetComponent<UISprite>();
		}
		playerStatus.SetActive( true );
		sceneTitleUI.SetActive( false );



		instance = this;

		if( fingerIcon == null ){
			// tutorialPanel must already be assigned for these lookups to work.
			fingerIcon = tutorialPanel.transform.FindChild( "Tutorial_Finger" ).gameObject;
		}

		if( bg_Black == null ){
			bg_Black = tutorialPanel.transform.FindChild( "BG_Black" ).gameObject;
		}
	}

	public override void Start () {
		menuTutoView.SetActive( true );
	}

	/// <summary>
	/// setType 0 disables the Dock button's collider and 1 disables the CrewTop button's, while 2
	/// or any other value changes nothing; scenes_obj_list[1] must hold those buttons.
	/// </summary>
	public void SetPreparation (int setType) {
		switch( setType ){
		case 0:
			scenes_obj_list[1].transform.FindChild( "Button_Dock" ).GetComponent< Collider >().enabled = false;
			break;
		case 1:
			scenes_obj_list[1].transform.FindChild( "Button_CrewTop" ).GetComponent< Collider >().enabled = false;
			break;
		case 2:
			break;
		}
	}

	public void SetButtonWindow (GameObject buttonObj, Vector3 localRotato) {
		for( int i = 0 ; i < tutorialPanel.transform.childCount ; i++ ){
			tutorialPanel.transform.GetChild( i ).gameObject.SetActive( false );
		}
		bg_Black.transform.parent.gameObject.SetActive( true );

		// Setting parent keeps the world position, so the local position read next is already
		// relative to tutorialPanel, the same space the finger is placed in.
		buttonObj.transform.parent = tutorialPanel.transform;
		Vector3 localPos = buttonObj.transform.localPosition;

		GameObject coverObj;
		Transform cover = buttonObj.transform.FindChild( "Button_Cover" );
		if( cover == null ){
			coverObj = buttonObj;
			// With no Button_Cover child the finger is offset by a third of the button sprite
			// size, and with one by a quarter of the cover size: a 120 by 60 button with no cover
			// moves it 40 left and 20 up.
			localPos.x -= coverObj.GetComponent< UISprite >().localSize.x/3;
			localPos.y += coverObj.GetComponent< UISprite >().localSize.y/3;
		}else{
			coverObj = cover.gameObject;
			localPos.x -= coverObj.GetComponent< UISprite >().localSize.x/4;
			localPos.y += coverObj.GetComponent< UISprite >().localSize.y/4;
		}
		
		tutorialPanel.SetActive( true );
		// Sets the finger 51 above the depth of the button's first UISprite so it draws over the
		// button.
		fingerIcon.transform.FindChild( "Finger_Rotation/Icon_Finger" ).GetComponent< UISprite >().depth = buttonObj.GetComponentInChildren< UISprite >().depth+51;
		fingerIcon.transform.localPosition = localPos;
		// localRotato is read as Euler angles in degrees.
		fingerIcon.transform.localRotation = Quaternion.Euler( localRotato );
		fingerIcon.SetActive( true );

		bg_Black.gameObject.SetActive( true );
	}

	public void SetDockButtonWindow (GameObject buttonObj) {
		for( int i = 0 ; i < tutorialPanel.transform.childCount ; i++ ){
			tutorialPanel.transform.GetChild( i ).gameObject.SetActive( false );
		}
		bg_Black.transform.parent.gameObject.SetActive( true );
		
		// No finger is placed here; it stays hidden when it is one of the panel children turned
		// off above.
		buttonObj.transform.parent = tutorialPanel.transform;

		tutorialPanel.SetActive( true );

		bg_Black.gameObject.SetActive( true );
	}
}
