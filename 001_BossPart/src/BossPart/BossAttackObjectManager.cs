/*
 * Keeps a scene-wide registry of live attack objects plus the prefabs used to spawn bullets,
 * missiles and attack effects. Awake publishes the component through the static Instance, creates
 * an "AttackObject" GameObject and loads the prefabs. OnDestroy clears those references and
 * Instance, so Instance is null before Awake and after destruction. Other code registers and
 * unregisters objects with Add and Remove, while SetColliderEnable and SearchObject find entries
 * by their AttackObject Index and Type. SetAttackObjectColor is a static helper that tints an
 * object's renderers by element.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart
{
	public class BossAttackObjectManager : MonoBehaviour {
		
		private static BossAttackObjectManager attack_object_manager;
		public static BossAttackObjectManager Instance
		{
			get
			{
				return attack_object_manager;
			}
		}
		
		public GameObject attack_object = null;
		
		/// <summary>
		/// Entries compare equal to null once their GameObject is destroyed, which is why the
		/// lookups below skip null entries.
		/// </summary>
		private List<GameObject> attack_object_list = new List<GameObject>();
		
		/// <summary>
		/// This returns the list itself, not a copy, so changes made by callers affect the
		/// manager's registry.
		/// </summary>
		public List<GameObject> AttackObjectList {
			get {
				return attack_object_list;
			}
		}
		
		public GameObject prefab_normal_bullet_player = null;
		public GameObject prefab_normal_bullet_enemy = null;
		public GameObject prefab_normal_bullet_white = null;
		public GameObject prefab_normal_missile_player = null;
		public GameObject prefab_normal_missile_enemy = null;
		public GameObject prefab_normal_missile_white = null;
		
		public GameObject prefab_bullet_magic = null;
		public GameObject prefab_guild_bullet_player = null;
		
		public GameObject prf_attack_effect_r = null;
		public GameObject prf_attack_effect_g = null;
		public GameObject prf_attack_effect_b = null;
		public GameObject prf_attack_effect_f = null;
		public GameObject prf_attack_effect_e02 = null;
		public GameObject prf_jammer_loop = null;
		public GameObject prf_jammer_hit = null;

		
		///////////////////////////////////////////////////////////

		void Awake ()
		{
			// The static is assigned first, so Instance is usable as soon as this Awake has run.
			attack_object_manager = this;
			
			attack_object = new GameObject("AttackObject");
			
			prefab_normal_bullet_player = ResourceLoader.Load<GameObject>("Prefabs/AttackObject/BulletPly", false, false);
			prefab_normal_bullet_enemy = ResourceLoader.Load<GameObject>("Prefabs/AttackObject/BulletEnemy", false, false);
			prefab_normal_bullet_white = ResourceLoader.Load<GameObject>("Prefabs/AttackObject/BulletWhite", false, false);
			prefab_normal_missile_player = ResourceLoader.Load<GameObject>("Prefabs/AttackObject/MissilePly", false, false);
			prefab_normal_missile_enemy = ResourceLoader.Load<GameObject>("Prefabs/AttackObject/BulletEnemy", false, false);
			prefab_normal_missile_white = ResourceLoader.Load<GameObject>("Prefabs/AttackObject/BulletWhite", false, false);

			prefab_bullet_magic = ResourceLoader.Load<GameObject>("Prefabs/AttackObject/BulletMagic", false, false);
			prefab_guild_bullet_player = ResourceLoader.Load<GameObject>("Prefabs/AttackObject/BulletPly", false, false);
			
			prf_attack_effect_r = ResourceLoader.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_r", true, false);
			prf_attack_effect_g = ResourceLoader.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_g", true, false);
			prf_attack_effect_b = ResourceLoader.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_b", true, false);
			prf_attack_effect_f = ResourceLoader.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_f", true, false);
	        prf_attack_effect_e02 = ResourceLoader.Load<GameObject>("Effects/skill_effect/Prefabs/attack_effect_e02", true, false);
	        
	        prf_jammer_hit = ResourceLoader.Load<GameObject>("Effects/skill_effect/Prefabs/jammer_hit", true, false);
		}
		
		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
		}
		
		public void Add(GameObject bullet)
		{
			attack_object_list.Add (bullet);
		}
		
		/// <summary>
		/// This removes only the first matching entry, so duplicates need repeated calls; an object
		/// that is not in the list is ignored.
		/// </summary>
		public void Remove(GameObject attack_object)
		{
			int role_cnt = 0;
			foreach (GameObject ato in attack_object_list) {
				if (ato == attack_object) {
					// Returning right after RemoveAt ends the foreach before its enumerator
					// advances over the modified list.
					attack_object_list.RemoveAt(role_cnt);
					return;
				}
				role_cnt++;
			}
		}
		
		public void SetColliderEnable(int index, AttackObject.TYPE type, bool enable)
		{
			foreach (GameObject ato in attack_object_list) {
				if (ato == null) {
					continue;
				}
				// Every non-null entry is expected to carry an AttackObject component.
				AttackObject ao = ato.GetComponent<AttackObject> ();
				if (ao.Index == index && ao.Type == type) {
					// Only the two normal types are switched; matching objects of any other type
					// are left unchanged.
					switch (ao.Type) {
						case AttackObject.TYPE.BULLET_NORMAL:
						BossNormalBullet nb = ato.GetComponent<BossNormalBullet> ();
						nb.SetColliderEnable(enable);
							break;
							
						case AttackObject.TYPE.MISSILE_NORMAL:
						BossNormalMissile nm = ato.GetComponent<BossNormalMissile>();
						nm.SetColliderEnable(enable);
							break;
					}
				}
			}
			return;
		}
		
		public AttackObject[] SearchObject(int index, AttackObject.TYPE type)
		{
			List<AttackObject> temp = new List<AttackObject> ();
			foreach (GameObject ato in attack_object_list) {
				if (ato == null) {
					
					continue;
				}
				AttackObject ao = ato.GetComponent<AttackObject> ();
				if (ao.Index == index && ao.Type == type) {
					temp.Add (ao);
				}
			}
			// This returns an empty array when nothing matches.
			return temp.ToArray ();
		}
		
		public static void SetAttackObjectColor(GameObject ato, Element.ELEMENT tc)
		{
			
			
			// Elements other than RED, GREEN and BLUE keep this black tint.
			Color32 BodyColor = new Color32(0, 0, 0, 255);
			
			switch(tc)
			{
			case Element.ELEMENT.RED:
				BodyColor = new Color32(255, 0, 0, 255);
				break;
			case Element.ELEMENT.GREEN:
				BodyColor = new Color32(0, 255, 0, 255);
				break;
			case Element.ELEMENT.BLUE:
				BodyColor = new Color32(0, 0, 255, 255);
				break;
			}

			MeshRenderer[] mrs = ato.GetComponentsInChildren<MeshRenderer>(); 
			// The alpha is 32 of 255 for every renderer's _TintColor.
			BodyColor.a = 32;
			foreach(MeshRenderer obj_mr in  mrs)
			{
				// Accessing .material gives each renderer its own material instance, so the tint
				// affects only this object.
				obj_mr.material.SetColor ("_TintColor", BodyColor);
			}

			// GetComponentsInChildren covers the object itself and its active children.
			TrailRenderer[] trs = ato.GetComponentsInChildren<TrailRenderer>();
			BodyColor.a = 32;
			foreach(TrailRenderer obj_mr in  trs)
			{
				obj_mr.material.SetColor ("_TintColor", BodyColor);
			}
		}

		void OnDestroy()
		{
			prefab_normal_bullet_player = null;
			prefab_normal_bullet_enemy = null;
			prefab_normal_bullet_white = null;
			prefab_normal_missile_player = null;
			prefab_normal_missile_enemy = null;
			prefab_normal_missile_white = null;
			
			prefab_bullet_magic = null;
			prefab_guild_bullet_player = null;
			
			prf_attack_effect_r = null;
			prf_attack_effect_g = null;
			prf_attack_effect_b = null;
			prf_attack_effect_f = null;
			prf_attack_effect_e02 = null;
	        prf_jammer_hit = null;

			// Clearing the static Instance keeps later callers from reaching a destroyed manager.
			attack_object_manager = null;
		}
	}
}
