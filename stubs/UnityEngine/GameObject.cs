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

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool rect) {
            this.name = name;
            Engine.live.Add(this);
            Attach(tr = rect ? new RectTransform() : new Transform());
        }

        public Transform transform { get { return tr; } }
        public int layer { get; set; }
        public bool activeSelf { get { return self; } }

        // Never true for a prefab asset.
        public bool activeInHierarchy {
            get {
                for (Transform t = tr; ; t = t.par) {
                    if (!t.go.self) return false;
                    if (t.par is null) return !t.go.asset;
                }
            }
        }

        public void SetActive(bool value) {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            if (activeInHierarchy != was) Engine.RefreshTree(this);
        }

        internal void Attach(Component c) {
            c.go = this;
            comps.Add(c);
            Engine.live.Add(c);
        }

        internal IEnumerable<T> Comps<T>() { return comps.Where(c => !c.dead).OfType<T>(); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // A RectTransform (which UI components need, as in Unity) replaces the Transform.
        public Component AddComponent(Type type) {
            if (type == typeof(RectTransform) || type.Namespace == "UnityEngine.UI") ToRect();
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Refresh(c);
            return c;
        }

        // In place: same parent, sibling index and children.
        void ToRect() {
            if (tr is RectTransform) return;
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

        public T GetComponent<T>() { return Comps<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        // Depth first, the object itself first; active objects only.
        public T[] GetComponentsInChildren<T>() {
            return Engine.Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.Comps<T>()).ToArray();
        }

        public T GetComponentInParent<T>() {
            for (Transform t = tr; t is not null; t = t.par) if (t.go.GetComponent<T>() is T c) return c;
            return default(T);
        }

        // Every component with a method of that name, public or private, base classes included; a
        // one-parameter method gets the value, a parameterless one is called without it.
        public void SendMessage(string methodName, object value = null) {
            foreach (Component c in Comps<Component>().ToArray()) {
                MethodInfo m = value == null ? null : Engine.FindMethod(c.GetType(), methodName, 1);
                if (m != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) Engine.Call(c, m, new[] { value });
                else if ((m = Engine.FindMethod(c.GetType(), methodName, 0)) != null) Engine.Call(c, m, null);
            }
        }
    }

    public static class Prefab {
        // Not in the scene, never found, no messages; the root stays activeSelf so clones come out active.
        public static void Mark(GameObject go) {
            Transform t = go.tr;
            t.par?.kids.Remove(t);
            t.par = null;
            go.asset = true;
            go.self = true;
            Engine.RefreshTree(go);
        }
    }
}
