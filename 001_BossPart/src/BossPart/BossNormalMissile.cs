/*
 * Controls one missile after launch. Init registers it as a MISSILE_NORMAL attack object, parents
 * it to the stage and gives it 10 seconds to live; Update counts that down, then removes it from
 * the attack object manager and destroys it. On its first collision it stops, hides, disables its
 * collider and force, and cuts its life to the trail time. It also places a flash light above
 * itself and may play an explosion; later Update calls fade its tint alpha.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BossPart {
	/// <summary>
	/// ボスのミサイル
	/// </summary>
	public class BossNormalMissile : AttackObject {
		float alpha;
		bool is_hit;
		float time;
		float flash_time;
		float sky_time;
		bool is_upper;
		/// <summary>
		/// A single flash light is shared by every missile; whichever missile hits next takes it
		/// over, and expiry or destruction of any missile removes it.
		/// </summary>
		static GameObject flash_light = null;
		/// <summary>
		/// Indexed by the missile's index, so only index 0 or 1 fits; the explosion plays at most
		/// once per index until Init clears the flag.
		/// </summary>
		static bool[] is_disp_exp = new bool[2];

		public bool IsUpper {
			get { return is_upper; }
		}

		bool is_init;

		public void Init(int _index, GameObject[] ignore_object, bool _is_upper,int ado_id) {
			Init(_index,AttackObject.TYPE.MISSILE_NORMAL,ignore_object,ado_id);
			gameObject.transform.parent = BossQuestBattleManager.Instance.stage.transform;
			Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();
			time = 10;
			rigidbody.mass = 0.001f;
			is_upper = _is_upper;
			is_disp_exp[_index]= false;
			alpha = 1.0f;
			is_init = true;
		}

		/// <summary>
		/// 当たり判定をENABLE/DISABLEにする
		/// </summary>
		public void SetColliderEnable(bool enable) {
			var col = gameObject.GetComponent<SphereCollider>();
			if( col != null ) {
				col.enabled = enable;
			}
		}

		public override void Start() {
			base.Start();
		}

		public override void Update() {
			// Nothing runs before Init, or after the missile has expired.
			if (!is_init)
			{
				return;
			}
			time-= Time.deltaTime;
			if (time < 0) {
				// Expiry destroys the shared light even when it hangs under another missile.
				if(flash_light != null)
				{
					GameObject.Destroy(flash_light);
					flash_light = null;
				}
				BossAttackObjectManager.Instance.Remove(gameObject);
				GameObject.Destroy(gameObject);
				is_init = false;
			}
			flash_time+=Time.deltaTime;
			// The light is removed 0.2 s after the hit, but only while it is still this missile's
			// child.
			if(flash_time > 0.2f && flash_light!=null && flash_light.transform.parent == gameObject.transform)
			{
				GameObject.Destroy(flash_light);
				flash_light = null;
			}


			if (is_hit) {
				// Alpha falls by 1 every 0.2 s, but the 0.1 s life set on hit ends the missile
				// when alpha is near 0.5.
				alpha -= Time.deltaTime / 0.2f;
				var mesh = gameObject.GetComponent<MeshRenderer>();
				mesh.enabled = false;
				Color color = mesh.materials[0].GetColor("_TintColor");
				color.a = alpha;
				mesh.materials[0].SetColor("_TintColor", color);

				//!< 軌跡の消化
				TrailRenderer trail = gameObject.GetComponent<TrailRenderer>();
				color = trail.materials[0].GetColor("_TintColor");
				color.a = alpha;
				trail.materials[0].SetColor("_TintColor", color);
			}
		}

		private void OnCollisionEnter(Collision collision) {
			// Collisions before Init are ignored.
			if( !is_init ) {
				return;
			}
			is_hit = true;
			var mesh = gameObject.GetComponent<MeshRenderer>();
			mesh.enabled = false;
			var rigidbody = gameObject.GetComponent<Rigidbody>();
			var col = gameObject.GetComponent<SphereCollider>();
			if( col != null ) {
				col.enabled = false;
			}
			rigidbody.velocity = new Vector3(0, 0, 0);

			TrailRenderer trail = gameObject.GetComponent<TrailRenderer>();
			trail.time = 0.1f;
			// The remaining life becomes the 0.1 s trail time.
			time = trail.time;
			if (time > 1.0f) {
				time = 1.0f;
			}
			//!< ConstantForceが有効になっていると、当たり判定時にバグるためここで削除
			var force = gameObject.GetComponent<ConstantForce>();
			if( force != null ) {
				force.enabled = false;
			}

			

			if (collision.contacts.Length > 0) {
				ContactPoint contact = collision.contacts[0];
				Vector3 pos = contact.point;

				//!< 爆発光のプレファブ
				GameObject prefab = BossEffectManager.Instance.prefab_hit_light;
				if(flash_light ==null)
				{
					flash_light = GameObject.Instantiate(prefab) as GameObject;
				}
				//位置が地面の上になるように調整
				Vector3 lpos = gameObject.transform.position;
				lpos.y += 20;
				flash_light.transform.position = lpos;
				flash_light.transform.parent = gameObject.transform;
				flash_time = 0;

				//!< BossEffectManagerへ空を暗くするフラグを渡す
				BossEffectManager.Instance.TurnSkyDark( false );
				
				
				//!< 爆発エフェクト再生
				if (is_upper && !is_disp_exp[index]) {
					BossEffectManager.Instance.PlayExplosion(pos);
					is_disp_exp[index] = true;
				}
			}
		}

		private void OnCollisionStay(Collision collision) {
		}

		private void OnCollisionExit(Collision collision) {

		}

		private void OnDestroy()
		{
			// Whichever missile is destroyed takes the shared light with it.
			if(flash_light != null)
			{
				GameObject.Destroy(flash_light);
				flash_light = null;
			}
		}
	}
}
