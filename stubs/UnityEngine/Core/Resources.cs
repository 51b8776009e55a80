// Stand-in for the Unity engine: Resources (text assets from the Resources folder; blank placeholders for missing art).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        // Every folder named Resources in the build is one, as each Resources folder of a project is in the engine.
        static string[] roots;
        static string[] Roots => roots ??= Directory.GetDirectories(AppContext.BaseDirectory, "Resources", SearchOption.AllDirectories);

        static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static Resources() => Engine.OnReset += () => { cache.Clear(); prefabs.Clear(); };

        /// <summary>Hosting API: what the prefab of that file name holds beyond a blank placeholder
        /// (components, children, serialized values), as the Player's table gives it; kept until Engine.Reset.</summary>
        public static void RegisterPrefab(string name, Action<GameObject> build) => prefabs[name] = build;

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            var key = (path.ToLowerInvariant(), type);
            if (cache.TryGetValue(key, out var hit) && hit) return hit;
            Object r = null;
            string file = FindFile(path);
            // A missing path, or one that names no text file, gives a blank placeholder of the
            // asked type here. Only a TextAsset request gets null. Unity's Resources.Load returns
            // null for any path with no asset.
            if (file != null && !IsPrefab(file) && type.IsAssignableFrom(typeof(TextAsset))) r = TextFrom(file);
            else if (type == typeof(TextAsset)) Debug.LogWarning("Resources.Load: no text asset at Resources/" + path);
            else r = Placeholder(Path.GetFileName(path), type);
            if (r) cache[key] = r;
            return r;
        }

        public static T[] LoadAll<T>(string path) where T : Object => Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            // The folder's assets and its subfolders': a text file is a text asset, a prefab file (blank: the
            // art is not here) a placeholder of the asked type.
            var r = new List<Object>();
            foreach (string root in Roots)
            {
                string dir = Path.Combine(root, path);
                if (!Directory.Exists(dir)) continue;
                var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                // Every file that is not a prefab or .meta is read as a text asset here, and a
                // prefab comes back blank. Unity loads each asset as its own type.
                foreach (var f in files)
                    if (IsPrefab(f) ? systemTypeInstance.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(systemTypeInstance)
                        : !f.EndsWith(".meta") && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                        r.Add(IsPrefab(f) ? Placeholder(Path.GetFileNameWithoutExtension(f), systemTypeInstance) : TextFrom(f));
            }
            return r.ToArray();
        }

        /// <summary>
        /// The returned operation is already finished when it is returned, while Unity unloads
        /// asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }
        /// <summary>
        /// This does nothing here, whereas Unity unloads the given asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static Object[] FindObjectsOfTypeAll(Type type) => Engine.FindObjects(type, true).ToArray();
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.FindObjects(typeof(T), true).ConvertAll(o => (T)o).ToArray();

        static string FindFile(string path)
        {
            string stem = Path.GetFileName(path);
            foreach (string root in Roots)
            {
                string dir = Path.GetDirectoryName(Path.Combine(root, path));
                if (!Directory.Exists(dir)) continue;
                foreach (var f in Directory.GetFiles(dir))
                    if (string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase) && !f.EndsWith(".meta")) return f;
            }
            return null;
        }

        static bool IsPrefab(string file) => file.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase);

        static TextAsset TextFrom(string file)
        {
            var t = new TextAsset(File.ReadAllText(file));
            t.name = Path.GetFileNameWithoutExtension(file);
            return t;
        }

        internal static Object Placeholder(string name, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                bool was = Engine.creatingAsset;
                Engine.creatingAsset = true;
                try
                {
                    var g = new GameObject(name) { isPlaceholder = true };
                    if (prefabs.TryGetValue(name, out var build)) build(g);
                    if (type == typeof(Object) || type == typeof(GameObject)) return g;
                    return g.GetComponent(type);
                }
                finally { Engine.creatingAsset = was; }
            }
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            Object o;
            try { o = (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { o = (Object)RuntimeHelpers.GetUninitializedObject(type); }
            o.name = name;
            return o;
        }
    }
}
