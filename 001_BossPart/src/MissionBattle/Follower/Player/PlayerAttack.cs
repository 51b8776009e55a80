/*
 * All of the work runs in the constructor, once per icon activation. In rush or burst mode it
 * hands off to the matching attack class; otherwise it fires the normal attack at the enemy
 * manager's target. Damage is computed once, stored in bpd.EnemyDamage and copied into each
 * bullet's name. When that damage would kill the target, the target is released as the shot goes
 * out, before any bullet lands.
 */
using MissionBattle.Follower.Shot;
using MissionBattle.UI;
using System.Collections.Generic;
using UnityEngine;

namespace MissionBattle.Follower.Player
{
	public class PlayerAttack
	{
		public PlayerAttack( BattlePartyData bpd, MissionBattleCharaIconHandler handler, int iconNo )
		{
			// Nothing happens outside follower mode or while the player ship is dead.
			bool isFollwer = BaseSingleton<MissionBattleManager>.Instance.IsFollwer;

			if (!isFollwer)
			{
				return;
			}

		    if (BaseSingleton<FollowerPlayerManager>.Instance.shipCtrl.IsDead())
		    {
		        return;
		    }

			
			// Rush is checked before burst, so rush wins if both flags are set.
			if (BaseSingleton<FollowerRushModeManager>.Instance.IsRush)
			{
				new PlayerRushAttack( bpd, handler, iconNo ); 
			}
			else if (BaseSingleton<FollowerRushModeManager>.Instance.IsBurst)
			{
				new PlayerBurstRushAttack(bpd, handler, iconNo);
			}
			else
			{
				FollowerEnemyManager enemyManager = BaseSingleton<FollowerEnemyManager>.Instance;
				FollowerEnemyShipControl targetControl = enemyManager.TargetShipControl;
				if (targetControl != null)
				{
					// The attack fires only while the target's z is beyond attackPoint; otherwise
					// no shot is made and the cooldown is not reset.
					if (targetControl.transform.position.z > BaseSingleton<FollowerEnemyMoveManager>.Instance.attackPoint)
					{
						bpd.EnemyDamage = CulcDamage.CalcEnemyDamage(bpd, enemyManager);
						AttackAction(bpd, iconNo);
						
						// The kill is predicted from current HP minus the new damage. The target
						// is released from the manager and flagged IsEscape and IsRelease right
						// away.
						if (targetControl.NowHP - bpd.EnemyDamage <= 0)
						{
							FollowerEnemyManager this_enemyManager = BaseSingleton<FollowerEnemyManager>.Instance; 
							this_enemyManager.ReleaseTarget(targetControl.gameObject);
							targetControl.IsEscape = true;
							targetControl.IsRelease = true;
						}

						// The gauge resets only on the branch that actually fired.
						handler.ResetCooldownGauge();
					}
				}
			}

		}

		private void AttackAction(BattlePartyData bpd, int iconNo)
		{
            int fromNode = iconNo;
			FollowerEnemyAttackManager attackManager = BaseSingleton<FollowerEnemyAttackManager>.Instance;
			AssemblyCSharp.FollowerAttackObjectPoolManager pool = attackManager.GetAttackObjPool();
			FollowerBattleShipInfo shipInfo = BaseSingleton<FollowerPlayerManager>.Instance.shipCtrl.shipInfo;
			GameObject shipObject = shipInfo.obj_ship;

			// CreatePlayerGroupID and RegisterPlayerGroupID bracket the AddPlayerAtk calls, so
			// every bullet of this volley is added between them.
			pool.CreatePlayerGroupID();

			// ここ、今やってない形だったら 決めうちで撃てる場所を撃つようにしよう
            List<Vector3> vect3 = new List<Vector3>();

            // The shot node is the icon's index if it is in range and has points; otherwise node 1
            // if it has any, otherwise the first non-empty node. If every node is empty, fromNode
            // keeps the icon index.
            if (fromNode >= 0 && fromNode < shipInfo.ShotPoint.Length && shipInfo.ShotPoint[fromNode].Length > 0)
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
				// The shot points' local positions are passed to Ready as the starting offsets.
				vect3.Add(shipInfo.ShotPoint[fromNode][i].transform.localPosition);
			}


			foreach (Vector3 v in vect3)
			{
				FollowerEnemyAttackManager.FollowerPlayerAttackObj pBullet = null;
				Element.ELEMENT element = Element.GetElement(bpd.Element);
				// The bullet prefab follows the party's element: red, green or blue.
				switch (element)
				{
					case Element.ELEMENT.RED:
						{
							pBullet = attackManager.InitRedBullet(shipObject);
							break;
						}
					case Element.ELEMENT.GREEN:
						{
							pBullet = attackManager.InitGreenBullet(shipObject);
							break;
						}
					case Element.ELEMENT.BLUE:
						{
							pBullet = attackManager.InitBlueBullet(shipObject);
							break;
						}
				}
				pBullet.mPartyData = bpd;
				pBullet.gameObject.name = "" + bpd.EnemyDamage;
				// Ready places the bullet at the offset and returns it, and Shot then launches it.
				pBullet.Ready(v).Shot();
				SoundManager.PlaySound("se_1031", true);
				pool.AddPlayerAtk(pBullet);
			}

			pool.RegisterPlayerGroupID();
		}
	}
}
