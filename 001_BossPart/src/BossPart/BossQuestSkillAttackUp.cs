/*
 * Attack-up skill. Once the cut-in ends, SkillEvent stores the duration, rate and element in the
 * skill manager's attack_up settings. It then shows the skill icon and a short effect, finishes
 * the skill and removes its own component.
 */
using UnityEngine;

namespace BossPart
{
	public class BossQuestSkillAttackUp : BossQuestSkillBase
	{
		private GameObject     target_ship;

		public BossQuestSkillAttackUp()
		{
		}

		public override void Awake()
		{
			base.Awake();
		}
		
		public override void Start() 
		{
			base.Start();
			
			StartCutin();
			StartCoroutine(DoCallbackRoutine(IsFinishCutin, SkillEvent));
		}

		void SkillEvent()
		{
			BossQuestSkillManager skill_manager_instance = BossQuestSkillManager.Instance;
			// Data values are stored times 100: value_1 1000 gives 10.0, and value_2 150 gives a
			// rate of 1.5.
			skill_manager_instance.attack_up.time = battle_party_data.quest_skill_data.value_1 * 0.01f;
			skill_manager_instance.attack_up.rate = battle_party_data.quest_skill_data.value_2 * 0.01f;

			var view_controller = MissionBattle.MissionBattleManager.Instance.mission_battle_frame_view_controller;
			var sb_handler      = view_controller.b_sb_hl;
			sb_handler.SetSkillIcon(battle_party_data);
			
			// A value_3 of 0 means the boost applies to every element.
			if (battle_party_data.quest_skill_data.value_3 == 0) {
				skill_manager_instance.attack_up.element = Element.ELEMENT.ALL;
			} else {
				skill_manager_instance.attack_up.element = Element.GetElement(battle_party_data.quest_skill_data.value_3);
			}

			//エフェクト追加
			GameObject prefab =BossEffectManager.Instance.prf_skill_c_nsu00;
			GameObject effect = GameObject.Instantiate(prefab) as GameObject;
			effect.transform.localScale = Vector3.one;
			effect.transform.position = Camera.main.transform.position;
			effect.transform.parent = BossQuestBattleManager.Instance.stage.transform;
			// The effect removes itself after 3 seconds, independent of this component.
			GameObject.Destroy(effect, 3f);
			SoundManager.Play3DSound("se_1002", BossQuestCameraManager.Instance.sub_camera.transform.position, true);
			
			FinishSkill();
			// The component is removed right after FinishSkill, so the skill runs once per
			// instance.
			Destroy(this);
		}
	}
}
