// Stand-in for the Unity engine: the frame driver Engine (not Unity), Time, and the message dispatch of the object life cycle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class Engine {
        internal const float FrameTime = 0.02f;
        internal const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, FixedUpdate = 4, OnDisable = 5, OnDestroy = 6;
        static readonly string[] messageNames = { "Awake", "OnEnable", "Start", "Update", "FixedUpdate", "OnDisable", "OnDestroy" };
        static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // Every GameObject and attached Component, in creation order; destroyed ones are dropped lazily.
        internal static readonly List<Object> live = new List<Object>();
        static readonly Queue<Object> doomed = new Queue<Object>();
        internal static bool building;

        /// <summary>
        /// Runs FixedUpdate exactly once per Step, on a fixed 0.02-second frame, unlike Unity,
        /// which runs it zero or more times a frame depending on elapsed time.
        /// </summary>
        public static void Step() {
            Time.Tick();
            // Start is skipped for an object destroyed before it.
            foreach (Component c in Components()) {
                if (c.onEnabled && !c.started && !c.dead && !Doomed(c)) {
                    c.started = true;
                    Send(c, Start);
                }
            }
            if (Time.timeScale > 0f) Each(FixedUpdate);
            Each(Update);
            Coroutine.Pass();
            Invoker.Pass();
            FlushDestroys();
            Input.EndFrame();
        }

        public static void Advance(float seconds) {
            for (int i = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i > 0; i--) Step();
        }

        public static void Reset() {
            foreach (GameObject g in SceneManager.Roots()) DestroyNow(g);
            live.Clear();
            doomed.Clear();
            Coroutine.running.Clear();
            Invoker.calls.Clear();
            Time.Clear();
            Input.EndFrame();
            Resources.ClearCache();
            PlayerPrefs.Reload();
        }

        static List<Component> Components() { return live.OfType<Component>().ToList(); }

        static void Each(int message) {
            foreach (Component c in Components()) if (c.onEnabled && c.started && !c.dead) Send(c, message);
        }

        static bool Doomed(Component c) {
            if (c.doomed) return true;
            for (Transform t = c.go.tr; t is not null; t = t.par) if (t.go.doomed) return true;
            return false;
        }

        // Runs a scene builder with awakening deferred, then wakes what it made, in creation order.
        internal static void Build(Action build) {
            building = true;
            try {
                build();
            } finally {
                building = false;
            }
            foreach (Component c in Components()) Refresh(c);
        }

        // Brings a component's Awake/OnEnable/OnDisable state in line with its object.
        internal static void Refresh(Component c) {
            if (c.dead) return;
            if (!c.go.activeInHierarchy) {
                Disable(c);
                return;
            }
            if (building) return;
            if (!c.awoken) {
                c.awoken = true;
                Send(c, Awake);
            }
            if (!c.onEnabled) {
                c.onEnabled = true;
                Send(c, OnEnable);
            }
        }

        // The object and its subtree, parents first.
        internal static List<GameObject> Tree(GameObject g) {
            var all = new List<GameObject> { g };
            for (int i = 0; i < all.Count; i++) all.InsertRange(i + 1, all[i].tr.kids.Select(k => k.go));
            return all;
        }

        internal static void RefreshTree(GameObject g) {
            foreach (GameObject x in Tree(g)) foreach (Component c in x.comps.ToArray()) Refresh(c);
        }

        internal static void Destroy(Object o) {
            if (o is null || o.dead || o.doomed) return;
            o.doomed = true;
            doomed.Enqueue(o);
        }

        static void FlushDestroys() {
            if (doomed.Count == 0) return;
            while (doomed.Count > 0) DestroyNow(doomed.Dequeue());
            live.RemoveAll(o => o.dead);
        }

        // OnDisable on the whole subtree first, then OnDestroy on components whose Awake ran.
        internal static void DestroyNow(Object o) {
            if (o.dead) return;
            o.doomed = true;
            if (o is GameObject g) {
                List<GameObject> all = Tree(g);
                foreach (GameObject x in all) foreach (Component c in x.comps.ToArray()) Disable(c);
                foreach (GameObject x in all) foreach (Component c in x.comps.ToArray()) Finish(c);
                foreach (GameObject x in all) x.dead = true;
                g.tr.par?.kids.Remove(g.tr);
            } else if (o is Component c) {
                Disable(c);
                Finish(c);
                c.go.comps.Remove(c);
            } else {
                o.dead = true;
            }
        }

        static void Disable(Component c) {
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            if (c.onEnabled) {
                c.onEnabled = false;
                Send(c, OnDisable);
            }
        }

        static void Finish(Component c) {
            if (c.dead) return;
            if (c.awoken) Send(c, OnDestroy);
            c.dead = true;
        }

        internal static void Send(Object o, int message) {
            Type t = o.GetType();
            if (!messages.TryGetValue(t, out MethodInfo[] ms)) messages[t] = ms = messageNames.Select(n => FindMethod(t, n, 0)).ToArray();
            // An IEnumerator Start or other iterator message only creates its enumerator here,
            // because the return value is discarded, so its body never runs; Unity runs such a
            // Start as a coroutine.
            if (ms[message] != null) Call(o, ms[message], null);
        }

        // A method by name, public or not, declared on the type or any base class (most derived first).
        internal static MethodInfo FindMethod(Type type, string name, int argc) {
            if (methods.TryGetValue((type, name, argc), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc);
            return methods[(type, name, argc)] = found;
        }

        // As in Unity, an exception in a message is logged and the frame goes on.
        internal static void Call(object target, MethodInfo m, object[] args) {
            try {
                m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            } catch (Exception e) {
                Debug.LogError(e);
            }
        }
    }

    public static class Time {
        internal static double scaled, unscaled;
        internal static int frame;

        public static float time { get { return (float)scaled; } }
        /// <summary>
        /// Always 0.02 × timeScale here, and unscaledDeltaTime is always 0.02; in Unity both are
        /// the measured frame time, so they vary from frame to frame.
        /// </summary>
        public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
        public static float fixedDeltaTime { get { return Engine.FrameTime; } }
        public static float timeScale { get; set; } = 1f;
        public static float unscaledTime { get { return (float)unscaled; } }
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }

        internal static void Tick() {
            frame++;
            unscaled += 0.02;
            scaled += 0.02 * timeScale;
        }

        internal static void Clear() {
            scaled = unscaled = frame = 0;
            timeScale = 1f;
        }
    }
}
