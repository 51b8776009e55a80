/*
 * Drives the dock menu: it owns four panel controllers added as components in Awake and treats
 * whichever one is enabled as the current screen. Show and Hide methods flip a controller's
 * enabled flag and visibility together and set the menu title. Back navigation is deferred:
 * BackEvent stores a condition plus up to three actions, and Update polls the condition each
 * frame, running the actions in order once it returns true. While the dock tutorial is active, the
 * back, view change and home handlers do nothing; the shop model view hides the tips and the ship
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DockUIManager : UIManager {

	/// <summary>
	/// Layer applied to the loading panel's objects in Awake.
	/// </summary>
	public static readonly int NGUI_LAYER_ID = 9;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy.
	/// </summary>
	public static DockUIManager instance { get; private set; }

	public NowLoadingWindowPanel nowLoadingWindowPanel;

	private UILabel menuTitleLabel;

	private ShipSelectPanelController shipSelectPanelController;
	private ShipDetailPanelController shipDetailPanelController;
	private PartsTypeSelectPanelController partsTypeSelectPanelController;
	public PartsSelectPanelController partsSelectPanelController;

	public delegate bool EventTerm();

	/// <summary>
	/// Pending back transition; all four fields are cleared once the condition fires, and a new
	/// BackEvent call overwrites any pending one.
	/// </summary>
	public EventTerm eventTerm;
	public Action startAction;
	public Action nextAction;
	public Action endAction;

	protected override void Awake()
	{
		base.Awake();
		instance = this;

		GameObject anchor = GameObject.Find( UIManager.UIFRAME_PATH + "Panel/Anchor Top Left" );
		menuTitleLabel = anchor.transform.FindChild( "MenuTitleLabel" ).GetComponent<UILabel>();

		// Only the ship select controller starts enabled, making it the first screen the back and
		// view handlers see.
		partsSelectPanelController = gameObject.AddComponent<PartsSelectPanelController>();
		partsSelectPanelController.enabled = false;

		shipSelectPanelController = gameObject.AddComponent<ShipSelectPanelController>();
		shipSelectPanelController.enabled = true;

		shipDetailPanelController = gameObject.AddComponent<ShipDetailPanelController>();
		shipDetailPanelController.enabled = false;

		partsTypeSelectPanelController = gameObject.AddComponent<PartsTypeSelectPanelController>();
		partsTypeSelectPanelController.enabled = false;

		nowLoadingWindowPanel = gameObject.AddComponent<NowLoadingWindowPanel>();
		NGUITools.SetLayer( nowLoadingWindowPanel.panelObject, NGUI_LAYER_ID );

		// In the shop model view the tips bar and label are hidden and the ship select controller
		// is disabled too, leaving no controller enabled after Awake.
		if( BaseSingleton<GameWork>.Instance.isShowShopModel ) {
			Transform tipsBar = anchor.transform.FindChild( "Sprite (tips_bar)" );
			Transform tipsLabel = anchor.transform.FindChild( "TipsLabel" );
			NGUITools.SetActive( tipsBar.gameObject, false );
			NGUITools.SetActive( tipsLabel.gameObject, false );
			shipSelectPanelController.enabled = false;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		// Until the condition returns true nothing runs; then the start, next and end actions each
		// run once in that order and the condition is dropped.
		if( eventTerm != null && eventTerm() ) {
			if( startAction != null ) {
				startAction();
				startAction = null;
			}
			if( nextAction != null ) {
				nextAction();
				nextAction = null;
			}
			if( endAction != null ) {
				endAction();
				endAction = null;
			}
			eventTerm = null;
		}
	}

	private void OnClickChangeViewButton( GameObject sender )
	{
		if( BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL ) {
			return;
		}

		SoundManager.PlaySelectSound();
		DockManager.instance.touchManager.changeCameraModel();

		// Only the first enabled controller in this order is toggled, so at most one panel changes
		// per tap.
		if( shipSelectPanelController.enabled ) {
			shipSelectPanelController.ToggleVisibility();
		}
		else if( shipDetailPanelController.enabled ) {
			shipDetailPanelController.ToggleVisibility();
		}
		else if( partsTypeSelectPanelController.enabled ) {
			partsTypeSelectPanelController.ToggleVisibility();
		}
		else if( partsSelectPanelController.enabled ) {
			partsSelectPanelController.ToggleVisibility();
		}
	}

	public void OnClickBackButton()
	{
		if( BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL ) {
			return;
		}

		SoundManager.PlaySelectSound();

		if( shipSelectPanelController.enabled ) {
			CheckWebView();
		}
		else if( shipDetailPanelController.enabled ) {
			// The detail and parts type screens both return to the ship list, waiting for the
			// controller's return flag first.
			BackEvent( shipDetailPanelController.GetReturnFlg, HideShipDetailPanel, ShowShipSelectPanel, null );
		}
		else if( partsTypeSelectPanelController.enabled ) {
			BackEvent( partsTypeSelectPanelController.GetReturnFlg, HidePartsTypeSelectPanel, ShowShipSelectPanel, null );
		}
		else if( partsSelectPanelController.enabled ) {
			// Parts selection backs out in three steps: revert the ship model, hide the parts
			// list, then reopen the parts type list for the current ship.
			BackEvent( partsSelectPanelController.GetReturnFlg, DockManager.instance.RevertShipModel, HidePartsSelectMenuPanel, ShowPartsTypeSelectPanel );
		}
	}

	public void BackEvent( EventTerm eventTerm, Action startAction = null, Action nextAction = null, Action endAction = null )
	{
		this.eventTerm = eventTerm;
		this.startAction = startAction;
		this.nextAction = nextAction;
		this.endAction = endAction;
	}

	public void CheckWebView()
	{
		// The shop model view goes to the MyPage profile of the user whose ship is shown;
		// otherwise it returns to the dock top web view.
		if( BaseSingleton<GameWork>.Instance.isShowShopModel ) {
			MyPageSceneManager.ChangeSceneAsync( "MyPage", "Profile", new List<object>() { BaseSingleton<GameWork>.Instance.show_ship_user_id } );
		}
		else {
			GoBackWebView( EnvironmentConfig.DockTopURL );
		}
	}

	public void ShowShipSelectPanel()
	{
		menuTitleLabel.text = DockStrings.ShipListMenuTitle;
		DockShipPartsManager partsManager = DockShipPartsManager.instance;
		shipSelectPanelController.SetVisibility( true );
		shipSelectPanelController.SetShips( partsManager.myShipDataDict, partsManager.currentShipData );
		shipSelectPanelController.enabled = true;

		// In the shop model view the panel is filled, then hidden again, and the view mode button
		// is deactivated if it is found.
		if( BaseSingleton<GameWork>.Instance.isShowShopModel ) {
			menuTitleLabel.text = DockStrings.showShipTitle;
			shipSelectPanelController.hideShipSelectPanel();
			shipSelectPanelController.SetVisibility( false );
			GameObject viewModeButton = GameObject.Find( "View Mode Button" );
			if( viewModeButton != null ) {
				viewModeButton.SetActive( false );
			}
		}
	}

	public void HideShipSelectPanel()
	{
		shipSelectPanelController.enabled = false;
		shipSelectPanelController.SetVisibility( false );
	}

	public void ShowShipDetailPanel( DockShipData shipData )
	{
		menuTitleLabel.text = DockStrings.ShipDetailMenuTitle;
		shipDetailPanelController.SetVisibility( true );
		shipDetailPanelController.SetShipData( shipData );
		shipDetailPanelController.enabled = true;
	}

	public void HideShipDetailPanel()
	{
		shipDetailPanelController.enabled = false;
		shipDetailPanelController.SetVisibility( false );
	}

	/// <summary>
	/// Parameterless overload usable as an Action in BackEvent, taking the ship currently held by
	/// DockShipPartsManager.
	/// </summary>
	private void ShowPartsTypeSelectPanel()
	{
		ShowPartsTypeSelectPanel( DockShipPartsManager.instance.currentShipData );
	}

	public void ShowPartsTypeSelectPanel( DockShipData shipData )
	{
		menuTitleLabel.text = DockStrings.PartsTypeListMenuTitle;
		partsTypeSelectPanelController.SetVisibility( true );
		partsTypeSelectPanelController.SetPartsTypes( shipData );
		partsTypeSelectPanelController.enabled = true;
	}

	public void HidePartsTypeSelectPanel()
	{
		partsTypeSelectPanelController.enabled = false;
		partsTypeSelectPanelController.SetVisibility( false );
	}

	public void ShowPartsSelectPanel( DockShipData shipData, DockPartsData.PartsLocation location, int index )
	{
		// The title appends the part type name for this location and slot after the parts type
		// title, separated by a space.
		menuTitleLabel.text = DockStrings.PartsTypeListMenuTitle + " " + DockShipPartsManager.GetPartsTypeName( location, index );
		partsSelectPanelController.SetVisibility( true );
		partsSelectPanelController.SetParts( shipData, location, index );
		partsSelectPanelController.enabled = true;
	}

	private void HidePartsSelectMenuPanel()
	{
		partsSelectPanelController.enabled = false;
		partsSelectPanelController.SetVisibility( false );
	}

	public void GoBackWebView( string url )
	{
		TFSceneManager.BackToWebViewSceneAsync();
	}

	private void OnPressViewModeButton( GameObject sender )
	{
		// The press and release handlers swap the button's Background sprite between its "_on" and
		// plain names.
		UISprite background = sender.transform.Find( "Background" ).GetComponent<UISprite>();
		background.spriteName = "btn_change_on";
	}

	private void OnReleaseViewModeButton( GameObject sender )
	{
		UISprite background = sender.transform.Find( "Background" ).GetComponent<UISprite>();
		background.spriteName = "btn_change";
	}

	private void OnPressBackButton( GameObject sender )
	{
		UISprite background = sender.transform.Find( "Background" ).GetComponent<UISprite>();
		background.spriteName = "btn_return_on";
	}

	private void OnReleaseBackButton( GameObject sender )
	{
		UISprite background = sender.transform.Find( "Background" ).GetComponent<UISprite>();
		background.spriteName = "btn_return";
	}

	private void OnTapHomeButton( GameObject obj )
	{
		if( BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL ) {
			return;
		}

		// Sets the web view URL on GameWork before changing scene.
		SoundManager.PlaySelectSound();
		BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.MyPageURL;
		TFSceneManager.ChangeScene( TFSceneManager.SIMPLE_WEBVIEW, false );
	}

	private void OnDestroy()
	{
		// Clearing the static instance stops later callers from reaching a destroyed manager
		// through DockUIManager.instance.
		instance = null;
		nowLoadingWindowPanel = null;
		shipSelectPanelController = null;
		shipDetailPanelController = null;
		partsTypeSelectPanelController = null;
		partsSelectPanelController = null;
		eventTerm = null;
		startAction = null;
		nextAction = null;
		endAction = null;
	}
}
