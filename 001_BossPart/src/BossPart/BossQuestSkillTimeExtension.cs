/*
 * Runs the attack-time extension skill. After the cut-in started in Start ends, SkillEvent stores
 * the extension in the manager's time_extension record and adds it to the boss's current attack
 * time. It then passes the new time and the default time to the boss through SetAttackTime, plays
 * the time animation and a sound, and reports the skill finished. The component stays alive until
 * its effect object is destroyed 3 seconds later.
 */
using UnityEngine;
using MissionBattle.UI;
using BossPart;


namespace BossPart
{
    /// <summary>
	/// 攻撃時間アップ。
	/// </summary>
	public class BossQuestSkillTimeExtension : BossQuestSkillBase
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
			var skilltr = BossQuestSkillManager.Instance.time_extension;
			// value_2 is scaled by 0.01 and truncated, so 550 gives 5 and 99 gives 0.
			skilltr.extension_time = (int)(battle_party_data.quest_skill_data.value_2 * 0.01f);
			
			GameObject effect_obj = GameObject.Instantiate( BossEffectManager.Instance.prf_skill_c_nsu00 ) as GameObject;
			effect_obj.transform.localScale = Vector3.one;
			effect_obj.transform.position = Camera.main.transform.position;
			effect_obj.transform.parent = BossQuestBattleManager.Instance.stage.transform;
			

			var target = BossEnemyShipManager2.Instance.GetBossEnemy();
			var control = target.gameObject.GetComponent<BossEnemyShipAiBase>();
			var attack_turn_info = control.attack_turn_info;
			attack_turn_info.Now_attack_time += skilltr.extension_time;
			target.SetAttackTime(attack_turn_info.Now_attack_time , attack_turn_info.Def_attack_time);
            target.PlayTimeAnimation();
            
			GameObject.Destroy(effect_obj, 3f);
			
			SoundManager.Play3DSound("se_1002", BossQuestCameraManager.Instance.sub_camera.transform.position, true );
			
			FinishSkill();
			// FinishSkill has already been called at this point. This routine only spins the
			// effect, by 40.5 degrees per second of frame time around z, until Destroy removes it
			// after 3 s; then it removes this component.
			StartCoroutine(DoCallbackRoutine(()=>{return effect_obj == null;},
			                                ()=>{
				Vector3 angle = effect_obj.transform.localEulerAngles;
				angle.z += Time.deltaTime*40.5f;
				effect_obj.transform.localEulerAngles = angle;
			},()=>{Destroy(this);}));
		}
	}
}
