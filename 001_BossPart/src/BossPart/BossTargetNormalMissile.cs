/*
 * Normal enemy missile for boss stages that lives up to 10 seconds, stops and hides on its first
 * collision, then lingers at most one more second. All missiles share one static flash light
 * object, which each hit moves above the latest hitter and reparents to it. A static per-index
 * flag lets an upper missile play the explosion effect once per index until that index is
 * initialized again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BossPart
{
public class BossTargetNormalMissile : BossTargetBulletBase
{
	private static GameObject flash_light = null;
	private float time;
	private float flash_time;
	private float sky_time;
	private bool is_upper;
	/// <summary>
	/// Indexed by the Init index, so only indices 0 and 1 are valid.
	/// </summary>
	private static bool[] is_disp_exp = new bool[2];  // 空への着弾

	public bool IsUpper { get { return is_upper; } }
	
	private bool is_init = false;
	
	// 初期化
	public void Init(int _index, GameObject[] ignore_object, bool _is_upper, int ship_id, Element.ELEMENT target_color, int ado_id)
	{
		Init(_index, AttackObject.TYPE.MISSILE_NORMAL, ignore_object, ship_id, target_color, ado_id);
		
		// 追加の初期化
		gameObject.transform.parent = BossQuestBattleManager.Instance.stage.transform;
		var rigidbody = gameObject.GetComponent<Rigidbody>();
		time = 10.0f;
		rigidbody.mass = 0.001f;
		is_upper = _is_upper;
		is_disp_exp[_index] = false;  // 爆撃しない限りfalse
		
		is_init = true;
	}

	public override void SetColliderEnable(bool flag)
	{
		var col = gameObject.GetComponent<SphereCollider>();
		if (col != null) col.enabled = flag;
	}

	public override void Start() { base.Start(); }
	
	public override void Update()
	{
		if (!is_init || isUpdateStop)	return;
		
		base.Update();

		// time is the remaining lifetime; on expiry the shared flash is destroyed whichever
		// missile holds it.
		time -= Time.deltaTime;
		
		// time超えたら消す
		if (time < 0f) {
			if (flash_light != null) {
				GameObject.Destroy(flash_light);
				flash_light = null;
			}
			BossAttackObjectManager.Instance.Remove(gameObject);
			GameObject.Destroy(gameObject);
			is_init = false;
		}
		flash_time += Time.deltaTime;
		// The shared flash lasts 0.2 seconds after the latest hit of any missile, because
		// only the missile it is parented to (the latest hitter) removes it.
		if (flash_time > 0.2f && flash_light != null && flash_light.transform.parent == gameObject.transform)
		{
			GameObject.Destroy(flash_light);
			flash_light = null;
		}
	}
	
	protected override void OnCollisionEnter(Collision collision)
	{
		// 当たったら停止して軌跡無くす
		
		if (!is_init)	return;
		var mr = gameObject.GetComponent<MeshRenderer>();
		mr.enabled = false;
		var rigidbody = gameObject.GetComponent<Rigidbody>();
		var col = gameObject.GetComponent<SphereCollider>();
		if (col != null) col.enabled = false;
		rigidbody.velocity = Vector3.zero;
		var tr = gameObject.GetComponent<TrailRenderer>();
		tr.time = 0.1f;
		// Caps the remaining life at one second after impact, so a hit with 7 seconds left leaves
		// 1.
		if (time > 1.0f)	time = 1.0f;
		ConstantForce force = gameObject.GetComponent<ConstantForce>();
		if (force != null) force.enabled = false;
		
		
		if (collision.contacts.Length > 0)
		{
			var point = collision.contacts[0];
			
			var effect_point = point.point;
			var prefab = BossEffectManager.Instance.prefab_hit_light;
			
			// なっていない時生成する
			if (flash_light == null)
			{
				// Created only when no flash exists, then reused by later hits.
				flash_light = GameObject.Instantiate(prefab) as GameObject;
			}

			var missile_pos = gameObject.transform.position;
			missile_pos.y += 20f;
			flash_light.transform.position = missile_pos;
			flash_light.transform.parent = gameObject.transform;
			flash_time = 0.0f;
			BossEffectManager.Instance.TurnSkyDark(false);
			// Only upper missiles play the explosion, and only the first per index, since the flag
			// is reset only in Init.
			if (is_upper && !is_disp_exp[index])
			{
				BossEffectManager.Instance.PlayExplosion(effect_point);
				is_disp_exp[index] = true;
			}
		}
	}

	private void OnCollisionStay(Collision collision)
	{

	}

	private void OnCollisionExit(Collision collision)
	{
		
	}
	
	/// <summary>
	/// Clears the shared reference so the next hit by any missile creates a fresh flash.
	/// </summary>
	public override void OnDestroy()
	{
		flash_light = null;
	}
};
}
