// Stand-in for the Unity engine: Time (a fixed 1/30 s per frame).
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 1f / 30f;
        internal static float scaledDelta, levelLoadTime;
        internal static double timeD, unscaledD, fixedTime0;
        internal static float curTime => (float)timeD;
        internal static int frames;
        internal static bool inFixed;
        internal static readonly Stopwatch sinceFrameStart = new Stopwatch();
        static float scale = 1f;

        public static float deltaTime => inFixed ? fixedDeltaTime : scaledDelta;
        /// <summary>
        /// Every frame here counts exactly one thirtieth of a second, whatever real time passed.
        /// Unity measures the real time between frames.
        /// </summary>
        public static float unscaledDeltaTime => FrameStep;
        public static float time => inFixed ? (float)fixedTime0 : curTime;
        public static float unscaledTime => (float)unscaledD;
        public static float timeSinceLevelLoad => curTime - levelLoadTime;
        public static float realtimeSinceStartup => (float)(unscaledD + sinceFrameStart.Elapsed.TotalSeconds);
        public static int frameCount => frames;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale
        {
            get => scale;
            set { if (value < 0f) throw new System.ArgumentException("Time.timeScale is out of range."); scale = value; }
        }

        internal static void Reset()
        {
            scaledDelta = levelLoadTime = 0f;
            timeD = unscaledD = fixedTime0 = 0;
            frames = 0; inFixed = false; scale = 1f; fixedDeltaTime = 0.02f;
            sinceFrameStart.Restart();
        }
        internal static void Advance()
        {
            frames++;
            scaledDelta = FrameStep * scale;
            timeD += (double)scale / 30.0;
            unscaledD += 1.0 / 30.0;
            sinceFrameStart.Restart();
        }
    }
}
