/*
 * Fires one volley of bullets from a ship at a target, then removes itself once every bullet is
 * gone. Init must be called to move the state from INIT to UPDATE; until then Update does nothing.
 * In UPDATE, all bullet_num bullets are created in a single frame at the firing ship's collision
 * center, each aimed by CalcShotVelocity and told to ignore the ship's own hit object. WAIT_FINISH
 * then checks the bullets each frame until all have been destroyed. Start separately picks the
 * shot points on the side facing the target and fills the per-point lag and shot arrays.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart
{
	/// <summary>
	/// 主砲の弾.
	/// </summary>
	public class BossShotElementBullet : MonoBehaviour
	{
		/// <summary>
		/// With an interval of 0, every entry of lags is 0, so the shuffle in Start leaves all the
		/// lags equal.
		/// </summary>
		const float SHOT_INTERVAL = 0.0f;
		
		private enum STEP
		{
			INIT,
			UPDATE,
            WAIT_FINISH,
			END
		}
		
		/// <summary>
		/// Passed on to each bullet. CreateBullet also uses index 0 to choose the player prefabs
		/// and bullet classes, and any other value to choose the enemy ones.
		/// </summary>
		int index;
		GameObject target;
		
		AttackObject.TYPE bullet_type;
		int bullet_num;
		string effect_id;
		
		float timer = 0.0f;
		STEP step = STEP.INIT;
		
		GameObject[] shotPoint;
		float[] shot_lag;
		bool[] is_shot;
		/// <summary>
		/// Every bullet created is kept here. WAIT_FINISH treats destroyed entries as null and ends
		/// only when all of them are.
		/// </summary>
		List<GameObject> bullet_list = new List<GameObject>();

		int ship_id;
		int ado_id;
		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			timer = 0.0f;
			step = STEP.INIT;
		}
		
		/// <summary>
		/// Init the specified index, target, bullet_type, ship_id, element, bullet_num, ado_id and effect_id.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="target">Target.</param>
		/// <param name="bullet_type">Bullet type.</param>
		/// <param name="ship_id">Ship identifier.</param>
		/// <param name="element">Element.</param>
		/// <param name="bullet_num">Bullet number.</param>
		/// <param name="ado_id">Attack data identifier.</param>
		/// <param name="effect_id">Effect identifier.</param>
		public void Init( int index, GameObject target, AttackObject.TYPE bullet_type, int ship_id, Element.ELEMENT element, int bullet_num, int ado_id, string effect_id )
		{
			this.index = index;
			this.target = target;
			this.bullet_type = bullet_type;
			this.bullet_num = bullet_num;
			this.ship_id = ship_id;
			this.ado_id = ado_id;
			this.effect_id = effect_id;
			// Arms the volley; the next call to Update fires it.
			step = STEP.UPDATE;
		}
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start()
		{
			BossShipControlBase control = this.gameObject.GetComponent<BossShipControlBase>();
			int side = BossShipControlBase.CheckSide(this.gameObject, target);
			// The sign of CheckSide picks the shot point set: a positive value uses ShotPoint[3],
			// zero or negative uses ShotPoint[2].
			if( side > 0 )
			{
				shotPoint = control.battle_ship_info.ShotPoint[3];
			}
			else
			{
				shotPoint = control.battle_ship_info.ShotPoint[2];
			}
			
			// center is the average of the non-null shot points. For example, points at (0,0,0)
			// and (2,0,4) give (1,0,2).
			Vector3 center = Vector3.zero;
			int point_num = 0;
			
			for( int i=0; i<shotPoint.Length; i++ )
			{
				if( shotPoint[i] != null )
				{
					center += shotPoint[i].transform.position;
					point_num++;
				}
			}
			// If every shot point is null, point_num is 0 and the center becomes NaN.
			center /= point_num;


			// shot_lag and is_shot have one slot per shot point, null points included, and every
			// is_shot entry starts false.
			shot_lag = new float[shotPoint.Length];
			is_shot = new bool[shotPoint.Length];
			float[] lags = new float[point_num];
			for( int i=0; i<shotPoint.Length; i++ )
			{
				// lags has only point_num entries, so only the first point_num indices get a value. The copy
				// then fills those leading slots of shot_lag, whatever the positions of the null
				// shot points.
				if( i<point_num )
				{
					lags[i] = SHOT_INTERVAL*i;
				}
				is_shot[i] = false;
			}
			

			// The shuffle randomises which leading slot receives which lag before the copy.
			lags = ArrayUtil.ShuffleArray(lags);
			lags.CopyTo(shot_lag,0);
		}
		
		/// <summary>
		/// 緯度0.2秒先のターゲットを撃つ。
		/// </summary>
		/// <returns>The shot velocity.</returns>
		/// <param name="shot_pos">Shot position.</param>
		/// <param name="target_pos">Target position.</param>
		Vector3 CalcShotVelocity(Vector3 shot_pos, Vector3 target_pos)
		{
			// The aim point is the target position moved ahead by 0.2 seconds of stage_velocity.
			float predict_time = 0.2f;
			
			Vector3 aim_vec = (target_pos + BossQuestBattleManager.Instance.stage_velocity * predict_time) - shot_pos;
			float distance = aim_vec.magnitude;
			// Dividing the distance by predict_time gives a speed that covers it in 0.2 s, so a
			// 10-unit aim vector gives speed 50. A zero aim vector gives a zero velocity.
			float speed = distance / predict_time;
			
			return aim_vec.normalized * speed;
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update()
		{
			BossShipControlBase control = this.gameObject.GetComponent<BossShipControlBase>();
			
			// Read every frame, so the volley starts from the ship's collision center on the frame
			// it fires.
			Vector3 center_pos = control.GetCollisionCenter();
			
			switch( step )
			{
			case STEP.INIT:
				break;
			
			case STEP.UPDATE:
				
				timer += Time.deltaTime;
				
				// Every slot receives the same target center; the array only gives each bullet its
				// own aim point.
				Vector3[] target_pos = new Vector3[bullet_num]; // 敵の位置を保存する
				
				BossShipControlBase target_control = target.GetComponent<BossShipControlBase>();
				Vector3 target_center_pos = target_control.GetCollisionCenter();
				// 放射弾用
				for( int i=0; i<bullet_num; i++ )
				{
					target_pos[i] = target_center_pos;
				}
				
				// With bullet_num 0 nothing is created, bullet_list stays empty, and the next
				// frame ends the component.
				for( int i=0; i<bullet_num; i++ )
				{
					{
						Vector3 velocity = CalcShotVelocity(center_pos, target_pos[i]);
						
						GameObject[] ignore_objects = new GameObject[1];
						// Passing the firing ship's own hit object lets its bullets ignore it.
						ignore_objects[0] = control.battle_ship_info.hit_obj;
						
						// Every bullet from this path gets is_upper false and Element.ELEMENT.MAX
						// as its target color.
						bullet_list.Add(CreateBullet(index, center_pos, velocity, bullet_type, ignore_objects, ship_id, false, Element.ELEMENT.MAX, ado_id, effect_id ));
					}
				}
				
				// Moving straight to WAIT_FINISH means the volley fires once per Init.
				step = STEP.WAIT_FINISH;
				break;
            
			case STEP.WAIT_FINISH:
				bool is_finish = true;
				foreach( GameObject bullet in bullet_list )
				{
					// Unity's null check is true for destroyed objects, so a bullet counts as
					// finished once it has been destroyed.
					if( bullet != null )
					{
						is_finish = false;
						break;
					}
				}
					if( is_finish )
					{
						// Destroy removes the component at the end of the frame, so step is still
						// set to END for the rest of this frame.
						Destroy( this );
						step = STEP.END;
					}
				break;
			
			case STEP.END:
				
				break;
			}
		}
		
		/// <summary>
		/// Creates the bullet.
		/// </summary>
		/// <returns>The bullet.</returns>
		/// <param name="index">Index.</param>
		/// <param name="pos">Position.</param>
		/// <param name="vel">Vel.</param>
		/// <param name="type">Type.</param>
		/// <param name="ignore_object">Ignore object.</param>
		/// <param name="is_upper">If set to <c>true</c> is upper.</param>
		/// <param name="target_color">Target color.</param>
		GameObject CreateBullet(int index, Vector3 pos, Vector3 vel, AttackObject.TYPE type, GameObject[] ignore_object, int ship_id, bool is_upper, Element.ELEMENT target_color, int ado_id, string effect_id)
		{
			GameObject bullet_obj = null;
			
			switch( type )
			{
			case AttackObject.TYPE.BULLET_NORMAL:
				// Index 0 uses the player prefab and BossPlayerNormalBullet; other indexes use the
				// enemy prefab and BossTargetNormalBullet. Unlike the other types, normal bullets
				// are not parented under attack_object.
				if ( index == 0 )
				{
					bullet_obj = GameObject.Instantiate(BossAttackObjectManager.Instance.prefab_normal_bullet_player) as GameObject;
					var bullet = bullet_obj.AddComponent<BossPlayerNormalBullet>();
					bullet.Init(index, ignore_object, ship_id, target_color, ado_id);
				}
				else
				{
					bullet_obj = GameObject.Instantiate(BossAttackObjectManager.Instance.prefab_normal_bullet_enemy) as GameObject;
					var bullet = bullet_obj.AddComponent<BossTargetNormalBullet>();
					bullet.Init(index, ignore_object, ship_id, target_color, ado_id);
				}
				break;
			
			case AttackObject.TYPE.BULLET_RED:
				// The three colour types share prefab_bullet_magic and differ only in the
				// component added. Each also plays a sound chosen from effect_id at the spawn
				// position.
				bullet_obj = GameObject.Instantiate(BossAttackObjectManager.Instance.prefab_bullet_magic) as GameObject;
				bullet_obj.transform.parent = BossAttackObjectManager.Instance.attack_object.transform;
				var red_bullet = bullet_obj.AddComponent<BossRedBullet>();
				red_bullet.Init(index, ignore_object, ship_id, target_color, ado_id, effect_id);
				SoundManager.Play3DSound( GetSeLabel(effect_id), pos, true );
				break;
				
			case AttackObject.TYPE.BULLET_BLUE:
				bullet_obj = GameObject.Instantiate(BossAttackObjectManager.Instance.prefab_bullet_magic) as GameObject;
				bullet_obj.transform.parent = BossAttackObjectManager.Instance.attack_object.transform;
				var blue_bullet = bullet_obj.AddComponent<BossBlueBullet>();
				blue_bullet.Init(index, ignore_object, ship_id, target_color, ado_id, effect_id);
				SoundManager.Play3DSound( GetSeLabel(effect_id), pos, true );
				break;
				
			case AttackObject.TYPE.BULLET_GREEN:
				bullet_obj = GameObject.Instantiate(BossAttackObjectManager.Instance.prefab_bullet_magic) as GameObject;
				bullet_obj.transform.parent = BossAttackObjectManager.Instance.attack_object.transform;
				var green_bullet = bullet_obj.AddComponent<BossGreenBullet>();
				green_bullet.Init(index, ignore_object, ship_id, target_color, ado_id, effect_id);
				SoundManager.Play3DSound( GetSeLabel(effect_id), pos, true );
				break;
			
			case AttackObject.TYPE.MISSILE_NORMAL:
				// Missiles choose the prefab by index as normal bullets do, but always get
				// BossNormalMissile, which takes is_upper instead of ship_id and target_color.
				if ( index == 0 )
				{
					bullet_obj = GameObject.Instantiate(BossAttackObjectManager.Instance.prefab_normal_missile_player) as GameObject;
				}
				else
				{
					bullet_obj = GameObject.Instantiate(BossAttackObjectManager.Instance.prefab_normal_missile_enemy) as GameObject;
				}
				bullet_obj.transform.parent = BossAttackObjectManager.Instance.attack_object.transform;
				var missile = bullet_obj.AddComponent<BossNormalMissile>();
				missile.Init(index,ignore_object,is_upper,ado_id);
				break;
			}
			
			// A type not in this switch leaves bullet_obj null, and this line then throws.
			bullet_obj.transform.position = pos;
			
			// Velocity is applied only when the prefab has a Rigidbody; without one, the bullet is
			// placed but not launched here.
			Rigidbody rb = bullet_obj.GetComponent<Rigidbody>();
			if( rb != null )
			{
				rb.velocity = vel;
			}
			
			return bullet_obj;
		}

		/// <summary>
		/// エフェクトIDに合わせたSElabel名を取得する.
		/// </summary>
		/// <returns>The label.</returns>
		/// <param name="effect_id">Effect identifier.</param>
		string GetSeLabel( string effect_id )
		{
			// Each colour family maps three effect ids to one sound label; for example, g10012
			// gives se_skill_spark. Any other id, null included, falls back to se_1009.
			if( effect_id == "b1001" 
			   || effect_id == "b10012" 
			   || effect_id == "b10013"
			   )
			{
				return "se_skill_lightfrost";
			}
			if( effect_id == "g1001" 
			   || effect_id == "g10012" 
			   || effect_id == "g10013"
			   )
			{
				return "se_skill_spark";
			}
			if( effect_id == "r1001" 
			   || effect_id == "r10012" 
			   || effect_id == "r10013"
			   )
			{
				return "se_skill_fire";
			}
			return "se_1009";
		}
	}
}
