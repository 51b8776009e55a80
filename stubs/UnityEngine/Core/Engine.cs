// Stand-in for the Unity engine: the player loop and the hosting API.
// Hosting API (for the Player and tests):
//   Engine.Reset()                                   clear all objects, coroutines, invokes, time and the scene table
//   Engine.SetPaths(string dataDir)                  persistentDataPath = dataDir/persistent, temporaryCachePath = dataDir/cache
//   Engine.RegisterScene(string name, Action build)  build creates the scene's objects (new GameObject, AddComponent);
//                                                    the components it adds get their references filled
//   Engine.SceneValue(Object o, FieldInfo f, value)  a value the scene file gives a field (null too), in place of the filled one
//   Engine.LoadFirstScene(string name)               load a scene now (Awake/OnEnable run; Start runs in the first frame)
//   Engine.Frame()                                   run one frame; Engine.RunFrames(int n, bool paceToWallClock)
//   Engine.Pace()                                    sleep until the next frame is due on the wall clock
//   Engine.AllObjects / Engine.Roots()               the scene's GameObjects (active or not; no assets) / its roots
//   Engine.LoadedScene, LoadPending, HasScene(name)  the loaded scene's name; a load waiting for the next frame; registered?
//   Engine.SendToAll(string message, object arg)     e.g. "OnApplicationPause", true
//   Engine.QuitRequested                             set by Application.Quit
// Hooks for the other engine parts: BeforeFrame (input, network), FixedStep (physics, after FixedUpdate),
// AfterFrame, OnReset.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        // The engine's runtime has the code-page encodings (Shift_JIS and others) that .NET keeps apart.
        static Engine() => System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Object obj, float at)> delayedDestroy = new List<(Object, float)>();
        class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; public bool cancelled; }
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static string pendingScene;
        static bool pendingAdditive;
        static AsyncOperation pendingOp;
        static readonly List<AsyncOperation> loadOps = new List<AsyncOperation>();
        static readonly Stopwatch wall = Stopwatch.StartNew();
        static double nextFrameDue;
        internal static bool creatingAsset;
        static bool deferActivation;   // a scene's build is running

        public static event Action BeforeFrame, FixedStep, AfterFrame, OnReset;
        public static bool QuitRequested { get; internal set; }
        public static string LoadedScene { get; private set; } = "";
        public static bool LoadPending => pendingScene != null;
        public static int LoadedSceneIndex { get; private set; }
        public static IReadOnlyList<GameObject> AllObjects => objects.FindAll(g => !g.destroyed && !g.isAsset);
        public static List<GameObject> Roots() => objects.FindAll(g => !g.destroyed && !g.isAsset && g.transform.parentT == null);

        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); pendingStart.Clear(); destroyQueue.Clear(); delayedDestroy.Clear();
            invokes.Clear(); loadOps.Clear(); scenes.Clear(); sceneOrder.Clear(); Coroutines.running.Clear();
            pendingScene = null; pendingOp = null; LoadedScene = ""; LoadedSceneIndex = 0; QuitRequested = false;
            Time.Reset();
            Application.ResetState();
            nextFrameDue = wall.Elapsed.TotalSeconds;
            OnReset?.Invoke();
        }

        public static void SetPaths(string dataDir) => Application.SetPaths(dataDir);

        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
            scenes[name] = build;
        }
        public static bool HasScene(string name) => name != null && scenes.ContainsKey(name);

        public static void SceneValue(Object target, FieldInfo field, object value)
        {
            object old = field.GetValue(target);
            field.SetValue(target, value);
            if (target is Component c) Serializer.DropFilled(c, field.Name, old, value);
        }

        public static void LoadFirstScene(string name) => DoLoad(name, false, true);

        internal static AsyncOperation RequestLoad(string name, bool additive)
        {
            if (!HasScene(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return new AsyncOperation();
            }
            pendingScene = name; pendingAdditive = additive;
            pendingOp = new AsyncOperation { progressValue = 0.9f };
            loadOps.Add(pendingOp);
            return pendingOp;
        }

        static void DoLoad(string name, bool additive, bool first = false)
        {
            if (!HasScene(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded."); return; }
            if (!additive)
            {
                foreach (var g in Roots()) if (!g.keepOnLoad) DestroyNow(g);
                LoadedScene = name;
                LoadedSceneIndex = sceneOrder.IndexOf(name);
                Time.levelLoadTime = Time.curTime;
            }
            deferActivation = true;
            try { scenes[name](); } catch (Exception e) { Debug.LogException(e); }
            finally { deferActivation = false; }
            foreach (var g in Roots()) if (g.Live) HierarchyActiveChanged(g, true);
            if (!additive && !first) SendToAll("OnLevelWasLoaded", LoadedSceneIndex);
        }

        public static void Frame()
        {
            Time.Advance();
            // A requested load, async or not, runs whole at the start of the next frame, and every
            // waiting operation finishes with it, whereas Unity spreads an async load over frames
            // in the background.
            if (pendingScene != null && (pendingOp == null || pendingOp.allowSceneActivation))
            {
                string n = pendingScene;
                pendingScene = null; pendingOp = null;
                Guard(() => DoLoad(n, pendingAdditive));
                foreach (var op in loadOps) op.Finish();
                loadOps.Clear();
            }
            Guard(BeforeFrame);
            Guard(RunPendingStarts);
            float fixedStep = Time.fixedDeltaTime;
            while (fixedStep > 0f && Time.fixedTime0 + fixedStep <= Time.timeD + 1e-7)
            {
                Time.fixedTime0 += fixedStep;
                Time.inFixed = true;
                Guard(RunPendingStarts);
                Guard(() => CallAll("FixedUpdate"));
                Guard(FixedStep);
                Guard(Coroutines.RunFixed);
                Time.inFixed = false;
            }
            Guard(RunPendingStarts);
            Guard(() => CallAll("Update"));
            Guard(RunInvokes);
            Guard(Coroutines.RunUpdate);
            Guard(() => CallAll("LateUpdate"));
            Guard(Coroutines.RunEndOfFrame);
            Guard(AfterFrame);
            Guard(FlushDestroyQueue);
        }

        public static void RunFrames(int n, bool paceToWallClock)
        {
            for (int i = 0; i < n && !QuitRequested; i++)
            {
                Frame();
                if (paceToWallClock) Pace();
            }
        }

        public static void Pace()
        {
            nextFrameDue += Time.FrameStep;
            double now = wall.Elapsed.TotalSeconds;
            if (nextFrameDue > now) Thread.Sleep(TimeSpan.FromSeconds(nextFrameDue - now));
            else if (now - nextFrameDue > 1.0) nextFrameDue = now;
        }

        public static void SendToAll(string message, object arg)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.go.Live) Messages.Message(mb, message, arg, arg != null);
        }

        static void Guard(Action a)
        {
            if (a == null) return;
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        static void CallAll(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.enableCalled && !mb.destroyed && Messages.Has(mb.GetType(), message))
                    Messages.Message(mb, message, null, false);
        }

        static long awakeCount;

        static void RunPendingStarts()
        {
            while (pendingStart.Count > 0)
            {
                // As the engine does, a behaviour starts before those its Awake added.
                var list = pendingStart.OrderBy(m => m.awakeOrder).ToArray();
                pendingStart.Clear();
                foreach (var mb in list)
                {
                    mb.startQueued = false;
                    if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    Messages.Message(mb, "Start", null, false);
                }
            }
        }

        internal static void Register(GameObject g) => objects.Add(g);

        // chain: null for AddComponent from code (a scene's build fills its components); else the types
        // filled above (see Serializer.Fill).
        internal static Component AddComponent(GameObject go, Type type, List<Type> chain)
        {
            if (!go) return null;
            if (type == typeof(Transform)) return go.transform;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && !rc.m_Type0.IsAbstract && go.ComponentsOf(rc.m_Type0).Count == 0) AddComponent(go, rc.m_Type0, chain);
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            go.Attach(c);
            Serializer.Fill(c, chain ?? (deferActivation ? new List<Type>() : null));
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (go.Live && !deferActivation) Activate(mb);
            }
            return c;
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.go.Live) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                mb.awakeOrder = ++awakeCount;
                Messages.Message(mb, "Awake", null, false);
                if (mb.destroyed || !mb.go.Live) return;
            }
            if (mb.enabledFlag && !mb.enableCalled)
            {
                mb.enableCalled = true;
                Messages.Message(mb, "OnEnable", null, false);
                if (!mb.started && !mb.startQueued) { mb.startQueued = true; pendingStart.Add(mb); }
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            Messages.Message(mb, "OnDisable", null, false);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb)) return;
            if (mb.enabledFlag) Activate(mb); else Deactivate(mb);
        }

        static void Subtree(GameObject g, bool root, List<MonoBehaviour> r)
        {
            if (!root && !g.activeSelfFlag) return;
            foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) r.Add(mb);
            foreach (var t in g.transform.children.ToArray()) Subtree(t.go, false, r);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool now)
        {
            if (now && deferActivation) return;
            var list = new List<MonoBehaviour>();
            Subtree(go, true, list);
            foreach (var mb in list)
            {
                if (now) Activate(mb);
                else { Deactivate(mb); Coroutines.StopOwner(mb); }
            }
        }

        internal static void SetAsset(GameObject g, bool asset)
        {
            g.isAsset = asset;
            foreach (var t in g.transform.children) SetAsset(t.go, asset);
        }

        internal static GameObject NewChild(Transform parent, string name, bool placeholder)
        {
            bool was = creatingAsset;
            creatingAsset = parent.go.isAsset;
            var g = new GameObject(name) { isPlaceholder = placeholder };
            creatingAsset = was;
            g.transform.SetParent(parent, false);
            return g;
        }
        internal static Transform NewPlaceholderChild(Transform parent, string name) => NewChild(parent, name, true).transform;

        internal static int RootIndex(Transform t) => Roots().FindIndex(g => (object)g.transform == t);

        internal static void QueueDestroy(Object obj)
        {
            if (obj.destroyQueued) return;
            obj.destroyQueued = true;
            destroyQueue.Add(obj);
        }
        internal static void DestroyLater(Object obj, float t) => delayedDestroy.Add((obj, Time.curTime + t));

        static void FlushDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject g)
            {
                if (g.Live) HierarchyActiveChanged(g, false);
                DestroyTree(g);
                g.transform.parentT?.children.Remove(g.transform);
                g.transform.parentT = null;
            }
            else if (obj is Component c)
            {
                // Destroying a Transform destroys its whole GameObject here, whereas Unity refuses
                // to destroy a Transform and logs an error instead.
                if (c is Transform) { DestroyNow(c.go); return; }
                DestroyComponent(c);
                c.go?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            foreach (var c in g.components.ToArray()) DestroyComponent(c);
            foreach (var t in g.transform.children.ToArray()) DestroyTree(t.go);
            g.destroyed = true;
            objects.Remove(g);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Deactivate(mb);
                Coroutines.StopOwner(mb);
                CancelInvoke(mb, null);
                if (mb.awoken) Messages.Message(mb, "OnDestroy", null, false);
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat) =>
            invokes.Add(new Invocation { owner = mb, method = method, at = Time.curTime + Math.Max(0f, time), repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            foreach (var i in invokes) if ((object)i.owner == mb && (method == null || i.method == method)) i.cancelled = true;
            invokes.RemoveAll(i => i.cancelled);
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.cancelled || Time.curTime + 1e-5f < i.at) continue;
                if (i.owner.destroyed) { i.cancelled = true; continue; }
                if (i.repeat > 0f) i.at += i.repeat; else i.cancelled = true;
                var m = Messages.Find(i.owner.GetType(), i.method, false);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Messages.Call(i.owner, m, null, false);
            }
            invokes.RemoveAll(i => i.cancelled);
            foreach (var d in delayedDestroy.ToArray())
                if (Time.curTime + 1e-5f >= d.at) { delayedDestroy.Remove(d); if (Object.Alive(d.obj)) QueueDestroy(d.obj); }
        }

        internal static List<GameObject> LiveGameObjects() => objects.FindAll(g => !g.destroyed && g.Live);

        internal static List<Object> FindObjects(Type type, bool includeInactive)
        {
            var r = new List<Object>();
            foreach (var g in objects)
            {
                if (g.destroyed || (!includeInactive && !g.Live)) continue;
                if (type.IsInstanceOfType(g)) r.Add(g);
                foreach (var c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) r.Add(c);
            }
            return r;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (var g in objects) if (!g.destroyed && g.name == name && g.Live) return g;
                return null;
            }
            bool rooted = name.StartsWith("/");
            var parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            foreach (var g in objects)
            {
                if (g.destroyed || g.name != parts[0] || !g.Live || (rooted && g.transform.parentT != null)) continue;
                Transform t = g.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    Transform next = null;
                    foreach (var c in t.children) if (!c.destroyed && c.go.name == parts[i] && c.go.Live) { next = c; break; }
                    t = next;
                }
                if (t != null) return t.go;
            }
            return null;
        }

        static Dictionary<string, Type> typeCache;
        internal static Type FindType(string name)
        {
            if (typeCache == null)
            {
                typeCache = new Dictionary<string, Type>();
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] ts;
                    try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in ts) if (typeof(Component).IsAssignableFrom(t)) { typeCache.TryAdd(t.Name, t); typeCache.TryAdd(t.FullName, t); }
                }
            }
            typeCache.TryGetValue(name, out var r);
            return r;
        }
    }
}
