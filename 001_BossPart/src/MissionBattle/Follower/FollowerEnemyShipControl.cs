/*
 * Drives one follower enemy ship from spawn to removal. Init resets the per-spawn flags, and
 * InitShipTime, InitDrop and InitDropRate store timing and reward values. Encount then starts
 * lifeTime, and Update fires three one-shot events as lifeTime passes the alert, target-display
 * and attack times; these notify FollowerEnemyManager or queue an EnemyAttack task. The drop
 * calculators hand the reward values and elapsed time spans to MissionScoreBoard. On a kill,
 * UpdateSmoke queues the explosion task and, a frame or two later, the move-finish task that
 * passes the ship to the pool manager for destruction.
 */
using UnityEngine;
using System.Collections;
using MissionBattle.UI;
using AssemblyCSharp;

namespace MissionBattle.Follower
{
    public class FollowerEnemyShipControl : FollowerShipControlBase
    {
		public int shipId = 0;
		private bool isEncount = false;
		private bool atkStarted = false;
		private bool atkAlerted = false;
		private bool atkEnabled = false;
        private bool is_invincible = false;
        public bool IsExplosived = false;

        private const float alert = 1.5f;
        public float attackTime = 5.5f;
        public float atkAlertTime = 4f;
        public float targetDispTime = 2f;
        public float targetDispToAttackTime = 0;

        /// <summary>
        /// Seconds elapsed since the target was shown, counted from Encount; the value is negative
        /// before targetDispTime has passed. Example: lifeTime 3.2 with targetDispTime 2 gives 1.2.
        /// </summary>
        public float targetDispToDeadTime { get { return lifeTime - targetDispTime; } }
        private float lifeTime = 0;
        public int score = 1;
        public int gold = 1;
        public int cp = 1;
        public int skillPoint = 1;
        public float compTimingPer = 5f;
        public float limitPer = 0.8f;
        public float minusForMinPer = 0.1f;

        public bool IsShoted { get; private set; }
		public FollowerDamageSprite enemyDamageSprite { get; private set; }
		public bool IsExplosion { get; set; }
		public bool IsEscape { get; set; }
		public float defeatSmokeLoopEffectTimer { get; set; }
		public float defeatExplosiveSmokeLostEffectTimer { get; set; }
		public FollowerMarker marker = null;
		public int encountID = 0;
		private IEnumerator routineWork;

        public override long NowHP
        {
            get
            {
                return base.NowHP;
            }
            // Clamps to the range 0 to max_hp. With max_hp 100, setting -20 stores 0 and setting
            // 150 stores 100.
            set
            {
                shipInfo.now_hp = value;
                if (shipInfo.now_hp < 0)
                {
                    shipInfo.now_hp = 0;
                }
                if (shipInfo.now_hp > shipInfo.max_hp)
                {
                    shipInfo.now_hp = shipInfo.max_hp;
                }
            }
        }

        /// <summary>
        /// _vector is passed on to the base. Resets every per-spawn
        /// flag so a pooled ship starts fresh.
        /// </summary>
        public void Init(int _index, FollowerBattleShipInfo shipInfo, float _vector, int ship_id)
        {
            base.Init(_index, shipInfo, _vector);
			this.shipId = ship_id;
            this.IsExplosion = false;
            this.IsShoted = false;
			this.isEncount = false;
			this.IsEscape = false;
			atkStarted = false;
			atkAlerted = false;
			atkEnabled = false;
        }

        public void InitShipTime(float _attackTime, float _defaultAtkAlertTime, float _targetDispTime)
        {
			this.attackTime = _attackTime;
			// The alert point is an absolute time counted back from the attack: attack 5.5 with a
			// default alert of 1.5 puts the alert at 4. With target display at 2,
			// targetDispToAttackTime is 3.5.
			this.atkAlertTime = _attackTime - _defaultAtkAlertTime;
			this.targetDispTime = _targetDispTime;
			this.targetDispToAttackTime = _attackTime - _targetDispTime;
        }

        public void InitDrop(int _score, int _gold, int _cp, int _skillpoint)
        {
            this.score = _score;
            this.gold = _gold;
            this.cp = _cp;
            this.skillPoint = _skillpoint;
        }

        public void InitDropRate(float _compTimingPer, float _limitPer, float _minusForMinPer)
        {
            this.compTimingPer = _compTimingPer;
            this.limitPer = _limitPer;
            this.minusForMinPer = _minusForMinPer;
        }

        public override void BreakPin()
        {
            // Needs a Rigidbody on the ship. Turning on gravity with drag 1.4 lets the ship fall
            // under physics.
            var rb = gameObject.GetComponent<Rigidbody>();
            rb.useGravity = true;
            rb.drag = 1.4f;
        }

        public void SetInvincible(bool flag)
        {
            this.is_invincible = flag;
        }

        public override void ApplyDamage(long damage)
        {
            if (is_invincible) return;
        }

        public void UpdateSmoke()
        {
            // IsExplosived becomes true only when the queued ExplosiveEffect actually runs.
            if (gameObject.activeSelf && IsExplosived == false)
            {
                StartCoroutine(ExplosiveSmokeLost());
            }
        }

		public void Encount(int encount)
		{
			this.encountID = encount;
			this.isEncount = true;
			// Restarts the clock but not the one-shot flags. Only Init resets those, so a reused
			// ship needs Init before Encount for its events to fire again.
			this.lifeTime = 0f;
		}

        protected override void Update()
        {
			if (this.isEncount == false) return;
			
			this.lifeTime += Time.deltaTime;
			// Each threshold fires once, on the first frame lifeTime is strictly past it. The
			// three are independent: with attack 5.5, alert 4 and display 2, the order is target
			// enable, then alert, then attack.
			if (this.atkAlerted == false && this.atkAlertTime < this.lifeTime)
			{
				this.atkAlerted = true;
				var enemyManager = BaseSingleton<FollowerEnemyManager>.Instance;
				enemyManager.AlertTargetMark(this);
			}

			if (this.atkEnabled == false && this.targetDispTime < this.lifeTime)
			{
				this.atkEnabled = true;
				var enemyManager = BaseSingleton<FollowerEnemyManager>.Instance;
				enemyManager.SetEncountEnemy(this.gameObject);
				enemyManager.SetTargetEnable(this);
			}

			if (this.atkStarted == false && this.attackTime < this.lifeTime && IsDead() == false)
			{
				this.atkStarted = true;
				// atkStarted is already set at this point, so a ship at z 0.5 or less never fires
				// during this spawn and IsShoted stays false.
				if (this.transform.position.z > 0.5f)
				{
					new EnemyAttack(this.transform).AddTask();

			        this.IsShoted = true;
				}
			}
        }
        public long DropScorePointCalculator()
        {
            // Score depends only on the base score and the two time spans. CP and gold also take
            // the three rate parameters set by InitDropRate.
            return MissionScoreBoard.FollowerCalcDropScore(score, targetDispToDeadTime, targetDispToAttackTime);
        }

        public long DropCPPointCalculator()
        {
            return MissionScoreBoard.FollowerCalcDropCP(cp, targetDispToDeadTime, targetDispToAttackTime, compTimingPer, limitPer, minusForMinPer);
        }

        public long DropGoldPointCalculator()
        {
            return MissionScoreBoard.FollowerCalcDropGold(gold, targetDispToDeadTime, targetDispToAttackTime, compTimingPer, limitPer, minusForMinPer);
        }

		public void ExplosiveSmokeLost(float lifeTime)
		{
			var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
			this.Invoke(methodBase.Name, lifeTime);
		}

		/// <summary>
		/// 爆発SEとSmokeLostのPrefab生成と削除の処理
		/// </summary>
		private IEnumerator ExplosiveSmokeLost()
		{
			// The explosion task is queued first. The move-finish task follows at least one frame
			// later through EnemyMoveFinish, which waits a further frame before queuing it.
			new ExplosiveEffect(this.gameObject).AddTask();
			yield return null;
			this.routineWork = this.EnemyMoveFinish();
			if (this.gameObject == null)
				StopCoroutine(routineWork);
			StartCoroutine(this.routineWork);
		}

		private IEnumerator EnemyMoveFinish()
		{
			yield return null;
			new EnemyMoveFinish(this.gameObject).AddTask();
		}

        public void OnCollisionEnter(Collision collision)
        {
            Debug.LogError("EnemyShipControl : CollisionEnter");
        }
    }
}
