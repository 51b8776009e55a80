/*
 * Enemy-side normal bullet built on FollowerTargetBulletBase. Init registers it as BULLET_NORMAL
 * and sets a light mass. After a hit, Update hides the mesh, lowers the tint alpha of the mesh and
 * trail, and removes the bullet once alpha drops below zero. Impacts on enemy ships spawn a fire
 * effect.
 */
using UnityEngine;
using MissionBattle.Follower.Battle;

namespace MissionBattle.Follower.Shot
{


/// <summary>
/// 通常弾
/// </summary>
public class FollowerTargetNormalBullet : FollowerTargetBulletBase
{
    // 透明度用
    float alpha;

    //=========================================================================
    // 初期化
    //--
    // 引数	int                         _index	    発射番号
    //      GameObject[]                ignore_object   当たり判定を無視するオブジェクトリスト
    //      int                         ship_id 発射した船のID
    //      TargetBulletBase.TARGET_COLOR target_color 対象の色
    // 戻り値	なし
    //=========================================================================
    public void Init(int _index, GameObject[] ignore_object, int ship_id, TargetBulletBase.TARGET_COLOR target_color, int ado_id)
    {		
        Init(_index, TYPE.BULLET_NORMAL, ignore_object, ship_id, target_color, ado_id);
        Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();
        if (rigidbody != null)
        {
            // Mass only changes how the bullet exchanges momentum in collisions; the base Update
            // resets its velocity every frame.
            rigidbody.mass = 0.1f;
        }

        alpha = 1.0f;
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
        if (!IsInit())
        {
            return;
        }

        // On the hit frame the base Update has already scheduled destruction, so the fade below
        // runs on that same frame before the object is removed.
        base.Update();
        if(IsHit())
        {
            // Alpha falls by deltaTime / 0.2 per call; at 60 fps (deltaTime about 0.0167) that is
            // about 0.083 per call.
            alpha -= Time.deltaTime / 0.2f;

            MeshRenderer mesh_render = gameObject.GetComponent<MeshRenderer>();
            mesh_render.enabled = false;
            // Renderer.materials gives this renderer its own material instances, so the tint
            // change does not reach other bullets that share the material.
            Color mesh_color = mesh_render.materials[0].GetColor("_TintColor");
            mesh_color.a = alpha;
            mesh_render.materials[0].SetColor("_TintColor", mesh_color);

            TrailRenderer trail = gameObject.GetComponent<TrailRenderer>();
            mesh_color = trail.materials[0].GetColor("_TintColor");
            mesh_color.a = alpha;
            trail.materials[0].SetColor("_TintColor", mesh_color);

            // 0.0f*10 is 0, so removal happens once alpha goes negative.
            if(alpha < 0.0f*10)
            {

                m_pAtkObjMng.Remove(gameObject);
                Destroy(gameObject);
                alpha = 0.0f;
            }
        }        
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
    }

    protected override void PlayImpactEffect(Vector3 point)
    {
        GameObject effect = null;
        // Always uses the fire impact prefab, whatever the target color; it is placed at the
        // refined hit point and parented under the effect manager's object.
        GameObject prefab = EffectManager.Instance.prefab_impact_fire;

        effect = Instantiate(prefab) as GameObject;
        effect.transform.position = point;
        effect.transform.parent = EffectManager.Instance.effect_object.transform;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    void OnPress()
    {
        DebugUtils.Log("OnPress");
    }

    void OnRelease()
    {
        DebugUtils.Log("OnRelease");
    }

    void OnCollisionStay(Collision collision)
    {
    }

    void OnCollisionExit(Collision collision)
    {
    }
}
}
