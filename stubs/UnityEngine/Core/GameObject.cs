// Stand-in for the Unity engine: GameObject (active state, tag, layer, components, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keepOnLoad;
        internal bool isAsset;
        internal bool isPlaceholder;
        // The kinds of component it has carried: one removed since is not there any more, placeholder or not.
        readonly HashSet<Type> had = new HashSet<Type>();
        Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.creatingAsset;
            tr = new Transform();
            Attach(tr);
            Engine.Register(this);
            if (components != null) foreach (var t in components) AddComponent(t);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            had.Add(c.GetType());
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is kept as the tag here, whereas Unity throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any number is kept as the layer here, whereas Unity accepts only 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => activeSelfFlag;
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = tr; t != null; t = t.parentT) if (!t.go.activeSelfFlag) return false;
                return true;
            }
        }
        internal bool Live => activeInHierarchy && !isAsset;

        public void SetActive(bool value)
        {
            // A destroyed object ignores the call silently here, whereas Unity throws
            // MissingReferenceException when a destroyed GameObject is used.
            if (destroyed || activeSelfFlag == value) return;
            bool was = Live;
            activeSelfFlag = value;
            bool now = Live;
            if (was != now) Engine.HierarchyActiveChanged(this, now);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.AddComponent(this, type, null);
        public Component AddComponent(string className)
        {
            Type t = Engine.FindType(className);
            return t == null ? null : AddComponent(t);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            // On a placeholder, asking for a missing concrete component adds one and returns it,
            // unless the object is another kind or once carried that type, whereas Unity's
            // GetComponent never adds a component and gives null.
            if (isPlaceholder && !destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component) && !OtherKind(type) && !Had(type))
                return Engine.AddComponent(this, type, new List<Type>());
            return null;
        }

        // A placeholder that carries a game's component of the asked type's family (a base class
        // of the game's own) is that other kind of object: asked "are you this kind?", it says no.
        bool OtherKind(Type type)
        {
            foreach (var c in components)
                for (Type t = c.GetType().BaseType; !c.destroyed && t != null && t.IsSubclassOf(typeof(MonoBehaviour)); t = t.BaseType)
                    if (t.IsAssignableFrom(type) && t.Assembly != typeof(Object).Assembly && t.Assembly.GetName().Name != "Plugins") return true;
            return false;
        }
        bool Had(Type type)
        {
            foreach (var t in had) if (type.IsAssignableFrom(t)) return true;
            return false;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (!c.destroyed && TypeNameIs(c.GetType(), type)) return c;
            return null;
        }
        static bool TypeNameIs(Type t, string name)
        {
            for (; t != null; t = t.BaseType) if (t.Name == name || t.FullName == name) return true;
            return false;
        }
        public T[] GetComponents<T>() => ComponentsOf(typeof(T)).ConvertAll(c => (T)(object)c).ToArray();
        public Component[] GetComponents(Type type) => ComponentsOf(type).ToArray();
        public void GetComponents<T>(List<T> result) { result.Clear(); result.AddRange(GetComponents<T>()); }
        internal List<Component> ComponentsOf(Type type)
        {
            var r = new List<Component>();
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) r.Add(c);
            return r;
        }

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            foreach (Transform ch in tr)
            {
                var r = ch.gameObject.FindInChildren(type, includeInactive);
                if (r != null) return r;
            }
            // A placeholder with no match in its tree falls back to GetComponent, which can add
            // the component to it, whereas Unity returns null.
            return isPlaceholder ? GetComponent(type) : null;
        }
        Component FindInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeSelfFlag) return null;
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            foreach (Transform ch in tr)
            {
                var r = ch.gameObject.FindInChildren(type, includeInactive);
                if (r != null) return r;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, r);
            return r.ConvertAll(c => (T)(object)c).ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            result.AddRange(GetComponentsInChildren<T>(includeInactive));
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var r = new List<Component>();
            CollectInChildren(type, includeInactive, r);
            return r.ToArray();
        }
        internal void CollectInChildren(Type type, bool includeInactive, List<Component> r)
        {
            if (!includeInactive && !activeSelfFlag) return;
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) r.Add(c);
            foreach (Transform ch in tr) ch.gameObject.CollectInChildren(type, includeInactive, r);
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = tr; t != null; t = t.parentT)
                foreach (var c in t.go.components) if (!c.destroyed && type.IsInstanceOfType(c) && t.go.activeInHierarchy) return c;
            return null;
        }

        public void SendMessage(string methodName) => Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => Messages.Send(this, methodName, null, false, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Messages.Send(this, methodName, value, true, options);
        public void BroadcastMessage(string methodName) => Messages.Broadcast(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object value) => Messages.Broadcast(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => Messages.Broadcast(this, methodName, null, false, options);
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => Messages.Broadcast(this, methodName, value, true, options);

        public static GameObject Find(string name) => Engine.FindGameObject(name);
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
