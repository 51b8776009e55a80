/*
 * Enemy-side shot that keeps all FollowerEnemyAttackObj behaviour; Init passes its own GameObject
 * as the base's first argument, and every override just calls the base.
 */
using UnityEngine;

using BossPart;
using MissionBattle.Follower;

namespace MissionBattle.Follower
{
	public class FollowerEnemyBullet : FollowerEnemyAttackManager.FollowerEnemyAttackObj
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

		public override void SetAttackDamageObject()
		{
			base.SetAttackDamageObject();
		}
	}
}
