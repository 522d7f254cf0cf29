using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class HostConsoleTests : IDisposable {
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "edge-" + Guid.NewGuid().ToString("N"));

    public HostConsoleTests() {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Engine.Reset();
    }

    public void Dispose() {
        Engine.Reset();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }

    static T Child<T>(GameObject parent, string name) where T : Component {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    [Fact]
    public void ToggleGroupTurnsTheOldToggleOffBeforeTheNewOneFires() {
        var root = new GameObject("List");
        var group = root.AddComponent<ToggleGroup>();
        var log = new List<string>();
        foreach (string name in new[] { "A", "B" }) {
            Toggle t = Child<Toggle>(root, name);
            t.group = group;
            t.onValueChanged.AddListener(on => log.Add(name + on));
        }
        HostConsole.Execute("click /List/A");
        HostConsole.Execute("click /List/B");
        Assert.Equal(new[] { "ATrue", "AFalse", "BTrue" }, log);
    }

    [Fact]
    public void SliderFiresOnlyWhenItsClampedValueChanges() {
        Slider s = new GameObject("S").AddComponent<Slider>();
        var got = new List<float>();
        s.onValueChanged.AddListener(got.Add);
        s.value = 0.5f;
        s.value = 0.5f;
        s.value = 3f;
        s.normalizedValue = 0.25f;
        Assert.Equal(new[] { 0.5f, 1f, 0.25f }, got);
    }

    [Fact]
    public void PlayerPrefsSurviveARestart() {
        PlayerPrefs.SetInt("FirstPasMission", 2);
        PlayerPrefs.SetString("SlotId", "abc");
        Engine.Reset();
        Assert.Equal(2, PlayerPrefs.GetInt("FirstPasMission"));
        Assert.Equal("abc", PlayerPrefs.GetString("SlotId"));
        Assert.Equal("", PlayerPrefs.GetString("missing"));
        Assert.Equal(0, PlayerPrefs.GetInt("missing"));
    }

    [Fact]
    public void ShowPrintsActiveObjectsAndSetChangesValues() {
        var canvas = new GameObject("Canvas");
        Child<Text>(canvas, "PriceText").text = "120";
        Child<Slider>(canvas, "Volume");
        Child<Text>(canvas, "Hidden").gameObject.SetActive(false);
        var output = new StringWriter();
        TextWriter old = UnityEngine.Debug.Out;
        UnityEngine.Debug.Out = output;
        try {
            HostConsole.Execute("set /Canvas/Volume Slider.value 0.5");
            HostConsole.Execute("show /Canvas");
            HostConsole.Execute("click /Nowhere");
        } finally {
            UnityEngine.Debug.Out = old;
        }
        Assert.Equal("Canvas\n  PriceText [Text \"120\"]\n  Volume [Slider 0.5]\nError: no object at /Nowhere\n",
            output.ToString().Replace("\r\n", "\n"));
    }
}
