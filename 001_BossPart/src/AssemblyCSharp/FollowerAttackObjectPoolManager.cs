/*
 * Keeps pools of deactivated attack-effect objects, one FIFO queue per shot kind, and numbers
 * player and enemy attacks into groups. Awake loads the prefabs. Init must then create the queues
 * and unpause Update, which each frame destroys the oldest pooled objects above the caps. Shot
 * objects hand themselves back through the Enqueue methods, which also record them in
 * attackObjectList so DisableActiveBullet can hide them together. Group bookkeeping runs in order:
 * Create*GroupID, then one Add*Atk per attack, then Register*GroupID to store the group's final
 * attack count for later lookup.
 */
using System.Collections;
using System.Collections.Generic;
using MissionBattle.Follower;
using UnityEngine;


namespace AssemblyCSharp
{
	//オブジェクトプールシステム
	public class FollowerAttackObjectPoolManager : BaseSingleton<FollowerAttackObjectPoolManager>
	{
		[HideInInspector]
		public Queue<GameObject> bulletQueue;
		[HideInInspector]
		public Queue<GameObject> redBulletQueue;
		[HideInInspector]
		public Queue<GameObject> blueBulletQueue;
		[HideInInspector]
		public Queue<GameObject> greenBulletQueue;
		[HideInInspector]
		public Queue<GameObject> rushBulletQueue;
		[HideInInspector]
		public Queue<GameObject> burstBulletQueue;
		
		[HideInInspector]
		public GameObject preBullet;
		[HideInInspector]
		public GameObject preRedBullet;
		[HideInInspector]
		public GameObject preBlueBullet;
		[HideInInspector]
		public GameObject preGreenBullet;
		[HideInInspector]
		public GameObject preRushBullet;
		[HideInInspector]
		public GameObject preBurstBullet;
		
		/// <summary>
		/// Cap for the red, blue and green queues, which Update trims back to this size; with 20
		/// and 23 red objects queued, the three oldest are dequeued and destroyed.
		/// </summary>
		public int attackObjCount = 20;
		/// <summary>
		/// Cap shared by the rush and burst queues.
		/// </summary>
		public int rushAttackObjCount = 20;
		/// <summary>
		/// Group counters start at 0, so the first Create*GroupID call yields group 1.
		/// </summary>
		private int playerGroupID;
		private int enemyGroupID;
		/// <summary>
		/// Attacks added to the current group so far; reset to 0 on each new group and used to
		/// number the next attack.
		/// </summary>
		private int playerAtkCount;
		private int enemyAtkCount;
		
		/// <summary>
		/// Starts true so Update does nothing until Init has created the queues, which are null
		/// before then.
		/// </summary>
		private bool pause = true;
		
		/// <summary>
		/// Each Enqueue call appends here, so an object pooled more than once is listed more than
		/// once; DisableActiveBullet walks this list.
		/// </summary>
		public List<GameObject> attackObjectList = new List<GameObject>();
		
		/// <summary>
		/// Maps a registered player group ID to the number of attacks it contained.
		/// </summary>
		[HideInInspector]
		public Dictionary<int, int> PlayerAtkRegister = new Dictionary<int, int> ();
		
		[HideInInspector]
		public Dictionary<int, int> EnemyAtkRegister = new Dictionary<int, int> ();
		
		/// <summary>
		/// Nothing here adds to it; ContainHitGroupID only tests its keys.
		/// </summary>
		[HideInInspector]
		public Dictionary<int, bool> EnemyAtkGroupHit = new Dictionary<int, bool> ();
		
		public int GetPlayerGroupID() {
			return playerGroupID;
		}
		
		public int GetEnemyGroupID() {
			return enemyGroupID;
		}

		/// <summary>
		/// Called from Awake, so the prefab fields are set before any Init call.
		/// </summary>
		private void LoadPrefab()
		{
			preBullet = ResourceLoader.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_e", true, false);
			preRedBullet = ResourceLoader.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_r", true, false);
			preBlueBullet = ResourceLoader.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_b", true, false);
			preGreenBullet = ResourceLoader.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_g", true, false);
			preRushBullet = ResourceLoader.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_f", true, false);
			preBurstBullet = ResourceLoader.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_f", true, false);
		}

		/// <summary>
		/// Replaces all six queues, so calling it again drops whatever was pooled from the queues
		/// without destroying those objects.
		/// </summary>
		public void Init()
		{
			bulletQueue = new Queue<GameObject>();
			redBulletQueue = new Queue<GameObject>();
			blueBulletQueue = new Queue<GameObject>();
			greenBulletQueue = new Queue<GameObject>();
			rushBulletQueue = new Queue<GameObject>();
			burstBulletQueue = new Queue<GameObject>();

			pause = false;
		}

		/// <summary>
		/// Loads prefabs only; the queues stay null until Init.
		/// </summary>
		protected override void Awake()
		{
			LoadPrefab();
		}

		// Update is called once per frame
		void Update()
		{
			if (pause) return;

			// Each queue is trimmed from its front, the longest-pooled objects, until its count
			// equals the cap; the outer if only guards entry to the loop.
			if (redBulletQueue.Count > attackObjCount)
			{
				while (redBulletQueue.Count > attackObjCount)
				{
					GameObject gm = RedBulletDequeue();
					Destroy(gm);
				}
			}

			if (blueBulletQueue.Count > attackObjCount)
			{
				while (blueBulletQueue.Count > attackObjCount)
				{
					GameObject gm = BlueBulletDequeue();
					Destroy(gm);
				}
			}

			if (greenBulletQueue.Count > attackObjCount)
			{
				while (greenBulletQueue.Count > attackObjCount)
				{
					GameObject gm = GreenBulletDequeue();
					Destroy(gm);
				}
			}

			// Rush and burst queues are capped by rushAttackObjCount instead.
			if (rushBulletQueue.Count > rushAttackObjCount)
			{
				while (rushBulletQueue.Count > rushAttackObjCount)
				{
					GameObject gm = RushBulletDequeue();
					Destroy(gm);
				}
			}

			if (burstBulletQueue.Count > rushAttackObjCount)
			{
				while (burstBulletQueue.Count > rushAttackObjCount)
				{
					GameObject gm = BurstBulletDequeue();
					Destroy(gm);
				}
			}
		}

		/// <summary>
		/// Destroys one shot per frame to spread the cost, over a copy of each queue, since shots
		/// still in flight are queued meanwhile; the queues keep their now destroyed entries.
		/// </summary>
		public IEnumerator AttackObjectDestory()
		{
			foreach (GameObject gm in redBulletQueue.ToArray())
			{
				Destroy(gm);

				yield return null;
			}

			foreach (GameObject gm in blueBulletQueue.ToArray())
			{
				Destroy(gm);

				yield return null;
			}

			foreach (GameObject gm in greenBulletQueue.ToArray())
			{
				Destroy(gm);

				yield return null;
			}

			foreach (GameObject gm in rushBulletQueue.ToArray())
			{
				Destroy(gm);

				yield return null;
			}

			foreach (GameObject gm in burstBulletQueue.ToArray())
			{
				Destroy(gm);

				yield return null;
			}
		}

		/// <summary>
		/// Deactivates the object before queuing it so a pooled shot is not shown; every Enqueue
		/// method below follows the same steps.
		/// </summary>
		public void BulletEnqueue(GameObject bullet)
		{
			bullet.SetActive(false);

			bulletQueue.Enqueue(bullet);
			
			attackObjectList.Add(bullet);
		}

		public void RedBulletEnqueue(GameObject redBullet)
		{
			redBullet.SetActive(false);

			redBulletQueue.Enqueue(redBullet);
			
			attackObjectList.Add(redBullet);
		}

		public void BlueBulletEnqueue(GameObject blueBullet)
		{
			blueBullet.SetActive(false);

			blueBulletQueue.Enqueue(blueBullet);
			
			attackObjectList.Add(blueBullet);
		}

		public void GreenBulletEnqueue(GameObject greenBullet)
		{
			greenBullet.SetActive(false);

			greenBulletQueue.Enqueue(greenBullet);
			
			attackObjectList.Add(greenBullet);
		}

		public void RushBulletEnqueue(GameObject rushBullet)
		{
			Debug.Log("RushBulletEnqueue");

			rushBullet.SetActive(false);

			rushBulletQueue.Enqueue(rushBullet);
			
			attackObjectList.Add(rushBullet);
		}

		public void BurstBulletEnqueue(GameObject burstBullet)
		{
			burstBullet.SetActive(false);

			burstBulletQueue.Enqueue(burstBullet);
			
			attackObjectList.Add(burstBullet);
		}

		/// <summary>
		/// Each Dequeue returns the oldest pooled object of its kind, or null when that queue is
		/// empty, so an empty pool gives null rather than an exception; before Init the queue
		/// itself is null and the call throws.
		/// </summary>
		public GameObject BulletDequeue()
		{
			if (bulletQueue.Count > 0)
			{
				return bulletQueue.Dequeue();
			}
			else
			{
				return null;
			}
		}

		public GameObject RedBulletDequeue()
		{
			if (redBulletQueue.Count > 0)
			{
				return redBulletQueue.Dequeue();
			}
			else
			{
				return null;
			}
		}

		public GameObject BlueBulletDequeue()
		{
			if (blueBulletQueue.Count > 0)
			{
				return blueBulletQueue.Dequeue();
			}
			else
			{
				return null;
			}
		}

		public GameObject GreenBulletDequeue()
		{
			if (greenBulletQueue.Count > 0)
			{
				return greenBulletQueue.Dequeue();
			}
			else
			{
				return null;
			}
		}

		public GameObject RushBulletDequeue()
		{
			if (rushBulletQueue.Count > 0)
			{
				return rushBulletQueue.Dequeue();
			}
			else
			{
				return null;
			}
		}

		public GameObject BurstBulletDequeue()
		{
			if (burstBulletQueue.Count > 0)
			{
				return burstBulletQueue.Dequeue();
			}
			else
			{
				return null;
			}
		}
        
		/// <summary>
		/// Starts a new group: the ID advances by one and the attack numbering restarts, so the
		/// next AddPlayerAtk gets atkNo 1.
		/// </summary>
		public void CreatePlayerGroupID() {
			playerGroupID ++;
			playerAtkCount = 0;
		}
		
		public void CreateEnenmyGroupID() {
			enemyGroupID ++;
			enemyAtkCount = 0;
		}
		
		/// <summary>
		/// Stamps the attack with the current group and the next number in it; after
		/// CreatePlayerGroupID moves the ID to 5, three calls give atkNo 1, 2 and 3 in group 5.
		/// </summary>
		public void AddPlayerAtk(FollowerEnemyAttackManager.FollowerAttackObj atkObj) {
			atkObj.groupID = playerGroupID;
			playerAtkCount ++;
			atkObj.atkNo = playerAtkCount;
		}
		
		public void AddEnemyAtk(FollowerEnemyAttackManager.FollowerAttackObj atkObj) {
			atkObj.groupID = enemyGroupID;
			enemyAtkCount ++;
			atkObj.atkNo = enemyAtkCount;
		}
		
		/// <summary>
		/// Stores the current group with its attack count, {5: 3} in the example above;
		/// Dictionary.Add throws ArgumentException if the same group is registered twice.
		/// </summary>
		public void RegisterPlayerGroupID() {
			PlayerAtkRegister.Add(playerGroupID, playerAtkCount);
		}
		
		public void RegisterEnemyGroupID() {
			EnemyAtkRegister.Add(enemyGroupID, enemyAtkCount);
		}
		
		public bool ContainPlayerGroupID(int groupID) {
			return PlayerAtkRegister.ContainsKey(groupID);
		}
		
		public bool ContainHitGroupID(int groupID) {
			return EnemyAtkGroupHit.ContainsKey(groupID);
		}
		
		public bool ContainEnemyGroupID(int groupID) {
			return EnemyAtkRegister.ContainsKey(groupID);
		}
		
		/// <summary>
		/// The indexer throws KeyNotFoundException for an unregistered group, so check
		/// ContainPlayerGroupID first; GetEnemyAtkCount behaves the same with ContainEnemyGroupID.
		/// </summary>
		public int GetPlayerAtkCount(int groupID) {
			return PlayerAtkRegister[groupID];
		}
		
		public int GetEnemyAtkCount(int groupID) {
			return EnemyAtkRegister[groupID];
		}
		
		/// <summary>
		/// The null test also skips objects already destroyed, since Unity's equality reports a
		/// destroyed object as null.
		/// </summary>
		public void DisableActiveBullet() {
			foreach(GameObject gm in attackObjectList) {
				if(gm != null && gm.activeSelf) {
					gm.SetActive(false);
				}
			}
		}
		
		/// <summary>
		/// Clears the prefab references and the singleton base's static instance field.
		/// </summary>
		void OnDestroy() {
			preBullet = null;
			preRedBullet = null;
			preBlueBullet = null;
			preGreenBullet = null;
			preRushBullet = null;
			preBurstBullet = null;

			BaseSingleton<FollowerAttackObjectPoolManager>.instance = null;
		}
	}
}
