/*
 * Sets a fever point bonus. After the cut-in, it writes a turn count and a bonus from value_1 and
 * value_2 into QuestSkillManager.fever_point_bonus. It then plays a camera effect through
 * QuestSkillMyShipCamera and finishes once that component is destroyed.
 */
using UnityEngine;

/// <summary>
/// FV獲得ｱｯﾌﾟ.
/// </summary>
public class QuestSkillFeverPointBonus : QuestSkillBase
{
	private enum STEP
	{
		INIT,
		WAIT_CAMERA,
		WAIT,
		END,
	}
	
	private STEP step = STEP.INIT;
	private GameObject target_ship;
	private float timer = 0.0f;
	private QuestSkillMyShipCamera quest_camera_data;
	public override void Awake()
	{
		base.Awake();
		
		this.step = STEP.INIT;
	}
	
	public override void Start()
	{
		base.Start();
		
		StartCutin();
	}
	
	public override void Update()
	{
		base.Update();
		
		switch (step) {
		case STEP.INIT:
			if (IsFinishCutin() == false) {
				break;
			}
			{
				var ffpb = QuestSkillManager.Instance.fever_point_bonus;
				ffpb.turn = this.battle_party_data.quest_skill_data.value_1;
				ffpb.bonus = this.battle_party_data.quest_skill_data.value_2;
				
				// ｶﾒﾗｴﾌｪｸﾄのみ表示
				this.quest_camera_data = this.gameObject.AddComponent<QuestSkillMyShipCamera>();
				quest_camera_data.Init(EffectManager.Instance.prf_skill_c_nsu00);
				SoundManager.Play3DSound("se_1002", QuestCameraManager.Instance.sub_camera.transform.position, true);
				
				this.timer = 0.0f;
				this.step = STEP.WAIT_CAMERA;
			}
			break;
		case STEP.WAIT_CAMERA:
			// Unity's null check becomes true after the camera component destroys itself.
			if (quest_camera_data == null) {
				this.step = STEP.WAIT;
			}
			break;
		case STEP.WAIT:
			this.timer += Time.deltaTime;
			// Passes on the first frame with a positive delta time.
			if (timer > 0.0f) {
				this.step = STEP.END;
			}
			break;
		case STEP.END:
			FinishSkill();
			Destroy(this);
			break;
		}
	}
}
