/*
 * Player normal bullet built on BossTargetBulletBase. Init registers it as BULLET_NORMAL and
 * resets its fade. Start caches the mesh and trail materials and parents the bullet under the
 * stage. After a hit, Update fades the bullet's _TintColor over 0.1 s, then deactivates the object
 * and removes this component. The same happens at once when the bullet is more than 500 units from
 * the main camera. On a collision, active child trails are detached so that they finish on their
 * own.
 */
using UnityEngine;

namespace BossPart
{
    public class BossPlayerNormalBullet : BossTargetBulletBase
    {
        /// <summary>
        /// Opacity used for the hit fade. It is set to 1 by Init and falls by 10 per second once
        /// IsHit is true.
        /// </summary>
        private float alpha;
        private MeshRenderer m_pMeshRenderer = null;
        private Material m_pMeshMt = null;
        private TrailRenderer m_pTrailRenderer = null;
        private Material m_pTrailMt = null;
        
        public void Init( int _index, GameObject[] ignore_object, int ship_id, Element.ELEMENT target_color, int damage)
        {
            Init( _index, AttackObject.TYPE.BULLET_NORMAL, ignore_object, ship_id, target_color, damage);                        

	    	if( (GetComponent<Rigidbody>() != null) ){
            	// The mass is changed only when a Rigidbody is attached, so bullets without one
            	// still initialise.
            	GetComponent<Rigidbody>().mass = 0.001f;
	    	}

			alpha = 1.0f;            
        }

        #region MONO_BEHAVIOUR_METHODS
        public override void Awake()
        {
            base.Awake();
            is_destroy = false;
        }

        public override void Start() {
			
			base.Start ();

			m_pMeshRenderer = gameObject.GetComponent<MeshRenderer>();
            // Renderer.material returns this renderer's own material instance, so changing its
            // tint fades only this bullet and not others that share the asset.
            m_pMeshMt = m_pMeshRenderer.material;

            m_pTrailRenderer = gameObject.GetComponent<TrailRenderer>();
		    m_pTrailMt = m_pTrailRenderer.material;
            gameObject.transform.parent = m_pBattleMng.stage.transform;
        }

        public override void Update() {
            if( IsInit() == false){
                return ;
            }
            if( IsHit() == true ){
                // Dividing by 0.1 empties alpha in 0.1 s. At 60 fps that is about six frames,
                // after which alpha is clamped at 0.
                alpha -= Time.deltaTime / 0.1f;
                // The mesh is hidden as soon as the hit registers, so the tint fade is visible
                // mainly on the trail.
                m_pMeshRenderer.enabled = false;
                Color col = m_pMeshMt.GetColor("_TintColor");
                col.a = alpha;
                m_pMeshMt.SetColor("_TintColor", col);

                col = m_pTrailMt.GetColor("_TintColor");
                col.a = alpha;
                m_pTrailMt.SetColor("_TintColor", col);

                if( alpha < 0 ){
                    alpha = 0;
                    gameObject.SetActive(false);
                    // Destroying this component leaves the deactivated GameObject in place.
                    Object.Destroy(this);
                }
            }
                        
            // The distance check runs on every initialised frame, including frames during the hit
            // fade.
            float length = (m_pQuestCameraMng.main_camera.transform.position - gameObject.transform.position).magnitude;
            if( length > 500)
            { // 画面外だったら消しておk
                gameObject.SetActive(false);
                Object.Destroy(this);
            }
		}
        #endregion

        protected override void PlayImpactEffect(Vector3 point)
        {
            //ヒットエフェクトを出す
            GameObject instant_obj = null;
			GameObject obj = m_pEffectMng.prefab_impact_fire;
			instant_obj = (GameObject)Object.Instantiate (obj);
            instant_obj.transform.position = point;
            instant_obj.transform.parent = m_pEffectMng.effect_object.transform;         
        }
        private void DestroyBullet()
        {
            Object.Destroy(gameObject);
        }
        public override void Destroy()
        {
            // Only raises the flag, and the object itself is left alone here.
            is_destroy = true;
        }
        
        protected override void OnCollisionEnter(Collision collision)
        {
            base.OnCollisionEnter(collision);

            // 子供を探す
            for( int i=0; i<gameObject.transform.childCount; ++i)
            {
				var child = gameObject.transform.GetChild(i).gameObject;
        		var tr_rend = child.GetComponent<TrailRenderer>();

                // A detached trail with autodestruct set removes its own GameObject once the trail
                // has emptied, so the streak outlives the bullet.
                if (tr_rend && tr_rend.gameObject.activeSelf)
                {
                    // 残ってる軌跡が消えるんじゃぞ
                    tr_rend.autodestruct = true;
                    tr_rend.gameObject.transform.parent = null;
                }
            }
        }
    }
}
