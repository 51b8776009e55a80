/*
 * Player bullet built on FollowerTargetBulletBase. Init sets the BULLET_NORMAL type and a very
 * small Rigidbody mass, and Start caches the mesh and trail materials. Once the base class reports
 * a hit, Update hides the mesh and fades the tint alpha to zero over 0.1 s, then deactivates the
 * object and removes this component. On collision, child trails are detached so they finish on
 * their own.
 */
using UnityEngine;
using MissionBattle;
using MissionBattle.Follower;
using MissionBattle.Follower.Battle;

namespace MissionBattle.Follower.Shot
{
    public class FollowerPlayerNormalBullet : FollowerTargetBulletBase
    {
        private float alpha;

        private MeshRenderer m_pMeshRenderer;
        private Material m_pMeshMt;

        private TrailRenderer m_pTrailRenderer;
        private Material m_pTrailMt;

        public FollowerPlayerNormalBullet()
        {
        }

        public void Init(int _index, GameObject[] ignore_object, int ship_id, TargetBulletBase.TARGET_COLOR target_color, int damage)
        {
            base.Init(_index, FollowerAttackObject.TYPE.BULLET_NORMAL, ignore_object, ship_id, target_color, damage);
            // 質量を変更
            if (gameObject.GetComponent<Rigidbody>() != null)
            {
                // The mass is set to 0.001 only when a Rigidbody is present.
                gameObject.GetComponent<Rigidbody>().mass = 0.001f;
            }
            alpha = 1.0f;
        }

        public override void Awake()
        {
            base.Awake();
            // The destroy flag starts cleared; the Destroy() override below only sets it and
            // destroys nothing itself.
            is_destroy = false;
        }

        public override void Start()
        {
            base.Start();
            m_pMeshRenderer = gameObject.GetComponent<MeshRenderer>();
            // Reading renderer.material gives a per-renderer material instance, so the alpha fade
            // touches only this bullet.
            m_pMeshMt = m_pMeshRenderer.material;

            m_pTrailRenderer = gameObject.GetComponent<TrailRenderer>();
            m_pTrailMt = m_pTrailRenderer.material;
        }

        public override void Update()
        {
            if (!IsInit())
            {
                return;
            }
            if (IsHit())
            {
                // Alpha falls by 10 per second, from 1 to 0 in 0.1 s. The mesh is hidden at once,
                // and only the tint alpha of the mesh and trail materials fades.
                alpha -= Time.deltaTime / 0.1f;
                m_pMeshRenderer.enabled = false;
                Color color = m_pMeshMt.GetColor("_TintColor");
                color.a = alpha;
                m_pMeshMt.SetColor("_TintColor", color);
                color = m_pTrailMt.GetColor("_TintColor");
                color.a = alpha;
                m_pTrailMt.SetColor("_TintColor", color);
                // Destroy(this) is UnityEngine.Object.Destroy on this component, so the
                // deactivated GameObject itself remains.
                if (alpha < 0)
                {
                    alpha = 0f;
                    gameObject.SetActive(false);
                    Destroy(this);
                }
            }
        }

        protected override void PlayImpactEffect(Vector3 point)
        {
            GameObject pImpactFire = null;
            // The impact effect is spawned at the hit point and parented under the effect
            // manager's effect object.
            GameObject pImpactFile = m_pEffectMng.prefab_impact_fire;
            pImpactFire = (GameObject)GameObject.Instantiate(pImpactFile);
            pImpactFire.transform.position = point;
            pImpactFire.transform.parent = m_pEffectMng.effect_object.transform;
            // ヒット時のダメージ（テスト仕様）
            BaseSingleton<FollowerEnemyManager>.Instance.TargetShipControl.NowHP -= 50;
        }

        private void DestroyBullet()
        {
            GameObject.Destroy(gameObject);
        }

        public override void Destroy()
        {
            is_destroy = true;
        }

        protected override void OnCollisionEnter(Collision collision)
        {
            base.OnCollisionEnter(collision);

            // 軌跡削除
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                GameObject child = gameObject.transform.GetChild(i).gameObject;
                TrailRenderer tr = child.GetComponent<TrailRenderer>();
                if (tr && tr.gameObject.activeSelf)
                {
                    tr.autodestruct = true;
                    tr.gameObject.transform.parent = null;
                }
            }

        }
    }
}
