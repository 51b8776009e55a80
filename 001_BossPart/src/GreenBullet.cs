/*
 * Implements a bullet variant that attaches a green loop effect to itself, runs the base
 * initialization with the BULLET_BLUE attack type, and sets the rigidbody mass to 0.1. On impact
 * it spawns a green hit effect that removes itself after five seconds.
 */
using UnityEngine;

public class GreenBullet : TargetBulletBase
{
	//===============================
	// 初期化処理
	//===============================
	// 初期化処理
	//   表示順番, 無視するGameObject, 所属者のid, ターゲットカラー, ADO_ID
	public void Init (int _index, GameObject[] ignore_object, int ship_id, TARGET_COLOR target_color, int ado_id)
	{
		// 緑の弾のE_を読み込み
		GameObject green_ball_ef = GameObject.Instantiate (EffectManager.Instance.prf_skill_c_ga01loop);
		// Parented to the bullet, so the effect follows it and is destroyed with it.
		green_ball_ef.transform.parent = gameObject.transform;

		//---------------------
		// TargetBulletBaseの初期化処理
		//---------------------
		Init (_index, AttackObject.TYPE.BULLET_BLUE, ignore_object, ship_id, target_color, ado_id);

		//---------------------
		// GreenBullet特有情報の設定
		//---------------------
		// 弾のRigityBodyを取得
		Rigidbody rigid = gameObject.GetComponent<Rigidbody>();
		if (rigid != null)
		{
			// The lighter mass is set after the base initialization and is skipped when there is
			// no Rigidbody.
			rigid.mass = 0.1f;
		}
	}

	//--------------------
	// 初回フレーム更新前の初期化処理
	//--------------------
	public override void Start ()
	{
		// スーパークラスのStart()を呼ぶ
		base.Start();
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
	// 説明：E_ 表示は一瞬なので、ObjectはEffectManagerで保管しなくても良い。
	// 			時間でObjectを消す
	//   着弾地点
	protected override void PlayImpactEffect (Vector3 point)
	{
		GameObject clone = null;
		GameObject eff_name = EffectManager.Instance.prf_skill_c_ga01hit;
		// The hit effect is placed at the contact point.
		clone = GameObject.Instantiate (eff_name) as GameObject;
		clone.transform.position = point;
		// It goes under the effect manager's container rather than the bullet, so it outlives the
		// bullet; the delayed Destroy removes it after 5 seconds.
		clone.transform.parent = EffectManager.Instance.effect_object.transform;
		GameObject.Destroy (clone, 5.0f);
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

	void OnCollisionStay(Collision collision)
	{
	}

	void OnCollisionExit(Collision collision)
	{
	}
}
