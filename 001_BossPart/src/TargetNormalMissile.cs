/*
 * A normal missile attack object that lives 10 seconds, or at most 1 more second after its first
 * collision, then unregisters from AttackObjectManager and destroys itself. On collision it hides
 * its mesh, stops its motion, shortens its trail and shows a hit light 20 units above itself for
 * 0.2 seconds. It also calls TurnSkyDark(false). Upper missiles play an explosion once per index
 * slot. The light and the explosion flags are static, so all missiles share them.
 */
using UnityEngine;

public class TargetNormalMissile : TargetBulletBase
{
    private float time;
    private float flash_time;
    private float sky_time;
    private bool is_upper;
    private bool is_init;

    /// <summary>
    /// Only one light exists across all missiles; a later hit moves and reparents the existing
    /// light instead of creating another.
    /// </summary>
    private static GameObject flash_light = null;
    /// <summary>
    /// There are two slots indexed by index, so index must be 0 or 1, or an
    /// IndexOutOfRangeException is thrown.
    /// </summary>
    private static bool[] is_disp_exp = new bool[2];

    public bool IsUpper
    {
        get { return is_upper; }
    }

    public void Init(int _index, GameObject[] ignore_object, bool _is_upper, int ship_id, TargetBulletBase.TARGET_COLOR target_color, int ado_id)
    {
        Init(_index, AttackObject.TYPE.MISSILE_NORMAL, ignore_object, ship_id, target_color, ado_id);
        gameObject.transform.parent = QuestBattleManager.Instance.stage.transform;
        Rigidbody body = gameObject.GetComponent<Rigidbody>();
        // The lifetime countdown is 10 seconds.
        time = 10f;
        body.mass = 0.001f;
        is_upper = _is_upper;
        // Clears this slot so the next upper missile with this index can explode again.
        is_disp_exp[_index] = false;
        // This class's own flag, separate from the base's IsInit; Update and collisions are
        // ignored until it is set and after destruction.
        is_init = true;
    }

    public override void SetColliderEnable(bool flag)
    {
        SphereCollider sphere = gameObject.GetComponent<SphereCollider>();
        if (sphere != null)
        {
            sphere.enabled = flag;
        }
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        if (!is_init)
        {
            return;
        }
        base.Update();

        time -= Time.deltaTime;
        if (time < 0f)
        {
            // The shared light is destroyed here if it exists, whichever missile it is attached
            // to.
            if (flash_light != null)
            {
                Object.Destroy(flash_light);
                flash_light = null;
            }
            AttackObjectManager.Instance.Remove(gameObject);
            Object.Destroy(gameObject);
            is_init = false;
        }

        flash_time += Time.deltaTime;
        // The light is removed after 0.2 seconds only when this missile is its parent.
        if (flash_time > 0.2f && flash_light != null && flash_light.transform.parent == gameObject.transform)
        {
            Object.Destroy(flash_light);
            flash_light = null;
        }
    }

    /// <summary>
    /// base.OnCollisionEnter is not called here.
    /// </summary>
    protected override void OnCollisionEnter(Collision collision)
    {
        if (!is_init)
        {
            return;
        }

        MeshRenderer mesh_renderer = gameObject.GetComponent<MeshRenderer>();
        mesh_renderer.enabled = false;

        Rigidbody body = gameObject.GetComponent<Rigidbody>();
        SphereCollider sphere = gameObject.GetComponent<SphereCollider>();
        if (sphere != null)
        {
            sphere.enabled = false;
        }
        body.velocity = Vector3.zero;

        TrailRenderer trail = gameObject.GetComponent<TrailRenderer>();
        trail.time = 0.1f;

        // Caps the remaining lifetime at 1 second. With 7 seconds left it drops to 1, and with 0.5
        // seconds left it stays at 0.5.
        if (time > 1f)
        {
            time = 1f;
        }

        ConstantForce force = gameObject.GetComponent<ConstantForce>();
        if (force != null)
        {
            force.enabled = false;
        }

        // The light, sky and explosion steps run only when the collision has a contact point.
        if (collision.contacts.Length > 0)
        {
            Vector3 hit_point = collision.contacts[0].point;
            GameObject light_prefab = EffectManager.Instance.prefab_hit_light;
            if (flash_light == null)
            {
                flash_light = Object.Instantiate<GameObject>(light_prefab);
            }
            Vector3 light_pos = gameObject.transform.position;
            // The light is placed above the missile's own position, not above the contact point.
            light_pos.y += 20f;
            flash_light.transform.position = light_pos;
            // Parenting makes the light follow the missile and makes it eligible for the
            // 0.2-second removal in Update.
            flash_light.transform.parent = gameObject.transform;
            flash_time = 0f;

            EffectManager.Instance.TurnSkyDark(false);

            // Only upper missiles explode, at most once per index slot until Init clears the slot.
            if (is_upper && !is_disp_exp[index])
            {
                EffectManager.Instance.PlayExplosion(hit_point);
                is_disp_exp[index] = true;
            }
        }
    }

    private void OnCollisionStay(Collision collision)
    {
    }

    private void OnCollisionExit(Collision collision)
    {
    }
}
