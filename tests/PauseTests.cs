/*
 * Drives the pause panel with no mission, with a passenger mission and with two freight missions,
 * and checks which container shows, the progress and schedule numbers, and the game states raised
 * on the way. Tests that listen to GameEvents.OnGameStateChange remove their handler before
 * leaving, so a later test's events do not land in this test's list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Cancelling from the pause panel is tested with each kind of mission (FreightTests, PassengerTests).
public class PauseTests : GameTest {
    /// <summary>
    /// Looked up again on every access, so it always refers to the panel in the scene that the
    /// current test loaded with Play.
    /// </summary>
    static UIPause Pause { get { return Find<UIPause>("/Canvas/Pause"); } }

    [Fact]
    public void OpenShowsTheEmptyStateAndPausesUntilHiddenThenMenu() {
        // Each state change is appended in order; the asserts read only the last entry, so the
        // states in between are not checked.
        var states = new List<GameController.GameState>();
        GameEvents.OnGameStateChange += states.Add;
        Play();
        Open("Pause");
        Assert.True(Pause.noMissionsContainer.gameObject.activeSelf);
        Assert.False(Pause.pasMissionContainer.gameObject.activeSelf);
        Assert.False(Pause.freightMissionsContainer.gameObject.activeSelf);
        Assert.Equal(GameController.GameState.Pause, states.Last());
        Assert.Equal("TapJobs", Find<UITutorialPopup>("/Canvas/Tutorial").GetCurrentData().id);

        // Opening Settings over the pause panel hides it and reports NotSet; going back from
        // Settings raises Pause again, and only Resume leaves the game unpaused.
        Open("Settings");
        Assert.False(Pause.gameObject.activeSelf);
        Assert.Equal(GameController.GameState.NotSet, states.Last());
        Run("click /Canvas/Settings/Back");
        Assert.True(Pause.gameObject.activeSelf);
        Assert.Equal(GameController.GameState.Pause, states.Last());
        Run("click /Canvas/Pause/Resume");
        Assert.False(Pause.gameObject.activeSelf);
        Assert.Equal(GameController.GameState.NotSet, states.Last());
        // The handler comes off before the Menu click, so the scene change adds nothing to the
        // list.
        GameEvents.OnGameStateChange -= states.Add;
        Open("Pause");
        Run("click /Canvas/Pause/Menu");
        Assert.True(Active("/Menu/Play"));
    }

    [Fact]
    public void APassengerMissionShowsItsProgressScheduleAndStations() {
        Play();
        PickPasMission();
        Run("call /Stations TrainStationPassengersManager.OpenDoors", "call /Stations TrainStationPassengersManager.CloseDoors",
            "wait 2", "call /Stations TrainStationPassengersManager.OpenDoors");
        Open("Pause");
        Assert.True(Pause.pasMissionContainer.gameObject.activeSelf);
        // Opening the doors, closing them and opening them again after 2 seconds counts as one
        // third of the route: the label shows 33 and the slider matches 1/3 to three decimal
        // places.
        Assert.Equal("33", Pause.pasDistanceProgressPercent.text);
        Assert.Equal(1 / 3f, Pause.pasDistanceProgressSlider.value, 3);
        Assert.Equal(4, Pause.contentPasMissionSchedule.GetComponentsInChildren<PasMissionScheduleBox>().Length);
        // Four schedule boxes plus one other child make 5; the scroll area is one 39-unit row
        // taller than the boxes (4*39+39 = 195), and the schedule adds 38 + 36 more (269).
        Assert.Equal(5, Pause.contentPasMissionSchedule.childCount);
        Assert.Equal(4 * 39 + 39, Pause.scrollRectSchedule.sizeDelta.y);
        Assert.Equal(4 * 39 + 39 + 38 + 36, Pause.missionSchedule.preferredHeight);
        GameController gc = GameController.Instance;
        Assert.Equal(gc.activeMissionPointColor, Find<UIMissionPoint>("/Map/Thornby").sprite.color);
        Assert.Equal(gc.intermediateMissionPointColor, Find<UIMissionPoint>("/Map/Vale").sprite.color);
    }

    [Fact]
    public void FreightMissionsFillTheDropdownAndTheSelectedOnesDetailsInTheSetUnits() {
        StartFreight();
        MissionSlot a = PickFreight(0);
        PickFreight(0);
        Run("trigger /Tracks/Ashford/Track0 /Train enter");
        Open("Pause");
        UIPause p = Pause;
        Assert.False(TutorialManager.AlreadyDisplayed("TapJobs"));
        // Both coal jobs are listed in the order they were picked, but the details show the second
        // pick (Carlow), with " - " as its time left.
        Assert.Equal(new[] { "Coal: Ashford - Bexley", "Coal: Ashford - Carlow" }, p.dropdownContent.GetComponentsInChildren<PauseMissionItem>().Select(i => i.label.text));
        Assert.Equal("Carlow", p.destinationUI.text);
        Assert.Equal("Coal", p.cargoUI.text);
        Assert.Equal("Coal: Ashford - Carlow", p.freightDropdownLabelUI.text);
        Assert.Equal(" - ", p.timeLeftUI.text);
        Assert.Equal("5 km", p.distanceUI.text);

        Transform train = HostConsole.FindPath("/Train").transform;
        Vector3 from = HostConsole.FindPath("/Tracks/Ashford/Track0").transform.position;
        // The train is placed 0.339 of the way along the straight line from Ashford to Bexley;
        // after Bexley is chosen, this reads as 33 percent, and the "miles" preference set next
        // makes the distance read 3 Miles.
        train.position = from + (HostConsole.FindPath("/Tracks/Bexley/Track0").transform.position - from) * 0.339f;
        PlayerPrefs.SetString("Units", "miles");
        Run("click /Canvas/Pause/freightMissionsContainer/dropdownContent/PauseMissionItem(Clone)[0]");
        Assert.Equal(a.id, Profile.selectedFreightMissionID);
        Assert.Equal("Bexley", p.destinationUI.text);
        Assert.Equal("33", p.freightDistanceProgressPercent.text);
        Assert.Equal("3 Miles", p.distanceUI.text);
        // Expected time is minutes and seconds, each two digits: for example, 125 seconds left
        // gives "02:05".
        Assert.Equal(string.Format("{0:00}:{1:00}", a.missionTimeLeft / 60, a.missionTimeLeft % 60), p.timeLeftUI.text);
    }
}
