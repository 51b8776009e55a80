// Stand-in for the Unity engine: PlayerPrefs, kept in one JSON file whose path the host sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly object gate = new object();
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals };
        static string filePath, loadedFrom;
        static Store store;

        static PlayerPrefs() => Engine.OnReset += () => { lock (gate) store = null; };

        public static string FilePath
        {
            get => filePath ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            set { lock (gate) filePath = value; }
        }

        static Store Data
        {
            get
            {
                string p = FilePath;
                if (store == null || loadedFrom != p)
                {
                    loadedFrom = p;
                    store = File.Exists(p) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(p), options) ?? new Store() : new Store();
                }
                return store;
            }
        }

        static void Remove(Store s, string key) { s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key); }

        static void Set<T>(Func<Store, Dictionary<string, T>> pick, string key, T value)
        {
            // Every set or delete writes the file at once here, so Save only rewrites it; Unity
            // keeps changes in memory until Save or quit.
            lock (gate) { var s = Data; Remove(s, key); pick(s)[key] = value; Write(); }
        }

        static T Get<T>(Func<Store, Dictionary<string, T>> pick, string key, T defaultValue)
        {
            lock (gate) return pick(Data).TryGetValue(key, out T v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) => Set(s => s.ints, key, value);
        public static void SetFloat(string key, float value) => Set(s => s.floats, key, value);
        public static void SetString(string key, string value) => Set(s => s.strings, key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Get(s => s.ints, key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(s => s.floats, key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(s => s.strings, key, defaultValue);

        public static bool HasKey(string key)
        {
            lock (gate) { var s = Data; return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key); }
        }
        public static void DeleteKey(string key) { lock (gate) { Remove(Data, key); Write(); } }
        public static void DeleteAll() { lock (gate) { store = new Store(); loadedFrom = FilePath; Write(); } }
        public static void Save() { lock (gate) Write(); }

        static void Write()
        {
            if (store == null) return;
            string p = loadedFrom;
            string dir = Path.GetDirectoryName(p);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(p, JsonSerializer.Serialize(store, options));
        }
    }
}
