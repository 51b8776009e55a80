/*
 * Spawns tutorial enemy ships one at a time on Bezier flight paths and reports when the follower
 * part is cleared. Init must run first: it loads stage data, builds a pool of spline objects and
 * unpauses Update. Update counts down a timer and calls enemyEncount each time it runs out.
 * enemyEncount takes a spline from the pool, fills it through GetMovePattern, attaches it to a
 * pooled enemy, and advances the shared FollowerEnemyManager enemy and phase counters.
 * UpDateEnemyCount records each ship's report once and sends the remaining-enemy count to the UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MissionBattle.Follower {
	public class FollowerTutorialMoveManager : BaseSingleton<FollowerTutorialMoveManager> {

		/// <summary>
		/// Replaced by the stage's EnemyCount in Init when stage data exists; Update stops spawning
		/// once enemyCount reaches this value.
		/// </summary>
		public int maxEncount = 10;
		public int encount;

		public float enemyInterval = 2.5f;
		public float phaseInterval = 10.5f;

		/// <summary>
		/// Starts true so Update does nothing before Init, and is set true again after the clear
		/// task is queued.
		/// </summary>
		bool pause = true;

		/// <summary>
		/// Set when a phase ends; the first spawn after the phase wait queues a camera angle change
		/// before spawning.
		/// </summary>
		bool IsPhaseInterval = false;

		float timer;

		/// <summary>
		/// Ships spawned so far; it is also the source of each ship's 1-based encount ID.
		/// </summary>
		int enemyCount;

		public float encountPoint = 300.0f;
		public float attackPoint = 60.0f;

		[SerializeField]
		GameObject shipLineRoot;

		/// <summary>
		/// Number of spline objects InitShipLine builds ahead of time.
		/// </summary>
		int lineCount = 8;

		FollowerEnemyShipControl currentShipControl;

		FollowerStageData stageData;

		float startPoint;
		float goalPoint;

		float controlPoint1;
		float controlPoint2;

		/// <summary>
		/// Keyed by encount ID; the value turns true the first time that ship is reported to
		/// UpDateEnemyCount.
		/// </summary>
		Dictionary<int, bool> stageEnemyStatus = new Dictionary<int, bool>();

		/// <summary>
		/// Per-spawn x and y offsets, picked by the shared enemy count and clamped, so the sixth
		/// and later ships reuse the last entry.
		/// </summary>
		Vector2[] StartPoints = new Vector2[]{
			new Vector2(0, 10),
			new Vector2(7.5f, 3),
			new Vector2(5, -4.5f),
			new Vector2(-5, -4.5f),
			new Vector2(-7, 3)
		};

		Vector2[] ControlPointsType1 = new Vector2[]{
			new Vector2(50, 0),
			new Vector2(-30, 25),
			new Vector2(20, -30),
			new Vector2(-37, -20),
			new Vector2(0, -40)
		};

		Vector2[] ControlPointsType2 = new Vector2[]{
			new Vector2(60, 0),
			new Vector2(60, 30),
			new Vector2(60, -40),
			new Vector2(40, -40),
			new Vector2(-60, 0)
		};
		/// <summary>
		/// Type3 paths end at these points instead of the tripled mirror point.
		/// </summary>
		Vector2[] EndPointsType3 = new Vector2[]{
			new Vector2(100, 0),
			new Vector2(100, 50),
			new Vector2(100, -60),
			new Vector2(80, -80),
			new Vector2(80, -80)
		};

		public FollowerEnemyObjectPoolManager enemyPool;

		Queue<GameObject> shipLineQueue;


		void Update()
		{
			if(pause){
				return;
			}

			if(enemyCount >= maxEncount){
				// After the last spawn, the part clears when the most recent ship has died or
				// escaped; earlier ships are not checked here.
				if(currentShipControl.IsDead() || currentShipControl.IsEscape){
					Debug.Log ("FollowerPartClear");
					FollowerPartClear clear = new FollowerPartClear();
					clear.AddTask();
					pause = true;
				}
				return;
			}

			timer -= Time.deltaTime;

			if(timer <= 0.0f)
			{

				if(IsPhaseInterval){
					var cameraUpAngle = new ChangeCameraAngle();
					cameraUpAngle.AddTask();
					IsPhaseInterval = false;
				}

				// Set before enemyEncount, so a phase change inside it can replace this with
				// phaseInterval.
				timer = enemyInterval;

				enemyEncount();
			} 
		}

		public void Init()
		{
			SetStageData();

			timer = enemyInterval;

			InitShipLine();

			pause = false;

			// Example with encountPoint 300 and attackPoint 60: startPoint 240, goalPoint
			// Min(-180, -180) = -180, so the goal is never above -180.
			startPoint = (encountPoint - attackPoint);
			goalPoint = Mathf.Min(-180.0f, (attackPoint - startPoint));

			// controlPoint1 is the midpoint of encountPoint and attackPoint, and controlPoint2
			// lies the same distance past attackPoint; with 300 and 60 they are 180 and -60.
			controlPoint1 = startPoint / 2.0f + attackPoint;
			controlPoint2 = attackPoint - startPoint / 2.0f;

		}

		void SetStageData()
		{
			stageData = MissionBattleWork.Instance.StageModel;

			// Without stage data the inspector values stay in place.
			if(stageData != null)
			{
				maxEncount = stageData.EnemyCount;
				// Both lists are indexed by the current phase number, so they need an entry for
				// it.
				phaseInterval = stageData.PhaseIntervalList[FollowerEnemyManager.CurrentPhaseCount];
				enemyInterval = stageData.EnemyInterValList[FollowerEnemyManager.CurrentPhaseCount];
				encountPoint = stageData.EnemyDistance;
				attackPoint = stageData.AttackDistance;
			}
		} 

		void enemyEncount()
		{
			BezierSpline shipLine = CreateShipLine();

			GameObject enemyObj = enemyPool.EnemyObjDequeue();
			enemyObj.transform.localPosition = new Vector3(0, 0, 300.0f);
			enemyObj.transform.rotation = Quaternion.Euler(0, -180, 0);

			enemyObj.GetComponent<Rigidbody>().useGravity = false;

			SplineWalker addSplineWalker = enemyObj.GetComponent<SplineWalker>();

			if(addSplineWalker == null)
			{
				addSplineWalker = enemyObj.AddComponent<SplineWalker>();	
			}

			// A negative value is logged but still passed to the walker.
			float atkStartTime = stageData.GetEnemyAtkStartTime();

			if(atkStartTime < 0)
			{
				Debug.LogError("No atkStartTime");
			}


			addSplineWalker.Init(shipLine,atkStartTime);
			addSplineWalker.SetPoint(encountPoint, attackPoint);


			StartCoroutine(EnemyEncountFeedIn(enemyObj, 1.0f));

			// enemyObj 엔카운트할 적 정보들..ㄱ
			currentShipControl = enemyObj.GetComponent<FollowerEnemyShipControl>();
			// Pre-increment makes IDs start at 1 and follow the spawn count, so each ID is new and
			// the Add below does not collide.
			int encountID = ++enemyCount;
			currentShipControl.Encount(encountID);

			stageEnemyStatus.Add(encountID, false);

			// Compares the count from before this ship is added; with a phase enemy count of 3,
			// the check passes while spawning the fourth ship.
			if(FollowerEnemyManager.CurrentEnemyCount == stageData.GetPhaseEnemyCount()){
				FollowerEnemyManager.CurrentPhaseCount++;
				phaseInterval = stageData.PhaseIntervalList[FollowerEnemyManager.CurrentPhaseCount];
				// Overrides the timer Update just set, so the next spawn waits phaseInterval; both
				// lists are read with the new phase number.
				timer = phaseInterval;
				enemyInterval = stageData.EnemyInterValList[FollowerEnemyManager.CurrentPhaseCount];
				IsPhaseInterval = true;

			
				if(FollowerEnemyManager.CurrentPhaseCount <= stageData.PhaseCount){
					StartCoroutine(enemyPool.InitNextPhaseEnemyData());
				}
			
			}
			FollowerEnemyManager.CurrentEnemyCount++;
			
			// TutorialStart is queued only when the count equals the stage's EnemyCount exactly.
			if(FollowerEnemyManager.CurrentEnemyCount == stageData.EnemyCount){
				TutorialStart setTutorial = new TutorialStart();
				setTutorial.AddTask();
			}
		}

		public void UpDateEnemyCount(FollowerEnemyShipControl enemyControl)
		{
			// Reports for IDs not spawned here, and repeat reports of the same ship, change
			// nothing.
			if(!stageEnemyStatus.ContainsKey(enemyControl.encountID)) {
				return;
			}

			if (stageEnemyStatus[enemyControl.encountID]) {
				return;
			}

			stageEnemyStatus [enemyControl.encountID] = true;

			// Example: maxEncount 10 with 3 ships reported gives 7. The number comes from how many
			// ships have been reported, not from the ship's ID.
			int reportedCount = 0;
			foreach(bool reported in stageEnemyStatus.Values) { if(reported) reportedCount++; }
			int enemyNum = maxEncount - reportedCount;

			var EnemyCountHandler = new global::MissionBattle.UI.EnemyCountHandler (enemyNum);
			EnemyCountHandler.SendEvent ();
		}


		/// <summary>
		/// Adds Time.deltaTime * duration each frame, so duration acts as a rate: 1.0 fades in over
		/// about one second, 2.0 over about half a second. The final SetAlpha(1) settles any
		/// overshoot.
		/// </summary>
		IEnumerator EnemyEncountFeedIn(GameObject enemy, float duration = 1.0f)
		{
			enemy.SetActive(true);

			var shipInfo = enemy.GetComponent<FollowerBattleShipInfo>();

			shipInfo.SetAlpha(0);

			float alpha = 0.0f;

			while(alpha < 1.0f) {
				alpha += Time.deltaTime * duration;
				shipInfo.SetAlpha(alpha);
				yield return null;
			}

			shipInfo.SetAlpha(1);
		}

		/// <summary>
		/// Destroys one queued line per frame; lines handed out to ships are not in the queue and
		/// are left alone.
		/// </summary>
		public IEnumerator ShipLineDestory()
		{
			foreach(var shipLine in shipLineQueue)
			{
				Destroy(shipLine);
				yield return null;
			}
		}

		#region ShipLine

		/// <summary>
		/// CreateShipLine dequeues from this queue, so Init must call this before any spawn.
		/// </summary>
		void InitShipLine()
		{
			shipLineQueue = new Queue<GameObject>();

			for(int i = 0; i < lineCount; i++)
			{
				shipLineQueue.Enqueue(CreateLineObject());
			}
		}

		GameObject CreateLineObject()
		{
			GameObject lineObj = new GameObject("ShipLine");
			BezierSpline shipLine = lineObj.AddComponent<BezierSpline>();
			// CreateShipLine later sets control points 0 through 6 on this spline.
			shipLine.Reset();
			shipLine.AddCurve();
			lineObj.transform.parent = shipLineRoot.transform;

			return lineObj;
		}

		BezierSpline CreateShipLine()
		{
			GameObject lineObj = null;

			// If the queue is empty, a new line is made. It is handed out without being enqueued.
			if(shipLineQueue.Count != 0)
			{
				lineObj = shipLineQueue.Dequeue();
			}

			if(lineObj == null)
			{
				lineObj = CreateLineObject();
			}

			BezierSpline shipLine = lineObj.GetComponent<BezierSpline>();

			FollowerStageData.EnemyType moveType = stageData.GetEnemyType();

			// The index is the shared count before enemyEncount increments it, so the first ship
			// uses entry 0.
			Vector3[] movePos = GetMovePattern(moveType, FollowerEnemyManager.CurrentEnemyCount);

			// The anchors 0, 3 and 6 (start, attack point, goal) are written before the handles 1,
			// 2, 4 and 5.
			shipLine.SetControlPoint(0, movePos[0]);
			shipLine.SetControlPoint(3, movePos[3]);
			shipLine.SetControlPoint(6, movePos[6]);
			shipLine.SetControlPoint(1, movePos[1]);
			shipLine.SetControlPoint(2, movePos[2]);
			shipLine.SetControlPoint(4, movePos[4]);
			shipLine.SetControlPoint(5, movePos[5]);

			return shipLine;
		}

		/// <summary>
		/// Returns a line to the pool for reuse by CreateShipLine.
		/// </summary>
		public void ShipLineEnqueue(GameObject shipLine)
		{
			shipLineQueue.Enqueue(shipLine);
		}

		Vector3[] GetMovePattern(FollowerStageData.EnemyType moveType, int index)
		{
			Vector2 startPoint = GetStartPoint(index);
			// The path crosses the mirror of its start at the attack point, and lastPoint triples
			// each nonzero component: start (7.5, 3) gives endPoint (-7.5, -3) and lastPoint
			// (-22.5, -9).
			Vector2 endPoint = -startPoint;
			float x = endPoint.x != 0 ? endPoint.x * 3 : -endPoint.x;
			float y = endPoint.y != 0 ? endPoint.y * 3 : -endPoint.y;
			Vector2 lastPoint = new Vector2(x, y);
			Vector2 controlPoint = Vector2.zero;
			Vector2 controlPoint0 = Vector2.zero;

			switch(moveType)
			{
				case FollowerStageData.EnemyType.Type1:
					controlPoint = GetControlPointType1(index);
					// For index 0: control (50, 0) and end (0, -10), so the second curve's handles
					// sit at (-50, -10).
					controlPoint0 = -controlPoint + endPoint;

					return new Vector3[]{
						new Vector3(startPoint.x, startPoint.y, encountPoint),
						new Vector3(controlPoint.x, controlPoint.y, controlPoint1),
						new Vector3(controlPoint.x, controlPoint.y, controlPoint1),
						new Vector3(endPoint.x, endPoint.y, attackPoint),
						new Vector3(controlPoint0.x, controlPoint0.y, controlPoint2),
						new Vector3(controlPoint0.x, controlPoint0.y, controlPoint2),
						new Vector3(lastPoint.x, lastPoint.y, goalPoint)
					};
						
				case FollowerStageData.EnemyType.Type2:

					// Each curve gets one handle at controlPoint and the other at its negation.
					controlPoint = GetControlPointType2(index);

					return new Vector3[]{
					new Vector3(startPoint.x, startPoint.y, encountPoint),
					new Vector3(controlPoint.x, controlPoint.y, controlPoint1),
					new Vector3(-controlPoint.x, -controlPoint.y, controlPoint1),
					new Vector3(endPoint.x, endPoint.y, attackPoint),
					new Vector3(controlPoint.x, controlPoint.y, controlPoint2),
					new Vector3(-controlPoint.x, -controlPoint.y, controlPoint2),
					new Vector3(lastPoint.x, lastPoint.y, goalPoint)
					};

				case FollowerStageData.EnemyType.Type3:

					// Because endPoint is -startPoint, controlPoint equals startPoint and
					// controlPoint0 is -4 times startPoint; start (0, 10) gives (0, 10) and (0,
					// -40), and the path ends at (100, 0).
					controlPoint = ((startPoint - endPoint) / 2);
					controlPoint0 = -((controlPoint - endPoint) * 2);

					lastPoint = GetEndPointType3(index);

					return new Vector3[]{
					new Vector3(startPoint.x, startPoint.y, encountPoint),
					new Vector3(controlPoint.x, controlPoint.y, controlPoint1),
					new Vector3(controlPoint.x, controlPoint.y, controlPoint1),
					new Vector3(endPoint.x, endPoint.y, attackPoint),
					new Vector3(controlPoint0.x, controlPoint0.y, controlPoint2),
					new Vector3(controlPoint0.x, controlPoint0.y, controlPoint2),
					new Vector3(lastPoint.x, lastPoint.y, goalPoint)
					};
				}

			// Any other type flies straight along z with x and y at zero.
			return new Vector3[]{
				new Vector3(0, 0, encountPoint),
				new Vector3(0, 0, controlPoint1),
				new Vector3(0, 0, controlPoint1),
				new Vector3(0, 0, attackPoint),
				new Vector3(0, 0, controlPoint2),
				new Vector3(0, 0, controlPoint2),
				new Vector3(0, 0, goalPoint)
			};
		}

		/// <summary>
		/// Indexes below 0 map to the first entry and indexes past the end map to the last; the
		/// three helpers below do the same.
		/// </summary>
		Vector2 GetStartPoint(int index)
		{
			index = Mathf.Clamp(index, 0, StartPoints.Length - 1);

			return StartPoints[index];
		}

		Vector2 GetControlPointType1(int index)
		{
			index = Mathf.Clamp(index, 0, ControlPointsType1.Length - 1);

			return ControlPointsType1[index];
		}
		Vector2 GetControlPointType2(int index)
		{
			index = Mathf.Clamp(index, 0, ControlPointsType2.Length - 1);

			return ControlPointsType2[index];
		}

		Vector2 GetEndPointType3(int index)
		{
			index = Mathf.Clamp(index, 0, EndPointsType3.Length - 1);

			return EndPointsType3[index];
		}

		#endregion

		/// <summary>
		/// Drops the pool and inherited instance references when this object is destroyed.
		/// </summary>
		void OnDestroy(){
			enemyPool = null;
			instance = null;
		}

	} //Class end

}//Namespace end
