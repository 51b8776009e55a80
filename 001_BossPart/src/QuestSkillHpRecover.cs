/*
 * Runs a one-shot heal skill as a per-frame state machine. After the cut-in ends, it heals the
 * player ship and spawns the ship camera and a recover sprite. It then waits for the camera
 * component to destroy itself, restores enemy visibility, reports completion and removes itself.
 * Awake must set INIT before Start launches the cut-in that Update polls.
 */
using UnityEngine;

/// <summary>
/// クエスト用のスキル HP回復
/// </summary>
public class QuestSkillHpRecover : QuestSkillBase {
	private enum STEP {
		INIT = 0,
		WAIT_CAMERA,
		WAIT,
		END
	};

	private STEP step;
	private float timer;

	public override void Awake() {
		base.Awake();
		this.step = STEP.INIT;
	}

	public override void Start() {
		base.Start();
		this.StartCutin();
	}

	public override void Update() {
		base.Update();

		switch (this.step) {
		case STEP.INIT: { // 初期化
			if (this.IsFinishCutin()) {
				// 他の敵を消す
				this.SetAllEnemyAlpha(PAUSE_TIME);

				ShipControl player_ship_control = QuestBattleManager.Instance.player_ship.GetComponent<ShipControl>();

				int offset_hp = this.battle_party_data.quest_skill_data.value_1;
				int hp_rate = this.battle_party_data.quest_skill_data.value_2;
				// The heal is a flat amount plus a percentage of max HP, truncated to int. For
				// example, value_1 100, value_2 20 and MaxHP 5000 give 100 + (int)(5000 * 0.2) =
				// 1100.
				int recover_hp = offset_hp + (int)(player_ship_control.MaxHP * (hp_rate * 0.01f));
				// 主人公船のHPを増やす.
				player_ship_control.NowHP += recover_hp;

				this.my_ship_camera = gameObject.AddComponent<QuestSkillMyShipCamera>();
				this.my_ship_camera.Init(EffectManager.Instance.prf_skill_c_nr00);

				SoundManager.Play3DSound("se_1001", QuestCameraManager.Instance.sub_camera.transform.position, true);

				Vector3 world_ship_pos = player_ship_control.GetCollisionCenter();
				Vector3 screen_ship_pos = QuestCameraManager.Instance.WorldToScreenPoint( world_ship_pos, false );

				RecoverSprite recover_sprite = gameObject.AddComponent<RecoverSprite>();
				recover_sprite.Init( screen_ship_pos, recover_hp );

				this.step = STEP.WAIT_CAMERA;
			}
		}
		break;

		case STEP.WAIT_CAMERA:
			// Unity's overloaded == makes this reference compare equal to null once the camera
			// component has destroyed itself in its END step.
			if (this.my_ship_camera == null) {
				step = STEP.WAIT;
			}
			break;

		case STEP.WAIT: // 回復 スプライト表示待ち
			this.timer += Time.deltaTime;
			// The timer starts at zero, so any positive frame time moves on at once.
			if (this.timer > 0.0f) {
				this.step = STEP.END;
			}
			break;

		case STEP.END: // 終了
			// 他の敵を表示する
			this.SetAllEnemyAlpha(1.0f);
			// スキルを使用したことを報告するため
			FinishSkill();
			// Destroy is deferred to the end of the frame, so END runs in this frame only and
			// FinishSkill is reported once.
			Destroy(this);
			break;
		}
	}


	private void SetAllEnemyAlpha(float alpha) {

		foreach (EnemyShip ship in BaseSingleton<EnemyShipManager2>.Instance.EnemyShipList) {
			EnemyShipControl esc = ship.ship.GetComponent<EnemyShipControl>();
			esc.battle_ship_info.SetAlpha( alpha );
			// Alphas at or below 0.01 count as hidden, so HP gauges are switched off together with
			// the fade.
			if(alpha <= 0.01f){
				esc.HpGaugeDisable();
			}else{
				esc.HpGaugeEnable();
			}
		}
	}
}
