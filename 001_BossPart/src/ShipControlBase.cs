/*
 * Shared base for battle ship controllers. It wraps a BattleShipInfo whose HP, alpha and hit
 * object it reads and writes, and adds collision-center lookup, side checks, idle bobbing and
 * timed alpha fades. Awake records the starting pose; Init must then bind the ship object and info
 * before anything touches battle_ship_info or shipObject. Update advances any fade started by
 * SetAlpha, so subclasses that override it need to call the base.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipControlBase : MonoBehaviour {
    public enum STATUS {
        NORMAL = 0,             // 通常立ち
        PHYSICAL_DEFENSE,       // 第一盾
		MOVE,					// 移動
    };

    private const float MOVE_X = 3.0f;     // 移動時のX位置
    protected const float MOVE_TIME = 5.0f;      // X位置へ移動する時間(秒)

    protected string user_name = "no name";
    public Vector3 initial_position;
	public Quaternion initial_rotation;
	public GameObject shipObject;
	public BattleShipInfo battle_ship_info;

    public List<GameObject> break_parts_list = new List<GameObject>();

    protected int index;
    protected Vector3 anim_offset;

    protected bool is_def0;         // 第一防御をしたかどうか
    protected float def0_time;      // 第一防御をしていた時間

    protected float vector = 2.0f;

    // 移動用
    protected float move_time;

	protected ShipControlBase.STATUS status;

    public string UserName {
        get
        {
            return user_name;
        }
    }

	/// <summary>
	/// The setter clamps the value into [0, max_hp]. With max_hp 1000, setting 1200 stores 1000 and
	/// setting -50 stores 0. The property is virtual, so subclasses may change this.
	/// </summary>
	public virtual long NowHP {
		get {
			return this.battle_ship_info.now_hp;
		} 
		set {
			this.battle_ship_info.now_hp = value;
			if (this.battle_ship_info.now_hp < 0) {
				this.battle_ship_info.now_hp = 0;
			}
			if (this.battle_ship_info.now_hp > this.battle_ship_info.max_hp) {
				this.battle_ship_info.now_hp = this.battle_ship_info.max_hp;
			}
		} 
	} 
	public long MaxHP {
		get {
			return this.battle_ship_info.max_hp;
		} 
		set {
			this.battle_ship_info.max_hp = value;
		} 
	} 

	/// <summary>
	/// Walks the object and all its descendants. Each one with a MeshFilter gets its own disabled
	/// BoxCollider, which Unity fits to that mesh, and the collider is kept from colliding with
	/// shipObject's collider. Needs shipObject set by Init, and each call adds fresh colliders.
	/// </summary>
	private void CalcBoundingBox( GameObject go ) {
		MeshFilter meshFilter = go.GetComponent<MeshFilter>();
		if ( meshFilter != null ) {
			BoxCollider boxcollider = go.AddComponent<BoxCollider>();
			Physics.IgnoreCollision( this.shipObject.GetComponent<Collider>(), boxcollider );

			boxcollider.enabled = false;
		}

		for ( int i = 0; i < go.transform.childCount; i++ ) {
			// 子要素全てを計算
			GameObject child_go = go.transform.GetChild( i ).gameObject;
			CalcBoundingBox( child_go );
		}
	}

	private void AddBoundingBox( GameObject go ) {
		// 船っぽい形で何かアタッチしたかったが無理だったので
		// バウンドはそのまま使うことを前提とした処理に変更してます
		this.CalcBoundingBox( go );
	}

	/// <summary>
	/// Picks the collider by exact runtime type: only CapitalInfo itself uses a BoxCollider, and
	/// subclasses of it fall to the CapsuleCollider branch. The collider's local center is rotated
	/// by the ship rotation and added to its position; the transform's scale is not applied.
	/// </summary>
	public Vector3 GetCollisionCenter() {
		Vector3 ret = Vector3.zero;

		if( this.battle_ship_info.GetType() == typeof( CapitalInfo ) ){
			BoxCollider collider = battle_ship_info.hit_obj.GetComponent<BoxCollider>();
			ret = this.shipObject.transform.position + shipObject.transform.rotation * collider.center;
		}else{
			CapsuleCollider collider = battle_ship_info.hit_obj.GetComponent<CapsuleCollider>();
			ret = this.shipObject.transform.position + shipObject.transform.rotation * collider.center;
		}

		return ret;
	}

    // Use this for initialization
    public virtual void Awake() {
        this.initial_position = gameObject.transform.position;
		this.initial_rotation = gameObject.transform.rotation;
        // A random start phase keeps several ships from bobbing in step.
        angle = Random.Range(0.0f, 180.0f);
    }

	public void Init( int index, BattleShipInfo bsi, float vector = 0f ){
		this.index = index;
        // The optional vector argument defaults to 0, so omitting it overwrites the field's
        // initial 2.0.
        this.vector = vector;

		this.shipObject = bsi.obj_ship;
		this.battle_ship_info = bsi;

        this.user_name = bsi.user_name;

		Rigidbody rigid_body = bsi.obj_ship.GetComponent<Rigidbody>();
		// Expects obj_ship to carry a Rigidbody. Turning gravity off keeps the ship at its placed
		// height.
		rigid_body.useGravity = false;

		this.status = STATUS.NORMAL;
	}

	// parts削除&爆発
	protected virtual void PlayExplotion( GameObject parts, float time = 0 ) {
		GameObject expl = GameObject.Instantiate( EffectManager.Instance.prefab_explosive_smoke_big ) as GameObject;
		expl.transform.position = parts.transform.position;

		float destroy_time = 0.0f;
		// A non-positive time means the explosion lives as long as its particle system reports.
		// The parts object only supplies the position.
		if ( time <= 0.0f ) {
			destroy_time = EffectManager.Instance.GetParticleLifeTime( expl );
		} else {
			destroy_time = time;
		}
		GameObject.Destroy( expl, destroy_time );
	}

	public virtual void BreakPin()
    {

    }

    public bool IsDead() {
        return (NowHP <= 0L) ? true : false;
    }

    public float GetHpRatio() {
        // This is float division, so a MaxHP of 0 yields NaN or infinity instead of throwing.
        return (float)NowHP / (float)MaxHP;
    }

	public STATUS GetStatus(){
		return status;
	}

    public bool IsDef0() {
        return is_def0;
    }

    public float GetDef0Time() {
        return def0_time;
    }

    public bool IsDef1() {
		return status == STATUS.MOVE;
    }

    public virtual void ApplyDamage( long damage ) {
        // Goes through the NowHP setter, which already clamps at zero; for example, 300 HP taking
        // 500 damage ends at 0.
        NowHP -= damage;
        if (NowHP < 0) {
            NowHP = 0L;
        }
    }

    /// <summary>
    /// Returns 1 when the target lies to the right of base_obj's forward axis or exactly in line
    /// with it, and -1 when it lies to the left. The result comes from the y component of forward ×
    /// offset in Unity's left-handed frame: forward (0,0,1) with a target offset of (1,0,0) gives y
    /// = 1.
    /// </summary>
    public static int CheckSide( GameObject base_obj, GameObject target_obj ) {
        Vector3 forward = new Vector3( 0.0f, 0.0f, 1.0f );    // ベクトルFはやはり真正面
        Quaternion quat = base_obj.transform.rotation;
        Vector3 axis_forward = quat * forward;      // 貴船正面ベクトル
        Vector3 v2 = target_obj.transform.position - base_obj.transform.position;

        Vector3 v = Vector3.Cross(axis_forward, v2);
        if (v.y >= 0.0f) {
            return 1;
        }
        return -1;
    }

    private float angle;

    /// <summary>
    /// 上下に移動するコード
    /// </summary>
    protected void MoveUpDown() {
        float move_length = 0.3f;
        float move_period = 13.0f;      // 指定秒数で一周

        // Advances 360/13 ≈ 27.7 degrees per second and wraps to stay within -180..180, so one
        // full bob takes 13 seconds.
        angle += 360.0f / move_period * Time.deltaTime;
        if (angle > 180) {
            angle -= 360.0f;
        }
        float dy = Mathf.Sin(Mathf.PI * angle / 180) * move_length;
        // Moves the parent of shipObject, so shipObject must have a parent. The parent keeps its x
        // and z, and its y becomes this object's initial y plus up to ±0.3.
        GameObject parent = shipObject.transform.parent.gameObject;
        Vector3 p = initial_position;
        p.x = parent.transform.position.x;
        p.y = initial_position.y + dy;
        p.z = parent.transform.position.z;

        parent.transform.position = p;
    }

    private float target_alpha = 0.0f;
    private float delta_alpha = 0.0f;
    private float now_alpha = 1.0f;

    /// <summary>
    /// A zero time applies the alpha at once. Otherwise it sets a per-second rate that Update
    /// applies; for example, now 1, target 0 and time 0.5 give -2 per second. now_alpha only tracks
    /// calls made through here, not direct battle_ship_info.SetAlpha calls.
    /// </summary>
    public void SetAlpha( float alpha, float time = 0.0f ) {
        if( time == 0.0f ){
            this.delta_alpha = 0.0f;

            this.now_alpha = alpha;
            this.target_alpha = alpha;
			this.battle_ship_info.SetAlpha( alpha );
        }else{
            this.target_alpha = alpha;
            this.delta_alpha = ( this.target_alpha - this.now_alpha ) / time;

			this.battle_ship_info.SetAlpha( now_alpha );
        }
    }

	public virtual void Update() {
        // Each direction stops exactly on the target by clamping the overshoot and zeroing the
        // rate.
        if( this.delta_alpha > 0.0f ){
            this.now_alpha += this.delta_alpha * Time.deltaTime;
            if( this.now_alpha > this.target_alpha ){
                this.now_alpha = this.target_alpha;
                this.delta_alpha = 0.0f;
            }
            this.battle_ship_info.SetAlpha( now_alpha );
        }
        if( this.delta_alpha < 0.0f ){
            this.now_alpha += this.delta_alpha * Time.deltaTime;
            if( this.now_alpha < this.target_alpha ){
                this.now_alpha = this.target_alpha;
                this.delta_alpha = 0.0f;
            }
            this.battle_ship_info.SetAlpha( now_alpha );
        }
	}

}
