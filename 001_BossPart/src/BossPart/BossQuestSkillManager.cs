/*
 * Holds the shared timed-effect records that quest skill components fill in, counts their
 * remaining times down, and creates the skill component for a party's quest skill. SetSkillBase
 * picks a BossQuestSkillBase subclass by skill category, adds it to this GameObject and
 * initialises it; for HP recovery it also applies the heal in advance. The added component then
 * plays its own cut-in and effect. Update pauses every countdown while the skill handler's stop
 * flags are set. Each record's time falls only while the handler's buff_obj is active. Other code
 * reaches the manager through the static Instance that Awake sets.
 */
using UnityEngine;
using MissionBattle;
using MissionBattle.UI;
using BossPart;


namespace BossPart
{
	/// <summary>
	/// クエスト バトル
	/// スキル管理クラス.
	/// </summary>
	public class BossQuestSkillManager : MonoBehaviour
	{
		public class DamageReduce
		{
			public float time;
			public float damage_rate;
			public Element.ELEMENT element;
		}
		public class AttackUp
		{
			public float time;
			public Element.ELEMENT element;
			public float rate;
		}
		
		public class ChangeTarget
		{
			public float time;
			public Element.ELEMENT from_element;
			public Element.ELEMENT to_element;
		}

		public class TimeExtension
		{
			public float time;
			public int extension_time;
		}

		public class FeverPointBonus
		{
			public float time;
			public int bonus;
		}
		
		/// <summary>
		/// Holds the last manager to run Awake, and is cleared in OnDestroy, so Instance is null
		/// once that manager is gone.
		/// </summary>
		private static BossQuestSkillManager instance;
		public static BossQuestSkillManager Instance { get { return instance; } }

		/// <summary>
		/// Read by Update and every Update* method. It is fetched in Start, which Unity runs before
		/// this component's first Update.
		/// </summary>
		BossSkillBuffHandler skillHandler;					//スキル状態のUIhandler
		public BossQuestSkillBase quest_skill_base;		// 現在有効なスキルのメモリ
		/// <summary>
		/// Each record's time is a countdown in seconds. Skill components set it, the matching
		/// Update* method lowers it by deltaTime and clamps it at 0, and ResetSkillTime zeroes all
		/// of them. This class changes no other field of a record.
		/// </summary>
		public DamageReduce damage_reduce = new DamageReduce();  //とりあえずここに追加,ここから、PlayerShipControlBase.csに渡す
		public AttackUp attack_up = new AttackUp();
		public ChangeTarget change_target = new ChangeTarget();
		public TimeExtension time_extension = new TimeExtension();
		public FeverPointBonus fever_point_bonus = new FeverPointBonus();
		
		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			instance = this;
		}
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start()
		{
			skillHandler = MissionBattleManager.Instance.mission_battle_frame_view_controller.b_sb_hl ;
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update()
		{
			// スキルゲージ溜め中は抜ける
			if( skillHandler.stop_icon_switch || skillHandler.stop_skill_time ) return;
			
			UpdateDamageReduce();
			UpdateAttackUp();
			UpdateChangeTarget();
			UpdateTimeExtension();
			UpdateFeverPointBonus();
		}
		
		/// <summary>
		/// 被ダメージ係数、効果時間の制御.
		/// </summary>
		public void UpdateDamageReduce()
		{
			if( skillHandler.buff_obj.activeSelf == false ) return;
			if( damage_reduce.time <= 0.0f ) return;
			
			// A time already at or below zero is skipped above, so an expired effect rests at
			// exactly 0. For example, 0.05 with a deltaTime of 0.1 drops to -0.05 and is clamped
			// to 0.
			damage_reduce.time -= Time.deltaTime;
			if( damage_reduce.time < 0.0f )
			{
				damage_reduce.time = 0.0f;
			}
		}
		
		/// <summary>
		/// 攻撃力アップ、効果時間の制御.
		/// </summary>
		public void UpdateAttackUp()
		{
			if( skillHandler.buff_obj.activeSelf == false ) return;
			if( attack_up.time <= 0.0f ) return;
			
			attack_up.time -= Time.deltaTime;
			if( attack_up.time < 0.0f )
			{
				attack_up.time = 0.0f;
			}
		}
		
		/// <summary>
		/// ターゲット変更、効果時間の制御.
		/// </summary>
		private void UpdateChangeTarget()
		{
			if( skillHandler.buff_obj.activeSelf == false ) return;
			if( change_target.time <= 0.0f ) return;
			
			change_target.time -= Time.deltaTime;
			if( change_target.time < 0.0f )
			{
				change_target.time = 0.0f;
			}
		}

		/// <summary>
		/// 攻撃時間延長、効果時間の制御.
		/// </summary>
		private void UpdateTimeExtension()
		{
			if( skillHandler.buff_obj.activeSelf == false ) return;
			if( time_extension.time <= 0.0f ) return;
			
			time_extension.time -= Time.deltaTime;
			if( time_extension.time < 0.0f )
			{
				time_extension.time = 0.0f;
			}
		}

		/// <summary>
		/// feverゲージ上昇量増加、効果時間の制御.
		/// </summary>
		private void UpdateFeverPointBonus()
		{
			if( skillHandler.buff_obj.activeSelf == false ) return;
			if( fever_point_bonus.time <= 0.0f ) return;
			
			fever_point_bonus.time -= Time.deltaTime;
			if( fever_point_bonus.time < 0.0f )
			{
				fever_point_bonus.time = 0.0f;
			}
		}

		/// <summary>
		/// スキル効果時間の取り消し。
		/// </summary>
		public void ResetSkillTime()
		{
			// Only the durations are cleared; the other fields of each record keep their values.
			damage_reduce.time = 0.0f;
			attack_up.time = 0.0f;
			change_target.time = 0.0f;
			time_extension.time = 0.0f;
			fever_point_bonus.time = 0.0f;
		}

		/// <summary>
		/// quest_skill_base is a field and is not cleared here. When a case adds no component, the
		/// previously stored component remains, and that one is initialised and returned.
		/// </summary>
		public BossQuestSkillBase SetSkillBase( BattlePartyData bpd  )
		{
			BattlePartyData.QuestSkillData quest_skill_data = bpd.quest_skill_data;
			
			bool is_hp_recover = false;
			
			switch ( quest_skill_data.skill_category_id )
			{
			case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.HP_DOWN:
				quest_skill_base = base.gameObject.AddComponent<BossQuestSkillEnemyHpDown>();
				break;
			
			case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK:
			case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK_CHANGE_ATK:
				// Attack skills add a component only when target_type is ENEMY. target_num 1 adds
				// BossQuestSkillElementAttackSimple, 99 adds BossQuestSkillElementAttackWhole, and
				// any other number adds nothing.
				if( quest_skill_data.target_type == BattlePartyData.QuestSkillData.TARGET_TYPE.ENEMY )
				{
					if( quest_skill_data.target_num == 1)
					{
						quest_skill_base = base.gameObject.AddComponent<BossQuestSkillElementAttackSimple>();
					}
					if( quest_skill_data.target_num == 99 )
					{
						quest_skill_base = base.gameObject.AddComponent<BossQuestSkillElementAttackWhole>();
					}
				}
				break;

			// HP回復＋攻撃力アップ
			case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK_HP_RECOVER:
			// This case chooses its component exactly as the ATTACK cases do, by target_type and
			// target_num only.
			if( quest_skill_data.target_type == BattlePartyData.QuestSkillData.TARGET_TYPE.ENEMY )
				{
					if( quest_skill_data.target_num == 1)
					{
						quest_skill_base = base.gameObject.AddComponent<BossQuestSkillElementAttackSimple>();
					}
					if( quest_skill_data.target_num == 99 )
					{
						quest_skill_base = base.gameObject.AddComponent<BossQuestSkillElementAttackWhole>();
					}
				}
			break;
				
				case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.HP_RECOVER_CHANGE_ATK:
				quest_skill_base = base.gameObject.AddComponent<BossQuestSkillHpRecover>();
				// This is the only category that sets the flag, so it is the only one for which
				// PreRecoverHP is called after Init.
				is_hp_recover = true;
				break;
			
			case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.TURN_CHANGE_ATK:
				quest_skill_base = base.gameObject.AddComponent<BossQuestSkillAttackUp>();
				break;
			
			case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.TURN_CHANGE_DMG:
				quest_skill_base = base.gameObject.AddComponent<BossQuestSkillDamageReduce>();
				break;

			case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.CHANGE_TARGET:
				quest_skill_base = base.gameObject.AddComponent<BossQuestSkillChangeTarget>();
				break;

			case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.EXTENSION_ATTACK_TIME:
				quest_skill_base = base.gameObject.AddComponent<BossQuestSkillTimeExtension>();
				break;

			case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.FEVER_POINT_BONUS:
				quest_skill_base = base.gameObject.AddComponent<BossQuestSkillFeverPointBonus>();
				break;

			// Any other category adds no component. Instead, world time is reset, touch input is
			// enabled, and the target mark panel is shown unless the boss enemy is already dead.
			default:
				WorldTimeManager.Instance.SetDefaultTime();
				BossTouchManager.Instance.IsTouchEnable = true;

				if(!BossQuestBattleManager.Instance.enemy_ship_manager.GetBossEnemy()
						.IsDead()
						) //ボス闘倒した後にスキルが発動した時に表示しない
				BaseSingleton<BossTargetMarkManager>.Instance.target_mark_panel.SetActive(true);
				break;
			}
			
			if( quest_skill_base != null )
			{
				// AddComponent has already run the component's Awake. Init(bpd) comes next, before
				// its Start, which Unity calls later, ahead of the component's first Update.
				quest_skill_base.Init(bpd);
				// PreRecoverHP runs after Init(bpd) and reads battle_party_data. It applies the
				// heal through PreRecoveryHp and stores the amount that the component's INIT step
				// later displays.
				if( is_hp_recover )
				{
					switch ( quest_skill_data.skill_category_id )
					{
					case BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.HP_RECOVER_CHANGE_ATK:
						((BossQuestSkillHpRecover)quest_skill_base).PreRecoverHP();
						Debug.Log("PreRecoverHP called..");
						break;
					}
				}
			}
			
			return quest_skill_base;
		}

		void OnDestroy()
		{
			// Clearing the static reference stops Instance from pointing at a destroyed manager.
			instance = null;
		}
	}
}
