/*
 * Scene-wide registry of live attack objects that also holds the loaded projectile and effect
 * prefabs. Awake stores the static instance, creates an empty holder object and loads the prefabs
 * from Resources. Spawners register objects with Add and unregister them with Remove.
 * SetColliderEnable and SearchObject scan the list for entries whose AttackObject matches an index
 * and type. SetAttackObjectColor is a static helper that tints an object's renderers, and
 * OnDestroy drops the prefab references and the static instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackObjectManager : MonoBehaviour {

    //シングルトンのインスタンスにアクセス
	private static AttackObjectManager attack_object_manager;

    public GameObject attack_object; /*Many*/

	public GameObject prefab_normal_bullet_player;
	public GameObject prefab_normal_bullet_enemy;
    public GameObject prefab_normal_bullet_white;
    public GameObject prefab_normal_missile_player;
	public GameObject prefab_normal_missile_enemy;
    public GameObject prefab_normal_missile_white;
    public GameObject prefab_bullet_magic;
	public GameObject prefab_guild_bullet_player;
	
    /// <summary>
    /// Entries can become destroyed while still listed; the scans skip them because Unity's == null
    /// check is true for destroyed objects.
    /// </summary>
    private List<GameObject> attack_object_list = new List<GameObject>();

    /* 突撃エフェクト */
    public GameObject prf_attack_effect_r; /*赤*/
    public GameObject prf_attack_effect_g;	/*緑*/
    public GameObject prf_attack_effect_b;	/*青*/
    public GameObject prf_attack_effect_f;	/*土星*/
    public GameObject prf_attack_effect_e02;	/*ミサイル魚雷*/

    public GameObject prf_jammer_loop;
    public GameObject prf_jammer_hit;

	// インスタンスの動的取得
	public static AttackObjectManager Instance
	{
		get { return attack_object_manager; }
	}

	// 外側から情報を取得
	public List<GameObject> AttackObjectList
	{
		get{ return attack_object_list;}
	}

	void Awake () {
        attack_object_manager = this;

        attack_object = new GameObject("AttackObject");
        prefab_normal_bullet_player = Resources.Load<GameObject>("Prefabs/AttackObject/BulletPly");
		prefab_normal_bullet_enemy  = Resources.Load<GameObject>("Prefabs/AttackObject/BulletEnemy");
        prefab_normal_bullet_white  = Resources.Load<GameObject>("Prefabs/AttackObject/BulletWhite");
        prefab_normal_missile_player= Resources.Load<GameObject>("Prefabs/AttackObject/MissilePly");
		prefab_normal_missile_enemy = Resources.Load<GameObject>("Prefabs/AttackObject/BulletEnemy");
        prefab_normal_missile_white = Resources.Load<GameObject>("Prefabs/AttackObject/BulletWhite");
        prefab_bullet_magic			= Resources.Load<GameObject>("Prefabs/AttackObject/BulletMagic");
		prefab_guild_bullet_player	= Resources.Load<GameObject>("Prefabs/AttackObject/BulletPly");
        prf_attack_effect_r = Resources.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_r");
        prf_attack_effect_g = Resources.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_g");
        prf_attack_effect_b = Resources.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_b");
        prf_attack_effect_f = Resources.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_f");
        prf_attack_effect_e02 = Resources.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_e02");
        prf_jammer_hit = Resources.Load<GameObject>("Effects/skill_effect/Prefabs/jammer_hit");
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// No duplicate check is made, so adding the same object twice leaves two entries and one
	/// Remove drops only the first.
	/// </summary>
	public void Add(GameObject bullet)
	{
		attack_object_list.Add(bullet);
	}

	public void Remove(GameObject attack_object)
	{
		// The loop tracks the position itself and returns right after RemoveAt, because changing a
		// List during foreach makes the next iteration throw. If no entry matches, the list is
		// left unchanged.
		int cnt=0;
		foreach(GameObject obj in attack_object_list)
		{
			if(obj == attack_object)
			{
				attack_object_list.RemoveAt( cnt );
				return;
			}
			cnt++;
		}
	}

	public void SetColliderEnable(int index , AttackObject.TYPE type , bool flag)
	{
		
		foreach(GameObject obj in attack_object_list)
		{
			if(obj == null ) continue;
			AttackObject ao = obj.GetComponent<AttackObject>();
			/*同じタイプの攻撃ならば*/
			if(ao.Index == index)
			{
				if(ao.Type == type)
				{
					// Only the two normal types are forwarded to their own component; matching
					// objects of any other type are left as they are.
					switch(ao.Type)
					{
				  	case AttackObject.TYPE.BULLET_NORMAL:
				  		obj.GetComponent<NormalBullet>().SetColliderEnable(flag);break;
				  	case AttackObject.TYPE.MISSILE_NORMAL:
				  		obj.GetComponent<NormalMissile>().SetColliderEnable(flag);break;
					}
				}
			}
		}
	}

	/// <summary>
	/// A new array is returned each call, and it is empty rather than null when nothing matches.
	/// </summary>
	public AttackObject[] SearchObject(int index , AttackObject.TYPE type)
	{
		List< AttackObject > list = new List< AttackObject > ();
		foreach(GameObject obj in attack_object_list)
		{
			if(obj == null ) continue;
			AttackObject ao = obj.GetComponent<AttackObject>();
			/*同じタイプの攻撃ならば*/
			if(ao.Index == index)
			{
				if(ao.Type == type)
				{
					list.Add( ao );
				}
			}
		}
		return list.ToArray();
	}

	public static void SetAttackObjectColor(GameObject ato, TargetMark.COLOR tc)
	{
		// Any colour other than red, green or blue leaves the tint black.
		Color32 col = new Color32(00, 00, 00, 255);
		switch (tc)
		{
		case TargetMark.COLOR.RED:col = new Color32(255, 00, 00, 255);break;
		case TargetMark.COLOR.GREEN:col = new Color32(00, 255, 00, 255);break;
		case TargetMark.COLOR.BLUE:col = new Color32(00, 00, 255, 255);break;
		}


		MeshRenderer[] MeshRenderers= ato.GetComponentsInChildren<MeshRenderer> ();
		// Alpha is forced to 32 of 255 for every tint, so RED becomes (255, 0, 0, 32). Reading
		// .material gives each renderer its own material instance, so the shared asset is not
		// changed.
		col.a = 32;
		foreach (MeshRenderer mr in MeshRenderers) {
			mr.material.SetColor ("_TintColor",col);
		}
		TrailRenderer[] TrailRenderers = ato.GetComponentsInChildren<TrailRenderer> ();
		col.a = 32;
		foreach (TrailRenderer tr in TrailRenderers) {
			tr.material.SetColor ("_TintColor",col);
		}
	}
	/// <summary>
	/// Only the references are cleared here; the listed objects themselves are not destroyed.
	/// </summary>
	private void OnDestroy()
	{		
		prefab_normal_bullet_player = null;
		prefab_normal_bullet_enemy = null;
        prefab_normal_bullet_white = null;
        prefab_normal_missile_player = null;
        prefab_normal_missile_enemy = null;
        prefab_normal_missile_white = null;
        prefab_bullet_magic         = null;
		prefab_guild_bullet_player  = null;
        prf_attack_effect_r = null;
        prf_attack_effect_g = null;
        prf_attack_effect_b = null;
        prf_attack_effect_f = null;
        prf_attack_effect_e02 = null;
        prf_jammer_hit = null;

		attack_object_manager = null;
    }


}
