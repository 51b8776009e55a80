// Stand-in for the Unity engine: TextAsset, AssetBundle and Caching.
// A stand-in bundle file is a JSON object: asset name -> its text, or {"base64": "..."} for a binary text asset.
// Other assets asked of a bundle (art) are blank placeholders of the asked type, named after the asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;
    }

    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly Dictionary<string, byte[]> texts = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> made = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        readonly string source;

        static AssetBundle() => Engine.OnReset += () => { lock (loaded) loaded.Clear(); };
        AssetBundle(string source) { this.source = source; }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return Open(File.ReadAllBytes(path), Path.GetFullPath(path));
        }

        public static AssetBundle LoadFromMemory(byte[] binary) => Open(binary, null);

        static AssetBundle Open(byte[] binary, string source)
        {
            lock (loaded)
                if (source != null && loaded.Exists(b => b.source == source))
                {
                    Debug.LogError("The AssetBundle '" + source + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
            var b = new AssetBundle(source) { name = source != null ? Path.GetFileName(source) : "" };
            try
            {
                using var doc = JsonDocument.Parse(binary);
                foreach (var p in doc.RootElement.EnumerateObject())
                    b.texts[p.Name] = p.Value.ValueKind == JsonValueKind.String ? Encoding.UTF8.GetBytes(p.Value.GetString())
                        : Convert.FromBase64String(p.Value.GetProperty("base64").GetString());
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException || e is KeyNotFoundException)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + b.name + "'.");
                return null;
            }
            lock (loaded) loaded.Add(b);
            return b;
        }

        string Key(string name)
        {
            if (texts.ContainsKey(name)) return name;
            foreach (var k in texts.Keys)
                if (string.Equals(Path.GetFileNameWithoutExtension(k), Path.GetFileNameWithoutExtension(name), StringComparison.OrdinalIgnoreCase)
                    && (k.EndsWith(name, StringComparison.OrdinalIgnoreCase) || name.EndsWith(Path.GetFileName(k), StringComparison.OrdinalIgnoreCase) || !name.Contains("/")))
                    return k;
            return null;
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public Object LoadAsset(string name, Type type)
        {
            if (destroyed || name == null) return null;
            string key = Key(name);
            if (key != null && type.IsAssignableFrom(typeof(TextAsset)))
                return new TextAsset(texts[key]) { name = Path.GetFileNameWithoutExtension(key) };
            if (type == typeof(Object) || type == typeof(TextAsset)) return null;
            string id = type.FullName + ":" + name;
            if (!made.TryGetValue(id, out var o) || !o) made[id] = o = Resources.Placeholder(Path.GetFileNameWithoutExtension(name), type);
            return o;
        }

        public Object Load(string name) => LoadAsset(name, typeof(Object));
        public Object Load(string name, Type type) => LoadAsset(name, type);

        public T[] LoadAllAssets<T>() where T : Object => Array.ConvertAll(LoadAllAssets(typeof(T)), o => (T)o);
        public Object[] LoadAllAssets(Type type)
        {
            var r = new List<Object>();
            // Only text assets are listed here; Unity also returns the bundle's other assets of
            // the asked type, which this stub makes only when one is asked for by name.
            if (type.IsAssignableFrom(typeof(TextAsset))) foreach (var k in texts.Keys) r.Add(LoadAsset(k, typeof(TextAsset)));
            return r.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in made.Values) if (o) DestroyImmediate(o);
            made.Clear();
            lock (loaded) loaded.Remove(this);
            destroyed = true;
        }
    }

    public static class Caching
    {
        static string Root => Path.Combine(Application.temporaryCachePath, "UnityCache");

        internal static string FileFor(string url, int version)
        {
            string file = url;
            int q = file.IndexOfAny(new[] { '?', '#' });
            if (q >= 0) file = file.Substring(0, q);
            file = file.Substring(file.LastIndexOf('/') + 1);
            string hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(file))).ToLowerInvariant();
            return Path.Combine(Root, hash, version.ToString());
        }

        /// <summary>
        /// Always ready here; in Unity it can be false while the cache is still starting.
        /// </summary>
        public static bool ready => true;
        /// <summary>
        /// Kept but never checked here: nothing limits what the cache holds, unlike Unity.
        /// </summary>
        public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;
        public static bool IsVersionCached(string url, int version) => File.Exists(FileFor(url, version));

        public static bool CleanCache()
        {
            try { if (Directory.Exists(Root)) Directory.Delete(Root, true); return true; }
            catch (IOException) { return false; }
        }
    }
}
