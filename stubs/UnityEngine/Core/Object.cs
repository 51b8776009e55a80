// Stand-in for the Unity engine: Object (base of engine objects; destroyed objects compare equal to null).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        static int nextId;
        internal int instanceId = ++nextId;
        internal bool destroyed;
        internal bool destroyQueued;
        string objName = "";

        internal Object Copy()
        {
            var o = (Object)MemberwiseClone();
            o.instanceId = ++nextId;
            o.destroyQueued = false;
            return o;
        }

        public string name
        {
            get => this is Component c && c.go != null ? c.go.name : objName;
            set { if (this is Component c && c.go != null) c.go.name = value; else objName = value ?? ""; }
        }
        public int GetInstanceID() => instanceId;
        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? ReferenceEquals(this, o) : other == null && !Alive(this);
        public override int GetHashCode() => instanceId;

        internal static bool Alive(Object o) => (object)o != null && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            if (t > 0f) Engine.DestroyLater(obj, t); else Engine.QueueDestroy(obj);
        }
        public static void DestroyObject(Object obj) => Destroy(obj, 0f);
        public static void DestroyObject(Object obj, float t) => Destroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// The allowDestroyingAssets flag is ignored here. Unity refuses to destroy an asset unless
        /// that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // This marks the root of the object's hierarchy. Unity only accepts a root object or a
            // component on one, and warns about any other.
            if (go) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, false, (position, rotation));
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, false, (position, rotation));
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, (position, rotation));
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null);

        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in Engine.FindObjects(type, false)) return o;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object[] FindObjectsOfType(Type type) => Engine.FindObjects(type, false).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T), false).ConvertAll(o => (T)o).ToArray();
    }

    /// <summary>
    /// This class has no body here, so it offers no CreateInstance, unlike Unity's
    /// ScriptableObject.
    /// </summary>
    public class ScriptableObject : Object
    {
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }
}
