/*
 * Loads and holds the boss battle's effect prefabs, pools explosions and small smoke bursts, and
 * fades the sky between dark and grey. Awake stores the single instance in a static field, loads
 * the prefabs through ResourceLoader and gives the explosion list 20 slots. Start picks up the
 * attack-object, pool and sky managers and registers 30 inactive small smokes with the pool, so
 * CreateBullet and CreateTouchEffect need Start to have run and the sky methods do nothing until
 * it has. PlayExplosion and CreateTouchEffect time their effects with GetParticleLifeTime, and
 * Update keeps undoing TurnSkyDark a little each frame.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart {
    public class BossEffectManager : MonoBehaviour {
        /// <summary>
        /// Indexes the S, M and L variants in a size array; MAX equals 3 and serves as the slot
        /// count in SetSizePrefab.
        /// </summary>
        public enum EFFECT_SIZE {
            S = 0,
            M,
            L,
            MAX
        }

        /// <summary>
        /// Root folder for the impact-fire and hit-light prefabs; the other prefabs load from paths
        /// written inline in Awake.
        /// </summary>
        public static readonly string effect_base_path = "Prefabs/Effects";

        /// <summary>
        /// Given prefab_explosion, a count of 20 and effect_object in Awake; PlayExplosion draws
        /// from it through BossPartPull.
        /// </summary>
        private InstanceList explosion_object = new InstanceList();
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so Instance and Get return null before Awake or
        /// after destruction, and a second manager's Awake replaces the first.
        /// </summary>
        private static BossEffectManager effect_mangager;

        public static BossEffectManager Instance {
            get {
                return effect_mangager;
            }
        }
        public static BossEffectManager Get() { return Instance; }
        /// <summary>
        /// Empty scene object created in Awake and passed as the parent for the explosion list.
        /// </summary>
        public GameObject effect_object;

        public GameObject prefab_explosion;
        public GameObject prefab_hit_light;
        public GameObject prefab_impact_fire;

        public GameObject prefab_explosive_smoke_big;
        public GameObject prefab_explode_07;
        public GameObject prefab_explosive_smoke_lost;
        public GameObject prefab_explosive_loop;
        public GameObject prefab_smoke_loop;
        public GameObject prefab_smoke_parts_break;
        public GameObject prefab_window;

        public GameObject prf_skill_c_ra00;
        public GameObject prf_skill_c_ga03;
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

        public GameObject prf_get_item00loop;
        public GameObject prf_get_item01loop;

        public GameObject prf_target_out;
        public GameObject prf_target_break;

        public Texture dirty_tex;

        BossAttackObjectManager m_pAtkObjMng;
        PoolManager m_pPoolMng;
        SkyManager m_pSkyMng;

        /// <summary>
        /// Every prefab load in this class goes through here with the BundleAndLocal load type.
        /// </summary>
        private GameObject LoadPrefab(string path) {
            return ResourceLoader.Load<GameObject>(path, ResourceLoader.LoadType.BundleAndLocal);
        }

        void Awake()
        {
            effect_mangager = this;
            effect_object = new GameObject();
            effect_object.name = "EffectObject";
            prefab_impact_fire = LoadPrefab(effect_base_path + "/Impact_Fire");

            var explosion_path = "Effects/Explosion_effest/Prefabs";
            prefab_explosion = LoadPrefab(explosion_path + "/ExplosiveSmoke");
            prefab_explosive_smoke_big = LoadPrefab(explosion_path + "/ExplosiveSmoke Big");
            // prefab_explode_07 is the small smoke, the prefab Start copies into the pooled
            // "explosive_smoke_07" set.
            prefab_explode_07 = LoadPrefab(explosion_path + "/ExplosiveSmoke Small");
            prefab_explosive_smoke_lost = LoadPrefab(explosion_path + "/ExplosiveSmoke lost03");
            prefab_explosive_loop = LoadPrefab(explosion_path + "/explosion_loop");
            prefab_smoke_loop = LoadPrefab(explosion_path + "/smoke_loop");
            prefab_smoke_parts_break = LoadPrefab(explosion_path + "/smoke_parts_break");
            prefab_window = LoadPrefab(explosion_path + "/window");

            // Must come after prefab_explosion is loaded above, since the list is built from it.
            explosion_object.CreateInstance(prefab_explosion, 20, effect_object);

            prefab_hit_light = LoadPrefab(effect_base_path + "/HitLight");

            var skill_path = "Effects/skill_effect/Prefabs";
            prf_skill_c_ra00 = LoadPrefab(skill_path + "/skill_c_ra00");
            prf_skill_c_ga03 = LoadPrefab(skill_path + "/skill_c_ga03");
            prf_skill_c_ba00 = LoadPrefab(skill_path + "/skill_c_ba00");

            prf_skill_c_ra01hit = LoadPrefab(skill_path + "/skill_c_ra01hit");
            prf_skill_c_ga01hit = LoadPrefab(skill_path + "/skill_c_ga01hit");
            prf_skill_c_ba01hit = LoadPrefab(skill_path + "/skill_c_ba01hit");

            prf_skill_c_ra01loop = LoadPrefab(skill_path + "/skill_c_ra01loop");
            prf_skill_c_ga01loop = LoadPrefab(skill_path + "/skill_c_ga01loop");
            prf_skill_c_ba01loop = LoadPrefab(skill_path + "/skill_c_ba01loop");

            prf_skill_c_nr00 = LoadPrefab(skill_path + "/skill_c_nr00");
            prf_skill_c_nsu00 = LoadPrefab(skill_path + "/skill_c_nsu00");
            prf_skill_c_nsd00 = LoadPrefab(skill_path + "/skill_c_nsd00");

            var path = "Effects/etc_effect/Prefabs";
            prf_get_item00loop = LoadPrefab(path + "/get_item00loop");
            prf_get_item01loop = LoadPrefab(path + "/get_item01loop");

            prf_target_out = LoadPrefab(path + "/target_out");
            prf_target_break = LoadPrefab("Effects/ui_effect/prefabs/target_break");

            var diryPath = "Textures/smoke";
            dirty_tex = ResourceLoader.Load<Texture>(diryPath, true, false);
        }

        /// <summary>
        /// Joins effect_name onto the skill-effect folder, so "skill_c_ra00" gives
        /// "Effects/skill_effect/Prefabs/skill_c_ra00"; CreateBullet and CreateCameraFrontEffect
        /// both load through it.
        /// </summary>
        public GameObject LoadEffectPrefab(string effect_name) {
            var path = "Effects/skill_effect/Prefabs";
            return LoadPrefab(path + "/" + effect_name);
        }

        /// <summary>
        /// Instantiates the named skill prefab and the attack manager's white normal bullet, nests
        /// the skill copy at the bullet's origin and returns the bullet, so the caller moves both
        /// as one object.
        /// </summary>
        public GameObject CreateBullet(string prf_name) {
            var prf_bullet = LoadEffectPrefab(prf_name);

            var obj_bullet = (GameObject) Instantiate(prf_bullet);
            var prf_base = m_pAtkObjMng.prefab_normal_bullet_white;
            var obj_base = (GameObject)Instantiate(prf_base);
            obj_bullet.transform.parent = obj_base.transform;
            obj_bullet.transform.localPosition = Vector3.zero;
            // Clears only the local reference; the loaded prefab stays as it was.
            prf_bullet = null;

            return obj_base;
        }

        void Start()
        {
            m_pAtkObjMng = BossAttackObjectManager.Instance;
            m_pPoolMng = PoolManager.Instance;
            m_pSkyMng = SkyManager.Instance;
            // Needs m_pPoolMng, which is set two lines above.
            CreateExlosiveSmokeSmall();
        }

        /// <summary>
        /// Builds 30 inactive copies of the small smoke under one new root and registers them under
        /// "explosive_smoke_07", the key CreateTouchEffect spawns and despawns with. Each further
        /// call makes another root and another 30 copies.
        /// </summary>
        public void CreateExlosiveSmokeSmall()
        {
            var root = new GameObject("ExplosiveSmokeSmall");
            var smoke_list = new List<GameObject>();
            for (var idx = 0; idx < 30; ++idx)
            {
                var obj_smoke = (GameObject)Instantiate(prefab_explode_07);
                obj_smoke.transform.parent = root.transform;
                obj_smoke.SetActive(false);
                smoke_list.Add(obj_smoke);
            }
            m_pPoolMng.RegistObject("explosive_smoke_07", smoke_list);
        }

        void Update()
        {
            // Runs every frame; TurnSkyWhite returns at once when red has already reached 0.5.
            TurnSkyWhite(Time.deltaTime);
        }

        /// <summary>
        /// Set by TurnSkyDark and read by TurnSkyWhite to choose the delayed, faster fade.
        /// </summary>
        bool sky_true_dark = false;
        /// <summary>
        /// True sets the sky to black and restarts the delay counter, false sets it to 0.25 grey;
        /// in both cases Update then brightens it back towards 0.5.
        /// </summary>
        public void TurnSkyDark(bool is_true_dark)
        {
            if(m_pSkyMng == null)
                return;

            var color = new Color();
            sky_true_dark = is_true_dark;
            if (is_true_dark == true)
            {
                tame = 0.0f;
                color.r = 0.0f;
                color.g = 0.0f;
                color.b = 0.0f;
            }
            else
            {
                color.r = 0.25f;
                color.g = 0.25f;
                color.b = 0.25f;
            }
                color.a = 1.0f;            
            m_pSkyMng.SetSkyColor(color);
        }

        /// <summary>
        /// Seconds since the last TurnSkyDark(true); TurnSkyWhite holds the sky black until it
        /// passes 0.5.
        /// </summary>
        float tame;
        /// <summary>
        /// Raises red by 0.5/jat_time per second and copies it into green and blue, stopping at
        /// 0.5. After a true-dark call nothing changes for 0.5 seconds, then red climbs about 1.67
        /// per second, so black reaches 0.5 in 0.3 seconds; after a normal call red climbs 0.5 per
        /// second, so 0.25 reaches 0.5 in 0.5 seconds.
        /// </summary>
        public void TurnSkyWhite(float deltaTime)
        {
            if (m_pSkyMng == null)
                return;
            var color = m_pSkyMng.GetSkyColor();
            if (color.r >= 0.5f)
            {
                return;
            }
            float jat_time = 1.0f;
            if(sky_true_dark == true)
            {
                tame += Time.deltaTime;
                if(tame > 0.5f)
                {
                    jat_time = 0.3f;
                    color.r += (0.5f / jat_time) * deltaTime;
                }
            }
            else
            {
                jat_time = 1.0f;
                color.r += (0.5f / jat_time) * deltaTime;
            }

            // Clamps overshoot: red at 0.45 plus a step of 0.1 gives 0.55, which is cut to 0.5,
            // and the check above then stops later calls.
            if(color.r > 0.5f)
            {
                color.r = 0.5f;
            }
            // The colour stays grey by copying red into green and blue.
            color.g = color.r;
            color.b = color.r;
            color.a = 1.0f;            
            m_pSkyMng.SetSkyColor(color);
        }

        /// <summary>
        /// Takes an explosion from the list, moves it to pos, arms a TimerObjectDestroyer with the
        /// effect's longest particle lifetime, adding that component the first time, and then
        /// replays every child particle system.
        /// </summary>
        public void PlayExplosion(Vector3 pos) {
            var obj_explosion = explosion_object.BossPartPull();
            obj_explosion.SetActive(true);
            obj_explosion.transform.position = pos;
            var destroy_action = obj_explosion.GetComponent<TimerObjectDestroyer>();
            if (destroy_action == null)
            {
                destroy_action = obj_explosion.AddComponent<TimerObjectDestroyer>();
            }
            destroy_action.SetActivate(GetParticleLifeTime(obj_explosion), false);

            var particles = obj_explosion.GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in particles)
            {
                if (particle != null)
                {
                    particle.Play(true);
                }
            }
        }

        /// <summary>
        /// Spawns a pooled small smoke, restarts its particles and schedules its deactivation and
        /// return to the pool after its particle lifetime. Returns null when the pool gives
        /// nothing, so callers must check.
        /// </summary>
        public GameObject CreateTouchEffect()
        {
            var obj_smoke = m_pPoolMng.Spawn("explosive_smoke_07");
            if (obj_smoke == null)
                return null;
            obj_smoke.SetActive(true);
            var ps_list = obj_smoke.GetComponentsInChildren<ParticleSystem>();
            foreach( var ps in ps_list) {
                // Stop before Play so a reused smoke starts over instead of carrying on an earlier
                // run.
                ps.Stop();
                ps.Play();
            }
            float time = GetParticleLifeTime(obj_smoke);
            CoroutineExtensions.WaitThenCallbackRoutine(this, time,
                    () =>
                    {
                        obj_smoke.SetActive(false);
                        m_pPoolMng.Despawn("explosive_smoke_07", obj_smoke);
                    }
            );
            return obj_smoke;
        }

        /// <summary>
        /// True as soon as any child particle system is alive; false when none are, or when there
        /// are none.
        /// </summary>
        public bool IsAliveParticle(GameObject effect_obj) {
            var ps_list = effect_obj.GetComponentsInChildren<ParticleSystem>();
            foreach( var ps in ps_list) {
                if(ps.IsAlive()) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Estimates play time as the largest duration plus start lifetime over the child particle
        /// systems; systems of 1+2 and 0.5+3 seconds give 3.5. Null gives 0, and an object with no
        /// particle systems gives float.MinValue.
        /// </summary>
        public float GetParticleLifeTime(GameObject effect_obj) {
            if (effect_obj == null)
                return 0;
            float max_time = float.MinValue;
            var ps_list = effect_obj.GetComponentsInChildren<ParticleSystem>();
            foreach(var ps in ps_list) {
                float check_time = ps.duration + ps.startLifetime;
                if(check_time > max_time) {
                    max_time = check_time;
                }
            }
            return max_time;
        }

        /// <summary>
        /// Instantiates a skill prefab as a child of the camera, z units along its local forward
        /// axis with no local rotation, so the effect follows the view.
        /// </summary>
        public GameObject CreateCameraFrontEffect(GameObject main_camera, float z, string prf_name) {
            var obj_skill = LoadEffectPrefab(prf_name);
            GameObject obj_effect = (GameObject)Instantiate(obj_skill);
            obj_effect.transform.parent = main_camera.transform;
            obj_effect.transform.localPosition = new Vector3(0, 0, z);
            obj_effect.transform.localRotation = Quaternion.identity;
            obj_skill = null;
            return obj_effect;
        }

        /// <summary>
        /// Releases the prefab, texture, list and manager references held by this component, along
        /// with the static instance.
        /// </summary>
        void OnDestroy() {
            prefab_impact_fire = null;
            prefab_explosion = null;
            prefab_explosive_smoke_big = null;
            prefab_explode_07 = null;
            prefab_explosive_smoke_lost = null;
            prefab_explosive_loop = null;
            prefab_smoke_loop = null;
            prefab_smoke_parts_break = null;
            prefab_window = null;
            prefab_hit_light = null;
            prf_skill_c_ra00 = null;
            prf_skill_c_ga03 = null;
            prf_skill_c_ba00 = null;
            prf_skill_c_ra01hit = null;
            prf_skill_c_ga01hit = null;
            prf_skill_c_ba01hit = null;
            prf_skill_c_ra01loop = null;
            prf_skill_c_ga01loop = null;
            prf_skill_c_ba01loop = null;
            prf_skill_c_nr00 = null;
            prf_skill_c_nsu00 = null;
            prf_skill_c_nsd00 = null;
            prf_get_item00loop = null;
            prf_get_item01loop = null;
            prf_target_out = null;
            prf_target_break = null;
            explosion_object = null;
            m_pAtkObjMng = null;
            m_pSkyMng = null;
            m_pPoolMng = null;
            effect_mangager = null;
            dirty_tex = null;
        }

        /// <summary>
        /// Fills prefArray at S, M and L with prefabs loaded from the skill folder path followed
        /// directly by name and the suffix "_S", "_M" or "_L"; prefArray must already have at least
        /// three slots.
        /// </summary>
        private void SetSizePrefab(ref GameObject[] prefArray, string name)
        {
            var skill_path = "Effects/skill_effect/Prefabs";
            for (int i = 0; i < (int)EFFECT_SIZE.MAX; ++i)
            {
                prefArray[i] = new GameObject();
            }
            prefArray[(int)EFFECT_SIZE.S] = LoadPrefab(skill_path + name + "_S");
            prefArray[(int)EFFECT_SIZE.M] = LoadPrefab(skill_path + name + "_M");
            prefArray[(int)EFFECT_SIZE.L] = LoadPrefab(skill_path + name + "_L");
        }
    }
}
