/*
 * Change-target skill. After the cut-in, it stores the duration and the from/to elements in the
 * skill manager's change_target. It shows an effect whose two sprites show those elements and
 * plays its animation. After the clip's length, EndEvent removes the effect, finishes the skill
 * and removes the component.
 */
using UnityEngine;

namespace BossPart
{
	public class BossQuestSkillChangeTarget : BossQuestSkillBase 
	{
		private GameObject     target_ship;
		private Animation      eff_anim;
		private GameObject     eff;

		public BossQuestSkillChangeTarget()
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
			var                   skill_manager_instance = BossQuestSkillManager.Instance;
			BattlePartyData.QuestSkillData data                   = battle_party_data.quest_skill_data;
			// value_1 is stored times 100 (500 becomes 5.0), while value_2 and value_3 are element
			// ids.
			skill_manager_instance.change_target.time         = data.value_1 * 0.01f;
			skill_manager_instance.change_target.from_element = Element.GetElement(data.value_2);
			skill_manager_instance.change_target.to_element   = Element.GetElement(data.value_3);

			var view_controller = MissionBattle.MissionBattleManager.Instance.mission_battle_frame_view_controller;
			var sb_handler      = view_controller.b_sb_hl;
			sb_handler.SetSkillIcon(battle_party_data);

			//元素エフェクト
			string before_element = "target_hi_2";
			// Elements other than red, green and blue keep this default sprite, the same one red
			// uses.
			string after_element = "target_hi_2";
			switch (skill_manager_instance.change_target.from_element) {
			case Element.ELEMENT.RED:       before_element = "target_hi_2";     break;
			case Element.ELEMENT.GREEN:     before_element = "target_kaze_2";    break;
			case Element.ELEMENT.BLUE:      before_element = "target_mizu_2";       break;
			}
			switch (skill_manager_instance.change_target.to_element) {
			case Element.ELEMENT.RED:       after_element = "target_hi_2";     break;
			case Element.ELEMENT.GREEN:     after_element = "target_kaze_2";    break;
			case Element.ELEMENT.BLUE:      after_element = "target_mizu_2";       break;
			}

			//エフェクト追加
			GameObject prefab = ResourceLoader.Load<GameObject>("Effects/ui_effect/prefabs/skill_c_change00", true, false);
			eff = GameObject.Instantiate(prefab) as GameObject;
			eff.transform.parent = BossHudManager.Instance.panel_window_00.transform;
			eff.transform.localPosition = Vector3.zero;
			eff.transform.localScale = Vector3.one;

			//ターゲット部分をスプライト付け替え
			GameObject play_target = null;
			UISprite target = null;
			// The prefab must contain children named "target00" and "target01"; the first shows
			// the source element and the second the target element.
			play_target = eff.transform.FindChild("target00").gameObject;
			target = play_target.GetComponent<UISprite>();
			target.spriteName = before_element;
			
			play_target = eff.transform.FindChild("target01").gameObject;
			target = play_target.GetComponent<UISprite>();
			target.spriteName = after_element;
			//演出
			eff_anim = eff.GetComponent<Animation>();
			// The "target_change" clip length decides how long the effect stays before EndEvent.
			AnimationState animationState = eff_anim["target_change"];
			float animationFullTime = animationState.length;
			prefab = null;
			SoundManager.PlaySound("se_skill_change", true);

			CoroutineExtensions.WaitThenCallbackRoutine(this, animationFullTime, EndEvent);
		}

		void EndEvent()
		{
			// The effect is kept in a field so that it can be removed here, once the wait has run.
			Destroy(eff);
			FinishSkill();
			Destroy(this);
		}
	}
}
