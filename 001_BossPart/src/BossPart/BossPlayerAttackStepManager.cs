/*
 * Runs the player-attack part of a boss quest as a three-step machine that an outside caller polls
 * once per frame through UpdateManager. BossSkillStepManager moves step to MAIN_PHASE. Once the
 * enemy manager reports the battle finished, one more update hands off to the shared phase and
 * battle-step managers and drops back to WAIT. Start caches the singletons and loads the "great"
 * effect prefab, so UpdateManager, AttackEnemy and CalcChainNum must not run before it.
 * AttackEnemy turns a link into a bullet or a missile. CalcChainNum counts chains, shows the
 * effect and grants an HP recovery every recovery_count chains.
 */
using UnityEngine;
using MissionBattle;
using MissionBattle.UI;
using System.Collections.Generic;

namespace BossPart
{
	public class BossPlayerAttackStepManager : BaseSingleton<BossPlayerAttackStepManager> 
	{
		///--------------------------------------
		/// <summary>
		/// ボスクエスト自機攻撃フェーズの進行を管理するステップクラス
		/// </summary>
		public enum STEP
		{
			WAIT,
			MAIN_PHASE,
			DESTROY_ALL_ENEMY
		}
		
		/// <summary>
		/// BossSkillStepManager writes this and reads it: its CheckSkillEnablePhase stays blocked
		/// while it is DESTROY_ALL_ENEMY.
		/// </summary>
		public STEP step;
		
		/// <summary>
		/// Only StartCountDown and StopCountDown change this, and this class reads it only through
		/// IsCountDownStart.
		/// </summary>
		bool isCountDownStart = false;
		MissionBattleChainHandler chainHandler;
		GameObject greatPrefab;
		
		//参照を持っているクラス群
		BossEnemyShipManager2 m_pEnemyShipMng2;
		BossBattlePhaseManager   m_pBattlePhaseMng;
		BossBattleStepManager    m_pBattleStepMng;
		BossHudManager          m_pHudMng;
		BossFeverGauge          m_pFeverGauge;
		BossQuestBattleManager   m_pBattleMng;
		
		/// <summary>
		/// Interval of chains between HP recoveries: with 10, chains 10, 20, 30 each trigger one.
		/// It is a modulo divisor, so it must be positive.
		/// </summary>
		public int recovery_count = 10;

        public bool IsCountDownStart
        {
			get{return isCountDownStart;}
		}

		/// <summary>
		/// While this is set in a tutorial, every MAIN_PHASE update clears the countdown flag
		/// again, so a StartCountDown call does not stick.
		/// </summary>
		public bool TutorialCountStop { get; set; }

		protected override void Awake()
		{
			base.Awake();
		}

		void Start()
		{
			m_pEnemyShipMng2      = BaseSingleton<BossEnemyShipManager2>.Instance;
			m_pBattlePhaseMng     = BaseSingleton<BossBattlePhaseManager>.Instance;
			m_pHudMng             = BossHudManager.Instance;
			m_pFeverGauge         = BossFeverGauge.Instance;
			m_pBattleMng          = BossQuestBattleManager.Instance;
			m_pBattleStepMng      = BaseSingleton<BossBattleStepManager>.Instance;
			
			step = STEP.WAIT;

			chainHandler = BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_c_hl;
			greatPrefab = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/great", false, false);
		}

		public void UpdateManager()
		{
			switch (step)
			{
			case STEP.WAIT:
				break;
			case STEP.MAIN_PHASE:
				if(IsTutorial && TutorialCountStop) {
					StopCountDown();
				}

				// The win condition is polled here rather than pushed, so the hand-off happens on
				// the update after the enemy manager reports the finish.
				if(m_pEnemyShipMng2.IsBattleFinish) {
					step = STEP.DESTROY_ALL_ENEMY;
				}
				break;
			// This step lasts a single update: it writes the hand-off states once and returns to
			// WAIT, so the other managers are not overwritten on later frames.
			case STEP.DESTROY_ALL_ENEMY:
				m_pBattlePhaseMng.step = BossBattlePhaseManager.STEP.DESTROY_ALL_ENEMY;
				m_pBattleStepMng.step  = BossBattleStepManager.STEP.PHASE_CHANGE;
				step = STEP.WAIT;
				break;
			}
		}

		//自機側のフェーズに入ったら自機の状態を初期化するために呼び出してください
		public void InitPlayerAttackPhase ()
		{
			// Resets to WAIT, not MAIN_PHASE; the phase starts only when BossSkillStepManager arms
			// it.
			step = STEP.WAIT;
			
			m_pEnemyShipMng2.IncrementExtraEnemyCommingCount();
			
			BossShipControl ship_control = m_pBattleMng.player_ship.GetComponent<BossShipControl>();
			ship_control.InitAnnhilate();
		}
		
		/// <summary>
		/// カウントダウンを開始します。
		/// 開始前でも出来ますが、出来るだけ開始したタイミングで実行してください。
		/// </summary>
		public void StartCountDown()
		{
			isCountDownStart = true;
		}
		
		/// <summary>
		/// カウントダウンを止めます。
		/// </summary>
		public void StopCountDown()
		{
			isCountDownStart = false;
		}

		/// <summary>
		/// エネミーに対して弾を撃つ
		/// </summary>
		/// <param name="target_ship">弾を当てるエネミー</param>
		/// <param name="link_num">弾のリンク数</param>
		/// <param name="target_color">弾の属性</param>
		public void AttackEnemy(
			GameObject target_ship, int link_num, 
			Element.ELEMENT[] target_color)
		{
			BossShipControl ship_controller = m_pBattleMng.player_ship.GetComponent<BossShipControl>();
			// A missing target, a finished battle, an expired turn or a dead player ship fires
			// nothing.
			if (target_ship == null || m_pEnemyShipMng2.IsBattleFinish ||
			    m_pBattlePhaseMng.IsTurnOver || ship_controller.IsDead())
			{
				return;
			}
			BossEnemyShipControl esc = target_ship.GetComponent<BossEnemyShipControl>();
			// Mathf.Max makes a link count of 0 or below count as one link. Only the first entry
			// of target_color is used for damage, so the array must not be empty.
			int damage = (int) BossQuestBattleDamageCalculator.CalcDamage (target_color[0], Mathf.Max (1, link_num), esc.enemy_ship_info, null, 1.0f);
			// A hit that would deal less than 1 damage is dropped entirely, with no shot fired.
			if (damage < 1)
			{
				return;
			}
			// A single link outside fever fires a normal bullet.
			if (link_num <= 1 && ! m_pFeverGauge.IsFever())
			{
				ship_controller.ShotTargetBullet (0, target_ship, AttackObject.TYPE.BULLET_NORMAL, target_color, 1, damage);					
			} else {
				//1リンクはフィーバー中ならミサイルにする
				int cb_num = link_num;
				// Here the missile carries the link count. For example, link_num 4 fires one
				// missile with cb_num 4, and its damage was computed from 4 links.
				ship_controller.ShotTargetBullet (0, target_ship, AttackObject.TYPE.MISSILE_NORMAL, target_color, cb_num, damage);					

			}
		}

		//GreatEffect表示
		public void CalcChainNum(bool isChain)
		{
			// The chain handler is told about every result, broken or not, before the shared
			// counter changes.
			chainHandler.CalcChainNum(isChain);
			if(isChain == false) {
				// A broken chain resets the shared ChainNum to 0 and shows no effect.
				BaseSingleton<MissionBattleManager>.Instance.ChainNum = 0;
				return;
			}
			//コンボ表示
			GameObject great = GameObject.Instantiate(greatPrefab) as GameObject;
			Transform hud_panel = m_pHudMng.panel.transform;
			List<GameObject> obj_target_list = BossTouchManager.Instance.ObjList;
			// The effect is placed over the most recently touched target, taken as the last entry
			// of the touch manager's ObjList. That list must be non-empty here.
			BossEnemyShipAiBase enemy_ai = obj_target_list[obj_target_list.Count-1].GetComponent<BossTargetMark>().ship_obj.GetComponent<BossEnemyShipAiBase>();
			Vector3 marker_pos = Vector3.zero;
			if(enemy_ai.ship_marker != null) {
				List<GameObject> mark = enemy_ai.ship_marker.mark_list;
				foreach(GameObject mk in mark) {
					marker_pos += mk.transform.localPosition;
				}
				// Average of the marker positions: two marks at (0,0) and (10,20) give (5,10).
				// With no ship_marker, the effect stays at the panel origin.
				marker_pos /= mark.Count;
			}
			great.transform.parent = hud_panel;
			great.transform.localPosition = marker_pos;
			great.transform.localScale = Vector3.one;
			Animation anim = great.GetComponent<Animation>();
			float anim_length = anim["great"].length;
			// The effect removes itself once the "great" clip has played through.
			TimerObjectDestroyer destroyer = great.AddComponent<TimerObjectDestroyer>();
			destroyer.Set(anim_length);

			int chain_num = BaseSingleton<MissionBattleManager>.Instance.ChainNum;
			chain_num++;
			BaseSingleton<MissionBattleManager>.Instance.ChainNum = chain_num;

			// With recovery_count 10, going from chain 9 to 10 heals the player and plays the
			// recovery animation; chain 11 does not.
			if(chain_num % recovery_count == 0) {
				m_pBattleMng.ChainRecoveryHp();
				//回復のアニメーションを再生する
				BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.StartChainRecoverAnimation();
			}
		}

		void OnDestroy()
		{
			// Drops the cached prefab reference when the singleton goes away.
			greatPrefab = null;
		}
	}
}
