/*
 * Applies a damage reduction skill. After the cut-in it writes a turn count, a damage rate and an
 * element into QuestSkillManager.damage_reduce. It then plays a camera effect through an added
 * QuestSkillMyShipCamera, and it finishes only after that component is gone.
 */
using UnityEngine;

/// <summary>
/// ﾀﾞﾒｰｼﾞ軽減.
/// </summary>
public class QuestSkillDamageReduce : QuestSkillBase
{
	private enum STEP
	{
		INIT,
		WAIT_CAMERA,
		WAIT,
		END
	}
	
	private STEP step = STEP.INIT;
	private QuestSkillMyShipCamera quest_camera_data;
	private GameObject target_ship;
	private float timer;
	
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
				var qm = QuestSkillManager.Instance;
				qm.damage_reduce.turn = this.battle_party_data.quest_skill_data.value_1;
				// value_2 is a percentage turned into a fraction: 30 becomes 0.3.
				qm.damage_reduce.damage_rate = this.battle_party_data.quest_skill_data.value_2 * (1.0f / 100.0f);
				qm.damage_reduce.element = Element.GetElement(this.battle_party_data.quest_skill_data.value_3);
				
				// ｶﾒﾗｴﾌｪｸﾄのみ表示
				this.quest_camera_data = this.gameObject.AddComponent<QuestSkillMyShipCamera>();
				GameObject prefab = null;
				var effect_id = this.battle_party_data.quest_skill_data.effect_id;
				// Every effect_id takes the default branch, so the same prefab loads for all of
				// them.
				switch(effect_id){
				default: prefab = EffectManager.Instance.LoadEffectPrefab("skill_c_nd00"); break;
				}
				quest_camera_data.Init(prefab);
				SoundManager.Play3DSound("se_1002", QuestCameraManager.Instance.sub_camera.transform.position, true);
				
				this.timer = 0.0f;
				this.step = STEP.WAIT_CAMERA;
			}
			break;
		case STEP.WAIT_CAMERA:
			// Unity's overloaded null check becomes true once the camera component has been
			// destroyed, which is how its end is detected.
			if (quest_camera_data == null) {
				this.step = STEP.WAIT;
			}
			break;
		case STEP.WAIT:
			this.timer += Time.deltaTime;
			// Any positive frame time passes this test, so WAIT lasts a single frame.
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
