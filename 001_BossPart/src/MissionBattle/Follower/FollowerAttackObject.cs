/*
 * Defines five player-side shot types that share FollowerPlayerAttackObj behaviour. Each Init
 * passes the shot's own GameObject as the base's first argument. Each type overrides
 * AttackObjEnqueue to return itself to the matching queue in the attack-object pool manager, and
 * its other overrides only call the base. Rush and burst shots also set IsRush and have a Ready
 * method that places and aims them before use.
 */
using UnityEngine;
using MissionBattle.Follower;

namespace MissionBattle.Follower
{
	public class FollowerRedBullet : FollowerEnemyAttackManager.FollowerPlayerAttackObj
	{
		public void Init(GameObject enemy, GameObject target, BattlePartyData partyData = null)
		{
			base.Init(gameObject, enemy, target, partyData);
		}

		public override void Update()
		{
			base.Update();
		}

		protected override void HitEffect(Vector3 point)
		{
			base.HitEffect(point);
		}

		/// <summary>
		/// Chooses the pool queue the shot goes back into, red here; the pool then deactivates it,
		/// and its Update destroys any surplus over attackObjCount.
		/// </summary>
		protected override void AttackObjEnqueue()
		{
			attackObjPoolManager.RedBulletEnqueue(gameObject);

		}

		public override void SetAttackDamageObject()
		{
			base.SetAttackDamageObject();
		}
	}

	public class FollowerBlueBullet : FollowerEnemyAttackManager.FollowerPlayerAttackObj
	{
		public void Init(GameObject enemy, GameObject target, BattlePartyData partyData = null)
		{
			base.Init(gameObject, enemy, target, partyData);
		}

		public override void Update()
		{
			base.Update();
		}

		protected override void HitEffect(Vector3 point)
		{
			base.HitEffect(point);
		}

		protected override void AttackObjEnqueue()
		{
			attackObjPoolManager.BlueBulletEnqueue(gameObject);

		}

		public override void SetAttackDamageObject()
		{
			base.SetAttackDamageObject();
		}
	}

	public class FollowerGreenBullet : FollowerEnemyAttackManager.FollowerPlayerAttackObj
	{
		public void Init(GameObject enemy, GameObject target, BattlePartyData partyData = null)
		{
			base.Init(gameObject, enemy, target, partyData);
		}

		public override void Update()
		{
			base.Update();
		}

		protected override void HitEffect(Vector3 point)
		{
			base.HitEffect(point);

		}

		protected override void AttackObjEnqueue()
		{
			attackObjPoolManager.GreenBulletEnqueue(gameObject);
		}

		public override void SetAttackDamageObject()
		{
			base.SetAttackDamageObject();
		}
	}

	public class FollowerRushBullet : FollowerEnemyAttackManager.FollowerPlayerAttackObj
	{
		public void Init(GameObject enemy, GameObject target, BattlePartyData partyData = null)
		{
			base.Init(gameObject, enemy, target, partyData);
			// Marks this shot as a rush attack; the burst shot sets the same inherited flag.
			IsRush = true;
		}

		public override void Update()
		{
			base.Update();
		}

		protected override void HitEffect(Vector3 point)
		{
			base.HitEffect(point);
		}

		protected override void AttackObjEnqueue()
		{
			attackObjPoolManager.RushBulletEnqueue(gameObject);
		}

		/// <summary>
		/// Moves attackObject to startPosition and turns this transform so its local down axis
		/// points along startPosition taken as a direction from the world origin; startPosition
		/// (0,5,0) turns down to face straight up. Returns this so the call can be chained.
		/// </summary>
		public FollowerRushBullet RushReady(Vector3 startPosition, int count)
		{
			attackObject.transform.position = startPosition;
			transform.rotation = Quaternion.FromToRotation(Vector3.down, startPosition);
			
			return this;
		}


		public override void SetAttackDamageObject()
		{
			base.SetAttackDamageObject();
		}
	}

	public class FollowerBurstBullet : FollowerEnemyAttackManager.FollowerPlayerAttackObj
	{
		public void Init(GameObject enemy, GameObject target, BattlePartyData partyData = null)
		{
			base.Init(gameObject, enemy, target, partyData);
			IsRush = true;
		}

		public override void Update()
		{
			base.Update();
		}

		protected override void HitEffect(Vector3 point)
		{
			base.HitEffect(point);
		}

		protected override void AttackObjEnqueue()
		{
			// Burst shots go back to their own queue, which is capped by rushAttackObjCount like
			// the rush queue.
			attackObjPoolManager.BurstBulletEnqueue(gameObject);
		}

		/// <summary>
		/// Same placement and aiming as RushReady, returning the burst shot.
		/// </summary>
		public FollowerBurstBullet BurstReady(Vector3 startPosition, int count)
		{
			attackObject.transform.position = startPosition;
			transform.rotation = Quaternion.FromToRotation(Vector3.down, startPosition);
			
			return this;
		}


		public override void SetAttackDamageObject()
		{
			base.SetAttackDamageObject();
		}
	}
}
