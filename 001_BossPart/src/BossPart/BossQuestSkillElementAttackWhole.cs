/*
 * Runs an elemental attack on every live enemy ship as a per-frame state machine. After the cut-in
 * it locks out touch, the battle buttons, the target marks and enemy updates. It also holds
 * BossEnemyShipAiBossII ships in skill-wait and starts the effect. Damage lands two seconds later,
 * and the ATTACK step then polls the effect until it ends. An optional self HP recovery adds a
 * one-second pause, and END restores every lock before the component removes itself. UseSkillCount
 * is raised in Awake and lowered in OnDestroy, so it tracks live instances.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart
{
	public class BossQuestSkillElementAttackWhole : BossQuestSkillBase
	{
		/// <summary>
		/// Current state. INIT only hands over to CUTIN on the first Update, because Start has
		/// already begun the cut-in.
		/// </summary>
		private STEP	step		= STEP.INIT;
		/// <summary>
		/// timer measures the one-second recovery pause, and skill_timer measures the two-second
		/// damage delay.
		/// </summary>
		private float	timer;
		private float	skill_timer;

		/// <summary>
		/// Effect polled by UpdateAttack. Null means the attack is over.
		/// </summary>
		private GameObject	effect_obj;
		/// <summary>
		/// Ships put into skill-wait when the cut-in ends. UpdateAttack releases and clears them.
		/// </summary>
		private List<BossEnemyShipAiBossII> waitBossList = new List<BossEnemyShipAiBossII>();

		enum STEP
		{
			INIT = 0,
			CUTIN,
			DAMAGE,
			ATTACK,
			WAIT_RECOVER ,

			END,
		}

		/// <summary>
		/// Pairs with the increment in Awake, so the count drops when END destroys the component.
		/// </summary>
		void OnDestroy()
		{
			BossQuestBattleManager.Instance.UseSkillCount--;
		}

		override public void Awake()
		{
			base.Awake();

			BossQuestBattleManager.Instance.UseSkillCount++;

			step = STEP.INIT;
		}

		override public void Start()
		{
			base.Start();

			StartCutin();

			// Skill time stays stopped for the whole skill and resumes in END.
			BaseSingleton<MissionBattle.MissionBattleManager>.Instance.mission_battle_frame_view_controller.b_sb_hl.stop_skill_time = true;
		}

		override public void Update()
		{
			base.Update();

			switch( step )
			{
			case STEP.INIT:
				step = STEP.CUTIN;
				break;

			case STEP.CUTIN:
				if( IsFinishCutin() )
				{
					// These four locks are undone in END; the target mark panel comes back only
					// while the boss is alive.
					BaseSingleton<MissionBattle.MissionBattleManager>.Instance.mission_battle_frame_view_controller.ButtonEnable( false );

					BossTouchManager.Instance.IsTouchEnable = false;
					BaseSingleton<BossTargetMarkManager>.Instance.target_mark_panel.SetActive( false );

					BaseSingleton<BossEnemyShipManager2>.Instance.isUpdatePermit = false;

					List< GameObject > ship_list = new List<GameObject>();
					foreach( BossEnemyShip es  in BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList )
					{
						if( es.ship != null )
						{
							BossEnemyShipControl cs = es.ship.GetComponent<BossEnemyShipControl>();
							if( !cs.IsDead() )
							{
								ship_list.Add( es.ship );
								// Every live ship that has BossEnemyShipAiBossII is kept, so each
								// one is released from skill-wait.
								BossEnemyShipAiBossII waitBossObj = cs.GetComponent<BossEnemyShipAiBossII>();
								if( waitBossObj != null )
								{
									waitBossObj.SetSkillWait(true);
									waitBossList.Add( waitBossObj );
								}
							}
						}
					}

					// Only ships that were live at this moment get the per-ship hit effects.
					StartAttack( BossQuestCameraManager.Instance.main_camera , ship_list.ToArray() );
					skill_timer = 0.0f;
					step = STEP.DAMAGE;
				}
				break;

			case STEP.DAMAGE:
				//	演出までダメージを遅らせる
				skill_timer += Time.deltaTime;
				// With Time.deltaTime near 0.016, about 125 frames pass before the damage pass.
				if( skill_timer > 2.0f )
				{
					// Marks on dead ships are hidden before the damage pass, which skips dead ships.
					foreach( BossEnemyShip es in BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList )
					{
						if( es.ship != null )
						{
							BossEnemyShipControl cs = es.ship.GetComponent<BossEnemyShipControl>();
							if( cs.IsDead() )
							{
								List<GameObject> mark_list = cs.GetComponent< BossEnemyShipAiBase>().ship_marker.mark_list;
								foreach( GameObject m in mark_list )
								{
									m.SetActive( false );
								}
							}
						}
					}

					ApplyDamage();
					step = STEP.ATTACK;
				}
				break;

			case STEP.ATTACK:
				if( UpdateAttack() )
				{
					// Recovery needs both the ATTACK_HP_RECOVER category and a self target.
					// value_2 is added as a flat amount, and a one-second pause follows before
					// END.
					if( battle_party_data.quest_skill_data.skill_category_id == BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK_HP_RECOVER && battle_party_data.quest_skill_data.target_type_2 == BattlePartyData.QuestSkillData.TARGET_TYPE.SELF )
					{
						GameObject	player_ship;
						player_ship = BossQuestBattleManager.Instance.player_ship;
						BossShipControl ship = player_ship.GetComponent< BossShipControl >();
						ship.NowHP = ( ship.NowHP + battle_party_data.quest_skill_data.value_2 );
						ship.SetGaugeHp( ship.NowHP );
						timer = 0.0f;
						step = STEP.WAIT_RECOVER;
					}
					else
					{
						step = STEP.END;
					}
				}
				break;

			case STEP.WAIT_RECOVER:
				timer += Time.deltaTime;
				if( timer > 1.0f )
				{
					step = STEP.END;
				}
				break;

			case STEP.END:
				BaseSingleton<MissionBattle.MissionBattleManager>.Instance.mission_battle_frame_view_controller.b_sb_hl.stop_skill_time = false;

				BossTouchManager.Instance.IsTouchEnable = true;
				BaseSingleton<MissionBattle.MissionBattleManager>.Instance.mission_battle_frame_view_controller.ButtonEnable( true );

				if( !BossQuestBattleManager.Instance.enemy_ship_manager.GetBossEnemy().IsDead() )
				{
					BaseSingleton<BossTargetMarkManager>.Instance.target_mark_panel.SetActive( true );
				}
				BaseSingleton<BossEnemyShipManager2>.Instance.isUpdatePermit = true;

				FinishSkill();
				Object.Destroy( this );
				break;
			}
		}

		/// <summary>
		/// Creates the attack effect for effect_id and schedules its destruction after its particle
		/// lifetime. Named ids use a camera-front effect, some adding a BossAddShipEffect on each
		/// target ship and some a sound. Any other id loads a prefab from the NewEffect folder and
		/// parents it to the camera. If that load fails, effect_obj keeps the LoadEffectPrefab
		/// instance, if there is one.
		/// </summary>
		void StartAttack( GameObject main_camera , GameObject[] target_ship )
		{
			string	effect_id = battle_party_data.quest_skill_data.effect_id;

			//	エフェクト起動
			GameObject reso = null;
			reso = BossEffectManager.Instance.LoadEffectPrefab( effect_id );
			if( reso != null )
			{
				effect_obj = GameObject.Instantiate( reso ) as GameObject;
			}
			reso = null;

			Vector3 main_camera_dir = BossQuestCameraManager.Instance.cam_main.transform.forward;
			main_camera_dir.Normalize();

			BossEffectManager bem = BossEffectManager.Instance;
			BossAddShipEffect	add_ship_effect = null;
			switch( effect_id )
			{
			case "r2001":
				effect_obj = bem.CreateCameraFrontEffect( main_camera , 3.0f , "skill_c_ra02all" );
				SoundManager.PlaySound( "se_1004" , true );
				break;
			case "r2002":
				effect_obj = bem.CreateCameraFrontEffect( main_camera , 3.0f , "skill_c_ra03all" );
				add_ship_effect = gameObject.AddComponent< BossAddShipEffect >();
				add_ship_effect.Init( "skill_c_ra01hit" , target_ship , 3.0f , 1.5f );
				break;
			case "g2001":
				effect_obj = bem.CreateCameraFrontEffect( main_camera , 3.0f , "skill_c_ga06all" );
				add_ship_effect = gameObject.AddComponent< BossAddShipEffect >();
				add_ship_effect.Init( "skill_c_ga06hit" , target_ship , 3.0f , 1.5f );
				break;
			case "g2002":
				effect_obj = bem.CreateCameraFrontEffect( main_camera , 3.0f , "skill_c_ga04all" );
				add_ship_effect = gameObject.AddComponent< BossAddShipEffect >();
				add_ship_effect.Init( "skill_c_ga01hit" , target_ship , 3.0f , 1.5f );
				break;
			case "g2003":
				effect_obj = bem.CreateCameraFrontEffect( main_camera , 3.0f , "skill_c_ga05all" );
				break;
			case "b2001":
				//効果音なし
				effect_obj = bem.CreateCameraFrontEffect( main_camera , 3.0f , "skill_c_ba02all" );
				break;
			case "b2002":
				effect_obj = bem.CreateCameraFrontEffect( main_camera , 3.0f , "skill_c_ba03all" );
				SoundManager.PlaySound( "se_1006" , true );
				break;
			case "b2003":
				effect_obj = bem.CreateCameraFrontEffect( main_camera , 3.0f , "skill_c_ba11all" );
				SoundManager.PlaySound( "se_1015" , true );
				break;
			case "b2004":
				effect_obj = bem.CreateCameraFrontEffect( main_camera , 3.0f , "skill_c_ba07all" );
				SoundManager.PlaySound( "se_1017" , true );
				break;
			case "b2005":
				effect_obj = bem.CreateCameraFrontEffect( main_camera , 3.0f , "skill_c_ba08all" );
				SoundManager.PlaySound( "se_1014" , true );
				break;

			default:
				GameObject ress = ResourceLoader.Load< GameObject >( "Effects/skill_effect/Prefabs/NewEffect/" + effect_id , true , false );
				if( ress == null )
				{
					break;
				}
				effect_obj = GameObject.Instantiate( ress ) as GameObject;
				// The prefab's own local position is reused as the offset from the camera once
				// it is parented to it.
				Vector3		cpos	= effect_obj.transform.localPosition;
				effect_obj.transform.SetParent( main_camera.transform );
				effect_obj.transform.localPosition = cpos;
				break;
			}

			float life_time = BossEffectManager.Instance.GetParticleLifeTime( effect_obj );
			Object.Destroy( effect_obj , life_time );

			reso = null;
		}
		
		/// <summary>
		/// Damages each live ship once, using CalcDamage for that ship, and floats the number at
		/// its screen position. Missing or dead ships are skipped, so an empty list does nothing.
		/// </summary>
		void ApplyDamage()
		{
			if( BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList.Count > 0 )
			{
				foreach( BossEnemyShip es  in BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList )
				{
					BossEnemyShipControl esc2 = es.EnemyShipControl;
					if( es.ship == null || esc2.IsDead() )
					{
						continue;
					}
					int			apply_damage = CalcDamage( esc2 );
					esc2.ApplyDamage( apply_damage );

					FollowerDamageSprite	damage_sp = gameObject.AddComponent< FollowerDamageSprite >();
					Vector3				damage_pos = BossQuestCameraManager.Instance.WorldToScreenPoint( esc2.GetCollisionCenter() );
					damage_sp.Init( damage_pos , apply_damage , 1.25f );
				}
			}
		}
		
		bool UpdateAttack()
		{
			// Done when the effect has been destroyed or its particles have stopped; the waiting
			// bosses are released either way.
			if( effect_obj == null )
			{
				foreach( BossEnemyShipAiBossII boss in waitBossList ) { if( boss != null ) boss.SetSkillWait(false); }
				waitBossList.Clear();
				return true;
			}
			else
			if( !BossEffectManager.Instance.IsAliveParticle( effect_obj ) )
			{
				// Destroys the effect as soon as its particles stop, without waiting for the timed
				// Destroy. The field is cleared so later calls take the first branch.
				Object.Destroy( effect_obj );
				foreach( BossEnemyShipAiBossII boss in waitBossList ) { if( boss != null ) boss.SetSkillWait(false); }
				waitBossList.Clear();
				effect_obj = null;
				return true;
			}
			return false;
		}
	}
}
