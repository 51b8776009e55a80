/*
 * Tracks the fever/burst gauge in a boss battle and runs the fever or burst phase once another
 * component calls SetFeverStart or SetBurstStart. The value in fever_point is kept here and pushed
 * to the rush gauge UI, which is told how fast to drain during a phase. Update is a small state
 * machine: WAIT floors the gauge, FEVER_START waits for the band animation to finish and sets the
 * phase length, and FEVER_WAIT counts that time down until it runs out or no enemies remain. On
 * ending, the gauge is reset or carried over, the sky colour is restored and the optional
 * fever_finish_func callback fires. A static instance exposes the component, set only when an
 * "Initialize" object exists in the scene.
 */
using UnityEngine;
using MissionBattle;

namespace BossPart
{
	public class BossFeverGauge : MonoBehaviour
	{
		//----------------------------------------------------------------------
		public const float MAX_FEVER_POINT = 150f;
		//----------------------------------------------------------------------
		public const float MAX_BURST_POINT = 300f;	

		//----------------------------------------------------------------------
		private const float delta_disp_point = 300f;
		/// <summary>
		/// A drain rate of 0 per second, so WAIT leaves fever_point unchanged apart from the floor
		/// check.
		/// </summary>
		private const float DEC_FEVER_POINT = 0f;
		/// <summary>
		/// Base fever duration in seconds before the parts-skill bonus and band-length offset are
		/// applied.
		/// </summary>
		private const float MAX_FEVER_TIME = 5f;
		/// <summary>
		/// Set in Awake and cleared in OnDestroy; Get and Instance return null outside that span.
		/// </summary>
		private static BossFeverGauge instance;

		//----------------------------------------------------------------------
		private float fever_time;
		/// <summary>
		/// Full length of the current phase; used to reset fever_time and compute the drain rate 1
		/// / fever_time_max.
		/// </summary>
		private float fever_time_max;
		private bool is_fever;
		private bool is_burst;
		private GameObject fever_board;
		private GameObject fever_board_texture;
		private Quaternion org_quat;
		private GameObject fever_band;
		private Animation fever_band_anim;
		private float fever_effect_timer;
		
		private Color yellow = new Color( 0.95f, 1f, 0.5f, 0.5f );
		private Color orange = new Color( 1f, 0.45f, 0.24f, 0.5f );
		//背景カラーデフォルト
		private Color sky_default_color = new Color( 0.5f, 0.5f, 0.5f) ;

		private GameObject prf_fever_band;
		private GameObject prf_burst_band;

		/// <summary>
		/// While false, FEVER_WAIT stops counting down and the WAIT drain is skipped.
		/// </summary>
		private bool isCntFeverTime;	// フィーバー時間カウント用フラグ

		private float angle;

		private BossBattleStepManager	m_pBossBattleStepManager;		//	攻防フェーズ管理
		private BossPlayerAttackStepManager	m_pPlayerAttackStepManager;	//　プレイヤー攻撃フェーズ管理
		private BossEnemyShipManager2 	m_pEnemyShipManager2;			//	エネミー管理
		private BossPartsSkillManager 	m_pPartsSkillManager;			//	スキルパーツ管理
		private BossTouchManager		m_pTouchManager;				//	タップ管理
		private SkyManager				m_pSkyManager;					//	空管理
		private BossQuestSkillManager   m_pQuestSkillManager;           //  クルー管理

		//ゲージを取得
		public MissionBattle.UI.MissionBattleRushGaugeHandler rushController;
	
		/// <summary>
		/// Flashed at fever end; its frame light is tinted yellow for fever and orange for burst.
		/// </summary>
		public BattleScreenEff	battle_screen_eff;

		//---------------------------------------------------------
		// フィーバー終了時に呼び出される関数の型
		public delegate void FeverFinish();
		/// <summary>
		/// Invoked once when a fever or burst phase ends, after marker timers are shortened.
		/// </summary>
		public FeverFinish fever_finish_func;
		
		//---------------------------------------------------------
		public static BossFeverGauge Instance
		{
			get
			{
				return instance;
			}
		}
		public static BossFeverGauge Get() { return Instance; }

		//----------------------------------------------------------------------

		public int fever_into_count{ get; private set; }
		public int burst_fever_into_count{ get; private set; }

		public float fever_point{ get; private set; }

		/// <summary>
		/// Only changes the gauge during a phase: false sets the drain to 0, true refills
		/// fever_time to the full length and restores 1 / fever_time_max, e.g. 5 s gives 0.2.
		/// </summary>
		public bool IsCntFeverTime{
			set
			{ 
				isCntFeverTime = value; 
				if( is_fever || is_burst ) // フィーバーもしくはバースト中にパーツスキルを使うと、フィーバーゲージが溜ってしまうのを止める
				{
					if( !isCntFeverTime )
					{ rushController.SetDownRushPoint(0); }
					else
					{
						fever_time = fever_time_max;
						float down_rate = 1f / fever_time_max;
						rushController.SetDownRushPoint(down_rate);
					}
				}
			}
		}
		
		private void Awake()
		{
			// Without an "Initialize" object, neither the instance nor the band prefabs are set
			// up.
			if( GameObject.Find( "Initialize" ) == null )
			{
				return;
			}
			
			instance = this;
			this.InitFever();
		}

		private void Start()
		{
			this.step = STEP.INIT;
			this.isCntFeverTime = true;
			// Managers are cached once here; Update and AddFeverPoint rely on them being present
			// from this point.
			this.m_pBossBattleStepManager	= BaseSingleton<BossBattleStepManager>.Instance;
			this.m_pPlayerAttackStepManager	= BaseSingleton<BossPlayerAttackStepManager>.Instance;
			this.m_pEnemyShipManager2		= BaseSingleton<BossEnemyShipManager2>.Instance;
			this.m_pPartsSkillManager		= BossPartsSkillManager.Instance;
			this.m_pTouchManager			= BossTouchManager.Instance;
			this.m_pSkyManager				= SkyManager.Instance;
			this.m_pQuestSkillManager		= BossQuestSkillManager.Instance;

			// Starts from the value the rush gauge already shows, so the gauge carries over into
			// this battle part.
			this.fever_point = MissionBattle.MissionBattleManager.Instance.mission_battle_frame_view_controller.mb_r_g_hl.RushPoint;
			// The trial tutorial raises the gauge to at least 270, e.g. 100 becomes 270 while 290
			// stays 290, and pushes it to the UI.
			if( MissionBattleWork.Instance.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.TRIAL )
			{
				float min_rush_point = 270f;
				if(this.fever_point < min_rush_point)
				{
					this.fever_point = min_rush_point;
				}
				this.rushController.SetRushPoint((int)this.fever_point);
			}
		}
		//----------------------------------------------------------------------
		private enum STEP
		{
			INIT=0,
			WAIT,
			FEVER_START,
			FEVER_WAIT,
			FEVER_END,
			END,
		};
		//----------------------------------------------------------------------
		private STEP step;

		//----------------------------------------------------------------------
		private void Update()
		{
			switch( this.step )
			{
			//----------------------------------------------------------------------
			case STEP.INIT:
				this.step = STEP.WAIT;
				break;
			//----------------------------------------------------------------------
			case STEP.WAIT:
				//ゲージの増減
				//プレイヤーフェーズの場合のみ減少
				if (m_pBossBattleStepManager.IsPlayerAttackPhase() && isCntFeverTime && m_pPlayerAttackStepManager.IsCountDownStart && !m_pEnemyShipManager2.IsBattleFinish) {
					// Drains only during the player's attack phase once the countdown has begun
					// and the battle is not finished.
					fever_point -= Time.deltaTime*DEC_FEVER_POINT;
				}
				// Keeps the gauge from dropping below the configured starting value.
				if(fever_point < DebugConfig.QuestBattleSetting.init_fever_point)
				{
					fever_point = DebugConfig.QuestBattleSetting.init_fever_point;
				}
				break;
			//----------------------------------------------------------------------
			case STEP.FEVER_START:
				//フィーバーバンド演出終了後にフィーバー開始
				fever_effect_timer += Time.deltaTime;
				
				//フィーバーバンド終了
				if( !fever_band_anim.isPlaying )
				{
					// The band object is destroyed only when its animation stops, which moves the
					// state on to the timed phase.
					Destroy( this.fever_band );
					this.fever_band = null;
					if( is_fever )
					{
						// Length = 5 s + parts-skill bonus - half the band clip, e.g. a bonus of 1
						// and a 2 s clip give 5 + 1 - 1 = 5 s.
						fever_time = MAX_FEVER_TIME + this.m_pPartsSkillManager.Category202() - fever_band_anim[ "fever_eff01" ].length / 2;
						this.fever_into_count++;
					}
					if( is_burst )
					{
						fever_time = MAX_FEVER_TIME + this.m_pPartsSkillManager.Category202() - fever_band_anim[ "BurstRush_Effect01" ].length / 2;
						this.burst_fever_into_count++;
					}
					fever_time_max = fever_time;
					// Drain rate is the reciprocal of the phase length so the gauge empties as the
					// time runs out, e.g. 5 s gives 0.2.
					float down_rate = 1f / fever_time_max;
					if(isCntFeverTime)
					{
						this.rushController.SetDownRushPoint(down_rate);
					}
					// Passing null to Unlink runs before the timed phase begins; what it releases
					// is decided inside BossTouchManager.
					this.m_pTouchManager.Unlink( null );
					//フィーバー継続に移行
					this.step = STEP.FEVER_WAIT;
				}
				break;
			//----------------------------------------------------------------------
			case STEP.FEVER_WAIT:
				//フィーバー継続
				if(this.isCntFeverTime)
				{
					fever_time -= Time.deltaTime;
				}

				//敵の残り数を計算し、0だった場合もフィーバー終了
				int enemy_count =  this.m_pEnemyShipManager2.EnemyShipList.Count;

				// An empty enemy list also ends the phase early, even with time left.
				if( fever_time <= 0 || enemy_count == 0)
				{
					this.is_fever = false;
					this.is_burst = false;
					this.battle_screen_eff.StartFlashAnim();
					// Called before step returns to WAIT, so any carried-over gauge is in place
					// for the next cycle.
					this.ResetFeverPoint();
					this.m_pSkyManager.SetSkyColor( sky_default_color, 0.3f );

					// フィーバー終了のイベント呼び出し
					if( fever_finish_func != null )
					{
						// マーカーが消えるまでの時間をセット
						GameObject stage_obj = GameObject.Find("Stage");
						// Requires a "Stage" object; all markers under it get a 0.6 s wait before
						// removal.
						BossShipMarker[] markers = stage_obj.GetComponentsInChildren<BossShipMarker>();
						foreach( BossShipMarker sp in markers )
						{
							sp.wait_for_destroy = 0.6f;
						}
						
						fever_finish_func();
					}

					this.step = STEP.WAIT;
				}
				break;
			//----------------------------------------------------------------------
			case STEP.END:
				break;
			}
		}

		//----------------------------------------------------------------------

		private void InitFever()
		{
			// フィーバー用エフェクト読み込み
			this.prf_fever_band = ResourceLoader.Load< GameObject >( "Prefabs/SpriteAnimation/fever_effect01" );
			this.prf_burst_band = ResourceLoader.Load< GameObject >( "Prefabs/SpriteAnimation/BurstRush_Effect01" );
		}
		//ゲージをリセットする
		public void ResetFeverPoint( )
		{
			// Values strictly between 150 and 300 keep the excess, e.g. 220 becomes 70; 150 or
			// less, and 300 or more, fall back to the configured starting value.
			if(this.fever_point > MAX_FEVER_POINT && this.fever_point < MAX_BURST_POINT)
			{
				this.fever_point = this.fever_point - MAX_FEVER_POINT;
			}
			else
			{
				this.fever_point = DebugConfig.QuestBattleSetting.init_fever_point;
			}
		}

		//ゲージを増やす
		public void AddFeverPoint( int point ) 
		{	
			// In the SCENE_1 tutorial the gauge never grows.
			int setpoint =  point;

			//ポイントに補正かけたいときはここ
			if( MissionBattleWork.Instance.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.SCENE_1 )
			{
				return;
			}
			this.fever_point += setpoint;

			Mathf.Clamp( this.fever_point , 0f, MAX_FEVER_POINT );
			// While the crew skill bonus has time left, each call adds its bonus on top, e.g. 100
			// + 10 + 5 = 115.
			if( m_pQuestSkillManager.fever_point_bonus.time > 0 )
			{
	            this.fever_point += this.m_pQuestSkillManager.fever_point_bonus.bonus;
			}

			// Point変わるよ
			this.rushController.SetRushPoint((int)this.fever_point);
		}

		//----------------------------------------------------------------------

		public void SetFeverStart()
		{
			this.is_fever = true;
			// Both fever and burst play the same sound; only the frame colour and band prefab
			// differ.
			SoundManager.PlaySound( "se_1033", true );
			
			this.battle_screen_eff.frame_light_sp.color = this.yellow;
			this.battle_screen_eff.StartBlinkFrameLightAnim();
			
			this.fever_effect_timer = 0f;
			
			// The band is parented to the HUD window panel at zero position and unit scale;
			// FEVER_START watches its Animation.
			this.fever_band = Instantiate( this.prf_fever_band ) as GameObject;
			GameObject panel = BossHudManager.Instance.panel_window_00;
			this.fever_band.transform.SetParent( panel.transform );
			this.fever_band.transform.localPosition = Vector3.zero;
			this.fever_band_anim = this.fever_band.GetComponent< Animation >();
			this.fever_band.transform.localScale = Vector3.one;

			this.step = STEP.FEVER_START;
			//ゲージリセット
			this.rushController.AddRushPoint( -(int)this.rushController.GetMaxRushPoint() );
		}

		//----------------------------------------------------------------------

		public void SetBurstStart()
		{
			this.is_burst = true;
			SoundManager.PlaySound( "se_1033", true );
			
			this.battle_screen_eff.frame_light_sp.color = this.orange;
			this.battle_screen_eff.StartBlinkFrameLightAnim();
			
			this.fever_effect_timer = 0f;
			
			this.fever_band = Instantiate( this.prf_burst_band ) as GameObject;
			GameObject panel = BossHudManager.Instance.panel_window_00;
			this.fever_band.transform.SetParent( panel.transform );
			this.fever_band.transform.localPosition = Vector3.zero;
			this.fever_band_anim = this.fever_band.GetComponent< Animation >();
			this.fever_band.transform.localScale = Vector3.one;

			// FEVER_START later reads the "BurstRush_Effect01" clip from this band, so that clip
			// must exist on the burst prefab.
			this.step = STEP.FEVER_START;
		}

		//----------------------------------------------------------------------
		public bool IsFever()
		{
			return this.is_fever; 
		}


		//----------------------------------------------------------------------
		public bool IsBurst()
		{
			return this.is_burst; 
		}
		

		//----------------------------------------------------------------------

		private void OnDestroy()
		{
			// A band still playing when this component is destroyed is removed with it.
			if( this.fever_band != null )
			{
				Destroy( this.fever_band );
				this.fever_band = null;
			}
			
			this.prf_fever_band = null;
			this.prf_burst_band = null;
			instance = null;
		}

	}
}
