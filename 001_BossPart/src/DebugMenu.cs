/*
 * A debug menu that cheats battle state by button name: it sets enemy or player HP, fills the
 * fever gauge or skill points, toggles invincibility, shortens attack time and forces the battle
 * out to its result step. Awake stores the component in a static field, so Get returns null until
 * Awake has run and then the last instance to wake. OnDebugMenuButton routes on the pressed
 * GameObject's name and writes straight into singletons such as EnemyShipManager2, FeverGauge,
 * HudManager and BattlePhaseManager. The static is_player_invincible flag can be read anywhere but
 * is only changed here.
 */
using UnityEngine;

public class DebugMenu : MonoBehaviour
{

	private static DebugMenu instance;

	public static DebugMenu Get()
	{
		return instance;
	}

	void Awake()
	{

		instance = this;

	}

	void Start()
	{

	}




	void Update()
	{

	}

	public static bool is_player_invincible { get; private set; }

	/// <summary>
	/// Dispatches on btn.name, so a button whose name matches no case does nothing, and renaming a
	/// button in the scene silently cuts it off from its case.
	/// </summary>
	private void OnDebugMenuButton(GameObject btn)
	{
		GameWork work = BaseSingleton<GameWork>.Get();

        switch (btn.name) {
            case "EnemyHp1":
                // Every ship in the list is lowered to 1 HP, so the next hit defeats it.
                foreach(var enemyShip in BaseSingleton<EnemyShipManager2>.Get().EnemyShipList) {
                    var control = enemyShip.ship.GetComponent<EnemyShipControl>();
                    control.NowHP = 1;
                }
                break;
            case "EnemyVanish":
                foreach (var enemyShip in BaseSingleton<EnemyShipManager2>.Get().EnemyShipList) {
                    var control = enemyShip.ship.GetComponent<EnemyShipControl>();
                    control.NowHP = 0;
                    
                }
                break;
            case "PlayerInvincible":
                DebugUtils.Log(btn.name);

                // Flips the flag on each press, then pushes the new value to the HUD so the
                // on-screen indicator stays in step.
                if (is_player_invincible) {
                    is_player_invincible = false;
                } else {
                    is_player_invincible = true;
                }

                HudManager.Get().SetDebugMenuInvincible(is_player_invincible);
                break;
            case "Rush99":
                DebugUtils.Log(btn.name);
                // Resetting before adding makes the result exact: the gauge ends at 149, one point
                // below RushMax, whatever it held before.
                FeverGauge.Get().ResetFeverPoint();
                FeverGauge.Get().AddFeverPoint(149);
                break;
            case "RushMax":
                DebugUtils.Log(btn.name);
                FeverGauge.Get().ResetFeverPoint();
                FeverGauge.Get().AddFeverPoint(150);
                break;
            case "SkillPoint99":
                DebugUtils.Log(btn.name);
                // Index i addresses both battle_party_data and HudManager's skill_data, so
                // skill_data must be at least as long; empty party slots are skipped and their HUD
                // entries are left as they were.
                for (int i = 0; i < work.quest_battle_work.battle_party_data.Length; i++) {
                    BattlePartyData battle_party_data = work.quest_battle_work.battle_party_data[i];
                    if (battle_party_data == null) {
                        continue;
                    }
                    // One point below the member's full SkillPoint, for example 29 when SkillPoint
                    // is 30.
                    HudManager.Get().skill_data[i].now_skill_point = battle_party_data.SkillPoint - 1;
                }
                break;
            case "SkillPointMax":
                DebugUtils.Log(btn.name);
                for (int i = 0; i < work.quest_battle_work.battle_party_data.Length; i++) {
                    BattlePartyData battle_party_data = work.quest_battle_work.battle_party_data[i];
                    if (battle_party_data == null) {
                        continue;
                    }
                    HudManager.Get().skill_data[i].now_skill_point = battle_party_data.SkillPoint;
                }
                break;
            case "PlayerHp1":
                DebugUtils.Log(btn.name);
                ShipControl player_control = QuestBattleManager.Get().player_ship.GetComponent<ShipControl>();
                // Dead players are left alone, so this cannot bring a defeated ship back to 1 HP.
                if (!player_control.IsDead()) {
                    player_control.NowHP = 1;
                }
                break;
            case "AttackTime1":
                DebugUtils.Log(btn.name);
                BaseSingleton<PlayerAttackStepManager>.Get().SetAttackTime(1.0f);
                break;
            case "Escape":
            {
                    //敵部隊リストを破壊
                    var battlePhaseManager = BaseSingleton<BattlePhaseManager>.Instance;
                    // Ends the turn and points the phase manager at destroying every enemy before
                    // the battle step is switched to a phase change.
                    battlePhaseManager.IsTurnOver = true;
                    battlePhaseManager.step = BattlePhaseManager.STEP.DESTROY_ALL_ENEMY;

                    //リザルトへ移動するのにRESULT_STARTに移行させる
                    BaseSingleton<BattleStepManager>.Instance.step = BattleStepManager.STEP.PHASE_CHANGE;

                    //ボスHPゲージをリセットして、ゲージを名前が見えない状態にする
					HudManager.Get().SendMessage("OnDebugMenu");
			}
                break;
        }
	}



}
