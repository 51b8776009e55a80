/*
 * Switches a missile's SphereCollider on or off, and does nothing without one.
 */
using UnityEngine;

public class MissileBase : AttackObject {

	// エフェクト
	protected GameObject effect_obj;

	public void IsColliderEnable(bool enable)
	{
		var col = this.gameObject.GetComponent<SphereCollider> ();
		if (col != null) {
			col.enabled = enable;
		}
	}
}
