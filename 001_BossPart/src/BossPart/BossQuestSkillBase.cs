/*
 * Base component for boss quest skills. A skill is added as a component, and Init must be called
 * with its party data before Start, because subclasses read battle_party_data when the cut-in
 * ends. Awake disables the battle buttons. A subclass then calls StartCutin and waits on
 * IsFinishCutin through DoCallbackRoutine. It applies its effect and calls FinishSkill to bring
 * back buttons, markers and the HP gauge. CalcDamage gives the skill damage against one enemy.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


namespace BossPart
{
	public class BossQuestSkillBase : MonoBehaviour 
	{
		private BossSkillCutin            skill_cutin;
		protected BattlePartyData            battle_party_data;
		protected int                       skill_id;
		protected BossQuestSkillMyShipCamera quest_camera;
		/// <summary>
		/// When set, FinishSkill still restores the HP gauge but leaves touch, markers and buttons
		/// alone.
		/// </summary>
		private bool is_ignore_finish_skill;
		
		public BossQuestSkillBase()
		{
		}

		public virtual void Awake()
		{
			//スキル発動中はタッチ不可に
			MissionBattle.MissionBattleManager.Instance.mission_battle_frame_view_controller.ButtonEnable(false);
		}
		
		public void Init(BattlePartyData battle_party_data)
		{
			this.battle_party_data = battle_party_data;
			this.skill_id = battle_party_data.SkillId;
		}
		
		/// <summary>
		/// ヘルプ画面表示からのスキルカットイン表示、などで途中で終わった時も
		/// 終わったときに整合性のある処理をしたいときに使ってください
		/// </summary>
		public void SetIgnoreFinishSkill() {
			is_ignore_finish_skill = true;
		}
		
		/// <summary>
		/// スキルを終了します
		/// 各スキルで演出が終わったら呼んでください
		/// </summary>
		protected void FinishSkill()
		{
			//c3110 博士がスキル使用時にゲームオーバーになる
			if(!BaseSingleton<BossEnemyShipManager2>.Instance.IsBattleFinish &&
			   !BossQuestBattleManager.Instance.player_ship.GetComponent<BossShipControl>().IsDead() &&
			   BaseSingleton<BossBattlePhaseManager>.Instance.IsBossPhase
			   )
			{
				BaseSingleton<BossEnemyShipManager2>.Instance.SwitchHpGaugeBarActivity(true);
			}
			// The HP gauge check above runs even for an ignored finish; only the input restore
			// below is skipped.
			if(is_ignore_finish_skill) {
				return;
			}
			
			BossTouchManager.Instance.IsMarkerPause   = false;
			// The target mark panel comes back only while the boss is alive.
			if(!BossQuestBattleManager.Instance.enemy_ship_manager.GetBossEnemy().IsDead()){
				BaseSingleton<BossTargetMarkManager>.Instance.target_mark_panel.SetActive(true);
			}
			//スキルタッチでの誤作動バグ、ストッパー修正
			MissionBattle.MissionBattleManager.Instance.mission_battle_frame_view_controller.ButtonEnable(true);
		}
		
		public virtual void Start(){}
		
		public virtual void Update()
		{
		}
		
		/// <summary>
		///  カットイン表示開始
		/// </summary>
		protected void StartCutin()
		{
			SoundManager.StopAllVoice();
			// The cut-in is a component on this same object; IsFinishCutin treats it becoming null
			// as the cut-in being over.
			skill_cutin = gameObject.AddComponent<BossSkillCutin>();
			skill_cutin.Init (battle_party_data.CharaId, battle_party_data.quest_skill_data.skill_name);
			SoundManager.PlaySound("se_1013", true);
		}
		
		/// <summary>
		///  カットイン終了判定
		/// </summary>
		public bool IsFinishCutin()
		{
			// Once the cut-in is gone, this restores exclusive skill state, world time and, if the
			// boss lives, the markers. DoCallbackRoutine stops polling on the first true, so these
			// run once per wait.
			if (skill_cutin == null)
			{
				BossHudManager.Instance.ExclusiveSkill = BossHudManager.EXCLUSIVE_TYPE.NONE; 
				WorldTimeManager.Instance.SetDefaultTime();
				if(!BossQuestBattleManager.Instance.enemy_ship_manager.GetBossEnemy().IsDead()){
					BossTouchManager.Instance.IsMarkerPause   = false;
					BaseSingleton<BossTargetMarkManager>.Instance.target_mark_panel.SetActive(true);
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// ダメージ算出
		/// </summary>
		/// <returns>算出ダメージ</returns>
		/// <param name="esc">EnemyShipControl</param>
		protected int CalcDamage(BossEnemyShipControl esc)
		{
			// 元素補正決定
			Element.ELEMENT element = Element.GetElement(battle_party_data.quest_skill_data.element);
			float element_coef = BossQuestBattleDamageCalculator.GetElementCoef(element, esc.enemy_ship_info.element);
			int   result = 0;
			
			// Skill categories other than the three handled below return 0 damage.
			switch(battle_party_data.quest_skill_data.skill_category_id)
			{
			case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK:
				float skill_coef = BossQuestBattleDamageCalculator.GetSkillCoef(battle_party_data);
				result = battle_party_data.quest_skill_data.value_1;
				// Damage is truncated to an int before defense is applied. Example: value_1 1000,
				// element_coef 1.5 and skill_coef 1.2 give 1800.
				result = (int)(result * element_coef * skill_coef);
				result = (int)BossQuestBattleDamageCalculator.CalcReducedDamage(esc.enemy_ship_info, EnemyShipInfo.DEFENSE_TYPE.SKILL, result);
				break;

			case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK_CHANGE_ATK:
			case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK_HP_RECOVER:
				// ボスにはバフが掛からないのでリンク攻撃としてダメージ計算をするための元素補正のやり直し
				Element.ELEMENT link_element = Element.ELEMENT.MAX;
				switch( element )
				{
				case Element.ELEMENT.RED:   link_element = Element.ELEMENT.RED;    break;
				case Element.ELEMENT.GREEN: link_element = Element.ELEMENT.GREEN;  break;
				case Element.ELEMENT.BLUE:  link_element = Element.ELEMENT.BLUE;   break;
				}
				// value_1 is a percentage: 250 becomes an attack power of 2.5.
				var attack_power_float = battle_party_data.quest_skill_data.value_1 * 0.01f;
				result = (int)BossQuestBattleDamageCalculator.CalcDamage(link_element, 0, esc.enemy_ship_info, battle_party_data, attack_power_float); // 元素補正の無い所へ補正値が入っているので注意
				result = (int)BossQuestBattleDamageCalculator.CalcReducedDamage(esc.enemy_ship_info, EnemyShipInfo.DEFENSE_TYPE.SKILL, result);
				break;
			}

			return result;
		}

		/// <summary>
		/// Polls action once per frame until it returns true, then calls callback once. A null
		/// action calls callback right away, and a null callback just ends the routine.
		/// </summary>
		public static IEnumerator DoCallbackRoutine(System.Func<bool> action, System.Action callback)
		{
			if(action != null) {
				while(!action()) {
					yield return null;
				}
			}
			if(callback != null) {
				callback();
			}
		}
		
		/// <summary>
		/// 関数が終了するまで、waitActionを呼び続け、callbackを呼び出す。
		/// waitActionは、毎フレーム呼ばれるので、コンポーネント動作停止中にも動きたいものに使用すること
		/// </summary>
		/// <returns>The do callback routine.</returns>
		/// <param name="action">Action.</param>
		/// <param name="waitAction">Wait action.</param>
		/// <param name="callback">Callback.</param>
		public static IEnumerator DoCallbackRoutine(System.Func<bool> action, System.Action waitAction, System.Action callback)
		{
			if(action != null) {
				while(!action()) {
					if(waitAction != null) {
						waitAction();
					}
					yield return null;
				}
			}
			if(callback != null) {
				callback();
			}
		}
	}
}
