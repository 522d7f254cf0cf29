using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine stand-in behaviours that src relies on (gaps/engine.md section 6).
[Collection("Engine")]
public class EngineTests {
    public EngineTests() {
        Engine.Reset();
        Probe.log.Clear();
    }

    public class Probe : MonoBehaviour {
        public static readonly List<string> log = new List<string>();
        public int value;
        public Probe other;
        public GameObject target;
        public List<GameObject> targets = new List<GameObject>();
        public int loops;
        int privateCount = 1;

        void Awake() { log.Add("Awake"); }
        protected void Start() { log.Add("Start " + value); }
        void Update() { log.Add("Update"); }
        void OnDisable() { log.Add("OnDisable"); }
        void OnDestroy() { log.Add("OnDestroy"); }
        void Ping() { log.Add("Ping " + Time.frameCount); }
        public void Bump() { privateCount++; }
        public int PrivateCount { get { return privateCount; } }

        public IEnumerator Done() { yield break; }

        public IEnumerator Loop() {
            while (loops < 3) {
                yield return StartCoroutine(Done());
                loops++;
            }
        }
    }

    static Probe Make(string name) { return new GameObject(name).AddComponent<Probe>(); }

    [Fact]
    public void DestroyIsDeferredToTheEndOfTheFrameThenTheObjectEqualsNull() {
        Probe parent = Make("Parent");
        Probe child = Make("Child");
        child.transform.SetParent(parent.transform);
        Object.Destroy(child.gameObject);
        Object.Destroy(child.gameObject);
        Object.Destroy(null);
        Assert.True(child != null);
        Assert.Equal(1, parent.transform.childCount);
        Engine.Step();
        Assert.True(child == null);
        Assert.True(child.gameObject == null);
        Assert.Equal(0, parent.transform.childCount);
        Assert.Single(Probe.log, "OnDestroy");
    }

    [Fact]
    public void StartRunsBeforeTheFirstUpdateAndSeesFieldsSetAfterCreation() {
        Probe p = Make("P");
        p.value = 7;
        Assert.Equal(new[] { "Awake" }, Probe.log);
        Engine.Step();
        Assert.Equal(new[] { "Awake", "Start 7", "Update" }, Probe.log);
    }

    [Fact]
    public void StartIsSkippedForAnObjectDestroyedBeforeIt() {
        Probe p = Make("P");
        Object.Destroy(p.gameObject);
        Engine.Step();
        Assert.Equal(new[] { "Awake", "OnDisable", "OnDestroy" }, Probe.log);
    }

    [Fact]
    public void YieldingAFinishedCoroutineStillWaitsForTheNextFrame() {
        Probe p = Make("P");
        p.StartCoroutine(p.Loop());
        Assert.Equal(0, p.loops);
        Engine.Step();
        Assert.Equal(1, p.loops);
        Engine.Step();
        Assert.Equal(2, p.loops);
    }

    [Fact]
    public void InstantiateClonesTheHierarchyAndRemapsInnerReferences() {
        var outside = new GameObject("Outside");
        var prefab = new GameObject("Item");
        prefab.SetActive(false);
        Probe root = prefab.AddComponent<Probe>();
        var child = new GameObject("Label");
        child.transform.SetParent(prefab.transform);
        root.other = child.AddComponent<Probe>();
        root.target = child;
        root.targets.Add(child);
        root.targets.Add(outside);
        root.Bump();
        Prefab.Mark(prefab);

        Probe clone = Object.Instantiate(root);
        GameObject cloneChild = clone.transform.GetChild(0).gameObject;
        Assert.Equal("Item(Clone)", clone.name);
        Assert.True(clone.other == cloneChild.GetComponent<Probe>());
        Assert.True(clone.target == cloneChild);
        Assert.True(clone.targets[0] == cloneChild);
        Assert.True(clone.targets[1] == outside);
        Assert.Equal(1, clone.PrivateCount);
        Assert.Equal(2, Probe.log.FindAll(s => s == "Awake").Count);
        Assert.True(Object.FindObjectOfType<Probe>() == clone);
    }

    [Fact]
    public void InvokeCallsAPrivateMethodByNameOnTheNextPassAndCancelStopsIt() {
        Probe p = Make("P");
        p.Invoke("Ping", 0);
        Assert.DoesNotContain("Ping 0", Probe.log);
        Engine.Step();
        Assert.Contains("Ping 1", Probe.log);
        p.InvokeRepeating("Ping", 0.1f, 0.1f);
        Engine.Advance(0.1f);
        Assert.Contains("Ping 6", Probe.log);
        p.CancelInvoke("Ping");
        Engine.Advance(0.5f);
        Assert.Equal(2, Probe.log.FindAll(s => s.StartsWith("Ping")).Count);
    }
}
