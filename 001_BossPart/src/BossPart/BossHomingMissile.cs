/*
 * Steers a missile toward an enemy ship and removes it after a hit or a timeout. Each frame it
 * finds the flight time at which the missile's vertical motion, driven by its ConstantForce and
 * Rigidbody, reaches the target's height. It then sets the horizontal velocity so the missile
 * reaches the target's x and z at that same moment, while physics keeps control of vertical speed.
 * Init must run before Update or OnCollisionEnter do anything. A hit hides the missile, stops its
 * physics, shows a flash light, plays sound and cuts its remaining life to a fraction of a second.
 * The flash light and the explosion flags are static, so every missile shares them.
 */
using UnityEngine;

namespace BossPart
{
	public class BossHomingMissile : AttackObject
	{
		private float alpha;				// アルファ地

		private bool is_hit;
		private float time;
		private float flash_time;
		private float sky_time;
		private bool is_upper;				// 上から撃つかどうか
		private bool is_init;				// 初期化完了かどうか
		private int target_ship_id;			// ターゲットの戦艦
		private Vector3 target_offset;		// ターゲットから少しずらす
		private BossEnemyShipManager2 m_pEnemyShipMng2;
		private ConstantForce m_pConstantForce;
		private MeshRenderer m_pMeshRenderer;
		private Material m_pMeshMt;
		private TrailRenderer m_pTrailRenderer;
		private Material m_pTrailMt;
		/// <summary>
		/// One light object shared by all missiles: a hit reuses it and moves it under the hit
		/// missile, and a timeout or OnDestroy in any missile removes it.
		/// </summary>
		private static GameObject flash_light = null;
		/// <summary>
		/// Indexed by the missile's index in Init and OnCollisionEnter, so only indices 0 and 1 are
		/// valid; a flag stays set until Init for that index clears it.
		/// </summary>
		private static bool[] is_disp_exp = new bool[2];

		public bool IsUpper { get { return is_upper; } }

		public void Init(int _index, GameObject[] ignore_object, int target_ship_id, Vector3 init_vel, Vector3 target_offset, bool _is_upper, int ado_id)
		{
			Init(_index, AttackObject.TYPE.MISSILE_NORMAL, ignore_object, ado_id);

			gameObject.transform.parent = BossQuestBattleManager.Instance.stage.transform;

			var rigid = gameObject.GetComponent<Rigidbody>();
			// Seconds the missile may fly before it deactivates itself; a hit lowers this.
			time = 10.0f;
			// Update takes vertical acceleration as ConstantForce.force.y divided by this mass, so
			// with 0.001 a force.y of -0.01 gives -10 units/s².
			rigid.mass = 0.001f;
			rigid.velocity = init_vel;
			is_upper = _is_upper;

			is_disp_exp[_index] = false;

			alpha = 1.0f;
			is_init = true;
			this.target_ship_id = target_ship_id;
			this.target_offset = target_offset;

			Vector3 vel = init_vel;
			vel.y = 0;
		}

		public void SetColliderEnable(bool enable)
		{
			var col = gameObject.GetComponent<SphereCollider>();
			if (col != null)
			{
				col.enabled = enable;
			}
		}

		public override void Start()
		{
			base.Start();
			m_pEnemyShipMng2 = BaseSingleton<BossEnemyShipManager2>.Instance;
			m_pConstantForce = gameObject.GetComponent<ConstantForce>();
			m_pMeshRenderer = gameObject.GetComponent<MeshRenderer>();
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

			// 追尾
			var enemy_ship = m_pEnemyShipMng2.SearchEnemeyShip(target_ship_id);
			// The missile steers only while the target ship can be found; otherwise it keeps its
			// last velocity.
			if (enemy_ship != null)
			{
				var bc = enemy_ship.ship.GetComponent<BossEnemyShipControl>();
				Vector3 vec = bc.GetCollisionCenter() + target_offset - gameObject.transform.position;
				// Vertical motion gives vec.y = vy·t + ½a·t², rewritten as a·t² + 2vy·t − 2vec.y =
				// 0. For example, a = -10, vy = 20 and vec.y = -15 give roots -0.65 and 4.65, and
				// the larger one, 4.65 s, is used.
				float a = (m_pConstantForce.force.y / GetComponent<Rigidbody>().mass);
				float B = 2.0f * GetComponent<Rigidbody>().velocity.y;
				float c = -2.0f * vec.y;
				float dis = B * B - 4.0f * a * c;
				// With no real root the target's height is never reached on this arc, so
				// horizontal velocity is left unchanged this frame.
				if (dis > 0.0f)
				{
					float t;
					float t1 = (-B + Mathf.Sqrt(dis)) / (2.0f * a);
					float t2 = (-B - Mathf.Sqrt(dis)) / (2.0f * a);
					if (t1 > t2)
					{
						t = t1;
					}
					else
					{
						t = t2;
					}
					// Horizontal speed is distance over time, so the missile reaches the target's
					// x and z when it reaches its height; vertical velocity is kept as physics set
					// it.
					if (t > 0.0f)
					{
						vec.y = 0.0f;
						Vector3 vel = Vector3.zero;
						vel.x = vec.x / t;
						vel.z = vec.z / t;
						vel.y = GetComponent<Rigidbody>().velocity.y;
						GetComponent<Rigidbody>().velocity = vel;
					}
				}
			}
			// Destroy is deferred to the end of the frame, so the rest of Update still runs in the
			// frame the missile expires.
			time -= Time.deltaTime;

			if (time < 0f)
			{
				if (flash_light != null)
				{
					Destroy(flash_light);
					flash_light = null;
				}

				gameObject.SetActive(false);
				is_init = false;
				Destroy(this);
			}

			flash_time += Time.deltaTime;

			if (flash_time > 0.2f)
			{
				// The shared light is removed 0.2 s after a hit only if it still follows this
				// missile; another missile's later hit takes it over.
				if (flash_light != null && flash_light.transform.parent == gameObject.transform)
				{
					Destroy(flash_light);
					flash_light = null;
				}
			}

			if (is_hit)
			{
				// Alpha falls by 1 every 0.2 s, fading the mesh and trail tint to zero.
				alpha -= Time.deltaTime / 0.2f;
				m_pMeshRenderer.enabled = false;

				Color c = m_pMeshMt.GetColor("_TintColor");
				c.a = alpha;
				m_pMeshMt.SetColor("_TintColor", c);

				c = m_pTrailMt.GetColor("_TintColor");
				c.a = alpha;
				m_pTrailMt.SetColor("_TintColor", c);
			}
		}

		void OnCollisionEnter(Collision collision)
		{
			if (!is_init)
			{
				return;
			}

			is_hit = true;

			// 煙消していく
			for (int i = 0; i < gameObject.transform.childCount; ++i)
			{
				// Trail children are unparented so they stay in the scene when the missile is
				// deactivated.
				var child = gameObject.transform.GetChild(i).gameObject;
				var tr = child.GetComponent<TrailRenderer>();
				if (tr)
				{
					// 親を解除
					tr.gameObject.transform.parent = null;
				}
			}
			m_pMeshRenderer.enabled = false;

			// 当たり判定解除
			var rigid = gameObject.GetComponent<Rigidbody>();
			var col = gameObject.GetComponent<SphereCollider>();
			if (col != null)
			{
				col.enabled = false;
			}
			rigid.velocity = Vector3.zero;


			// ミサイル消去
			m_pTrailRenderer.time = 0.1f;
			// The remaining life becomes the trail time, 0.1 s, so the missile is removed shortly
			// after impact; the 1-second cap limits longer trail times.
			time = m_pTrailRenderer.time;
			if (time > 1f)
			{
				time = 1f;
			}

			if (m_pConstantForce != null)
			{
				m_pConstantForce.enabled = false;
			}

			// 爆発エフェクト表示
			if (collision.contacts.Length > 0)
			{
				// The first contact point places the explosion and the sound.
				var cp0 = collision.contacts[0];
				var v = cp0.point;
				BossEffectManager effect_mng = BossEffectManager.Instance;
				GameObject hit_light_prefab = effect_mng.prefab_hit_light;
				if (flash_light == null)
				{
					flash_light = GameObject.Instantiate(hit_light_prefab) as GameObject;
				}
				Vector3 vv = gameObject.transform.position;
				// The light is placed 20 units above the missile and then follows it as a child.
				vv.y += 20.0f;
				flash_light.transform.position = vv;
				flash_light.transform.parent = gameObject.transform;
				flash_time = 0f;

				effect_mng.TurnSkyDark(false);

				if (is_upper)
				{
					// 更に爆発
					if (!is_disp_exp[index])
					{
						// Only missiles fired from above trigger the explosion, once per index
						// until Init resets it.
						effect_mng.PlayExplosion(v);
						is_disp_exp[index] = true;
					}
				}

				// 効果音をならす
				SoundManager.Play3DSound("se_1009", v, true);
			}
		}

		/// <summary>
		/// Clears the shared light whichever missile it currently follows.
		/// </summary>
		void OnDestroy()
		{
			if (flash_light != null)
			{
				Destroy(flash_light);
				flash_light = null;
			}
		}
	}
}
