// Stand-in for the Unity engine: GameObject, and Prefab (not Unity) that turns a hierarchy built in code into a prefab asset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public sealed class GameObject : Object {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool self = true, asset, ddol;

        public GameObject() : this("New Game Object", false) { }
        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false) {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool rect) {
            this.name = name;
            Engine.live.Add(this);
            tr = rect ? new RectTransform() : new Transform();
            Attach(tr);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public bool activeSelf { get { return self; } }

        public bool activeInHierarchy {
            get {
                for (Transform t = tr; ; t = t.par) {
                    if (!t.go.self) return false;
                    if (t.par is null) return !t.go.asset;
                }
            }
        }

        // Active by activeSelf up the chain, prefab assets included (for GetComponentsInChildren).
        internal bool ActiveChain {
            get {
                for (Transform t = tr; t is not null; t = t.par) if (!t.go.self) return false;
                return true;
            }
        }

        internal bool IsAsset { get { return tr.root.go.asset; } }

        public void SetActive(bool value) {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            if (activeInHierarchy != was) Engine.RefreshTree(this);
        }

        public static GameObject Find(string name) {
            return Engine.live.OfType<GameObject>().FirstOrDefault(g => !g.dead && g.name == name && g.activeInHierarchy);
        }

        internal void Attach(Component c) {
            c.go = this;
            comps.Add(c);
            Engine.live.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) {
                Debug.LogError("AddComponent: " + type + " is not a component type");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type)) {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) ToRect();
                return tr;
            }
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            // UI components require a RectTransform, as in Unity.
            if (type.Namespace == "UnityEngine.UI" && !(tr is RectTransform)) ToRect();
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Refresh(c);
            return c;
        }

        // Adding a RectTransform replaces the Transform in place (same parent, sibling index and children).
        void ToRect() {
            var r = new RectTransform();
            r.CopyFrom(tr);
            r.go = this;
            r.par = tr.par;
            r.kids = tr.kids;
            foreach (Transform k in r.kids) k.par = r;
            if (r.par is not null) r.par.kids[r.par.kids.IndexOf(tr)] = r;
            comps[0] = r;
            Engine.live.Add(r);
            tr.dead = true;
            tr = r;
        }

        public T GetComponent<T>() {
            foreach (Component c in comps) if (c is T t && !c.dead) return t;
            return default(T);
        }

        public Component GetComponent(Type type) {
            return comps.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.dead);
        }

        public T[] GetComponents<T>() { return comps.Where(c => !c.dead).OfType<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return comps.Where(c => type.IsInstanceOfType(c) && !c.dead).ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        // Depth first, the object itself first; only active objects unless includeInactive.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var list = new List<T>();
            if (includeInactive || ActiveChain) Gather(tr, includeInactive, list);
            return list.ToArray();
        }

        static void Gather<T>(Transform t, bool includeInactive, List<T> list) {
            foreach (Component c in t.go.comps) if (c is T x && !c.dead) list.Add(x);
            foreach (Transform k in t.kids) if (includeInactive || k.go.self) Gather(k, includeInactive, list);
        }

        public T GetComponentInParent<T>(bool includeInactive = false) {
            for (Transform t = tr; t is not null; t = t.par) {
                if (!includeInactive && !t.go.ActiveChain) continue;
                T c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { Send(methodName, null, false); }
        public void SendMessage(string methodName, object value) { Send(methodName, value, true); }

        // Every component with a method of that name, public or private, base classes included; a
        // one-parameter method gets the value, a parameterless one is called without it.
        void Send(string methodName, object value, bool hasValue) {
            foreach (Component c in comps.ToArray()) {
                if (c.dead) continue;
                MethodInfo m = hasValue ? Engine.FindMethod(c.GetType(), methodName, 1) : null;
                if (m != null) {
                    Type p = m.GetParameters()[0].ParameterType;
                    if (value == null ? p.IsValueType : !p.IsInstanceOfType(value)) m = null;
                }
                if (m != null) Engine.Call(c, m, new[] { value });
                else if ((m = Engine.FindMethod(c.GetType(), methodName, 0)) != null) Engine.Call(c, m, null);
            }
        }
    }

    public static class Prefab {
        // Not in the scene, never found, no messages; the root stays activeSelf so clones come out active.
        public static void Mark(GameObject go) {
            Transform t = go.tr;
            if (t.par is not null) {
                t.par.kids.Remove(t);
                t.par = null;
            }
            go.asset = true;
            go.self = true;
            Engine.RefreshTree(go);
        }
    }
}
