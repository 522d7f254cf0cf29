using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the game as the program joins it: the example's scenes, a fresh data folder, and
// the host console standing for the player.
public abstract class GameTest : IDisposable {
    static bool registered;
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter log = new StringWriter();

    protected GameTest() {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Engine.Reset();
        typeof(Profiles).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Debug.Out = log;
        if (!registered) {
            Scenes.Register();
            registered = true;
        }
    }

    protected string Log { get { return log.ToString(); } }

    protected static Profile Profile { get { return GameController.Instance.currentProfile; } }

    protected static void Run(params string[] lines) {
        foreach (string line in lines) {
            HostConsole.Execute(line);
        }
    }

    protected static T Find<T>(string path) where T : Component {
        return HostConsole.FindPath(path).GetComponent<T>();
    }

    // Starts the program and presses Play: the Menu, then the Game scene with the profile.
    protected static void Play() {
        SceneManager.LoadScene("Menu");
        Run("click /Menu/Play");
    }

    public void Dispose() {
        Engine.Reset();
        Debug.Out = Console.Out;
        if (Directory.Exists(dataPath)) {
            Directory.Delete(dataPath, true);
        }
    }
}
