/*
 * A player ship component in the follower battle. It pins the ship in place with four spring
 * joints, creates or reuses bullets and homing missiles, and hands timed shot patterns to added
 * shot components. It also plays a dodge animation and applies damage under an HP floor and
 * invincibility flags. Update runs two timers: is_def0 clears after 5 seconds, and MOVE status
 * returns to NORMAL after 5 seconds. The base class supplies the shared fields used here (index,
 * status, shipInfo, shipObject, def0_time, move_time, anim_offset).
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MissionBattle.Follower.Battle;
using MissionBattle.Follower.Shot;

namespace MissionBattle.Follower {
	public class FollowerPlayerShipControl : FollowerShipControlBase {
		/// <summary>
		/// Four pin objects (front, back, left, right) whose SpringJoints hold the ship's
		/// rigidbody; BreakPin releases them.
		/// </summary>
		private GameObject[] spring;
		/// <summary>
		/// When set, ApplyDamage ignores all hits.
		/// </summary>
		private bool invincible;
		private bool isAnnihilate;
		private float shot_timer;

		public bool IsAnnnhilate {
			get {
				return this.isAnnihilate;
			}
		}

		public void Init(int _index, FollowerBattleShipInfo _battle_ship_info, int bulletType, float _vector)
		{
			// The base Init has to run first, because shipObject and shipInfo are read below.
			Init(_index, _battle_ship_info, _vector);

			spring = new GameObject[4];
			// The pins are looked up by name as siblings under the ship object's parent, so that
			// parent's name must be unique in the scene for Find to return the right objects.
			string parentName = shipObject.transform.parent.gameObject.name;
			spring[0] = GameObject.Find (parentName + "/FrontPin");
			spring[1] = GameObject.Find (parentName + "/BackPin");
			spring[2] = GameObject.Find (parentName + "/LeftPin");
			spring[3] = GameObject.Find (parentName + "/RightPin");

			CapsuleCollider collider = shipInfo.hit_obj.GetComponent<CapsuleCollider>();
			Vector3 center = GetCollisionCenter();
			float radius = collider.radius;
			float height = collider.height;
			
			Vector3 position = spring[0].transform.position;
			position = center;
			// Front and back pins sit half the collider height along z from the collision center,
			// and left and right pins sit two radii along x; for example, center (0,0,0), height 4
			// and radius 1 give front z=2, back z=-2, left x=-2 and right x=2.
			position.z = center.z + height * 0.5f;
			spring[0].transform.position = position;

			position = spring[1].transform.position;
			position = center;
			position.z = center.z - height * 0.5f;
			spring[1].transform.position = position;

			position = spring[2].transform.position;
			position = center;
			position.x = center.x - radius * 2.0f;
			spring[2].transform.position = position;

			position = spring[3].transform.position;
			position = center;
			position.x = center.x + radius * 2.0f;
			spring[3].transform.position = position;

			for(int i = 0; i < spring.Length; i++){
				SpringJoint spring_joint = spring[i].GetComponent<SpringJoint>();
                spring_joint.connectedBody = shipInfo.obj_ship.GetComponent <Rigidbody>();
                spring_joint.spring = 300.0f;
				spring_joint.damper = 100.0f;
				// maxDistance 0 with spring 300 and damper 100 pulls the ship back toward each pin
				// with damping instead of letting it drift.
				spring_joint.maxDistance = 0;
			}
			
			invincible = false;
			isAnnihilate = false;
		}
		
		public override void BreakPin()
		{
			if(spring != null) {
				for(int i = 0; i < spring.Length; i++) {
					// Null entries are skipped, so a pin that was not found does not stop the
					// others from being released.
					if(spring[i] == null) {
						continue;
					}
					SpringJoint spring_joint = spring[i].GetComponent<SpringJoint>();
					spring_joint.connectedBody = null;
				}
			}

			Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();
			// Once the joints are released, turning on gravity and physics simulation lets the
			// ship fall.
			rigidbody.useGravity = true;
			rigidbody.isKinematic = false;
		}
		
		public GameObject CreateBullet(int index
		                               , Vector3 pos
		                               , Vector3 vel
		                               , AttackObject.TYPE type
		                               , GameObject[] ignore_object
		                               , bool is_upper
		                               , int ado_id
		                               )
		{
			GameObject attack_object = null;
			switch(type){
			case AttackObject.TYPE.BULLET_NORMAL:
				// Normal bullets take the player prefab only when index matches
				// BattleSceneManager's own index; missiles below instead test index == 0.
				if(index == BattleSceneManager.Instance.GetMyIndex()){
					attack_object = (GameObject)Object.Instantiate(AttackObjectManager.Instance.prefab_normal_bullet_player);
				}
				else{
					attack_object = (GameObject)Object.Instantiate(AttackObjectManager.Instance.prefab_normal_bullet_enemy);
				}
				attack_object.transform.parent = AttackObjectManager.Instance.attack_object.transform;
				
				NormalBullet nb = attack_object.AddComponent<NormalBullet>();
				nb.Init(index, ignore_object);
				break;
			case AttackObject.TYPE.BULLET_RED:
				attack_object = (GameObject)Object.Instantiate(AttackObjectManager.Instance.prefab_bullet_magic);
				attack_object.transform.parent = AttackObjectManager.Instance.attack_object.transform;
				attack_object.AddComponent<RedBullet>();
				break;
			case AttackObject.TYPE.BULLET_BLUE:
				attack_object = (GameObject)Object.Instantiate(AttackObjectManager.Instance.prefab_bullet_magic);
				attack_object.transform.parent = AttackObjectManager.Instance.attack_object.transform;
				attack_object.AddComponent<BlueBullet>();
				break;
			case AttackObject.TYPE.BULLET_GREEN:
				attack_object = (GameObject)Object.Instantiate(AttackObjectManager.Instance.prefab_bullet_magic);
				attack_object.transform.parent = AttackObjectManager.Instance.attack_object.transform;
				attack_object.AddComponent<GreenBullet>();
				break;
			case AttackObject.TYPE.MISSILE_NORMAL:
				if(index == 0){
					attack_object = (GameObject)Object.Instantiate(AttackObjectManager.Instance.prefab_normal_missile_player);
				}
				else{
					attack_object = (GameObject)Object.Instantiate(AttackObjectManager.Instance.prefab_normal_missile_enemy);
				}
				attack_object.transform.parent = AttackObjectManager.Instance.attack_object.transform;
				
				NormalMissile nm = attack_object.AddComponent<NormalMissile>();
				nm.Init(index, ignore_object, is_upper, ado_id);
				break;
			case AttackObject.TYPE.MISSILE_HOMING:
				break;
			default:
				break;
			}
			// Position and velocity are set after the type-specific setup, and velocity only when
			// the prefab has a Rigidbody.
			attack_object.transform.position = pos;
			
			Rigidbody rigidbody = attack_object.GetComponent<Rigidbody>();
			if(rigidbody != null){
				rigidbody.velocity = vel;
			}
			
			// Each new object is registered with AttackObjectManager so it is tracked with the
			// other attack objects.
			AttackObjectManager.Instance.Add(attack_object);

			return attack_object;
		}
		
		public GameObject CreateHomingMissile(int index
		                                      , Vector3 pos
		                                      , Vector3 vel
		                                      , Vector3 target_offset
		                                      , GameObject target
		                                      , bool is_upper
		                                      , int ado_id
		                                      , TargetMark.COLOR tmc)
		{
			GameObject attack_object = null;
			

			if (index == 0) {

				// Player missiles are pooled: the first inactive, non-destroyed entry in the
				// manager's list is reused before a new white missile is instantiated.
				attack_object = FollowerAttackObjectManager.Instance.AttackObjectList
					.Where(go => go != null && go.activeSelf == false)
						.FirstOrDefault();

				if(attack_object == null)
				{
					attack_object = (GameObject)Object.Instantiate(FollowerAttackObjectManager.Instance.prefab_normal_missile_white);
				}
				else
				{
					attack_object.SetActive(true);
					// A reused missile gets its collider and constant force re-enabled along with
					// the object.
					attack_object.GetComponent<SphereCollider>().enabled = true;
					attack_object.GetComponent<ConstantForce>().enabled = true;
				}

				FollowerAttackObjectManager.SetAttackObjectColor(attack_object, (int)tmc);

				GameObject eff_object = null;

				
				// フィーバー中なら他の色でもFエフェクトを付ける
				if(FeverGauge.Instance &&FeverGauge.Instance.IsFever()){
					eff_object = (GameObject)Object.Instantiate(AttackObjectManager.Instance.prf_attack_effect_f);
				}else{
				
					switch(tmc){
					case TargetMark.COLOR.RED:
						eff_object = (GameObject)Object.Instantiate(FollowerAttackObjectManager.Instance.prf_attack_effect_r);
						break;
					case TargetMark.COLOR.GREEN:
						eff_object = (GameObject)Object.Instantiate(FollowerAttackObjectManager.Instance.prf_attack_effect_g);
						break;
					case TargetMark.COLOR.BLUE:
						eff_object = (GameObject)Object.Instantiate(FollowerAttackObjectManager.Instance.prf_attack_effect_b);
						break;
					}
				}

				eff_object.transform.parent = attack_object.transform;
				eff_object.transform.localPosition = Vector3.zero;
				TrailRenderer trail_render = eff_object.GetComponent<TrailRenderer>();
				// With autodestruct set, the trail object removes itself once its trail has faded.
				trail_render.autodestruct = true;

			} else {
				// Other indexes always instantiate an enemy missile, with no pooling, color or
				// effect.
				attack_object = (GameObject)Object.Instantiate(FollowerAttackObjectManager.Instance.prefab_normal_missile_enemy);
			}
			
			attack_object.transform.parent = FollowerAttackObjectManager.Instance.attack_object.transform;
			
			FollowerHomingMissile hm = attack_object.AddComponent<FollowerHomingMissile>();
			
			List<GameObject> ignore_list = new List<GameObject>();
			// The shooter's own hit object goes into the ignore list so the missile cannot hit its
			// own ship.
			ignore_list.Add(shipInfo.hit_obj);
			
			hm.Init(index, ignore_list.ToArray(), target, vel, target_offset, is_upper, ado_id);
			
			attack_object.transform.position = pos;
			
			// Pooled missiles are already in the list; this check keeps them from being added a
			// second time.
			if(!FollowerAttackObjectManager.Instance.AttackObjectList.Contains(attack_object)){
				FollowerAttackObjectManager.Instance.Add(attack_object);
			}
			
			return attack_object;
		}
		
		public void ShotBullet(int index
		                       , GameObject target
		                       , AttackObject.TYPE bullet_type
		                       , int bullet_num = 3
		                       ){
			// While the is_def0 period set by MoveDef0 is running, no shot component is added.
			if(is_def0){
				return;
			}
			ShotNormalBullet snb = gameObject.AddComponent<ShotNormalBullet>();
			snb.Init(index, target, bullet_type, bullet_num);
		}
		
		public void ShotMissile(int index
		                        , GameObject target
		                        , AttackObject.TYPE missile_type, float arrival_time){
			if(is_def0){
				return;
			}
			
			// Random.Range(0, 10) returns an int from 0 to 9, so 0–4 choose ShotNormalMissile with
			// arrival time 0 and 5–9 choose ShotNormalMissile2 with the given arrival_time, an
			// even split.
			if(Random.Range(0, 10) < 5){
				ShotNormalMissile snm = gameObject.AddComponent<ShotNormalMissile>();
				snm.Init(index, target, missile_type, 0);
			} else {
				ShotNormalMissile2 snm2 = gameObject.AddComponent<ShotNormalMissile2>();
				snm2.Init(index, target, missile_type, arrival_time);
			}
			
		}
		
		public void MoveDef0(GameObject target){
			if(is_def0){
				return;
			}
			// Update clears this flag after def0_time passes 5 seconds.
			is_def0 = true;
		}
		
		public void MoveDef1(GameObject target, int no_collision_index){
            // A dodge starts only from NORMAL, so a second call during MOVE has no effect.
            if (this.status != FollowerShipControlBase.STATUS.NORMAL) {
				return;
            }

            var animation = this.gameObject.GetComponent<Animation>();
			// Stores the local position from before the dodge animation moves the ship.
			this.anim_offset = this.gameObject.transform.localPosition;

            // A positive side plays "kaihi" and any other value plays "kaihi_R".
            int side = CheckSide(base.gameObject, target);
            
			if (side > 0) {
                animation.Play("kaihi");
            } else {
                animation.Play("kaihi_R");
			}

			this.status = FollowerShipControlBase.STATUS.MOVE;
		}
		
		public override void Awake()
		{
			base.Awake();
			PlayBundleScript("OnMissionAwake");
		}
		
		private void Start()
		{
			PlayBundleScript("OnMissionStart");
		}
		
		private void StartHandler(string message)
		{
			DebugUtils.Log ("StartHandler");
		}
		private void CompleteHandler(string message)
		{
			DebugUtils.Log ("CompleteHandler");
			
			// 終了したのでIDLE！
			status = STATUS.NORMAL;
		}

		protected override void Update()
		{
			base.Update();

			this.MoveUpDown();
			
			if (is_def0) {
				def0_time += Time.deltaTime;
				if (def0_time > 5.0f) {
					def0_time = 0.0f;
					is_def0 = false;
				}
			}

            if (this.status == STATUS.MOVE)
            {
                BattleSceneManager bsm = BattleSceneManager.Instance;
                {
                    // Selects the other side's index: index 0 gives ~0 & 1 = 1, and index 1 gives
                    // ~1 & 1 = 0.
                    int my_index = ~this.index & 1;

                    // Runs every frame during MOVE, so the opposing side's normal bullets and
                    // missiles cannot collide while the dodge lasts.
                    bsm.attack_object_manager.SetColliderEnable(my_index, AttackObject.TYPE.BULLET_NORMAL, false);
                    bsm.attack_object_manager.SetColliderEnable(my_index, AttackObject.TYPE.MISSILE_NORMAL, false);
                }
				
				move_time += Time.deltaTime;
				if(move_time > 5.0f){
					// 回避終了
					CapsuleCollider collider = this.gameObject.GetComponent<CapsuleCollider>();
					collider.enabled = true;

					move_time = 0.0f;
					status = STATUS.NORMAL;
				}
			}
		}
		
		private void OnCollisionEnter(Collision collision)
		{
		}

		public bool ShotTargetBullet(int index ,
		                             GameObject target, 
		                             FollowerAttackObject.TYPE bullet_type, 
		                             TargetMark.COLOR[] target_color, 
		                             int bullet_num, 
		                             int damage
		                             ){
			
			// Missile types go to FollowerShotHomingMissile with the whole color array; other
			// types use only target_color[0], so that array needs at least one element.
			if(bullet_type != FollowerAttackObject.TYPE.MISSILE_NORMAL)
			{
				FollowerShotPlayerTargetBullet fspm = gameObject.AddComponent<FollowerShotPlayerTargetBullet>();
				fspm.Init(index, target, bullet_type, -1, (int)target_color[0], bullet_num, 0);
			}
			else
			{
				FollowerShotHomingMissile fspm = gameObject.AddComponent<FollowerShotHomingMissile>();
				fspm.Init(target, target_color, 0);
			}
			
			// The result is always true.
			return true;
		}


		public override void ApplyDamage(long damage){

			// Hits are dropped entirely while the ship is dead or invincible.
			if(IsDead()  || this.invincible){
				return;
			}

			float oldHpRatio = this.GetHpRatio();
			long oldHP = this.NowHP;

			base.ApplyDamage(damage);
			
			GameWork gw = BaseSingleton<GameWork>.Instance;

			// The player's HP never stays at 0 or below here: in tutorial SCENE_1 it becomes the
			// value from Category102(), and otherwise it is set to 1.
			if(this.NowHP <= 0){
			
				if((MissionBattleWork.TUTORIAL_TYPE)gw.quest_battle_work.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.SCENE_1){
				
					this.NowHP = oldHP;

					this.NowHP = (long)PartsSkillManager.Instance.Category102();

				}else{
					this.NowHP = 1;
				}
			}

			float newHpRatio = this.GetHpRatio();

			// The warning sound plays only when the HP ratio crosses 0.1 from above, for example
			// 0.15 to 0.08; a drop from 0.08 to 0.05 plays nothing.
			if(oldHpRatio > 0.1f && newHpRatio <= 0.1f && this.NowHP > 0){
				SoundManager.PlaySound("se_1034", true);
			}
		}

		private void SetInvincible(int damage, EnemyShipControl esc){
			// Once annihilation is set, the flags stay as they are until InitAnnhilate clears
			// them.
			if (this.IsAnnnhilate) {
				return;
			}
			if (BaseSingleton<EnemyShipManager2>.Instance.AlivalEnemyCount > 1) {
				// With more than one enemy alive, both flags are set only for a killing blow on a
				// boss in a boss phase whose end condition is DEFEAT_ALL_BOSS; otherwise both are
				// cleared.
				if (BaseSingleton<BattlePhaseManager>.Instance.IsBossPhase
				   && BaseSingleton<BattlePhaseManager>.Instance.CurrentBatlePhase.battle_end_condition == MissionBattleWork.MISSION_STAGE_BATTLE_END.DEFEAT_ALL_BOSS
				   && esc.IsBoss
				   && esc.NowHP <= damage
				   ) {
					this.isAnnihilate = true;
					this.invincible = true;
				} else {
					this.isAnnihilate = false;
					this.invincible = false;
				}
			} else {
				// With one enemy or none alive, any hit that kills esc sets annihilation, and
				// invincibility also needs esc to be a boss; for example, damage 500 on a non-boss
				// with 400 HP sets isAnnihilate only.
				this.isAnnihilate = esc.NowHP <= damage;
				this.invincible = this.IsAnnnhilate && esc.IsBoss;
			}
		}
		
		public void SetInvincible(bool value){
			this.invincible = value;
		}

		public void InitAnnhilate() {
			this.isAnnihilate = false;
			this.invincible = false;
		}
	}
}
