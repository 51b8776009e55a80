/*
 * Spawns enemies one at a time on a timer, in phases taken from the loaded stage data. Spawning
 * stops at the stage's enemy total, and the manager pauses once the last spawned ship is dead or
 * has escaped. Each spawn takes a pooled enemy and gives it a Bézier path, then fades it in. The
 * path's lateral offsets come from fixed tables indexed by spawn order within the phase, and its
 * depths come from the encounter and attack distances. The phase and per-phase counters are shared
 * statics on FollowerEnemyManager, and path objects are reused through a queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MissionBattle;
using MissionBattle.UI;

namespace MissionBattle.Follower{
	public class FollowerEnemyMoveManager : BaseSingleton<FollowerEnemyMoveManager> {

		#region Public Parm
		public int maxEncount = 10;
		public float enemyInterval = 1.5f;
		public float phaseInterval = 5.5f;
		public int encount;
		public float encountPoint = 200f;
		public float attackPoint = 50f;
        #endregion

        #region Private Parm
        /// <summary>
        /// Starts true so that nothing spawns before InitEnemyMove has finished setup. Only
        /// InitEnemyMove sets it back to false.
        /// </summary>
        bool pause = true;

		/// <summary>
		/// Set when a phase ends, so the first spawn of the next phase queues a camera angle change
		/// after the phase wait.
		/// </summary>
		bool IsPhaseInterval;

		float timer;
		int enemyCount;

		int lineCount = 8;

		[SerializeField]
		GameObject shipLineRoot;

		FollowerEnemyShipControl currentShipControl;
		FollowerStageData stageData;

		Dictionary<int, bool> stageEnemyStatus = new Dictionary<int, bool> ();

		/// <summary>
		/// Lateral offsets indexed by spawn order within a phase. GetMovePattern puts the mirror of
		/// each offset at attack depth.
		/// </summary>
		Vector2[] StartPoints = new Vector2[]{
			new Vector2(0f,10f),
			new Vector2(7.5f,3f),
			new Vector2(5f,-4.5f),
			new Vector2(-5f,-4.5f),
			new Vector2(-7f,3f)
		};

		Vector2[] ControlPointsType1 = new Vector2[]{
			new Vector2(50f,0f),
			new Vector2(-30f,25f),
			new Vector2(20f,-30f),
			new Vector2(-37f,-20f),
			new Vector2(0f,-40f)
		};

		Vector2[] ControlPointsType2 = new Vector2[]{
			new Vector2(60f,0f),
			new Vector2(60f,30f),
			new Vector2(60f,-40f),
			new Vector2(40f,-40f),
			new Vector2(-60f,0f)
		};

		Vector2[] EndPointsType3 = new Vector2[]{
			new Vector2(100f,0f),
			new Vector2(100f,50f),
			new Vector2(100f,-60f),
			new Vector2(80f,-80f),
			new Vector2(80f,-80f)
		};

		float startPoint;
		float goalPoint;
		float controlPoint1;
		float controlPoint2;

		int labelCount;
        #endregion
		
		#region Unity Function
		void Update()
		{
			if (!BaseSingleton<MissionBattleWork>.Instance.StageModel.LoadComplete) {
				return;
			}

			if (pause) {
				return;
			}

			// Past the limit, only the last spawned ship is watched, and spawning pauses once that
			// ship is dead or has escaped.
			if (enemyCount >= maxEncount) {
				if (currentShipControl == null) {
					return;
				}
				if (currentShipControl.IsDead () || currentShipControl.IsEscape) {
					if (MissionBattleManager.IsTutorial) {
						if (!BaseSingleton<FollowerTutorialManager>.Instance.IsRushFinish) {
							new TutorialRushFinish().AddTask();
						}
					}

                    pause = true;
				}
				return;
			}

			timer -= Time.deltaTime;
			if (timer <= 0f) {
				if (IsPhaseInterval) {
					new ChangeCameraAngle ().AddTask ();
					IsPhaseInterval = false;
				}

				// The timer is reset before spawning because enemyEncount overwrites it with
				// phaseInterval when a spawn closes a phase.
				timer = enemyInterval;
				enemyEncount ();
			}
		}
        #endregion

        public void Init()
		{
			StartCoroutine (InitEnemyMove ());
		}

		IEnumerator InitEnemyMove()
		{
            while (BaseSingleton<MissionBattleWork>.Instance.StageModel == null)
            {
                yield return null;
            }

			while (!BaseSingleton<MissionBattleWork>.Instance.StageModel.LoadComplete) {
				yield return null;
			}

			// Must come before InitShipLine, which sizes the path queue from maxEncount outside
			// the tutorial.
			SetStageData ();

			timer = enemyInterval;
			InitShipLine ();
			pause = false;

			// Example: encountPoint 200 and attackPoint 50 give startPoint 150 and goalPoint
			// min(-180, -100) = -180. They also give controlPoint1 125 and controlPoint2 -25. No
			// yield follows pause = false, so Update never sees the old depths.
			startPoint = encountPoint - attackPoint;
			goalPoint = Mathf.Min(-180f, attackPoint - startPoint);

			controlPoint1 = (startPoint/2f) + attackPoint;
			controlPoint2 = attackPoint - (startPoint/2f);
		}

		void SetStageData()
		{
			stageData = BaseSingleton<MissionBattleWork>.Instance.StageModel;

			maxEncount = stageData.EnemyCount;
			labelCount = maxEncount;

			// A phase's intervals are used only if its list has an entry; otherwise the earlier or
			// Inspector value stays.
			if (stageData.PhaseIntervalList.Count > FollowerEnemyManager.CurrentPhaseCount) {
				phaseInterval = stageData.PhaseIntervalList [FollowerEnemyManager.CurrentPhaseCount];
			}

			if (stageData.EnemyInterValList.Count > FollowerEnemyManager.CurrentPhaseCount) {
				enemyInterval = stageData.EnemyInterValList [FollowerEnemyManager.CurrentPhaseCount];
			}

			encountPoint = stageData.EnemyDistance;
			attackPoint	 = stageData.AttackDistance;

			if (MissionBattleManager.IsTutorial) {
				switch (BaseSingleton<FollowerTutorialManager>.Instance.tutorialType) {
				case MissionBattleWork.TUTORIAL_TYPE.SCENE_2:
					maxEncount = int.MaxValue;
					break;
				}
			}
		}

		void enemyEncount()
		{

			// The path uses CurrentEnemyCount before it is incremented, so each phase's first ship
			// gets table index 0.
			BezierSpline bs = CreateShipLine ();
			GameObject enemyObj = enemyPool.EnemyObjDequeue ();

			// With an empty pool no ship appears, but the spawn number, status entry and phase
			// counters below still advance.
			if (enemyObj != null) 
            {
                enemyObj.transform.localPosition = new Vector3 (0, 0, 300f);
				enemyObj.transform.rotation = Quaternion.Euler (0, -180f, 0);
				enemyObj.GetComponent<Rigidbody> ().useGravity = false;

				SplineWalker sw = enemyObj.GetComponent<SplineWalker> ();
				if (sw == null) {
					sw = enemyObj.AddComponent<SplineWalker> ();
				}

				float atkStartTime = stageData.GetEnemyAtkStartTime ();
				if (atkStartTime < 0f) {
					Debug.LogError ("No atkStartTime");
				}
				sw.Init (bs, atkStartTime);
				sw.SetPoint (encountPoint, attackPoint);

				StartCoroutine (EnemyEncountFeedIn(enemyObj));

				currentShipControl = enemyObj.GetComponent<FollowerEnemyShipControl>();

                // The suffix comes before the increment, so names run _0, _1 and so on while
                // encounter IDs start at 1.
                enemyObj.name = enemyObj.name + "_" + enemyCount;
			}

			int encountCount = ++enemyCount;
			if (currentShipControl != null) {
				currentShipControl.Encount (encountCount);
			}

			stageEnemyStatus.Add (encountCount, false);

			FollowerEnemyManager.CurrentEnemyCount++;

			// When a phase ends, the per-phase counter resets. While CurrentPhaseCount does not
			// exceed PhaseCount, the new phase's intervals are loaded and the next spawn waits
			// phaseInterval.
			if (FollowerEnemyManager.CurrentEnemyCount == stageData.GetPhaseEnemyCount()) {

				FollowerEnemyManager.CurrentPhaseCount++;
				FollowerEnemyManager.CurrentEnemyCount = 0;

				if (FollowerEnemyManager.CurrentPhaseCount <= stageData.PhaseCount) 
				{
					if(stageData.PhaseIntervalList.Count > FollowerEnemyManager.CurrentPhaseCount)
					{
						phaseInterval = stageData.PhaseIntervalList [FollowerEnemyManager.CurrentPhaseCount];
					}
					if(stageData.EnemyInterValList.Count > FollowerEnemyManager.CurrentPhaseCount)
					{
						enemyInterval = stageData.EnemyInterValList [FollowerEnemyManager.CurrentPhaseCount];
					}

					timer = phaseInterval;
					IsPhaseInterval = true;
					StartCoroutine (enemyPool.InitNextPhaseEnemyData ());
				}
			}

			if (MissionBattleManager.IsTutorial) {
				if (!BaseSingleton<FollowerTutorialManager>.Instance.IsEnemyEncount) {
					if (encountCount == stageData.EnemyCount) {
						CoroutineExtensions.WaitThenCallbackRoutine(this, 1.5f, () => {
							new Follower.TutorialElementAdvice().AddTask(); 
						});
					}
				}
			}
		}

		/// <summary>
		/// Lowers the label at most once per encounter ID. Unknown IDs and IDs already counted are
		/// ignored.
		/// </summary>
		public void UpDateEnemyCount(FollowerEnemyShipControl enemyControl)
		{
			if (!stageEnemyStatus.ContainsKey (enemyControl.encountID)) {
				return;
			}

			if (stageEnemyStatus [enemyControl.encountID]) {
				return;
			}

			stageEnemyStatus [enemyControl.encountID] = true;
			labelCount--;

			if (MissionBattleManager.IsTutorial) {
				switch (BaseSingleton<FollowerTutorialManager>.Instance.tutorialType) {
				case MissionBattleWork.TUTORIAL_TYPE.SCENE_2:
					labelCount = 99;
					break;
				}
			}

			new EnemyCountHandler (labelCount).SendEvent ();
		}

		/// <summary>
		/// duration multiplies the fade rate: 1 takes about a second and 2 about half a second. The
		/// last SetAlpha(1) removes any overshoot.
		/// </summary>
		IEnumerator EnemyEncountFeedIn(GameObject enemy, float duration = 1f) {
			enemy.SetActive (true);
			FollowerBattleShipInfo shipInfo = enemy.GetComponent<FollowerBattleShipInfo> ();
			shipInfo.SetAlpha (0f);
			float alpha = 0f;
			while (alpha < 1f) {
				alpha += Time.deltaTime * duration;
				shipInfo.SetAlpha (alpha);
				yield return null;
			}
			shipInfo.SetAlpha (1f);
		}

		#region Pool
		public FollowerEnemyObjectPoolManager enemyPool;
		#endregion

		#region ShipLinePool
		Queue<GameObject> shipLineQueue;

		/// <summary>
		/// Waits for IsBoss. Path objects still out of the queue are not destroyed here.
		/// </summary>
		public IEnumerator ShipLineDestory()
		{
			while (!MissionBattleManager.Instance.IsBoss) {
				yield return null;
			}

			foreach (GameObject go in shipLineQueue) {
				Destroy (go);
				yield return null;
			}
		}

		public void SetEnemyZero(){
			maxEncount = 0;
		}

		void InitShipLine()
		{
			shipLineQueue = new Queue<GameObject> ();
			if (!MissionBattleManager.IsTutorial) 
				lineCount = maxEncount;
			for (int i = 0; i < lineCount; i++) {
				shipLineQueue.Enqueue (CreateLineObject ());
			}
		}

		GameObject CreateLineObject()
		{
			GameObject go = new GameObject ("ShipLine");
			BezierSpline bs = go.AddComponent<BezierSpline> ();
			bs.Reset ();
			bs.AddCurve ();
			go.transform.parent = shipLineRoot.transform;

			return go;
		}

		/// <summary>
		/// Takes a path object from the queue, or creates one when the queue is empty, then copies
		/// the seven points from GetMovePattern into it.
		/// </summary>
		BezierSpline CreateShipLine()
		{
			GameObject go = null;

			if (shipLineQueue.Count != 0) {
				go = shipLineQueue.Dequeue ();
			}

			if (go == null) {
				go = CreateLineObject ();
			}

			BezierSpline bs = go.GetComponent<BezierSpline> ();

			FollowerStageData.EnemyType enemyType = stageData.GetEnemyType ();

			Vector3[] controlPoints = GetMovePattern (enemyType, FollowerEnemyManager.CurrentEnemyCount);
			bs.SetControlPoint (0, controlPoints [0]);
			bs.SetControlPoint (3, controlPoints [3]);
			bs.SetControlPoint (6, controlPoints [6]);

			bs.SetControlPoint (1, controlPoints [1]);
			bs.SetControlPoint (2, controlPoints [2]);

			bs.SetControlPoint (4, controlPoints [4]);
			bs.SetControlPoint (5, controlPoints [5]);

			return bs;
		}

		public void ShipLineEnqueue(GameObject shipLine)
		{
			shipLineQueue.Enqueue (shipLine);
		}

		/// <summary>
		/// The path starts at offset P at encounter depth, passes -P at attack depth and ends at -P
		/// tripled. Example, index 1 with Type1: P = (7.5, 3), so the middle point is (-7.5, -3)
		/// and the end is (-22.5, -9). P1 = (-30, 25), so P2 = (22.5, -28).
		/// </summary>
		Vector3[] GetMovePattern(FollowerStageData.EnemyType moveType, int index) {
			Vector2 P = GetStartPoint (index);
			Vector2 P6 = -P;

			// A zero component stays zero, since -0 equals 0.
			float x6 = P6.x != 0f ? (P6.x * 3) : -P6.x;
			float y6 = P6.y != 0f ? (P6.y * 3) : -P6.y;
			Vector2 tmpG = new Vector2 (x6, y6);

			Vector2 P1 = Vector2.zero;
			Vector2 P2 = Vector2.zero;

			Vector3[] points;

			switch (moveType) {
			case FollowerStageData.EnemyType.Type1:
				P1 = GetControlPointType1 (index);
				P2 = -P1 + P6;

				points = new Vector3[] {
					new Vector3( P.x,  P.y, encountPoint),
					new Vector3(P1.x, P1.y, controlPoint1),
					new Vector3(P1.x, P1.y, controlPoint1),
					new Vector3(P6.x, P6.y, attackPoint),
					new Vector3(P2.x, P2.y, controlPoint2),
					new Vector3(P2.x, P2.y, controlPoint2),
					new Vector3(tmpG.x, tmpG.y, goalPoint)
				};
				break;
			case FollowerStageData.EnemyType.Type2:
				P1 = GetControlPointType2 (index);

				points = new Vector3[] {
					new Vector3( P.x,  P.y, encountPoint),
					new Vector3(P1.x, P1.y, controlPoint1),
					new Vector3(-P1.x, -P1.y, controlPoint1),
					new Vector3(P6.x, P6.y, attackPoint),
					new Vector3(P1.x, P1.y, controlPoint2),
					new Vector3(-P1.x, -P1.y, controlPoint2),
					new Vector3(tmpG.x, tmpG.y, goalPoint)
				};
				break;
			case FollowerStageData.EnemyType.Type3:
				// Since P6 is -P, P1 equals P and P2 equals -4P. For index 0, P = (0, 10) gives P2
				// = (0, -40) and the end (100, 0).
				P1 = (P - P6)/2;
				P2 = -(P1 - P6) * 2;

				Vector2 ep = GetEndPointType3 (index);

				points = new Vector3[] {
					new Vector3( P.x,  P.y, encountPoint),
					new Vector3(P1.x, P1.y, controlPoint1),
					new Vector3(P1.x, P1.y, controlPoint1),
					new Vector3(P6.x, P6.y, attackPoint),
					new Vector3(P2.x, P2.y, controlPoint2),
					new Vector3(P2.x, P2.y, controlPoint2),
					new Vector3(ep.x, ep.y, goalPoint)
				};
				break;
			default:
				points = new Vector3[]{
					new Vector3(0, 0, encountPoint),
					new Vector3(0, 0, controlPoint1),
					new Vector3(0, 0, controlPoint1),
					new Vector3(0, 0, attackPoint),
					new Vector3(0, 0, controlPoint2),
					new Vector3(0, 0, controlPoint2),
					new Vector3(0, 0, goalPoint)
				};
				break;
			}

			return points;
		}

		/// <summary>
		/// Clamps rather than wraps, so index 5 and above all return the last entry.
		/// </summary>
		Vector2 GetStartPoint(int index){
			index = Mathf.Clamp (index, 0, StartPoints.Length - 1);
			return StartPoints [index];
		}

		Vector2 GetControlPointType1(int index){
			index = Mathf.Clamp (index, 0, ControlPointsType1.Length - 1);
			return ControlPointsType1 [index];
		}

		Vector2 GetControlPointType2(int index){
			index = Mathf.Clamp (index, 0, ControlPointsType2.Length - 1);
			return ControlPointsType2 [index];
		}

		Vector2 GetEndPointType3(int index){
			index = Mathf.Clamp (index, 0, EndPointsType3.Length - 1);
			return EndPointsType3 [index];
		}
		#endregion
        private void OnDestroy()
        {
            BaseSingleton<FollowerEnemyMoveManager>.instance = null;
        }
    }

}
