// Stand-in for the PlayerPrefs wrapper with a cloud store (MGPlayerPrefs): PlayerPrefs, with the cloud key-value store replaced by the local file <persistentDataPath>/cloudprefs.json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public static class MGPlayerPrefs {
    public static bool useCloud;

    static string CloudFile { get { return Path.Combine(Application.persistentDataPath, "cloudprefs.json"); } }

    static Dictionary<string, string> Cloud() {
        return File.Exists(CloudFile) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(CloudFile)) : new Dictionary<string, string>();
    }

    // Writes always go to the local prefs; with useCloud they also go to the cloud store.
    public static void SetString(string key, string value) {
        PlayerPrefs.SetString(key, value);
        if (useCloud) {
            Dictionary<string, string> cloud = Cloud();
            cloud[key] = value;
            File.WriteAllText(CloudFile, JsonConvert.SerializeObject(cloud));
        }
    }

    public static string GetString(string key) {
        if (useCloud) {
            return Cloud().TryGetValue(key, out string v) ? v : null;
        }
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
    }

    public static bool HasKey(string key, bool cloud) {
        return cloud || useCloud ? Cloud().ContainsKey(key) : PlayerPrefs.HasKey(key);
    }
}
