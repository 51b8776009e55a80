// Stand-in for the Unity engine: AudioSource, AudioClip and AudioListener (no sound; a played clip counts as playing for its length).
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AudioListener : Behaviour { }

    public sealed class AudioSource : Behaviour
    {
        float playStart = -1f, oneShotEnd = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float spatialBlend { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }

        /// <summary>
        /// Computed from Time.time and the clip's length, so a changed Time.timeScale stretches
        /// playback here, while Unity's audio runs on its own clock.
        /// </summary>
        public bool isPlaying
        {
            get
            {
                if (Time.time < oneShotEnd) return true;
                if (playStart < 0f) return false;
                if (loop && clip != null) return true;
                return clip != null && Time.time - playStart < clip.length;
            }
        }

        public void Play() => playStart = Time.time;
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length);
        }
        public void Stop() { playStart = -1f; oneShotEnd = -1f; }
    }
}
