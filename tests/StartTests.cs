/*
 * Checks starting and restarting the game: the first-launch profile and its train, the timed
 * opening of panels and the autosaves, loading a profile back after a restart, the save files and
 * backups under dataPath, deletion, cloud saves, the restore-point list shown for a broken save,
 * PanelsManager navigation and the modal window. Play, Quit and Relaunch stand for starting,
 * stopping and restarting against the same files, and Saved reads what was last written, so tests
 * can compare memory with storage.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalnovio;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Object = UnityEngine.Object;

public class StartTests : GameTest {
    /// <summary>
    /// Counts its openings and keeps the last parameter dictionary, so a test can see exactly what
    /// PanelsManager passed.
    /// </summary>
    class ParamsPanel : Panel {
        public int opens;
        public Dictionary<string, object> got;
        public override void Open(Dictionary<string, object> p = null) { opens++; got = p; }
    }

    static Profiles Saves { get { return Profiles.GetInstance(); } }
    /// <summary>
    /// Id of the current profile, kept in PlayerPrefs under "SlotId".
    /// </summary>
    static string Slot { get { return PlayerPrefs.GetString("SlotId"); } }
    string Dir(string id) { return Path.Combine(dataPath, id); }
    /// <summary>
    /// True when an InitProfile component is in the loaded scene; the menu and the restore screen
    /// have none.
    /// </summary>
    static bool InGame { get { return Object.FindObjectOfType<InitProfile>() != null; } }
    /// <summary>
    /// A position between 0 and 1 is appended; in a ScrollRect, lower vertical positions are nearer
    /// the bottom of the list.
    /// </summary>
    const string Scroll = "set /Canvas/RestoreProfile/scrollRect ScrollRect.verticalNormalizedPosition ";

    [Fact]
    public void FirstLaunchSavesAStartProfileSpawnsItsTrainOpensMissionsAndAutosaves() {
        TrainSquad spawned = null;
        TrainEvents.TrainSpawnAction onSpawn = t => spawned = t;
        TrainEvents.OnPlayerTrainSpawn += onSpawn;
        Play();
        // The handler comes off right after Play, so only the spawn made during startup is
        // recorded.
        TrainEvents.OnPlayerTrainSpawn -= onSpawn;
        Profile p = Profile;
        Assert.Equal(5000, p.profileData.coins);
        Assert.Equal(50, p.profileData.gems);
        PlayerDieselLoco loco = Assert.IsType<PlayerDieselLoco>(Assert.Single(p.playerLocos));
        Assert.Equal(0, loco.GetRefuelQuantity());
        PlayerWagon wagon = Assert.IsType<PlayerWagon>(Assert.Single(p.playerWagons));
        Assert.Equal(new PlayerRailVehicle[] { loco, wagon }, p.playerSquad.playerRailVehicles);
        Assert.Equal(p.profileID, Slot);
        Assert.Equal(1, PlayerPrefs.GetInt("FirstPasMission"));
        Assert.Same(GameController.Instance.CurrentTrainSquad, spawned);
        Assert.Same(p.playerSquad, Find<TrainSquad>("/Train").playerSquad);
        // Missions opens between 2.9 s and 3.1 s after start.
        Run("wait 2.9");
        Assert.False(Active("/Canvas/Missions"));
        Run("wait 0.2");
        Assert.True(Active("/Canvas/Missions"));
        // At 29.9 s only the first-launch save exists; by 30.1 s an autosave has written save 2,
        // and 30 s later save 3.
        Run("wait 26.8");
        Assert.Equal(1, p.lastSaveID);
        Run("wait 0.2");
        Assert.Equal(2, Saved.lastSaveID);
        Run("wait 30");
        Assert.Equal(3, Saved.lastSaveID);
    }

    [Fact]
    public void ThirdSaveOnOpensNoPanelOrTheGarageForASquadWithoutLoco() {
        // Three launches give lastSaveID 3, and from then on no panel opens by itself after start.
        Play(); Relaunch(); Relaunch();
        Assert.Equal(3, Profile.lastSaveID);
        Run("wait 3.1");
        Assert.False(Active("/Canvas/Missions"));
        Assert.False(Active("/Canvas/SquadGarage"));
        Relaunch();
        // A squad with no loco makes the garage open instead, even on a later launch.
        Profile.playerSquad.playerRailVehicles.RemoveAll(v => v.IsLoco());
        Run("wait 3.1");
        Assert.False(Active("/Canvas/Missions"));
        Assert.True(Active("/Canvas/SquadGarage"));
    }

    // The freight mission's return is tested in FreightTests (after a restart).
    [Fact]
    public void NextLaunchBringsBackTheProfileWithItsVehiclesAssetsAndPassengerMissionShared() {
        Play();
        PickPasMission();
        int coins = Profile.profileData.coins;
        Relaunch();
        Profile p = Profile;
        Assert.Equal(coins, p.profileData.coins);
        // After a restart, the squad holds the same objects as the owned-vehicle lists, and assets
        // resolve to the instances loaded from Resources.
        Assert.Same(Assert.IsType<PlayerDieselLoco>(p.playerLocos[0]), p.playerSquad.playerRailVehicles[0]);
        PlayerWagon coach = Assert.IsType<PlayerWagon>(p.playerSquad.playerRailVehicles[1]);
        Assert.Same(p.playerWagons[0], coach);
        Assert.Same(Resources.Load<WagonObject>("SO/Vehicles/Coach"), coach.railVehicleSO);
        PasMission m = p.currentPasMission;
        // The coach and the profile share one passenger mission object, and its first station has
        // a platform spawned.
        Assert.Same(m, coach.pasMission);
        Assert.Same(Resources.Load<PasRouteObject>("SO/PasRoutes/Route1"), m.route);
        Assert.True(Active("/Stations/" + m.route.stations[0].stationName + "/Platform(Clone)"));
    }

    [Fact]
    public void BrokenSaveWithBackupsAsksForRestoreUnlessForcedNew() {
        Play();
        string id = Slot;
        // Both text that fails to parse and an empty JSON object send the player to the restore
        // screen instead of into the game.
        foreach (string broken in new[] { "{broken", "{}" }) {
            Quit();
            File.WriteAllText(Path.Combine(Dir(id), "profile"), broken);
            Play();
            Assert.True(Active("/Canvas/RestoreProfile"));
            Assert.False(InGame);
        }
        // forceNewSave starts a new profile in the same slot id, beginning again at save 1 with
        // one loco.
        Run("set /Menu LoadProfile.forceNewSave true", "click /Menu/Play");
        Assert.True(InGame);
        Assert.Equal(id, Profile.profileID);
        Assert.Equal(1, Profile.lastSaveID);
        Assert.Single(Profile.playerLocos);
    }

    [Fact]
    public void SavesCountBackUpAndListProfilesForInit() {
        Play();
        Profile first = Profile, second = new Profile();
        Assert.True(Saves.SaveProfile(second, Profiles.SaveType.USERSAVE));
        Assert.True(Saves.SaveProfile(second, Profiles.SaveType.USERSAVE));
        // Each save raises lastSaveID by one, so two saves give 2.
        Assert.Equal(2, second.lastSaveID);
        // Backups are compared by file name, and the largest name holds the same content as the
        // current profile file.
        string newest = Directory.GetFiles(Path.Combine(Dir(second.profileID), "previous")).Max();
        Assert.Equal(File.ReadAllText(Path.Combine(Dir(second.profileID), "profile")), File.ReadAllText(newest));
        // Profile ids are kept space-separated in the order the profiles were created.
        Assert.Equal(first.profileID + " " + second.profileID, PlayerPrefs.GetString("profilesIDs"));
        Assert.Same(second, Saves.GetProfileByID(second.profileID));
        Quit();
        // Quit drops the loaded profiles; Init reads them back in the stored order, with their
        // save counts.
        Assert.Null(Saves.GetProfileByID(second.profileID));
        Saves.Init();
        Assert.Equal(new[] { first.profileID, second.profileID }, Saves.GetProfilesList().Select(p => p.profileID));
        Assert.Equal(2, Saves.GetProfileByID(second.profileID).lastSaveID);
        PlayerPrefs.SetString("profilesIDs", second.profileID);
        // Reinit follows an edited id list, so only the profile still listed is loaded.
        Saves.Reinit();
        Assert.Equal(second.profileID, Assert.Single(Saves.GetProfilesList()).profileID);
    }

    [Fact]
    public void DeleteRemovesTheProfileOrTheSlotAndNothingWithoutSlot() {
        Play();
        string id = Slot;
        Profile other = new Profile();
        Saves.SaveProfile(other, Profiles.SaveType.USERSAVE);
        // Deleting a given profile removes only its own folder.
        Saves.DeleteProfile(other);
        Assert.False(Directory.Exists(Dir(other.profileID)));
        Assert.True(Directory.Exists(Dir(id)));

        PlayerPrefs.DeleteKey("SlotId");
        // Without a SlotId key, the static delete removes nothing, neither the folder nor the id
        // in the list.
        Profiles.DeleteProfile();
        Assert.True(Directory.Exists(Dir(id)));
        Assert.Equal(id + " " + other.profileID, PlayerPrefs.GetString("profilesIDs"));

        PlayerPrefs.SetString("SlotId", id);
        // With the key set, it removes the slot's folder, the key and the id in the list.
        Profiles.DeleteProfile();
        Assert.False(Directory.Exists(Dir(id)));
        Assert.False(PlayerPrefs.HasKey("SlotId"));
        Assert.Equal(other.profileID, PlayerPrefs.GetString("profilesIDs"));
    }

    [Fact]
    public void CloudSaveComesBackAsANewLocalProfile() {
        Play();
        // Before any cloud save, loading from the cloud gives null.
        Assert.Null(Saves.LoadProfileCloud());
        Saves.SaveProfileToCloud(Profile);
        Profile back = Saves.LoadProfileCloud();
        // A cloud load becomes a second local profile with its own id, typed CLOUD, with the same
        // coins and listed among the profiles; the cloud flag stays off.
        Assert.NotEqual(Profile.profileID, back.profileID);
        Assert.Equal(Profiles.SaveType.CLOUD, back.type);
        Assert.Equal(Profile.profileData.coins, Saves.LoadProfile(back.profileID).profileData.coins);
        Assert.Equal(2, Saves.GetProfilesList().Count);
        Assert.NotNull(Saves.GetProfileByID(back.profileID));
        Assert.False(MGPlayerPrefs.useCloud);
    }

    [Fact]
    public void UnreadableFileIsSavedAnewUntilTheThirdFailure() {
        Play();
        string file = Path.Combine(Dir(Slot), "profile");
        // The first two saves over an unreadable file write a new copy and succeed.
        for (int i = 0; i < 2; i++) {
            File.WriteAllText(file, "{broken");
            Assert.True(Saves.SaveProfile(Profile, Profiles.SaveType.AUTOSAVE));
            Assert.Equal(Profile.lastSaveID, Saved.lastSaveID);
        }
        File.WriteAllText(file, "{broken");
        // The third failure in a row returns false and leaves the broken text in place; the save
        // after it succeeds again.
        Assert.False(Saves.SaveProfile(Profile, Profiles.SaveType.AUTOSAVE));
        Assert.Equal("{broken", File.ReadAllText(file));
        Assert.True(Saves.SaveProfile(Profile, Profiles.SaveType.AUTOSAVE));
        Assert.Equal(Profile.lastSaveID, Saved.lastSaveID);
    }

    /// <summary>
    /// Filled in by BreakWithBackups and read by the restore-list test for the first item's date.
    /// </summary>
    string saveDate;

    // The first launch's backup and older ones, newest first; the game goes on, then the profile breaks.
    List<string> BreakWithBackups(int older, params string[] play) {
        Play();
        saveDate = Profile.saveDate;
        string previous = Path.Combine(Dir(Slot), "previous"), file = Path.Combine(Dir(Slot), "profile");
        // Only file names are kept; the first launch's backups come first in the list.
        List<string> names = Directory.GetFiles(previous).Select(Path.GetFileName).ToList();
        // Names go down by 3600 from the largest: for older = 3, the names added are 1700007200,
        // 1700003600 and 1700000000, each a copy of the profile as it was at first launch.
        for (int i = older - 1; i >= 0; i--) {
            names.Add((1700000000 + 3600 * i).ToString());
            File.Copy(file, Path.Combine(previous, names.Last()));
        }
        Run(play);
        Quit();
        // An empty profile file makes the next Play open the restore screen.
        File.WriteAllText(file, "");
        Play();
        return names;
    }

    static List<RestorePointItem> Items() {
        Transform list = Find<UIRestoreProfile>("/Canvas/RestoreProfile").restorePointsContainer;
        // Reads the restore items in their order under the container.
        return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).GetComponent<RestorePointItem>()).ToList();
    }

    [Fact]
    public void RestorePointsListNewestFirstFifteenPerScroll() {
        List<string> names = BreakWithBackups(35);
        // The list starts with at most 15 items, the newest first, and the first one's date label
        // begins with the profile's save date.
        Assert.Equal(names.Take(15), Items().Select(i => i.fileName));
        Assert.StartsWith(saveDate, Items()[0].dateLabel.text);
        // Scrolling halfway loads nothing more; near the bottom (0.05) the next 15 are added, and
        // 0.02 s later the rest follow.
        Run(Scroll + "0.5");
        Assert.Equal(15, Items().Count);
        Run(Scroll + "0.05");
        Assert.Equal(names.Take(30), Items().Select(i => i.fileName));
        Run("wait 0.02");
        Assert.Equal(names, Items().Select(i => i.fileName));
    }

    [Fact]
    public void ClickedRestorePointBecomesTheSlotAndPlays() {
        // Picks a passenger mission and waits 30 s for an autosave, so the newest backup holds a
        // mission while 1700000000, copied before that, has none.
        BreakWithBackups(1, "wait 4", "click /Canvas/Tutorial/Popup/Close", "click /Canvas/Missions/List/MissionPasItem(Clone)", "click /Canvas/Missions/Select", Yes, "wait 30");
        string id = Slot;
        Assert.NotNull(Saves.LoadProfile(id, Items().Max(i => i.fileName), true).currentPasMission);
        // Restoring the older point makes it the slot's profile with no mission, saves it, gives
        // the spawned train its squad, and it comes back unchanged after a restart.
        Run("click /Canvas/RestoreProfile/restorePointsContainer/RestorePoint(Clone)[" + Items().FindIndex(i => i.fileName == "1700000000") + "]");
        Assert.True(InGame);
        Assert.Equal(id, Profile.profileID);
        Assert.Equal(id, Slot);
        Assert.Null(Profile.currentPasMission);
        Assert.Equal(Profile.lastSaveID, Saved.lastSaveID);
        Assert.Same(Profile.playerSquad, Find<TrainSquad>("/Train").playerSquad);
        Relaunch();
        Assert.True(InGame);
        Assert.Null(Profile.currentPasMission);
    }

    [Fact]
    public void PanelsOpenWithParamsGoBackCloseAndChangeScene() {
        int loaded = 0;
        GameEvents.GameAction onLoaded = () => loaded++;
        GameEvents.OnGameSceneLoaded += onLoaded;
        Play();
        Run("wait 3.1");
        PanelsManager pm = PanelsManager.Instance;
        ParamsPanel rec = new GameObject("Rec").AddComponent<ParamsPanel>();
        rec.id = "Rec";
        pm.panels.Add(rec);
        var ps = new Dictionary<string, object> { { "misja", null } };
        // The exact dictionary passed in reaches the panel, and opening it hides Missions.
        pm.Open(pm.GetPanelById("Rec"), ps);
        Assert.Same(ps, rec.got);
        Assert.False(Active("/Canvas/Missions"));
        // Opening without parameters passes null.
        pm.Open(rec);
        Assert.Equal(2, rec.opens);
        Assert.Null(rec.got);
        // An unknown id logs an error and opens nothing else.
        pm.Open(pm.GetPanelById("LocoWagonDealer"));
        Assert.Contains("no panel with id LocoWagonDealer", Log);
        Assert.Equal(2, rec.opens);
        // Back returns to Missions; Close then hides it.
        pm.Back();
        Assert.True(Active("/Canvas/Missions"));
        pm.Close();
        Assert.False(Active("/Canvas/Missions"));
        pm.OpenScene("Menu");
        Assert.True(Active("/Menu/Play"));
        Run("click /Menu/Play");
        GameEvents.OnGameSceneLoaded -= onLoaded;
        // Scene loads are counted twice: once at Play and once when Play is clicked again from the
        // menu.
        Assert.Equal(2, loaded);
    }

    [Fact]
    public void ModalButtonHidesThenRunsItsEvent() {
        Play();
        ModalWindow mw = ModalWindow.Instance;
        var seen = new List<bool>();
        UnityEvent next = new UnityEvent();
        // Records whether the window was still active when the event ran, then shows it again with
        // new text.
        next.AddListener(() => {
            seen.Add(mw.gameObject.activeSelf);
            mw.SetDescription("Next");
            mw.Show();
        });
        RectTransform ok = Find<UIMissions>("/Canvas/Missions").modalButtonPrefab;
        mw.Initialize();
        mw.AddButton(ok, "Go", next, "go");
        mw.AddButton(ok, "No", null, "no");
        mw.Show();
        Assert.Equal("No", mw.GetButtonById("no").label.text);
        Run(Yes + "[0]");
        // Clicking a button hides the window before its event runs, and the event can show it
        // again.
        Assert.Equal(new[] { false }, seen);
        Assert.True(mw.gameObject.activeSelf);
        Assert.Equal("Next", ModalText);
        Run(Yes + "[1]");
        // A button with no event only hides the window.
        Assert.False(mw.gameObject.activeSelf);
    }
}
