// Stand-in for the Unity engine: PlayerPrefs, kept in <persistentDataPath>/PlayerPrefs.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine {
    public static class PlayerPrefs {
        static Dictionary<string, object> prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Prefs {
            get {
                if (prefs == null) prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                return prefs;
            }
        }

        // Not Unity: drop the in-memory copy so the next access reads the file (Engine.Reset).
        internal static void Reload() { prefs = null; }

        /// <summary>
        /// Every set writes the whole file at once, whereas Unity writes preferences to disk only
        /// on Save or when the application quits.
        /// </summary>
        static void Put(string key, object value) {
            Prefs[key] = value;
            Save();
        }

        // Numbers come back from the file as long or double.
        static object Get(string key, object defaultValue) { return Prefs.TryGetValue(key, out object v) ? v : defaultValue; }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue) as string ?? defaultValue; }
        public static int GetInt(string key) { return Convert.ToInt32(Get(key, 0)); }
        public static float GetFloat(string key, float defaultValue) { return Convert.ToSingle(Get(key, defaultValue)); }
        public static void SetString(string key, string value) { Put(key, value ?? ""); }
        public static void SetInt(string key, int value) { Put(key, value); }
        public static void SetFloat(string key, float value) { Put(key, value); }

        public static void DeleteKey(string key) {
            if (Prefs.Remove(key)) Save();
        }

        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs)); }
    }
}
