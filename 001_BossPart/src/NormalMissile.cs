/*
 * A missile attack object with a 10-second lifetime; Init registers it as MISSILE_NORMAL, parents
 * it under the quest stage and records whether it is an upper missile. On collision it stops,
 * hides, disables its collider and force, cuts its lifetime to 0.1 seconds and moves one light,
 * shared by all missiles, 20 units above itself. Upper missiles also play one explosion per index.
 * Update counts the lifetime down, removes the shared light 0.2 seconds after the hit that claimed
 * it, and fades the tint alpha once hit.
 */
using UnityEngine;

public class NormalMissile : AttackObject{

	static GameObject flash_light = null;
	/// <summary>
	/// Indexed by the Init index, so only 0 and 1 are valid; because Init resets its entry, one
	/// explosion plays per index after the latest Init.
	/// </summary>
	static bool[] is_disp_exp = new bool[2];
    float alpha;
    bool is_hit;
	float time;
	float flash_time;
	float sky_time;
    bool is_upper;
	bool is_init;

	public bool IsUpper{
		get{
			return is_upper;
		}
	}
	
	public NormalMissile(){
	}
	
	public void Init(int _index, GameObject[] ignore_object, bool _is_upper, int ado_id)
    {
		Init(_index, TYPE.MISSILE_NORMAL, ignore_object, ado_id);
		this.gameObject.transform.parent = QuestBattleManager.Instance.stage.transform;
		Rigidbody rigid = this.gameObject.GetComponent<Rigidbody>();
		time = 10.0f;
		// The Rigidbody is not null-checked here, so the object must have one.
		rigid.mass = 0.001f;
		is_upper = _is_upper;
		is_disp_exp[_index] = false;
        alpha = 1.0f;
		is_init = true;
    }

	public void SetColliderEnable(bool flag){
		var sphere = this.gameObject.GetComponent<SphereCollider>();
		if (sphere != null) {
			sphere.enabled = flag;
		}
	}

	// Use this for initialization
	public override void Start () {
		base.Start ();
	}
    
	// Update is called once per frame
	public override void Update () {
		if(!is_init)
		{
			return;
		}
		time -= Time.deltaTime;
		if(time < 0)
		{
			if(flash_light != null)
			{
				GameObject.Destroy(flash_light);
				flash_light = null;
			}
			AttackObjectManager.Instance.Remove(this.gameObject);
			// Destroy takes effect at the end of the frame, so the rest of this Update still runs.
			GameObject.Destroy(this.gameObject);
			is_init = false;
		}
		flash_time += Time.deltaTime;
		// A later hit by another missile can re-parent the shared light; this parent check lets
		// only the missile now holding it remove it.
		if(flash_time > 0.2f && flash_light != null && flash_light.transform.parent == gameObject.transform)
		{
			if(flash_light != null)
			{
				GameObject.Destroy(flash_light);
				flash_light = null;
			}
		}

        if(is_hit)
        {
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
        }
	}

    //--------------------------------------------------
    // 衝突処理
    //--------------------------------------------------
	void OnCollisionEnter(Collision collision){
		if(!is_init)
		{
			return;
		}
        is_hit = true;
		
		MeshRenderer mRenderer = this.gameObject.GetComponent<MeshRenderer>();
		mRenderer.enabled = false;
		
		Rigidbody rigid = this.gameObject.GetComponent<Rigidbody>();
        SphereCollider bullet_collider = gameObject.GetComponent<SphereCollider>();
        if (bullet_collider != null)
        {
            bullet_collider.enabled = false;
        }
		rigid.velocity = Vector3.zero;
		TrailRenderer trend = gameObject.GetComponent<TrailRenderer>();
		trend.time = 0.1f;
		// After impact the lifetime becomes 0.1 seconds, so the countdown removes the missile when
		// alpha has faded only to about 0.5.
		time = trend.time;
		if(time > 1.0f)
		{
			time = 1.0f;
		}
		ConstantForce force = gameObject.GetComponent<ConstantForce>();
		if(force != null)
		{
			force.enabled = false;
		}

		if (collision.contacts.Length > 0) 
		{
			ContactPoint contact = collision.contacts[0];
			Vector3 pos = contact.point;

			GameObject light =  EffectManager.Instance.prefab_hit_light;
			if(flash_light == null)
			{
				flash_light = GameObject.Instantiate(light) as GameObject;
			}
			Vector3 tmp = gameObject.transform.position;
			tmp.y += 20;
			flash_light.transform.position = tmp;
			flash_light.transform.parent = gameObject.transform;
			flash_time = 0;

            EffectManager.Instance.TurnSkyDark(false);

			if(is_upper && !is_disp_exp[index]) {
				EffectManager.Instance.PlayExplosion (pos);
				is_disp_exp[index] = true;
			}
		}
	}

    //--------------------------------------------------
    // 衝突処理
    //--------------------------------------------------
    void OnCollisionStay(Collision collision)
    {
    }

    //--------------------------------------------------
    // 衝突処理
    //--------------------------------------------------
    void OnCollisionExit(Collision collision)
    { 
    }

	void OnDestroy()
	{
		// A light parented here is destroyed along with this object, and clearing the reference
		// lets the next hit create a new one.
		flash_light = null;
	}
}
