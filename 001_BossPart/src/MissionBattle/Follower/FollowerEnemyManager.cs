/*
 * Keeps a map of the enemies currently in play, keyed by GameObject, and each frame picks the
 * nearest one still beyond the attack depth as the player's target. Player shooting is switched on
 * or off only when the target appears or vanishes. The Init coroutine waits for the stage model to
 * load, then resets the shared static counters and starts the pool, move and attack managers in
 * that order. Target changes and shooting are handed on as queued tasks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MissionBattle.Follower
{
	public class FollowerEnemyManager : BaseSingleton<FollowerEnemyManager> {

		#region Public Parm
		/// <summary>
		/// Shared with FollowerEnemyMoveManager, which advances them as enemies spawn.
		/// CurrentEnemyCount is the spawn index within the current phase and returns to 0 when a
		/// phase ends. Being static, both outlive this object, so InitFollowerEnemy resets them.
		/// </summary>
		public static int CurrentEnemyCount;
		public static int CurrentPhaseCount;

		public GameObject playerObj;
		public GameObject cameraObj;

		public Transform playerTransform;

		/// <summary>
		/// Per-enemy record. Its Fesc stays null until SetTargetEnable fills it, and SearchTarget
		/// reads Fesc for every live entry.
		/// </summary>
		[HideInInspector] public class EncountEnemy
		{
			bool isTargeting;
			Transform transform;
			FollowerEnemyShipControl fesc;

			public EncountEnemy(Transform transform)
			{
				isTargeting = false;
				this.transform = transform;
			}

			public bool IsTargeting{
				get{ return isTargeting; }
				set{ isTargeting = value; }
			}

			public Transform Transform{
				get{ return transform; }
				set{ transform = value; }
			}

			public FollowerEnemyShipControl Fesc{
				get{ return fesc; }
				set{ fesc = value; }
			}
		}

		[HideInInspector]
		Dictionary<GameObject, EncountEnemy> encountEnemys = new Dictionary<GameObject, EncountEnemy> ();

		FollowerEnemyShipControl targetShipControl;
		[HideInInspector]
		public FollowerEnemyShipControl TargetShipControl{
			get{ return targetShipControl; }
			set{ targetShipControl = value; }
		}

		/// <summary>
		/// Holds the last state SearchTarget sent through EnableAttack, so the shooting task is
		/// queued only on a change. Calling EnableAttack directly leaves this value unchanged.
		/// </summary>
		public bool IsEnableAttack { get; private set; }

		public bool InitComplete;
		#endregion

		FollowerEnemyMoveManager followerEnemyMoveManager;

		#region Unity Method
		/// <summary>
		/// Runs even before Init. While no enemy is registered, the search loop body never runs, so
		/// the move manager, which is still unset then, is not read.
		/// </summary>
		void Update()
		{
			SearchTarget ();
		}
		#endregion

		public IEnumerator Init()
		{
			playerTransform = playerObj.transform;
			yield return null;

			StartCoroutine(InitFollowerEnemy());
			yield return null;
		}

		IEnumerator InitFollowerEnemy()
		{
			InitComplete = false;

            while (BaseSingleton<MissionBattleWork>.Instance.StageModel == null)
            {
                yield return null;
            }

			while (!BaseSingleton<MissionBattleWork>.Instance.StageModel.LoadComplete) {
				yield return null;
			}

			CurrentPhaseCount = 0;
			CurrentEnemyCount = 0;

			BaseSingleton<FollowerEnemyObjectPoolManager>.Instance.Init ();

            followerEnemyMoveManager = FollowerEnemyMoveManager.Instance;
			followerEnemyMoveManager.Init();

            // The stage is loaded by now, so the move manager's Init coroutine has already run
            // SetStageData before returning. That makes maxEncount the stage's enemy count here.
            // Tutorial scene 2 shows 99 instead.
            BaseSingleton<MissionBattle.MissionBattleManager>.Instance.mission_battle_frame_view_controller.SetCountEnemy(followerEnemyMoveManager.maxEncount);

			if (MissionBattle.MissionBattleManager.IsTutorial) {
				switch (BaseSingleton<FollowerTutorialManager>.Instance.tutorialType) {
				case MissionBattleWork.TUTORIAL_TYPE.SCENE_2:
					BaseSingleton<MissionBattle.MissionBattleManager>.Instance.mission_battle_frame_view_controller.SetCountEnemy(99);
					break;
				}
			}

			BaseSingleton<FollowerEnemyAttackManager>.Instance.Init ();

			InitComplete = true;
		}

		public void SetEncountEnemy(GameObject enemyObj) {
			EncountEnemy ee = new EncountEnemy (enemyObj.transform);
			if(!encountEnemys.ContainsKey(enemyObj)) {
				encountEnemys.Add (enemyObj, ee);
			}
		}

		public void RemoveEncountEnemy(GameObject enemyObj) {
			if (encountEnemys.ContainsKey(enemyObj)) {
				encountEnemys.Remove(enemyObj);
			}
		}

		/// <summary>
		/// Destroys one enemy per frame and clears the map after the last one. Adding or removing
		/// entries while this runs invalidates the key enumeration.
		/// </summary>
		public IEnumerator EncountEnemysClear()
		{
			foreach (GameObject go in encountEnemys.Keys) {
				Destroy (go);
				yield return null;
			}

			encountEnemys.Clear ();
		}

		/// <summary>
		/// Projects each enemy with the battle camera, then sets the screen depth to 1 so the UI
		/// camera's ScreenToWorldPoint places it one unit in front of that camera. The list follows
		/// map order and does not record which enemy each point belongs to.
		/// </summary>
		public List<Vector3> GetEnemyPisitionList() {
			var followerCam = MissionCameraManager.Get ().cam_main;
			var uiCam = cameraObj.GetComponent<Camera>();

			List<Vector3> reList = new List<Vector3> ();

			foreach (EncountEnemy ee in encountEnemys.Values) {
				Vector3 screenPos = followerCam.WorldToScreenPoint (ee.Transform.position);
				screenPos.z = 1;
				var uiPos = uiCam.ScreenToWorldPoint(screenPos);
				reList.Add (uiPos);
			}

			return reList;
		}

		/// <summary>
		/// A ship qualifies when its z is greater than attackPoint and it is not released. The
		/// nearest qualifying ship wins, and ties keep the first one found. For example, with
		/// attackPoint 50, ships at z 120 and 60 qualify but one at z 40 does not. A target task is
		/// queued only when the choice differs from the current target.
		/// </summary>
		void SearchTarget() {
			FollowerEnemyShipControl setEnemy = null;
			float distance = float.MaxValue;

			foreach (EncountEnemy ee in encountEnemys.Values) {
				Transform enemy = ee.Transform;
				if (enemy == null) {
					continue;
				}
				float nowDestance = Vector3.Distance(playerTransform.position, enemy.position);
				if (nowDestance < distance) {
                    if (followerEnemyMoveManager.attackPoint < enemy.position.z && !ee.Fesc.IsRelease)
                    {
                        distance = nowDestance;
                        setEnemy = ee.Fesc;
                    }
				}
			}

            if (setEnemy != null && setEnemy != targetShipControl)
            {
                SetTarget(setEnemy);
                if (!IsEnableAttack)
                {
                    EnableAttack(true);
                    IsEnableAttack = true;
                }
            }
            else if(setEnemy == null && IsEnableAttack)
            {
                //射撃OFF
                EnableAttack(false);
                IsEnableAttack = false;
            }
        }

        public void EnableAttack(bool active) {
			new Follower.Player.EnablePlayerAttack (active).AddTask();
		}

		/// <summary>
		/// Ignores unregistered ships. The previous target's IsTargeting flag is cleared only by
		/// ReleaseTargetEnable or SetTargetEnable.
		/// </summary>
		void SetTarget(FollowerEnemyShipControl target) {
			EncountEnemy ee;
			if (encountEnemys.TryGetValue (target.gameObject, out ee)) {
				ee.IsTargeting = true;
				targetShipControl = target;
				new EnemyTarget (targetShipControl).AddTask();
			}
		}

		public void SetTargetEnable(FollowerEnemyShipControl enemyShipControl) {
			EncountEnemy ee;
			if (encountEnemys.TryGetValue (enemyShipControl.gameObject, out ee)) {
				ee.IsTargeting = false;
				ee.Fesc = enemyShipControl;
				new EnemyTargetEnable (enemyShipControl).AddTask();
			}
		}

		public void ReleaseTarget(GameObject obj) {
			FollowerEnemyShipControl enemyShipControl = obj.GetComponent<FollowerEnemyShipControl>();
			new ReleaseEnemyTarget (enemyShipControl).AddTask();
		}

		/// <summary>
		/// With targetShipControl back at null, the next SearchTarget may choose the same ship
		/// again and queue a new target task.
		/// </summary>
		public void ReleaseTargetEnable() {
			if (targetShipControl != null) {
				EncountEnemy ee;
				if (encountEnemys.TryGetValue (targetShipControl.gameObject, out ee)) {
					ee.IsTargeting = false;
				}
				targetShipControl = null;
			}
		}

		public void AlertTargetMark(FollowerEnemyShipControl enemyControl) {
			new AlertEnemyTarget(enemyControl).AddTask();
		}

		public void SetAllMarkerActive(bool status) {
			foreach (GameObject go in encountEnemys.Keys) {
				if (go == null) {
					continue;
				}
				FollowerEnemyShipControl fsc = go.GetComponent<FollowerEnemyShipControl> ();
				if (fsc.marker == null || fsc.marker.gameObject == null) {
					continue;
				}
				fsc.marker.gameObject.SetActive (status);
			}
		}

		/// <summary>
		/// The three cleanup coroutines run on this object, so they stop if it is disabled or
		/// destroyed.
		/// </summary>
		public void FollowerEnemyPoolObjectDestroy() {
			AssemblyCSharp.FollowerAttackObjectPoolManager followerAtkObjPoolMgr = BaseSingleton<AssemblyCSharp.FollowerAttackObjectPoolManager>.Instance;
			FollowerEnemyObjectPoolManager followerEnemyPoolMgr = BaseSingleton<FollowerEnemyObjectPoolManager>.Instance;
			FollowerEnemyMoveManager     followerEnemyMoveMgr   = BaseSingleton<FollowerEnemyMoveManager>.Instance;
			StartCoroutine (followerAtkObjPoolMgr.AttackObjectDestory ());
			StartCoroutine (followerEnemyPoolMgr.EnemyObjectDestory ());
			StartCoroutine (followerEnemyMoveMgr.ShipLineDestory ());
		}

        private void OnDestroy()
        {
            followerEnemyMoveManager = null;
            FollowerEnemyManager.instance = null;
        }
    }
}
