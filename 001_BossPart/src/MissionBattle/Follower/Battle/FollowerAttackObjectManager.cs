/*
 * Scene-wide registry and asset holder for follower attack objects. Awake publishes the component
 * as the static Instance, creates an empty "AttackObject" GameObject and loads the bullet, missile
 * and effect prefabs once. Projectiles are registered with Add and dropped with Remove, and
 * SetColliderEnable and SearchObject filter that list by owner index and type.
 * SetAttackObjectColor is a static helper that tints every mesh and trail in a projectile's
 * hierarchy by element. OnDestroy clears the prefab references and the static instance, so
 * Instance reads null once the manager is gone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MissionBattle.Follower.Battle
{
	public class FollowerAttackObjectManager : MonoBehaviour
	{
		private static FollowerAttackObjectManager attack_object_manager;

		public GameObject attack_object;  // AttackObject

		// プレハブ
		public GameObject prefab_normal_bullet_player;  // 自艦:弾丸
		public GameObject prefab_normal_bullet_enemy;   // 敵艦:弾丸
		public GameObject prefab_normal_bullet_white;   // ローカル(ホスト):弾丸
		public GameObject prefab_normal_missile_player; // 自艦:ミサイル
		public GameObject prefab_normal_missile_enemy;  // 敵艦:ミサイル
		public GameObject prefab_normal_missile_white;  // ローカル(ホスト):ミサイル
		public GameObject prefab_bullet_magic;  // 通常弾
		public GameObject prefab_guild_bullet_player;   // ギルドレイド
		public GameObject prf_attack_effect_r;  // 攻撃エフェクト
		public GameObject prf_attack_effect_g;  // 攻撃エフェクト
		public GameObject prf_attack_effect_b;  // 攻撃エフェクト
		public GameObject prf_attack_effect_f;  // 攻撃エフェクト
		public GameObject prf_attack_effect_e02;    // 攻撃エフェクト
		public GameObject prf_jammer_loop;  // ジャマーループ
		public GameObject prf_jammer_hit;   // ジャマーヒット

		// AttackObject の List
		// 当たり判定を無効化したい時や取得したい時に使う
		private List<GameObject> attack_object_list = new List<GameObject>();

		/// <summary>
		/// Instance is null until this Awake runs and again after OnDestroy, so other Awake methods
		/// may read null depending on order.
		/// </summary>
		public static FollowerAttackObjectManager Instance { get { return attack_object_manager; } }
		/// <summary>
		/// The live list itself is returned, so callers share it and can change it.
		/// </summary>
		public List<GameObject> AttackObjectList { get { return attack_object_list; } }

		private void Awake()
		{
			// The last Awake wins: a second manager in the scene replaces the reference.
			attack_object_manager = this;

			attack_object = new GameObject("AttackObject");

			//-----[ バトルで使うプレハブの読み込み ]-----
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

		// 攻撃オブジェクトをListに登録する
		public void Add(GameObject bullet)
		{
			attack_object_list.Add(bullet);
		}

		// 攻撃オブジェクトをListから削除する
		public void Remove(GameObject attack_object)
		{
			// Only the first match is removed. The break also matters because changing a List
			// inside its own foreach would throw on the next step.
			int i = 0;
			foreach (GameObject else_attack_object in attack_object_list) {
				if (else_attack_object == attack_object) {
					attack_object_list.RemoveAt(i);
					break;
				}
				i++;
			}

		}

		// 攻撃の当たり判定の有無を上書きする
		public void SetColliderEnable(int index, AttackObject.TYPE type, bool enable)
		{
			foreach (GameObject attack_object in attack_object_list) {
				// Entries whose GameObject was destroyed without a Remove compare equal to null
				// and are skipped.
				if (attack_object == null)
					continue;

				AttackObject ado = attack_object.GetComponent<AttackObject>();

				if (ado.Index == index && ado.Type == type) {
					// Only BULLET_NORMAL and MISSILE_NORMAL are handled; a match of any other type
					// is left unchanged.
					switch (ado.Type) {
					case AttackObject.TYPE.BULLET_NORMAL:
						attack_object.GetComponent<NormalBullet>().SetColliderEnable(enable);
						break;

					case AttackObject.TYPE.MISSILE_NORMAL:
						attack_object.GetComponent<NormalMissile>().SetColliderEnable(enable);
						break;

					}
				}


			}

		}


		// ストック中の攻撃オブジェクトの取得
		public AttackObject[] SearchObject(int index, AttackObject.TYPE type)
		{
			List<AttackObject> list = new List<AttackObject>();

			foreach (GameObject attack_object in attack_object_list) {
				if (attack_object == null)
					continue;

				AttackObject ado = attack_object.GetComponent<AttackObject>();

				if (ado.Index == index && ado.Type == type) {
					list.Add(ado);

				}


			}

			// With no match an empty array is returned, never null.
			return list.ToArray();

		}


		// AttackObjectのプレハブ生成色を設定する
		public static void SetAttackObjectColor(GameObject ato, int element )
		{
			// 初期化
			Color32 color = new Color32(0,0,0,255);

			// Element 0 gives red, 1 green and 2 blue; any other value keeps the starting black.
			switch(element){
				case 0:	// 火属性
				color = new Color32(255,0,0,255);	// 赤
				break;

				case 1:	// 水属性
				color = new Color32(0,255,0,255);	// 緑
				break;

				case 2:	// 砂属性
				color = new Color32(0,0,255,255);	// 青
				break;
			}

			// 弾の色を属性用に変更
			MeshRenderer[] mes = ato.GetComponentsInChildren<MeshRenderer>();
			// The alpha is forced to 32 whatever the element, so element 0 becomes (255,0,0,32) on
			// both meshes and trails.
			color.a = 32;
			foreach(MeshRenderer me in mes){
				me.material.SetColor("_TintColor", color);
			}

			// 弾の色を属性用に変更
			TrailRenderer[] tras = ato.GetComponentsInChildren<TrailRenderer>();
			color.a = 32;
			foreach (TrailRenderer tra in tras){
				tra.material.SetColor("_TintColor", color);
			}
		}


		// バトル中止用
		void OnDestroy()
		{
		  prefab_bullet_magic = null;
		  prefab_guild_bullet_player = null;
		  prefab_normal_bullet_enemy = null;
		  prefab_normal_bullet_player = null;
		  prefab_normal_bullet_white = null;
		  prefab_normal_missile_enemy = null;
		  prefab_normal_missile_player = null;
		  prefab_normal_missile_white = null;
		  prf_attack_effect_b = null;
		  prf_attack_effect_e02 = null;
		  prf_attack_effect_f = null;
		  prf_attack_effect_g = null;
		  prf_attack_effect_r = null;
		  prf_jammer_hit = null;
		  prf_jammer_loop = null;
		  attack_object_manager = null;
		}
	}

}
