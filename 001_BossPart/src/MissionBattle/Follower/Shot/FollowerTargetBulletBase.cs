/*
 * Base class for bullets fired at a target. A subclass calls the protected Init, which sets
 * is_init; until then Update and OnCollisionEnter return at once. Start caches the manager
 * instances and stores the Rigidbody's velocity as init_vel. Each Update then holds normal bullets
 * at a fixed velocity, and removes the bullet from FollowerAttackObjectManager and the scene once
 * it has hit or been flagged through the parameterless Destroy. Leaving every camera's view
 * removes it too.
 */
using UnityEngine;
using MissionBattle.Follower.Battle;

namespace MissionBattle.Follower.Shot
{


    /// <summary>
    /// ターゲットの弾の基底クラス
    /// </summary>
    public abstract class FollowerTargetBulletBase : FollowerAttackObject
    {
        // 炎の時の炎色
        public static Color target_fire_color = new Color(0.95686275f, 0.08235294f, 0.08235294f, 1.0f);

        // 木の時の緑色
        public static Color target_wind_color = new Color(0.10980392f, 0.67058825f, 0f, 1.0f);

        // 水の時の水色
        public static Color target_water_color = new Color(0f, 0.3019608f, 1.0f, 1.0f);

        // 暗の時の黒
        public static Color target_black_color = (Color)new Color32(0, 0, 0, 0);
        protected TargetBulletBase.TARGET_COLOR target_color;

        // 明示的な削除指示
        protected bool is_destroy;
        // 発射元の船のID
        public int ship_id;
        /// <summary>
        /// Set by Init and cleared once a hit has removed the bullet, so Update and collisions do
        /// nothing before setup or after removal.
        /// </summary>
        bool is_init;
        /// <summary>
        /// Set by OnCollisionEnter or SetHit; the next Update removes the bullet.
        /// </summary>
        bool is_hit;
        bool is_mark_on;
        // 発射時の初速
        Vector3 init_vel;
        /// <summary>
        /// Looked up lazily by SetColliderEnable and kept afterwards.
        /// </summary>
        SphereCollider m_pSphereCollider;
        protected FollowerAttackObjectManager m_pAtkObjMng;
        protected EffectManager m_pEffectMng;
        protected SoundManager m_pSoundMng;

        /// <summary>
        /// ターゲットカラー
        /// </summary>
        public TargetBulletBase.TARGET_COLOR TargetColor
        {
            get { return target_color; }
            set { target_color = value; }
        }

        //=========================================================================
        // 初期化
        //--
        // 引数  int _index              発射するショットのインデックス
        //      Follower.Battle.FollowerAttackObject.TYPE _type 自分がどんな弾タイプかを伝える 
        //      GameObject[] ignore_object  当たり判定の除外オブジェクトリスト
        //      int ship_id 発射元の船のIDを取得
        //      TargetBulletBase.TARGET_COLOR target_color 対象の色
        // 戻り値	なし
        //=========================================================================
        protected void Init(int _index, FollowerAttackObject.TYPE _type, GameObject[] ignore_object, int ship_id, TargetBulletBase.TARGET_COLOR target_color, int ado_id)
        {
            // Calls the four-argument FollowerAttackObject Init first, then fills in the
            // target-specific fields.
            Init(_index, _type, ignore_object, ado_id);
            is_hit = false;
            is_init = true;
            this.ship_id = ship_id;
            this.target_color = target_color;
        }

        public override void Awake()
        {
            // Clearing is_destroy keeps a fresh bullet from being removed on its first Update.
            base.Awake();
            is_destroy = false;
        }

        //=========================================================================
        // 初期化チェック
        //--
        // 戻り値	bool	初期化してればtrue
        // 引数		なし
        //=========================================================================
        protected bool IsInit()
        {
            return is_init;
        }

        //=========================================================================
        // 命中チェック
        //--
        // 戻り値	bool	命中したらtrue
        // 引数		なし
        //=========================================================================
        protected bool IsHit()
        {
            return is_hit;
        }

        //=========================================================================
        // コライダーのON/OFF
        //--
        // 戻り値	なし
        // 引数		bool flag		ON→true OFF→false
        //=========================================================================
        public void SetColliderEnable(bool enable)
        {
            // If there is no SphereCollider, the call has no effect.
            if (m_pSphereCollider == null)
            {
                m_pSphereCollider = gameObject.GetComponent<SphereCollider>();
            }
            if (m_pSphereCollider != null)
            {
                m_pSphereCollider.enabled = enable;
            }
        }

        //=========================================================================
        // ヒットフラグセット
        //--
        // 戻り値	なし
        // 引数		なし
        //=========================================================================
        protected void SetHit()
        {
            is_hit = true;
        }

        public override void Start()
        {
            base.Start();
            m_pAtkObjMng = FollowerAttackObjectManager.Instance;
            m_pEffectMng = EffectManager.Instance;
            // Captures the velocity CreateBullet set before this Start ran; normal bullets keep
            // being reset to it.
            init_vel = GetComponent<Rigidbody>().velocity;
        }

        public override void Update()
        {
            if (!is_init)
            {
                return;
            }

            base.Update();
            Vector3 pos = gameObject.transform.position;
            pos.y += 0.325f;

            CheckMyShipDamage(false);

            // 明示的な削除指示があったら強制的に削除する
            if (is_destroy)
            {
                DestroyBullet();
            }

            if (type == TYPE.BULLET_NORMAL)
            {
                if (!is_mark_on)
                {
                    // Rewritten every frame, which overrides forces and collisions: a start
                    // velocity of 10 becomes a steady 40 while is_mark_on is false, and 10 once it
                    // is true.
                    GetComponent<Rigidbody>().velocity = init_vel * 4.0f;
                }
                else
                {
                    GetComponent<Rigidbody>().velocity = init_vel;
                }
            }

            // 命中したので削除する
            if (is_hit)
            {
                CheckMyShipDamage(true);

                m_pAtkObjMng.Remove(gameObject);
                Destroy(gameObject);
                // Destroy only takes effect at the end of the frame, so clearing is_init stops
                // later Update and collision calls from repeating the removal.
                is_init = false;
            }
        }

        //=========================================================================
        // 破棄する
        //--
        // 戻り値	なし
        // 引数		なし
        //=========================================================================
        public virtual void Destroy()
        {
            // Only flags the bullet, and the removal happens on the next Update. Calls that pass
            // gameObject elsewhere in this class go to Unity's Object.Destroy instead of this
            // overload.
            is_destroy = true;
        }

        //=========================================================================
        // 破棄する
        //--
        // 戻り値	なし
        // 引数		なし
        //=========================================================================
        void DestroyBullet()
        {
            // Removing the object from the manager first keeps the manager from holding an entry
            // for a destroyed object.
            m_pAtkObjMng.Remove(gameObject);
            Destroy(gameObject);
        }

        //=========================================================================
        // 自船への被弾チェック
        //--
        // 戻り値	なし
        // 引数		bool is_force_hit           ダメージを与えるか
        //=========================================================================
        void CheckMyShipDamage(bool is_force_hit)
        {
        }

        //=========================================================================
        // スクリーン描画範囲外
        //--
        // 戻り値	なし
        // 引数		なし
        //=========================================================================
        void OnBecameInvisible()
        {
            // Runs once no camera renders the bullet any longer.
            CheckMyShipDamage(false);
            DestroyBullet();
        }

        //=========================================================================
        // クリック時コールバック
        //--
        // 戻り値	なし
        // 引数		なし
        //=========================================================================
        void OnClick()
        {
        }

        //=========================================================================
        // 当たり判定
        //--
        // 戻り値	なし
        // 引数		Collision collision         当たった相手のデータ
        //=========================================================================
        protected virtual void OnCollisionEnter(Collision collision)
        {
            if (!IsInit())
            {
                return;
            }

            // 相手がプレイヤーだったら自船の弾の削除とかしない
            FollowerPlayerShipControl player = collision.gameObject.GetComponent<FollowerPlayerShipControl>();
            if (player != null)
            {
            }

            // Any collision after Init counts as a hit, whatever the other object is.
            is_hit = true;
            if (collision.contacts.Length > 0)
            {
                // 当たった座標を取って置く
                ContactPoint point = collision.contacts[0];
                Vector3 pos = point.point;

                // The ray starts 10 units out along the contact normal and points back at the
                // surface, and it is cast against this collider only, which gives a point on its
                // actual surface; if it misses, the raw contact point is kept.
                Ray ray;
                ray = new Ray();
                // ヒットしたポイントの法線の反対方向に的に衝突する分だけ長くする
                ray.direction = point.normal * -1.0f;
                // レイキャストする位置から
                ray.origin = point.point + point.normal * 10.0f;
                // レイをするオブジェクトを取得して保存
                Collider col = collision.collider;
                RaycastHit hitinfo2;
                if (col.Raycast(ray, out hitinfo2, 10.0f))
                {
                    pos = hitinfo2.point;
                }

                FollowerEnemyShipControl enemy = collision.gameObject.GetComponent<FollowerEnemyShipControl>();

                // The impact effect and sound play only when the other object is an enemy ship.
                if (enemy != null)
                {
                    PlayImpactEffect(pos);
                    SoundManager.Play3DSound("se_1008", pos);
                }
            }
        }

        //=========================================================================
        // インパクトエフェクト再生
        //--
        // 引数	Vector3		point	エフェクトを再生する座標
        //=========================================================================
        protected virtual void PlayImpactEffect(Vector3 point)
        {
        }

        // ランダムな色を返す
        public static TargetBulletBase.TARGET_COLOR GetRandomColor()
        {
            // The integer Random.Range excludes its upper bound, so idx is 0–9, and the values
            // 0–5, six in ten, give MAX.
            int idx = Random.Range(0, 10);
            if(idx < 6)
            {       // 6割無色

                return TargetBulletBase.TARGET_COLOR.MAX;
            }
            else
            {       // あとは
                // The remaining four in ten pick one of the first four colors, 10% each.
                idx = Random.Range(0, 4);
                return (TargetBulletBase.TARGET_COLOR)idx;
            }
        }

        /// <summary>
        /// Empty hook for subclasses to override.
        /// </summary>
        public virtual void OnDestroy()
        {
        }
    }
}
