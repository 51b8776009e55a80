// Stand-in for the Unity engine: serialized-field rules (filling missing references; copying on Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> all = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (serialized)
            {
                if (serialized.TryGetValue(type, out var r)) return r;
                var list = new List<FieldInfo>();
                // A compiler-generated backing field is always skipped here, even one marked
                // [field: SerializeField], which Unity serializes.
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(Flags))
                        if (!f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                            && !f.IsDefined(typeof(CompilerGeneratedAttribute)) && Serializable(f.FieldType)) list.Add(f);
                return serialized[type] = list.ToArray();
            }
        }

        internal static FieldInfo[] AllFields(Type type)
        {
            lock (all)
            {
                if (all.TryGetValue(type, out var r)) return r;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(Flags)) if (!f.IsInitOnly && !f.IsLiteral) list.Add(f);
                return all[type] = list.ToArray();
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer || t.IsGenericType) return false;
            return t.IsValueType || t.IsSerializable;
        }

        static bool IsReference(Type t) => t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract
            && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour));

        // Every new MonoBehaviour gets its values (strings, arrays, lists, serializable class instances).
        // With a chain (the component types filled above it), as a scene file or a prefab holds them, each
        // reference still null gets a new child carrying its type, filled in turn; a type already on the
        // chain (a cycle), or one hidden from the inspector, stays null. Without one (AddComponent from code) references stay null.
        internal static void Fill(Component c, List<Type> chain)
        {
            if (!(c is MonoBehaviour)) return;
            if (chain == null) { FillFields(c, c, null, 0); return; }
            c.filled = true;
            chain.Add(c.GetType());
            try { FillFields(c, c, chain, 0); }
            finally { chain.RemoveAt(chain.Count - 1); }
        }

        static void FillFields(object target, Component owner, List<Type> chain, int nest)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                object current = f.GetValue(target);
                if (current is Array array) FillElements(array, f.Name, owner, chain, nest);
                if (current != null) continue;
                // Unity never creates an object for a null reference field: a scene or prefab
                // field left unset stays null there.
                if (IsReference(t))
                {
                    // A field hidden from the inspector is one the scene's author could not set.
                    if (!InCycle(t, chain) && !f.IsDefined(typeof(HideInInspector))) f.SetValue(target, NewReference(SceneChild(owner.transform, f.Name), owner, f.Name, t, chain));
                }
                else if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsClass(t) && nest < 4)
                {
                    // Class instances are nested at most four levels here, while Unity's
                    // serializer stops only at a depth of ten.
                    object v = NewFilled(t, owner, chain, nest);
                    if (v != null) f.SetValue(target, v);
                }
            }
        }

        static bool InCycle(Type t, List<Type> chain) => chain == null || chain.Exists(k => t.IsAssignableFrom(k));

        // The reference a scene holds: the child given (one the scene made), else a new one named after the field.
        static object NewReference(GameObject child, Component owner, string name, Type t, List<Type> chain)
        {
            child ??= Engine.NewChild(owner.transform, name, true);
            if (t == typeof(GameObject)) return child;
            if (t == typeof(Transform)) return child.transform;
            return child.ComponentsOf(t).Find(k => true) ?? Engine.AddComponent(child, t, chain);
        }

        // A scene value in place of a filled reference: the child filled for it goes, unless the scene
        // built on it.
        internal static void DropFilled(Component owner, string name, object old, object now)
        {
            var g = (old as Component)?.gameObject ?? old as GameObject;
            if (g == null || !g.isPlaceholder || g.name != name || g.transform.parentT != owner.transform) return;
            if ((object)((now as Component)?.gameObject ?? now as GameObject) == g || Built(g.transform)) return;
            Engine.DestroyNow(g);
        }

        static bool Built(Transform t)
        {
            foreach (var ch in t.children) if (!ch.go.isPlaceholder || Built(ch)) return true;
            return false;
        }

        // A child of that name that the scene made (not a filled one) is the one the field names.
        static GameObject SceneChild(Transform parent, string name)
        {
            foreach (var ch in parent.children) if (!ch.destroyed && !ch.go.isPlaceholder && ch.go.name == name) return ch.go;
            return null;
        }

        static bool IsClass(Type t) => t.IsClass && t != typeof(string) && !t.IsArray && !t.IsGenericType && !typeof(Object).IsAssignableFrom(t);

        // A scene holds an instance for each element of an array of a serializable class, and a reference
        // for each of an array of references.
        static void FillElements(Array array, string name, Component owner, List<Type> chain, int nest)
        {
            Type e = array.GetType().GetElementType();
            if (IsReference(e))
            {
                if (InCycle(e, chain)) return;
                for (int i = 0; i < array.Length; i++)
                    if (array.GetValue(i) == null) array.SetValue(NewReference(null, owner, name, e, chain), i);
                return;
            }
            if (!IsClass(e) || !Serializable(e) || nest >= 4) return;
            for (int i = 0; i < array.Length; i++)
            {
                if (array.GetValue(i) != null) continue;
                object v = NewFilled(e, owner, chain, nest);
                if (v == null) return;
                array.SetValue(v, i);
            }
        }

        // A new instance of a serializable class with its own fields filled; null when it can't be made.
        static object NewFilled(Type t, Component owner, List<Type> chain, int nest)
        {
            object v;
            try { v = Activator.CreateInstance(t, true); } catch (Exception) { return null; }
            FillFields(v, owner, chain, nest + 1);
            return v;
        }

        internal static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    {
                        var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                        return r;
                    }
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    {
                        var r = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in l) r.Add(CopyValue(e, map, depth));
                        return r;
                    }
            }
            Type t = v.GetType();
            if (t.IsValueType || !t.IsSerializable || t.IsGenericType || t.Assembly == typeof(object).Assembly || depth > 8 || v is Delegate) return v;
            object copy = RuntimeHelpers.GetUninitializedObject(t);
            // Every field of a nested instance is copied, private ones without SerializeField
            // included, and [NonSerialized] ones are shared as they are. Unity's Instantiate
            // carries only serialized fields and leaves the rest at their initial values.
            for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
                foreach (var f in k.GetFields(Flags)) f.SetValue(copy, f.IsNotSerialized ? f.GetValue(v) : CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? at)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component oc) return Find(CloneGameObject(oc.gameObject, parent, worldStays, at), oc);
            if (original is GameObject og) return CloneGameObject(og, parent, worldStays, at)[og];
            var copy = original.Copy();
            // Any other object is copied memberwise, and only arrays are duplicated, one level
            // deep. Lists and class instances stay shared with the original, where Unity copies
            // serialized values.
            for (Type t = copy.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(copy) is Array a) f.SetValue(copy, a.Clone());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static Object Find(Dictionary<Object, Object> map, Object o) => map.TryGetValue(o, out var r) ? r : null;

        static Dictionary<Object, Object> CloneGameObject(GameObject src, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? at)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            bool was = Engine.creatingAsset;
            Engine.creatingAsset = false;
            GameObject root;
            try { root = Build(src, null, map, pairs); }
            finally { Engine.creatingAsset = was; }
            root.name = src.name + "(Clone)";
            foreach (var (from, to) in pairs)
            {
                var fields = from is MonoBehaviour ? Serializer.SerializedFields(from.GetType()) : Serializer.AllFields(from.GetType());
                foreach (var f in fields) f.SetValue(to, Serializer.CopyValue(f.GetValue(from), map, 0));
                if (from is Behaviour b) ((Behaviour)to).enabledFlag = b.enabledFlag;
                to.filled = from.filled;
            }
            var rt = root.transform;
            if (parent != null)
            {
                rt.parentT = parent;
                parent.children.Add(rt);
                if (worldStays)
                {
                    var st = src.transform;
                    rt.position = st.position; rt.rotation = st.rotation;
                    rt.localScale = Transform.Div(st.lossyScale, parent.lossyScale);
                }
            }
            if (at.HasValue) { rt.position = at.Value.pos; rt.rotation = at.Value.rot; }
            foreach (var (_, to) in pairs) if (to.go.isPlaceholder && !to.filled) Serializer.Fill(to, new List<Type>());
            foreach (var (_, to) in pairs) if (to is MonoBehaviour mb) Engine.behaviours.Add(mb);
            if (root.Live) Engine.HierarchyActiveChanged(root, true);
            return map;
        }

        static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name)
            {
                activeSelfFlag = src.activeSelfFlag, tag = src.tag, layer = src.layer, isPlaceholder = src.isPlaceholder
            };
            map[src] = g;
            var st = src.transform; var gt = g.transform;
            map[st] = gt;
            gt.localPosition = st.localPosition; gt.localRotation = st.localRotation; gt.localScale = st.localScale;
            if (parent != null) { gt.parentT = parent; parent.children.Add(gt); }
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n;
                try { n = (Component)Activator.CreateInstance(c.GetType(), true); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); continue; }
                g.Attach(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in st.children) if (!ch.destroyed) Build(ch.go, gt, map, pairs);
            return g;
        }
    }
}
