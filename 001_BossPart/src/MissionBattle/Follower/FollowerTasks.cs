/*
 * Defines the follower battle's deferred actions as IFollowerTask objects. Each constructor
 * captures its target and any singletons it needs at construction time. AddTask only appends the
 * task to FollowerEvent's shared queue; the work happens only when execute is called. EnemyDamage
 * updates score, gauges and HP, and queues a DamageCountEffect, which in turn queues EnemyHp. A
 * kill runs KillEnemy's drops and then UpdateSmoke on the ship, which leads to ExplosiveEffect and
 * EnemyMoveFinish; the last of these hands the ship to the pool for delayed destruction. The
 * remaining tasks open, alert, release or refresh enemy UI, or forward calls to the camera and
 * part-clear managers.
 */
using UnityEngine;
using System;
using MissionBattle.UI;

namespace MissionBattle.Follower
{
    public class EnemyAttack : IFollowerTask
    {
		private FollowerEnemyAttackManager attackManager;
		private AssemblyCSharp.FollowerAttackObjectPoolManager attackPoolManager;
        private Transform enemyTransfrom;

        public EnemyAttack(Transform attacker)
        {
			attackManager = BaseSingleton<FollowerEnemyAttackManager>.Instance;
			attackPoolManager = attackManager.GetAttackObjPool();
            enemyTransfrom = attacker;
        }

		public void execute()
        {
			FollowerEnemyAttackManager.FollowerEnemyAttackObj atkObj = null;
			// The bullet is built and added between CreateEnenmyGroupID and RegisterEnemyGroupID.
			// Its start position is the attacker's position when execute runs, not when the task
			// was queued.
			attackPoolManager.CreateEnenmyGroupID();
			GameObject enemyObj = enemyTransfrom.gameObject;
			atkObj = (FollowerEnemyAttackManager.FollowerEnemyAttackObj)attackManager.InitBullet(enemyObj);
			attackPoolManager.AddEnemyAtk(atkObj);
			attackPoolManager.RegisterEnemyGroupID();
			atkObj.Ready(enemyTransfrom.position).Shot();
        }

		public void AddTask()
		{
		    FollowerEvent.FollowerEventQueue.Enqueue(this);
        }
    }

    public class EnemyDamage : IFollowerTask
    {
        private GameObject mTargetObj;
		private FollowerEnemyShipControl mTargetControl;
		private MissionScoreBoard scoreBoard;
		private BattlePartyData mBpd;
		private MissionBattleManager missionBattleManager;
		private bool mIsRush;
		private long damage;

        public EnemyDamage(BattlePartyData bpd, GameObject targetObj, bool IsRush, long damage = 0)
        {
            mBpd = bpd;
			mTargetObj = targetObj;
			mTargetControl = mTargetObj.GetComponent<FollowerEnemyShipControl>();
			scoreBoard = BaseSingleton<MissionScoreBoard>.Instance;
			missionBattleManager = BaseSingleton<MissionBattleManager>.Instance;
			mIsRush = IsRush;
			// A damage of 0 means "use the party's EnemyDamage", so an explicit zero cannot be
			// passed through.
			if (damage != 0)
			{
				this.damage = damage;
			}
			else
			{
				this.damage = bpd.EnemyDamage;
			}
        }

        public void execute()
        {
			DamageAction();
        }

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}

		private void DamageAction()
		{
			// Hits on an already dead target are dropped before any score, gauge or UI work.
			if (mTargetControl.IsDead()) return;
			long damage = this.damage;
			BaseSingleton<MissionScoreBoard>.Instance.TotalFollowerDamage += damage;
			new DamageCountEffect(mTargetObj, damage, 
			    (object damageSprite) => 
			    {
					BaseSingleton<FollowerEnemyAttackManager>.Instance.ForceDestroyDamegeSprite((FollowerDamageSprite)damageSprite);
				}).AddTask();

			// Per-hit score comes from the damage alone; kill rewards are added later in
			// KillEnemy.
			var dropScore = MissionScoreBoard.DamageCalcDropScore(damage);
			scoreBoard.AddScore(dropScore);

			new MissionBattle.UI.ScoreCountHandler(dropScore).SendEvent();

			//属性相性によるSGゲージUP効果の算出
			Element.ELEMENT attackElement = Element.GetElement(mBpd.Element);
			Element.ELEMENT targetElement = mTargetControl.shipInfo.element;
			// The skill gauge gain is worked out before HP changes, from the target's skillPoint
			// and the attacker's element against the target's element.
			int dropSkillGauge = MissionScoreBoard.SkillGaugeCalculator(mTargetControl.skillPoint, attackElement, targetElement);

			//SGゲージ上昇によるChainBonus算出
			int dropSkillGaugeChain = MissionScoreBoard.SkillGaugeChainBonusCalculator(missionBattleManager.ChainNum);
			
			int rush = MissionScoreBoard.RushGaugeCalculator();
			int rushChain = MissionScoreBoard.RushGaugeChainBonusCalculator(missionBattleManager.ChainNum);
			if(mIsRush == false)
			{
				// Rush hits add no rush gauge. Otherwise the base amount is multiplied by the
				// chain bonus.
				new RushGaugeHandler(rush*rushChain).SendEvent();
			}
			
			if(MissionBattleManager.IsTutorial && (!BaseSingleton<FollowerTutorialManager>.Instance.IsEnemyDamage))
			{
				new TutorialEnemyDamage().AddTask();	
			}

			// NowHP clamps at 0, so 30 HP hit for 50 stores 0 rather than -20.
			mTargetControl.NowHP -= damage;

			if (mTargetControl.IsDead())
			{
				// Only the killing hit gets the chain bonus on the skill gauge; other hits send a
				// chain value of 0.
				new SkillGaugeHandler(mBpd, dropSkillGauge, dropSkillGaugeChain).SendEvent();
				KillEnemy(attackElement, targetElement);
			}
			else
			{
				new SkillGaugeHandler(mBpd, dropSkillGauge, 0).SendEvent();
			}
		}

		private void KillEnemy(Element.ELEMENT attackElement, Element.ELEMENT targetElement)
		{
			//ゴールド
			var dropGold = mTargetControl.DropGoldPointCalculator();
			scoreBoard.AddFollowerPointG(dropGold);
			new MissionBattle.UI.GoldCountHandler(dropGold).SendEvent();
			
			//CP点
			var dropCP = mTargetControl.DropCPPointCalculator();
			scoreBoard.AddFollowerPointCP(dropCP);
			new MissionBattle.UI.CPCountHandler(dropCP).SendEvent();
			
			//スコア
			var dropScore = mTargetControl.DropScorePointCalculator();
			scoreBoard.AddScore(dropScore);
			new MissionBattle.UI.ScoreCountHandler(dropScore).SendEvent();
			
			new MissionBattle.UI.ChainNumHandler(true).SendEvent();
			BaseSingleton<FollowerEnemyMoveManager>.Instance.UpDateEnemyCount(mTargetControl);
			// Starts the explosion and move-finish chain, which ends with the pool destroying the
			// ship.
			mTargetControl.UpdateSmoke();
		}
	}
	
	public class DamageCountEffect : IFollowerTask
	{
		private GameObject mTargetObj;
		private long mDamage;
		private Action<object> mCallback;
		
		public DamageCountEffect(GameObject target, long damage, Action<object> callback = null)
		{
			mTargetObj = target;
			mDamage = damage;
			mCallback = callback;
		}
		
		public void execute()
		{
			SetDamageCount();
		}
		
		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
		
		private void SetDamageCount()
		{
			// Both cameras are looked up before the null check, so both singletons must exist even
			// when the target is missing.
			Camera enemyCamera = BaseSingleton<FollowerEnemyManager>.Instance.cameraObj.GetComponent<Camera>();
			Camera billboardCamera = MissionCameraManager.Get().cam_main;
			
			if (mTargetObj == null) return;

			// Adds a new FollowerDamageSprite on every hit and queues an HP update before the
			// marker check.
			var damageSprite = mTargetObj.AddComponent<FollowerDamageSprite>();
			var enemyCtrl = mTargetObj.GetComponent<FollowerEnemyShipControl>();
			new EnemyHp(enemyCtrl).AddTask();
			if (enemyCtrl.marker == null) return;
			
			// Maps the ship's world position through the main camera to screen space, then back
			// into the enemy camera's world at depth 1, offset by +0.05 on x and -0.1 on y. This
			// places the number beside the ship in that camera's view.
			var pos = billboardCamera.WorldToScreenPoint(enemyCtrl.transform.position);
			pos.z = 1.0f;

			var worldPos = enemyCamera.ScreenToWorldPoint(pos);
			worldPos.x += 0.05f;
			worldPos.y += -0.1f;
			
			// The sprite receives the callback. EnemyDamage passes one that force-destroys the
			// sprite through the attack manager.
			damageSprite.Init(worldPos, mDamage, 1.0f, mCallback);
		}
	}
	
	public class ExplosiveEffect : IFollowerTask
	{
		private FollowerEffectManager effectManager;
		private SoundManager soundManager;
		private GameObject mEnemyObj;
		
		public ExplosiveEffect(GameObject enemy)
		{
			mEnemyObj = enemy;
			effectManager = BaseSingleton<FollowerEffectManager>.Instance;
		}
		
		public void execute()
		{
			ExplosiveSmokeLost();
		}
		
		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
		
		private void ExplosiveSmokeLost()
		{
			SoundManager.PlaySound("se_1040", true);
			
			GameObject pre = effectManager.prefabExplosiveSmokeLost;
			GameObject explosiveSmokeLost2 = UnityEngine.Object.Instantiate(pre) as GameObject;
			explosiveSmokeLost2.transform.parent = effectManager.effectObj.transform;
			explosiveSmokeLost2.transform.position = mEnemyObj.transform.position;
			explosiveSmokeLost2.transform.localScale = explosiveSmokeLost2.transform.localScale;
			// The effect removes itself after 3.5 seconds through TimerObjectDestroyer and is
			// drawn at particle scale 3.
			explosiveSmokeLost2.AddComponent<TimerObjectDestroyer>().Set(3.5f);
			explosiveSmokeLost2.GetComponent<ParticleScaling>().scale = 3f;
			pre = null;
			
			// The ship is parked at world (0, 500, 0) and deactivated rather than destroyed.
			// IsExplosived then stops UpdateSmoke from starting this chain again.
			mEnemyObj.transform.position = new Vector3(0, 500, 0);
			mEnemyObj.SetActive(false);
			mEnemyObj.GetComponent<FollowerEnemyShipControl>().IsExplosived = true;
		}
	}
	
	public class SmokeEffect : IFollowerTask
	{
		private FollowerEffectManager effectManager;
		private GameObject smokeLoopObj;
		private GameObject mRootObj;
		
		public SmokeEffect(GameObject rootObj, GameObject smokeObj)
		{
			effectManager = BaseSingleton<FollowerEffectManager>.Instance;
			mRootObj = rootObj;
			smokeLoopObj = smokeObj;
		}
		
		public void execute()
		{
			GameObject pre = effectManager.prefabSmokeLoop;
			// The smoke object passed to the constructor is replaced here by a fresh instance,
			// parented at the root's origin.
			smokeLoopObj = UnityEngine.Object.Instantiate(pre) as GameObject;
			smokeLoopObj.transform.parent = mRootObj.transform;
			smokeLoopObj.transform.localPosition = Vector3.zero;
			ScalingEffect(100f);
			pre = null;
		}
		
		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
		
		private void ScalingEffect(float base_size = 100.0f)
		{
			FollowerShipControlBase ctrl = mRootObj.GetComponent<FollowerShipControlBase>();
			// Requires a FollowerShipControlBase on the root. The particle scale and timer are
			// fixed at 0.8 and 1.6 whatever base_size is.
			ctrl.shipInfo.CalcBounds();

			ParticleScaling particle = smokeLoopObj.GetComponent<ParticleScaling>();
			particle.scale = 0.8f;
			particle.timer = 1.6f;
		}
	}
	
	public class EnemyTarget : IFollowerTask
	{
		private MissionBattle3DFrameViewController missionBattle3DFrameViewController;
		private MissionBattleFrameViewController missionBattleFrameViewController;
		private FollowerEnemyShipControl mEnemyShipControl;
		
		public EnemyTarget(FollowerEnemyShipControl enemyShipControl)
		{
			missionBattle3DFrameViewController = BaseSingleton<MissionBattleManager>.Instance.mission_battle_3d_frame_view_controller;
			missionBattleFrameViewController = BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller;
			mEnemyShipControl = enemyShipControl;
		}

		public void execute()
		{
			var playerCtrl = BaseSingleton<FollowerPlayerManager>.Instance.shipCtrl;
			// No enemy UI opens once the player ship is dead.
			if (playerCtrl.IsDead()) return;

			missionBattle3DFrameViewController.OpenEnemyUI(mEnemyShipControl.transform);
			// The compatibility display is driven by the target ship's element.
			missionBattleFrameViewController.SetCompatible(mEnemyShipControl.shipInfo.element);
		}
		
		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	
	public class EnemyTargetEnable : IFollowerTask
	{
		private MissionBattle3DFrameViewController missionBattle3DFrameViewController;
		private FollowerEnemyShipControl mEnemyShipControl;
		
		public EnemyTargetEnable(FollowerEnemyShipControl enemyShipControl)
		{
				missionBattle3DFrameViewController = BaseSingleton<MissionBattleManager>.Instance.mission_battle_3d_frame_view_controller;
				mEnemyShipControl = enemyShipControl;
		}
		
		public void execute()
		{
			missionBattle3DFrameViewController.InitEnemyUI(mEnemyShipControl);
		}
		
		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	
	public class AlertEnemyTarget : IFollowerTask
	{
		private MissionBattle3DFrameViewController missionBattle3DFrameViewController;
		private FollowerEnemyShipControl mEnemyControl;
		
		public AlertEnemyTarget(FollowerEnemyShipControl enemyControl)
		{
				missionBattle3DFrameViewController = BaseSingleton<MissionBattleManager>.Instance.mission_battle_3d_frame_view_controller;
				mEnemyControl = enemyControl;
		}
		
		public void execute()
		{
			// The alert UI and sound run only for ships that have a marker.
			if(mEnemyControl.marker != null)
			{
				missionBattle3DFrameViewController.AlertEnemyUI(mEnemyControl);
				SoundManager.PlaySound("se_2011", true);
			}
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	
	public class ReleaseEnemyTarget : IFollowerTask
	{
		private FollowerEnemyManager enemyManager;
		private FollowerEnemyShipControl mShipControl;
		private MissionBattle3DFrameViewController missionBattle3DFrameViewController;
		
		public ReleaseEnemyTarget(FollowerEnemyShipControl shipControl)
		{
			enemyManager = BaseSingleton<FollowerEnemyManager>.Instance;
			mShipControl = shipControl;
			missionBattle3DFrameViewController = BaseSingleton<MissionBattleManager>.Instance.mission_battle_3d_frame_view_controller;
		}
		
		public void execute()
		{
			// Target enable is released even without a marker; only closing the UI needs one.
			enemyManager.ReleaseTargetEnable();
			if(mShipControl.marker != null)
			{
				missionBattle3DFrameViewController.CloseEnemyUI(mShipControl);
			}
		}
		
		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	
	public class EnemyHp : IFollowerTask
	{
		private MissionBattle3DFrameViewController missionBattle3DFrameViewController;
		private FollowerEnemyShipControl mShipControl;
		
		public EnemyHp(FollowerEnemyShipControl shipControl)
		{
				missionBattle3DFrameViewController = BaseSingleton<MissionBattleManager>.Instance.mission_battle_3d_frame_view_controller;
				mShipControl = shipControl;
		}
		
		public void execute()
		{
			missionBattle3DFrameViewController.SetEnemyHp(mShipControl);
		}
		
		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	
	public class FollowerPartClear : IFollowerTask
	{
		private FollowerManager followerManager;
		
		public FollowerPartClear()
		{
			followerManager = BaseSingleton<FollowerManager>.Instance;
		}
		
		public void execute()
		{
			// Defers the part-clear call to the follower manager until this task executes.
			followerManager.FollowerPartClear();
		}
		
		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	
	public class ChangeCameraAngle : IFollowerTask
	{
		
		public ChangeCameraAngle()
		{

		}
		
		public void execute()
		{
			BaseSingleton<FollowerCameraManager>.Instance.BattleCameraWork();
		}
		
		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}

	public class EnemyMoveFinish : IFollowerTask
	{
		private GameObject mEnemyObj;

		public EnemyMoveFinish(GameObject enemyObj)
		{
			mEnemyObj = enemyObj;
		}

		public void execute()
		{
			// Needs the SplineWalker added in InitEnemyData. Its spline object goes back to the
			// move manager's line queue; the ship is then removed from the encounter list and
			// destroyed after the pool's 2 second delay.
			var spline = mEnemyObj.GetComponent<SplineWalker>().spline;
			BaseSingleton<FollowerEnemyMoveManager>.Instance.ShipLineEnqueue(spline.gameObject);
			BaseSingleton<FollowerEnemyManager>.Instance.RemoveEncountEnemy(mEnemyObj);
			BaseSingleton<FollowerEnemyObjectPoolManager>.Instance.DestroyEnemy(mEnemyObj);
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}

}
