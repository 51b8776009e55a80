/*
 * Drives the party screen for one ship: it shows the ship's info and five crew slots, sends taps
 * on crew buttons to either the character list or the character detail view depending on how long
 * they are held, and runs the server-backed auto formation flow. SetPageMoveArgs must run before
 * the object is enabled, because OnEnable and every later handler read m_targetShip. Screen
 * changes go through PlayMaker FSM events and CharManager scene changes. Both server calls show
 * the Loading overlay first and hide it on each success and error path before raising an FSM
 * event. OnCharaPress sets a timer that Update counts down, and whichever comes first, the release
 * or the timeout, picks the next screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PartyQuestViewController : BaseViewController
{
	// 画面に表示されているボタンを挿しておくところ。
	public ButtonCrewView[] m_winCrewMember = new ButtonCrewView[5];
	/// <summary>
	/// Number of crew buttons; slot numbers on TUserShip start at 1, so button index i shows slot i
	/// + 1.
	/// </summary>
	private const	int		MAX_CREW_NUM	= 5;
	/// <summary>
	/// Seconds a crew button must stay pressed before the character detail view opens instead of
	/// the list.
	/// </summary>
	private const float PRESS_HOLD_TIME = 0.5f; //!< 長押し時間
	public PartyShipWindowView	m_winPartyShip;
	public PlayMakerFSM			main_fsm;
	public GameObject			window_panel_obj;	//!< フォーメーション編成オートで使うウィンドウ
	public PartyQuestAutoFormationView	autoFormation;
	public string				m_eventText;

	/// <summary>
	/// Remaining hold time in seconds; above zero only while a press is in progress and has not yet
	/// timed out.
	/// </summary>
	float btn_pushing_time;	//!< 長押しの時間
	TUserShip m_targetShip;
	MessageWindow mesWindow;
	/// <summary>
	/// Passed to UserDataManager.CheckPatternForReservation after a successful auto formation.
	/// </summary>
	string reservation_pattern = "OrganizeMissionParty";	//!< フォーメーション編成オート戦略パターン

	// Use this for initialization
	void Start()
	{
		StartCoroutine( CheckLoading() );
		SetAnimFinishRedraw();
	}

	// 引数はパーティに所属している艦
	public override void SetPageMoveArgs(object[] args)
	{
		// The is test is also false for null, so a null first argument throws too; only args[0] is
		// read here.
		if( !(args[0] is TUserShip) )
		{
			throw new UnityException( "args is not TUserShip.");
		}
		// The ship is taken from UserDataManager by ShipId rather than kept as passed, so edits to
		// m_targetShip change the object stored there at this time.
		m_targetShip = BaseSingleton<UserDataManager>.Instance.UserShips[ ( args[ 0 ] as TUserShip).ShipId ];
		base.SetPageMoveArgs(args);		//	親のメソッドを呼んで、引数を処理する
	}

	// 起動されるたびに表示するものを更新する
	protected override void OnEnable()
	{
		// 艦情報ウィンドウを更新
		m_winPartyShip.SetShipInfo( m_targetShip );
		// キャラ情報の表示
		CharManager.instance.PageMoveCategory = "Formation";

		// Refreshes every slot on each enable, so crew changes made on other screens show when
		// returning; with m_targetShip still null this throws.
		CrewDataDisplay();
	}

	// Update is called once per frame
	void Update()
	{
		CheckPressHolding();
	}

	// キャラの情報を表示する
	private void CrewDataDisplay()
	{
		for( var i = 0; i < MAX_CREW_NUM; i++ )
		{
			// Filled slots get the character's data and empty ones are cleared, so a button never
			// keeps an earlier crew member.
			if( m_targetShip.IsSetUserChar( i + 1 ) )
			{
				TUserChar	uc	= m_targetShip.UserChars[ i + 1 ];
				if( uc != null )
				{
					m_winCrewMember[ i ].SetCrewParam( uc );
				}
				else
				{
					DebugUtils.LogError( "no chara data" );
				}
			}
			else
			{
				m_winCrewMember[ i ].UnsetCrew();
			}
		}
	}

	/// <summary>
	/// 押し続けられている場合の遷移処理
	/// </summary>
	private void CheckPressHolding()
	{
		// The timer only runs while a press is pending. Example with 0.2 s frames: 0.5, 0.3, 0.1,
		// then -0.1, which is clamped to 0 and opens the detail view on the third frame; because
		// the timer is then 0, OnCharaPressUp does nothing.
		if( btn_pushing_time > 0 )
		{
			btn_pushing_time -= Time.deltaTime;
			if( btn_pushing_time <= 0 )
			{
				btn_pushing_time = 0;
				GoCharaView();
			}
		}
	}

	/// <summary>
	/// フォーメーション編成オートのウィンドウを表示する
	/// </summary>
	private void ShowFormAutoPopup()
	{
		// The overlay stays up until one of the two callbacks below hides it.
		BaseSingleton< Loading >.Instance.SetActive( true );

		// とりあえず、先制ランクを1固定で送る
		BaseSingleton<GameApiManager> .Instance.GetPartyAutoFormationInfoApi(
			this.m_targetShip.ShipId,
			1,
			response => {
				// エラーが無ければ、ポップアップ開く
				if( autoFormation.SetInfo( response, this.m_targetShip.ShipId ) ) {
					// The panel ends up active, but its components' OnDisable and OnEnable run
					// again even when it was already shown.
					window_panel_obj.SetActive( true );
					window_panel_obj.SetActive( false );
					window_panel_obj.SetActive( true );
				} else {
					// エラーなら、ポップアップをお出しして戻る
					mesWindow = this.gameObject.AddComponent<MessageWindowOk>();
					((MessageWindowOk)mesWindow).Open(SystemStrings.PartySetError, new MessageWindow.CallbackButton(OnDownloadOk), new MessageWindow.CallbackButton(OnDownloadOk), sizeX: 720, sizeY: 300 );
				}
				BaseSingleton<Loading>.Instance.SetActive( false );
			},
			error => {
				// エラーならパネルを開く前に戻す
				this.main_fsm.SendEvent( "NEGATIVE" );
				BaseSingleton<Loading>.Instance.SetActive( false );
			}
		);
	}

	/// <summary>
	/// fsmから入る通信エラー用モーダルの確認ボタン押下時の処理
	/// </summary>
	private void OnDownloadOk() {
		// Serves both buttons of the error window: it closes the window, restores the back key
		// handler, then returns the FSM to its state before the panel.
		mesWindow.Close();
		SetBackButton();

		// パネルを開く前の状態に戻す
		this.main_fsm.SendEvent( "NEGATIVE" );
	}

	/// <summary>
	/// オートでフォーメーションを編成する
	/// </summary>
	private void ExecFormAuto()
	{
		Debug.Log( "ExecFormAuto" );
		BaseSingleton< Loading >.Instance.SetActive( true );

		// とりあえず、先制ランクを1固定で送る
		BaseSingleton<GameApiManager> .Instance.DoPartyAutoFormationApi(
			this.m_targetShip.ShipId,
			1,
			response => {
				BaseSingleton<UserDataManager>.Instance.CheckPatternForReservation(this.reservation_pattern);

				//情報更新
				BaseSingleton<UserDataManager>.Instance.SyncUserData(res => {
					BaseSingleton<Loading>.Instance.SetActive( false );

					// オートで入ったデータを現在のユーザーのパーティにセットする
					for( int i = 0 ; i < this.autoFormation.crew.Count() ; ++i ) {
						m_targetShip.SetUserChar(this.autoFormation.crew[ i ].chara_info, i + 1);
						BaseSingleton<UserDataManager>.Instance.UserShips[m_targetShip.ShipId].SetUserChar(this.autoFormation.crew[ i ].chara_info, i + 1);
					}
					// After UpdateParty the popup closes 0.3 s later, and POSITIVE fires 0.5 s
					// after that, 0.8 s in all.
					BaseSingleton<UserDataManager>.Instance.UpdateParty();
					//　遅延呼び出し
					this.WaitThenCallbackRoutine(0.3f, () => {
						// ポップアップを閉じる
						window_panel_obj.SetActive( false );
						//　遅延呼び出し
						this.WaitThenCallbackRoutine(0.5f, () => {
							// ここでフォーメーション画面に戻る
							this.main_fsm.SendEvent( "POSITIVE" );
						});
					});
				}, error => {
					// A failed sync is handled like a failed API call: the crew copy is skipped
					// and only the popup closes.
					BaseSingleton< Loading >.Instance.SetActive( false );

					// ここでポップアップだけ閉じる
					this.main_fsm.SendEvent( "ClosePopup" );
				}, isUpdate: true );
			},
			error => {
				BaseSingleton< Loading >.Instance.SetActive( false );

				// ここでポップアップだけ閉じる
				this.main_fsm.SendEvent( "ClosePopup" );
			}
		);
	}

	/// <summary>
	/// スキル一覧ボタンのコールバック
	/// </summary>
	private void GoSkillList()
	{
		CharManager.instance.ChangeScenes( "SkillList", new object[]{ m_targetShip } );
	}

	/// <summary>
	/// フルフォーメーションボタンのコールバック
	/// </summary>
	private void GoFormation()
	{
		CharManager.instance.ChangeScenes( "Formation", new object[]{ m_targetShip } );
	}

	/// <summary>
	/// キャラウィンドウをタップしたときのコールバック
	/// </summary>
	private void GoCharaList()
	{
		// The close transition starts first, and the scene changes 0.5 s later.
		main_fsm.SendEvent("TransitionClose");
		//　遅延呼び出し
		this.WaitThenCallbackRoutine(0.5f, () => {
			// clicked_obj is the button stored by the last OnCharaPress.
			TUserChar data = clicked_obj.GetComponent< ButtonCrewView >().TUserChar;
			int crew_id = 0;
			int mode = 2;
			for( int i = 0 ; i < MAX_CREW_NUM ; i++ )
			{
				// The slot comes from the button name. A name containing "02" gives crew_id 3 and
				// mode 2; one containing "00" gives crew_id 1 and mode 1. With no match, crew_id
				// stays 0 and mode stays 2. The tests run from "00" upward and stop at the first
				// hit.
				if( clicked_obj.name.Contains( "0" + i ) )
				{
					crew_id = i + 1;
					if( i == 0 ) { mode = 1; }
					break;
				}
			}
			CharManager.instance.charaListViewController.initialized = true;
			CharManager.instance.ChangeScenes( "CharaList", new object[] { data, m_targetShip.ShipId, mode, crew_id } );
		});
	}

	/// <summary>
	/// A timed-out hold on a button without a character does nothing.
	/// </summary>
	private void GoCharaView()
	{
		TUserChar data = clicked_obj.GetComponent< ButtonCrewView >().TUserChar;
		if( data != null )
		{
			main_fsm.SendEvent("TransitionClose");
			//　遅延呼び出し
			this.WaitThenCallbackRoutine(0.5f, () => {
				CharManager.instance.ChangeScenes( "CharaView", new object[] { data } );
			});
		}
	}

	/// <summary>
	/// キャラボタンを押下し始めたときのコールバック
	/// </summary>
	private void OnCharaPress()
	{
		// Stored for GoCharaList and GoCharaView, which run later, after the release or the
		// timeout.
		clicked_obj = NGuiEventsToPlaymakerFsmEvents.currentTouch.current;
		btn_pushing_time = PRESS_HOLD_TIME;	// 0.5秒タップされ続けていたら別画面に遷移する
	}

	/// <summary>
	/// キャラボタンを押下し終わったときのコールバック
	/// </summary>
	private void OnCharaPressUp()
	{
		// Time left means the press ended before 0.5 s, so a short tap opens the list; after a
		// timeout the timer is already 0 and the release does nothing more.
		if( btn_pushing_time > 0 )
		{
			GoCharaList();
		}
		btn_pushing_time = 0;
	}

	/// <summary>
	/// マスターデータのロードが完了するまで待つ
	/// </summary>
	/// <returns>The loading.</returns>
	IEnumerator CheckLoading()
	{
		// Checks once per frame, at the end of the frame, until master data is loaded; the
		// coroutine then ends.
		while( !MasterDataManager.Instance.LoadComplete )
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// 再描画対象を追加
	/// </summary>
	private void SetAnimFinishRedraw()
	{
		// The paths must match the prefab's hierarchy: FindChild returns null for a missing child,
		// and the AddComponent calls below would then throw.
		Transform member_base		= this.transform.FindChild( "MainPanel/Anchor_Center/PartyChara" );
		Transform ship_window		= this.transform.FindChild( "MainPanel/Anchor_Bottom/PartyShipWindow" );
		Transform ship_btn			= this.transform.FindChild( "MainPanel/Anchor_Bottom/PartyShipWindow/Button" );

		// member_base gets two redraw components: one redraws Chara_base and the other redraws
		// member_base itself.
		AnimFinishedRedraw ar		= member_base.gameObject.AddComponent< AnimFinishedRedraw >();
		AnimFinishedRedraw inner	= member_base.gameObject.AddComponent< AnimFinishedRedraw >();
		AnimFinishedRedraw shipwin	= ship_window.gameObject.AddComponent < AnimFinishedRedraw >();
		AnimFinishedRedraw shipbtn	= ship_btn.gameObject.AddComponent < AnimFinishedRedraw >();

		ar.AddRedrawTarget(   this.transform.FindChild( "MainPanel/Anchor_Center/PartyChara/Chara_base" ).gameObject );
		inner.AddRedrawTarget(this.transform.FindChild( "MainPanel/Anchor_Center/PartyChara" ).gameObject );
		shipwin.AddRedrawTarget( ship_window.gameObject );
		shipbtn.AddRedrawTarget( ship_btn.gameObject );
	}
	
	/// <summary>
	/// バックキーを元に戻す
	/// </summary>
	public void SetBackButton() {
		// When CharManager.instance is null, the back key is left as it is.
		CharManager charManager		= CharManager.instance;
		if( charManager != null ) {
			charManager.SetSendEventOnBack();
		}
	}
	
	/// <summary>
	/// バックキーを解放
	/// </summary>
	public void ReleaseBackButton() {
		CharManager charManager		= CharManager.instance;
		if( charManager != null ) {
			charManager.ReleaseBackAction();
		}
	}
}
