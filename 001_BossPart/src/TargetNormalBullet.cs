/*
 * A normal bullet attack object that is parented to the battle stage when it is set up. After a
 * hit it hides its mesh and fades the tint alpha of its materials from 1 to below 0 over about 0.2
 * seconds. It then unregisters from AttackObjectManager and destroys itself.
 */
using UnityEngine;

public class TargetNormalBullet : TargetBulletBase
{
    private float alpha;

    public void Init(int _index, GameObject[] ignore_object, int ship_id, TargetBulletBase.TARGET_COLOR target_color, int ado_id)
    {
        // The base Init is called with the BULLET_NORMAL type.
        Init(_index, AttackObject.TYPE.BULLET_NORMAL, ignore_object, ship_id, target_color, ado_id);
        Rigidbody body = gameObject.GetComponent<Rigidbody>();
        if (body != null)
        {
            body.mass = 0.1f;
        }
        // Alpha is reset to fully opaque on each Init, so the fade starts from 1.
        alpha = 1f;
        gameObject.transform.parent = QuestBattleManager.Instance.stage.transform;
    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        // Nothing runs, including base.Update, until the base Init has completed.
        if (!IsInit())
        {
            return;
        }
        base.Update();

        if (IsHit())
        {
            // At 60 fps, deltaTime is about 0.0167, so alpha drops about 0.083 per frame and goes
            // below 0 after about 13 frames.
            alpha -= Time.deltaTime / 0.2f;

            MeshRenderer mesh_renderer = gameObject.GetComponent<MeshRenderer>();
            mesh_renderer.enabled = false;
            Color color = mesh_renderer.materials[0].GetColor("_TintColor");
            color.a = alpha;
            mesh_renderer.materials[0].SetColor("_TintColor", color);

            TrailRenderer trail = gameObject.GetComponent<TrailRenderer>();
            color = trail.materials[0].GetColor("_TintColor");
            color.a = alpha;
            trail.materials[0].SetColor("_TintColor", color);

            if (alpha < 0f)
            {
                // The bullet is unregistered from the manager before it is destroyed.
                AttackObjectManager.Instance.Remove(gameObject);
                Object.Destroy(gameObject);
                alpha = 0f;
            }
        }
    }

    protected override void PlayImpactEffect(Vector3 point)
    {
        // Each impact creates a new effect instance at the contact point, placed under the effect
        // root.
        GameObject effect = Object.Instantiate<GameObject>(EffectManager.Instance.prefab_impact_fire);
        effect.transform.position = point;
        effect.transform.parent = EffectManager.Instance.effect_object.transform;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    private void OnPress()
    {
        DebugUtils.Log("OnPress");
    }

    private void OnRelease()
    {
        DebugUtils.Log("OnRelease");
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
    }

    private void OnCollisionStay(Collision collision)
    {
    }

    private void OnCollisionExit(Collision collision)
    {
    }
}
