// Stand-in for UnityEngine.PlayerPrefs: int, float and string preferences, saved as JSON to
// PlayerPrefs.json in the data folder the host chose, and read back from there at the start.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store store = new Store();

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
        }

        public static bool HasKey(string key) => store.Ints.ContainsKey(key) || store.Floats.ContainsKey(key) || store.Strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            store.Ints.Remove(key);
            store.Floats.Remove(key);
            store.Strings.Remove(key);
        }

        public static void DeleteAll() => store = new Store();

        public static void SetInt(string key, int value)
        {
            DeleteKey(key);
            store.Ints[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0) => store.Ints.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetFloat(string key, float value)
        {
            DeleteKey(key);
            store.Floats[key] = value;
        }

        public static float GetFloat(string key, float defaultValue = 0f) => store.Floats.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetString(string key, string value)
        {
            DeleteKey(key);
            store.Strings[key] = value;
        }

        public static string GetString(string key, string defaultValue = "") => store.Strings.TryGetValue(key, out var v) ? v : defaultValue;
    }
}
