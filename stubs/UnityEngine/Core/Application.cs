// Stand-in for the Unity engine: Application (paths set by the host, scene loading, log callbacks).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        static LogCallback registered;
        static string dataDir;

        public static string persistentDataPath { get; private set; }
        public static string temporaryCachePath { get; private set; }
        /// <summary>
        /// The program's base folder in this stub, unlike Unity, which gives the player's data
        /// folder.
        /// </summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always Android in this stub, unlike Unity, which reports the platform the player runs
        /// on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string loadedLevelName => Engine.LoadedScene;

        static Application() => SetPaths(Path.Combine(Path.GetTempPath(), "unity-standin"));

        internal static void SetPaths(string dir)
        {
            dataDir = Path.GetFullPath(dir);
            persistentDataPath = Path.Combine(dataDir, "persistent");
            temporaryCachePath = Path.Combine(dataDir, "cache");
            Directory.CreateDirectory(persistentDataPath);
            Directory.CreateDirectory(temporaryCachePath);
        }

        public static void LoadLevel(string name) => Engine.RequestLoad(name, false);
        public static AsyncOperation LoadLevelAsync(string name) => Engine.RequestLoad(name, false);
        public static void LoadLevelAdditive(string name) => Engine.RequestLoad(name, true);

        public static void Quit()
        {
            if (Engine.QuitRequested) return;
            Engine.SendToAll("OnApplicationQuit", null);
            Engine.QuitRequested = true;
        }
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        /// <summary>
        /// Empty in this stub, unlike Unity, which saves a screenshot file under this name.
        /// </summary>
        public static void CaptureScreenshot(string filename) { }
        internal static void ResetState() { registered = null; targetFrameRate = -1; }
        public static void RegisterLogCallback(LogCallback handler) => registered = handler;

        [ThreadStatic] static bool inCallback;
        internal static void RaiseLog(string message, string stack, LogType type)
        {
            if (inCallback) return;
            inCallback = true;
            try { registered?.Invoke(message, stack, type); }
            catch (Exception e) { Console.Error.WriteLine(e); }
            finally { inCallback = false; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string sceneName;
        public string name => sceneName;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { sceneName = Engine.LoadedScene };
    }
}
