// Stand-in for the Unity engine: ParticleSystem (no particles; a played system is alive for its duration plus start lifetime, or always when looping).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        float playStart = -1f;

        public float duration { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float startLifetime { get; set; } = 1f;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float startRotation { get; set; }
        public float gravityModifier { get; set; }
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public int maxParticles { get; set; } = 1000;

        ParticleSystem[] Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Family(withChildren)) p.playStart = Time.time; }
        /// <summary>
        /// Stop makes IsAlive false at once here; in Unity, particles already emitted live on and
        /// keep it true until they die.
        /// </summary>
        public void Stop() { foreach (var p in Family(true)) p.playStart = -1f; }

        public bool IsAlive()
        {
            foreach (var p in Family(true))
                if (p.playStart >= 0f && (p.loop || Time.time - p.playStart < p.duration + p.startLifetime)) return true;
            return false;
        }
    }
}
