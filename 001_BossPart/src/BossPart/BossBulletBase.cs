/*
 * Base for boss-battle bullets that take one hit each. After Init has run, OnCollisionEnter checks
 * whether the ship opposite the firer is defending. If it is not, the hit is marked and an impact
 * effect plays at the surface point. The next Update then removes the bullet from
 * BossAttackObjectManager and destroys it.
 */
using UnityEngine;

namespace BossPart
{
	/// <summary>
	/// 弾の基底.
	/// </summary>
	public abstract class BossBulletBase : AttackObject
	{
		/// <summary>
		/// 初期化してるか
		/// </summary>
		private bool is_init;
		/// <summary>
		/// 当たったか
		/// </summary>
		private bool is_hit;

		/// <summary>
		/// 初期化.
		/// </summary>
		protected void Init(int _index, AttackObject.TYPE _type, GameObject[] ignore_object)
		{
			Init (_index, _type, ignore_object, 0);
			is_hit = false;
			is_init = true;
		}

		/// <summary>
		/// 初期化しているか取得.
		/// </summary>
		protected bool IsInit()
		{
			return is_init;
		}

		/// <summary>
		/// 当たっているか
		/// </summary>
		/// <returns><c>true</c>, if hit ; otherwise, <c>false</c>.</returns>
		protected bool IsHit()
		{
			return is_hit;
		}

		/// <summary>
		/// コライダーをオンオフを切り替える
		/// </summary>
		/// <param name="flag">オンオフ切り替えるフラグ.</param>
		public void SetColliderEnable(bool flag)
		{
			SphereCollider sp = gameObject.GetComponent<SphereCollider> ();
			if (sp != null) {
				sp.enabled = flag;
			}
		}

		/// <summary>
		/// ヒットしたフラグを設定.
		/// </summary>
		protected void SetHit()
		{
			is_hit = true;
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public override void Update ()
		{
			if (!is_init) {
				return;
			}
		
			base.Update ();
			if (is_hit) {
				// is_init is cleared after the removal, so any Update or collision that arrives
				// before destruction is ignored.
				BossAttackObjectManager.Instance.Remove(this.gameObject);
				Destroy (gameObject);
				is_init = false;
			}
		}

		/// <summary>
		/// 衝突したとき.
		/// </summary>
		/// <param name="collision">Collision.</param>
		protected virtual void OnCollisionEnter (Collision collision) {
			if(!IsInit())
			{
				return;
			}
			
			BossBattleSceneManager man = BossBattleSceneManager.Instance;
			BossShipControl my_ship_ctrl;
			// A bullet fired by index 0 is tested against ship_ctrl[1], and a bullet with any
			// other index against ship_ctrl[0].
			if(index == 0)
			{
				my_ship_ctrl = man.ship_ctrl[1];
			}
			else
			{
				my_ship_ctrl = man.ship_ctrl[0];
			}

			//防御中は衝突しても弾を消滅させずに無視する
			if(my_ship_ctrl.IsDef0()){ return;}

			is_hit = true;

			if (collision.contacts.Length > 0) 
			{
				ContactPoint contact = collision.contacts [0];
				Vector3 pos = contact.point;

				Ray ray = new Ray();
				ray.direction = contact.normal * -1;
				// The ray starts 10 units out along the contact normal and points back, so a
				// 10-unit cast finds the collider surface; if it misses, the raw contact point is
				// used.
				ray.origin = contact.point + contact.normal * 10;
				RaycastHit hit;
				if (collision.collider.Raycast (ray, out hit, 10)) 
				{
					pos = hit.point;
				}

				PlayImpactEffect(pos);
			}
		}

		/// <summary>
		/// 衝撃エフェクトを再生する.
		/// </summary>
		protected virtual void PlayImpactEffect(Vector3 point)
		{
		}
	}
}
