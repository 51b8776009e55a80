/*
 * Keeps the enemy ships of a boss battle. Start builds inactive holders for each ship prefab.
 * CreateBossShip and GenerateEnemyShips spawn BossEnemyShip components with an AI chosen from the
 * battle phase. UpdateManager is the per-frame entry: it pauses or resumes enemy shots, prunes and
 * revives ships, and hands the attack phase to the skill and battle step managers. EnemyShipList
 * is the shared live roster, rebuilt each frame by UpdateEnemyShipList, while dead lesser enemies
 * wait in deadEnemyList until their revive timer runs out. Start must run before the update path,
 * since it fetches the other managers and creates deadEnemyList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

namespace BossPart
{
	public class BossEnemyShipManager2 : BaseSingleton<BossEnemyShipManager2>
	{
		public enum STEP : int
		{
			WAIT = 0,
			ATTACK_PHASE,
		};

		/// <summary>
		/// Pairs a dead lesser enemy's info with its index in the phase's enemy_ship_info;
		/// EnemyRevive later turns that index into arrival slot posIndex - 1.
		/// </summary>
		public class DeadEnemyData
		{
			public DeadEnemyData(EnemyShipInfo esi, int posIndex)
			{
				this.esi	  = esi;
				this.posIndex = posIndex;
			}

			public EnemyShipInfo esi	  { get; private set; }
			public int			 posIndex { get; private set; }
		}

		/// <summary>
		/// Set true in Start; while false, UpdateManager only freezes or resumes shots and skips
		/// the roster update and the step.
		/// </summary>
		public bool isUpdatePermit = false;

		public List<BossShotTargetBullet> shot_bulletList = new List<BossShotTargetBullet> (); //敵を発射した弾
		public List<BossShotTargetNormalMissile> shot_missileList = new List<BossShotTargetNormalMissile> ();   //敵を発射したミサイル
		/// <summary>
		/// ATTACK_PHASE lasts a single UpdateManager call, because UpdateEnemyAttackPhase sets it
		/// back to WAIT.
		/// </summary>
		public STEP step = STEP.WAIT;

		public GameObject prf_hp_gauge = null;
		public GameObject	prf_hp_gauge_boss = null;

		/// <summary>
		/// Id given to the next created ship; it is incremented even when CreateEnemyShip returns
		/// null.
		/// </summary>
		private int shipId = 0;
		/// <summary>
		/// Number of phase slots spawned so far; GenerateEnemyShips uses it to index
		/// arrivalScreenPos and enemy_ship_info, and EnemyRevive caps it at the phase length.
		/// </summary>
		public int		 createShipNum = 0;
		/// <summary>
		/// Seconds accumulated since the last spawn in GenerateEnemyShips.
		/// </summary>
		public float	  createTimer = 0;
		/// <summary>
		/// Screen-space arrival slots, one per enemy_ship_info entry of the phase they were
		/// computed for; null until CreateBossShip or the first spawn of GenerateEnemyShips.
		/// </summary>
		private Vector3[] arrivalScreenPos = null;

		//
		//撃破した尖兵キャラと、再出撃カウンタ用
		private List<DeadEnemyData> deadEnemyList;
		/// <summary>
		/// Ships whose death was already counted, so dead_cnt and revive queuing happen once per
		/// ship even though a dead ship can stay in the roster for many frames.
		/// </summary>
		private HashSet<BossEnemyShip> countedDeadShips = new HashSet<BossEnemyShip>();

		
		private BossShipControl		pShipCtl = null;		// シップコントロールオブジェクト

		private int	enemyDeadCount = 0;
		private bool defeatBossEnemy = false;

		private MissionBattleWork		m_pBattleWork;
		private BossQuestCameraManager	m_pQuestCameraMng;
		private BossBattlePhaseManager	m_pBattlePhaseMng;
		private BossQuestBattleManager	m_pBattleMng;
		private BossBattleStepManager	m_pBattleStepMng;
		private BossSkillStepManager	m_pSkillStepMng;

		public int EnemyDeadCount
		{
			get { return enemyDeadCount; }
			set { enemyDeadCount = value; }
		}

		public bool DefeatBossEnemy
		{
			get { return defeatBossEnemy; }
		}

		/// <summary>
		/// Example: a boss phase with lesser enemies and battle_end_condition 1 ends only when
		/// every ship is dead; a boss phase with any other condition ends once the boss is
		/// defeated; a non-boss phase ends when all ships are dead.
		/// </summary>
		public bool IsBattleFinish
		{
			get
			{
				BattlePhase phase = BaseSingleton<BossBattlePhaseManager>.Instance.CurrentBatlePhase;
				if (!phase.is_boss || (phase.has_lesser_enemies && phase.battle_end_condition == 1))
				{
					return IsAllDead;
				}

				return DefeatBossEnemy;	// ボス出ない場合の考慮
			}
		}


		protected List<GameObject>	enemyShipBaseList	= null;
		/// <summary>
		/// Holds the holders made in Start, one for each non-null boss_enemy_ship_list entry.
		/// </summary>
		public List<GameObject> EnemyShipBaseList
		{
			get
			{
				if (enemyShipBaseList == null)
				{
					enemyShipBaseList = new List<GameObject>();
				}
				return enemyShipBaseList;
			}
		}


		/// エネミーシップ情報
		private List<BossEnemyShip>  enemyShipList = null;
		public List<BossEnemyShip> EnemyShipList
		{
			get
			{
				if (enemyShipList == null)
				{
					enemyShipList = new List<BossEnemyShip>();
				}

				return enemyShipList;
			}
		}

		/// エネミーシップコントロール情報
		private List<BossEnemyShipControl>  enemyShipControlList = null;
		/// <summary>
		/// Rebuilt from EnemyShipList on every get, and the same list instance is returned each
		/// time, so a reference kept by a caller changes on the next access.
		/// </summary>
		public List<BossEnemyShipControl> EnemyShipControlList
		{
			get
			{
				if (enemyShipControlList == null)
				{
					enemyShipControlList = new List<BossEnemyShipControl>();
				}
				enemyShipControlList.Clear();

				foreach (BossEnemyShip es in EnemyShipList)
				{
					enemyShipControlList.Add(es.EnemyShipControl);
				}

				return enemyShipControlList;
			}
		}



		/// <summary>
		/// 生存している敵がいるかどうか調べます。
		/// </summary>
		public bool IsExistAlivalEnemy
		{
			get
			{
				foreach (BossEnemyShip es in EnemyShipList)
				{
					if (!es.EnemyShipControl.IsDead())
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// すべての敵が倒されているかどうかを返します。
		/// </summary>
		public bool IsAllDead
		{
			get
			{
				// An empty roster counts as all dead.
				return !IsExistAlivalEnemy;
			}
		}

		/// <summary>
		/// 生存している敵の数を取得します
		/// </summary>
		public int AlivalEnemyCount
		{
			get
			{
				int count = 0;
				foreach (BossEnemyShip es in EnemyShipList)
				{
					if (!es.EnemyShipControl.IsDead())
					{
						count++;
					}
				}
				return count;
			}
		}

		/// <summary>
		/// Position of the last dead ship seen by UpdateEnemyShipList; it is overwritten in every
		/// frame that processes a dead ship.
		/// </summary>
		private Vector3 normalItemDropPosition = new Vector3();

		/// <summary>ノーマルアイテムの落下座標</summary>
		public Vector3 NormalItemDropPosition { get { return normalItemDropPosition; } }

		/// <summary>
		/// Fetches the other managers, then loads each ship prefab under its own inactive holder
		/// named Enemy000, Enemy001 and so on, parked at y 1000 with gravity off. Null entries are
		/// skipped but still use up their index in the name.
		/// </summary>
		void Start()
		{
			isUpdatePermit = true;

			m_pBattleWork		= BaseSingleton<MissionBattleWork>.Instance;

			m_pQuestCameraMng	= BossQuestCameraManager.Instance;
			m_pBattlePhaseMng	= BaseSingleton<BossBattlePhaseManager>.Instance;
			m_pBattleMng		= BossQuestBattleManager.Instance;
			m_pSkillStepMng		= BaseSingleton<BossSkillStepManager>.Instance;
			m_pBattleStepMng	= BaseSingleton<BossBattleStepManager>.Instance;

			//ゲージはアタッチしないと敵が再生成した時にスペシャル発動にてHPが表示されない問題が起こる。
			if (prf_hp_gauge == null)
			{
				prf_hp_gauge = ResourceLoader.Load<GameObject>( "Prefabs/Quest/HealthBarObj", false, false );
			}

			if (prf_hp_gauge_boss == null)
			{
				prf_hp_gauge_boss = ResourceLoader.Load<GameObject>( "Prefabs/Quest/Boss_HpGauge2", false, false );
			}

			Vector3 pos = new Vector3(0, 1000, 0);

			List<BossBattleShipInfo> pShipList = m_pBattleWork.boss_enemy_ship_list;

			int cnt = pShipList.Count;

			DebugUtils.Log("boss_enemy_ship_list.Count = " + cnt);

			for (int i=0; i<cnt; i++)
			{
				if (pShipList[i] == null)
				{
					DebugUtils.Log("pShipList [" + i + "] = null !");
					continue;
				}
				DebugUtils.Log("pShipList [i] = " + pShipList[i]);

				BossBattleShipInfo pInfo = pShipList[i];

				GameObject	pObj = new GameObject("Enemy" + i.ToString("d3"));
				EnemyShipBaseList.Add(pObj);

				pInfo.LoadPrefab(AttackObject.ENEMY_SHIP_LAYER);

				if (pInfo.obj_ship != null)
				{
					pInfo.obj_ship.transform.position = pos;
					pInfo.obj_ship.transform.rotation = Quaternion.identity;
					pInfo.obj_ship.transform.parent	  = pObj.transform;

					Rigidbody rb = pInfo.obj_ship.GetComponent<Rigidbody>();
					// The loaded ship must carry a Rigidbody, or this line throws.
					rb.useGravity = false;
				}
				else
				{
					DebugUtils.LogError("boss ship not found.");
				}

				pObj.SetActive(false);
			}

			Resources.UnloadUnusedAssets();

			// deadEnemyList exists only from here on, and the update and revive methods rely on
			// it.
			deadEnemyList = new List<DeadEnemyData>();

		}



		/// <summary>
		/// boss特別処理
		/// </summary>
		public void	UpdateManager()
		{
			// Paused path. Each live bullet or missile is resumed when the player is invincible
			// and the boss is dead, stopped while the player is alive, and resumed otherwise.
			// Entries whose Unity object was destroyed compare false and are removed.
			if (!isUpdatePermit)
			{
				if (pShipCtl == null)
				{
					pShipCtl = m_pBattleMng.player_ship.GetComponent<BossShipControl>();
				}

				BossEnemyShipControl	esc = GetBossEnemy();

				for (int i=0; i<shot_bulletList.Count; i++)
				{
					if (shot_bulletList[i])
					{
						if (pShipCtl.IsInvincible && esc != null && esc.IsDead())
						{
							shot_bulletList[i].ReStartShotObject();
							continue;
						}

						if (pShipCtl != null && !pShipCtl.IsDead())
						{
							var bullet = shot_bulletList[i];
							bullet.StopShotObject();
						}
						else
						{
							shot_bulletList[i].ReStartShotObject();
						}
					}
					else
					{
						shot_bulletList.Remove (shot_bulletList[i]);
					}
				}

				for (int i=0; i<shot_missileList.Count; i++)
				{
					if (shot_missileList[i])
					{
						if (pShipCtl.IsInvincible && esc != null && esc.IsDead())
						{
							shot_missileList[i].ReStartShotObject();
							continue;
						}

						if (pShipCtl != null && !pShipCtl.IsDead())
						{
							var bullet = shot_missileList[i];
							bullet.StopShotObject();
						}
						else
						{
							shot_missileList[i].ReStartShotObject();
						}
					}
					else
					{
						shot_missileList.Remove (shot_missileList[i]);
					}
				}
				return;
			}

			// Running path: every surviving shot resumes before the roster is updated and the
			// current step runs.
			for (int i=0; i<shot_bulletList.Count; i++)
			{
				if (shot_bulletList[i])
				{
					shot_bulletList[i].ReStartShotObject ();
				}
				else
				{
					shot_bulletList.Remove (shot_bulletList[i]);
				}
			}

			for (int i=0; i<shot_missileList.Count; i++)
			{
				if (shot_missileList[i])
				{
					shot_missileList[i].ReStartShotObject ();
				}
				else
				{
					shot_missileList.Remove (shot_missileList[i]);
				}
			}


			UpdateEnemyShipList ();

			switch (step)
			{
			case STEP.ATTACK_PHASE: UpdateEnemyAttackPhase ();	break;
			default:				break;
			}
		}


		/// <summary>
		/// Returns the first non-null control flagged IsBoss, or null if none is in the roster;
		/// rebuilding EnemyShipControlList is a side effect.
		/// </summary>
		public BossEnemyShipControl GetBossEnemy()
		{
			return EnemyShipControlList.Where(esc => esc != null && esc.IsBoss).FirstOrDefault();
		}



		/// <summary>
		/// このバトルに登場する敵を全て作成しているか調べます。
		/// </summary>
		/// <returns>true:すべての敵を作成済み、false:未作成あり</returns>
		public bool IsCreateAllEnemy(BattlePhase bp)
		{
			// True once either the roster or the spawn counter reaches the phase length. Example:
			// 3 entries with createShipNum 3 count as done even if a ship has since left the
			// roster.
			if (bp.enemy_ship_info.Length <= EnemyShipList.Count)
			{
				return true;
			}

			if (bp.enemy_ship_info.Length <= createShipNum)
			{
				return true;
			}
			return false;
		}

		public BossEnemyShip SearchEnemeyShip(int ship_id)
		{
			// First ship with that id, or null.
			return EnemyShipList.Where(es => es.ship_id == ship_id).FirstOrDefault();
		}

		/// <summary>
		/// HPゲージバーの表示状態を変更する
		/// </summary>
		/// <param name="flag">表示状態</param>
		public void SwitchHpGaugeBarActivity(bool flag)
		{
			// Nothing to switch when the roster is empty.
			if (EnemyShipList.Count < 1)
			{
				return;
			}

			EnemyShipControlList.ForEach(esc =>
			{
				if (flag)
				{
					esc.HpGaugeEnable();
				}
				else
				{
					esc.HpGaugeDisable();
				}
			});
		}

		public void InitEnemyAttackPhase()
		{
			// Makes physics skip collisions between the player ship layer and the enemy attack
			// object layer.
			Physics.IgnoreLayerCollision(AttackObject.PLAYER_SHIP_LAYER, AttackObject.ENEMY_ATTACK_OBJECT_LAYER, true);
		}



		/// <summary>
		/// 尖兵が一体でも戦闘不能（撃破）されていたら、
		/// それをカウントして、撃破されたあとに再生成する。
		/// </summary>
		protected void	UpdateEnemyShipList()
		{
			// When enemy_revive_condition is 2, every queued enemy must have waited its
			// revive_time before any of them revives, so they come back together. This check reads
			// dead_time before this frame's increment in DeadEnemyTimerCnt.
			bool charValidate = true;

			//出現していたキャラがやられていたら
			if(IsDeadEnemyCheck())
			{
				if(m_pBattlePhaseMng.CurrentBatlePhase.enemy_revive_condition == 2)
				{
					for (int i = 0; i < deadEnemyList.Count; i++ )
					{
						var charData = deadEnemyList[i];
						if (charData.esi.dead_time < charData.esi.revive_time)
						{
							charValidate = false;
							break;
						}
					}
				}

				List<DeadEnemyData>	deletCharList = new List<DeadEnemyData>();

				// Each queued enemy's timer advances here; revived entries are collected and
				// removed after the loop, so the list is not changed while it is indexed.
				for (int i = 0; i < deadEnemyList.Count; i++)
				{
					var charData = deadEnemyList[i];
					//再出撃カウント
					if(DeadEnemyTimerCnt(charData.esi, i, charData.posIndex))
					{
						//再出撃条件が満たされたか
						if(charValidate)
						{
							EnemyRevive(charData.esi, charData.posIndex);
							deletCharList.Add(charData);
						}
					}

				}

				for (int i = 0; i < deletCharList.Count; i++)
				{
					deadEnemyList.Remove(deletCharList[i]);

					if(0 == deadEnemyList.Count)
					{
						deadEnemyList.Clear();
					}
				}
				deletCharList.Clear();
				deletCharList = null;
			}

			// The roster is rebuilt into a new list. Living ships stay if their base object still
			// exists; dead ones stay only while their AI is unfinished or while they are kept for
			// the end-of-battle explosion.
			List<BossEnemyShip> newEnemyShipList = new List<BossEnemyShip>();

			foreach (BossEnemyShip es in EnemyShipList)
			{
				EnemyShipInfo esi = es.EnemyShipControl.enemy_ship_info;
				GameObject es_ship = es.ship;

				// 生きている チェック
				if (!es.EnemyShipControl.IsDead())
				{
					if (es.ship_base != null)
					{
						newEnemyShipList.Add(es);
					}

					// Reset so that a ship alive again starts its next death timer from zero.
					esi.is_dead = false;
					esi.dead_time = 0;
					continue;
				}

				esi.is_dead = true;
				normalItemDropPosition = es_ship.transform.position;
				if (es.EnemyShipControl.IsBoss)
				{
					// Boss defeat is latched once and drops every pending revive, and the
					// !defeatBossEnemy test in the lesser branch stops new revives from being
					// queued.
					if (!DefeatBossEnemy)
					{
						defeatBossEnemy = true;
						deadEnemyList.Clear();
					}

					BossEnemyShipAiBase pEAB = es_ship.GetComponent<BossEnemyShipAiBase>();

					// At battle end the boss is detached and given stage_velocity once its AI
					// finishes, and it stays in the roster. Otherwise a finished boss leaves the
					// roster: its component is destroyed now and its base after 3 seconds.
					if (IsBattleFinish)
					{
						//	親(BossEnemyShipManager2:バトル行動を管理しているマネージャ／中身はエネミーが動く行動しか書かれてない)から切り離す。
						if (es_ship.transform.parent != null && pEAB.IsFinish())
						{
							es_ship.transform.parent = null;

							Rigidbody rigid = es_ship.GetComponent<Rigidbody>();

							rigid.velocity = m_pBattleMng.stage_velocity;
							es.EnemyShipControl.IsExplosion = true;
						}

						newEnemyShipList.Add(es);
					}
					else if (pEAB.IsFinish())
					{
						es.EnemyShipControl.IsExplosion = true;
						es.EnemyShipControl.ExplosiveSmokeLost(2f);

						UnityEngine.Object.Destroy(es.ship_base, 3f);
						UnityEngine.Object.Destroy(es);
					}
					else
					{
						newEnemyShipList.Add(es);
					}
				}
				else
				{
					// HashSet.Add returns true only the first time this ship is seen dead.
					// Example: revive_cnt 2 with revived_count 1 still queues a revive;
					// revived_count 2 does not.
					bool firstDeath = countedDeadShips.Add(es);
					if (firstDeath && !defeatBossEnemy && esi.revive_cnt > esi.revived_count)
					{
						DeadEnemyData data = new DeadEnemyData(esi, es.posIndex);
						deadEnemyList.Add(data);
					}

					if (firstDeath)
					{
						++esi.dead_cnt;
					}

					BossEnemyShipAiBase pEAB = es_ship.GetComponent<BossEnemyShipAiBase>();

					// 移動完了している チェック
					if (pEAB.IsFinish())
					{
						// In a finished boss phase with the boss still first in the roster, a dead
						// lesser enemy is detached and kept like the boss. Otherwise it explodes
						// and leaves the roster, and SetDeleteTime removes its base after 3
						// seconds.
						if( IsBattleFinish && m_pBattlePhaseMng.IsBossPhase && EnemyShipList[0].EnemyShipControl.IsBoss)
						{
							if( es_ship.transform.parent != null ) {
								es.EnemyShipControl.IsExplosion = true;
								es.EnemyShipControl.ExplosiveSmokeLost(2f);

								es_ship.transform.parent = null;

								Rigidbody rigid = es_ship.GetComponent<Rigidbody>();
								rigid.velocity = m_pBattleMng.stage_velocity;
							}
							
							newEnemyShipList.Add(es);
						}
						else 
						{
							es.EnemyShipControl.IsExplosion = true;
							es.EnemyShipControl.ExplosiveSmokeLost(2f);
						
							es.ship_base.GetComponent<BossBattleShipInfo>().SetDeleteTime(3f);

							Destroy(es);
						}
					}
					else
					{
						if (es.ship_base != null)
						{
							newEnemyShipList.Add(es);
						}
					}
				}
			}

			// The getter ensures enemyShipList is non-null before AddRange uses the field
			// directly.
			EnemyShipList.Clear();
			enemyShipList.AddRange(newEnemyShipList);
		}


		/// <summary>
		/// BOSS 生成
		/// </summary>
		public void	CreateBossShip(int ship_index, EnemyShipInfo enemy_ship_info)
		{
			// Clears the defeat latch so the new boss can be defeated again; in a raid event the
			// mission's boss_hp is set from the boss's current HP.
			defeatBossEnemy = false;
			MissionInfo pMission = BaseSingleton<MissionBattleWork>.Instance.Model.mission_info;
			if (pMission.is_raid_event)
			{
				pMission.boss_hp = enemy_ship_info.now_hp;
			}

			// Arrival slots are computed here, before any lesser enemy of this phase is spawned or
			// revived.
			arrivalScreenPos = CalcArrivalScreenPos(m_pBattlePhaseMng.CurrentBatlePhase);

			BossEnemyShip es;

			// The boss starts at the camera position offset by (0, -20, -40) in world space, and
			// that same point is stored as its arrival point.
			Vector3 initPos = new Vector3(0, -20, -40);
			initPos += m_pQuestCameraMng.main_camera.transform.position;

			es = CreateEnemyShip(ship_index,
								initPos,
								BattlePhase.AI_TYPE.BOSS,
								true,
								enemy_ship_info,
								Vector3.zero);
			// Only a ship whose model loaded joins the roster.
			if (es != null)
			{
				es.EnemyShipControl.Arrival_point = initPos;
				EnemyShipList.Add(es);
			}
		}


		/// <summary>
		/// そのバトルフェイズで発生するTBLを用いて、１キャラでも撃破されたか
		/// が取れるか
		///
		/// バトルの終了条件外でのチェックとなるので適当にやってる
		/// </summary>
		private bool IsDeadEnemyCheck()
		{
			// Only a running boss phase with lesser enemies and at least two entries can qualify.
			if (IsBattleFinish || EnemyShipList.Count < 1)
				return false;

			BattlePhase	battlePhase = m_pBattlePhaseMng.CurrentBatlePhase;

			if (battlePhase.enemy_ship_info.Length < 2 || !battlePhase.is_boss ||
				!battlePhase.has_lesser_enemies)
			{
				return false;
			}

			// Roster entry 0 is treated as the boss, and its HP must fall to enemy_enter_condition
			// percent of MaxHP. Example: MaxHP 1000 and condition 50 give false at NowHP 600
			// (60000 > 50000) and continue at 500.
			BossEnemyShipControl esc = EnemyShipList[0].EnemyShipControl;

			// 拡張バトルフェイズ移行条件か？
			if( esc.NowHP * 100 > esc.MaxHP * battlePhase.enemy_enter_condition)
				return false;


			// From here the result is false only when roster entries 1 and 2 both exist with HP
			// above zero; a missing or dead entry at either index yields true.
			if (EnemyShipList.Count > 1 && EnemyShipList[1].EnemyShipControl.NowHP > 0)
			{
				if (battlePhase.enemy_ship_info.Length >= 2)
				{
					if (EnemyShipList.Count > 2 && EnemyShipList[2].EnemyShipControl.NowHP > 0)
					{
						//尖兵が倒されていない
						return false;
					}
				}
				else
				{
					//ボスは倒されたが尖兵が倒れていない
					return false;
				}
			}

			//ボス含めそのバトルフェイズで発生する敵が全員エネミー化している
			//ボスと尖兵で１体も倒れていないものは居ない
			return true;
		}



		/// <summary>
		/// 敵が尖兵含めて全員生成されている場合のみ増加しようと思ったけど
		/// やめた
		/// </summary>
		public void IncrementExtraEnemyCommingCount()
		{
			//ここで判定を要求されるのは一度だけでいい。
			if (!IsDeadEnemyCheck() || deadEnemyList.Count > 0)
			{
				return;
			}

			// Queues every phase entry after index 0 with its own index as posIndex; this is done
			// only while the queue is empty, so each slot then goes through the revive timer.
			BattlePhase battlePhase = m_pBattlePhaseMng.CurrentBatlePhase;

			for (int i = 1; i < battlePhase.enemy_ship_info.Length; i++)
			{
				EnemyShipInfo esi = battlePhase.enemy_ship_info[i];
				DeadEnemyData deadData = new DeadEnemyData(esi, i);
				deadEnemyList.Add(deadData);
			}
		}


		/// <summary>
		/// 死亡チェック
		/// 死んでたら戦場から尖兵が消える時間
		/// タイマー加算だけの処理になった
		/// </summary>
		/// <param name="esi">Enemy ship info.</param>
		private bool DeadEnemyTimerCnt(EnemyShipInfo	esi, int countIndex, int posIndex)
		{
			//ボスまたは死亡していないエネミーの場合、処理を中断
			//最後＾出撃上限数終了してるなら再出撃しない
			if (esi.is_boss || !esi.is_dead || esi.revived_count >= esi.revive_cnt)
			{
				return false;
			}

			//死んでたら
			if (esi.is_dead)
			{
				// Adds frame time, so with revive_time 3 and a steady 60 fps the revive triggers
				// after about 180 calls. Bosses, living enemies and enemies whose revive budget is
				// spent returned false above and never count down.
				esi.dead_time += Time.deltaTime;

				//死亡していて、死亡の継続が制限時間を超えたなら
				if (esi.dead_time >= esi.revive_time)
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// 撃破した尖兵の再生成
		/// </summary>
		/// <param name="esi">対象エネミー情報</param>
		/// <param name="posIndex">バトルフェイズの対象エネミー番号</param>
		private void EnemyRevive(EnemyShipInfo esi, int posIndex)
		{
			// Resets the death state and uses up one revive before the ship is recreated.
			esi.dead_time = 0;
			esi.is_dead = false;
			esi.revived_count++;

			//出現予定画面座標を取る。
			//表示解像度の影響を受けるのでフレームごとに読み取ったほうがいい。
			var arrivalDeadPos = arrivalScreenPos[posIndex - 1];
			var screen = m_pQuestCameraMng.GetScreenSize();
			// The spawn point is the slot pushed one full screen size outward on each axis,
			// following the sign of each coordinate, at half depth. Example: slot (-300, 50, 40)
			// on a 1080x1920 screen becomes (-1380, 1970, 20) before conversion to world space.
			arrivalDeadPos.x += arrivalDeadPos.x >= 0
								? screen.x
								: -screen.x;

			arrivalDeadPos.y += arrivalDeadPos.y >= 0
								? screen.y
								: -screen.y;

			arrivalDeadPos.z *= 0.5f;

			var createPoint = m_pQuestCameraMng.ScreenToWorldPoint(arrivalDeadPos);

			BossEnemyShip	es;

			es = CreateEnemyShip(esi.ship_index,
								createPoint,
								m_pBattlePhaseMng.CurrentBatlePhase.ai_type,
								esi.is_boss,
								esi,
								arrivalScreenPos[posIndex - 1]);

			es.posIndex = posIndex;
			es.EnemyShipControl.Arrival_point = arrivalScreenPos[posIndex - 1];
			EnemyShipList.Add(es);

			// 再登場したので、カウンタ数を加算する。
			// ただし、ボスが来てしまったらカウントアップされない
			// 7/131追記
			// まだ来る予定なのに来ていない場合も加算
			// 総数を超えたらそれ以上カウントアップしないようにガードしています。
			if (createShipNum < m_pBattlePhaseMng.CurrentBatlePhase.enemy_ship_info.Length)
			{
				createShipNum++;
			}

			// After 3 seconds the gauge coroutine starts, and it then waits for the arrivals
			// itself.
			StartCoroutine(WaitThenCallback(3.0f, () => StartCoroutine (LesserEnemyHpGaugeActive())));
		}



		//
		//3秒経っても、敵が戦線から裏に隠れてしまったとき
		//webと勘違いしていた時間だけを延長してやりたい。
		//(Webの時はこの処理で遅延をごまかしていた)
		//マネージャクラスアタッチのエネミーからnullになるので、配列で躱す」
		//
		/// <summary>
		/// 尖兵のゲージを表示する
		/// </summary>
		private IEnumerator LesserEnemyHpGaugeActive()
		{
			// Uses real time, so the 5-second cap holds whatever Time.timeScale is.
			var start = Time.realtimeSinceStartup;

			// Takes the stay AI of every ship after roster entry 0 once; entries that are null or
			// lack that AI stay null and are ignored by the wait.
			var enemy = new BossEnemyShipAiStay[EnemyShipList.Count - 1];
			for (int i = 1; i < EnemyShipList.Count; i++)
			{
				if (EnemyShipList[i] != null)
				{
					enemy[i - 1] = EnemyShipList[ i].ship.GetComponent<BossEnemyShipAiStay>();
				}
			}

			//但し最大で５秒超えたら終わる
			while (	enemy.Count(ai => ai != null && ai.IsComingInStage()) != 0 &&
					(Time.realtimeSinceStartup - start < 5.0f))
			{
			    yield return new WaitForEndOfFrame();
			}

			// Gauges stay hidden if a phase change has started in the meantime.
			if (m_pBattleStepMng.step != BossBattleStepManager.STEP.PHASE_CHANGE)
			{
				SwitchHpGaugeBarActivity (true);
			}
		}

		/// <summary>
		/// バトルフェイズに出てくる敵を生成
		/// </summary>
		public void	GenerateEnemyShips(BattlePhase bp)
		{
			// Called repeatedly. Until all entries exist, one ship spawns each time createTimer
			// reaches create_interval; for example, an interval of 0.5 gives one spawn per half
			// second.
			if (IsCreateAllEnemy(bp))
				return;

			createTimer += Time.deltaTime;

			if (createTimer < bp.create_interval)
				return;

			Vector3 initPos = new Vector3 (0, 0, -50);

			BossEnemyShip es;
			if (createShipNum == 0)
			{
				// Slots are computed at the first spawn of a phase, and later spawns index the
				// same array by createShipNum.
				arrivalScreenPos = CalcArrivalScreenPos(bp);
			}

			Vector3 createPoint = arrivalScreenPos[createShipNum];
			Vector2 screen = m_pQuestCameraMng.GetScreenSize ();
			createPoint.x += createPoint.x >= 0 ? screen.x : -screen.x;
			createPoint.y += createPoint.y >= 0 ? screen.y : -screen.y;
			createPoint.z *= 0.5f;
			initPos = m_pQuestCameraMng.ScreenToWorldPoint (createPoint);

			es = CreateEnemyShip (bp.enemy_ship_info[createShipNum].ship_index,
								  initPos,
								  bp.ai_type,
								  bp.enemy_ship_info[createShipNum].is_boss,
								  bp.enemy_ship_info[createShipNum],
								  arrivalScreenPos[createShipNum]);

			es.EnemyShipControl.Arrival_point = arrivalScreenPos[createShipNum];
			EnemyShipList.Add (es);
			createShipNum++;
			createTimer = 0.0f;
		}

		protected void UpdateEnemyAttackPhase()
		{
			// Resetting step first makes this phase run for a single UpdateManager call.
			step	  = STEP.WAIT;

			AttackObject.IgnoreCollisionLayer();

			MissionInfo pMission = m_pBattleWork.Model.mission_info;
			if (pMission.is_raid_event && pShipCtl == null)
			{
				pShipCtl = m_pBattleMng.player_ship.GetComponent<BossShipControl>();
			}

			BaseSingleton<BossPlayerAttackStepManager>.Instance.InitPlayerAttackPhase();

			// Control passes to the skill step manager's enable check and the battle step
			// manager's skill attack step.
			m_pSkillStepMng.step  = BossSkillStepManager.STEP.CHECK_SKILL_ENABLE_PHASE;
			m_pBattleStepMng.step = BossBattleStepManager.STEP.PHASE_SKILL_ATTACK;
		}



		private BossEnemyShip CreateEnemyShip(int			 shipIndex,
												   Vector3		initPos,
												   BattlePhase.AI_TYPE aiType,
												   bool			 isBoss,
												   EnemyShipInfo enemyShipInfo,
												   Vector3		arrivalPoint2d)
		{
			// Each ship is a BossEnemyShip component added to this manager's own GameObject, so
			// Destroy(es) elsewhere removes only that component.
			BossEnemyShip es = gameObject.AddComponent<BossEnemyShip> ();

			es.Init (shipId, shipIndex, initPos, isBoss, enemyShipInfo);
			// The id is used up even when the model fails to load and null is returned below.
			shipId++;

			es.ship_base.transform.position = Vector3.zero;

			if (es.ship == null)
			{
				return null;
			}

			GameObject ship = es.ship;
			ship.transform.position = initPos;

			// An AI type not listed here adds no AI component.
			switch (aiType)
			{
			case BattlePhase.AI_TYPE.SLIP: ship.AddComponent<BossEnemyShipAiSlip> (); break;
			case BattlePhase.AI_TYPE.INFIGHT: ship.AddComponent<BossEnemyShipAiInfight> (); break;
			case BattlePhase.AI_TYPE.HIT_AND_AWAY: ship.AddComponent<BossEnemyShipAiHitAndAway> (); break;
			case BattlePhase.AI_TYPE.STAY:
				{
					BossEnemyShipAiStay stay = ship.AddComponent<BossEnemyShipAiStay> ();
					stay.Init (arrivalPoint2d, enemyShipInfo.enemy_attack_turn_info, enemyShipInfo.swipe_count, enemyShipInfo.alertInfo);
				}
				break;
			case BattlePhase.AI_TYPE.TUTORIAL:
				{
					BossEnemyShipAiTutorial stay2 = ship.AddComponent<BossEnemyShipAiTutorial> ();
					stay2.Init (arrivalPoint2d, enemyShipInfo.enemy_attack_turn_info, enemyShipInfo.swipe_count, enemyShipInfo.alertInfo);
				}
				break;
			case BattlePhase.AI_TYPE.BOSS:
				if (m_pBattlePhaseMng.CurrentBatlePhase.enemy_ship_info.Length == 1)
				{
					//１体戦ならば
					//二つのうちランダムでどうか。
					if (UnityEngine.Random.Range (0, 2) == 0)
					{
						BossEnemyShipAiBoss boss = ship.AddComponent<BossEnemyShipAiBoss> ();
						boss.Init (enemyShipInfo.enemy_attack_turn_info, enemyShipInfo.swipe_count, enemyShipInfo.alertInfo);
					}
					else
					{
						BossEnemyShipAiBossII boss2 = ship.AddComponent<BossEnemyShipAiBossII> ();
						boss2.Init (enemyShipInfo.enemy_attack_turn_info, enemyShipInfo.swipe_count, enemyShipInfo.alertInfo);
					}
				}
				else
				{
					BossEnemyShipAiBossIII boss3 = ship.AddComponent<BossEnemyShipAiBossIII> ();
					boss3.Init (enemyShipInfo.enemy_attack_turn_info, enemyShipInfo.swipe_count, enemyShipInfo.alertInfo);
				}
				break;
			default:
				break;
			}

			return es;
		}


		public void EscapeAllEnemy()
		{
			// Hides the gauges, sends every roster ship's AI off using the current arrival slots,
			// and destroys each ship component.
			SwitchHpGaugeBarActivity (false);

			foreach (BossEnemyShip es in EnemyShipList)
			{
				var ai = es.ship.GetComponent<BossEnemyShipAiBase>();
				if (ai != null)
				{
					ai.Escape (arrivalScreenPos);
				}

				UnityEngine.Object.Destroy (es);
			}

			BaseSingleton<BossTargetMarkManager>.Instance.DestroyTargetMark ();

			BossTouchManager.Instance.Unlink ();
		}

		private Vector3[] CalcArrivalScreenPos(BattlePhase bp)
		{
			Vector3[] arr = new Vector3[bp.enemy_ship_info.Length];

			// All slots share one random depth between the near and far limits from CalcBaseZ,
			// which are sized from the first entry's ship bounds.
			float distance = 20.0f;

			// フェイズの出現位置とボス出現位置のz距離を合わせる処理
			float near_z = 0.0f;
			float far_z  = 0.0f;

			int ship_idx = bp.enemy_ship_info[0].ship_index;
			BossBattleShipInfo pInfo = m_pBattleWork.boss_enemy_ship_list[ship_idx];

			CalcBaseZ( pInfo.bounds.size, bp.enemy_ship_info.Length, ref near_z, ref far_z);

			distance = UnityEngine.Random.Range(near_z, far_z);

			float ARRIVAL_CENTER_SIZE_WIDTH = 75.0f;
			float ARRIVAL_CENTER_MARGIN = ARRIVAL_CENTER_SIZE_WIDTH * 4.0f;
			float ARRIVAL_TOP_MARGIN = 308.0f;
			float ARRIVAL_BOTTOM_MARGIN = 302.0f;
			// Evaluates to -3, a small downward shift of the centre.
			float ARRIVAL_CENTER_POS_TOP = (-ARRIVAL_TOP_MARGIN + ARRIVAL_BOTTOM_MARGIN) * 0.5f;
			
			Vector2	screen = m_pQuestCameraMng.GetScreenSize();

			Vector3 center = new Vector3(0, ARRIVAL_CENTER_POS_TOP, distance);

			float ARRIVAL_CENTER_POS_RANGE_X = ARRIVAL_CENTER_SIZE_WIDTH;
			// Vertical play range; example: a screen 1920 tall gives (1920 - 308 - 302) / 2 = 655.
			float ARRIVAL_CENTER_POS_RANGE_Y = (screen.y - ARRIVAL_TOP_MARGIN - ARRIVAL_BOTTOM_MARGIN) / 2.0f;

			if (bp.enemy_ship_info.Length == 1)
			{
				// １体戦
				Vector3 vpp = center;
				vpp.x -= UnityEngine.Random.Range(-ARRIVAL_CENTER_POS_RANGE_X, ARRIVAL_CENTER_POS_RANGE_X);
				vpp.y += UnityEngine.Random.Range(-ARRIVAL_CENTER_POS_RANGE_Y, ARRIVAL_CENTER_POS_RANGE_Y);
				arr[0] = vpp;
			}
			else if (bp.enemy_ship_info.Length == 2)
			{
				// ２体戦
				if (m_pBattlePhaseMng.IsBossPhase)
				{
					// Side ships sit between MIN and RIGHT_LEFT from centre; a width of 1080 gives
					// 300 to 390. v is -1 or 1 and puts both ships on the same vertical side.
					float RIGHT_LEFT = screen.x / 2.0f - ARRIVAL_CENTER_MARGIN * 0.5f;
					float MIN = ARRIVAL_CENTER_MARGIN;
					float v = UnityEngine.Random.Range(0, 2) * 2 - 1;

					Vector3 vpp = center;
					vpp.x = -UnityEngine.Random.Range(MIN, RIGHT_LEFT);
					vpp.y -= ARRIVAL_CENTER_POS_RANGE_Y * v;
					arr[0] = vpp;

					vpp = center;
					vpp.x = UnityEngine.Random.Range(MIN, RIGHT_LEFT);
					vpp.y -= ARRIVAL_CENTER_POS_RANGE_Y * v;
					arr[1] = vpp;
				}
				else
				{
					// Outside a boss phase the pair sits a quarter screen left and right of
					// centre, each jittered by up to 75 in x and across the vertical range in y.
					Vector3 vpp = center;
					vpp.x -= screen.x * 0.25f + UnityEngine.Random.Range(-ARRIVAL_CENTER_POS_RANGE_X, ARRIVAL_CENTER_POS_RANGE_X);
					vpp.y += UnityEngine.Random.Range(-ARRIVAL_CENTER_POS_RANGE_Y, ARRIVAL_CENTER_POS_RANGE_Y);
					arr[0] = vpp;

					vpp = center;
					vpp.x += screen.x * 0.25f + UnityEngine.Random.Range(-ARRIVAL_CENTER_POS_RANGE_X, ARRIVAL_CENTER_POS_RANGE_X);
					vpp.y += UnityEngine.Random.Range(-ARRIVAL_CENTER_POS_RANGE_Y, ARRIVAL_CENTER_POS_RANGE_Y);
					arr[1] = vpp;
				}
			}
			else if (bp.enemy_ship_info.Length == 3)
			{
				// ３体戦
				float RIGHT_LEFT = screen.x / 2.0f - ARRIVAL_CENTER_MARGIN * 0.5f;
				float MIN = ARRIVAL_CENTER_MARGIN;
				float v = UnityEngine.Random.Range(0, 2) * 2 - 1;

				Vector3 vpp = center;
				vpp.x = -UnityEngine.Random.Range(MIN, RIGHT_LEFT);
				vpp.y -= ARRIVAL_CENTER_POS_RANGE_Y * v;
				arr[0] = vpp;

				vpp = center;
				vpp.x = UnityEngine.Random.Range(MIN, RIGHT_LEFT);
				vpp.y -= ARRIVAL_CENTER_POS_RANGE_Y * v;
				arr[1] = vpp;

				vpp = center;
				// The third ship is centred horizontally on the vertical side opposite the pair.
				vpp.x = 0;
				vpp.y += ARRIVAL_CENTER_POS_RANGE_Y * v;
				arr[2] = vpp;
			}

			// With more than three entries no branch runs, and every slot stays Vector3.zero.
			return arr;
		}

		private void CalcBaseZ(Vector3 ship_size, int enemy_ship_num, ref float near_z, ref float far_z)
		{
			Camera cam = m_pQuestCameraMng.cam_main;

			// m00 and m11 are the horizontal and vertical scale terms of the camera's projection
			// matrix, and below they scale ship extents into candidate depths.
			float aspect = cam.projectionMatrix.m00;
			float fov = cam.projectionMatrix.m11;

			float enemy_max_y_pos = 1.1f * ship_size.y * fov;
			float enemy_max_x_pos = 0.0f;

			switch ( BaseSingleton<BossCameraWorkManager>.Instance.AppearDirection )
			{
			case BossQuestCameraManager.DIRECTION.RIGHT:
			case BossQuestCameraManager.DIRECTION.LEFT:
				// Side views use the ship's z length for width and add its x to get far; front and
				// back views use 1.75 times its x and add half its z. Example: size (4, 2, 10),
				// m00 0.97 and m11 1.73 from the side give near max(3.81, 9.7) = 9.7 and far 13.7.
				enemy_max_x_pos = 1.0f * ship_size.z * aspect;
				near_z = Mathf.Max(enemy_max_y_pos, enemy_max_x_pos);
				far_z = near_z + ship_size.x;
				break;
			case BossQuestCameraManager.DIRECTION.FRONT:
			case BossQuestCameraManager.DIRECTION.BACK:
			case BossQuestCameraManager.DIRECTION.FRONT_UP:
			case BossQuestCameraManager.DIRECTION.FRONT_DOWN:
			case BossQuestCameraManager.DIRECTION.BACK_UP:
			case BossQuestCameraManager.DIRECTION.BACK_DOWN:
				enemy_max_x_pos = 1.75f * ship_size.x * aspect;
				near_z = Mathf.Max(enemy_max_y_pos, enemy_max_x_pos);
				far_z = near_z + ship_size.z * 0.5f;
				break;
			default:
				// An unhandled direction leaves near_z and far_z as passed in, which is 0 from
				// CalcArrivalScreenPos.
				DebugUtils.Assert(false);
				break;
			}
		}

		protected IEnumerator WaitThenCallback(float		sec,
												Action callback)
		{
			// A zero delay yields null, which resumes on the next frame.
			yield return sec == 0.0f ? null : new WaitForSeconds (sec);
			callback ();
		}

		void OnDestroy()
		{
			// Drops the prefab references when the manager is destroyed.
			prf_hp_gauge = null;
			prf_hp_gauge_boss = null;
		}
	}
}
