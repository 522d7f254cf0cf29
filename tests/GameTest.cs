using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the game as the program joins it: the example's scenes, a fresh data folder, and
// the host console standing for the player.
public abstract class GameTest : IDisposable {
    protected const string Yes = "click /Canvas/ModalWindow/buttonsContainer/Button(Clone)", No = "click /Canvas/ModalWindow/buttonsContainer/GrayButton(Clone)",
        PricedYes = "click /Canvas/ModalWindow/buttonsContainer/PriceButton(Clone)", Price = "/Canvas/ModalWindow/buttonsContainer/PriceButton(Clone)/price";
    static bool registered;
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter log = new StringWriter();

    protected GameTest() {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Quit();
        Debug.Out = log;
        if (!registered) {
            Scenes.Register();
            registered = true;
        }
    }

    protected string Log { get { return log.ToString(); } }

    protected static Profile Profile { get { return GameController.Instance.currentProfile; } }

    protected static Profile Saved { get { return Profiles.GetInstance().LoadProfile(Profile.profileID); } }

    protected static void Run(params string[] lines) {
        foreach (string line in lines) {
            HostConsole.Execute(line);
        }
    }

    protected static T Find<T>(string path) where T : Component {
        return HostConsole.FindPath(path).GetComponent<T>();
    }

    protected static string Text(string path) { return Find<Text>(path).text; }

    protected static string ModalText { get { return Text("/Canvas/ModalWindow/description"); } }

    protected static bool Active(string path) {
        GameObject go = HostConsole.FindPath(path);
        return go != null && go.activeInHierarchy;
    }

    // As the HUD's buttons would.
    protected static void Open(string panel) { Run("call /Canvas PanelsManager.Open /Canvas/" + panel); }

    // Starts the program and presses Play: the Menu, then the Game scene with the profile.
    protected static void Play() {
        SceneManager.LoadScene("Menu");
        Run("click /Menu/Play");
    }

    // The program ends (Profiles is a plain static singleton); the next run uses the same data folder.
    protected static void Quit() {
        Engine.Reset();
        typeof(Profiles).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    protected static void Relaunch() { Quit(); Play(); }

    // Missions opens 3 s after the start; the first passenger mission is picked there.
    protected static void PickPasMission() {
        Run("wait 3.1", "click /Canvas/Missions/List/MissionPasItem(Clone)", "click /Canvas/Missions/Select", Yes);
    }

    // The dealer is out of scope: the test hands the player a wagon, coupled or kept in the garage.
    protected static PlayerWagon AddWagon(string model, bool couple = true) {
        PlayerWagon w = new PlayerWagon(Resources.Load<WagonObject>("SO/Vehicles/" + model));
        Profile.playerWagons.Add(w);
        if (couple) {
            Profile.playerSquad.playerRailVehicles.Add(w);
        }
        return w;
    }

    // A train with a freight wagon (respawned) and offers unlocked as after the first passenger
    // mission; Missions opens on the freight tab.
    protected static PlayerWagon StartFreight() {
        Play();
        PlayerWagon w = AddWagon("Hopper");
        Profile.playerSquad.squadChanged = true;
        Run("call /Canvas/SquadGarage UIWorkshop.Ride");
        PlayerPrefs.SetInt("FirstPasMission", 0);
        Run("wait 3");
        return w;
    }

    protected static MissionSlot PickFreight(int item) {
        Run("click /Canvas/Missions/List/MissionFreightItem(Clone)[" + item + "]", "click /Canvas/Missions/Select", Yes);
        return Profile.CurrentMissions.Last();
    }

    public void Dispose() {
        Engine.Reset();
        Debug.Out = Console.Out;
        if (Directory.Exists(dataPath)) {
            Directory.Delete(dataPath, true);
        }
    }
}
