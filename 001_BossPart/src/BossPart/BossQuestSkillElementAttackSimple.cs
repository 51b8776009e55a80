/*
 * Runs an elemental attack skill on one enemy ship as a per-frame state machine in Update. With
 * several live ships, manual play puts a tappable marker on each ship through CreateMaker, and the
 * tap reaches OnTapTarget. Auto play takes the first live boss instead, and a lone ship is taken
 * directly. After the cut-in, damage is registered and either an effect object or a bullet
 * component is launched. The SHOT step waits for that object to disappear, applying the damage
 * itself in the effect case, and then the component removes itself. target_obj_list and
 * target_ship_list are filled in the same order, so one index links a marker to its ship.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart
{
	public class BossQuestSkillElementAttackSimple : BossQuestSkillBase
	{
		/// <summary>
		/// Current state. WAIT has no case in Update, so the skill idles there until OnTapTarget
		/// moves it to CUTIN.
		/// </summary>
		private STEP	step		= STEP.INIT;

		/// <summary>
		/// Marker ring objects, one per candidate ship in manual targeting. An entry stays in the
		/// list even after its marker is destroyed, so index i still matches target_ship_list[i].
		/// </summary>
		private List<GameObject> target_obj_list = new List<GameObject>();
		/// <summary>
		/// Candidate ships in marker order. OnTapTarget switches off colliders on these ships, and
		/// END switches them back on.
		/// </summary>
		private List<BossEnemyShipControl> target_ship_list = new List<BossEnemyShipControl>();
		/// <summary>
		/// The chosen ship. CalcDamage, CheckLastDamage and every later step read it, so it must be
		/// set before the cut-in starts.
		/// </summary>
		private GameObject target_ship;

		/// <summary>
		/// Bullet component added to the player ship for the bullet-type effect ids. SHOT treats it
		/// becoming null as the end of the shot.
		/// </summary>
		private BossShotElementBullet seb = null;
		/// <summary>
		/// Effect instance for the other effect ids. It is destroyed after its particle lifetime,
		/// and SHOT applies damage once it reads null. is_effect_obj picks which of the two objects
		/// SHOT waits for.
		/// </summary>
		private GameObject effect_obj = null;
		private bool is_effect_obj = false;

		enum STEP
		{
			WAIT,
			INIT,
			SELECT_TARGET,
			TARGET_CLOSE,
			CUTIN,
			SHOT,
			CHECK_RECOVER,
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
		}

		public override void Update()
		{
			base.Update();

			BossEnemyShipControl	esc;

			switch( step )
			{
			case STEP.INIT:
				// More than one ship: dead ships and ships still arriving are skipped. Auto play
				// takes the first boss found. Manual play gives every remaining ship a marker and
				// falls through to WAIT below to await the tap.
				if( BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList.Count > 1 )
				{
					foreach( BossEnemyShip es in BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList )
					{
						esc = es.ship.GetComponent< BossEnemyShipControl >();
						if( esc.IsDead() || esc.GetComponent< BossEnemyShipAiBase >().IsComingInStage() )
						{
							continue;
						}
						if( MissionAutoManager.IsAutoPlay )
						{
							if( esc.IsBoss )
							{
								target_ship_list.Add( esc );
								target_ship = esc.gameObject;

								CheckLastDamage();

								SoundManager.PlaySound( "se_1029" , true );
								step = STEP.SELECT_TARGET;
								return;
							}
						}
						else
						{
							Vector3		pos3d = esc.GetCollisionCenter();
							Element.ELEMENT	elem	= Element.GetElement( battle_party_data.quest_skill_data.element );
							CreateMaker( esc.gameObject , pos3d , elem );

							// Outside the normal tutorial type, with more than two ships, the
							// marker just added for the boss is destroyed, so the boss has no
							// tappable marker. The boss ship is still added to target_ship_list,
							// which keeps the two lists aligned.
							if( BaseSingleton<MissionBattleWork>.Instance.tutorial_type != MissionBattleWork.TUTORIAL_TYPE.NORMAL &&	esc.IsBoss && BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList.Count > 2 )
							{
								Object.Destroy( target_obj_list[target_obj_list.Count-1].transform.parent.gameObject );
							}
							target_ship_list.Add( esc );
						}
					}
				}
				else if( BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList.Count > 0 )
				{
					// Exactly one ship: it becomes the target at once and gets no marker.
					esc = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[0].EnemyShipControl;
					target_ship_list.Add( esc );
					target_ship = esc.gameObject;

					CheckLastDamage();

					SoundManager.PlaySound( "se_1029" , true );
					step = STEP.SELECT_TARGET;
					break;
				}
				// Reached after the manual marker loop, after an auto-play loop that found no
				// boss, or with no ships at all. The skill then sits in WAIT.
				SoundManager.PlaySound( "se_1029" , true );
				step = STEP.WAIT;
				break;

			case STEP.SELECT_TARGET:
				// target_ship is already set on the single-ship and auto-play paths. Any markers
				// play their close animation and are destroyed one second later.
				if( target_ship != null )
				{
					foreach( GameObject o in target_obj_list )
					{
						GameObject			ring_obj = o.transform.parent.gameObject;
						Animation			anim = ring_obj.GetComponent< Animation >();
						anim.Play( "target_close" );
						Object.Destroy( o.transform.parent.gameObject , 1.0f );
					}
					target_obj_list.Clear();
					step = STEP.TARGET_CLOSE;
				}
				break;

			case STEP.TARGET_CLOSE:
				// The cut-in starts one frame after the markers close. OnTapTarget skips this step
				// and the previous one by starting the cut-in itself.
				StartCutin();
				step = STEP.CUTIN;
				break;

			case STEP.CUTIN:
				if( IsFinishCutin() )
				{
					// The damage is registered with AttackDamageManager, and its id is handed to
					// the bullet path. In the normal tutorial type the player ship also gets
					// SetInvincible with the damage and target, as in CheckLastDamage.
					int		damage = CalcDamage();
					Element.ELEMENT elem = Element.GetElement( battle_party_data.quest_skill_data.element );
					int damage_id = AttackDamageManager.Instance.AddAttackDamageObject( new AttackDamageObject( damage , this.gameObject , target_ship ) );

					if( BaseSingleton<MissionBattleWork>.Instance.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.NORMAL )
					{
						BossEnemyShipControl es = target_ship.GetComponent< BossEnemyShipControl >();
						BossQuestBattleManager.Instance.player_ship.GetComponent< BossShipControl >().SetInvincible( damage , es );
					}

					float life_time = 0.0f;
					// effect_id picks the presentation. r1002, g1002 and b1002 use the element
					// prefab from CreateEffectObject. The five listed bullet ids launch a
					// BossShotElementBullet. Any other id loads a prefab named after the id from
					// the NewEffect folder.
					switch( battle_party_data.quest_skill_data.effect_id )
					{
					case "r1002":
					case "g1002":
					case "b1002":
						esc = target_ship.GetComponent< BossEnemyShipControl >();
						effect_obj = CreateEffectObject( elem , esc.GetCollisionCenter() );
						is_effect_obj = true;
						life_time = BossEffectManager.Instance.GetParticleLifeTime( effect_obj );
						Object.Destroy( effect_obj , life_time );
						break;

					case "r1001":
					case "g1001":
					case "b1001":
					case "b1003":
					case "b1005":
						seb = CreateEllementBullet( elem , damage_id , battle_party_data.quest_skill_data.effect_id );
						break;

					default:
						Debug.Log( battle_party_data.quest_skill_data.effect_id );
						esc = target_ship.GetComponent< BossEnemyShipControl >();
						effect_obj = ResourceLoader.Load< GameObject >( "Effects/skill_effect/Prefabs/NewEffect/" + battle_party_data.quest_skill_data.effect_id , true , false );
						effect_obj = GameObject.Instantiate( effect_obj ) as GameObject;

						effect_obj.transform.position = esc.GetCollisionCenter();
						is_effect_obj = true;
						life_time = BossEffectManager.Instance.GetParticleLifeTime( effect_obj );
						Object.Destroy( effect_obj , life_time );
						break;
					}


					// Effect objects are moved under the target ship's parent and placed at its
					// collision centre. The blue ice clone also turns its "ice" child toward the
					// camera.
					if( is_effect_obj )
					{
						esc = target_ship.GetComponent< BossEnemyShipControl >();
						effect_obj.transform.parent = target_ship.transform.parent;
						effect_obj.transform.position = esc.GetCollisionCenter();
						if( effect_obj.name == "skill_c_ba00(Clone)" )
						{
							Transform t = effect_obj.transform.Find( "ice" );
							if( t != null )
							{
								t.LookAt( BossQuestCameraManager.Instance.main_camera.transform.position );
							}
						}

						// A ray from the camera toward the ship centre collects all hits, and the
						// effect moves to the nearest hit on layer 28. For example, layer-28 hits
						// at distances 12 and 7 leave the effect at the hit 7 away. With no such
						// hit it stays at the centre.
						Vector3 to_e = esc.GetCollisionCenter();
						Vector3 c_pos = BossQuestCameraManager.Instance.main_camera.transform.position;
						Ray r = new Ray();
						r.origin = c_pos;
						r.direction = ( to_e - c_pos ).normalized;
						RaycastHit[] hits = Physics.RaycastAll( r );
						if( hits.Length > 0 )
						{
							float min = float.MaxValue;
							foreach( RaycastHit rh in hits )
							{
								if( rh.collider.gameObject.layer == 28 )
								{
									if( rh.distance < min )
									{
										effect_obj.transform.position = rh.point;
										min = rh.distance;
									}
								}
							}
						}
					}
					step = STEP.CHECK_RECOVER;
				}
				break;

			case STEP.CHECK_RECOVER:
				// FinishSkill runs here, before the shot has ended. The state machine still goes
				// on to SHOT and END.
				FinishSkill();

				if( battle_party_data.quest_skill_data.target_type_2 == BattlePartyData.QuestSkillData.TARGET_TYPE.SELF )
				{
					GameObject	player_ship;
					player_ship = BossQuestBattleManager.Instance.player_ship;
					BossShipControl ship = player_ship.GetComponent< BossShipControl >();
					// ATTACK_HP_RECOVER adds value_2 as a flat amount. Any other category with a
					// self target adds value_2 times 0.01, truncated to long: NowHP 1000 with
					// value_2 250 becomes 1002.
					if( battle_party_data.quest_skill_data.skill_category_id == BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK_HP_RECOVER )
					{
						ship.NowHP = ( ship.NowHP + battle_party_data.quest_skill_data.value_2 );
					}
					else
					{
						ship.NowHP = (long)( ship.NowHP + battle_party_data.quest_skill_data.value_2 * 0.01f );
					}
					ship.SetGaugeHp( ship.NowHP );
					step = STEP.SHOT;
				}
				else
				{
					step = STEP.SHOT;
				}
				break;

			case STEP.SHOT:
				// Effect path: effect_obj reads null once its timed Destroy has run, and only then
				// is damage recomputed, applied and shown as a floating number. Bullet path: the
				// step waits until the bullet component has been removed.
				if( is_effect_obj )
				{
					esc = target_ship.GetComponent< BossEnemyShipControl >();
					if( effect_obj == null )
					{
						int	apply_damage = CalcDamage();
						esc.ApplyDamage( apply_damage );

						FollowerDamageSprite	damage_sp = gameObject.AddComponent< FollowerDamageSprite >();
						Vector3				damage_pos = BossQuestCameraManager.Instance.WorldToScreenPoint( esc.GetCollisionCenter() );
						damage_sp.Init( damage_pos , apply_damage , 1.25f );

						step = STEP.END;
					}
				}
				else
				{
					if( seb == null )
					{
						step = STEP.END;
					}
				}
				break;

			case STEP.END:
				
				// Turns the ShipCollider child and every BoxCollider back on for candidate ships,
				// undoing what OnTapTarget turned off, before the component destroys itself.
				foreach( BossEnemyShipControl esc2 in target_ship_list )
				{
					if( target_ship != esc2 )
					{
						esc2.transform.FindChild( "ShipCollider" ).gameObject.SetActive( true );
						BoxCollider[] colliders = esc2.GetComponentsInChildren< BoxCollider >();
						for( int i = 0 ; i < colliders.Length ; i ++ )
						{
							colliders[ i ].enabled = true;
						}
					}
				}
				Object.Destroy( this );
				break;
			}
		}

		/// <summary>
		/// Registers damage against target_ship with AttackDamageManager ahead of the cut-in. In
		/// the normal tutorial type it also passes the damage to the player ship's SetInvincible.
		/// It needs target_ship set and is called for auto-play, single-ship and tapped-boss
		/// targets.
		/// </summary>
		void CheckLastDamage()
		{
			int damage = CalcDamage();
			int damage_id = AttackDamageManager.Instance.AddAttackDamageObject( new AttackDamageObject( damage , this.gameObject , target_ship ) );

			if( BaseSingleton<MissionBattleWork>.Instance.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.NORMAL )
			{
				BossEnemyShipControl es = target_ship.GetComponent< BossEnemyShipControl >();
				BossQuestBattleManager.Instance.player_ship.GetComponent< BossShipControl >().SetInvincible( damage , es );
			}
		}

		/// <summary>
		/// Base CalcDamage for the current target, so target_ship must already be set.
		/// </summary>
		int CalcDamage()
		{
			BossEnemyShipControl esc = target_ship.GetComponent< BossEnemyShipControl >();
			return CalcDamage( esc );
		}

		/// <summary>
		/// Builds one tappable marker under the HUD panel at the ship's screen position and tints
		/// its three outline sprites by element, white for other elements. The Button child's click
		/// goes to OnTapTarget with that child as the argument. The Button child is what enters
		/// target_obj_list, so its parent is the marker root that callers destroy.
		/// </summary>
		void CreateMaker( GameObject ship_obj , Vector3 pos3d , Element.ELEMENT element )
		{
			Vector3 pos2d = BossQuestCameraManager.Instance.WorldToScreenPoint( pos3d );
			GameObject reso = ResourceLoader.Load< GameObject >( "Prefabs/SpriteAnimation/target01" , false , false );
			GameObject marker = (GameObject)Object.Instantiate( reso );
			GameObject panel = GameObject.Find( BossHudManager.panel_path );
			marker.transform.parent = panel.transform;
			marker.transform.localScale = Vector3.one;
			marker.transform.localPosition = pos2d;

			UISprite sprite1 = marker.transform.FindChild( "Button/target_main_Group/target_main_outline" ).GetComponent< UISprite >();
			UISprite sprite2 = marker.transform.FindChild( "target_sub1_1_Group/target_sub1_1_outline" ).GetComponent< UISprite >();
			UISprite sprite3 = marker.transform.FindChild( "target_sub1_2_Group/target_sub1_2_outline" ).gameObject.GetComponent< UISprite >();

			Color about_color;
			switch( element )
			{
			case Element.ELEMENT.RED:
				about_color = new Color( 1.0f , 0.2f , 0.4f );
				break;
			case Element.ELEMENT.GREEN:
				about_color = new Color( 0.0f , 1.0f , 0.4f );
				break;
			case Element.ELEMENT.BLUE:
				about_color = new Color( 0.2f , 0.6f , 1.0f );
				break;
			default:
				about_color = new Color( 1.0f , 1.0f , 1.0f );
				break;
			}
			sprite1.color = about_color;
			sprite2.color = about_color;
			sprite3.color = about_color;

			GameObject ring_object = marker.transform.FindChild( "Button" ).gameObject;

			UIButton button;
			button = ring_object.GetComponent< UIButton >();
			List< EventDelegate > event_list = new List< EventDelegate >();

			EventDelegate	d = new EventDelegate();
			d.target = this;
			d.methodName = "OnTapTarget";
			event_list.Add( d );

			// The delegate's first parameter is filled with the ring object, so a tap passes that
			// object to OnTapTarget(GameObject).
			EventDelegate.Parameter p = d.parameters[ 0 ];
			p.obj = ring_object;			

			button.onClick = event_list;
			target_obj_list.Add( ring_object );
			// The open animation plays once, then the AlwaysAnimation callback switches the marker
			// to the looping idle animation.
			Animation anim = marker.GetComponent< Animation >();
			anim.wrapMode = WrapMode.Once;
			anim.Play( "target01_open_Boss" );
			( marker.AddComponent< AlwaysAnimation >() ).SetCountStart(delegate() {
				anim.wrapMode = WrapMode.Loop;
				anim.Play( "target01_Idle_Boss" );
				( marker.AddComponent< AlwaysAnimation >() ).SetCountStart(null);
			});
			reso = null;
		}
		
		/// <summary>
		/// Walks markers and ships by their shared index. The tapped marker's ship becomes the
		/// target and the cut-in starts at once; CheckLastDamage runs only for a boss. Every other
		/// candidate ship has its ShipCollider and box colliders disabled until END. All markers
		/// are destroyed, skipping ones already gone.
		/// </summary>
		void OnTapTarget( GameObject go )
		{
			int index = 0;
			foreach( GameObject o in target_obj_list )
			{
				if( o == go )
				{
					target_ship = target_ship_list[ index ].gameObject;
					if( target_ship_list[ index ].IsBoss )
					{
						CheckLastDamage();
					}
					StartCutin();

					step = STEP.CUTIN;
				}
				else
				{
					target_ship_list[ index ].transform.FindChild( "ShipCollider" ).gameObject.SetActive( false );
					BoxCollider[] colliders = target_ship_list[ index ].GetComponentsInChildren< BoxCollider >();
					for( int i = 0 ; i < colliders.Length ; i ++ )
					{
						colliders[ i ].enabled = false;
					}
				}
				if( o != null )
				{
					Object.Destroy( o.transform.parent.gameObject );
				}
				index ++;
			}
			target_obj_list.Clear();
		}

		/// <summary>
		/// Instantiates the element's prefab and plays its 3D sound at pos. Any element other than
		/// red, green or blue yields null.
		/// </summary>
		GameObject CreateEffectObject( Element.ELEMENT elem , Vector3 pos )
		{
			GameObject effect = null;
			GameObject reso = null;
			switch( elem )
			{
			case Element.ELEMENT.RED:
				reso = BossEffectManager.Instance.prf_skill_c_ra00;
				effect = GameObject.Instantiate( reso ) as GameObject;
				SoundManager.Play3DSound( "se_1010" , pos, true );
				break;
			case Element.ELEMENT.GREEN:
				reso = BossEffectManager.Instance.prf_skill_c_ga03;
				effect = GameObject.Instantiate( reso ) as GameObject;
				SoundManager.Play3DSound( "se_1005" , pos, true );
				break;
			case Element.ELEMENT.BLUE:
				reso = BossEffectManager.Instance.prf_skill_c_ba00;
				effect = GameObject.Instantiate( reso ) as GameObject;
				SoundManager.Play3DSound( "se_1006" , pos, true );
				break;
			}
			reso = null;
			return effect;
		}

		/// <summary>
		/// Adds the bullet to the player ship, aimed at target_ship, with the element's bullet type
		/// and the damage id from CUTIN. The other Init arguments are the same for every element.
		/// </summary>
		BossShotElementBullet CreateEllementBullet( Element.ELEMENT elem , int ado_id , string effect_id )
		{
			BossShotElementBullet seb = null;
			GameObject player_ship = BossQuestBattleManager.Instance.player_ship;
			seb = player_ship.AddComponent< BossShotElementBullet >();
			switch( elem )
			{
			case Element.ELEMENT.RED:
				seb.Init( 0 , target_ship , AttackObject.TYPE.BULLET_RED , -1 , Element.ELEMENT.RED , 1 , ado_id , effect_id );
				break;
			case Element.ELEMENT.GREEN:
				seb.Init( 0 , target_ship , AttackObject.TYPE.BULLET_GREEN , -1 , Element.ELEMENT.GREEN , 1 , ado_id , effect_id );
				break;
			case Element.ELEMENT.BLUE:
				seb.Init( 0 , target_ship , AttackObject.TYPE.BULLET_BLUE , -1 , Element.ELEMENT.BLUE , 1 , ado_id , effect_id );
				break;
			}
			return seb;
		}
	}
}
