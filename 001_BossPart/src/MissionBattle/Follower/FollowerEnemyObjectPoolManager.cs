/*
 * Keeps enemy ship GameObjects in two queues, choosing the odd or even queue from the parity of
 * FollowerEnemyManager.CurrentPhaseCount on every enqueue and dequeue. Init must run first, since
 * it creates both queues. It fills them in one of two ways: the stage model is given InitEnemyData
 * as a callback that builds, configures, parks and enqueues each ship, or, with no stage model,
 * poolCount sample ships are built. At spawn time EnemyObjDequeue hands the private Dequeue to the
 * stage model, which passes back enemy data; Dequeue pops a ship or loads a new prefab, then
 * re-applies status and timing. Ships given to DestroyEnemy are destroyed after a 2 second delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MissionBattle.Follower
{

	public class FollowerEnemyObjectPoolManager : BaseSingleton<FollowerEnemyObjectPoolManager>
    {

		/// <summary>
		/// Holds ships built or returned while CurrentPhaseCount is odd; enemyQueueEven takes the
		/// even-phase ones.
		/// </summary>
		private Queue<GameObject> enemyQueueOdd;
		private Queue<GameObject> enemyQueueEven;
		[SerializeField] private LoadShipManager loadShip;
		private List<Element.ELEMENT> elementList = new List<Element.ELEMENT>();
		private List<SampleTimeStatus> timeStatusList = new List<SampleTimeStatus>();
		private FollowerStageData stageData;
		/// <summary>
		/// Number of sample ships built when there is no stage model. InitEnemyDataTest indexes two
		/// five-entry lists with it, so any value above 5 throws.
		/// </summary>
		public int poolCount = 5;
		
		public void Init()
		{
			enemyQueueOdd = new Queue<GameObject>();
			enemyQueueEven = new Queue<GameObject>();

			// A null StageModel switches to the sample path. Both sample lists must be filled
			// before the loop, because InitEnemyDataTest reads them by index.
			stageData = BaseSingleton<MissionBattleWork>.Instance.StageModel;
			if (stageData != null)
			{
				StartCoroutine(this.InitFirstPhaseEnemyData());
			}
			else
			{
				this.InitSampleTimeStatus();
				this.InitElementList();
				for (int i = 0; i < poolCount; i++)
				{
					InitEnemyDataTest(i);
				}
			}
		}

		private IEnumerator InitFirstPhaseEnemyData()
		{
			// Waits one frame, then hands InitEnemyData to the stage model as the callback that
			// builds each pooled ship.
			yield return null;
			stageData.InitEnemyObjectPoolManager(InitEnemyData);
			yield return null;
		}

		public IEnumerator InitNextPhaseEnemyData()
		{
			// Same sequence as the first phase. EnemyObjEnqueue reads CurrentPhaseCount as each
			// ship is built, so the queue that gets filled depends on the phase count at that
			// moment.
			yield return null;
			stageData.InitEnemyObjectPoolManager(InitEnemyData);
			yield return null;
		}

		private void InitEnemyData(FollowerStageData.FollowerMissionEnemyData enemyData)
		{
			loadShip.SetStandardPartsName(enemyData.modelCode);
			var enemy = loadShip.LoadPrefab(AttackObject.ENEMY_SHIP_LAYER);

			// A null prefab is logged and skipped, so the pool ends up one ship short.
			if (enemy == null)
			{
				DebugUtils.LogError("follower ship is null.");
				return;
			}

			var info = enemy.GetComponent<FollowerBattleShipInfo>();
			info.InitShipStatus(
				enemyData.currentHp, enemyData.hp,
				enemyData.attack, enemyData.defense, enemyData.defense_type,
				(Element.ELEMENT)enemyData.element
			);

			// Drop values and drop rates are set only here, on first build. Dequeue later
			// refreshes status and timing but not these.
			var ctrl = enemy.AddComponent<FollowerEnemyShipControl>();
			ctrl.Init(1, info, 2f, 1);
			ctrl.InitShipTime(enemyData.attackTime, stageData.DefaultAtkAlertTime, enemyData.targetDispTime);
			ctrl.InitDrop(enemyData.score, enemyData.getGold, enemyData.getCp, enemyData.skillPoint);
			ctrl.InitDropRate(enemyData.compTimingPer, enemyData.limitPer, enemyData.minusForMinPer);
			enemy.AddComponent<SplineWalker>();
			enemy.transform.parent = gameObject.transform;
			enemy.transform.localPosition = new Vector3(0, 500, 0);
			enemy.SetActive(false);
			EnemyObjEnqueue(enemy);
		}
		
		public GameObject EnemyObjDequeue()
		{
			// The stage model picks the enemy entry and calls Dequeue with it. The result is null
			// if no ship could be obtained.
			return stageData.GetEnemyObject(Dequeue);
		}

		private GameObject Dequeue(FollowerStageData.FollowerMissionEnemyData enemyData)
		{
			FollowerBattleShipInfo info = null;
			FollowerEnemyShipControl ctrl = null;
			GameObject result = EnemyObjDequeue(enemyData.modelCode);
			if (result != null)
			{
				info = result.GetComponent<FollowerBattleShipInfo>();
				info.InitShipStatus(
					enemyData.currentHp, enemyData.hp,
					enemyData.attack, enemyData.defense, enemyData.defense_type,
					(Element.ELEMENT)enemyData.element
				);
				
				ctrl = result.GetComponent<FollowerEnemyShipControl>();
				// A ship loaded fresh by the fallback in EnemyObjDequeue has no control yet, so
				// one is added; its drop fields then keep the control's defaults.
				if (ctrl == null)
				{
					ctrl = result.AddComponent<FollowerEnemyShipControl>();
				}
				// Init clears the one-shot flags left from the ship's previous spawn.
				ctrl.Init(1, info, 2f, 1);
				ctrl.InitShipTime(enemyData.attackTime, stageData.DefaultAtkAlertTime, enemyData.targetDispTime);

				return result;
			}

			return null;
		}

		private GameObject EnemyObjDequeue(string modelCode)
		{
			// Example: CurrentPhaseCount 3 gives 3 % 2 == 1, so the odd queue is used. An empty
			// queue falls through to loading a new prefab for modelCode.
			if (FollowerEnemyManager.CurrentPhaseCount % 2 == 0)
			{
				if (enemyQueueEven.Count > 0)
				{
					return enemyQueueEven.Dequeue();
				}
			}
			else
			{
				if (enemyQueueOdd.Count > 0)
				{
					return enemyQueueOdd.Dequeue();
				}
			}

			loadShip.SetStandardPartsName(modelCode);
			return loadShip.LoadPrefab(AttackObject.ENEMY_SHIP_LAYER);
		}

		public void EnemyObjEnqueue(GameObject enemyObj)
		{
			if (FollowerEnemyManager.CurrentPhaseCount % 2 == 0)
			{
				enemyQueueEven.Enqueue(enemyObj);
			}
			else
			{
				enemyQueueOdd.Enqueue(enemyObj);
			}
		}

		public void DestroyEnemy(GameObject enemyObj)
		{
			// Ships are destroyed rather than re-enqueued, after the 2 second wait in
			// DestroyEnemyObj.
			StartCoroutine(DestroyEnemyObj(enemyObj));
		}

		private IEnumerator DestroyEnemyObj(GameObject enemyObj)
		{
			yield return new WaitForSeconds(2f);
			Destroy(enemyObj);
		}

		private IEnumerator EnemyQueueDestroy()
		{
			if (FollowerEnemyManager.CurrentPhaseCount % 2 == 0)
			{
				foreach (var enemyEven in enemyQueueEven)
				{
					if (enemyEven.activeSelf)
						Destroy(enemyEven);
				}
				yield return null;
				enemyQueueEven.Clear();
			}
			else
			{
				foreach (var enemyOdd in enemyQueueOdd)
				{
					if (enemyOdd.activeSelf)
						Destroy(enemyOdd);
				}
				yield return null;
				enemyQueueOdd.Clear();
			}
		}

		/// <summary>
		/// Walks both queues, destroying only ships whose activeSelf is true and waiting a frame
		/// after each non-empty queue. The queues themselves are not cleared.
		/// </summary>
		public IEnumerator EnemyObjectDestory()
		{
			if (enemyQueueOdd.Count > 0)
			{
				foreach (var enemyOdd in enemyQueueOdd)
				{
					if (enemyOdd.activeSelf)
						Destroy(enemyOdd);
				}
				yield return null;
			}
			if (enemyQueueEven.Count > 0)
			{
				foreach (var enemyEven in enemyQueueEven)
				{
					if (enemyEven.activeSelf)
						Destroy(enemyEven);
				}
				yield return null;
			}
		}

		private void InitEnemyDataTest(int index)
        {
            loadShip.SetStandardPartsName("ship5001");
            GameObject enemy = loadShip.LoadPrefab(AttackObject.ENEMY_SHIP_LAYER);

			FollowerBattleShipInfo info = enemy.GetComponent<FollowerBattleShipInfo>();
			info.InitShipStatus(
				100, 100, 
				100, 0, BaseBattleShipInfo.DEFENSE_TYPE.ALL, this.elementList[index]
			);

			FollowerEnemyShipControl ctrl = enemy.AddComponent<FollowerEnemyShipControl>();
			ctrl.Init(1, info, 2f, 1);
			// Sample timing: entry 0 gives attackTime 5.5, an alert point of 5.5 - 1.5 = 4 and
			// target display at 2.
			ctrl.InitShipTime(timeStatusList[index].atkStartTime, timeStatusList[index].atkAlertTime, timeStatusList[index].atkEnableTime);

			enemy.transform.parent = gameObject.transform;
			enemy.transform.localPosition = new Vector3(0, 500, 0);
			enemy.SetActive(false);
			EnemyObjEnqueue(enemy);
		}

		public GameObject EnemyObjDequeueTest()
		{
			FollowerBattleShipInfo info = null;
			FollowerEnemyShipControl ctrl = null;
			GameObject result = EnemyObjDequeue("ship5001");
			// The int overload of Random.Range excludes its upper bound, so only indices 0 to 3
			// are drawn and the fifth element entry is never used here.
			int random = Random.Range(0, 4);
			info = result.GetComponent<FollowerBattleShipInfo>();
			info.InitShipStatus(100, 100, 100, 0, BaseBattleShipInfo.DEFENSE_TYPE.ALL, this.elementList[random]);
			ctrl = result.GetComponent<FollowerEnemyShipControl>();
			if (ctrl == null)
			{
				ctrl = result.AddComponent<FollowerEnemyShipControl>();
			}
			ctrl.Init(1, info, 2f, 1);
			
			return result;
		}

		private void InitElementList()
		{
			Debug.Log("InitElementList");
			this.elementList.Add(Element.ELEMENT.RED);
			this.elementList.Add(Element.ELEMENT.BLUE);
			this.elementList.Add(Element.ELEMENT.GREEN);
			this.elementList.Add(Element.ELEMENT.BLUE);
			this.elementList.Add(Element.ELEMENT.RED);
		}

		private void InitSampleTimeStatus()
		{
			this.timeStatusList.Add(new SampleTimeStatus(10f, 5.5f, 1.5f, 2f));
			this.timeStatusList.Add(new SampleTimeStatus(8F, 6.5f, 1.5f, 3f));
			this.timeStatusList.Add(new SampleTimeStatus(4.5f, 2.5f, 1.5f, 1.5f));
			this.timeStatusList.Add(new SampleTimeStatus(5.5f, 3.5f, 1.5f, 2f));
			this.timeStatusList.Add(new SampleTimeStatus(6f, 3f, 1.5f, 2f));
		}
		
		/// <summary>
		/// Timing sets for sample ships. The constructor defaults differ from the field
		/// initialisers, but every call in InitSampleTimeStatus passes all four values.
		/// </summary>
		private class SampleTimeStatus{
			public float lifeTime = 10f;
			public float atkStartTime = 5.5f;
			public float atkAlertTime = 1.5f;
			public float atkEnableTime = 2f;

			public SampleTimeStatus(float _lifeTime = 10f, float _atkStartTime = 6.5f, float _atkAlertTime = 1.5f, float _atkEnableTime = 3.5f){
				this.lifeTime = _lifeTime;
				this.atkStartTime = _atkStartTime;
				this.atkAlertTime = _atkAlertTime;
				this.atkEnableTime = _atkEnableTime;    
			}
		}

        private void OnDestroy()
        {
            loadShip = null;
            // Clears the singleton's instance reference along with the loader.
            instance = null;
        }
    }

}
