/*
 * Runs the attack-time extension skill once. After the cut-in, it stores the duration and extra
 * time in the shared skill manager, starts the ship camera and resets the player's attack time. It
 * then waits for the camera to finish before reporting the skill and removing itself.
 */
using UnityEngine;

/// <summary>
/// クエスト用のスキル 時間延長
/// </summary>
public class QuestSkillTimeExtension : QuestSkillBase {

	private enum STEP {
		INIT = 0,
		WAIT_CAMERA,
		WAIT,
		END
	}

	private STEP step;
	private GameObject target_ship;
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
			if( this.IsFinishCutin() ){
				// クエストスキルデータの取得
				QuestSkillManager.TimeExtension time_extension = QuestSkillManager.Instance.time_extension;
				// This is a plain assignment, so using the skill while an extension is active
				// replaces its turns and time rather than stacking them.
				time_extension.turn				= this.battle_party_data.quest_skill_data.value_1;
				time_extension.extension_time	= this.battle_party_data.quest_skill_data.value_2;

				this.my_ship_camera = gameObject.AddComponent<QuestSkillMyShipCamera>();
				this.my_ship_camera.Init( EffectManager.Instance.prf_skill_c_nsu00 );

				SoundManager.Play3DSound( "se_1002", QuestCameraManager.Instance.sub_camera.transform.position, true );

				// 猶予時間を初期化
				BaseSingleton<PlayerAttackStepManager>.Instance.InitAttackTime();

				this.timer = 0.0f;
				this.step = STEP.WAIT_CAMERA;
			}
		}
		break;

		case STEP.WAIT_CAMERA:
			if (this.my_ship_camera == null) {
				step = STEP.WAIT;
			}
			break;

		case STEP.WAIT: // ぽわわー待ち
			this.timer += Time.deltaTime;
			// The timer was just reset to zero, so this passes on the first frame with a positive
			// deltaTime.
			if (this.timer > 0.0f) {
				step = STEP.END;
			}
			break;

		case STEP.END: // 終了
			// スキルを使用したことを報告するため
			this.FinishSkill();
			Destroy(this);
			break;
		}
	}
}
