/*
 * Handles the player ship being destroyed in a boss quest, as a four-step machine polled through
 * UpdateManager. It waits for death during the player-attack phase and plays a death camera
 * effect. It then either ends the mission (raid events, or no crystals left) or opens a continue
 * window. After the window closes, it rebuilds the player ship and restarts the battle from the
 * boss-start phase. It talks to BossBattleStepManager by writing its step (PLAYER_DEAD, END,
 * INIT), and BossSkillStepManager reads those values to hold off skill handling. Start caches the
 * ship control and managers, so it must run before UpdateManager.
 */
using UnityEngine;
using MissionBattle;

namespace BossPart
{
	public class BossPlayerDeadStepManager : BaseSingleton<BossPlayerDeadStepManager> 
	{
		///--------------------------------------
		/// <summary>
		/// ボスクエスト自機撃破フェーズの進行を管理するステップクラス
		/// </summary>
		public enum STEP
		{
			WAIT,
			WAIT_FOR_END_OF_CAMERA_EFFECT,
			CHECK_CRYSTAL_NUM,
			WAIT_CONTINUE,
		}
		
		public STEP step;

		BossCameraEffectBase            ceb;
		BossContinueWindow              continueWindow;
		BossBattleStepManager            m_pBattleStepMng;
		BossShipControl                 m_pShipCtrl;
		BossQuestBattleManager           m_pBattleMng;
		MissionBattleWork               m_pBattleWork;
		BossEnemyShipManager2             m_pEnemyShipMng2;

        /// <summary>
        /// WAIT_CONTINUE treats this turning false as the player having closed the continue window.
        /// </summary>
        public bool IsOpenContinueWindow
        {
			get { return continueWindow != null; }
		}

		void Start()
		{
			m_pBattleWork    = BaseSingleton<MissionBattleWork>.Instance;
			m_pBattleMng     = BossQuestBattleManager.Instance;
			m_pShipCtrl      = m_pBattleMng.player_ship.GetComponent<BossShipControl>();
			m_pBattleStepMng = BaseSingleton<BossBattleStepManager>.Instance;
			m_pEnemyShipMng2  = BaseSingleton<BossEnemyShipManager2>.Instance;

		}

		public void UpdateManager()
		{
			switch(step)
			{
			case STEP.WAIT: 
				// Guards updates that arrive before Start has cached the battle-step manager.
				if(m_pBattleStepMng == null)
				{
					return;
				}
				if(m_pBattleStepMng.step != BossBattleStepManager.STEP.PHASE_PLAYER_ATTACK)
				{
					return;
				}
				// Death is not handled while any skill is in progress; it is picked up on a later
				// update once UseSkillCount drops to 0.
				if(BossQuestBattleManager.Instance.UseSkillCount > 0){
					//スキル発動中は自機撃破フェーズに入らないように修正
					return;
				}
				if(m_pShipCtrl.IsDead()) {
					Debug.Log("Dead");
					
					// Input is shut off before the camera effect: buttons always, and in boss mode
					// also touch, target marks, enemy updates and HP gauges.
					BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.ButtonEnable(false);
					if(BaseSingleton<MissionBattleManager>.Instance.IsBoss 
					   && BossTouchManager.Instance != null) {
						BossTouchManager.Instance.IsMarkerPause   = true;
						BossTouchManager.Instance.IsTouchEnable   = false;
						BaseSingleton<BossTargetMarkManager>.Instance.DestroyTargetMark();
						BaseSingleton<BossEnemyShipManager2>.Instance.isUpdatePermit = false;
						m_pEnemyShipMng2.SwitchHpGaugeBarActivity(false);
					}
					
					AttackObject.IgnoreCollisionLayer();
					//バグ3103(おまけ少ない&ちゃんと三段階目になってない時撃破されてしまう)修正
					ceb = gameObject.AddComponent<BossCameraPlayerDead>();
					// Moving the battle step off PHASE_PLAYER_ATTACK also keeps the WAIT branch
					// from catching the same death again.
					m_pBattleStepMng.step = BossBattleStepManager.STEP.PLAYER_DEAD;
					step = STEP.WAIT_FOR_END_OF_CAMERA_EFFECT;
				}
				break;
				
			case STEP.WAIT_FOR_END_OF_CAMERA_EFFECT:
				if(!ceb.IsFinish()) {
					return;
				}
				step = STEP.CHECK_CRYSTAL_NUM;
				break;
				
			// The order matters. A raid event ends without a continue even if crystals remain, and
			// only then is a crystal count of zero checked.
			case STEP.CHECK_CRYSTAL_NUM:
				//コンティニューできるかのチェック
				if(m_pBattleWork.Model.mission_info.is_raid_event)
				{
					CreateTurnOverEffect();
					// The lose end runs 1.2 seconds later through Invoke, giving the escape effect
					// time to show. Invoke looks up testSound by name, so renaming that method
					// breaks this call.
					Invoke("testSound", 1.2f);
					step = STEP.WAIT;
					m_pBattleStepMng.step = BossBattleStepManager.STEP.END;
					break;
                }

                // The continue window appears only when the crystal count is not 0.
                if (m_pBattleWork.Model.crystal == 0)
                {
					MissionPageUtil.MissionLoseEnd(3);
					//Waveの数字が消えない対策で入れた
					step = STEP.WAIT;
					m_pBattleStepMng.step = BossBattleStepManager.STEP.END;
                    break;
                }

				// The window is polled in WAIT_CONTINUE; nothing else happens until it goes away.
				continueWindow = BossContinueWindow.CreateWindow(gameObject);
				step = STEP.WAIT_CONTINUE;
				break;
				
			case STEP.WAIT_CONTINUE:
				if(continueWindow != null)
				{
					return;
				}
				//コンティニュー時の復活

				m_pShipCtrl.NowHP = m_pShipCtrl.MaxHP;

				//チャレンジ同様ボス初期フェーズが回復しないように修正
				long hp = m_pShipCtrl.MaxHP;

				// Continue rebuilds the player from scratch. A fresh BossBattleShipInfo replaces
				// the old one on MissionBattleWork, the ship prefab is reloaded under "ShipBase",
				// and a new BossShipControl is added. The full HP captured above is written back
				// after Init.
				MissionBattleWork mbw = BaseSingleton<MissionBattleWork>.Instance;
				mbw.boss_my_ship_info = null;
				mbw.boss_my_ship_info = mbw.gameObject.AddComponent<BossBattleShipInfo>();
				BossBattleShipInfo player_cmp = mbw.boss_my_ship_info;

				//続けて、を押しても自機が消えないように
				GameObject prev_ship = m_pShipCtrl.battle_ship_info.obj_ship;
				// The old ship object is kept until the very end, so it is destroyed only after
				// the new ship is registered everywhere.
				BossBattleShipInfo player_info = player_cmp;
				player_info.ShipName = m_pShipCtrl.battle_ship_info.ShipName;
				BaseSingleton<MissionBattleWork>.Instance.Model.my_ship_parts.UpdateBattleShipInfo (player_info);
				player_info.LoadPrefab(AttackObject.PLAYER_SHIP_LAYER);
				player_info.obj_ship.transform.parent = GameObject.Find("ShipBase").transform;
				player_info.obj_ship.transform.position    = Vector3.zero;
				player_info.obj_ship.transform.rotation    = Quaternion.identity;
				player_info.obj_ship.transform.localScale = Vector3.one;
				// Other managers look the ship up through player_ship, for example AttackEnemy and
				// FinishSkill, so it must point at the new object.
				m_pBattleMng.player_ship = player_info.obj_ship;

				player_info.obj_ship.layer = AttackObject.PLAYER_SHIP_LAYER;
				Rigidbody rb = player_info.obj_ship.GetComponent<Rigidbody>();
				rb.useGravity  = false;
				rb.isKinematic = true;

				m_pShipCtrl = null;
				m_pShipCtrl = player_info.obj_ship.AddComponent<BossShipControl>();
				m_pShipCtrl.Init(0, mbw.boss_my_ship_info, 0, 
					1.5f);
				// Set after Init, so the new control starts at the old ship's maximum HP whatever
				// Init assigned.
				m_pShipCtrl.MaxHP = hp;
				m_pShipCtrl.NowHP = hp;

				// The revived ship starts transparent and invincible.
				player_cmp.SetAlpha(0);
				Destroy(ceb);
				ceb = null;
				step = STEP.WAIT;

				m_pShipCtrl.SetInvincible(true);

				BossTouchManager.Instance.IsMarkerPause   = false;
				BossTouchManager.Instance.IsTouchEnable   = true;

				//コンティニューで、建てたフラグを下げる
				BossQuestSkillManager.Instance.ResetSkillTime ();
				BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.b_sb_hl.ResetSkillTimer();

				//コンティニューで行動抑制を解除する
				foreach(BossEnemyShipControl esc in BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipControlList)
				{
					// Each enemy AI resets its continue status; ships without an AI component are
					// skipped.
					BossEnemyShipAiBase enemy_ai = esc.GetComponent<BossEnemyShipAiBase>();
					if(enemy_ai != null) {
						enemy_ai.InitContinueStatus();
					}
				}
				// The battle restarts by reloading the phase manager from BEFORE_BOSS_START with
				// the new ship control.
				m_pBattleStepMng.step = BossBattleStepManager.STEP.INIT;
				BaseSingleton<BossBattlePhaseManager>.Instance.isReload = true;
				BaseSingleton<BossBattlePhaseManager>.Instance.step = BossBattlePhaseManager.STEP.BEFORE_BOSS_START;
				BaseSingleton<BossBattlePhaseManager>.Instance.OnMissionStart(m_pShipCtrl);
				Destroy(prev_ship);
				
				break;
			}
		}
		
		void testSound()
		{
			SoundManager.PlaySound( "se_1009", true);
			MissionPageUtil.MissionLoseEnd(3);
		}

		//エスケープした時のエフェクトを生成
		void CreateTurnOverEffect()
		{
			// Builds the raid escape effect on the HUD panel at its origin and plays its sound;
			// the caller schedules the mission end separately.
			GameObject prefab = ResourceLoader.Load<GameObject>("Effects/StageEffect/Prefabs/RaidEscape", true, false);
			GameObject effect = GameObject.Instantiate(prefab) as GameObject;
		
			SoundSetting.Instance.SetSeSound(effect);
			effect.transform.parent = BossHudManager.Instance.panel.transform;
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localScale = Vector3.one;
			prefab = null;

			SoundManager.PlaySound("se_1033", true);
		}
	}
}
