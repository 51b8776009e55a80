/*
 * Loads effect prefabs, plays particle effects and fades the sky colour back after darkening it.
 * Awake registers this object as the static Instance, creates an empty "EffectObject" parent,
 * loads every prefab field through ResourceLoader and gives the explosion prefab to an
 * InstanceList. Start then caches the attack-object, pool and sky managers and registers 30
 * inactive small-smoke copies with PoolManager under "explosive_smoke_07". Because of that split,
 * InstanceList.Pull needs Awake to have run, while CreateBullet and CreateTouchEffect need Start.
 * Update calls TurnSkyWhite every frame, which slowly undoes whatever TurnSkyDark set.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

	public class EffectManager : MonoBehaviour
	{
		//----- エフェクトのパス -----//
		public static readonly string effect_base_path = "Prefabs/Effects";

		//----- エフェクトマネージャ -----//
		private static EffectManager effect_mangager;
		/// <summary>
		/// Null until Awake runs and again after OnDestroy; InstanceList.Pull reads it to get
		/// particle lifetimes.
		/// </summary>
		public static EffectManager Instance { get { return effect_mangager;} }

		//----- エフェクトオブジェ -----//
		public GameObject effect_object;

		//----- プレハブ -----//
		public GameObject prefab_explosion;      	  // 爆発
		public GameObject prefab_hit_light;      	  // 敵を倒した時
		public GameObject prefab_impact_fire;    	  // 攻撃被弾
		public GameObject prefab_explosive_smoke_big; // 爆発_煙・大
		public GameObject prefab_explode_07;	      // 煙
		public GameObject prefab_explosive_smoke_lost;// 前面用エフェクト
		public GameObject prefab_explosive_loop;      // 発生してるだけの爆発
		public GameObject prefab_smoke_loop;          // 発生してるだけの煙
		public GameObject prefab_smoke_parts_break;   // 発生してるだけの煙
		public GameObject prefab_window;			  // 窓割れ？

		//----- スキル_カスタマイズエフェクト -----//
		public GameObject prf_skill_c_ra00;
		public GameObject prf_skill_c_ga00;
		public GameObject prf_skill_c_ba00;
		public GameObject prf_skill_c_ra01hit;
		public GameObject prf_skill_c_ga01hit;
		public GameObject prf_skill_c_ba01hit;
		public GameObject prf_skill_c_ra01loop;
		public GameObject prf_skill_c_ga01loop;
		public GameObject prf_skill_c_ba01loop;
		public GameObject prf_skill_c_nr00;
		public GameObject prf_skill_c_nsu00;
		public GameObject prf_skill_c_nsd00;

		//----- Effects/etc_effect/Prefabs -----//
		public GameObject prf_get_item00loop;
		public GameObject prf_get_item01loop;

		//----- Effects/etc_effect/Prefabs, Effects/ui_effect/prefabs -----//
		public GameObject prf_target_out;
		public GameObject prf_target_break;

		//------ 小さい爆発エフェクト用の変数 -------//
		InstanceList explosion_object = new InstanceList();						// エフェクト生成オブジェ

		//------ 空の色変える変数 ------//
		private bool sky_true_dark = false;
		/// <summary>
		/// Seconds since TurnSkyDark(true) was called; TurnSkyWhite keeps the sky fully dark until
		/// this passes 0.5.
		/// </summary>
		private float tame;

		//------ Manager -------//
		private AttackObjectManager m_pAtkObjMng;
		/// <summary>
		/// Set in Start from each manager's Instance; the two sky methods return early while
		/// m_pSkyMng is still null.
		/// </summary>
		private PoolManager m_pPoolMng;
		private SkyManager m_pSkyMng;

		/// <summary>
		// 初期化系
		/// </summary>
		 
		//--- 初期化 ---//
		void Awake()
		{
			// If more than one EffectManager wakes, the last Awake to run becomes Instance.
			effect_mangager = this;

			//エフェクト用オブジェクト生成
			effect_object = new GameObject ();
			effect_object.name = "EffectObject";

			//--- 被弾時のエフェクト ---//
			prefab_impact_fire = ResourceLoader.Load<GameObject>(effect_base_path + "/Impact_Fire", false, false);

			//----------------------------------------------
			//--- EN --- プレハブ 
			//---------------------------------------------
			string path = "Effects/Explosion_effest/Prefabs";

			prefab_explosion                = ResourceLoader.Load<GameObject>(path + "/ExplosiveSmoke", true, false);
			prefab_explosive_smoke_big      = ResourceLoader.Load<GameObject>(path + "/ExplosiveSmoke Big", true, false);
			prefab_explode_07               = ResourceLoader.Load<GameObject>(path + "/ExplosiveSmoke Small", true, false);
			prefab_explosive_smoke_lost     = ResourceLoader.Load<GameObject>(path + "/ExplosiveSmoke lost03", true, false);
			prefab_explosive_loop           = ResourceLoader.Load<GameObject>(path + "/explosion_loop", true, false);
			prefab_smoke_loop               = ResourceLoader.Load<GameObject>(path + "/smoke_loop", true, false);
			prefab_smoke_parts_break        = ResourceLoader.Load<GameObject>(path + "/smoke_parts_break", true, false);
			prefab_window                   = ResourceLoader.Load<GameObject>(path + "/window", true, false);

			//---- 爆発エフェクト生成 ----//
			explosion_object.CreateInstance(prefab_explosion,20,effect_object);

			//---- 敵に弾が辺 ----//
			prefab_hit_light = ResourceLoader.Load<GameObject>(effect_base_path + "/HitLight", false, false);

			//------------------------------------------------
			//--- EN --- スキル_カスタマイズ [エフェクト] 
			//------------------------------------------------
			string skill_path = "Effects/skill_effect/Prefabs";

			// Each skill effect is loaded from the skill folder, the same folder LoadEffectPrefab
			// uses for names chosen at run time.
			prf_skill_c_ra00 = ResourceLoader.Load<GameObject>(skill_path + "/skill_c_ra00", true, false);
			prf_skill_c_ga00 = ResourceLoader.Load<GameObject>(skill_path + "/skill_c_ga00", true, false);
			prf_skill_c_ba00 = ResourceLoader.Load<GameObject>(skill_path + "/skill_c_ba00", true, false);
			prf_skill_c_ra01hit = ResourceLoader.Load<GameObject>(skill_path + "/skill_c_ra01hit", true, false);
			prf_skill_c_ga01hit = ResourceLoader.Load<GameObject>(skill_path + "/skill_c_ga01hit", true, false);
			prf_skill_c_ba01hit = ResourceLoader.Load<GameObject>(skill_path + "/skill_c_ba01hit", true, false);
			prf_skill_c_ra01loop = ResourceLoader.Load<GameObject>(skill_path + "/skill_c_ra01loop", true, false);
			prf_skill_c_ga01loop = ResourceLoader.Load<GameObject>(skill_path + "/skill_c_ga01loop", true, false);
			prf_skill_c_ba01loop = ResourceLoader.Load<GameObject>(skill_path + "/skill_c_ba01loop", true, false);
			prf_skill_c_nr00 = ResourceLoader.Load<GameObject>(skill_path + "/skill_c_nr00", true, false);
			prf_skill_c_nsu00 = ResourceLoader.Load<GameObject>(skill_path + "/skill_c_nsu00", true, false);
			prf_skill_c_nsd00 = ResourceLoader.Load<GameObject>(skill_path + "/skill_c_nsd00", true, false);

			//------------------//
			//--- EN --- アイテム取得 [エフェクト]  
			//------------------//
			string etc_path = "Effects/etc_effect/Prefabs";
			prf_get_item00loop = ResourceLoader.Load<GameObject>(etc_path + "/get_item00loop", true, false);
			prf_get_item01loop = ResourceLoader.Load<GameObject>(etc_path + "/get_item01loop", true, false);

			//------------------//
			//--- EN --- ターゲット [エフェクト]  
			//------------------//
			prf_target_out   = ResourceLoader.Load<GameObject>(etc_path + "/target_out", true, false);
			// Unlike target_out, this prefab comes from the ui_effect folder.
			prf_target_break = ResourceLoader.Load<GameObject>("Effects/ui_effect/prefabs/target_break", true, false);

		}
			
		/// <summary>
		/// Always looks in the skill effect folder, so a name such as "skill_c_ra00" becomes
		/// "Effects/skill_effect/Prefabs/skill_c_ra00". Nothing is cached here, so each call goes
		/// through ResourceLoader again.
		/// </summary>
		public GameObject LoadEffectPrefab(string effect_name)
		{
			GameObject effect_prefab;
			string path = "Effects/skill_effect/Prefabs";
			effect_prefab = ResourceLoader.Load<GameObject>(path + "/" + effect_name, true, false);

			return effect_prefab;
		}

		//-------------------------------------------------
		//--- JP --- [制圧戦] 弾インスタンス作成
		//-------------------------------------------------
		public GameObject CreateBullet(string prf_name){

			// エフェクト読み込む
			GameObject prf_effect = LoadEffectPrefab (prf_name);
			// If the name does not resolve to a prefab, Instantiate receives null and throws.
			GameObject obj_ps = Instantiate (prf_effect);


			// プレハブ読み込み
			GameObject prf_bullet = m_pAtkObjMng.prefab_normal_bullet_white;
			// Uses the manager cached in Start, so this method must not be called before Start has
			// run.
			GameObject obj_bullet = Instantiate (prf_bullet);

			// エフェクトが弾について回るように親子関係作る
			obj_ps.transform.parent = obj_bullet.transform;

			// 位置をそろえる
			obj_ps.transform.localPosition = Vector3.zero;

			// The bullet is returned rather than the effect, and because the effect is its child
			// it moves and is destroyed with the bullet.
			return obj_bullet;
		}

		void Start()
		{
			// Reading these in Start means the Awake of managers present at scene load has already
			// run.
			m_pAtkObjMng = AttackObjectManager.Instance;
			m_pPoolMng = PoolManager.Instance;
			m_pSkyMng = SkyManager.Instance;

			//--- TEST --- プレハブ生成
			GameObject pool = new GameObject("ExplosiveSmokeSmall");
			List<GameObject> prf_list = new List<GameObject> ();
			// Builds 30 copies of the small-smoke prefab under a "ExplosiveSmokeSmall" holder for
			// the pool that CreateTouchEffect draws from.
			for (int i = 0; i < 30; i++) 
			{
				// プレハブ生成
				GameObject smoke = Instantiate(prefab_explode_07) as GameObject;

				smoke.transform.parent = pool.transform;

				// Kept inactive so nothing shows until the pool spawns it.
				smoke.SetActive(false);

				// リストに 格納
				prf_list.Add( smoke );
			}
				
			// プールにオブジェクト登録
			m_pPoolMng.RegistObject("explosive_smoke_07", prf_list);

		}

		//--- 空の色変更発動 ---//
		void Update()
		{
			// Once the red channel has reached 0.5 this call changes nothing, so it costs only a
			// colour read per frame.
			TurnSkyWhite(Time.deltaTime);
		}

		//--- 空の色変える ---//
		public void TurnSkyDark(bool is_true_dark)
		{
			// True dark sets black and restarts the tame timer; otherwise the sky becomes a 0.25
			// grey that starts brightening at once.
			if (m_pSkyMng == null) { return; }

			Color dark_color = new Color();

			// TRUEダーク
			sky_true_dark = is_true_dark;
			if (is_true_dark) {
				tame = 0;
				dark_color.r = 0.0f;
				dark_color.g = 0.0f;
				dark_color.b = 0.0f;
			}else{
				dark_color.r = 0.25f;
				dark_color.g = 0.25f;
				dark_color.b = 0.25f;
			}
			dark_color.a = 1.0f;
			m_pSkyMng.SetSkyColor(dark_color);
		}

		//--- 空の色変える ---//
		public void TurnSkyWhite(float deltaTime)
		{
			if (m_pSkyMng == null) { return; }
			Color sky_color = m_pSkyMng.GetSkyColor ();

			// Only red is tested, and green and blue are copied from it below, so the sky stays
			// grey while it fades.
			if (sky_color.r < 0.5f) {

				float hyouka = 1.0f;

				// True dark holds at black for 0.5 s, then rises at 0.5/0.3 ≈ 1.67 per second and
				// reaches 0.5 in about 0.3 s. The normal case rises at 0.5 per second, so 0.25
				// reaches 0.5 in 0.5 s.
				if (sky_true_dark) {
					tame += Time.deltaTime;
					if (tame > 0.5f) {
						hyouka = 0.3f;
						sky_color.r += 0.5f /hyouka * deltaTime;
					}
					
				} else {
					hyouka = 1.0f;
					sky_color.r += 0.5f /hyouka * deltaTime;
				}
					
				// Clamps the last step, e.g. 0.49 plus 0.02 becomes 0.5, which also stops further
				// updates.
				if (sky_color.r > 0.5f) sky_color.r = 0.5f;
				sky_color.g = sky_color.r;
				sky_color.b = sky_color.r;
				sky_color.a = 1.0f;
				m_pSkyMng.SetSkyColor(sky_color);
			}
		}
		/// <summary>
		/// 爆発エフェクトを再生する
		/// </summary>
		/// <param name="pos">Position.</param>
		public void PlayExplosion(Vector3 pos){

			// Reuses an inactive copy or makes a new one, so the list grows whenever every
			// existing copy is still active.
			GameObject effect = explosion_object.Pull ();
			effect.SetActive (true);
			effect.transform.position = pos;

			// New copies from Pull already carry the component. The lookup adds it only when
			// missing, and SetActivate is called again with the lifetime on every play.
			TimerObjectDestroyer destroyer = effect.GetComponent<TimerObjectDestroyer>();
			if (destroyer == null) {
				destroyer = effect.AddComponent<TimerObjectDestroyer> ();
			}
			destroyer.SetActivate (GetParticleLifeTime (effect));

			// Pull turns playOnAwake off, so activating the object is not enough and each system
			// is started here with its children.
			ParticleSystem[] pss = effect.GetComponentsInChildren<ParticleSystem> ();
			foreach (ParticleSystem ps in pss) {
				if (ps != null) {
					ps.Play (true);
				}
			}
		}

		/// <summary>
		// プールマネージャから煙を作る
		/// </summary>
		public GameObject CreateTouchEffect()
		{

			// プールから取得
			GameObject smoke = m_pPoolMng.Spawn("explosive_smoke_07", false);
			smoke.SetActive (true);

			// 再生
			ParticleSystem[] pss = smoke.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem ps in pss){
				// Stopping first makes an instance that is still playing restart from its
				// beginning.
				ps.Stop();
				ps.Play();
			}
				
			float f_time = GetParticleLifeTime(smoke);

			// [コルーチン] タイミング計って削除処理
			this.WaitThenCallbackRoutine(f_time, () => {
				smoke.SetActive(false);

				// プールマネージャに返却
				m_pPoolMng.Despawn("explosive_smoke_07",smoke);
			});

			// The caller gets the object, but it goes back to the pool when the timer fires, so
			// keeping it longer is not useful.
			return smoke;
		}

		/// <summary>
		/// エフェクトが再生終ったかどうか
		/// </summary>
		public bool IsAliveParticle(GameObject effect_obj)
		{
			// True while any child system is alive; an object with no particle systems returns
			// false.
			ParticleSystem[] pss = effect_obj.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem ps in pss){
				if (ps.IsAlive ()) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// エフェクト再生時間取得
		/// </summary>
		public float GetParticleLifeTime(GameObject effect_obj)
		{
			// A null object gives 0, but an object with no particle systems returns
			// Single.MinValue because the loop never runs.
			if (effect_obj == null) {return 0;}
			float time = Single.MinValue;

			ParticleSystem[] pss = effect_obj.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem ps in pss){
				// Takes the largest duration plus start lifetime over all children. For example,
				// systems with 2 + 1.5 and 1 + 3 give 4.
				float temp = ps.duration + ps.startLifetime; 
				if(temp > time){
					time = temp;
				}
			}

			return time;
		}

		/// <summary>
		/// カメラの前面にエフェクトを生成する
		/// </summary>
		public GameObject CreateCameraFrontEffect(GameObject main_camera,float z,string prf_name)
		{
			GameObject effect;
			GameObject effect_prefab = LoadEffectPrefab(prf_name);
			effect = Instantiate(effect_prefab);

			// Parenting to the camera keeps the effect at distance z along the camera's forward
			// axis as the camera moves.
			effect.transform.parent = main_camera.transform;
			effect.transform.localPosition = new Vector3(0, 0, z);
			effect.transform.localRotation = Quaternion.identity;

			return effect;
		}

		/// <summary>
		///  OnDestroy
		/// </summary>
		void OnDestroy()
		{
			// Clears every prefab reference and the static singleton, so Instance reads null after
			// this object is destroyed.
			prefab_impact_fire					= null;	    	   // 攻撃被弾
			prefab_explosion					= null;			   // 爆発
			prefab_explosive_smoke_big			= null; 		   // 爆発_煙・大
			prefab_explode_07				    = null;			   // 煙
			prefab_explosive_smoke_lost			= null;			   // 前面用エフェクト
			prefab_explosive_loop				= null;			   // 発生してるだけの爆発
			prefab_smoke_loop 					= null;			   // 発生してるだけの煙
			prefab_smoke_parts_break			= null;			   // 発生してるだけの煙
			prefab_window						= null;			   // 窓割れ？

			prefab_hit_light					= null;			   // 敵を倒した時

			prf_skill_c_ra00					= null;
			prf_skill_c_ga00					= null;
			prf_skill_c_ba00					= null;
			prf_skill_c_ra01hit					= null;
			prf_skill_c_ga01hit					= null;
			prf_skill_c_ba01hit					= null;
			prf_skill_c_ra01loop				= null;
			prf_skill_c_ga01loop				= null;
			prf_skill_c_ba01loop				= null;
			prf_skill_c_nr00					= null;
			prf_skill_c_nsu00					= null;
			prf_skill_c_nsd00					= null;
			prf_get_item00loop					= null;
			prf_get_item01loop					= null;
			prf_target_out						= null;
			prf_target_break					= null;
			
			effect_mangager = null;
		}
	}
