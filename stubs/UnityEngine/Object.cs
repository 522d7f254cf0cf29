// Stand-in for the Unity engine: UnityEngine.Object (instance ids, fake null, Destroy, Instantiate, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    public class Object {
        static int lastId;
        readonly int id = ++lastId;
        string objectName = "";
        internal bool dead, doomed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public int GetInstanceID() { return id; }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Fake null: a destroyed object equals null.
        public static bool operator ==(Object a, Object b) {
            if (b is null) return a is null || a.dead;
            if (a is null) return b.dead;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public static void Destroy(Object obj) { Engine.Destroy(obj); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target) {
            GameObject g = target as GameObject ?? (target as Component)?.go;
            if (g is not null) g.tr.root.go.ddol = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return Find(type, false).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object { return Find(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type, bool includeInactive = false) { return Find(type, includeInactive).ToArray(); }

        // Scene objects only (never prefab assets), active ones unless includeInactive.
        static IEnumerable<Object> Find(Type type, bool includeInactive) {
            foreach (Object o in Engine.live) {
                GameObject g = o as GameObject ?? (o as Component)?.go;
                if (!o.dead && type.IsInstanceOfType(o) && g is not null && !g.IsAsset && (includeInactive || g.activeInHierarchy)) yield return o;
            }
        }

        public static Object Instantiate(Object original) { return Clone(original, null, true, null, default); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, default); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null, default); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, true, null, default); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, default); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, default); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position, rotation); }

        // Clones the whole hierarchy with all components; serialized fields are copied and references
        // into the cloned hierarchy point at the clone. Awake/OnEnable run once it is in place.
        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion rotation) {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src is null) {
                Object copy = (Object)New(original.GetType());
                CopyFields(original, copy, null, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) so.Wake();
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(src, map);
            foreach (KeyValuePair<Object, Object> kv in map) {
                if (kv.Key is Component c && !(c is Transform)) {
                    CopyFields(c, kv.Value, map, 0);
                    if (c is Behaviour b) ((Behaviour)kv.Value).on = b.on;
                }
            }
            clone.name = src.name + "(Clone)";
            Transform t = clone.tr;
            if (parent != null) {
                t.par = parent;
                parent.kids.Add(t);
            }
            if (position.HasValue) {
                t.position = position.Value;
                t.rotation = rotation;
            } else if (worldStays) {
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
                if (k.dead) continue;
                Transform kt = CloneTree(k.go, map).tr;
                kt.par = g.tr;
                g.tr.kids.Add(kt);
            }
            return g;
        }

        static readonly HashSet<Type> engineBases = new HashSet<Type> {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject)
        };
        static readonly Dictionary<Type, List<FieldInfo>> serialized = new Dictionary<Type, List<FieldInfo>>();

        // Unity's rule: public fields and [SerializeField] ones, base classes included.
        static List<FieldInfo> Serialized(Type type) {
            if (serialized.TryGetValue(type, out List<FieldInfo> list)) return list;
            list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object) && !engineBases.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(flags))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        list.Add(f);
            return serialized[type] = list;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth) {
            foreach (FieldInfo f in Serialized(src.GetType())) {
                object v = CopyValue(f.GetValue(src), map, depth, out bool ok);
                if (ok) f.SetValue(dst, v);
            }
        }

        // Values as Unity serializes them: engine objects by reference (remapped into the clone),
        // arrays, lists and [Serializable] classes by value; anything else is not copied.
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth, out bool ok) {
            ok = true;
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map != null && map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            ok = depth < 10;
            if (!ok) return null;
            if (v is Array a) {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1, out _), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) {
                    object c = CopyValue(e, map, depth + 1, out bool eok);
                    if (eok) r.Add(c);
                }
                return r;
            }
            ok = t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !(v is Delegate) && !t.Assembly.FullName.StartsWith("System");
            if (!ok) return null;
            object copy = New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        static object New(Type t) {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
