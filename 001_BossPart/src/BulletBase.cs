/*
 * Base for projectiles. Init records the owner index, and OnCollisionEnter marks a hit and plays
 * an impact effect on the struck surface. On the next Update the object is removed from
 * AttackObjectManager and destroyed. Subclasses call Init and may override PlayImpactEffect.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;


public abstract class BulletBase : AttackObject
{
	#region VARIABLE

	private bool is_init;
	private bool is_hit;
	#endregion

	#region PROPERTY


	#endregion

	#region DELEGATE


	#endregion

	#region EVENT


	protected void Init(int _index, AttackObject.TYPE _type, GameObject[] ignore_object)
	{
		base.Init(_index, _type, ignore_object, 0);

		is_hit = false;
		is_init = true;
	}

	protected bool IsInit()
	{
		return is_init;
	}

	protected bool IsHit()
	{
		return is_hit;
	}

	//余韻エフェクト中は当たり判定を消す
	public void SetColliderEnable(bool flag)
	{
		SphereCollider collider = gameObject.GetComponent<SphereCollider>();
		if (collider != null)
		{
			collider.enabled = flag;
		}
	}

	protected void SetHit()
	{
		is_hit = true;
	}

	override public void Update()
	{
		if (is_init == false)
		{
			return;
		}

		base.Update();

		if (is_hit)
		{
			AttackObjectManager.Instance.Remove(gameObject);
			GameObject.Destroy(gameObject);
			// Cleared so the bullet skips further processing until Destroy takes effect at the end
			// of the frame.
			is_init = false;
		}
	}

	virtual protected void OnCollisionEnter(Collision collision)
	{

		if (IsInit() == false)
		{
			return;
		}

		BattleSceneManager bsm = BattleSceneManager.Instance;

		ShipControl target_ship_ctrl;
		// Bullets fired by index 0 target ship 1, and every other index targets ship 0.
		if (index == 0)
		{
			target_ship_ctrl = bsm.ship_ctrl[1];
		}
		else
		{
			target_ship_ctrl = bsm.ship_ctrl[0];
		}

		//defend0が張ってあったら当たらない
		if (target_ship_ctrl.IsDef0())
		{
			// A shielded target leaves is_hit false, so the bullet is neither removed nor shows an
			// impact.
			return;
		}

		is_hit = true;

		if (collision.contacts.Length > 0)
		{
			ContactPoint contact_point = collision.contacts[0];
			Vector3 position = contact_point.point;
			Ray ray = new Ray();
			ray.direction = contact_point.normal * (-1f);
			// Casts back from 10 units outside along the normal, against only the struck collider,
			// to place the effect on its surface. If the ray misses, the raw contact point is
			// kept.
			ray.origin = contact_point.point + (contact_point.normal * 10f);
			RaycastHit hit;
			if (collision.collider.Raycast(ray, out hit, 10f))
			{
				position = hit.point;
			}
			PlayImpactEffect(position);
		}
	}

	virtual protected void PlayImpactEffect(Vector3 point)
	{
	}
	#endregion

	#region PRIVATE_METHOD


	#endregion
}
