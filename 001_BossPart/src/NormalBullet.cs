/*
 * A normal bullet attack object. Init registers it with the base class as BULLET_NORMAL and
 * lightens its rigidbody. Once the base reports a hit, Update hides the mesh and fades the tint
 * alpha of the mesh and trail materials over about 0.2 seconds. It then removes the bullet from
 * the attack-object manager and destroys it, and impacts spawn the effect manager's fire prefab.
 */
using UnityEngine;

public class NormalBullet : BulletBase
{
    float alpha;

	public NormalBullet(){
	}

	//--------------------------------------------------
	// 初期化処理
	//--------------------------------------------------
	public void Init(int _index, GameObject[] ignore_object){
		Init (_index, TYPE.BULLET_NORMAL, ignore_object);
		Rigidbody rigid = this.gameObject.GetComponent<Rigidbody>();
		if(rigid != null)
		{
			// Set only when a Rigidbody is present; bullets without one are left unchanged.
			rigid.mass = 0.1f;
		}
        alpha = 1.0f;
    }

	//--------------------------------------------------
	// ゲーム上の初期化
	//--------------------------------------------------
	public override void Awake(){
		base.Awake ();
	}
	
	// Use this for initialization
	public override void Start () {
		base.Start ();
	}
	
	// Update is called once per frame
	public override void Update () {
		if (!IsInit()) {
            return;
		}

        if(IsHit())
        {
            // Alpha drops by 1 every 0.2 seconds; at 60 frames per second that is about 0.083 per
            // frame, so it falls below zero after about 13 frames.
            alpha -= (Time.deltaTime / 0.2f);
            
            MeshRenderer mRenderer = this.gameObject.GetComponent<MeshRenderer>();
            mRenderer.enabled = false;

            Color tmp = mRenderer.materials[0].GetColor("_TintColor");
            tmp.a = alpha;
            mRenderer.materials[0].SetColor("_TintColor", tmp);

            TrailRenderer trend = this.gameObject.GetComponent<TrailRenderer>();
            tmp = trend.materials[0].GetColor("_TintColor");
            tmp.a = alpha;
            trend.materials[0].SetColor("_TintColor", tmp);

            if(alpha < 0)
            {
                AttackObjectManager.Instance.Remove(this.gameObject);
                GameObject.Destroy(this.gameObject);
                alpha = 0;
            }
        }
	}

    protected override void PlayImpactEffect(Vector3 point)
    {
        GameObject hit = null;
		GameObject tmp = EffectManager.Instance.prefab_impact_fire;
        hit = GameObject.Instantiate(tmp) as GameObject;
        hit.transform.position = point;
        // Parenting under effect_object keeps impact instances grouped there rather than at the
        // scene root.
        hit.transform.parent = EffectManager.Instance.effect_object.transform;
    }

	protected override void OnCollisionEnter(Collision collision)
	{
		base.OnCollisionEnter(collision);
	}

	private void OnCollisionStay(Collision collision)
	{
	}

	private void OnCollisionExit(Collision collision)
	{
	}
}
