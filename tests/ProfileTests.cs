/*
 * Covers the profile panel, perk purchases and perk factors, level arithmetic, the settings panel,
 * the gem shop, the tutorial pages and their stored state, and the older profile panel. Most tests
 * start the game with Play, drive the UI by path through Run, and compare the in-memory Profile
 * with Saved, so a value that appears in Saved shows that the step wrote it to storage.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProfileTests : GameTest {
    /// <summary>
    /// Gives null while the popup is hidden, so Assert.Null(Popup) means that no tutorial page is
    /// on screen.
    /// </summary>
    static string Popup { get { return Active("/Canvas/Tutorial/Popup") ? Text("/Canvas/Tutorial/Popup/Text") : null; } }
    static TutorialData Page(string id) { return TutorialManager.GetTutorialData(id); }
    /// <summary>
    /// Counts occurrences as the number of pieces minus one: a log holding the text twice splits
    /// into three pieces and gives 2.
    /// </summary>
    int Count(string s) { return Log.Split(s).Length - 1; }

    /// <summary>
    /// Index 1 of the perk items, which in the alphabetical list checked below is Damage.
    /// </summary>
    const string Perk = "/Canvas/Profile/perksContainer/PerkItem(Clone)[1]/";

    [Fact]
    public void ProfilePanelShowsLevelFillPointsPerksAndTutorial() {
        Play();
        // With 1500 experience the player is at level 2, which covers 1000 to 1999, and is halfway
        // through it, so the fill is 0.5.
        Profile.profileData.playerExperience = 1500;
        Profile.profileData.perkPoints = 2;
        Profile.perks["Damage"] = 2;
        Open("Profile");
        Assert.Equal("2", Text("/Canvas/Profile/levelValueUI"));
        Assert.Equal(0.5f, Find<Slider>("/Canvas/Profile/expSlider").normalizedValue);
        Assert.Equal("2", Text("/Canvas/Profile/perkPointsValueUI"));
        PerkItem[] items = Find<RectTransform>("/Canvas/Profile/perksContainer").GetComponentsInChildren<PerkItem>();
        Assert.Equal(new[] { "Comfort", "Damage", "Fines", "FuelConsumption", "TransportFood", "TransportFuel", "TransportGranular", "TransportPassengers" },
            items.Select(i => i.perkNameLabel.text));
        Assert.Equal("2", Text(Perk + "levelLabel"));
        Assert.Equal("SPEND PERK POINTS TO IMPROVE YOUR COMPANY.", Popup);
        Run("click /Canvas/Profile/Back");
        Open("Profile");
        // Reopening still gives eight items, so opening the panel again does not add a second set.
        Assert.Equal(8, Find<RectTransform>("/Canvas/Profile/perksContainer").childCount);
    }

    [Fact]
    public void PerkAddButtonSpendsAPointSavesAndRefuses() {
        Play();
        Profile.profileData.perkPoints = 1;
        Open("Profile");
        // One spend takes Damage from 0 to 1 and the points from 1 to 0, and both new values
        // appear in Saved.
        Run("click " + Perk + "addButton");
        Assert.Equal("1", Text(Perk + "levelLabel"));
        Assert.Equal("0", Text("/Canvas/Profile/perkPointsValueUI"));
        Assert.Equal(1, Saved.perks["Damage"]);
        Assert.Equal(0, Saved.profileData.perkPoints);
        // Refusals happen in this order: no points gives "Out of perk points", level 3 gives "Perk
        // level full" and level 4 gives "Perk level overfill". None of them spends the point or
        // saves, so Saved still holds Damage 1.
        Run("click " + Perk + "addButton");
        Assert.Contains("Error: Out of perk points", Log);
        Assert.Equal("1", Text(Perk + "levelLabel"));
        Profile.perks["Damage"] = 3;
        Profile.profileData.perkPoints = 1;
        Run("click " + Perk + "addButton");
        Assert.Contains("Error: Perk level full", Log);
        Profile.perks["Damage"] = 4;
        Run("click " + Perk + "addButton");
        Assert.Contains("Error: Perk level overfill", Log);
        Assert.Equal("1", Text("/Canvas/Profile/perkPointsValueUI"));
        Assert.Equal(1, Saved.perks["Damage"]);
    }

    // Comfort, fines, passengers and product factors are checked where they are paid (PassengerTests, FreightTests).
    [Fact]
    public void PerkFactorsReadTheLevelsBonus() {
        Play();
        PerksManager pm = PerksManager.Instance;
        // Level 0 gives a factor of 1, FuelConsumption level 1 gives 0.9 and Damage level 2 gives
        // 0.8; a product asset that has just been created, with no bonus set, gives 1.
        Assert.Equal(1f, pm.GetFuelConsumptionFactor());
        Profile.perks["FuelConsumption"] = 1;
        Profile.perks["Damage"] = 2;
        Assert.Equal(0.9f, pm.GetFuelConsumptionFactor());
        Assert.Equal(0.8f, pm.GetDamageFactor());
        Assert.Equal(1f, pm.GetProductBonusFactor(ScriptableObject.CreateInstance<ProductObject>()));
    }

    [Fact]
    public void ProfileLevelsDoubleFromAThousand() {
        Profile p = new Profile();
        int[] exp = { 0, 999, 1000, 1999, 2000, 3000, 4000 };
        // Level thresholds are 1000, 2000 and 4000: each new level starts at twice the last
        // threshold.
        Assert.Equal(new[] { 1, 1, 2, 2, 3, 3, 4 }, exp.Select(e => p.GetPlayerLevel(e)));
        // Fill is the share of the current level already earned: level 3 spans 2000 to 3999, so
        // 3000 gives (3000-2000)/2000 = 0.5, and 1999 gives 0.999 just before the next level
        // starts at 0.
        Assert.Equal(new[] { 0f, 0.999f, 0f, 0.999f, 0f, 0.5f, 0f }, exp.Select(e => p.GetLevelFill(e)));
    }

    [Fact]
    public void SettingsSlidersWriteBackAndPersistAcrossARestart() {
        // Loads the menu scene directly, without Play, so the settings are opened from the menu.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        Run("click /Menu/Settings");
        Assert.Equal(1f, Find<Slider>("/Canvas/Settings/soundSlider").value);
        Run("set /Canvas/Settings/soundSlider Slider.value 0.3", "set /Canvas/Settings/musicSlider Slider.value 0.6", "click /Canvas/Settings/Back");
        Assert.False(Active("/Canvas/Settings"));
        // The values set by the sliders come back after a restart, so leaving the panel has saved
        // them.
        Relaunch();
        Open("Settings");
        Assert.Equal(0.3f, Find<Slider>("/Canvas/Settings/soundSlider").value);
        Assert.Equal(0.6f, Find<Slider>("/Canvas/Settings/musicSlider").value);
    }

    [Fact]
    public void SettingsWithoutBottomBarMovesTheContainerAndGoesBack() {
        Play();
        // Waits past the moment the missions panel opens, then hides the bottom bar before
        // Settings opens, because the container is placed when the panel opens.
        Run("wait 3.1", "set /Canvas/Settings UISettings.boottomBarVisible false");
        Open("Settings");
        RectTransform c = Find<RectTransform>("/Canvas/Settings/container");
        // Without the bar the container sits 35 units lower and is 70 units shorter.
        Assert.Equal(new Vector2(0, -35), c.anchoredPosition);
        Assert.Equal(new Vector2(0, -70), c.sizeDelta);
        Assert.False(Active("/Canvas/Settings/bottomBar"));
        // Settings hides Missions, and both Back and ClosePanel bring it back.
        Assert.False(Active("/Canvas/Missions"));
        Run("click /Canvas/Settings/Back");
        Assert.False(Active("/Canvas/Settings"));
        Assert.True(Active("/Canvas/Missions"));
        Open("Settings");
        Run("call /Canvas/Settings UISettings.ClosePanel");
        Assert.False(Active("/Canvas/Settings"));
        Assert.True(Active("/Canvas/Missions"));
    }

    [Fact]
    public void GemShopAnswersUnpaidUnlessTheTestSwitchesItToPaid() {
        Play();
        Open("Pause");
        Run("click /Canvas/Pause/Menu");
        Assert.Equal("Bag of gems", Text("/Canvas/GemsBox/boxTitle"));
        Assert.Equal("100", Text("/Canvas/GemsBox/coinPrice"));
        Assert.Equal("$0.99", Text("/Canvas/GemsBox/buyPrice"));
        Run("click /Canvas/GemsBox");
        // An unpaid answer leaves the starting 50 gems unchanged.
        Assert.Equal(50, Profile.profileData.gems);
        MGPaymentSystem.storeAnswersPaid = true;
        // The flag is static, so the finally block puts it back even if the click throws, and
        // later tests still see unpaid answers.
        try {
            Run("click /Canvas/GemsBox");
        } finally {
            MGPaymentSystem.storeAnswersPaid = false;
        }
        // A paid answer adds 100 gems and saves them.
        Assert.Equal(150, Profile.profileData.gems);
        Assert.Equal(150, Saved.profileData.gems);
    }

    [Fact]
    public void TutorialsShowOnceAndInOrder() {
        Play();
        // Shortly after start, the first page is shown and counts as both displayed and finished.
        Run("wait 3.1");
        Assert.Equal("PICK A JOB FROM THE LIST, THEN PRESS SELECT.", Popup);
        Assert.True(Page("SelectJobFromList").Displayed && Page("SelectJobFromList").Finished);
        Run("click /Canvas/Tutorial/Popup/Close");
        Open("Settings");
        Run("click /Canvas/Settings/Back");
        Assert.True(Active("/Canvas/Missions"));
        // Coming back to Missions does not show the closed page again.
        Assert.Null(Popup);
        TutorialManager.ShowTutorialPopup("NextMission");
        Assert.Null(Popup);
        // NextMission is refused at this point and is not marked displayed.
        Assert.False(Page("NextMission").Displayed);
        Run("call /GameController TrainEvents.LocoEnterStationTrigger");
        Assert.Equal("YOU ARE AT THE STATION: OPEN THE DOORS AND LET THE PASSENGERS BOARD.", Popup);
        Run("click /Canvas/Tutorial/Popup/Close");
        // A page that has already been shown does not show a second time.
        TutorialManager.ShowTutorialPopup("FirstStation");
        Assert.Null(Popup);
    }

    [Fact]
    public void TutorialWaitingForThePreviousPagePollsEveryFifthOfASecond() {
        Play();
        Run("wait 3.1", "click /Canvas/Tutorial/Popup/Close");
        Page("EditSquad").finishOnNextTutorial = true;
        Run("click /Canvas/Missions/Garage", "wait 1");
        Assert.Equal("PRESS EDIT TO CHANGE YOUR CONSIST.", Popup);
        // While EditSquad waits for the next page it stays unfinished, and the following page has
        // not been shown yet.
        Assert.False(Page("EditSquad").Finished);
        Assert.False(Page("BackToMissions").Displayed);
        // Just 0.1 s after closing, nothing shows yet; by 0.2 s the next check has shown the
        // following page and finished EditSquad.
        Run("click /Canvas/Tutorial/Popup/Close", "wait 0.1");
        Assert.Null(Popup);
        Run("wait 0.1");
        Assert.Equal("RIDE RETURNS YOU TO THE MAP AND YOUR JOBS.", Popup);
        Assert.True(Page("EditSquad").Finished);
    }

    [Fact]
    public void TutorialSkipForwardsAndTheLastPageSendsAnalyticsOnce() {
        Play();
        TutorialManager.ShowTutorialPopup("FirstStation");
        // FirstStation is refused at first and is not marked displayed.
        Assert.False(Page("FirstStation").Displayed);
        Page("FirstStation").displayNextTutorial = true;
        Page("NextMission").requirePreviousToStart = false;
        // With displayNextTutorial set and NextMission no longer needing its previous page,
        // showing FirstStation brings up NextMission's text instead, and FirstStation stays
        // undisplayed.
        TutorialManager.ShowTutorialPopup("FirstStation");
        Assert.Equal("USE THE ARROWS TO LOOK FOR JOBS AT OTHER STATIONS.", Popup);
        Assert.False(Page("FirstStation").Displayed);
        // The finish event carries the profile's starting totals of 5000 coins and 50 gems, and is
        // logged exactly once.
        Assert.Equal(1, Count("Analytics: TutorialFinish totalCoins=5000, totalGems=50"));
        TutorialManager.ResetTutorialStates();
        Page("NextMission").requirePreviousToStart = true;
        Page("SelectJobFromList").finishOnNextTutorial = true;
        // Skipping FirstStation marks it displayed and finished, finishes SelectJobFromList
        // because that page waits for the next one, and logs a second finish event.
        TutorialManager.SkipTutorialPage("FirstStation", true);
        Assert.True(Page("FirstStation").Displayed && Page("FirstStation").Finished && Page("SelectJobFromList").Finished);
        Assert.Equal(2, Count("Analytics: TutorialFinish"));
        TutorialManager.ShowTutorialPopup(Page("NextMission"));
        // Showing NextMission from its data object and skipping an unknown id log no further
        // finish event.
        TutorialManager.SkipTutorialPage("Unknown", true);
        Assert.Equal(2, Count("Analytics: TutorialFinish"));
    }

    [Fact]
    public void TutorialStatesLoadResetAndKeepTheirOwnKeys() {
        // Before any game starts, a page reads as finished and the status list is empty.
        Assert.True(TutorialManager.IsFinished("EditSquad"));
        Assert.Empty(TutorialManager.GetTutorialPagesStatus());
        // An empty status list is refused with an error in the log.
        TutorialManager.Load(new List<bool>());
        Assert.Contains("Error: Can't load tutorial stages", Log);
        Play();
        Run("wait 3.1");
        Assert.True(TutorialManager.AlreadyDisplayed("SelectJobFromList"));
        Assert.False(TutorialManager.AlreadyDisplayed("Unknown"));
        Assert.False(TutorialManager.IsFinished("Unknown"));
        Assert.False(TutorialManager.IsFinished(Page("EditSquad")));
        // With display off, every page reads as finished, whether it is asked for by id or by its
        // data.
        Find<TutorialManager>("/TutorialManager").display = false;
        Assert.True(TutorialManager.IsFinished("EditSquad") && TutorialManager.IsFinished(Page("EditSquad")));
        Find<TutorialManager>("/TutorialManager").display = true;
        List<bool> status = TutorialManager.GetTutorialPagesStatus();
        // The status has one entry per page, seven here, and after the first page has been shown
        // only the sixth is true.
        Assert.Equal(new[] { false, false, false, false, false, true, false }, status);
        TutorialManager.ResetTutorialStates();
        Assert.False(TutorialManager.AlreadyDisplayed("SelectJobFromList") || TutorialManager.IsFinished("SelectJobFromList"));
        // One true entry restores both the displayed and the finished flag of its page.
        TutorialManager.Load(status);
        Assert.True(TutorialManager.AlreadyDisplayed("SelectJobFromList") && TutorialManager.IsFinished("SelectJobFromList"));
        Page("EditSquad").finishOnNextTutorial = true;
        // Loading a status can bring up a popup by itself: with EditSquad waiting for its next
        // page, this load shows the text of the following page.
        TutorialManager.Load(new List<bool> { false, true, false, false, false, false, false });
        Assert.Equal("RIDE RETURNS YOU TO THE MAP AND YOUR JOBS.", Popup);

        TutorialData tap = Page("TapJobs");
        // Displayed and Finished are separate flags: setting one does not set the other.
        tap.Displayed = true;
        Assert.False(tap.Finished);
        tap.Displayed = false;
        tap.Finished = true;
        Assert.False(tap.Displayed);
        // The finished flag is kept in PlayerPrefs under a per-page key, stored as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial_step_TapJobs_finished"));

        Engine.Reset();
        GameObject go = new GameObject("Fresh");
        // The object is inactive while its fields are filled in, so the manager starts with this
        // data list and these flags only when SetActive(true) runs.
        go.SetActive(false);
        TutorialManager tm = go.AddComponent<TutorialManager>();
        tm.dataList = Resources.LoadAll<TutorialData>("SO/Tutorials").ToList();
        tm.display = tm.clearProfilePrefs = true;
        go.SetActive(true);
        // With clearProfilePrefs, the fresh manager starts with no page displayed, and loading the
        // saved status afterwards does not mark SelectJobFromList either.
        Assert.False(TutorialManager.AlreadyDisplayed("EditSquad"));
        TutorialManager.Load(status);
        Assert.False(TutorialManager.AlreadyDisplayed("SelectJobFromList"));
    }

    [Fact]
    public void OldProfilePanelShowsCoinsTabsAndTweensACoinChange() {
        Play();
        Run("wait 3.1");
        Profile.profileData.coins = 1000;
        // A stray child is added to the items list; opening the panel clears it, so the list has 0
        // children.
        new GameObject("Old").transform.SetParent(Find<RectTransform>("/Canvas/ProfileObsolete/items"));
        Open("ProfileObsolete");
        Assert.Equal("1000", Text("/Canvas/ProfileObsolete/currentCoins"));
        Assert.Equal(0, Find<RectTransform>("/Canvas/ProfileObsolete/items").childCount);
        Assert.True(Active("/Canvas/ProfileObsolete/perksPanel") && !Active("/Canvas/ProfileObsolete/assistantsPanel"));
        Assert.True(Find<Animator>("/Canvas/ProfileObsolete/trucksAnimator").GetBool("IsProfile"));
        Open("Settings");
        Run("click /Canvas/Settings/Back");
        // Coming back from Settings switches the old panel from perks to assistants.
        Assert.True(!Active("/Canvas/ProfileObsolete/perksPanel") && Active("/Canvas/ProfileObsolete/assistantsPanel"));
        // The coins field is passed by ref, so AddCoins changes the profile's value directly.
        MGPaymentSystem.GetInstance().AddCoins(1000, ref Profile.profileData.coins);
        Run("wait 0.24");
        int shown = int.Parse(Text("/Canvas/ProfileObsolete/currentCoins"));
        // About a quarter of a second after 1000 coins are added, the label shows a value strictly
        // between the old total and the new one; 0.3 s later it shows the full 2000.
        Assert.InRange(shown, 1001, 1999);
        Run("wait 0.3");
        Assert.Equal("2000", Text("/Canvas/ProfileObsolete/currentCoins"));
    }

    [Fact]
    public void OldProfilePanelClosesAllOrStepsBackInGarageMode() {
        Play();
        Run("wait 3.1");
        Open("ProfileObsolete");
        Run("click /Canvas/ProfileObsolete/Close");
        // Outside garage mode, Close hides both this panel and Missions.
        Assert.False(Active("/Canvas/ProfileObsolete") || Active("/Canvas/Missions"));
        Open("Missions");
        Run("set /Canvas/ProfileObsolete UIProfileObsolete.isGarage true", "call /Canvas/ProfileObsolete UIProfileObsolete.ChangePanel \"assistants\"");
        Open("ProfileObsolete");
        Assert.True(Active("/Canvas/ProfileObsolete/assistantsPanel"));
        Run("click /Canvas/ProfileObsolete/Close");
        // In garage mode, Close goes back to Missions instead.
        Assert.False(Active("/Canvas/ProfileObsolete"));
        Assert.True(Active("/Canvas/Missions"));
    }
}
