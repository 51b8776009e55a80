/*
 * Base class for boss-battle ship controls. Init binds a BossBattleShipInfo, which backs HP
 * through a setter that clamps into range, and subclasses wrap the virtual damage and recovery
 * methods. It also holds the is_def0 and MOVE status fields and timers that subclasses advance in
 * Update. Awake records the starting transform that MoveUpDown bobs around. OnDestroy destroys any
 * objects collected in break_parts_list and explosive_list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BossPart
{
	public class BossShipControlBase : MonoBehaviour
	{
		public enum STATUS
		{
			NORMAL,
			PHYSICAL_DEFENSE,		// フィジカルガード
			MOVE,		// 回避行動中
		}
		
		public Vector3 initial_position;
		public Quaternion initial_rotation;
		public GameObject shipObject;
		public BossBattleShipInfo battle_ship_info;
		public List<GameObject> break_parts_list = new List<GameObject>();
		public List<GameObject> explosive_list = new List<GameObject>();

		protected string user_name = "no name";

		protected int index;
		protected float vector = 2.0f;

		private const float MOVE_X = 3.0f;
		protected const float MOVE_TIME = 5.0f;
		protected Vector3 anim_offset;
		protected bool is_def0 = false;		// フィジカルガード中
		/// <summary>
		/// In BossShipControl.Update this value counts up from zero while is_def0 holds.
		/// </summary>
		protected float def0_time = 0.0f;		// フィジカルガードクールタイム残り時間
		protected float move_time = 0.0f;		// 回避行動時間
		protected STATUS status = STATUS.NORMAL;
		/// <summary>
		/// Phase in degrees for MoveUpDown. Awake starts it at a random value from 0 to 180, and
		/// MoveUpDown keeps it at 180 or below by wrapping.
		/// </summary>
		private float angle = 0.0f;
		
		public string UserName
		{
			get { return user_name; }
		}

		public virtual long NowHP
		{
			get
			{
				return this.battle_ship_info.now_hp;
			}
			// Clamps into 0 to max_hp, so callers may subtract or add freely. Example: max 100,
			// set to -20 stores 0, and set to 130 stores 100.
			set
			{
				this.battle_ship_info.now_hp = value;
				if (this.battle_ship_info.now_hp < 0L)
				{
					this.battle_ship_info.now_hp = 0L;
				}
				if (this.battle_ship_info.now_hp > this.battle_ship_info.max_hp)
				{
					this.battle_ship_info.now_hp = this.battle_ship_info.max_hp;
				}
			}
		}

		public long MaxHP
		{
			get
			{
				return this.battle_ship_info.max_hp;
			}
			set
			{
				this.battle_ship_info.max_hp = value;
			}
		}
		
		public bool IsPlayer{ get; set; }
		
		/// <summary>
		/// Walks go and all its descendants recursively. Each object with a MeshFilter gets a
		/// disabled BoxCollider that ignores collisions with shipObject's collider, so shipObject
		/// must already be set.
		/// </summary>
		void CalcBoundingBox ( GameObject go ) {
	        // cache the reference to our mesh filters.
	        MeshFilter meshFilters = go.GetComponent<MeshFilter>();

	        if (meshFilters != null) {
				BoxCollider boxCollider = go.AddComponent<BoxCollider>();
				Physics.IgnoreCollision(shipObject.GetComponent<Collider>(), boxCollider);
				boxCollider.enabled = false;

	        }
			
	        for( int l=0; l<go.transform.childCount; l++ ) {
	        	CalcBoundingBox( go.transform.GetChild(l).gameObject );
	        }
		}

		private void AddBoundingBox( GameObject go ) {
			CalcBoundingBox( go );
		}
		
		/// <summary>
		/// The box collider is used only when the info's exact type is CapitalInfo; any other type
		/// uses the capsule. The collider's local center is rotated by shipObject's rotation and
		/// added to shipObject's position, so the result is measured in shipObject's frame, not
		/// hit_obj's.
		/// </summary>
		public Vector3 GetCollisionCenter()
		{
			Vector3 collisionCenter = Vector3.zero;
			
			if( battle_ship_info.GetType()==typeof(CapitalInfo) )
			{
				BoxCollider boxCollider = battle_ship_info.hit_obj.GetComponent<BoxCollider>();
				collisionCenter = shipObject.transform.position + shipObject.transform.rotation * boxCollider.center;
			} else {
				CapsuleCollider capsuleCollider = battle_ship_info.hit_obj.GetComponent<CapsuleCollider>();
				collisionCenter = shipObject.transform.position + shipObject.transform.rotation * capsuleCollider.center;
			}
			return collisionCenter;
		}
		
		public virtual void Awake()
		{
			this.initial_position = this.gameObject.transform.position;
			this.initial_rotation = this.gameObject.transform.rotation;
			
			// 浮遊物
			this.angle = UnityEngine.Random.Range( 0.0f, 180.0f );
		}
		
		/// <summary>
		/// Passing true also reaches scripts on inactive children.
		/// </summary>
		protected void PlayBundleScript( string scriptName )
		{
			AssetBundleScript[] abs = this.gameObject.GetComponentsInChildren< AssetBundleScript >( true );
			for( int i = 0; i < abs.Length; i++ )
			{
				abs[i].PlayScript( scriptName );
			}
		}
		
		/// <summary>
		/// Must run before anything that reads battle_ship_info or shipObject. It turns off gravity
		/// on the ship's Rigidbody and resets status to NORMAL.
		/// </summary>
		public void Init(int index, BossBattleShipInfo bsi, float vector, bool isPlayer)
		{
			this.index = index;
			this.vector = vector;
			this.IsPlayer = isPlayer;
			this.shipObject = bsi.obj_ship;
			this.battle_ship_info = bsi;
			this.user_name = bsi.user_name;
			Rigidbody shipRigidbody = bsi.obj_ship.GetComponent<Rigidbody>();
			
			shipRigidbody.useGravity = false;
			this.status = BossShipControlBase.STATUS.NORMAL;
		}

		/// <summary>
		/// The smoke is tracked in explosive_list so OnDestroy can remove it early. Otherwise it
		/// destroys itself after its particle lifetime.
		/// </summary>
		protected virtual void PlayExplotion( GameObject parts )
		{
			GameObject hit_effect = ((GameObject)GameObject.Instantiate( BossEffectManager.Instance.prefab_explosive_smoke_big ) );
			hit_effect.transform.position = parts.transform.position;
			float life_time = BossEffectManager.Instance.GetParticleLifeTime( hit_effect );
			explosive_list.Add( hit_effect );
			Destroy (hit_effect, life_time);
		}

		public virtual void BreakPin(){}

		public bool IsDead()
		{
			return NowHP <= 0;
		}
		
		/// <summary>
		/// Float division; with MaxHP 0 the result is infinity or NaN rather than an exception.
		/// </summary>
		public float GetHpRatio()
		{
			float ratio = (float)NowHP / (float)MaxHP;
			
			return ratio;
		}

		public BossShipControlBase.STATUS GetStatus()
		{
			return this.status;
		}
		
		public bool IsDef0()
		{
			return this.is_def0;
		}

		public float GetDef0Time()
		{
			return this.def0_time;
		}
		
		public bool IsDef1()
		{
			return( this.status == BossShipControlBase.STATUS.MOVE );
		}
		
		/// <summary>
		/// The setter stops HP at zero, so any hit that reaches zero runs the OnMissionDead script,
		/// including a hit on a ship already at zero.
		/// </summary>
		public virtual void ApplyDamage( long damage )
		{
			NowHP -= damage;

			if( NowHP <= 0u )
			{
				this.PlayBundleScript( "OnMissionDead" );
			}
			
			if (this.NowHP > 0L)
			{
				return;
			}
			
			NowHP = 0;
		}
		
		public virtual void RecoveryHp( long addHp )
		{
			NowHP += addHp;
			
			if (this.NowHP > this.MaxHP)
			{
				NowHP = this.MaxHP;
			}
		}
		
		/// <summary>
		/// Rotates (0,0,1) into the base object's facing and crosses it with the direction to the
		/// target. Example: facing (0,0,1) with the target at (1,0,0) gives a cross of (0,1,0), so
		/// y is 1 and the result is 1. A target directly ahead or behind gives y 0 and also returns
		/// 1.
		/// </summary>
		public static int CheckSide( GameObject base_obj, GameObject target_obj )
		{
			// 前ベクトル
			Vector3 front_vec = new Vector3( 0.0f, 0.0f, 1.0f );
			Quaternion q = base_obj.transform.rotation;
			Vector3 rot_vec = q * front_vec;
			// ターゲットベクトル
			Vector3 target_vec = target_obj.transform.position - base_obj.transform.position;

			// (外積系で自フィールドの左右を判定する)
			// ->z情報が必要ないので、省いてある
			if( Vector3.Cross( rot_vec, target_vec ).y >= 0  ) {
				return 1;
			}
			else {
				return -1;
			}
		}
		
		/*-------------------------------*/
		/* 進尺方向に向かって 上下に座標を移動 */
		/*-------------------------------*/
		protected void MoveUpDown()
		{
			// 調整用パラメータ
			// 上下移動の幅
			float up_down = 0.3f;
			// 上下の周期
			float up_down_cycle = 13.0f;
			
			// The phase advances 360/13 degrees per second, so one full bob takes 13 s. Wrapping
			// by 360 keeps the phase at 180 or below, and the sine keeps the height within 0.3 of
			// the starting y.
			angle += 360.0f / up_down_cycle * Time.deltaTime;
			if( angle > 180.0f ) {
				angle -= 360.0f;
			}
			
			float u = Mathf.Sin( Mathf.PI * angle / 180.0f ) * up_down;
			
			// Moves the parent wrapper, not shipObject. x and z are copied from the wrapper's
			// current position, so only its height changes.
			GameObject wrap_obj = this.shipObject.transform.parent.gameObject;
			Vector3 pos = this.initial_position;
			pos.x = wrap_obj.transform.position.x;
			pos.y = this.initial_position.y + u;
			pos.z = wrap_obj.transform.position.z;
			wrap_obj.transform.position = pos;
		}
		
		public void SetAlpha( float alpha, float time = 0.0f )
		{
			this.battle_ship_info.SetAlphaAnimation( alpha, time );
		}
		
		public virtual void Update(){}

		/// <summary>
		/// Destroys every tracked part and effect, then empties both lists.
		/// </summary>
		void OnDestroy()
		{
			foreach( GameObject go in this.break_parts_list) {
				GameObject.Destroy(go);
			}
			
			foreach( GameObject go in this.explosive_list) {
				GameObject.Destroy(go);
			}
			
			this.break_parts_list.Clear();
			this.explosive_list.Clear();
		}
	}
}
