/*
 * Steers a physics-driven missile toward a point offset from an enemy ship's collision center,
 * removes it after a countdown, and fades it out after impact. Init sets the starting velocity,
 * the target and a 10-second lifetime, and sets is_init, which gates both Update and
 * OnCollisionEnter. Start caches the components that those two methods read without further
 * lookups. Each frame Update solves the vertical motion under the constant force for a time of
 * flight, then rescales horizontal velocity so the missile reaches the target at that moment. A
 * hit stops the body, shortens the countdown, moves the shared flash light onto this missile and
 * plays the explosion at most once per index slot until the next Init for that slot.
 */
using UnityEngine;

/// <summary>
/// ホーミングするミサイル
/// </summary>
public class HomingMissile : AttackObject
{
    /// <summary>
    /// Starts at 1 in Init and drops by 1 every 0.2 seconds after a hit; the value is written into
    /// the alpha of both materials' _TintColor.
    /// </summary>
    private float alpha;
    private bool is_hit;
    /// <summary>
    /// Seconds left before Update deactivates the missile and removes this component: 10 after
    /// Init, then the trail time (0.1) once it hits.
    /// </summary>
    private float time;                 // カウント
    /// <summary>
    /// Seconds since this missile last placed the flash light; a hit resets it to 0, and past 0.2
    /// Update destroys the light if it is still parented here.
    /// </summary>
    private float flash_time;           // フラッシュ光補正

    private float sky_time;             // 空の調整時間

    /// <summary>
    /// Only missiles with this flag set can trigger the explosion effect on impact.
    /// </summary>
    private bool is_upper;              // 上空を飛んでいるか
    public bool IsUpper
    {
        get { return is_upper; }
    }

    /// <summary>
    /// Set by Init and cleared on timeout; while false, Update and OnCollisionEnter return at once,
    /// so a missile that was never initialised stays inert.
    /// </summary>
    private bool is_init;               // 初期化した後かどうか

    // ターゲット位置
    private int target_ship_id;
    /// <summary>
    /// Added to the ship's collision center each frame to give the aim point.
    /// </summary>
    private Vector3 target_offset;

    /// <summary>
    /// The flash light is static and shared by all missiles, so whichever missile passes its
    /// timeout, or the missile it is parented to after the 0.2 second flash window, destroys it
    /// for all of them.
    /// </summary>
    private static GameObject flash_light = null;  // 光の発生源
    /// <summary>
    /// One slot per index and only two slots, so the index passed to Init must be 0 or 1. Init
    /// clears the slot, and the first upper hit for that index sets it, so later hits sharing the
    /// index skip the explosion.
    /// </summary>
    private static bool[] is_disp_exp = new bool[2];    // 爆発エフェクトを表示したかどうかのフラグ

    /// <summary>
    /// 敵Shipの管理クラス
    /// </summary>
    private EnemyShipManager2 m_pEnemyShipMng2;

    /// <summary>
    /// ConstantForceのキャッシュ
    /// </summary>
    private ConstantForce m_pConstantForce;

    /// <summary>
    /// MeshRendererのキャッシュ
    /// </summary>
    private MeshRenderer m_pMeshRenderer;

    /// <summary>
    /// Materialのキャッシュ
    /// </summary>
    private Material m_pMeshMt;

    /// <summary>
    /// TrailRendererのキャッシュ
    /// </summary>
    private TrailRenderer m_pTrailRenderer;

    /// <summary>
    /// TrailMaterialのキャッシュ
    /// </summary>
    private Material m_pTrailMt;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="_index"></param>
    /// <param name="ignore_object"></param>
    /// <param name="target_ship_id"></param>
    /// <param name="init_vel"></param>
    /// <param name="target_offset"></param>
    /// <param name="_is_upper"></param>
    /// <param name="ado_id"></param>
    public void Init( int _index, GameObject[] ignore_object, int target_ship_id,
        Vector3 init_vel, Vector3 target_offset, bool _is_upper, int ado_id )
    {
        base.Init( _index, TYPE.MISSILE_NORMAL, ignore_object, ado_id );

        gameObject.transform.parent = QuestBattleManager.Instance.stage.transform;

        Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();

        time = 10.0f;	// 10秒で消滅判定
        // Update divides the constant force by this mass to get vertical acceleration, so with
        // 0.001 a force.y of -0.01 gives an acceleration of -10.
        rigidbody.mass = 0.001f;

        rigidbody.velocity = init_vel;

        is_upper = _is_upper;

        // Cleared here so the first upper hit after this Init can play the explosion again.
        is_disp_exp[_index] = false;

        alpha = 1.0f;

        is_init = true;

        this.target_ship_id = target_ship_id;
        this.target_offset = target_offset;

        Vector3 disp_vel = init_vel;
        disp_vel.y = 0.0f;
    }

    /// <summary>
    /// Colliderの設定
    /// </summary>
    /// <param name="enable"></param>
    public void SetColliderEnable(bool enable)
    {
        // Does nothing when no SphereCollider is attached.
        SphereCollider collider = gameObject.GetComponent<SphereCollider>();
        if (collider != null)
        {
            collider.enabled = enable;
        }
    }

    public override void Start()
    {
        base.Start();
        // Update uses the manager and the constant force without null checks, so these must be
        // present on the object before the first Update after Init.
        m_pEnemyShipMng2 = BaseSingleton<EnemyShipManager2>.Instance;

        m_pConstantForce = gameObject.GetComponent<ConstantForce>();
 
        m_pMeshRenderer = gameObject.GetComponent<MeshRenderer>();
        // Reading .material gives this renderer its own material instance, so the alpha fade in
        // Update changes only this missile.
        m_pMeshMt = m_pMeshRenderer.material;

        m_pTrailRenderer = gameObject.GetComponent<TrailRenderer>();
        m_pTrailMt = m_pTrailRenderer.material;
    }

    public override void Update()
    {
        if (!is_init)
        {
            return;
        }

        // When the ship is not found, steering is skipped for this frame and the missile keeps its
        // current velocity.
        EnemyShip enemy_ship = m_pEnemyShipMng2.SearchEnemeyShip( target_ship_id );

        if (enemy_ship != null)
        {
            EnemyShipControl ship_control = enemy_ship.ship.GetComponent<EnemyShipControl>();

            Vector3 target_pos = ship_control.GetCollisionCenter();
            target_pos += target_offset;

            Vector3 target_vec = target_pos - gameObject.transform.position;

            // Solves dy = vy*t + a*t*t/2 for t, rewritten as a*t*t + 2*vy*t - 2*dy = 0 with a = f,
            // b = 2*vy and c = -2*dy; d is its discriminant.
            float f = m_pConstantForce.force.y / this.GetComponent<Rigidbody>().mass;
            float b = 2 * GetComponent<Rigidbody>().velocity.y;
            float c = -2 * target_vec.y;
            float d = b * b - 4 * f * c;

            // When d is 0 or less the target height has no distinct crossing on the current arc,
            // so velocity is left unchanged.
            if (d > 0)
            {
                float t;

                float t1 = (-b + Mathf.Sqrt(d)) / (2 * f);
                float t2 = (-b - Mathf.Sqrt(d)) / (2 * f);

                // Takes the later root, the crossing on the way down; for example a = -10, vy = 10
                // and dy = 0 give roots 0 and 2, so t = 2.
                if (t1 > t2)
                {
                    t = t1;
                }
                else
                {
                    t = t2;
                }

                // Steers only when the arrival time lies in the future.
                if (t > 0)
                {
                    // Horizontal velocity becomes horizontal distance divided by t while vertical
                    // velocity is kept, so a 30-unit horizontal gap with t = 2 gives 15 units per
                    // second.
                    target_vec.y = 0;
                    Vector3 def_vel = Vector3.zero;

                    def_vel.x = target_vec.x / t;
                    def_vel.z = target_vec.z / t;
                    def_vel.y = GetComponent<Rigidbody>().velocity.y;

                    GetComponent<Rigidbody>().velocity = def_vel;
                }
            }
        }

        // 所定時間たったら破壊
        time -= Time.deltaTime;
        if (time < 0)
        {
            if (flash_light != null)
            {
                Destroy(flash_light);
                flash_light = null;
            }

            // Deactivating the object and clearing is_init stop further updates and collision
            // handling; Destroy(this) removes only this component, not the GameObject.
            gameObject.SetActive(false);

            is_init = false;

            Destroy(this);
        }

        flash_time += Time.deltaTime;
        if (flash_time > 0.2f)
        {
            if (flash_light != null && flash_light.transform.parent == gameObject.transform)
            {
                Destroy(flash_light);
                flash_light = null;
            }
        }

        // あたったらalpha値を下げる
        if (is_hit)
        {
            // With the 0.1-second countdown set on hit, the missile is removed when alpha has
            // fallen to about 0.5.
            alpha -= Time.deltaTime / 0.2f;

            m_pMeshRenderer.enabled = false;

            // Both materials need a _TintColor property for this fade.
            Color tint_color = m_pMeshMt.GetColor("_TintColor");
            tint_color.a = alpha;
            m_pMeshMt.SetColor("_TintColor", tint_color);

            tint_color = m_pTrailMt.GetColor("_TintColor");
            tint_color.a = alpha;
            m_pTrailMt.SetColor("_TintColor", tint_color);
        }
    }

    /// <summary>
    /// 物体同士がぶつかった時
    /// めり込みから脱出する時、ではなく
    /// まさにぶつかった時に起こる
    /// </summary>
    /// <param name="collision">衝突に関する情報</param>
    private void OnCollisionEnter(Collision collision)
    {
        if (!is_init)
        {
            return;
        }

        // Update starts the fade from the next frame once this is set.
        is_hit = true;
        {
            // Unparents child objects that carry a TrailRenderer, so they no longer move with the
            // missile.
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                GameObject child_obj = gameObject.transform.GetChild(i).gameObject;
                TrailRenderer trail = child_obj.GetComponent<TrailRenderer>();
                if (trail)
                {
                    trail.gameObject.transform.parent = null;
                }
            }
        }

        // 見た目上の停止
        m_pMeshRenderer.enabled = false;

        // 物理演算をストップさせることで停止演出を行う
        {
            Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();

            // 当たり判定を切る
            SphereCollider sphereCollider = gameObject.GetComponent<SphereCollider>();
            if (sphereCollider != null)
            {
                sphereCollider.enabled = false;
            }

            // 停止
            rigidbody.velocity = Vector3.zero;

            // カウントを命中後に設定する
            m_pTrailRenderer.time = 0.1f;
            // The countdown becomes the trail time, so the missile disappears about 0.1 seconds
            // after impact.
            time = m_pTrailRenderer.time;

            // ばらつきが大きすぎるならクランプ
            if (time > 1.0f)
            {
                time = 1.0f;
            }
        }

        // 慣性力を切る
        if (m_pConstantForce != null)
        {
            // Disabling the constant force keeps the stopped missile from being pushed again.
            m_pConstantForce.enabled = false;
        }

        // 光源生成
        if (collision.contacts.Length > 0)
        {
            // Only the first contact point is used, and only for the explosion and sound; the
            // light itself is placed 20 units above the missile.
            ContactPoint contact = collision.contacts[0];
            Vector3 pos = contact.point;

            EffectManager effectMgr = EffectManager.Instance;

            GameObject prefab_flash = effectMgr.prefab_hit_light;

            // An existing shared light is reused and moved onto this missile instead of a second
            // one being created.
            if (flash_light == null)
            {
                flash_light = GameObject.Instantiate(prefab_flash) as GameObject;
            }

            Vector3 flash_pos = gameObject.transform.position;
            flash_pos.y += 20f;

            flash_light.transform.position = flash_pos;
            // Parenting the light to this missile makes it the owner for the 0.2-second check in
            // Update.
            flash_light.transform.parent = gameObject.transform;
            flash_time = 0f;

            effectMgr.TurnSkyDark(false);

            // The per-index flag lets only the first upper-flying hit for each slot show the
            // explosion.
            if (is_upper && !is_disp_exp[index])
            {
                effectMgr.PlayExplosion(pos);
                is_disp_exp[index] = true;
            }

            SoundManager.Play3DSound("se_1009", pos, true);
        }
    }
}
