// Stand-in for the Unity engine: Handheld, Social and the Android Java bridge (there is no device or Java here: calls are logged and answer defaults; the push registration plug-in answers as the device would).
using System;
using System.Collections.Generic;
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

        public void Call(string methodName, params object[] args)
        {
            Logged("call", methodName, args);
            if (className.EndsWith(".GCMPlugin") && methodName == "Init") PushRegistration.Request((string)args[0]);
        }
        /// <summary>
        /// Generic calls and gets give default(T) here, where Unity returns the Java side's value.
        /// </summary>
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

    /// The push registration plug-in's device side: Init(objectName, ...) is answered a frame later
    /// with the message RegistrationCallback and this device's registration id (made once and kept),
    /// sent to that object as the Java side's UnitySendMessage does.
    static class PushRegistration
    {
        const string IdPref = "GCMPlugin.RegistrationId";
        static readonly List<(string obj, int frame)> pending = new List<(string, int)>();

        static PushRegistration()
        {
            Engine.BeforeFrame += Deliver;
            Engine.OnReset += pending.Clear;
        }

        internal static void Request(string objectName) => pending.Add((objectName, Time.frameCount));

        static void Deliver()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.frame >= Time.frameCount) continue;
                pending.Remove(p);
                string id = PlayerPrefs.GetString(IdPref, "");
                if (id.Length == 0)
                {
                    id = Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString(IdPref, id);
                    PlayerPrefs.Save();
                }
                GameObject go = GameObject.Find(p.obj);
                if (go != null) go.SendMessage("RegistrationCallback", id, SendMessageOptions.DontRequireReceiver);
            }
        }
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
