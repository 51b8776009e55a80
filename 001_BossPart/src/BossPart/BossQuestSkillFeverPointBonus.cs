/*
 * Runs the fever-gauge bonus skill. After the cut-in started in Start finishes, SkillEvent writes
 * a duration and a bonus into BossQuestSkillManager's shared fever_point_bonus record. It then
 * spawns a 3-second effect at the main camera, updates the skill icon, plays a sound, reports the
 * skill finished and removes this component. From then on the manager counts the duration down
 * each frame.
 */
using UnityEngine;
using MissionBattle;
using MissionBattle.UI;
using BossPart;


namespace BossPart
{
	/// <summary>
	/// feverのゲージ上昇アップ.
	/// </summary>
	public class BossQuestSkillFeverPointBonus : BossQuestSkillBase
	{
		private GameObject target_ship;
		
		public override void Awake()
		{
			base.Awake();
		}
		
		public override void Start()
		{
			base.Start();
			StartCutin();
			StartCoroutine(DoCallbackRoutine(IsFinishCutin, SkillEvent ));
		}
		
		// スキル魔法エフェクトを出す
		private void SkillEvent()
		{
			var skillfr = BossQuestSkillManager.Instance.fever_point_bonus;
			// value_1 is scaled by 0.01 into the seconds that the manager counts down, so 1500
			// gives 15.0. value_2 is stored unscaled as the bonus.
			skillfr.time = battle_party_data.quest_skill_data.value_1 * 0.01f;
			skillfr.bonus = battle_party_data.quest_skill_data.value_2;
			
			GameObject effect_obj = GameObject.Instantiate(BossEffectManager.Instance.prf_skill_c_nsu00) as GameObject;
			effect_obj.transform.localScale = Vector3.one;
			effect_obj.transform.position = Camera.main.transform.position;
			effect_obj.transform.parent = BossQuestBattleManager.Instance.stage.transform;
			GameObject.Destroy(effect_obj, 3f);

			BossSkillBuffHandler skillBuff = MissionBattleManager.Instance
								.mission_battle_frame_view_controller.b_sb_hl;
			skillBuff.SetSkillIcon(battle_party_data);
			SoundManager.Play3DSound("se_1002", BossQuestCameraManager.Instance.sub_camera.transform.position, true );
			
			FinishSkill();

			Destroy(this);
		}
	}
}
