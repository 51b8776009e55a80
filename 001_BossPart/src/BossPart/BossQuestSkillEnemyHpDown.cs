/*
 * Lowers the HP of every enemy ship after a cut-in. A raid boss takes value_2 as damage, and every
 * other ship takes value_1 percent of its current HP, both reduced by skill defence. A
 * camera-front effect and a sound go with it. After one idle frame the skill finishes and removes
 * itself.
 */
using UnityEngine;


namespace BossPart
{
	public class BossQuestSkillEnemyHpDown : BossQuestSkillBase
	{
		private STEP	step		= STEP.INIT;

		//	エネミーHPダウンは全部のエネミーに作用
		private GameObject target_ship;

		private GameObject effect_obj;

		enum STEP
		{
			INIT,
			WAIT,

			END,
		};

		public override void Awake()
		{
			base.Awake();
			step	= STEP.INIT;
		}

		public override void Start()
		{
			base.Start();
			StartCutin();
		}

		public override void Update()
		{
			base.Update();

			switch( step )
			{
			case STEP.INIT:
				if( IsFinishCutin() )
				{
					effect_obj = BossEffectManager.Instance.CreateCameraFrontEffect( BossQuestCameraManager.Instance.main_camera , 10.0f , "skill_c_hpdown" );
					SoundManager.PlaySound( "se_1019" , true );
					float life_time = BossEffectManager.Instance.GetParticleLifeTime( effect_obj );
					Object.Destroy( effect_obj , life_time );

					bool is_raid = BaseSingleton<MissionBattleWork>.Instance.Model.mission_info.is_raid_event;
					BattlePartyData.QuestSkillData data = battle_party_data.quest_skill_data;

					foreach( BossEnemyShip es in BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList )
					{
						BossEnemyShipControl esc = es.EnemyShipControl;
						//	レイドの場合はボスには固定ダメージ
						//	ボス除く敵は一定割合のダメージ
						if( is_raid && esc.IsBoss )
						{
							// Only this branch shows a floating damage number.
							int	value = data.value_2;
							value	= (int)BossQuestBattleDamageCalculator.CalcReducedDamage( esc.enemy_ship_info, EnemyShipInfo.DEFENSE_TYPE.SKILL , value );
							esc.ApplyDamage( value );

							FollowerDamageSprite	damage_sp = gameObject.AddComponent< FollowerDamageSprite >();
							Vector3				damage_pos = BossQuestCameraManager.Instance.WorldToScreenPoint( esc.GetCollisionCenter() );
							damage_sp.Init( damage_pos , value , 1.25f );
						}
						else
						{
							int	value = data.value_1;
							// Example: NowHP 8000 with value_1 25 gives 8000 * 0.25 = 2000 before
							// reduction.
							int apply_damage = (int)( esc.NowHP * ( value * 0.01f ) );
							apply_damage	= (int)BossQuestBattleDamageCalculator.CalcReducedDamage( esc.enemy_ship_info, EnemyShipInfo.DEFENSE_TYPE.SKILL , apply_damage );
							esc.ApplyDamage( apply_damage );
						}
					}
					step = STEP.WAIT;
					break;
				}
				break;

			case STEP.WAIT:
				// One frame passes between the damage and FinishSkill.
				step = STEP.END; 
				break;

			case STEP.END:
				FinishSkill();
				Object.Destroy( this );
				break;
			}
		}
	}
}
