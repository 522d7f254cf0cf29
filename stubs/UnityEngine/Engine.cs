// Stand-in for the Unity engine: the frame driver Engine (not Unity), Time, and the message dispatch of the object life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class Engine {
        public const float FrameTime = 0.02f;
        internal const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, FixedUpdate = 4, OnDisable = 5, OnDestroy = 6;
        static readonly string[] messageNames = { "Awake", "OnEnable", "Start", "Update", "FixedUpdate", "OnDisable", "OnDestroy" };
        static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // Every GameObject and attached Component, in creation order; destroyed ones are dropped lazily.
        internal static readonly List<Object> live = new List<Object>();
        static readonly Queue<Object> doomed = new Queue<Object>();
        internal static bool building;

        public static void Step() {
            Time.Tick();
            foreach (Component c in Components()) {
                if (c.onEnabled && !c.started && !c.dead && !Doomed(c)) {
                    c.started = true;
                    if (Send(c, Start) is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
                }
            }
            if (Time.timeScale > 0f) {
                Time.inFixed = true;
                foreach (Component c in Components()) if (c.onEnabled && c.started && !c.dead) Send(c, FixedUpdate);
                Time.inFixed = false;
            }
            foreach (Component c in Components()) if (c.onEnabled && c.started && !c.dead) Send(c, Update);
            Coroutine.Pass();
            Invoker.Pass();
            FlushDestroys();
            Input.EndFrame();
        }

        public static void Advance(float seconds) {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Reset() {
            building = false;
            for (int round = 0; round < 10; round++) {
                List<GameObject> roots = live.OfType<GameObject>().Where(g => !g.dead && g.tr.par is null).ToList();
                if (roots.Count == 0) break;
                foreach (GameObject g in roots) DestroyNow(g);
                FlushDestroys();
            }
            live.Clear();
            doomed.Clear();
            Coroutine.running.Clear();
            Invoker.Clear();
            Time.Clear();
            SceneManager.Clear();
            Input.EndFrame();
            Resources.ClearCache();
            PlayerPrefs.Reload();
        }

        static List<Component> Components() { return live.OfType<Component>().ToList(); }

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

        // Brings a component's Awake/OnEnable/OnDisable state in line with its object and enabled flag.
        internal static void Refresh(Component c) {
            if (c.dead || c.go is null) return;
            if (!c.go.activeInHierarchy) {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c.onEnabled) {
                    c.onEnabled = false;
                    Send(c, OnDisable);
                }
                return;
            }
            if (building) return;
            if (!c.awoken) {
                c.awoken = true;
                Send(c, Awake);
                if (c.dead) return;
            }
            bool on = c.go.activeInHierarchy && (!(c is Behaviour b) || b.on);
            if (on != c.onEnabled) {
                c.onEnabled = on;
                Send(c, on ? OnEnable : OnDisable);
            }
        }

        internal static void RefreshTree(GameObject g) {
            foreach (Component c in g.comps.ToArray()) Refresh(c);
            foreach (Transform t in g.tr.kids.ToArray()) RefreshTree(t.go);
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
            if (o is null || o.dead) return;
            o.doomed = true;
            if (o is GameObject g) {
                var all = new List<GameObject>();
                Collect(g, all);
                foreach (GameObject x in all) foreach (Component c in x.comps.ToArray()) Disable(c);
                foreach (GameObject x in all) foreach (Component c in x.comps.ToArray()) Finish(c);
                foreach (GameObject x in all) x.dead = true;
                g.tr.par?.kids.Remove(g.tr);
            } else if (o is Transform) {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            } else if (o is Component c) {
                Disable(c);
                Finish(c);
                c.go.comps.Remove(c);
            } else {
                if (o is ScriptableObject) {
                    Send(o, OnDisable);
                    Send(o, OnDestroy);
                }
                o.dead = true;
            }
        }

        static void Collect(GameObject g, List<GameObject> all) {
            all.Add(g);
            foreach (Transform t in g.tr.kids.ToArray()) Collect(t.go, all);
        }

        static void Disable(Component c) {
            if (c.dead) return;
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

        internal static object Send(Object o, int message) {
            Type t = o.GetType();
            if (!messages.TryGetValue(t, out MethodInfo[] ms)) {
                ms = messageNames.Select(n => FindMethod(t, n, 0)).ToArray();
                messages[t] = ms;
            }
            return ms[message] == null ? null : Call(o, ms[message], null);
        }

        // A method by name, public or not, declared on the type or any base class (most derived first).
        internal static MethodInfo FindMethod(Type type, string name, int argc) {
            if (methods.TryGetValue((type, name, argc), out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc);
            return methods[(type, name, argc)] = found;
        }

        // As in Unity, an exception in a message is logged and the frame goes on.
        internal static object Call(object target, MethodInfo m, object[] args) {
            try {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            } catch (System.Exception e) {
                Debug.LogError(e);
                return null;
            }
        }
    }

    public static class Time {
        internal static double scaled, unscaled;
        internal static bool inFixed;
        static float delta;

        public static float time { get { return (float)scaled; } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : delta; } }
        public static float fixedDeltaTime { get; set; } = Engine.FrameTime;
        public static float timeScale { get; set; } = 1f;
        public static float unscaledTime { get { return (float)unscaled; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return (float)unscaled; } }
        public static int frameCount { get; private set; }

        internal static void Tick() {
            frameCount++;
            unscaledDeltaTime = Engine.FrameTime;
            unscaled += 0.02;
            scaled += 0.02 * timeScale;
            delta = (float)(0.02 * timeScale);
        }

        internal static void Clear() {
            scaled = unscaled = 0;
            delta = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = Engine.FrameTime;
        }
    }
}
