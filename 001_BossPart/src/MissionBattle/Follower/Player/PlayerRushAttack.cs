/*
 * Rush-mode attack, reached from PlayerAttack while rush is active. Damage picks up the 1.2 rush
 * multiplier in CulcDamage, one rush bullet is fired per shot point of the chosen node, and the
 * target is released when the damage would kill it. There is no attackPoint check and no cooldown
 * reset.
 */
using MissionBattle.Follower.Shot;
using MissionBattle.UI;
using System.Collections.Generic;
using UnityEngine;

namespace MissionBattle.Follower.Player
{
	public class PlayerRushAttack
	{
		public PlayerRushAttack( BattlePartyData bpd, MissionBattleCharaIconHandler handler, int iconNo )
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
				// Damage is stored on bpd first, so the bullet names and the kill check below use
				// this value.
				bpd.EnemyDamage = CulcDamage.CalcEnemyDamage(bpd, enemyManager);
				RushAttack(bpd, iconNo);

				// A predicted kill flags the target IsEscape and IsRelease and removes it from the
				// manager before impact.
				if (targetControl.NowHP - bpd.EnemyDamage <= 0)
				{
					FollowerEnemyManager this_enemyManager = BaseSingleton<FollowerEnemyManager>.Instance; 
					this_enemyManager.ReleaseTarget(targetControl.gameObject);
					targetControl.IsEscape = true;
					targetControl.IsRelease = true;
				}
			}
			
		}

		private void RushAttack(BattlePartyData bpd, int iconNo)
		{
            int fromNode = iconNo;
			FollowerEnemyAttackManager attackManager = BaseSingleton<FollowerEnemyAttackManager>.Instance;
			AssemblyCSharp.FollowerAttackObjectPoolManager pool = attackManager.GetAttackObjPool();
			FollowerBattleShipInfo shipInfo = BaseSingleton<FollowerPlayerManager>.Instance.shipCtrl.shipInfo;
			GameObject shipObject = shipInfo.obj_ship;

			pool.CreatePlayerGroupID();

			// ここ、今やってない形だったら 決めうちで撃てる場所を撃つようにしよう
			List<Vector3> vect3 = new List<Vector3>();
            // The icon index is used without a range check; otherwise node 1, then the first
            // non-empty node.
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
				vect3.Add(shipInfo.ShotPoint[fromNode][i].transform.localPosition);
			}

			// cnt is the bullet's order in the volley and is passed to RushReady with its
			// position.
			int cnt = 0;
			foreach (Vector3 v in vect3)
			{
				FollowerRushBullet pBullet = attackManager.InitRushBullet(shipObject);
				pBullet.mPartyData = bpd;
				pBullet.gameObject.name = "" + bpd.EnemyDamage;
				pBullet.RushReady(v, cnt).Shot();
				SoundManager.PlaySound("se_1031", true);
				pool.AddPlayerAtk(pBullet);
				++cnt;
			}

			pool.RegisterPlayerGroupID();
		}
	}
}
