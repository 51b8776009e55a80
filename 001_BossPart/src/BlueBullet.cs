/*
 * Implements a bullet whose looks depend on an optional effect id. Init picks a loop effect prefab
 * by that id and parents an instance to the bullet. It then runs the base initialization with the
 * BULLET_BLUE type and sets the rigidbody mass to 0.1. The stored id later selects which hit
 * effect PlayImpactEffect spawns at the impact point. Start turns the default effect's ice_block
 * child to face along the current velocity.
 */
using UnityEngine;

public class BlueBullet : TargetBulletBase
{
	//===============================
	// private変数
	//===============================
	EffectManager m_EffectMng;
	/// <summary>
	/// Stored by Init so that PlayImpactEffect can choose the matching hit prefab.
	/// </summary>
	string effect_id;

	private static System.Collections.Generic.Dictionary<string, int> arl;
	private static System.Collections.Generic.Dictionary<string, int> arm;

	//===============================
	// 初期化処理
	//===============================
	// 初期化処理
	//   表示順番, 無視するGameObject, 所属者のid, ターゲットカラー, ADO_ID
	public void Init (int _index, GameObject[] ignore_object, int ship_id, TARGET_COLOR target_color, int ado_id, string effect_id = null)
	{
		// パラメータ初期化
		this.effect_id = effect_id;

		// EffectManagerのインスタンスを取得
		m_EffectMng = EffectManager.Instance;

		// 青い弾のE_エフェクト読み込み
		GameObject eff_name = null;
		// "b1003" and "b1005" load their prefabs by name through the effect manager; null or any
		// other id takes the default preloaded prefab, because a null string in a switch goes to
		// default.
		switch (effect_id)
		{
			case "b1003":
				eff_name = m_EffectMng.LoadEffectPrefab("skill_c_ba09loop");
				break;
			case "b1005":
				eff_name = m_EffectMng.LoadEffectPrefab("skill_c_ba10loop");
				break;
			default:
				eff_name = m_EffectMng.prf_skill_c_ba01loop;
				break;
		}
		// Parenting the instance to the bullet makes it follow the bullet and be destroyed with
		// it.
		GameObject blue_ball_ef = GameObject.Instantiate (eff_name);
		eff_name = null;
		blue_ball_ef.transform.parent = gameObject.transform;

		//---------------------
		// TargetBulletBaseの初期化処理
		//---------------------
		Init (_index, AttackObject.TYPE.BULLET_BLUE, ignore_object, ship_id, target_color, ado_id);

		//---------------------
		// BlueBullet特有情報の設定
		//---------------------
		// 弾のRigityBodyを取得
		Rigidbody ro = gameObject.GetComponent<Rigidbody>();
		// The lighter mass is set after the base initialization and is skipped when the bullet has
		// no Rigidbody.
		if (ro != null)
		{
			ro.mass = 0.1f;
		}
	}

	//--------------------
	// 初回フレーム更新前の初期化処理
	//--------------------
	public override void Start ()
	{
		// スーパークラスのStart()を呼ぶ
		base.Start();

		// EffectManagerのインスタンスを取得
		m_EffectMng = EffectManager.Instance;

		// 青い弾のRigidbodyを取得
		Rigidbody ro = gameObject.GetComponent<Rigidbody>();
		if( ro != null )
		{
			// 球弾の方向を修正
			Transform ice_block = gameObject.transform.Find("skill_c_ba01loop(Clone)/ice_block");
			// The lookup only finds a child at that exact path, so when it is absent nothing is
			// rotated.
			if (ice_block)
			{
				// Aims along the velocity read at Start, so this relies on the velocity already
				// being set before the first frame.
				ice_block.LookAt(gameObject.transform.position + ro.velocity);
			}
		}
	}

	//==============================
	// 毎フレーム更新前の処理
	//==============================
	public override void Update()
	{
		// TargetBulletBaseのUpdateを呼び出す
		base.Update();
	}

	//==============================
	// 弾を当てた時のE_ 表示
	//==============================
	// E_ 表示は一瞬なので、ObjectはEffectManagerで保管しなくても良い。
	// 時間でObjectを消す。
	//   着弾地点
	protected override void PlayImpactEffect (Vector3 point)
	{
		GameObject eff_name = null;
		GameObject clone = null;

		// Mirrors the selection in Init: the same ids choose their own hit prefab, and everything
		// else uses the default.
		switch (effect_id)
		{
			case "b1003":
				eff_name = m_EffectMng.LoadEffectPrefab("skill_c_ba09hit");
				break;
			case "b1005":
				eff_name = m_EffectMng.LoadEffectPrefab("skill_c_ba10hit");
				break;
			default:
				eff_name = m_EffectMng.prf_skill_c_ba01hit;
				break;
		}
		// The hit effect is parented to the effect manager's container rather than the bullet, so
		// it outlives the bullet; the delayed Destroy removes it after 5 seconds.
		clone = GameObject.Instantiate(eff_name) as GameObject;
		clone.transform.position = point;
		clone.transform.parent = m_EffectMng.effect_object.transform;
		GameObject.Destroy (clone, 5.0f);
		eff_name = null;
	}


	//==============================
	// 当たり判定処理関係
	//==============================
	//-----------------
	// 衝突した時の処理
	//-----------------
	protected override void OnCollisionEnter(Collision collision)
	{
		// スーパークラスのOnCollisionEnter()を呼ぶ
		base.OnCollisionEnter (collision);
	}
}
