// Stand-in for the Unity engine: Handheld, Social and the Android Java bridge (there is no device or Java here: calls are logged and answer defaults).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie " + path + " (no video here: ends at once)");
            return true;
        }
    }

    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public string id => "";
            public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
        }

        public static ILocalUser localUser { get; } = new LocalUser();
    }

    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Debug.Log("AndroidJavaObject " + className + " (no Java here)");
        }

        void Logged(string kind, string method, object[] args) =>
            Debug.Log("AndroidJava " + kind + " " + className + "." + method + "(" + string.Join(", ", args ?? new object[0]) + ") (no Java here)");

        public void Call(string methodName, params object[] args) => Logged("call", methodName, args);
        public T Call<T>(string methodName, params object[] args) { Logged("call", methodName, args); return default; }
        public void CallStatic(string methodName, params object[] args) => Logged("static call", methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) { Logged("static call", methodName, args); return default; }
        public T GetStatic<T>(string fieldName) { Logged("static get", fieldName, null); return default; }
        public override string ToString() => "AndroidJavaObject " + className;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        void Authenticate(Action<bool> callback);
    }
}
