/*
 * Follower missile that steers toward a target along an arc. Each frame it solves its vertical
 * motion under its ConstantForce for the time needed to reach the target's height, then sets the
 * horizontal velocity so x and z arrive at that same moment. Init must run first, because Update
 * and collision handling return early until it does; Start must also have run so the cached force
 * and renderers exist. A hit freezes the missile, hides its mesh, places a flash light above it,
 * darkens the sky and plays a sound. A timer then deactivates the object and removes this
 * component. The flash light and the explosion flags are static, so all missiles share them.
 */
using UnityEngine;

namespace MissionBattle.Follower.Battle
{
	public class FollowerHomingMissile : FollowerAttackObject
	{
        private float alpha;              // 透明度
		private bool is_hit;				// 当たったフラグ
		private float time;                 // 弾のタイミングをずらす
		private float flash_time;           // 当たった時のエフェクトを消すまでの時間
        private float sky_time; // しばらくすると消失

        private static GameObject flash_light = null;
		/// <summary>
		/// There is one flag per owner index, so Init and hits need an index of 0 or 1. A set flag
		/// limits the upward explosion to the first hit per owner until that owner's next Init
		/// clears it.
		/// </summary>
		private static bool[] is_disp_exp = new bool[2];


		private bool is_upper;			// 上方向への射撃か
		public bool IsUpper { get {return is_upper;} }

		private bool is_init;

		private GameObject target;
		private ConstantForce m_pConstantForce;
		private MeshRenderer m_pMeshRenderer;
		private Material m_pMeshMt;
		private TrailRenderer m_pTrailRenderer;
		private Material m_pTrailMt;

		// 初期化
		public void Init(int _index, GameObject[] ignore_object, GameObject target, Vector3 init_vel, Vector3 target_offset, bool _is_upper, int ado_id)
		{
			Init(_index, TYPE.MISSILE_NORMAL, ignore_object, ado_id);

			Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();
			// This is the lifetime in seconds; a missile that never hits shuts itself off after 10
			// s.
			time = 10.0f;
			// The tiny mass makes the force/mass acceleration used in Update large.
			rigidbody.mass = 0.001f;
			rigidbody.velocity = init_vel;

			is_upper = _is_upper;
			is_disp_exp[_index] = false;

            alpha = 1.0f;

			is_init = true;

			this.target = target;

			Vector3 vel = init_vel;
			vel.y = 0f;

		}

		// 当たり判定をオン・オフにする
		public void SetColliderEnable(bool flag)
		{
			SphereCollider sph = gameObject.GetComponent<SphereCollider>();

			if (sph != null) {
				sph.enabled = flag;
			}
		}

		// Use this for initialization
		public override void Start ()
		{
			base.Start ();

			m_pConstantForce = gameObject.GetComponent<ConstantForce>();

			m_pMeshRenderer = gameObject.GetComponent<MeshRenderer>();
			m_pMeshMt = m_pMeshRenderer.material;

			m_pTrailRenderer = gameObject.GetComponent<TrailRenderer>();
			m_pTrailMt = m_pTrailRenderer.material;
		}

		// Update is called once per frame
		public override void Update ()
		{
			if (is_init == false) {
				return;
			}

			Vector3 dif = target.transform.position - gameObject.transform.position;

			// The quadratic a·t² + 2·vy·t − 2·dy = 0 is dy = vy·t + ½·a·t² doubled, with a taken
			// from the ConstantForce alone. For example, with a = −10, vy = 20 and dy = 0, the
			// discriminant is 1600 and the roots are 0 and 4. That gives t = 4, so a target 40
			// units away in x gets vel.x = 10.
			float coefA = m_pConstantForce.force.y / GetComponent<Rigidbody> ().mass;
			float coefB = 2f * GetComponent<Rigidbody> ().velocity.y;
			float coefC = -2f* dif.y;

			float desc = coefB * coefB - 4f * coefA * coefC;
			// Without a positive discriminant the target height is never reached, and the current
			// velocity is kept.
			if (desc > 0) {
				float temT;

				float t0 = (-1*coefB + Mathf.Sqrt(desc))/( 2 * coefA);
				float t1 = (-1*coefB - Mathf.Sqrt(desc))/( 2 * coefA);
				if (t0 > t1)
					temT = t0;
				else
					temT = t1;
				// The larger root is the later crossing, on the way down; if even that root is not
				// positive, the velocity is left alone.
				if (temT > 0) {
					dif.y = 0;
					Vector3 vel = Vector3.zero;
					vel.x = dif.x / temT;
					vel.z = dif.z / temT;
					vel.y = GetComponent<Rigidbody> ().velocity.y;
					GetComponent<Rigidbody> ().velocity = vel;
				}
			} 

			time -= Time.deltaTime;
			// On expiry the GameObject is deactivated but only this component is destroyed, so the
			// object stays in the scene, inactive.
			if (time < 0.0f){
				if (flash_light != null ) {
					Destroy(flash_light);
					flash_light = null;
				}
				gameObject.SetActive (false);
				is_init = false;
				Destroy(this);
			}

			flash_time += Time.deltaTime;
			// The parent check keeps one missile from removing a flash that another missile has
			// since taken over.
			if (flash_time > 0.2f && flash_light != null && flash_light.transform.parent == gameObject.transform) {
				Destroy(flash_light);
				flash_light = null;
			}

			if (is_hit == true) {
				// This fades alpha from 1 toward 0 over 0.2 s of frames.
				alpha -= (Time.deltaTime / 0.2f);
				m_pMeshRenderer.enabled = false;
				Color col = m_pMeshMt.GetColor("_TintColor");
				col.a = alpha;
				m_pMeshMt.SetColor("_TintColor", col);
                col = m_pTrailMt.GetColor("_TintColor");
				col.a = alpha;
				m_pTrailMt.SetColor("_TintColor", col);
			}
		}

		// 撃って当たった時に発生する
		private void OnCollisionEnter(Collision collision)
		{
			if (is_init == false) {
				return;
			}

			is_hit = true;

			// Trail children are detached so their trails stay in the world after the missile is
			// hidden.
			for (int i = 0; i < gameObject.transform.childCount; i++) {
				GameObject ado = gameObject.transform.GetChild(i).gameObject;
				TrailRenderer tra = ado.GetComponent<TrailRenderer>();
				if (tra) {
					tra.gameObject.transform.parent = null;
				}
			}

			m_pMeshRenderer.enabled = false;

			Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();
			SphereCollider sph = gameObject.GetComponent<SphereCollider>();
			if (sph != null) {
				sph.enabled = false;
			}

			rigidbody.velocity = new Vector3(0, 0f, 0);

			// 軌跡の長さに合わせて消える(最大1秒)
			m_pTrailRenderer.time = 0.1f;
			// The remaining lifetime becomes the trail time capped at 1 s, here 0.1 s, so the
			// missile ends shortly after impact.
			time = m_pTrailRenderer.time;
			if (time > 1f ) {
				time = 1f;
			}

            if (m_pConstantForce != null) {
				m_pConstantForce.enabled = false;
			}

			if (collision.contacts.Length > 0) {
				ContactPoint contact = collision.contacts[0];
				Vector3 point = contact.point;

				EffectManager eft_mng = EffectManager.Instance;
				GameObject prf_light = eft_mng.prefab_hit_light;

                // Only one flash exists at a time; a later hit moves the existing flash onto
                // itself.
                if (flash_light == null)
                {
                    // ぶつかったとこにエフェクトを発⽣させる
                    flash_light = Instantiate(prf_light);
                }
				Vector3 lightPos = gameObject.transform.position;
				lightPos.y += 20f;
				flash_light.transform.position = lightPos;
				flash_light.transform.parent = gameObject.transform;
				flash_time = 0;

				// 空の色を変える
				eft_mng.TurnSkyDark(false);

				// 爆発エフェクトをUIカメラに出す
				if (is_upper) {
					if(is_disp_exp[index] == false){
						eft_mng.PlayExplosion(point);
						is_disp_exp[index] = true;
					}
				}

				// 3Dサウンドを出す
				SoundManager.Play3DSound("se_1009", point, true);
			}
		}

        private void OnDestroy()
        {
            // Because flash_light is static, destroying any missile's component removes the
            // current flash, even one held by another missile.
            if (flash_light != null){
                Destroy(flash_light);
                flash_light = null;
            }
        }
	}
}
