/*
 * Holds the battle's top-level step and creates its sub-managers as components on the same
 * GameObject in Awake. Each Update first runs the event hook. Unless WaitAllStep is set, it then
 * updates the player-dead, enemy-ship and camera managers and passes the frame to the manager for
 * the current step: BattlePhaseManager for INIT and PHASE_CHANGE, SkillStepManager, or
 * PlayerAttackStepManager. Steps are moved forward by other classes writing the public step field.
 */
using UnityEngine;


/// <summary>
/// 戦闘〜戦闘終了までの全てのフェーズを管理
/// </summary>
public class BattleStepManager : BaseSingleton<BattleStepManager>
{
	/// <summary>
	/// A condition that is polled every frame by ExecuteEvent.
	/// </summary>
	public delegate bool	EventTerm();
	
	
    public enum STEP
	{
		WAIT = 0,
		INIT,													// 初期化待ち
		#region サークル-攻撃次フェーズ順序固定
		PHASE_SKILL_ATTACK,										// スキル攻撃フェーズ
		PHASE_PLAYER_ATTACK,									// 自機攻撃フェーズ
		PHASE_ENEMY_ATTACK,										// 敵攻撃フェーズ
		#endregion サークル-攻撃次フェーズ順序固定
		
		
		PHASE_CHANGE,											// フェーズ変更 [ボスフェーズ等]
		PLAYER_DEAD,											// ターンオーバーで終了
		WAIT_CONTINUE,											// コンティニュー待ち
		END,													// 終了
	}

	public    STEP							step                    = STEP.WAIT;					// 戦闘ステップ
    private   BattlePhaseManager			m_pBattlePhaseMng		= null;							// 1戦闘フェーズStep製造機
    private   CameraWorkManager				m_pCameraWorkMng		= null;							// カメラワーク製造機
	private   EnemyShipManager2				m_pEnemyShipMng2		= null;							// 敵出撃製造機
	
	private   PlayerAttackStepManager		m_pPlayerAtkStepMng		= null;							// 自機攻撃製造機
	private   SkillStepManager				m_pSkillStepMng			= null;							// スキル攻撃製造機
	private   PlayerDeadStepManager			m_pPlayerDeadStepMng	= null;							// ゲームオーバー製造機
	
	/// <summary>
	/// When true, Update runs only the event hook and no step or common processing.
	/// </summary>
	public    bool							WaitAllStep				{get; set;}						// 全ステップをストップ
	public    bool							IsEventFire				{get; set;}						// イベント発火中
	public    EventTerm						beginTerm				= null;							// イベント開始条件
	public    System.Action					mainAction				= null;							// イベント本体
	public    EventTerm						endTerm					= null;							// イベント終了条件
	public    System.Action					endAction				= null;							// イベント終了時のコールバック関数
	
	
	
	/// <summary>
	/// Starts in INIT so that the first frames drive BattlePhaseManager's opening sequence.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		step						= STEP.INIT;						// 初期化待ち
		m_pBattlePhaseMng			= gameObject.AddComponent<BattlePhaseManager>();
		m_pCameraWorkMng			= gameObject.AddComponent<CameraWorkManager>();
		m_pEnemyShipMng2			= gameObject.AddComponent<EnemyShipManager2>();
		
		m_pPlayerAtkStepMng			= gameObject.AddComponent<PlayerAttackStepManager>();
		m_pSkillStepMng				= gameObject.AddComponent<SkillStepManager>();
		m_pPlayerDeadStepMng		= gameObject.AddComponent<PlayerDeadStepManager>();
	}
	
	/// <summary>
	/// 毎フレーム、イベントと現在のステップを更新する
	/// </summary>
	private void Update()
	{
		ExecuteEvent();
		
		if( WaitAllStep )
			return;

		CommonProcess();
		switch( step )
		{
			case STEP.INIT:						// 何もする前
				m_pBattlePhaseMng.UpdateManager();
				break;
			
		// サークル-攻撃順序固定
			case STEP.PHASE_SKILL_ATTACK:				// ［スキル攻撃/自機オートアタック待ち］StepManager(スキル有効無効の判定)→SkillStepManager
				m_pSkillStepMng.UpdateManager();
				break;
			case STEP.PHASE_PLAYER_ATTACK:				// ［自機攻撃］StepManager(敵を倒すか、生き残るか)→DamageStepManager[敵のダメージ処理]→[ミサイル関連更新]
				m_pPlayerAtkStepMng.UpdateManager();
				break;
			case STEP.PHASE_ENEMY_ATTACK:				// ［敵攻撃］StepManager→[ミサイル情報更新]
				break;
			
		// 戦闘終了のためのアクション待ち
			case STEP.PHASE_CHANGE:						// 演出など
				m_pBattlePhaseMng.UpdateManager();
				break;
			case STEP.PLAYER_DEAD:						// ターンオーバーで終了
				break;
			case STEP.END:								// 終了
				break;
		}
	}
	
	
	// 自機攻撃フェーズ中か
	public virtual bool IsPlayerAttackPhase()
	{
		return step == STEP.PHASE_PLAYER_ATTACK;
	}
	
	// 敵攻撃フェーズ中か
	public virtual bool IsEnemyAttackPhase()
	{
		return step == STEP.PHASE_ENEMY_ATTACK;
	}
	
	/// <summary>
	/// Replaces any previous event. When no endTerm is given, the event ends as soon as its start
	/// condition holds.
	/// </summary>
	public void SetEvent( EventTerm beginTerm,
						  System.Action mainAction,
						  EventTerm endTerm = null,
						  System.Action endAction = null )
	{
		this.beginTerm = beginTerm;
		this.mainAction = mainAction;
		
		if( endTerm == null )
			this.endTerm = beginTerm;
		else
			this.endTerm = endTerm;
		
		this.endAction = endAction;
	}
	
	private void CommonProcess()
	{
		m_pPlayerDeadStepMng.UpdateManager();
		m_pEnemyShipMng2.UpdateManager();
		m_pCameraWorkMng.UpdateManager();
	}
	
	/// <summary>
	/// mainAction runs on every frame in which beginTerm returns true, not just once. For example,
	/// if endTerm is beginTerm, the event starts and ends in the same frame, right after
	/// mainAction.
	/// </summary>
	private void ExecuteEvent()
	{
		if( beginTerm != null )
		{
			if( beginTerm() )
			{
				IsEventFire = true;
				
				if( mainAction != null )
					mainAction();
			}
		}
		
		if( IsEventFire )
		{
			if( endTerm != null )
			{
				bool isAllEnd = true;
				// Each delegate in a multicast endTerm is checked, and all of them must return
				// true. The check stops at the first false.
				foreach( EventTerm et in endTerm.GetInvocationList() )
				{
					if( !et() )
					{
						isAllEnd = false;
						break;
					}
				}
				
				if( isAllEnd )
				{
					// Clears only beginTerm and mainAction. endTerm and endAction keep their
					// values, but with beginTerm null and IsEventFire false nothing runs until
					// SetEvent is called again.
					beginTerm = null;
					mainAction = null;
					IsEventFire = false;
					
					if( endAction != null )
						endAction();
				}
			}
		}
	}
}
