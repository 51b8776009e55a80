/*
 * MonoBehaviour base for ships in the follower battle. Init supplies a FollowerBattleShipInfo, and
 * that object backs the HP properties, the alpha fades and the collision center, so Init must run
 * before any of those are used. Awake records the starting transform and a random phase for the
 * idle bob, which MoveUpDown later applies to the ship's parent. SetAlpha either sets an alpha at
 * once or starts a fade that Update advances each frame. Subclasses hook in through the virtual
 * Update, ApplyDamage, BreakPin and PlayExplotion.
 */
using MissionBattle.Follower.Shot;
using System.Collections;
using UnityEngine;

namespace MissionBattle.Follower
{
    public class FollowerShipControlBase : MonoBehaviour
    {
        public enum STATUS
        {
            NORMAL = 0,
            PHYSICAL_DEFENSE,	// 物理防御
            MOVE,
        }

        private const float MOVE_X = 3.0f;
        protected const float MOVE_TIME = 5.0f;

        public bool IsRelease = false;
        public Vector3 initialPosition;
        public Quaternion initialRotation;
        public GameObject shipObject;
        public FollowerBattleShipInfo shipInfo;
        protected int index;
        protected Vector3 anim_offset;

        protected string userName = "no name";
        protected float vector = 2.0f;
        protected bool is_def0;				// 物理防御実行中
        protected float def0_time;			// 物理防御時間
        protected float move_time;          // キャラが左右に移動した時間
        protected STATUS status;

        /// <summary>
        /// Phase in degrees of the sine bob; Awake randomizes it so separate ships start at
        /// different heights in the cycle.
        /// </summary>
        private float angle;    // キャラの上下移動用

        /// <summary>
        /// now_alpha is the current alpha, target_alpha the goal, and delta_alpha the change per
        /// second; a delta of zero means no fade is running.
        /// </summary>
        private float now_alpha = 1.0f;
        private float target_alpha;
        private float delta_alpha;

        public System.Collections.Hashtable pos_table = new System.Collections.Hashtable(){
			{ "x", 0.3f},
			{ "y", 0.3f},
			{ "z", 0.3f},
			{ "time", 0.1f },
		};
        public System.Collections.Hashtable angle_table = new System.Collections.Hashtable(){
			{ "amount", new Vector3( 5.0f,5.0f,5.0f )},
			{ "time", 0.2f },
		};


        public string UserName
        {
            get { return userName; }
        }

        public virtual long NowHP
        {
            get
            {
                return this.shipInfo.now_hp;
            }
            // The setter clamps into [0, max_hp]: with max 100, setting −20 stores 0 and setting
            // 150 stores 100.
            set
            {
                this.shipInfo.now_hp = value;
                if (this.shipInfo.now_hp < 0)
                {
                    this.shipInfo.now_hp = 0;
                }
                if (this.shipInfo.now_hp > this.shipInfo.max_hp)
                {
                    this.shipInfo.now_hp = this.shipInfo.max_hp;
                }
            }
        }

        public long MaxHP
        {
            get
            {
                return this.shipInfo.max_hp;
            }
            set
            {
                this.shipInfo.max_hp = value;
            }
        }

        /// <summary>
        /// Walks the hierarchy recursively and gives each node that has a MeshFilter a disabled
        /// BoxCollider, which Unity sizes to the mesh bounds. Collisions with the ship's own
        /// Collider are ignored, so shipObject must have one.
        /// </summary>
        private void CalcBoundingBox(GameObject go)
        {
            MeshFilter filter = go.GetComponent<MeshFilter>();
            if (filter != null)
            {
                BoxCollider box_col = go.AddComponent<BoxCollider>();

                Physics.IgnoreCollision(shipObject.GetComponent<Collider>(), box_col);
                box_col.enabled = false;
            }
            for (int i = 0; i < go.transform.childCount; i++)
            {
                CalcBoundingBox(go.transform.GetChild(i).gameObject);
            }
        }

        private void AddBoundingBox(GameObject go)
        {
            // add bounding box to terminal node.
            CalcBoundingBox(go);
        }

        public Vector3 GetCollisionCenter()
        {
            Vector3 position = Vector3.zero;
            // Exact type match: a CapitalInfo reads a BoxCollider from hit_obj, and any other info
            // (subclasses of CapitalInfo included) reads a CapsuleCollider. The collider's local
            // center is rotated by shipObject's rotation and offset from its position; scale is
            // not applied.
            if (this.shipInfo.GetType() == typeof(CapitalInfo))
            {
                BoxCollider shipCol = this.shipInfo.hit_obj.GetComponent<BoxCollider>();
                position = this.shipObject.transform.position + this.shipObject.transform.rotation * shipCol.center;
            }
            else
            {
                CapsuleCollider shipCol = this.shipInfo.hit_obj.GetComponent<CapsuleCollider>();
                position = this.shipObject.transform.position + this.shipObject.transform.rotation * shipCol.center;
            }


            return position;
        }

        public virtual void Awake()
        {
            // The base height is captured here, before any movement; MoveUpDown adds its offset to
            // initialPosition.y.
            initialPosition = gameObject.transform.position;
            initialRotation = gameObject.transform.rotation;
            angle = Random.Range(0f, 180f);
        }

        /// <summary>
        /// Called after Awake; it binds the ship data that the HP, alpha and collision members
        /// read, and resets the status to NORMAL.
        /// </summary>
        public void Init(int index, FollowerBattleShipInfo bsi, float vector)
        {
            this.index = index;
            this.vector = vector;
            this.shipObject = bsi.obj_ship;
            this.shipInfo = bsi;
            this.userName = bsi.user_name;
            this.status = STATUS.NORMAL;
        }

        protected virtual void PlayExplotion(GameObject parts)
        {
            // The explosion is spawned at the part's position and destroyed after the particle
            // lifetime reported by EffectManager.
            GameObject go = (GameObject)(GameObject.Instantiate(EffectManager.Instance.prefab_explosive_smoke_big));
            go.transform.position = parts.transform.position;
            float del_time = EffectManager.Instance.GetParticleLifeTime(go);
            GameObject.Destroy(go, del_time);
        }


        /// <summary>
        /// ピン壊し演出時処理(オーバーライド用)
        /// </summary>
        public virtual void BreakPin()
        {
        }

        public bool IsDead()
        {
            // Because the NowHP setter clamps at 0, a dead ship always reads exactly 0.
            return NowHP <= 0;
        }

        public float GetHpRatio()
        {
            // Float ratio of current to maximum HP, for example 30 / 120 = 0.25.
            return (float)NowHP / (float)MaxHP;
        }

        public STATUS GetStatus()
        {
            return this.status;
        }

        // 物理防御実行中か？
        public bool IsDef0()
        {
            return is_def0;
        }

        // 物理防御時間取得
        public float GetDef0Time()
        {
            return def0_time;
        }

        // 高機動プラズマモード実行中か？
        public bool IsDef1()
        {
            // Only the MOVE status counts as this defense mode.
            return (status == STATUS.MOVE);
        }

        public virtual void ApplyDamage(long damage)
        {
            // The setter already clamps at 0 and at max_hp, so a negative damage heals up to the
            // maximum.
            NowHP -= damage;
            if (NowHP < 0)
            {
                NowHP = 0;
            }
        }

        public static int CheckSide(GameObject base_obj, GameObject target_obj)
        {
            // Takes the base object's forward vector and the vector to the target. The y of their
            // cross product is positive when the target lies to the right, because
            // Cross((0,0,1),(1,0,0)).y = 1. Right, or straight ahead or behind (y = 0), returns 1;
            // left returns −1.
            Vector3 baseDirection = new Vector3(0, 0, 1);
            Quaternion quat = base_obj.transform.rotation;
            Vector3 dist = quat * baseDirection;
            Vector3 targetDir = target_obj.transform.position - base_obj.transform.position;
            if (Vector3.Cross(dist, targetDir).y >= 0)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }

        protected void MoveUpDown()
        {
            float awayFromStarting = 0.3f;	// how far to move
            float cyCleTIme = 13.0f;			// second of 1cycle
            // The phase advances 360/13 degrees per second, so one full cycle takes 13 s. Wrapping
            // past 180 keeps the angle in (−180, 180], and the sine gives a height offset of ±0.3.
            angle += 360f / cyCleTIme * Time.deltaTime;
            if (angle > 180f) angle -= 360f;
            float rate_y = Mathf.Sin(angle * Mathf.PI / 180f) * awayFromStarting;

            // The ship's parent is moved, not the ship. x and z are copied from the parent's
            // current position, so only y changes: the stored initial y plus the bob offset.
            GameObject parent_object = shipObject.transform.parent.gameObject;
            Vector3 position = this.initialPosition;
            position.x = parent_object.transform.position.x + 0.0f;
            position.y = this.initialPosition.y + rate_y;
            position.z = parent_object.transform.position.z + 0.0f;
            parent_object.transform.position = position;
        }

        public void SetAlpha(float alpha, float time = 0)
        {
            // A time of 0 applies the alpha at once and stops any running fade.
            if (time == 0)
            {
                delta_alpha = 0;
                now_alpha = alpha;
                target_alpha = alpha;
                shipInfo.SetAlpha(alpha);
                return;
            }
            target_alpha = alpha;
            // Rate per second: from 1 to 0 over 0.5 s gives −2, so Update reaches 0 after half a
            // second.
            delta_alpha = (target_alpha - now_alpha) / time;
            shipInfo.SetAlpha(now_alpha);
        }

        protected virtual void Update()
        {
            // Each direction steps by the rate and snaps to the target when it passes it, then
            // zeroes the rate so the fade stops; the snap keeps alpha from overshooting.
            if (delta_alpha > 0)
            {
                now_alpha += delta_alpha * Time.deltaTime;
                if (now_alpha > target_alpha)
                {
                    now_alpha = target_alpha;
                    delta_alpha = 0;
                }
                shipInfo.SetAlpha(now_alpha);
            }
            if (delta_alpha < 0)
            {
                now_alpha += delta_alpha * Time.deltaTime;
                if (now_alpha < target_alpha)
                {
                    now_alpha = target_alpha;
                    delta_alpha = 0;
                }
                shipInfo.SetAlpha(now_alpha);
            }
        }

        public void PlayBundleScript(string scriptName)
        {
            // Passing true includes inactive children, so scripts on disabled objects also receive
            // the call.
            AssetBundleScript[] scripts = this.gameObject.GetComponentsInChildren<AssetBundleScript>(true);
            for (int i = 0; i < scripts.Length; ++i)
            {
                scripts[i].PlayScript(scriptName);
            }
        }

    }
}
