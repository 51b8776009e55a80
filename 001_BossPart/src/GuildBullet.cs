/*
 * Moves as an attack object until it strikes its assigned target ship, then plays an impact effect
 * and sound and removes itself. Init must run first, because Update and collisions are ignored
 * until it does. A collision with the target or any of its descendants sets is_hit. The next
 * Update then unregisters the bullet from AttackObjectManager and destroys it, clearing is_init so
 * the teardown happens once.
 */
using UnityEngine;

public class GuildBullet : AttackObject {
	
  private bool is_init = false;

  private bool is_hit = false;

  private GameObject target_ship = null;

  public void Init(int _index, AttackObject.TYPE _type, GameObject target_ship, GameObject[] ignore_object) {
    Init (_index, _type, ignore_object, 0);
    this.target_ship = target_ship;
    is_hit = false;
    is_init = true;
  }

  protected bool IsInit() { return is_init; }
  protected bool IsHit() { return is_hit; }

  public void SetColliderEnable(bool flag) {
    var col = this.gameObject.GetComponent<SphereCollider>();
    if (col != null) {col.enabled = flag;}
  }

  protected void SetHit() { is_hit = true; }

  public override void Update () {
    if (is_init == false) { 
      return;
    }

    base.Update();

    if (is_hit) {
      AttackObjectManager.Instance.Remove(this.gameObject);
			GameObject.Destroy(this.gameObject);
      is_init = false;
    }
  }

  void OnCollisionEnter(Collision collision) {
    if(IsInit() == false) {return;}

    // ビームが当たったのは対象の船じゃない
    bool valid_ship = false;
    GameObject c_obj = collision.gameObject;
    // Walks from the collided object up its parent chain, so hitting a child collider of the
    // target counts. Any unrelated object leaves valid_ship false, and the collision is ignored.
    while(c_obj != null) {
      if (c_obj == target_ship) {
        valid_ship = true;
        break;
      }
      if (c_obj.transform.parent == null) {
        c_obj = null;
      } else {
        c_obj = c_obj.transform.parent.gameObject;
      }
    }
    if (valid_ship == false) {return;}

    is_hit = true;

    if (collision.contacts.Length > 0) {
      var con = collision.contacts[0];
      Vector3 point = con.point;  // とりあえずポイントを入れておきます。
      Ray ray;
      ray = new Ray();
      ray.direction = con.normal * -1;
      // Casts back at the surface from 10 units out along the normal, against the collided
      // collider only. For example, contact (0,0,0) with normal (0,1,0) gives origin (0,10,0)
      // aiming down with range 10. If the cast misses, the raw contact point is kept.
      ray.origin = con.point + con.normal*10; // 法線方向に10投げてあげ。

      RaycastHit hit;

      if (collision.collider.Raycast(ray, out hit, 10.0f)) {
        point = hit.point;
      }
      PlayImpactEffect(point);
    }
  }

  // 指定した名前で始まる子供がいるかどうか
  bool IsExistObjectName(string obj_name) {
    for(int i=0; i<this.gameObject.transform.childCount; ++i) {
      GameObject child_obj = this.gameObject.transform.GetChild(i).gameObject;
      // IndexOf equal to 0 means the child name starts with obj_name.
      if(child_obj.name.IndexOf(obj_name) == 0) {
        return true;
      }
    }

    return false;
  }

  void PlayImpactEffect(Vector3 point) {
    GameObject hit_obj = null;

    GameObject prefab_hit = EffectManager.Instance.prefab_explosion;

    //現加の弾名よりエフェクト名を取得する
		if(IsExistObjectName("skill_c_ba10loop")) {
      prefab_hit = EffectManager.Instance.LoadEffectPrefab("skill_c_ba10hit");

		} else if(IsExistObjectName("skill_c_ba09loop")) {
			prefab_hit= EffectManager.Instance.LoadEffectPrefab("skill_c_ba09hit");

		} else if(IsExistObjectName("skill_c_ba01loop")) {
      prefab_hit = EffectManager.Instance.prf_skill_c_ba01hit;
		
		} else if(IsExistObjectName("skill_c_ga02loop")) {
			prefab_hit = EffectManager.Instance.LoadEffectPrefab("skill_c_ga02hit");

		} else if(IsExistObjectName("skill_c_ga01loop")) {
      prefab_hit = EffectManager.Instance.prf_skill_c_ga01hit;

		}


    
    hit_obj = GameObject.Instantiate(prefab_hit) as GameObject;
    hit_obj.transform.position = point;
    // The effect is parented under the shared effect object rather than the bullet, so it survives
    // the bullet's destruction until its timer component, given 3, removes it.
    hit_obj.transform.parent = EffectManager.Instance.effect_object.transform;

    var timer_destroyer = hit_obj.AddComponent<TimerObjectDestroyer>();
    timer_destroyer.Set(3f);

    SoundManager.Play3DSound("se_1009", point, true);

  }

}
