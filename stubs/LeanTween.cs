// Stand-in for the LeanTween tweening library: value tweens run over frames by a hidden "~LeanTween" object and end exactly on `to`.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween {
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static Runner runner;

    /// <summary>
    /// The go argument is ignored in this stub, whereas in LeanTween it is the object the tween
    /// belongs to.
    /// </summary>
    public static LTDescr value(GameObject go, float from, float to, float time) {
        if (runner == null) {
            tweens.Clear();
            GameObject host = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(host);
            runner = host.AddComponent<Runner>();
        }
        LTDescr d = new LTDescr(from, to, time);
        tweens.Add(d);
        return d;
    }

    sealed class Runner : MonoBehaviour {
        void Update() {
            foreach (LTDescr d in tweens.ToArray()) {
                if (d.Step()) {
                    tweens.Remove(d);
                }
            }
        }
    }
}

public class LTDescr {
    readonly float from, to, time, startTime = Time.time, startUnscaled = Time.unscaledTime;
    bool useEstimatedTime;
    Action<float> onUpdate;

    internal LTDescr(float from, float to, float time) {
        this.from = from;
        this.to = to;
        this.time = time;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate) {
        this.onUpdate = onUpdate;
        return this;
    }

    public LTDescr setUseEstimatedTime(bool useEstimatedTime) {
        this.useEstimatedTime = useEstimatedTime;
        return this;
    }

    // True when the tween has reached `to`.
    internal bool Step() {
        float t = useEstimatedTime ? Time.unscaledTime - startUnscaled : Time.time - startTime;
        bool done = t >= time;
        onUpdate?.Invoke(done ? to : from + (to - from) * t / time);
        return done;
    }
}
