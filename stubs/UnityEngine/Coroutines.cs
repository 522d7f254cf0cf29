// Stand-in for the Unity engine: coroutines, their yield instructions, and Invoke/InvokeRepeating timers.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class YieldInstruction { }

    // Scaled time: never elapses while Time.timeScale is 0.
    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public sealed class Coroutine : YieldInstruction {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        static bool inPass;

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        int frame;
        double until = -1;
        bool realtime;
        Coroutine inner, waiter;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Resume() {
            bool more;
            try {
                more = routine.MoveNext();
            } catch (System.Exception e) {
                Debug.LogError(e);
                more = false;
            }
            if (done) return;
            if (!more) {
                Stop();
                return;
            }
            // Whatever was yielded, the routine goes on in a later frame at the earliest.
            frame = Time.frameCount;
            inner = null;
            until = -1;
            object y = routine.Current;
            if (y is WaitForSeconds w) {
                until = Time.scaled + w.seconds;
                realtime = false;
            } else if (y is WaitForSecondsRealtime r) {
                until = Time.unscaled + r.waitTime;
                realtime = true;
            } else if (y is IEnumerator e) {
                inner = owner.StartCoroutine(e);
            } else {
                inner = y as Coroutine;
            }
            if (inner != null) inner.waiter = this;
        }

        bool Ready() {
            if (done || Time.frameCount <= frame) return false;
            if (inner != null) return inner.done;
            return until < 0 || (realtime ? Time.unscaled : Time.scaled) >= until - 1e-6;
        }

        // Also how a coroutine ends; a waiter resumes in the same pass, as in Unity.
        internal void Stop() {
            if (done) return;
            done = true;
            running.Remove(this);
            owner.routines.Remove(this);
            if (inPass && waiter != null && waiter.inner == this && waiter.Ready()) waiter.Resume();
        }

        internal static void Pass() {
            inPass = true;
            try {
                foreach (Coroutine c in running.ToArray()) {
                    if (c.done) continue;
                    if (c.owner.dead || !c.owner.go.activeInHierarchy) c.Stop();
                    else if (c.Ready()) c.Resume();
                }
            } finally {
                inPass = false;
            }
        }
    }

    // Invoke/InvokeRepeating by method name (private ones too), in scaled time; they run while the
    // object is inactive and end with the behaviour.
    static class Invoker {
        sealed class Call {
            public MonoBehaviour owner;
            public string name;
            public MethodInfo method;
            public double next;
            public float rate;
            public bool dead;
        }

        static readonly List<Call> calls = new List<Call>();

        internal static void Add(MonoBehaviour owner, string name, float time, float rate) {
            MethodInfo m = Engine.FindMethod(owner.GetType(), name, 0);
            if (m == null) {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            calls.Add(new Call { owner = owner, name = name, method = m, next = Time.scaled + time, rate = rate });
        }

        internal static void Cancel(MonoBehaviour owner, string name) {
            foreach (Call c in calls) if (c.owner == owner && (name == null || c.name == name)) c.dead = true;
            calls.RemoveAll(c => c.dead);
        }

        internal static bool Has(MonoBehaviour owner, string name) {
            return calls.Exists(c => !c.dead && c.owner == owner && c.name == name);
        }

        internal static void Clear() { calls.Clear(); }

        internal static void Pass() {
            foreach (Call c in calls.ToArray()) {
                if (c.dead) continue;
                if (c.owner.dead) c.dead = true;
                else if (Time.scaled >= c.next - 1e-6) {
                    if (c.rate < 0f) c.dead = true;
                    else c.next += System.Math.Max(c.rate, Engine.FrameTime);
                    Engine.Call(c.owner, c.method, null);
                }
            }
            calls.RemoveAll(c => c.dead);
        }
    }
}
