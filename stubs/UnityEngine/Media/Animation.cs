// Stand-in for the Unity engine: Animation, AnimationClip, AnimationState and Animator (playing is timed by Time; nothing moves).
// An Animator has no controller here: parameters are kept, only Play changes its state (the entry state is "Idle"), and a state's clip has no length, so it is at its end at once.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AnimationState
    {
        internal readonly Animation owner;
        float baseTime, stamp, spd = 1f;
        bool on;

        internal AnimationState(Animation owner, AnimationClip clip, string name) { this.owner = owner; this.clip = clip; this.name = name; }

        public AnimationClip clip { get; }
        public string name { get; }
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;

        WrapMode Mode => wrapMode != WrapMode.Default ? wrapMode : owner.wrapMode;

        public bool enabled
        {
            get { Advance(); return on; }
            set { Advance(); if (value && !on) stamp = Time.time; on = value; }
        }
        public float time
        {
            get { Advance(); return on ? baseTime + (Time.time - stamp) * spd : baseTime; }
            set { baseTime = value; stamp = Time.time; }
        }
        public float speed
        {
            get => spd;
            set { float t = time; spd = value; baseTime = t; stamp = Time.time; }
        }
        public float normalizedTime => length > 0f ? time / length : 0f;

        internal void Start(float startTime) { baseTime = startTime; stamp = Time.time; on = true; }

        void Advance()
        {
            if (!on) return;
            var m = Mode;
            if (m == WrapMode.Loop || m == WrapMode.PingPong || m == WrapMode.ClampForever) return;
            float t = baseTime + (Time.time - stamp) * spd;
            if (spd >= 0f ? t >= length : t <= 0f) { on = false; baseTime = 0f; }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationClip> clips = new List<AnimationClip>();
        List<string> clipNames = new List<string>();
        readonly List<AnimationState> live = new List<AnimationState>();

        AnimationClip defaultClip;
        // A placeholder's Animation has the default clip the real prefab's would (a blank one named after its object).
        public AnimationClip clip
        {
            get { if (defaultClip == null && go != null && go.isPlaceholder) AddClip(new AnimationClip { name = go.name }, go.name); return defaultClip; }
            set => defaultClip = value;
        }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        List<AnimationState> states
        {
            get
            {
                live.RemoveAll(s => !clipNames.Contains(s.name));
                for (int i = 0; i < clipNames.Count; i++)
                    if (!live.Exists(s => s.name == clipNames[i])) live.Add(new AnimationState(this, clips[i], clipNames[i]));
                return live;
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                foreach (var s in states) if (s.name == name) return s;
                // Unlike Unity, which gives null for a name with no clip, a placeholder object's
                // Animation adds a blank clip under any non-empty name and returns its state.
                if (!gameObject.isPlaceholder || string.IsNullOrEmpty(name)) return null;
                AddClip(new AnimationClip { name = name }, name);
                return this[name];
            }
        }

        public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            int i = clipNames.IndexOf(newName);
            if (i >= 0) { clipNames.RemoveAt(i); clips.RemoveAt(i); live.RemoveAll(s => s.name == newName); }
            clipNames.Add(newName);
            clips.Add(clip);
            if (defaultClip == null) defaultClip = clip;
        }
        public AnimationClip GetClip(string name) => this[name]?.clip;

        AnimationState DefaultState()
        {
            if (clip == null) return null;
            int i = clips.IndexOf(clip);
            if (i < 0) { AddClip(clip, clip.name); i = clips.Count - 1; }
            return this[clipNames[i]];
        }

        public bool Play() { var s = DefaultState(); return s != null && Play(s.name); }
        public bool Play(string animation)
        {
            var st = this[animation];
            if (st == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (var s in states) if (s != st) s.enabled = false;
            if (!st.enabled) st.Start(st.time);
            return true;
        }
        /// <summary>
        /// fadeLength is ignored and the state plays at once; Unity blends into it over that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) => Play(animation);

        public AnimationState PlayQueued(string animation)
        {
            var st = this[animation];
            if (st == null) return null;
            float wait = 0f;
            foreach (var s in states) if (s != st && s.enabled && s.speed > 0f) wait = Mathf.Max(wait, (s.length - s.time) / s.speed);
            // Unity plays a queued copy of the state; this starts the named state itself at a
            // negative time, so it reaches zero when the slowest other forward-playing state ends.
            st.Start(-wait * st.speed);
            return st;
        }

        public bool isPlaying { get { foreach (var s in states) if (s.enabled) return true; return false; } }
        public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }

        public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in states) s.time = 0f; }
        /// <summary>
        /// Sample does nothing here; in Unity it applies the enabled states to the object at once.
        /// </summary>
        public void Sample() { }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => name == stateName || name.EndsWith("." + stateName);
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "Idle";

        public float speed { get; set; } = 1f;

        public void Play(string stateName) => state = stateName;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = state, normalizedTime = 1f };
        /// <summary>
        /// Never in a transition here, as there is no controller; Rebind and SetTime below likewise
        /// do nothing.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new[] { new AnimatorClipInfo { clip = new AnimationClip { name = state } } };

        public void Rebind() { }
        public void SetTime(double time) { }

        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
    }
}
