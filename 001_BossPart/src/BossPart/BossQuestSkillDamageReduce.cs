/*
 * Damage-reduce skill. After the cut-in, it stores the duration, damage rate and element in the
 * skill manager's damage_reduce settings. It shows the skill icon and a three-second effect,
 * finishes the skill and removes its component.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart
{
	public class BossQuestSkillDamageReduce : BossQuestSkillBase 
	{
		private GameObject target_ship;

		private static Dictionary<string, int> count_limited;

		public BossQuestSkillDamageReduce()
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
			var skill_manager_instance = BossQuestSkillManager.Instance;
			// Values are stored times 100: value_2 30 gives a damage_rate of 0.3.
			skill_manager_instance.damage_reduce.time        = battle_party_data.quest_skill_data.value_1 * 0.01f;
			skill_manager_instance.damage_reduce.damage_rate = battle_party_data.quest_skill_data.value_2 * 0.01f;
			// value_3 goes straight through Element.GetElement; unlike the attack-up skill, 0 is
			// not turned into ALL here.
			skill_manager_instance.damage_reduce.element     = Element.GetElement(battle_party_data.quest_skill_data.value_3);

			var view_controller = MissionBattle.MissionBattleManager.Instance.mission_battle_frame_view_controller;
			var sb_handler      = view_controller.b_sb_hl;
			sb_handler.SetSkillIcon(battle_party_data);

			//エフェクト追加
			GameObject prefab = BossEffectManager.Instance.LoadEffectPrefab("skill_c_nd00");
			GameObject effect = GameObject.Instantiate(prefab) as GameObject;
			effect.transform.localScale = Vector3.one;
			effect.transform.position = Camera.main.transform.position;
			effect.transform.parent = BossQuestBattleManager.Instance.stage.transform;
			GameObject.Destroy(effect, 3f);

			string effect_id = battle_party_data.quest_skill_data.effect_id;
			switch (effect_id) {
			case "e1061":
				break;
			}
			SoundManager.Play3DSound("se_1002", BossQuestCameraManager.Instance.sub_camera.transform.position, true);

			// The skill finishes in the same call that applies it; there is no timed wait.
			FinishSkill();
			Destroy(this);
		}
	}
}
