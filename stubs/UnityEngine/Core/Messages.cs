// Stand-in for the Unity engine: message methods found by reflection (SendMessage and the lifecycle calls).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name, bool withArg = false)
        {
            var key = (type, name, withArg);
            lock (cache)
            {
                if (cache.TryGetValue(key, out var m)) return m;
                MethodInfo best = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (var mi in t.GetMethods(Flags))
                    {
                        if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                        int n = mi.GetParameters().Length;
                        if (n > 1) continue;
                        if (n == (withArg ? 1 : 0)) { best = mi; break; }
                        best ??= mi;
                    }
                    if (best != null && best.GetParameters().Length == (withArg ? 1 : 0)) break;
                }
                cache[key] = best;
                return best;
            }
        }

        internal static bool Has(Type type, string name) => Find(type, name) != null;

        internal static object Call(object target, MethodInfo m, object value, bool hasValue)
        {
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                object v = value;
                if (v == null) v = pt.IsValueType ? Activator.CreateInstance(pt) : null;
                else if (!pt.IsInstanceOfType(v))
                {
                    try { v = pt.IsEnum ? Enum.ToObject(pt, v) : Convert.ChangeType(v, pt); }
                    catch (Exception) { Debug.LogError("Failed to call function " + m.Name + " of class " + target.GetType().Name); return null; }
                }
                args = new[] { v };
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target as Object); }
            catch (Exception e) { Debug.LogException(e, target as Object); }
            return null;
        }

        internal static bool Message(MonoBehaviour mb, string name, object value, bool hasValue)
        {
            var m = Find(mb.GetType(), name, hasValue);
            if (m == null) return false;
            // Any message that returns an enumerator starts a coroutine here, Awake and Update
            // included, whereas Unity reports an error that those cannot be coroutines.
            if (Call(mb, m, value, hasValue) is IEnumerator e && !mb.destroyed) mb.StartCoroutine(e);
            return true;
        }

        internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool found = false;
            if (go && go.activeInHierarchy)
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed) found |= Message(mb, name, value, hasValue);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void Broadcast(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool found = BroadcastTree(go, name, value, hasValue);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + name + " has no receiver!");
        }

        static bool BroadcastTree(GameObject go, string name, object value, bool hasValue)
        {
            if (!go || !go.activeInHierarchy) return false;
            bool found = false;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) found |= Message(mb, name, value, hasValue);
            foreach (var t in go.transform.children.ToArray()) found |= BroadcastTree(t.go, name, value, hasValue);
            return found;
        }
    }
}
