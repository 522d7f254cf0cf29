// Stand-in for the Unity engine: coroutines, their yield instructions, and Invoke/InvokeRepeating timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    // Scaled time: never elapses while Time.timeScale is 0.
    public sealed class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class Coroutine {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        static bool inPass;

        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        bool done, realtime;
        int frame;
        double until;
        Coroutine inner, waiter;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            this.routine = routine;
            owner.routines.Add(this);
            running.Add(this);
            Resume();
        }

        void Resume() {
            bool more;
            try {
                more = routine.MoveNext();
            } catch (Exception e) {
                Debug.LogError(e);
                more = false;
            }
            if (done) return;
            if (!more) {
                Stop();
                return;
            }
            // Whatever was yielded, the routine goes on in a later frame at the earliest.
            frame = Time.frame;
            object y = routine.Current;
            inner = y as Coroutine;
            if (inner != null) inner.waiter = this;
            realtime = y is WaitForSecondsRealtime;
            // Any other yielded value, such as WaitForEndOfFrame or an AsyncOperation, only waits
            // one frame in this stub, unlike Unity, which resumes WaitForEndOfFrame at the end of
            // the same frame and waits for an AsyncOperation to finish.
            until = y is WaitForSeconds w ? Time.scaled + w.seconds : y is WaitForSecondsRealtime r ? Time.unscaled + r.seconds : -1;
        }

        bool Ready() {
            if (done || Time.frame <= frame) return false;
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
            foreach (Coroutine c in running.ToArray()) {
                if (c.owner.dead || !c.owner.go.activeInHierarchy) c.Stop();
                else if (c.Ready()) c.Resume();
            }
            inPass = false;
        }
    }

    // Invoke/InvokeRepeating by method name (private ones too), in scaled time; they run while the
    // object is inactive and end with the behaviour.
    static class Invoker {
        internal sealed class Call {
            public MonoBehaviour owner;
            public string name;
            public MethodInfo method;
            public double next;
            public float rate;
            public bool dead;
        }

        internal static readonly List<Call> calls = new List<Call>();

        internal static void Add(MonoBehaviour owner, string name, float time, float rate) {
            calls.Add(new Call { owner = owner, name = name, method = Engine.FindMethod(owner.GetType(), name, 0), next = Time.scaled + time, rate = rate });
        }

        internal static void Cancel(MonoBehaviour owner, string name) {
            foreach (Call c in calls) if (c.owner == owner && c.name == name) c.dead = true;
        }

        internal static void Pass() {
            foreach (Call c in calls.ToArray()) {
                if (c.owner.dead) c.dead = true;
                else if (!c.dead && Time.scaled >= c.next - 1e-6) {
                    if (c.rate < 0f) c.dead = true;
                    else c.next += Math.Max(c.rate, Engine.FrameTime);
                    Engine.Call(c.owner, c.method, null);
                }
            }
            calls.RemoveAll(c => c.dead);
        }
    }
}
