/*
 * Keeps a static reference to the most recently awakened instance and loads the skill cut-in
 * prefab through ResourceLoader. Get returns that instance, which is null after OnDestroy.
 */
using UnityEngine;

public class MissionSpriteAnimationManager : MonoBehaviour
{
    private static MissionSpriteAnimationManager instance;

    public GameObject prf_cutin;

    void Awake()
    {
		instance = this;
        string path = "Prefabs/SpriteAnimation";
        this.prf_cutin = ResourceLoader.Load<GameObject>(path + "/skill_cutin00s", false, false);
    }

    public static MissionSpriteAnimationManager Get()
    {
        return instance;
    }

    void OnDestroy()
    {
        prf_cutin = null;
        instance = null;
    }
}
