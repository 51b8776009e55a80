/*
 * Normal enemy bullet for boss stages that stays registered with MissionAutoManager for its
 * lifetime and pauses while any skill is in use. After a hit it fades its trail out over 0.2
 * seconds, then removes itself from BossAttackObjectManager and destroys itself. Impact handling
 * runs from OnCollisionStay instead of OnCollisionEnter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BossPart
{
/// <summary>
/// ボス攻略専用の普通の弾。
/// </summary>
public class BossTargetNormalBullet : BossTargetBulletBase
{
	private float alpha;
	
	// 初期化
	public void Init(int _index, GameObject[] ignore_object, int ship_id, Element.ELEMENT target_color, int ado_id)
	{
		Init(_index, AttackObject.TYPE.BULLET_NORMAL, ignore_object, ship_id, target_color, ado_id);
		
		// 追加の初期化
		var rigidbody = gameObject.GetComponent<Rigidbody>();
		if (rigidbody != null) rigidbody.mass = 0.1f;
		alpha = 1.0f;
		gameObject.transform.parent = BossQuestBattleManager.Instance.stage.transform;
	}
	
	public override void Awake() {
		MissionAutoManager.AddEnemyShot (this);
		base.Awake();
	}
	
	public override void Start() { base.Start(); }
	
	public override void Update()
	{
		if (!IsInit() || isUpdateStop || BossQuestBattleManager.Instance.UseSkillCount > 0)	return;
		base.Update();
		if (IsHit())
		{
			// Alpha drops by 1 every 0.2 seconds; at 60 frames per second that is about 0.083 per
			// frame, so removal comes after roughly twelve frames.
			alpha -= Time.deltaTime / 0.2f;
			var mr = gameObject.GetComponent<MeshRenderer>();
			mr.enabled = false;
			var col = mr.materials[0].GetColor("_TintColor");
			col.a = alpha;
			mr.materials[0].SetColor("_TintColor", col);
			var tr = gameObject.GetComponent<TrailRenderer>();
			col = tr.materials[0].GetColor("_TintColor");
			col.a = alpha;
			tr.materials[0].SetColor("_TintColor", col);
			
			if (alpha < 0f) {
				BossAttackObjectManager.Instance.Remove(this.gameObject);
				GameObject.Destroy(this.gameObject);
				alpha = 0f;
			}
		}
	}

	/// <summary>
	/// Spawns the fire impact prefab at the contact point under the effect manager's root.
	/// </summary>
	protected override void PlayImpactEffect(Vector3 point)
	{				
		GameObject effect = null;
		var prefab = BossEffectManager.Instance.prefab_impact_fire;
		effect = GameObject.Instantiate(prefab) as GameObject;
		effect.transform.position = point;
		effect.transform.parent  = BossEffectManager.Instance.effect_object.transform;
	}
	
	public override void OnDestroy() {
		MissionAutoManager.RemoveEnemyShot (this);
		base.OnDestroy();
	}

	private void OnPress()
	{
		DebugUtils.Log("OnPress");
	}

	private void OnRelease()
	{
		DebugUtils.Log("OnRelease");
	}

	protected override void OnCollisionEnter(Collision collision)
	{
		// このゲームのターゲット攻撃では当たっても爆発しない(OnCollisionStayにして回避)
	}

	/// <summary>
	/// Runs the base hit handling on every physics step of contact, skipped while a skill is in
	/// use.
	/// </summary>
	private void OnCollisionStay(Collision collision)
	{
		if (BossQuestBattleManager.Instance.UseSkillCount > 0)	return;
		base.OnCollisionEnter(collision);
	}
	
	private void OnCollisionExit(Collision collision)
	{

	}
};
}
