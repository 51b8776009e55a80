/*
 * Shows a yes/no continue prompt over a boss battle, nearly stopping game time and blocking battle
 * input until the player chooses. CreateWindow adds the component, which builds the continue
 * prefab in Awake and then opens it. Choosing to continue either closes at once on stage "1" or
 * posts a continue request whose success response spends one crystal. Declining hands off to the
 * mission-lose flow. A failed request opens a nested retry dialog that re-sends the request, a 503
 * error jumps to the maintenance web view, and CallbackClose restores the battle buttons, pause
 * button and boss touch input before removing the component.
 */
using UnityEngine;
using System;

namespace BossPart
{
	public class BossContinueWindow : MessageWindow
	{
		// ステップ
		enum STEP
		{
			INIT = 0,
			SELECT,
			COMM,
			END
		}

		//----------------------------------------------------------------------

		bool isSelectContinue;

		/// <summary>
		/// Instance of the ContinueWindow prefab made in Awake; Open passes it to OpenParam as the
		/// window body, so Awake must have run first.
		/// </summary>
		private GameObject window_item;

		//----------------------------------------------------------------------
		private MessageWindowYesNo retry_window;

		//----------------------------------------------------------------------

		public BossContinueWindow()
			: base()
		{
		}

		//----------------------------------------------------------------------

		private STEP step;
		/// <summary>
		/// Created per request by StartContinueComm and destroyed after each handled response, so
		/// at most one request object is held at a time.
		/// </summary>
		private HttpClient httpClient;

		//----------------------------------------------------------------------
		public static BossContinueWindow CreateWindow( GameObject add_game_object )
		{
			// AddComponent runs Awake immediately on an active GameObject, so window_item exists
			// before Open below uses it.
			BossContinueWindow continue_window = add_game_object.AddComponent<BossContinueWindow>();
			
			//部分ポーズになったのでコールフレームで無効にかける
			MissionBattle.MissionBattleManager.Instance.mission_battle_frame_view_controller.mb_m_vc.SetBtnPauseEnable( false );
			
			continue_window.Open();
			// Touch input is only switched off for boss battles; CallbackClose checks the same
			// condition to switch it back on.
			if( BaseSingleton< MissionBattle.MissionBattleManager >.Instance.IsBoss && BossTouchManager.Instance != null )
			{
				BossTouchManager.Instance.IsTouchEnable = false;
			}
			return continue_window;
		}

		//----------------------------------------------------------------------

		public override void Awake()
		{
			// Battle frame buttons stay disabled until CallbackClose re-enables them.
			MissionBattle.MissionBattleManager.Instance.mission_battle_frame_view_controller.ButtonEnable( false );
				
			base.Awake();
			GameObject prefab = ResourceLoader.Load<GameObject>("Prefabs/Quest/UI/ContinueWindow");
			// The prefab reference is only needed for this copy, so it is dropped straight after
			// instantiation.
			this.window_item = ( GameObject )GameObject.Instantiate( prefab );
			prefab = null;

			WindowParts parts = new WindowParts();
			parts.Init( this.window_item );

			GameObject go;
			go = window_item.transform.Find("LabelCristalNum").gameObject;
			UILabel label = go.GetComponent<UILabel>();
			// The crystal count is read once here; the decrement after a successful response does
			// not refresh this label.
			label.text = MissionBattleWork.Instance.Model.crystal.ToString();

			this.step = STEP.INIT;
		}

		//----------------------------------------------------------------------
		public override void Start()
		{
			// A tiny nonzero scale nearly stops gameplay; WorldTimeManager.SetDefaultTime on the
			// continue path puts normal speed back.
			Time.timeScale = 0.00001f;
			if(BossQuestCameraManager.Instance)
			{
				BossQuestCameraManager.Instance.PauseShakeCamera(false);
			}
			
			base.Start();
		}

		//----------------------------------------------------------------------
		public override void Update()
		{
			base.Update();
			
			// Only INIT advances by itself; COMM is set by CallbackLeft and SELECT by a response
			// with no crystals, and the per-frame branches do nothing else.
			switch( this.step )
			{
			case STEP.INIT:
				this.step = STEP.SELECT;
				break;
			//----------------------------------------------------------------------
			case STEP.SELECT:
				if(IsOpened() && retry_window == null)
				{
				}
				break;
			//----------------------------------------------------------------------
			case STEP.COMM:
				break;
			//----------------------------------------------------------------------
			case STEP.END:
				break;
			}
		}

		//----------------------------------------------------------------------

		public void Open()
		{
			// Clearing the flag re-arms both button callbacks, which ignore input while it is
			// true.
			this.isSelectContinue = false;
			OpenParam param = new OpenParam();
			param.Init( this.window_item
			            , SystemStrings.No   , string.Empty
			            , SystemStrings.Yes , string.Empty
			            , this.CallbackRight , null // 左ボタンを右側に配置する
			            , this.CallbackLeft , null // 右ボタンを左側に配置する
			            , this.CallbackClose
			            , 500f, 450f, false, null );
			
			// Button label and callback pairs are crossed: the No label goes with CallbackRight
			// (give up) and the Yes label with CallbackLeft (continue).
			base.Open( param );
		}
		
		//----------------------------------------------------------------------
		private void OnHttpResponseReceived( System.Object sender, EventArgs e )
		{
			// Logs the URL, error and body; a null error is taken as success.
			WWW www = ( sender as HttpClient ).GetResponse();
			DebugUtils.Log( "URL:" + www.url );
			DebugUtils.Log( "Response error=" + www.error );
			DebugUtils.Log( "Response text=" + www.text );
			if( www.error == null )
			{
				DebugUtils.Log( "continue ok" );
				// Only set when an earlier attempt failed; closing it and lifting the pause hands
				// control back to this window.
				if( this.retry_window != null )
				{
					this.retry_window.Close();
					//ポーズ解除
					MissionBattle.MissionBattleManager.Instance.IsPause = false;
				}

				MissionBattleModel crystal_model = MissionBattleWork.Instance.Model;
				// Checked only after the server has accepted; with no crystals left the window
				// stays open for another choice and the client is cleaned up below.
				if( crystal_model.crystal <= 0 )
				{
					/* クリスタル足りない */
					UnityEngine.Debug.Log( "クリスタルが足りない" );
					this.isSelectContinue = false;
					this.step = STEP.SELECT;
				}
				else
				{
					// Spends one crystal on the shared battle model, e.g. 3 becomes 2.
					crystal_model.crystal--;
			
					DebugUtils.Log( "left" );
					
					// Closing first fires CallbackClose, which restores input and destroys this
					// component at the end of the frame, so the following lines still run.
					this.Close();
					WorldTimeManager.Instance.SetDefaultTime();
					if(BossQuestCameraManager.Instance)
					{
						BossQuestCameraManager.Instance.PauseShakeCamera(true);
					}
					// The handler is unhooked before the second post so its response is not routed
					// back here to charge another crystal.
					httpClient.HttpResponseReceived -= this.OnHttpResponseReceived;
					// The first request (crystal=0) only checked that continuing is possible; this
					// one sends crystal=1 after the local decrement.
					httpClient.Post(  EnvironmentConfig.MissionContinueURL + "?crystal=1", null );
				}
			}
			else
			{
				// Matches "503" anywhere in the error text and returns before the request cleanup
				// below, leaving the scene change to take over.
				if( www.error.IndexOf("503") >= 0 )
				{
					// メンテナンス！
					BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.MaintePageURL;
					TFSceneManager.ChangeScene( TFSceneManager.SIMPLE_WEBVIEW, false );
					return;
				}
				else
				{
					DebugUtils.Log( "continue failed" );
					// Any other error keeps this window open and stacks a retry dialog on top.
					this.CreateRetryWindow();
				}
			}
			
			// リクエストの後片付け
			Destroy( this.httpClient );
			// Nulling the field lets StartContinueComm add a fresh HttpClient on the next attempt.
			this.httpClient = null;
		}

		//----------------------------------------------------------------------
		private void StartContinueComm()
		{
			// The client is a component on this window's GameObject, and its response arrives
			// through the event hooked below.
			this.httpClient = base.gameObject.AddComponent<HttpClient>();
			this.httpClient.HttpResponseReceived += this.OnHttpResponseReceived;
			this.httpClient.Post(  EnvironmentConfig.MissionContinueURL + "?crystal=0", null );
		}

		//----------------------------------------------------------------------
		private void CallbackLeft()
		{
			// Ignores presses while a retry dialog is up or after a choice was already made, so
			// repeated taps cannot start a second request.
			if( this.retry_window != null || this.isSelectContinue == true )
			{
				UnityEngine.Debug.Log( "return****" );
				return;
			}

			this.isSelectContinue = true;
			//ボイスとめる
			SoundManager.StopAllVoice();
			//ボスバトルスタート
			MissionBattle.MissionBattleManager.Instance.OnPlayVoice( SoundManager.VoiceType.MissionStart );
			SoundManager.PlayDecideSound();
			
			// Stage "1" resumes at once with no server call and no crystal spent.
			if(MissionBattleWork.Instance.stage_id == "1")
			{
				this.Close();
				WorldTimeManager.Instance.SetDefaultTime();
				if(BossQuestCameraManager.Instance)
				{
					BossQuestCameraManager.Instance.PauseShakeCamera(true);
				}
			}
			else
			{
				// Other stages wait for the server; OnHttpResponseReceived finishes the continue
				// or offers a retry.
				this.StartContinueComm();
				this.step = STEP.COMM;
			}
		}

		//----------------------------------------------------------------------	
		private void CallbackRight()
		{
			// Shares CallbackLeft's guard, so only one of the two buttons can ever take effect per
			// opening.
			if( this.retry_window != null || this.isSelectContinue == true )
			{
				UnityEngine.Debug.Log( "return****" );
				return;
			}

			this.isSelectContinue = true;

			SoundManager.PlayDecideSound();
			
			DebugUtils.Log( "right" );
			// Ends the mission as a loss; this window is not closed here and time scale is not
			// restored here.
			MissionPageUtil.MissionLoseEnd( 2,null, null );
		}

		//----------------------------------------------------------------------	
		private void CallbackClose()
		{
			// Undoes everything CreateWindow and Awake switched off, in the same boss-only
			// condition for touch input.
			MissionBattle.MissionBattleManager.Instance.mission_battle_frame_view_controller.ButtonEnable( true );
			if( BaseSingleton< MissionBattle.MissionBattleManager >.Instance.IsBoss && BossTouchManager.Instance != null )
			{
				BossTouchManager.Instance.IsTouchEnable = true;
			}
			
			MissionBattle.MissionBattleManager.Instance.mission_battle_frame_view_controller.mb_m_vc.SetBtnPauseEnable( true );
			// Removes only this component; window_item and the GameObject are not destroyed here.
			Destroy( this );
		}

		//----------------------------------------------------------------------
		private void CreateRetryWindow()
		{
			// The retry dialog is added to the same GameObject, and retry_window is what the
			// button guards and the success path check.
			MessageWindowYesNo window = this.gameObject.AddComponent< MessageWindowYesNo >();
			this.retry_window = window;
			window.Open( SystemStrings.CommunicationFailedMessage, this.CbRetryLeft, this.CbRetryRight, CbRetryClose, WINDOW_DEFAULT_SIZE_X, WINDOW_DEFAULT_SIZE_Y );
			
			UIPanel panel = window.message_obj.transform.parent.GetComponent< UIPanel >();
			if( panel != null )
			{
				// Raising the panel depth by one draws the retry dialog above the continue window.
				panel.depth += 1;
			}
		}

		//----------------------------------------------------------------------
		private void CbRetryLeft()
		{
			// Closing the dialog leads to CbRetryClose, the close callback given at Open, which
			// re-sends the request.
			SoundManager.PlayDecideSound();
			this.retry_window.Close();
		}
		
		//----------------------------------------------------------------------
		private void CbRetryRight()
		{
			// Giving up on the retry leaves the battle entirely for the "Top" scene.
			SoundManager.PlayCancelSound();
			TFSceneManager.ChangeScene( "Top" , false );
		}

		//----------------------------------------------------------------------
		private void CbRetryClose()
		{
			// Each retry builds a new HttpClient, since the previous one was destroyed after its
			// failed response.
			this.StartContinueComm();
		}


	}
}
