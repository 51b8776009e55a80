/*
 * Runs one boss battle frame by frame. Awake adds the six sub-managers to the same GameObject and
 * starts the battle in INIT. Each Update first runs the registered event. Then, unless WaitAllStep
 * is set, it updates the player-dead, enemy-ship and camera managers, and after them the manager
 * or managers for the current step. An event is registered through SetEvent as a begin condition,
 * a main action, an optional end condition and an optional end action, and its end side is only
 * checked after the begin side has fired.
 */
using UnityEngine;

namespace BossPart
{
	public class BossBattleStepManager : BaseSingleton<BossBattleStepManager>
	{
		public enum STEP
		{
			WAIT,				///< 最初の待機開始まで
			INIT,				///< 戦闘時構成を行う
			PHASE_SKILL_ATTACK,
			PHASE_PLAYER_ATTACK,
			PHASE_CHANGE,
			PLAYER_DEAD,
			WAIT_CONTINUE,
			END,
		}
		/// <summary>
		/// Awake sets INIT rather than the first value, WAIT; WAIT, WAIT_CONTINUE, PLAYER_DEAD and
		/// END update no step manager, only the common ones.
		/// </summary>
		public STEP step;

		public delegate bool EventTerm();
		public EventTerm beginTerm;
		public EventTerm endTerm;
		public System.Action mainAction;
		public System.Action endAction;
		public bool WaitAllStep { get; set; }
		public bool IsEventFire { get; set; }

		BossBattlePhaseManager m_pBattlePhaseMng;
		BossCameraWorkManager m_pCameraWorkMng;
		BossEnemyShipManager2 m_pEnemyShipMng2;
		BossPlayerAttackStepManager m_pPlayerAtkStepMng;
		BossSkillStepManager m_pSkillStepMng;
		BossPlayerDeadStepManager m_pPlayerDeadStepMng;

		protected override void Awake()
		{
			base.Awake();

			step = STEP.INIT;
			m_pBattlePhaseMng = gameObject.AddComponent<BossBattlePhaseManager>();
			m_pCameraWorkMng = gameObject.AddComponent<BossCameraWorkManager>();
			m_pEnemyShipMng2 = gameObject.AddComponent<BossEnemyShipManager2>();
			m_pPlayerAtkStepMng = gameObject.AddComponent<BossPlayerAttackStepManager>();
			m_pSkillStepMng = gameObject.AddComponent<BossSkillStepManager>();
			m_pPlayerDeadStepMng = gameObject.AddComponent<BossPlayerDeadStepManager>();
		}

		void Update()
		{
			#region イベント監視
			ExecuteEvent();
			#endregion

			#region 全処理待ち
			// The event was already run above, so events keep firing while every manager update is
			// held back.
			if( WaitAllStep )
			{
				return;
			}
			#endregion

			CommonProcess();
			switch( step )
			{
			case STEP.INIT:
				m_pBattlePhaseMng.UpdateManager();
				break;
			case STEP.PHASE_SKILL_ATTACK:
				m_pSkillStepMng.UpdateManager();
				break;
			// The skill manager also runs in the player-attack phase, after the player-attack
			// manager in the same frame.
			case STEP.PHASE_PLAYER_ATTACK:
				m_pPlayerAtkStepMng.UpdateManager();
				m_pSkillStepMng.UpdateManager();
				break;
			case STEP.PHASE_CHANGE:
				m_pBattlePhaseMng.UpdateManager();
				break;
			case STEP.PLAYER_DEAD:
				break;
			case STEP.END:
				break;
			}
			
		}

		public virtual bool IsPlayerAttackPhase()
		{
			return (step == STEP.PHASE_PLAYER_ATTACK);
		}

		public void SetEvent(EventTerm beginTerm, System.Action mainAction
		                     ,EventTerm endTerm = null, System.Action endAction = null)
		{
			this.beginTerm = beginTerm;
			this.mainAction = mainAction;
			// With no end condition the begin condition doubles as the end condition, so the event
			// completes on the first frame its begin condition returns true, and that condition is
			// called twice in that frame.
			this.endTerm = (endTerm == null) ? beginTerm : endTerm;
			this.endAction = endAction;
		}

		#region プライベート関数
		void CommonProcess()
		{
			m_pPlayerDeadStepMng.UpdateManager();

			m_pEnemyShipMng2.UpdateManager();
			m_pCameraWorkMng.UpdateManager();
		}
		void ExecuteEvent()
		{
			if( beginTerm != null )
			{
				// The condition is polled every frame until the event completes, so mainAction
				// runs on each frame it is true, not just once.
				if( beginTerm() )
				{
					IsEventFire = true;
					if( mainAction != null )
					{
						mainAction();
					}
				}
			}

			// endはmainエンドより後に考えたいので、IsEventFireで確認
			if( IsEventFire && endTerm != null )
			{
				bool isComp = true;
				// endTerm can be a multicast delegate, and calling it directly would return only
				// the last handler's result; here every handler must return true, and checking
				// stops at the first false.
				var delagateList = endTerm.GetInvocationList();
				foreach( EventTerm func in delagateList )
				{
					if( !func() )
					{
						isComp = false;
						break;
					}
				}

				if( isComp )
				{
					// endTerm and endAction are left in place, but with IsEventFire cleared they
					// are not checked again until something fires it anew.
					this.beginTerm = null;
					this.mainAction = null;
					this.IsEventFire = false;

					if( endAction != null )
					{
						endAction();
					}
				}
			}

			return;
		}
		#endregion
	}
}
