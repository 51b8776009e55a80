/*
 * Runs one quest battle as a per-frame state machine. BattleStepManager calls UpdateManager while
 * its own step is INIT or PHASE_CHANGE, and UpdateManager sends the current step to one On*
 * handler. Each handler polls an animation, a camera effect, a timer or the enemy list, and sets
 * the next step when its wait ends. The flow runs through the mission-start effect, the player
 * ship's entrance, the boss BGM, the warning alert and the boss entry, then hands control to the
 * skill phase by writing the other managers' steps. From DESTROY_ALL_ENEMY it handles exits, item
 * drops, clear or turn-over effects and phase advancement, and ends by building the quest-end web
 * view URL. The anim and ceb fields hold whichever effect the current step is waiting on, so each
 * step must replace or clear them before the next step reads them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BattlePhaseManager : BaseSingleton<BattlePhaseManager>
{
	//戦闘シーケンスステップ enum
	public enum STEP
	{
		/// <summary>
		/// Members are not listed in the order they run; every handler names its next step
		/// explicitly.
		/// </summary>
		INIT,
		MISSION_START,
		APPEAR_PLAYER_SHIP,
		/// <summary>
		/// UpdateManager does nothing in WAIT, so this manager idles until step is assigned from
		/// elsewhere (the field is public).
		/// </summary>
		WAIT,
		ENEMY_COMMING_IN,
		WAIT_FIRST_ENEMY_COMMING_IN,
		BEFORE_BOSS_START,
		BOSS_START,
		CREATE_WORNING,
		BOSS_WAIT,
		BOSS_IN,
		DESTROY_ALL_ENEMY,
		NORMAL_OUT,
		CHECK_BOSS_OUT,
		BOSS_OUT,
		CHECK_LAST_PHASE,
		PHASE_CHANGE,
		QUEST_END,
	}

	/// <summary>
	/// Read by IsEnemyCommingIn. Changing it only takes effect on the next UpdateManager call.
	/// </summary>
	public STEP step = STEP.INIT;
	/// <summary>
	/// Reset to 0 when the mission starts and whenever a phase's enemies have all left.
	/// </summary>
	public int turn = 0;


	ItemGetEffect			itemGetEffect = null;			// アイテム獲得演出マネージャ
	GameObject				missionStart = null;			// 「MISSION START」表示オブジェクト
	GameObject				clearEffect = null;				// ボス戦終了 (FINISH検知) 後、画面表示されるエフェクト


	/// <summary>
	/// Animation of the HUD effect currently being waited on (mission start, warning, clear or
	/// turn-over). OnMissionStart, OnBossWait, OnCheckLastPhase and OnQuestEnd poll its isPlaying.
	/// </summary>
	Animation				anim = null;
	/// <summary>
	/// Camera effect component added to this GameObject: CameraAppearPlayer first, then
	/// CameraPhaseChange. It is destroyed and set to null once IsFinish returns true, and
	/// OnCheckLastPhase and OnPhaseChange treat null as "not created yet".
	/// </summary>
	CameraEffectBase		ceb = null;						// カメラ演出
	
	
	/// <summary>
	/// Accumulated only in OnBeforeBossStart and not reset in this class, so once it has passed 1
	/// second, later boss phases skip that wait.
	/// </summary>
	float					bossBgmTimer = 0.0f;			// ボスBGMタイマー
	/// <summary>
	/// Reset to 0 when it passes 1.5 seconds, so every boss phase waits the full time again.
	/// </summary>
	float					warningTimer = 0.0f;			// 警告アラート表示までの時間
	GameObject				warningAlertStart = null;		// 「WARNING,BOSS APPEAR」表示オブジェクト
	/// <summary>
	/// Reset in OnCheckBossOut. After 5 seconds it triggers the clear effect, and after 7 seconds
	/// it forces the boss to be removed.
	/// </summary>
	float					bossOutTimer = 0.0f;			// ボス退場カウンタ
	float					effectTimer = 0.0f;				// ボス戦終了 (FINISH検知) 後、経過タイミングで画面演出
	/// <summary>
	/// Never reset, so the 3-second minimum in OnQuestEnd is measured from the first QUEST_END
	/// frame.
	/// </summary>
	float					questEndTimer = 0.0f;			// クエスト終了カウンタ

	/// <summary>
	/// Copied from quest_battle_work.battle_phase_list, either in Start or on demand by the
	/// BattlePhase getter.
	/// </summary>
	private BattlePhase[]	battlePhase					= null;	// コンフィグコマンド情報
	GameObject				turnOverEffect				= null;									// ターンオーバーエフェクト
	public ShipReward ship_reward						= new ShipReward();
	/// <summary>
	/// Index into BattlePhase. It is only incremented in OnCheckLastPhase when IsLastPhase is
	/// false, which keeps it below Length.
	/// </summary>
	private int				currentPhaseNumber			= 0;
	/// <summary>
	/// If the array is read before Start has run, InitBattlePhase fills it here. Start then fills
	/// it again from the same list.
	/// </summary>
	public BattlePhase[]	BattlePhase	{ get { if( battlePhase == null ) { InitBattlePhase(); }	return battlePhase; }	}											// ミッション進行用のユニットリスト
	public int				CurrentPhaseNumber		{ get { return currentPhaseNumber; }	}
	public BattlePhase		CurrentBatlePhase		{ get { return BattlePhase[ CurrentPhaseNumber ]; } }
	public int				Length					{ get { return BattlePhase.Length; } }
	/// <summary>
	/// With 3 phases, index 2 gives 2 + 1 &gt;= 3, which is true. With an empty array, index 0
	/// gives 1 &gt;= 0, which is also true.
	/// </summary>
	public bool				IsLastPhase				{ get { return CurrentPhaseNumber + 1 >= Length; }	}
	/// <summary>
	/// Constant true, so every phase takes the boss route: BEFORE_BOSS_START → … → BOSS_IN →
	/// ENEMY_COMMING_IN.
	/// </summary>
	public bool				IsBossPhase				{ get { return true; }	}
	public bool				HasAdditionDrop			{ get { return CurrentBatlePhase.hasAddition; } }
	public virtual bool		IsEnemyCommingIn		{ get { return step == BattlePhaseManager.STEP.ENEMY_COMMING_IN; } }
	/// <summary>
	/// Cleared in OnInit and set from outside through the public setter. It switches the exit flow
	/// from the clear effect to the turn-over effect and suppresses item drops.
	/// </summary>
	public bool				IsTurnOver				{ get; set; }

    /// <summary>
    /// Singleton references cached in Start. The handlers assume they are filled before the first
    /// UpdateManager call.
    /// </summary>
    private GameWork				m_pGameWork             = null;
    private QuestBattleWork			m_pBattleWork			= null;
    private ScoreBoard				m_pScoreBoard			= null;
    private SoundManager			m_pSoundMng				= null;
    private QuestBattleManager		m_pBattleMng			= null;
    private ShipControl				m_pShipCtrl				= null;
    private HudManager				m_pHudMng				= null;
    private AttackObjectManager		m_pAtkObjMng			= null;
    private CameraWorkManager		m_pCameraWorkMng		= null;
    private EnemyShipManager2       m_pEnemyShipMng2        = null;
    private SkillStepManager        m_pSkillStepMng	        = null;
	private BattleStepManager		m_pBattleStepMng		= null;
    private QuestSkillManager       m_pQuestSkillMng        = null;
    private QuestCameraManager      m_pQuestCameraMng       = null;


	void Start()
	{
		GameWork						pGameWork						= BaseSingleton<GameWork>.Instance;
		m_pGameWork 													= pGameWork;
		m_pBattleWork													= pGameWork.quest_battle_work;
		m_pScoreBoard													= ScoreBoard.Instance;
		m_pBattleMng													= QuestBattleManager.Instance;
		// The player's ShipControl is taken from QuestBattleManager.player_ship. OnCheckBossOut
		// and OnBossOut look it up again instead of using this cache.
		m_pShipCtrl														= m_pBattleMng.player_ship.GetComponent<ShipControl>();
		m_pHudMng														= HudManager.Instance;
		m_pAtkObjMng													= AttackObjectManager.Instance;
		m_pCameraWorkMng												= CameraWorkManager.Instance;
		m_pEnemyShipMng2												= EnemyShipManager2.Instance;
		m_pSkillStepMng													= SkillStepManager.Instance;
		m_pQuestSkillMng												= QuestSkillManager.Instance;
		m_pQuestCameraMng												= QuestCameraManager.Instance;
		m_pBattleStepMng												= BattleStepManager.Instance;
		battlePhase														= m_pBattleWork.battle_phase_list.ToArray( );

		ScoreBoard scoreBoard											= BaseSingleton<ScoreBoard>.Instance;
		// Passes the phase count so that ScoreBoard keeps one drop-item flag per phase.
		// CreateAddDropItem reads and sets these flags by phase index.
		scoreBoard.InitDropItemGetFlagTbl( Length );
	}
	
	/// <summary>
	/// Same setup as the end of Start, for callers that reach BattlePhase before Start has run.
	/// </summary>
	public void InitBattlePhase( )
	{
		battlePhase														= BaseSingleton<GameWork>.Instance.quest_battle_work.battle_phase_list.ToArray( );

		ScoreBoard scoreBoard											= BaseSingleton<ScoreBoard>.Instance;
		scoreBoard.InitDropItemGetFlagTbl( Length );
	}

	// Update
	public void UpdateManager()
	{
		// Exactly one handler runs per call, so a step chosen by a handler starts running on the
		// next frame.
		switch (step)
		{
		case STEP.WAIT:
			break;
		case STEP.INIT:
			OnInit();
			break;
		case STEP.MISSION_START:
			OnMissionStart();
			break;
		case STEP.APPEAR_PLAYER_SHIP:
			OnAppearPlayerShip();
			break;
		case STEP.ENEMY_COMMING_IN:
			OnEnemyCommingIn();
			break;
		case STEP.WAIT_FIRST_ENEMY_COMMING_IN:
			OnWaitFirstEnemyCommingIn();
			break;
		case STEP.BEFORE_BOSS_START:
			OnBeforeBossStart();
			break;
		case STEP.BOSS_START:
			OnBossStart();
			break;
		case STEP.CREATE_WORNING:
			OnCreateWorning();
			break;
		case STEP.BOSS_WAIT:
			OnBossWait();
			break;
		case STEP.BOSS_IN:
			OnBossIn();
			break;
		case STEP.DESTROY_ALL_ENEMY:
			OnDestroyAllEnemy();
			break;
		case STEP.CHECK_BOSS_OUT:
			OnCheckBossOut();
			break;
		case STEP.BOSS_OUT:
			OnBossOut();
			break;
		case STEP.NORMAL_OUT:
			OnNormalOut();
			break;
		case STEP.CHECK_LAST_PHASE:
			OnCheckLastPhase();
			break;
		case STEP.PHASE_CHANGE:
			OnPhaseChange();
			break;
		case STEP.QUEST_END:
			OnQuestEnd();
			break;
		default:
			break;
		}
	}
	
	//=========================================================================
	//	internal methods
	//=========================================================================
	
	void OnInit()
	{
		// Hides the player ship until the mission-start animation has finished. OnMissionStart
		// restores alpha to 1.
		m_pShipCtrl.SetAlpha( 0.0f, 0.0f );
		// Loads the mission-start prefab and places it under the HUD panel at the origin with unit
		// scale. Its Animation goes into anim for OnMissionStart to poll.
		var effect = ResourceLoader.Load<GameObject>( "Prefabs/SpriteAnimation/mission_effect00",false,false );
		missionStart = GameObject.Instantiate( effect ) as GameObject;
		SoundSetting.Instance.SetSeSound(missionStart);
		missionStart.transform.parent = m_pHudMng.panel.transform;
		missionStart.transform.localPosition = Vector3.zero;
		missionStart.transform.localScale = Vector3.one;
		anim = missionStart.GetComponent<Animation>();
		effect = null;

		step = STEP.MISSION_START;

		///////////////////////////////////////////////////////////////////////
		//白ミサイル初期化
		for( int i = 0; i < 20; ++ i )
		{
			GameObject attack_object = Instantiate( m_pAtkObjMng.prefab_normal_missile_white ) as GameObject;
			attack_object.transform.parent = m_pBattleMng.stage.transform;
			attack_object.SetActive( false );
			m_pAtkObjMng.Add( attack_object );
		}
        ///////////////////////////////////////////////////////////////////////

		IsTurnOver = false;
	}
	
	void OnMissionStart()
	{
		// Holds this step until the mission-start animation stops.
		if( anim.isPlaying ) { return; }

		Destroy( missionStart );
		turn = 0;

		m_pShipCtrl.SetAlpha( 1.0f, 0.0f );
		// CameraWorkManager is held in WAIT while CameraAppearPlayer plays, and OnAppearPlayerShip
		// sets it back to NORMAL.
		ceb = gameObject.AddComponent<CameraAppearPlayer>();
		m_pCameraWorkMng.step = CameraWorkManager.STEP.WAIT;
		step = BattlePhaseManager.STEP.APPEAR_PLAYER_SHIP;
	}

	void OnAppearPlayerShip()
	{
		// 演出が終了してなければ以下の処理を行わない
		if ( !ceb.IsFinish() ) { return; }

		Destroy( ceb );
		ceb = null;
        anim = null;
		m_pCameraWorkMng.step = CameraWorkManager.STEP.NORMAL;

		// Restarts the enemy creation counters before the first enemies are brought in.
		m_pEnemyShipMng2.createTimer = 0.0f;
		m_pEnemyShipMng2.createShipNum = 0;

		step = ( IsBossPhase ? BattlePhaseManager.STEP.BEFORE_BOSS_START : BattlePhaseManager.STEP.ENEMY_COMMING_IN );
		
		// Fades out the field BGM unless the boss BGM is already playing. The fade runs during
		// OnBeforeBossStart's 1-second wait.
		if( IsBossPhase && !IsPlayBossBGM )
		{
			SoundManager.FadeoutBgm(10.0f);
		}
	}
	
	/// <summary>
	/// 全ての敵が登場し終わるまで待つ
	/// </summary>
	void OnEnemyCommingIn()
	{
		// If the lead enemy is already dead, hands control to the skill phase. The count check
		// below still runs in the same frame.
		if ( m_pEnemyShipMng2.EnemyShipList.Count > 0 )
		{
			EnemyShipControl pShipControl = m_pEnemyShipMng2.EnemyShipList[0].EnemyShipControl;
			if ( pShipControl != null && pShipControl.IsDead() )
			{
				step						= BattlePhaseManager.STEP.WAIT;
				m_pSkillStepMng.step		= SkillStepManager.STEP.INIT_SKILL_ENABLE_PHASE;
				m_pBattleStepMng.step		= BattleStepManager.STEP.PHASE_SKILL_ATTACK;
			}
		}

        // In a boss phase this proceeds once at least one ship exists. Otherwise the count must
        // equal the phase's enemy_ship_info length, for example 3 of 3.
        int count = m_pEnemyShipMng2.EnemyShipList.Count;
		if(
		   ( !IsBossPhase && count != CurrentBatlePhase.enemy_ship_info.Length ) ||
		   (  IsBossPhase && count <  1 )
		)
			return;

		// Prepares the player attack phase and hides the HP gauges while the enemies are still
		// entering.
		BaseSingleton<PlayerAttackStepManager>.Instance.InitPlayerAttackPhase();
		m_pEnemyShipMng2.SwitchHpGaugeBarActivity( false );

		step = BattlePhaseManager.STEP.WAIT_FIRST_ENEMY_COMMING_IN;
	}
	
	void OnWaitFirstEnemyCommingIn()
	{
		// Indexes the list at [0]. This is only reached after OnEnemyCommingIn has seen at least
		// one ship.
		EnemyShip				pEnemyShip				= m_pEnemyShipMng2.EnemyShipList[0];
		EnemyShipAiBase			pEnemyShipAiBase		= pEnemyShip.ship.GetComponent<EnemyShipAiBase>();
		EnemyShipControl		pControl				= pEnemyShip.EnemyShipControl;
		
		if ( pControl != null && pControl.IsDead() )
		{
			step						= BattlePhaseManager.STEP.WAIT;
			m_pSkillStepMng.step		= SkillStepManager.STEP.INIT_SKILL_ENABLE_PHASE;
			m_pBattleStepMng.step		= BattleStepManager.STEP.PHASE_SKILL_ATTACK;
		}

		// When the lead enemy has finished entering, shows the HP gauges 1 second later through
		// the coroutine, starts the skill phase and parks this manager in WAIT.
		if( pEnemyShipAiBase != null && !pEnemyShipAiBase.IsComingInStage() )
		{
			StartCoroutine( WaitThenCallback( 1.0f, 
				delegate{
					BaseSingleton<EnemyShipManager2>.Instance.SwitchHpGaugeBarActivity( true );
				})
			);
            m_pSkillStepMng.step = SkillStepManager.STEP.INIT_SKILL_ENABLE_PHASE;
            m_pBattleStepMng.step = BattleStepManager.STEP.PHASE_SKILL_ATTACK;

			step					= BattlePhaseManager.STEP.WAIT;
		}
	}
	
	/// <summary>
	/// Moves to BOSS_START when there is no BGM source, when the boss BGM is already playing, or
	/// after more than 1 second (about 61 frames at 60 fps).
	/// </summary>
	void OnBeforeBossStart()
	{
		var _bgm = SoundManager.GetBgmAudioSource();
		if( _bgm == null )
		{
			step = BattlePhaseManager.STEP.BOSS_START;
		}
		else if( IsPlayBossBGM )
		{
			step = BattlePhaseManager.STEP.BOSS_START;
		}
		else
		{
			bossBgmTimer += Time.deltaTime;
			if( bossBgmTimer > 1.0f )
			{
				step = BattlePhaseManager.STEP.BOSS_START;
			}
		}
	}
	
	/// <summary>
	/// If the boss BGM is not playing, the BGM is stopped on every frame and the warning waits
	/// until more than 1.5 seconds have passed. If it is playing, the volume is set and the warning
	/// starts on the next frame.
	/// </summary>
	void OnBossStart()
	{
		if( !IsPlayBossBGM )
		{
			SoundManager.StopBgm();
			warningTimer += Time.deltaTime;
			if( warningTimer > 1.5f )
			{
				warningTimer	= 0.0f;
				step			= BattlePhaseManager.STEP.CREATE_WORNING;
			}
		}
		else
		{
			step			= BattlePhaseManager.STEP.CREATE_WORNING;
			SoundManager.ChangeBgmVolume(SoundSetting.Instance.Bgm,1.0f);
		}
	}

	/// <summary>
	/// Builds the warning alert the same way as the mission-start effect. BOSS_WAIT then waits for
	/// its animation to finish.
	/// </summary>
	void OnCreateWorning()
	{
		var effect = ResourceLoader.Load<GameObject>( "Prefabs/SpriteAnimation/warning_alrt" ,false,false);
		warningAlertStart = GameObject.Instantiate( effect ) as GameObject;
		SoundSetting.Instance.SetSeSound(warningAlertStart);
		warningAlertStart.transform.parent = m_pHudMng.panel.transform;
		warningAlertStart.transform.localPosition = Vector3.zero;
		warningAlertStart.transform.localScale = Vector3.one;
		anim = warningAlertStart.GetComponent<Animation>();

		effect = null;

		step = BattlePhaseManager.STEP.BOSS_WAIT;
	}

	/// <summary>
	/// Removes the alert once its animation stops and clears anim so that later steps do not poll a
	/// destroyed object.
	/// </summary>
	void OnBossWait()
	{
		if( anim.isPlaying ) { return; }

		Destroy( warningAlertStart );
		warningAlertStart = null;
		anim = null;
		step = BattlePhaseManager.STEP.BOSS_IN;
	}
	
	/// <summary>
	/// Switches to the stage's boss BGM when one is defined and not yet playing, and otherwise only
	/// changes the volume.
	/// </summary>
	void OnBossIn()
	{
        string bgm_name = m_pBattleWork.stage_info.boss_bgm;
		if (
			!string.IsNullOrEmpty( bgm_name ) &&
			!IsPlayBossBGM
			)
		{
            SoundManager.ChangeBgm(1.0f, bgm_name);
		}
		else
		{
			SoundManager.ChangeBgmVolume(SoundSetting.Instance.Bgm,1.5f);
		}

        m_pCameraWorkMng.SetBossDirection();

        // The boss is built from enemy_ship_info[0], so every phase needs at least one entry. The
        // return to ENEMY_COMMING_IN then waits until the boss is in the list.
        EnemyShipInfo ship_info = CurrentBatlePhase.enemy_ship_info[0];
        m_pEnemyShipMng2.CreateBossShip( ship_info.ship_index, ship_info );

        step = BattlePhaseManager.STEP.ENEMY_COMMING_IN;
	}
	
	/// <summary>
	/// Makes any surviving enemies escape, disables the tap-start and skill board HUD, starts the
	/// non-chain item drop at the enemies' drop position, and runs the turn-end skill updates
	/// before choosing the exit route.
	/// </summary>
	void OnDestroyAllEnemy()
	{
		if( m_pEnemyShipMng2.IsExistAlivalEnemy )
		{
			m_pEnemyShipMng2.EscapeAllEnemy( );
		}
		
		m_pHudMng.SetTapStartEnable( false );
		m_pHudMng.DispSkillBoad( false );

		CreateItemGetEffect( m_pEnemyShipMng2.NormalItemDropPosition ,false);
        m_pQuestSkillMng.UpdatePlayerTurnEnd( );
        m_pQuestSkillMng.UpdateDamageReduce();

		step = ( IsBossPhase ? BattlePhaseManager.STEP.CHECK_BOSS_OUT : BattlePhaseManager.STEP.NORMAL_OUT );
	}
	
	/// <summary>
	/// Takes the boss exit only if the first listed ship is a boss. It resets bossOutTimer, shows
	/// the player ship, switches the camera to BOSS_OUT and, on turn over, starts the turn-over
	/// effect that OnQuestEnd will wait on.
	/// </summary>
	void OnCheckBossOut()
	{
		if( m_pEnemyShipMng2.EnemyShipList.Count > 0 && m_pEnemyShipMng2.EnemyShipList[ 0 ].EnemyShipControl.IsBoss )
		{
			bossOutTimer = 0.0f;
			ShipControl shipControl = m_pBattleMng.player_ship.GetComponent<ShipControl>();
			
			shipControl.SetAlpha( 1.0f, 1.0f );
			m_pCameraWorkMng.step = CameraWorkManager.STEP.BOSS_OUT;
			if( IsTurnOver == true )
			{
				turnOverEffect = CreateTurnOverEffect();
				anim           = turnOverEffect.GetComponent<Animation>();
			}
			step = BattlePhaseManager.STEP.BOSS_OUT;
		}
		else
		{
			step = BattlePhaseManager.STEP.NORMAL_OUT;
		}
	}

	/// <summary>
	/// True only when a BGM source with a clip exists and the clip's name equals the stage's
	/// boss_bgm.
	/// </summary>
	public bool IsPlayBossBGM
	{
		get
		{
			AudioSource _bgm = SoundManager.GetBgmAudioSource();
			if( _bgm != null 
				&& _bgm.clip != null
				&& _bgm.clip.name.Equals( BaseSingleton<GameWork>.Instance.quest_battle_work.stage_info.boss_bgm )
				)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// While ships remain, the list is cleared once the drop position falls below y = -40, after 7
	/// seconds, or on a full-screen tap. The ships themselves are destroyed only without turn over.
	/// On the next frame the empty list releases the exit.
	/// </summary>
	void OnBossOut()
	{
		List<EnemyShip>				enemyList				= m_pEnemyShipMng2.EnemyShipList;
		
		bossOutTimer += Time.deltaTime;
		if( enemyList.Count < 1 )
		{
			turn							= 0;
			m_pEnemyShipMng2.createTimer	= 100.0f;
			m_pEnemyShipMng2.createShipNum	= 0;
			m_pCameraWorkMng.step			= CameraWorkManager.STEP.WAIT;
			m_pQuestCameraMng.SetTraceMode( false );

			// The last phase or a turn over ends the quest. Otherwise the ship is hidden again and
			// CHECK_LAST_PHASE advances to the next phase.
			if( IsLastPhase || IsTurnOver ) {step = BattlePhaseManager.STEP.QUEST_END;}
            else
			{
				ShipControl shipControl = m_pBattleMng.player_ship.GetComponent<ShipControl>();
				shipControl.SetAlpha( 0.0f, 0.0f );
				step = BattlePhaseManager.STEP.CHECK_LAST_PHASE;
			}
		}
		else
		{
			// Created at most once, after 5 seconds on the last phase without turn over.
			// CreateClearEffect also enables full-screen tapping.
			if( clearEffect == null && bossOutTimer > 5.0f && IsLastPhase && IsTurnOver == false )
			{
				clearEffect = CreateClearEffect();
			}

			if( m_pEnemyShipMng2.NormalItemDropPosition.y < -40.0f || bossOutTimer > 7.0f || m_pBattleMng.IsTapFullScreen)
			{
				if( IsTurnOver == false )
				{
					foreach( EnemyShip va in enemyList )
					{
						Destroy( va.ship );
						Destroy( va.ship_base );
						Destroy( va );
					}
				}
				enemyList.Clear();
			}
		}
	}
	
	/// <summary>
	/// Waits until the item effect is gone and no enemies remain. A destroyed ItemGetEffect
	/// component compares equal to null because of Unity's overloaded equality.
	/// </summary>
	void OnNormalOut()
	{
		if( itemGetEffect != null || m_pEnemyShipMng2.EnemyShipList.Count > 0 )
		{
			return;
		} 
		
		turn                          = 0;
		m_pEnemyShipMng2.createTimer = 100.0f;
		m_pEnemyShipMng2.createShipNum = 0;
		m_pCameraWorkMng.step         = CameraWorkManager.STEP.WAIT;
		m_pQuestCameraMng.SetTraceMode( false );
		
		// On turn over the quest ends behind the turn-over effect. Otherwise the last-phase check
		// decides between the clear sequence and the next phase.
		if( IsTurnOver == true )
		{
			turnOverEffect = CreateTurnOverEffect();
			anim           = turnOverEffect.GetComponent<Animation>();
				step = BattlePhaseManager.STEP.QUEST_END;
		}
		else
		{
			step = BattlePhaseManager.STEP.CHECK_LAST_PHASE;
		}
	}

	/// <summary>
	/// On the last phase it waits until no Stage/BulletEnemy(Clone) object exists, then starts a
	/// ship-in-only CameraPhaseChange and, 2 seconds later, the clear effect. It ends once the
	/// clear animation has stopped and the camera effect has finished.
	/// </summary>
	void OnCheckLastPhase()
	{			
		if( IsLastPhase )
		{
			if( ceb == null )
			{
				m_pQuestCameraMng.SetSmoothLookAtEnable( false );
				if( GameObject.Find( "Stage/BulletEnemy(Clone)" ) == null )
				{
					ceb = gameObject.AddComponent<CameraPhaseChange>( );
					(ceb as CameraPhaseChange).SetShipInOnly( true );
					effectTimer = 0.0f;
				}
			}
			else
			{
				effectTimer += Time.deltaTime;
				// The else-if means the frame that creates the clear effect never also runs the
				// finish check.
				if( effectTimer > 2.0f && clearEffect == null )
				{
					clearEffect = CreateClearEffect();
					anim        = clearEffect.GetComponent<Animation>();
				}
				else if( anim != null && !anim.isPlaying && ceb.IsFinish() )
				{
					Destroy( ceb );
					ceb = null;
					
					Resources.UnloadUnusedAssets( ); 
					step = BattlePhaseManager.STEP.QUEST_END;
				}
			}
		}
		else
		{
            // Advances to the next phase before PHASE_CHANGE, so the following BEFORE_BOSS_START
            // and BOSS_IN read the new phase's data.
            currentPhaseNumber++;

            if (IsBossPhase && !IsPlayBossBGM)
            {
                SoundManager.FadeoutBgm(10.0f);
            }

            m_pQuestCameraMng.SetSmoothLookAtEnable( false );
			step = BattlePhaseManager.STEP.PHASE_CHANGE;
		}
	}
	
	/// <summary>
	/// Uses the same bullet check as the last-phase path, then plays CameraPhaseChange. When it
	/// finishes, assets are unloaded, the camera direction is changed and the boss sequence
	/// restarts for the new phase.
	/// </summary>
	void OnPhaseChange()
	{
		if( ceb == null )
		{
			if( GameObject.Find( "Stage/BulletEnemy(Clone)" ) == null )
			{
				ceb = gameObject.AddComponent<CameraPhaseChange>( );
			}
		}
		else
		{
			if( ceb.IsFinish() )
			{
				Destroy( ceb );
				ceb = null;

				Resources.UnloadUnusedAssets(); 
				m_pCameraWorkMng.ChangeDirection();
				m_pCameraWorkMng.step = CameraWorkManager.STEP.NORMAL;

                step = (IsBossPhase ? BattlePhaseManager.STEP.BEFORE_BOSS_START : BattlePhaseManager.STEP.ENEMY_COMMING_IN);
			}
		}
	}

	/// <summary>
	/// Without turn over it waits at least 3 seconds and then for the clear animation, and a tap
	/// skips both waits. With turn over (IsBossPhase is true) only the turn-over animation is
	/// awaited. For example, with a 4-second clear animation and no tap, the first check passes at
	/// 3 seconds and the second holds until 4 seconds.
	/// </summary>
	void OnQuestEnd()
	{
		questEndTimer += Time.deltaTime;
		bool		scrennTap			= m_pBattleMng.IsTapFullScreen;
		if( questEndTimer < 3.0f && !scrennTap && IsTurnOver == false ) { return; }
		
		if( IsTurnOver == true )
		{
			if( IsBossPhase == false )
			{
				if( questEndTimer < 3.0f && !scrennTap )   
				{
					return;
				}
			}
			if( turnOverEffect != null && anim != null && anim.isPlaying && !scrennTap) { return; }
			// Parks this manager, ends BattleStepManager's flow and leaves the quest.
			step = BattlePhaseManager.STEP.WAIT;
			m_pBattleStepMng.step = BattleStepManager.STEP.END;
			EndQuest();
		}
		else
		{
			if( clearEffect != null && anim != null && anim.isPlaying && !scrennTap ) { return; }
			step = BattlePhaseManager.STEP.WAIT;
			m_pBattleStepMng.step = BattleStepManager.STEP.END;
			EndQuest();
		}
	}

	/// <summary>
	/// アイテム獲得演出初期化
	/// </summary>
	void CreateItemGetEffect( Vector3 pos , bool isChain = false )
	{
		if(IsTurnOver == true)
		{
			return;
		}
		if ( isChain == true ) 
		{
			itemGetEffect = gameObject.AddComponent<ItemGetEffect>();
			itemGetEffect.Init( CurrentBatlePhase.AddDropBoxType , 1 , pos , isChain);
		}
		else  if ( CurrentBatlePhase.wood_box > 0 )
		{
			itemGetEffect = gameObject.AddComponent<ItemGetEffect>();
			itemGetEffect.Init( ItemGetEffect.BoxType.WOOD, CurrentBatlePhase.wood_box , pos,isChain);
		}
		else if ( CurrentBatlePhase.gold_box > 0 )
		{
			itemGetEffect = gameObject.AddComponent<ItemGetEffect>();
			itemGetEffect.Init( ItemGetEffect.BoxType.GOLD, CurrentBatlePhase.gold_box , pos,isChain);
		}
	}

	/// <summary>
	/// 上乗せ箱をドロップさせるかチェック、させるならツール x 5を生成する
	/// </summary>
	public void CreateAddDropItem()
	{
		if(BaseSingleton<GameWork>.Instance.quest_battle_work.tutorial_type != QuestBattleWork.TUTORIAL_TYPE.NORMAL)
		{
			return;
		}
		if(IsTurnOver == true)
		{
			return;
		}
		BattlePhaseManager bpm = BaseSingleton<BattlePhaseManager>.Instance;
		if( m_pScoreBoard.IsUpdatedDropItemGetFlagTbl( bpm.CurrentPhaseNumber ) == false )
		{
			BattlePhase currentBattlePhase = bpm.CurrentBatlePhase;
			if( currentBattlePhase.hasAddition == false )
			{
				return;
			}

			m_pScoreBoard.UpdateDropItemGetFlagTbl( bpm.CurrentPhaseNumber );
			
			CreateItemGetEffect( Vector3.zero ,true);
		}
	}

	/// <summary>
	/// クリアエフェクトを生成する
	/// </summary>
	GameObject CreateClearEffect()
	{
		var effectPrefab = ResourceLoader.Load<GameObject>( "Prefabs/SpriteAnimation/clear_effect00" ,false,false);
		var clone = GameObject.Instantiate( effectPrefab ) as GameObject;
		SoundSetting.Instance.SetSeSound(clone);
		clone.transform.parent = m_pHudMng.panel.transform;
		clone.transform.localPosition = Vector3.zero;
		clone.transform.localScale = Vector3.one;
		effectPrefab = null;
		m_pBattleMng.TapFullScreenEnable( true );

		return clone;
	}

	/// <summary>
	/// ターンオーバーエフェクトを生成する
	/// </summary>
	GameObject CreateTurnOverEffect()
	{
		var effectPrefab = ResourceLoader.Load<GameObject>( "Prefabs/SpriteAnimation/GameOver_effect" ,false,false);
		var clone = GameObject.Instantiate( effectPrefab ) as GameObject;
		SoundSetting.Instance.SetSeSound(clone);
		clone.transform.parent        = m_pHudMng.panel.transform;
		clone.transform.localPosition = Vector3.zero;
		clone.transform.localScale    = Vector3.one;
		effectPrefab = null;
		m_pBattleMng.TapFullScreenEnable( true );
		SoundManager.PlaySound( "se_1033",true );

		return clone;
	}


	/// <summary>
	/// A sec of 0 yields null, which resumes on the next frame. Any other value waits that many
	/// seconds, and then callback runs once.
	/// </summary>
	protected IEnumerator WaitThenCallback( float sec, System.Action callback ) 
	{
		yield return sec == 0.0f ? null : new WaitForSeconds( sec );
		callback( );
	}

	/// <summary>
	/// Tutorial scenes 1 and 2 hand off to TutorialStepManager.Check and build no URL.
	/// </summary>
	protected void EndQuest()
	{
		if( m_pBattleWork.tutorial_type == QuestBattleWork.TUTORIAL_TYPE.SCENE_1 )
		{
			BaseSingleton<TutorialStepManager>.Instance.Check();
			return;
		}

		if( m_pBattleWork.tutorial_type == QuestBattleWork.TUTORIAL_TYPE.SCENE_2 )
		{
			BaseSingleton<TutorialStepManager>.Instance.Check();
			return;
		}

		// 「画面タップ」演出の終了者に、UC_Complete URLを生成し、WebView起動
		m_pGameWork.simple_webview_url =
			EnvironmentConfig.QuestEndURL +
				"?skill_use_num=" + m_pHudMng.skill_use_num.ToString() +
				"&rush_count=" + FeverGauge.Instance.fever_into_count.ToString();
		{
			string collection_of_battle_number = m_pScoreBoard.GetDropItemGetBattleNumCsv();
			if( collection_of_battle_number != null )
			{
				m_pGameWork.simple_webview_url += "&drop_item_battle_num_csv=" + collection_of_battle_number;
			}
		}
		{
			long score = m_pScoreBoard.GetScore();
			string score_str = score.ToString();
			m_pGameWork.simple_webview_url += "&score=" + score_str;
		}

		// When stage_id is "1", the URL is replaced by EnvironmentConfig.DebugQuestEndURL and the
		// scene change passes false.
		if( BaseSingleton<MissionBattleWork>.Instance.stage_id == "1" )
		{
			m_pGameWork.simple_webview_url = EnvironmentConfig.DebugQuestEndURL;
			TFSceneManager.ChangeScene( TFSceneManager.SIMPLE_WEBVIEW, false );	// デバッグ発進
		}
		else
		{
			WebViewHistory webViewHistory = WebViewHistory.Instance;
			webViewHistory.BackAndPeek();	// ここで入れた分をPOPして
			webViewHistory.HistorySetPop();	// 最終地点に変更（ここで入れた分が削除されている事を祈る）
	
			//「伊14-2」などのように、そのエリアにあるステージの最終日のボスを倒した時（かつ２度目以降以外の時）
			//WebViewなしでゲームシーン起動するため、ボス撃破後の戻り先がおかしな感じになってしまうので、
			//ボス撃破時、最終地点という WebViewのURLスタックをそのまま残す
			int stage_id_int           = int.Parse( BaseSingleton<MissionBattleWork>.Instance.stage_id );							// 現在選択中のステージID
			int size                   = MasterDataManager.Instance.MQuestStageList.Get(stage_id_int).QuestAreas.Length;			// 現在選択中ステージのエリア総数
			bool is_complete_second_and = BaseSingleton<UserDataManager>.Instance.UserQuestAreas[ int.Parse( m_pBattleWork.area_id) ].IsClear;	// エリアはクリアしているか
			// int.Parse throws a FormatException if stage_id or area_id is not an integer. As an
			// example, with 4 areas the check is whether area_id ends with "4" and that area is
			// not yet cleared, in which case the current history set is removed.
			if(
				m_pBattleWork.area_id.EndsWith( size.ToString() )	// 最終エリアID
				&& !is_complete_second_and ) 						// ボス未撃破
			{
				webViewHistory.RemoveCurrentHistorySet();			// 最終地点削除
			}
			TFSceneManager.ChangeScene( TFSceneManager.SIMPLE_WEBVIEW, true );	// クエスト発進
		}
	}
}
