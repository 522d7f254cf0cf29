// Stand-in for the Unity engine: PlayerPrefs, kept in <persistentDataPath>/PlayerPrefs.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine {
    public static class PlayerPrefs {
        static Dictionary<string, object> prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Prefs {
            get {
                if (prefs == null) {
                    try {
                        prefs = File.Exists(FilePath)
                            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : null;
                    } catch (Exception e) {
                        Debug.LogError("PlayerPrefs: unreadable " + FilePath + ": " + e.Message);
                    }
                    if (prefs == null) prefs = new Dictionary<string, object>();
                }
                return prefs;
            }
        }

        // Not Unity: drop the in-memory copy so the next access reads the file (Engine.Reset).
        internal static void Reload() { prefs = null; }

        static void Put(string key, object value) {
            Prefs[key] = value;
            Save();
        }

        static object Get(string key) {
            object v;
            return Prefs.TryGetValue(key, out v) ? v : null;
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        public static string GetString(string key, string defaultValue = "") {
            string s = Get(key) as string;
            return s ?? defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) {
            object v = Get(key);
            return v is long || v is int || v is double ? Convert.ToInt32(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f) {
            object v = Get(key);
            return v is long || v is int || v is double || v is float ? Convert.ToSingle(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetString(string key, string value) { Put(key, value ?? ""); }
        public static void SetInt(string key, int value) { Put(key, (long)value); }
        public static void SetFloat(string key, float value) { Put(key, (double)value); }

        public static void DeleteKey(string key) {
            if (Prefs.Remove(key)) Save();
        }

        public static void DeleteAll() {
            Prefs.Clear();
            Save();
        }

        public static void Save() {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs, Formatting.Indented));
        }
    }
}
