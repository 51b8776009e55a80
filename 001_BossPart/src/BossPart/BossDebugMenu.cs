/*
 * Debug menu for boss battles. OnDebugMenu toggles a window built from a prefab inside the debug
 * panel and routes each of its buttons to OnDebugMenuButton. There each button name triggers one
 * cheat: setting enemy or player HP, filling the rush gauge or skill points, forcing the boss
 * attack timing or a phase change, or adding to the chain count. The live instance is reached
 * through the static Get, and the player invincibility flag is static so it outlives the window.
 */
using UnityEngine;
using MissionBattle;
using MissionBattle.UI;

namespace BossPart
{
	public class BossDebugMenu : MonoBehaviour
	{
		/// <summary>
		/// Changed only by the PlayerInvincible button; it survives the menu window being destroyed
		/// and is shown again when the window is rebuilt.
		/// </summary>
		public static bool is_player_invincible { get; private set; }

		private static BossDebugMenu instance = null;


		private MissionBattleDebugViewController debugViewCtl = null;
		private MissionBattleFrameViewController frameViewCtl = null;

		/// <summary>
		/// Returns null before any Awake has run and after OnDestroy.
		/// </summary>
		public static BossDebugMenu Get()
		{
			return instance;
		}

		// Use this for initialization
		void Awake()
		{
			instance = this;
			frameViewCtl = BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller;
			// Awake needs a scene object named "DebugPanel" carrying
			// MissionBattleDebugViewController, and the MissionBattleManager singleton already in
			// place.
			debugViewCtl = GameObject.Find("DebugPanel").GetComponent<MissionBattleDebugViewController>();
		}

		void Start()
		{
		}

		void Update()
		{
		}


		void OnDebugMenu()
		{
			// Does nothing outside boss battles.
			if ( !BaseSingleton<MissionBattleManager>.Instance.IsBoss ) return;

			if ( debugViewCtl.objDebugMenuWindow == null )
			{
				GameObject prefabDebugMenuWindow = BundleResource.Load("Prefabs/Quest/UI/DebugMenuWindow") as GameObject;
				debugViewCtl.objDebugMenuWindow = Instantiate(prefabDebugMenuWindow) as GameObject;
				// Parented under the debug panel, with position and scale reset so the window sits
				// at the panel's origin at unit scale.
				debugViewCtl.objDebugMenuWindow.transform.parent = debugViewCtl.transform;
				debugViewCtl.objDebugMenuWindow.transform.localPosition = Vector3.zero;
				debugViewCtl.objDebugMenuWindow.transform.localScale = Vector3.one;

				// コールバック設定
				UIButtonMessage[] buttonMessages = debugViewCtl.objDebugMenuWindow.GetComponentsInChildren<UIButtonMessage>();
				foreach ( UIButtonMessage buttonMessage in buttonMessages )
				{
					// Every UIButtonMessage in the window sends to OnDebugMenuButton on this
					// object, which receives the pressed button's GameObject and switches on its
					// name.
					buttonMessage.target = gameObject;
					buttonMessage.functionName = "OnDebugMenuButton";
				}
				// Sets the new window's label from the static flag, so a rebuilt window shows the
				// state kept from earlier openings.
				SetDebugMenuInvincible( is_player_invincible );
			}
			else
			{
				// A second call closes the window by destroying it; the next call builds it again.
				Destroy( debugViewCtl.objDebugMenuWindow );
			}
		}

		public void SetDebugMenuInvincible( bool is_invincible )
		{
			// Does nothing while the window is closed; otherwise expects a child at
			// "PlayerInvincible/Label" with a UILabel.
			if ( debugViewCtl.objDebugMenuWindow == null ) return;

			GameObject objLabel = debugViewCtl.objDebugMenuWindow.transform.Find( "PlayerInvincible/Label" ).gameObject;
			UILabel label = objLabel.GetComponent<UILabel>();
			if ( is_invincible )
			{
				label.text = "player invincible(on)";
			}
			else
			{
				label.text = "player invincible(off)";
			}
		}

		void OnDebugMenuButton( GameObject btn )
		{
			GameWork gw = GameWork.Get();


			switch ( btn.name )
			{
				// 敵全部のHPを1にする
				case "EnemyHp1":
					foreach ( BossEnemyShip enemy in BaseSingleton<BossEnemyShipManager2>.Get().EnemyShipList )
					{
						BossEnemyShipControl control = enemy.ship.GetComponent<BossEnemyShipControl>();
						// Passes a damage amount of NowHP minus one; e.g. an enemy at 500 HP is
						// given 499.
						control.ApplyDamage( control.NowHP - 1 );
					}
					break;


				// 敵全部のHPを0にする
				case "EnemyVanish":
					foreach ( BossEnemyShip enemy in BaseSingleton<BossEnemyShipManager2>.Get().EnemyShipList )
					{
						BossEnemyShipControl control = enemy.ship.GetComponent<BossEnemyShipControl>();
						// Unlike EnemyHp1, this writes NowHP directly instead of going through
						// ApplyDamage.
						control.NowHP = 0;
					}
					break;


				// プレイヤー船を無敵に
				case "PlayerInvincible":
					DebugUtils.Log( btn.name );
					if ( is_player_invincible )
					{
						is_player_invincible = false;
					}
					else
					{
						is_player_invincible = true;
					}
					SetDebugMenuInvincible( is_player_invincible );
					break;


				// ラッシュゲージを99%
				case "Rush99":
					DebugUtils.Log( btn.name );
					// Both rush buttons call ResetFeverPoint and then AddFeverPoint with a fixed
					// amount, 149 here and 300 for RushMax.
					BossFeverGauge.Get().ResetFeverPoint();
					BossFeverGauge.Get().AddFeverPoint( 149 );
					break;

				// ラッシュゲージを100%
				case "RushMax":
					DebugUtils.Log( btn.name );
					BossFeverGauge.Get().ResetFeverPoint();
					BossFeverGauge.Get().AddFeverPoint( 300 );
					break;

				// スキルポイントを99にする
				case "SkillPoint99":
					DebugUtils.Log( btn.name );
					for ( int i = 0; i < BaseSingleton<MissionBattleWork>.Instance.Model.battle_party_data.Length; i++ )
					{
						BattlePartyData d = BaseSingleton<MissionBattleWork>.Instance.Model.battle_party_data[i];
						// Empty party slots are skipped.
						if ( null == d ) continue;

						// Each member is given its own SkillPoint less one; SkillPointMax passes
						// SkillPoint unchanged.
						frameViewCtl.SetSkillPoint( d, d.SkillPoint - 1 );
					}
					break;

				// スキルポイントを100にする
				case "SkillPointMax":
					DebugUtils.Log( btn.name );
					for ( int i = 0; i < BaseSingleton<MissionBattleWork>.Instance.Model.battle_party_data.Length; i++ )
					{
						BattlePartyData d = BaseSingleton<MissionBattleWork>.Instance.Model.battle_party_data[i];
						if ( null == d ) continue;

						frameViewCtl.SetSkillPoint( d, d.SkillPoint );
					}
					break;


				// プレイヤー船のHPを1にする
				case "PlayerHp1":
					DebugUtils.Log( btn.name );
					BossShipControl playerControl = BossQuestBattleManager.Get().player_ship.GetComponent<BossShipControl>();
					// Same NowHP minus one damage as EnemyHp1, applied to the player ship.
					playerControl.ApplyDamage( playerControl.NowHP - 1 );
					break;

				// 攻撃タイミングを即時にする
				case "AttackTime1":
					DebugUtils.Log( btn.name );

					// Returns from the whole handler when there is no boss enemy.
					if ( BaseSingleton<BossEnemyShipManager2>.Instance.GetBossEnemy() == null ) return;
					BossEnemyShipControl enemyControl = BaseSingleton<BossEnemyShipManager2>.Instance.GetBossEnemy();
					BossEnemyShipAiBase.AttackTurnInfo info = enemyControl.GetComponent<BossEnemyShipAiBase>().attack_turn_info;
					// Writes 1.0 into the AI's current attack time, then passes it with the
					// default attack time to SetAttackTime on the enemy control.
					info.Now_attack_time = 1.0f;
					enemyControl.SetAttackTime( info.Now_attack_time, info.Def_attack_time );

					break;

				// 逃げるボタンを押せる
				case "Escape":
					// Marks the turn over, moves the phase manager to DESTROY_ALL_ENEMY and the
					// step manager to PHASE_CHANGE, then sends OnDebugMenu to the HUD manager's
					// object.
					BaseSingleton<BossBattlePhaseManager>.Instance.IsTurnOver = true;
					BaseSingleton<BossBattlePhaseManager>.Instance.step = BossBattlePhaseManager.STEP.DESTROY_ALL_ENEMY;
					BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.PHASE_CHANGE;
					BossHudManager.Get().SendMessage( "OnDebugMenu" );
					break;

				// チェーン数を加算させる
				case "AddChain":
					// BossHudManager ではなくこっちを参照
					int chain_num = BaseSingleton<MissionBattleManager>.Instance.ChainNum;
					// Pre-increment writes back one more than the value read; e.g. 4 becomes 5.
					BaseSingleton<MissionBattleManager>.Instance.ChainNum = ++chain_num;
					// Asks the frame view controller to recalculate with the new count.
					BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.CalcChainNum( true );
					break;


				default:
					break;
			}
		}

		void OnDestroy()
		{
			// Clears the static reference so Get returns null once this object is gone.
			instance = null;
		}
	}
}
