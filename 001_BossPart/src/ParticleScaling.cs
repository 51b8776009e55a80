/*
 * At Start, scales this object, and the start size, start speed and gravity of every child
 * particle system, by one factor. It can also destroy the object after a countdown.
 */
using UnityEngine;

public class ParticleScaling : MonoBehaviour
{

    public float scale = 1.0f;
    /// <summary>
    /// Seconds until destruction. Any value below -0.1 disables the countdown.
    /// </summary>
    public float timer = -1;

    // Use this for initialization
    void Start()
    {
        gameObject.transform.localScale = new Vector3(scale, scale, scale);
        ParticleSystem[] components = gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in components)
        {
            particle.startSize *= scale;
            particle.startSpeed *= scale;
            particle.gravityModifier *= scale;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (timer < -0.1f)
        {
            return;
        }
        timer -= Time.deltaTime;

        if (timer < 0)
        {
            // Resetting the timer to -1 stops further countdown in the frames before destruction
            // takes effect.
            timer = -1;
            Destroy(gameObject);
        }
    }
}
