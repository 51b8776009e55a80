/*
 * Runs the player's ship in the boss battle. Init hands setup to the base class, then places four
 * pin objects around the collision capsule and ties each one to the ship's Rigidbody with a
 * SpringJoint; BreakPin later releases those joints so gravity takes over. ShotBullet, ShotMissile
 * and ShotTargetBullet add short-lived shooter components to the same GameObject. Those components
 * call back into CreateBullet or CreateHomingMissile, which spawn projectiles and register them
 * with BossAttackObjectManager. ApplyDamage and RecoveryHp wrap the base HP logic with the
 * invincible flag and a zero-HP replacement, and push each result to the HP gauge that Start looks
 * up. The SetInvincible overloads derive invincible and isAnnihilate from the target's HP and the
 * number of enemies still alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MissionBattle.UI;

namespace BossPart
{
	public class BossShipControl : BossShipControlBase
	{
		/// <summary>
		/// HP gauge. Start finds it by name if it is not already assigned. ApplyDamage, RecoveryHp
		/// and SetGaugeHp write to it, so they depend on Start having run first.
		/// </summary>
		private MissionBattleHPGaugeHandler playerGauge;
		
		/// <summary>
		/// Pin objects in the order front, back, left, right. Each one carries a SpringJoint that
		/// holds the ship's body in place until BreakPin releases it.
		/// </summary>
		private GameObject[] spring;

		/// <summary>
		/// When set, ApplyDamage, RecoveryHp and PreRecoveryHp return without touching HP.
		/// </summary>
		private bool invincible = false;
		/// <summary>
		/// Only the two target-based SetInvincible overloads set this. While it is true, both of
		/// them return at once, so it stays set until Init or InitAnnhilate clears it.
		/// </summary>
		private bool isAnnihilate = false;
		private float shot_timer;
		
		public bool IsInvincible
		{
			get { return this.invincible; }
		}
		
		public bool IsAnnnhilate
		{
			get { return this.isAnnihilate; }
		}

		public void Init(int _index, BossBattleShipInfo _battle_ship_info, int bulletType, float _vector)
		{
			// Passes _vector on to the base; bulletType is not used here.
			base.Init(_index, _battle_ship_info, _vector, true);

			spring = new GameObject[4];
			
			// The pins are found by path under the ship's parent object, so they must be direct
			// children of that parent named FrontPin, BackPin, LeftPin and RightPin.
			var ship_name = battle_ship_info.obj_ship.transform.parent.gameObject.name;

			spring[0] = GameObject.Find(string.Format("{0}/FrontPin", ship_name));
			spring[1] = GameObject.Find(string.Format("{0}/BackPin", ship_name));
			spring[2] = GameObject.Find(string.Format("{0}/LeftPin", ship_name));
			spring[3] = GameObject.Find(string.Format("{0}/RightPin", ship_name));
			
			// Pins are offset from the collision center along world axes, not the ship's rotated
			// axes. Front and back sit half the capsule height away on z, left and right sit twice
			// the radius away on x. Example: center (0,0,0), r=1, h=4 gives front (0,0,2), back
			// (0,0,-2), left (-2,0,0) and right (2,0,0).
			CapsuleCollider capsuleCollider = battle_ship_info.hit_obj.GetComponent<CapsuleCollider>();
			Vector3 pos = GetCollisionCenter();
			float r = capsuleCollider.radius;
			float h = capsuleCollider.height;

			// Pin位置初期化
			Vector3 p = spring[0].transform.position;
			// Each pin starts from the collision center, so only one axis differs from it.
			p = pos;
			p.z = pos.z + h * 0.5f;
			spring[0].transform.position = p;		// 前
			
			p = spring[1].transform.position;
			p = pos;
			p.z = pos.z - h * 0.5f;
			spring[1].transform.position = p;		// 後
			
			p = spring[2].transform.position;
			p = pos;
			p.x = pos.x - r * 2;
			spring[2].transform.position = p;		// 左

			p = spring[3].transform.position;
			p = pos;
			p.x = pos.x + r * 2;
			spring[3].transform.position = p;		// 右
			
			// All four joints pull the same Rigidbody toward their pins with spring 300, damper
			// 100 and maxDistance 0. This keeps the ship centered among them until connectedBody
			// is cleared.
			for( int i = 0; i < this.spring.Length; i++ )
			{
				SpringJoint spj = spring[i].GetComponent<SpringJoint>();
				spj.connectedBody = battle_ship_info.obj_ship.GetComponent<Rigidbody>();
				spj.spring = 300.0f;
				spj.damper = 100.0f;
				spj.maxDistance = 0.0f;
			}
			
			// Both flags are cleared so a reinitialized ship starts vulnerable and not in the
			// annihilate state.
			SetInvincible( false );
			
			isAnnihilate = false;
		}

		/// <summary>
		/// Tolerates a null pin array and skips missing pins. It then turns on gravity and makes
		/// this object's Rigidbody non-kinematic so physics moves it, and sets the ship fully
		/// opaque.
		/// </summary>
		public override void BreakPin()
		{
			// Springの解除
			if( spring != null )
			{
				for( int i=0; i<spring.Length; i++ )
				{

					if( spring[i]==null)continue;

					SpringJoint spj = spring[i].GetComponent<SpringJoint>();
					spj.connectedBody = null;
				}
			}

			// 重力ON & Rigidbodyを有効化
			Rigidbody rb = base.gameObject.GetComponent<Rigidbody>();
			rb.useGravity = true;
			rb.isKinematic = false;
			
			this.battle_ship_info.SetAlpha(1.0f);
		}
		
		/// <summary>
		/// Each type instantiates its prefab, parents it under attack_object and adds the behaviour
		/// component for that type. After the switch, the object is positioned, given vel if the
		/// prefab has a Rigidbody, and registered with the manager. Normal bullets choose the
		/// player or enemy prefab by comparing index with GetMyIndex, but normal missiles compare
		/// index with 0. Red, blue and green bullets share the magic prefab and differ only in the
		/// added component.
		/// </summary>
		public GameObject CreateBullet( int index,
										Vector3 pos,
										Vector3 vel,
										AttackObject.TYPE type,
										GameObject[] ignore_object,
										bool is_upper,
										int ado_id
								  )
		{
			GameObject attackObj = null;
			
			switch( type )
			{
			case AttackObject.TYPE.BULLET_NORMAL:		// 通常弾
				if( index == BossBattleSceneManager.Instance.GetMyIndex() )
				{
					attackObj = (GameObject)GameObject.Instantiate( BossAttackObjectManager.Instance.prefab_normal_bullet_player );
				} else {
					attackObj = (GameObject)GameObject.Instantiate( BossAttackObjectManager.Instance.prefab_normal_bullet_enemy );
				}
				attackObj.transform.parent = BossAttackObjectManager.Instance.attack_object.transform;
				BossNormalBullet nb = attackObj.AddComponent<BossNormalBullet>();
				nb.Init( index, ignore_object );
				break;
				
			case AttackObject.TYPE.BULLET_RED:			// 赤弾
				attackObj = (GameObject) GameObject.Instantiate( BossAttackObjectManager.Instance.prefab_bullet_magic );
				attackObj.transform.parent = BossAttackObjectManager.Instance.attack_object.transform;
				attackObj.AddComponent<BossRedBullet>();
				break;
				
			case AttackObject.TYPE.BULLET_BLUE:			// 青弾
				attackObj = (GameObject) GameObject.Instantiate( BossAttackObjectManager.Instance.prefab_bullet_magic );
				attackObj.transform.parent = BossAttackObjectManager.Instance.attack_object.transform;
				attackObj.AddComponent<BossBlueBullet>();
				break;
				
			case AttackObject.TYPE.BULLET_GREEN:		// 緑弾
				attackObj = (GameObject) GameObject.Instantiate( BossAttackObjectManager.Instance.prefab_bullet_magic );
				attackObj.transform.parent = BossAttackObjectManager.Instance.attack_object.transform;
				attackObj.AddComponent<BossGreenBullet>();
				break;
			
			// is_upper and ado_id reach the projectile only through this missile branch; the
			// bullet branches ignore them.
			case AttackObject.TYPE.MISSILE_NORMAL:		// 通常クレイモア
				if( index == 0 )
				{
					attackObj = (GameObject)GameObject.Instantiate( BossAttackObjectManager.Instance.prefab_normal_missile_player );
				} else {
					attackObj = (GameObject)GameObject.Instantiate( BossAttackObjectManager.Instance.prefab_normal_missile_enemy );
				}
				attackObj.transform.parent = BossAttackObjectManager.Instance.attack_object.transform;
				BossNormalMissile nm = attackObj.AddComponent<BossNormalMissile>();
				nm.Init( index, ignore_object, is_upper, ado_id );
				break;
				
			case AttackObject.TYPE.MISSILE_HOMING:		// 追尾クレイモア
				break;
			default:
				break;
			}

			attackObj.transform.position = pos;
			Rigidbody rigidBody = attackObj.GetComponent<Rigidbody>();
			
			if (rigidBody != (Rigidbody)null)
			{
				rigidBody.velocity = vel;
			}
			BossAttackObjectManager.Instance.Add( attackObj );

			return attackObj;
		}

		/// <summary>
		/// For index 0, the missile reuses the first inactive object in AttackObjectList,
		/// re-enabling its SphereCollider and ConstantForce, or else instantiates the white missile
		/// prefab. It is then colored by tmc and given a trail effect. Other indices get a fresh
		/// enemy missile prefab with no color or effect. Every call adds a new BossHomingMissile
		/// component, including on a reused object.
		/// </summary>
		public GameObject CreateHomingMissile(	int index,
												Vector3 pos,
												Vector3 vel,
												Vector3 target_offset,
												int target_ship_id,
												bool is_upper,
												int ado_id,
												Element.ELEMENT tmc
										   )
		{
			GameObject attackObj = null;
			if( index == 0 )
			{
				attackObj = BossAttackObjectManager.Instance.AttackObjectList.Where( go => go != null && !go.activeSelf ).FirstOrDefault();
				if( attackObj == null ) {
					attackObj = (GameObject)GameObject.Instantiate( BossAttackObjectManager.Instance.prefab_normal_missile_white );
				} else {
					attackObj.SetActive(true);
					attackObj.GetComponent<SphereCollider>().enabled = true;
					attackObj.GetComponent<ConstantForce>().enabled = true;
				}
				BossAttackObjectManager.SetAttackObjectColor( attackObj, tmc );
				
				GameObject attackEffect = null;
				// Fever or burst state takes priority over the element, so all three colors share
				// the same effect then.
				if( BossFeverGauge.Instance.IsFever() || BossFeverGauge.Instance.IsBurst() )
				{
					attackEffect = (GameObject)GameObject.Instantiate( BossAttackObjectManager.Instance.prf_attack_effect_f );
				} else {
					switch( tmc )
					{
					case Element.ELEMENT.RED:
						attackEffect = (GameObject)GameObject.Instantiate( BossAttackObjectManager.Instance.prf_attack_effect_r );
						break;
					case Element.ELEMENT.GREEN:
						attackEffect = (GameObject)GameObject.Instantiate( BossAttackObjectManager.Instance.prf_attack_effect_g );
						break;
					case Element.ELEMENT.BLUE:
						attackEffect = (GameObject)GameObject.Instantiate( BossAttackObjectManager.Instance.prf_attack_effect_b );
						break;
					}
				}
				// The effect is parented at the missile's origin so the trail follows it.
				attackEffect.transform.parent = attackObj.transform;
				attackEffect.transform.localPosition = Vector3.zero;
				
				TrailRenderer tr = attackEffect.GetComponent<TrailRenderer>();
				// With autodestruct on, the TrailRenderer destroys the effect object once the
				// trail has been idle. A reused missile therefore does not keep piling up old
				// effects.
				tr.autodestruct = true;

			} else {
				attackObj = (GameObject)GameObject.Instantiate( BossAttackObjectManager.Instance.prefab_normal_missile_enemy );
			}
			attackObj.transform.parent = BossAttackObjectManager.Instance.attack_object.transform;
			BossHomingMissile hm = attackObj.AddComponent<BossHomingMissile>();
			
			
			// 回避のため無視するオブジェクトリストの作成
			List<GameObject> enemy_ignore_list = new List<GameObject>();
			
			// The ignore list holds this ship's hit object plus every enemy ship except the
			// target, so the missile passes through the others. If target_ship_id matches no ship,
			// only the own hit object is added.
			enemy_ignore_list.Add(	battle_ship_info.hit_obj );
			
			var enemy_ship = BossEnemyShipManager2.Instance.SearchEnemeyShip( target_ship_id );
			foreach( BossEnemyShip e in BossEnemyShipManager2.Instance.EnemyShipList )
			{
				if( enemy_ship != null && enemy_ship.ship != e.ship )
				{
					enemy_ignore_list.Add( e.ship );
				}
			}
			hm.Init( index, enemy_ignore_list.ToArray(), target_ship_id, vel, target_offset, is_upper, ado_id );
			
			attackObj.transform.position = pos;
			// The Contains check stops a reused pooled object from being registered a second time.
			if( !BossAttackObjectManager.Instance.AttackObjectList.Contains( attackObj ) )
			{
				BossAttackObjectManager.Instance.Add( attackObj );
			}

			return attackObj;
		}
		
		/// <summary>
		/// Returns without firing while is_def0 is set. Otherwise the added component does the
		/// firing over the following frames and then removes itself.
		/// </summary>
		public void ShotBullet( int index, GameObject target, AttackObject.TYPE bullet_type, int bullet_num = 3 )
		{
			if( this.is_def0		// フィジカルガード中は通常攻撃を行わない
			)
			{
				return;
			}
			
			BossShotNormalBullet snb = this.gameObject.AddComponent<BossShotNormalBullet>();
			snb.Init( index, target, bullet_type, bullet_num );
		}
		
		/// <summary>
		/// Also blocked by is_def0. Integer Random.Range(0,10) returns 0 to 9, so each type is
		/// chosen half the time. Values 0 to 4 pick BossShotNormalMissile with an arrival time of
		/// 0; values 5 to 9 pick BossShotNormalMissile2 with the caller's arrival_time.
		/// </summary>
		public void ShotMissile( int index, GameObject target, AttackObject.TYPE missile_type, float arrival_time )
		{
			if( this.is_def0		// フィジカルガード中は通常攻撃を行わない
			)
			{
				return;
			}
			
			int r = UnityEngine.Random.Range( 0,10 );
			if( r < 5) {
				BossShotNormalMissile snm = this.gameObject.AddComponent<BossShotNormalMissile>();
				snm.Init( index, target, missile_type, 0 );
			} else {
				BossShotNormalMissile2 snm = this.gameObject.AddComponent<BossShotNormalMissile2>();
				snm.Init( index, target, missile_type, arrival_time );
			}
		}

		
		/// <summary>
		/// Only raises is_def0. Update clears it again once def0_time passes 5 seconds, and a
		/// second call during that time changes nothing.
		/// </summary>
		public void MoveDef0( GameObject target )
		{
			if( this.is_def0 )		// フィジカルガード中の場合はスキップ
			{
				return;
			}
		
			this.is_def0 = true;
		}
		
		
		//--------------------------------------------------
		// 回避行動２( 横移動 )
		//--------------------------------------------------
		public void MoveDef1( GameObject target, int no_collision_index )
		{
			// Ignored unless status is NORMAL. It stores the current local position in anim_offset
			// and plays "kaihi" when CheckSide returns 1, otherwise "kaihi_R". It then enters
			// MOVE, which Update ends after MOVE_TIME seconds.
			if( this.status != BossShipControlBase.STATUS.NORMAL )	// 通常状態以外の場合はスキップ
			{
				return;
			}
			
			Animation anim = this.gameObject.GetComponent<Animation>();
			
			this.anim_offset = this.gameObject.transform.localPosition;

			int side = CheckSide( this.gameObject, target );
			if( side > 0 ) {
				anim.Play( "kaihi" );
			} else {
				anim.Play( "kaihi_R" );
			}
			
			this.status = BossShipControlBase.STATUS.MOVE;
		}
		
		/// <summary>
		/// The Animation component is added here with both clips under the names MoveDef1 plays.
		/// playAutomatically is off, so neither clip runs until an evasion starts.
		/// </summary>
		public override void Awake()
		{
			base.Awake();
			Animation anim = this.gameObject.AddComponent<Animation>();
			if( anim != null )
			{
				anim.playAutomatically = false;
				
				AnimationClip anim_clip = AnimationManager.Instance.kaihi_l;
				anim.AddClip( anim_clip, "kaihi" );
				
				anim_clip = AnimationManager.Instance.kaihi_r;
				anim.AddClip( anim_clip, "kaihi_R" );
			}

			// バンドル　スクリプト実行
			PlayBundleScript( "OnMissionBossAwake" );
		}
		
		/// <summary>
		/// The gauge receives MaxHP before NowHP so the current value is set against the right
		/// maximum.
		/// </summary>
		void Start()
		{
			if( playerGauge == null ) {
				playerGauge = GameObject.Find("HP_Gauge").GetComponent<MissionBattleHPGaugeHandler>();
			}
			playerGauge.SetMaxHP(MaxHP);
			playerGauge.SetNowHP(NowHP);
			PlayBundleScript( "OnMissionBossStart" );
		}

		void StartHandler( string message )
		{
			DebugUtils.Log( "StartHandler" );
		}
		/// <summary>
		/// Puts status back to NORMAL, which ends a MOVE state before Update's timer would.
		/// </summary>
		void CompleteHandler( string message )
		{
			DebugUtils.Log( "CompleteHandler" );
			this.status = BossShipControlBase.STATUS.NORMAL;
		}
		
		public override void Update()
		{
			base.Update();
			
			if( this.is_def0 )
			{
				// def0_time counts up from zero while is_def0 holds. Past 5 s it resets to 0 and
				// the guard ends, so each guard lasts a little over 5 s of frames.
				def0_time += Time.deltaTime;
				if( this.def0_time > 5.0f )
				{
					this.def0_time = 0;
					// フィジカルガード解除
					this.is_def0 = false;
				}
			}
			
			//----------------------------------------
			// 回避行動
			//----------------------------------------
			if( this.status == BossShipControlBase.STATUS.MOVE )
			{

				BossBattleSceneManager bbsm = BossBattleSceneManager.Instance;
				
				// 弾の衝突フラグを解除
				int idx = ~this.index & 1;

				// idx is ~index & 1, which flips the low bit: index 0 gives 1 and index 1 gives 0.
				// The other side's normal bullets and missiles have their colliders switched off
				// on every frame of MOVE.
				bbsm.attack_object_manager.SetColliderEnable(	idx, AttackObject.TYPE.BULLET_NORMAL,  false );
				bbsm.attack_object_manager.SetColliderEnable(	idx, AttackObject.TYPE.MISSILE_NORMAL, false );
				
				this.move_time += Time.deltaTime;
				
				// After MOVE_TIME (5 s), this object's capsule collider is enabled and status
				// returns to NORMAL. move_time is reset so the next evasion is timed from zero.
				if( this.move_time > MOVE_TIME )
				{
					CapsuleCollider cc = this.gameObject.GetComponent<CapsuleCollider>();
					cc.enabled = true;
					move_time = 0;
					this.status = BossShipControlBase.STATUS.NORMAL;
					
					
				}
			}
		}
		
		void OnCollisionEnter(Collision collision)
		{
		}

		/// <summary>
		/// Projects the target's collision center to viewport space. The shot is refused with
		/// false, and nothing is registered, when x or y falls outside 0 to 1 or z is below 0.3.
		/// Example: (0.5, 0.5, 10) fires, (1.2, 0.5, 10) is refused. Otherwise a damage object is
		/// registered and its id goes to the shooter component, so the damage can be matched to the
		/// projectile later.
		/// </summary>
		public bool ShotTargetBullet( int index, GameObject target, AttackObject.TYPE bullet_type, Element.ELEMENT[] target_color, int bullet_num, int damage )
		{
			BossShipControlBase b_target = target.GetComponent<BossShipControlBase>();
			
			Vector3 collisionCenter = b_target.GetCollisionCenter();

			Vector3 target_pos = BossQuestCameraManager.Instance.WorldToViewPoint( collisionCenter );
			if( target_pos.z < 0.3f
			    || target_pos.x < 0.0f || target_pos.x > 1.0f
			    || target_pos.y < 0.0f || target_pos.y > 1.0f 
			) {
				return false;
			}
			
			AttackDamageObject attackObject = new AttackDamageObject(
				damage,
				this.gameObject,
				target
			);
			
			int ado_id = AttackDamageManager.Instance.AddAttackDamageObject( attackObject );
			
			// Tutorial対策( Flag
			BossEnemyShipControl esc = target.GetComponent<BossEnemyShipControl>();
			if( BaseSingleton<MissionBattleWork>.Instance.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.NORMAL )
			{
				this.SetInvincible( damage, esc );
			}

			// MISSILE_NORMAL becomes a homing missile shooter with all target colors. Every other
			// type becomes a target bullet shooter using only the first color.
			if( bullet_type != AttackObject.TYPE.MISSILE_NORMAL )
			{
				BossShotPlayerTargetBullet sptb = this.gameObject.AddComponent<BossShotPlayerTargetBullet>();
				sptb.Init( index, target, bullet_type, -1, target_color[0], 3, ado_id );
			} else {
				BossShotHomingMissile shm = this.gameObject.AddComponent<BossShotHomingMissile>();
				shm.Init( esc.ship_id, target_color, ado_id );
			}
			
			
			return true;
		}
		
		/// <summary>
		/// Ignored when dead or invincible. Ratio and HP are captured before base.ApplyDamage,
		/// which clamps at zero and, on reaching zero, has already run the OnMissionDead script.
		/// For the normal tutorial type, HP is restored and then set from Category102; otherwise it
		/// becomes 1.
		/// </summary>
		public override void ApplyDamage( long damage )
		{
			
			if(IsDead() || this.invincible)
			{
				return;
			}
			
			float preHpRatio = GetHpRatio();
			
			long preHp = NowHP;
			
			base.ApplyDamage( damage );
			
			if( NowHP <= 0 )
			{
				if( BaseSingleton<MissionBattleWork>.Instance.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.NORMAL )
				{
					NowHP = preHp;		// 一度戻してから再度減らす
					NowHP = (long)BossPartsSkillManager.Instance.Category102();		// カテゴリ102 : HP復旧		※HP値を直接操作する場合、減算使用してください
				} else {
					NowHP = 1;
				}
			}

			playerGauge.SetNowHP(NowHP);
			
			float curHpRatio = GetHpRatio();
			
			
			// HP残量が０になった場合は再生処理を行わない
			if( preHpRatio > 0.1f && curHpRatio <= 0.1f && NowHP > 0 )
			{
				SoundManager.PlaySound("se_1034", true);
			}
		}
		
		/// <summary>
		/// Same guards as ApplyDamage. The base adds HP and the setter clamps to MaxHP before the
		/// gauge is updated.
		/// </summary>
		public override void RecoveryHp( long addHp )
		{
			if(IsDead() || this.invincible)
			{
				DebugUtils.Log( "player is Dead or invincible.." );
				return;
			}
			
			base.RecoveryHp( addHp );
			
			if (this.NowHP > this.MaxHP)
			{
				NowHP = this.MaxHP;
			}
			
			playerGauge.SetNowHP(NowHP);
		}

		/// <summary>
		/// Changes HP like RecoveryHp but leaves the gauge alone; SetGaugeHp can show the value
		/// later.
		/// </summary>
		public void PreRecoveryHp( long addHp )
		{
			if(IsDead() || this.invincible)
			{
				DebugUtils.Log( "player is Dead or invincible.." );
				return;
			}

			base.RecoveryHp( addHp );
			if (this.NowHP > this.MaxHP)
			{
				NowHP = this.MaxHP;
			}
			
		}
		public void SetGaugeHp(long hp)
		{
			this.playerGauge.SetNowHP(hp);
		}
		
		/// <summary>
		/// With more than one enemy alive, both flags are set only in a boss phase whose end
		/// condition is 2, against a boss, when damage reaches the boss's HP; otherwise both are
		/// cleared. With one enemy or none, isAnnihilate follows whether damage reaches the
		/// target's HP, and invincible also needs a boss. Example: one non-boss left with 50 HP,
		/// damage 60, gives isAnnihilate true and invincible false.
		/// </summary>
		public void SetInvincible( int damage, BossEnemyShipControl esc )
		{
		
			if( IsAnnnhilate )
			{
				// 全滅フラグの場合は処理を行わない
				return;
			}
		
			if( BaseSingleton<BossEnemyShipManager2>.Instance.AlivalEnemyCount > 1 )
			{
				if( BaseSingleton<BossBattlePhaseManager>.Instance.IsBossPhase )	// ※ボス戦は完全全滅フラグを使用
				{
					if( BaseSingleton<BossBattlePhaseManager>.Instance.CurrentBatlePhase.battle_end_condition == 2	//完全殲滅
						&& esc.IsBoss	// ボスのみ
						&& esc.NowHP <= damage )
					{
					
						this.isAnnihilate = true;
						this.SetInvincible( true );
					} else {
						this.isAnnihilate = false;
						this.SetInvincible( false );
					}
				} else {
					this.isAnnihilate = false;
					this.SetInvincible( false );
				}
			} else {
				this.isAnnihilate = (esc.NowHP <= damage) ? true : false;
				this.invincible = this.IsAnnnhilate && esc.IsBoss;
			}
		}

		/// <summary>
		/// Same decision as the damage overload without the HP test. With one enemy alive or none,
		/// isAnnihilate is always set, and invincible follows esc.IsBoss.
		/// </summary>
		public void SetInvincible( BossEnemyShipControl esc )
		{
		
			if( IsAnnnhilate )
			{
				// 全滅フラグの場合は処理を行わない
				return;
			}
		
			if( BaseSingleton<BossEnemyShipManager2>.Instance.AlivalEnemyCount > 1 )
			{
				if( BaseSingleton<BossBattlePhaseManager>.Instance.IsBossPhase )	// ※ボス戦は完全全滅フラグを使用
				{
					if( BaseSingleton<BossBattlePhaseManager>.Instance.CurrentBatlePhase.battle_end_condition == 2	//完全殲滅
						&& esc.IsBoss )	// ボスのみ
					{
					
						this.isAnnihilate = true;
						this.SetInvincible( true );
					} else {
						this.isAnnihilate = false;
						this.SetInvincible( false );
					}
				} else {
					this.isAnnihilate = false;
					this.SetInvincible( false );
				}
			} else {
				this.isAnnihilate = true;
				this.invincible = this.IsAnnnhilate && esc.IsBoss;
			}
		}
		
		public void SetInvincible( bool value )
		{
			this.invincible = value;
		}
		
		/// <summary>
		/// Clears both flags, which leaves the state that makes the target-based overloads return
		/// early.
		/// </summary>
		public void InitAnnhilate()
		{
			this.isAnnihilate = false;
			this.SetInvincible( false );
		}
	}
}
