/*
 * Singleton that loads battle effect prefabs once on Awake and spawns the impact fire effect under
 * a shared parent object. OnDestroy releases the prefab references and clears the singleton's
 * static instance field.
 */
using AssemblyCSharp;

using UnityEngine;
namespace MissionBattle.Follower
{
    public class FollowerEffectManager : BaseSingleton<FollowerEffectManager>
    {
        /// <summary>
        /// Parent under which PlayImpactFire places each spawned effect; created in Awake.
        /// </summary>
        public GameObject effectObj;

        [HideInInspector]
        public GameObject prefabImpactFire;
        [HideInInspector]
        public GameObject prefabExplosionSmoke;

        [HideInInspector]
        public GameObject prefabExplosiveSmokeLost;

        [HideInInspector]
        public GameObject prefabSmokeLoop;

        [HideInInspector]
        public GameObject prefabExplosionLoop;

        [HideInInspector]
        public GameObject prefabExplosiveSmokeBig;

		[HideInInspector]
		public GameObject prefabRecovery;

        /// <summary>
        /// Two path roots: effectBasePath for the Prefabs/Effects assets and explosionPrfPath for
        /// the explosion set; each prefab path appends an asset name to one of them.
        /// </summary>
        [HideInInspector]
        public readonly string effectBasePath = "Prefabs/Effects";
        [HideInInspector]
        public readonly string explosionPrfPath = "Effects/Explosion_effest/Prefabs";

        /// <summary>
        /// All loads here use the BundleAndLocal load type.
        /// </summary>
        private GameObject LoadPrefab(string path)
        {
            return ResourceLoader.Load<GameObject>(path, ResourceLoader.LoadType.BundleAndLocal);
        }

        protected override void Awake()
        {

            // A new empty root object is created on each Awake.
            effectObj = new GameObject("EffectObject2");

            prefabImpactFire = LoadPrefab(effectBasePath + "/ImpactFire2");
            prefabExplosionSmoke = LoadPrefab(explosionPrfPath + "/ExplosiveSmoke");
            prefabExplosiveSmokeLost = LoadPrefab(explosionPrfPath + "/ExplosiveSmokeLost03");
            prefabSmokeLoop = LoadPrefab(effectBasePath + "/SmokeLoop");
            prefabExplosionLoop = LoadPrefab(explosionPrfPath + "/explosion_loop");
            prefabRecovery = LoadPrefab("Effects/skill_effect/Prefabs/skill_c_nr00");

            prefabExplosiveSmokeBig = LoadPrefab(explosionPrfPath + "/ExplosiveSmoke Big");
        }

        /// <summary>
        /// Reads the prefab and parent through Instance rather than this, so it relies on Instance
        /// being this component; each call instantiates a new effect.
        /// </summary>
        public void PlayImpactFire(Vector3 point)
        {
            GameObject prf = FollowerEffectManager.Instance.prefabImpactFire;
            GameObject fire = (GameObject)Object.Instantiate(prf);
            fire.transform.parent = FollowerEffectManager.Instance.effectObj.transform;
            // Random.value lies in [0, 1], so each axis is offset by 0 to 1.5 in the positive
            // direction only; values 0.2, 0.8 and 0.5 shift the point by (0.3, 1.2, 0.75).
            Vector3 range = new Vector3(Random.value*1.5f, Random.value*1.5f, Random.value*1.5f);
            fire.transform.position = point + range;
        }

        void OnDestroy()
        {
            prefabExplosionLoop = null;
            prefabExplosionSmoke = null;
            prefabExplosiveSmokeBig = null;
            prefabExplosiveSmokeLost = null;
            prefabImpactFire = null;
            prefabRecovery = null;
            prefabSmokeLoop = null;

        	FollowerEffectManager.instance = null;
        }
    }
}
