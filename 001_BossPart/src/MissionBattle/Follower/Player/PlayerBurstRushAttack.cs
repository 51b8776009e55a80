/*
 * Burst-mode attack, reached from PlayerAttack while burst is active. It computes damage, which
 * picks up the 2.2 burst multiplier in CulcDamage, fires one burst bullet per shot point, and
 * releases the target when the damage would kill it. Unlike the normal attack, there is no
 * attackPoint check and no cooldown reset.
 */
using MissionBattle.Follower.Shot;
using MissionBattle.UI;
using System.Collections.Generic;
using UnityEngine;

namespace MissionBattle.Follower.Player
{
	public class PlayerBurstRushAttack
	{
		public PlayerBurstRushAttack(BattlePartyData bpd, MissionBattleCharaIconHandler handler, int iconNo)
		{
			bool isFollwer = BaseSingleton<MissionBattleManager>.Instance.IsFollwer;

			if (!isFollwer)
			{
				return;
			}

			FollowerEnemyManager enemyManager = BaseSingleton<FollowerEnemyManager>.Instance;
            FollowerEnemyShipControl targetControl = enemyManager.TargetShipControl;

			if (targetControl != null)
			{
				// The damage is stored on the party data before any bullet is built, so every
				// bullet of the volley carries the same value.
				bpd.EnemyDamage = CulcDamage.CalcEnemyDamage(bpd, enemyManager);
				BurstRushAttack(bpd, iconNo);

				// The target is released as soon as the predicted HP reaches 0, before the bullets
				// hit.
				if (targetControl.NowHP - bpd.EnemyDamage <= 0)
				{
					FollowerEnemyManager this_enemyManager = BaseSingleton<FollowerEnemyManager>.Instance; 
					this_enemyManager.ReleaseTarget(targetControl.gameObject);
					targetControl.IsEscape = true;
					targetControl.IsRelease = true;
				}
			}
			
		}

		private void BurstRushAttack(BattlePartyData bpd, int iconNo)
		{
            int fromNode = iconNo;
			FollowerEnemyAttackManager attackManager = BaseSingleton<FollowerEnemyAttackManager>.Instance;
			AssemblyCSharp.FollowerAttackObjectPoolManager pool = attackManager.GetAttackObjPool();
			FollowerBattleShipInfo shipInfo = BaseSingleton<FollowerPlayerManager>.Instance.shipCtrl.shipInfo;
			GameObject shipObject = shipInfo.obj_ship;

			pool.CreatePlayerGroupID();

			// ここ、今やってない形だったら 決めうちで撃てる場所を撃つようにしよう
			List<Vector3> shotPositions = new List<Vector3>();
            // The icon index is used without a range check here. Fallback order: the icon's node,
            // then node 1, then the first non-empty node.
            if (shipInfo.ShotPoint[fromNode].Length > 0)
            {
                // ok
            }
            else if (shipInfo.ShotPoint[1].Length > 0)
            {
                fromNode = 1;
            }
            else
            {
                for (int i = 0; i < shipInfo.ShotPoint.Length; ++i)
                {
                    if (shipInfo.ShotPoint[i].Length == 0)
                    {
                        continue;
                    }
                    fromNode = i;
                    break;
                }
            }

            for (int i = 0; i < shipInfo.ShotPoint[fromNode].Length; ++i)
			{
				shotPositions.Add(shipInfo.ShotPoint[fromNode][i].transform.localPosition);
			}

			// cnt counts the bullets in firing order and is passed to BurstReady with each
			// position.
			int cnt = 0;
			foreach (Vector3 shotPos in shotPositions)
			{
				// Each bullet comes from the attack manager, bound to the player ship object, and
				// is added to the pool inside the group-ID bracket.
				FollowerBurstBullet pBullet = attackManager.InitBurstBullet(shipObject);
				pBullet.mPartyData = bpd;
				pBullet.gameObject.name = "" + bpd.EnemyDamage;
				pBullet.BurstReady(shotPos, cnt).Shot();
				SoundManager.PlaySound("se_1031", true);
				pool.AddPlayerAtk(pBullet);
				++cnt;
			}

			pool.RegisterPlayerGroupID();
		}
	}
}
