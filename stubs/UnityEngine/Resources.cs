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
            path = (path ?? "").Replace('\\', '/').Trim('/');
            if (!cache.TryGetValue(path, out Object asset)) {
                asset = Read(path, type);
            }
            if (asset != null && !type.IsInstanceOfType(asset) && asset is GameObject go && typeof(Component).IsAssignableFrom(type)) {
                return go.GetComponent(type);
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) {
                return new T[0];
            }
            return Directory.GetFiles(dir, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal)
                .Select(n => Load<T>(path.TrimEnd('/') + "/" + n)).Where(a => a != null).ToArray();
        }

        internal static void ClearCache() {
            cache.Clear();
            paths.Clear();
        }

        internal static string GetPath(Object asset) {
            return asset != null && paths.TryGetValue(asset, out string p) ? p : null;
        }

        static Object Read(string path, Type type) {
            string file = Path.Combine(Root, path + ".json");
            if (!File.Exists(file)) {
                return null;
            }
            JObject json = JObject.Parse(File.ReadAllText(file));
            Type t = TypeOf(json, type);
            if (t == typeof(GameObject)) {
                return BuildPrefab(json, path);
            }
            if (t == null || !typeof(ScriptableObject).IsAssignableFrom(t)) {
                Debug.LogError("Resources: no asset type for " + path);
                return null;
            }
            ScriptableObject so = ScriptableObject.CreateInstance(t);
            so.name = Path.GetFileName(path);
            Register(path, so);
            Populate(json, so);
            return so;
        }

        static Type TypeOf(JObject json, Type requested) {
            string name = (string)json["$type"];
            json.Remove("$type");
            if (name != null) {
                return UnitySerializer.FindType(name);
            }
            return requested.IsAbstract || requested == typeof(Object) ? null : requested;
        }

        static void Register(string path, Object asset) {
            cache[path] = asset;
            paths[asset] = path;
        }

        static void Populate(JObject json, object target) {
            json.Remove("name");
            using (JsonReader r = json.CreateReader()) {
                JsonSerializer.Create(UnitySerializer.Settings()).Populate(r, target);
            }
        }

        static GameObject BuildPrefab(JObject json, string path) {
            GameObject root = new GameObject((string)json["name"] ?? Path.GetFileName(path));
            root.SetActive(false);
            Register(path, root);
            Fill(root, json);
            Prefab.Mark(root);
            return root;
        }

        // Optional keys: "active" (children only), "layer", "components", "children".
        static void Fill(GameObject go, JObject json) {
            if (json["layer"] != null) {
                go.layer = (int)json["layer"];
            }
            foreach (JObject c in json["components"] ?? new JArray()) {
                Type t = TypeOf(c, typeof(Object));
                if (t == null || !typeof(Component).IsAssignableFrom(t)) {
                    Debug.LogError("Resources: unknown component in " + go.name);
                    continue;
                }
                Populate(c, t == typeof(Transform) ? go.transform : go.AddComponent(t));
            }
            foreach (JObject c in json["children"] ?? new JArray()) {
                GameObject child = new GameObject((string)c["name"] ?? "GameObject");
                child.SetActive(false);
                child.transform.SetParent(go.transform, false);
                Fill(child, c);
                child.SetActive((bool?)c["active"] ?? true);
            }
        }
    }
}
