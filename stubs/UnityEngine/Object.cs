// Stand-in for the Unity engine: UnityEngine.Object (fake null, Destroy, Instantiate, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine {
    public class Object {
        internal bool dead, doomed;

        public virtual string name { get; set; } = "";

        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Fake null: a destroyed object equals null.
        public static bool operator ==(Object a, Object b) {
            if (b is null) return a is null || a.dead;
            if (a is null) return b.dead;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && dead; }

        public static void Destroy(Object obj) { Engine.Destroy(obj); }

        // Takes effect on a root object, as in Unity.
        public static void DontDestroyOnLoad(Object target) { (target as GameObject ?? ((Component)target).go).ddol = true; }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        // Active scene objects only, never prefab assets.
        public static T[] FindObjectsOfType<T>() where T : Object {
            return Engine.live.OfType<T>().Where(o => o is Component c && !c.dead && c.go.activeInHierarchy).ToArray();
        }

        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, null, default); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, default); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, position, rotation); }

        // Clones the whole hierarchy with all components; serialized fields are copied, lists as new lists,
        // and references into the cloned hierarchy point at the clone. Awake/OnEnable run once it is in
        // place. Without a position the clone keeps the original's local values under a parent, its world
        // ones otherwise.
        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation) {
            GameObject src = original as GameObject ?? ((Component)original).go;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(src, map);
            foreach (KeyValuePair<Object, Object> kv in map) if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
            clone.name = src.name + "(Clone)";
            Transform t = clone.tr;
            if (parent != null) {
                t.par = parent;
                parent.kids.Add(t);
            }
            if (position.HasValue) {
                t.position = position.Value;
                t.rotation = rotation;
            } else if (parent == null) {
                t.position = src.tr.position;
                t.rotation = src.tr.rotation;
            }
            Engine.RefreshTree(clone);
            return original is Component ? map[original] : clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map) {
            var g = new GameObject(src.name, src.tr is RectTransform);
            g.layer = src.layer;
            g.self = src.self;
            g.tr.CopyFrom(src.tr);
            map[src] = g;
            map[src.tr] = g.tr;
            foreach (Component c in src.comps) {
                if (c is Transform || c.dead) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
            }
            foreach (Transform k in src.tr.kids) {
                Transform kt = CloneTree(k.go, map).tr;
                kt.par = g.tr;
                g.tr.kids.Add(kt);
            }
            return g;
        }

        // The fields Unity serializes, as the serializer reads them. The cloned components hold no
        // arrays or nested serializable objects (those of the items are null in the prefabs).
        static void CopyFields(Component src, Object dst, Dictionary<Object, Object> map) {
            var contract = (JsonObjectContract)UnitySerializer.Settings().ContractResolver.ResolveContract(src.GetType());
            foreach (JsonProperty p in contract.Properties) {
                object v = p.ValueProvider.GetValue(src);
                if (v is IList list) {
                    v = Activator.CreateInstance(v.GetType());
                    foreach (object e in list) ((IList)v).Add(Remap(e, map));
                }
                p.ValueProvider.SetValue(dst, Remap(v, map));
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map) { return v is Object o && map.TryGetValue(o, out Object m) ? m : v; }
    }
}
