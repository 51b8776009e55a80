// Stand-in for the Unity engine: Screen (a fixed 640x1136 portrait display).
namespace UnityEngine
{
    public static class Screen
    {
        const int Short = 640, Long = 1136;

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        static bool Landscape => orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight;
        /// <summary>
        /// The size follows only the orientation setting, not a real display as in Unity.
        /// </summary>
        public static int width => Landscape ? Long : Short;
        public static int height => Landscape ? Short : Long;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
