// Stand-in for the Unity engine: Resources, reading JSON assets and prefabs from <app folder>/Resources/<path>.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine {
    public static class Resources {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<Object, string> paths = new Dictionary<Object, string>(ReferenceEqualityComparer.Instance);

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path) {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type) {
            if (!cache.TryGetValue(path, out Object asset)) {
                asset = Read(path);
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object {
            // A folder missing under Resources makes Directory.GetFiles throw here, whereas
            // Unity's LoadAll returns an empty array.
            return Directory.GetFiles(Path.Combine(Root, path), "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal)
                .Select(n => Load<T>(path + "/" + n)).Where(a => a != null).ToArray();
        }

        internal static void ClearCache() {
            cache.Clear();
            paths.Clear();
        }

        internal static string GetPath(Object asset) {
            return asset != null && paths.TryGetValue(asset, out string p) ? p : null;
        }

        static Object Read(string path) {
            string file = Path.Combine(Root, path + ".json");
            if (!File.Exists(file)) {
                return null;
            }
            JObject json = JObject.Parse(File.ReadAllText(file));
            Type t = TypeOf(json);
            if (t == typeof(GameObject)) {
                return BuildPrefab(json, path);
            }
            ScriptableObject so = ScriptableObject.CreateInstance(t);
            so.name = Path.GetFileName(path);
            Register(path, so);
            Populate(json, so);
            return so;
        }

        static Type TypeOf(JObject json) {
            Type t = UnitySerializer.FindType((string)json["$type"]);
            json.Remove("$type");
            return t;
        }

        static void Register(string path, Object asset) {
            cache[path] = asset;
            paths[asset] = path;
        }

        static void Populate(JObject json, object target) {
            using (JsonReader r = json.CreateReader()) {
                JsonSerializer.Create(UnitySerializer.Settings()).Populate(r, target);
            }
        }

        // A prefab file lists the root's components; built inactive so that no Awake runs.
        static GameObject BuildPrefab(JObject json, string path) {
            GameObject root = new GameObject(Path.GetFileName(path));
            root.SetActive(false);
            Register(path, root);
            foreach (JObject c in json["components"]) {
                Populate(c, root.AddComponent(TypeOf(c)));
            }
            Prefab.Mark(root);
            return root;
        }
    }
}
