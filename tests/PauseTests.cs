using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PauseTests : GameTest {
    const string Yes = "click /Canvas/ModalWindow/buttonsContainer/Button(Clone)";
    const string PricedYes = "click /Canvas/ModalWindow/buttonsContainer/PriceButton(Clone)";

    static UIPause Pause { get { return Find<UIPause>("/Canvas/Pause"); } }

    static void Open() {
        Run("call /Canvas PanelsManager.Open /Canvas/Pause");
    }

    static void PickPassengerMission() {
        Play();
        Run("wait 3", "click /Canvas/Missions/List/MissionPasItem(Clone)", "click /Canvas/Missions/Select", Yes);
    }

    [Fact]
    public void OpenShowsTheEmptyStateAndPausesUntilHiddenThenMenu() {
        var states = new List<GameController.GameState>();
        GameEvents.GameStateAction record = states.Add;
        GameEvents.OnGameStateChange += record;
        try {
            Play();
            Open();
            Assert.True(Pause.noMissionsContainer.gameObject.activeSelf);
            Assert.False(Pause.pasMissionContainer.gameObject.activeSelf);
            Assert.False(Pause.freightMissionsContainer.gameObject.activeSelf);
            Assert.Equal(GameController.GameState.Pause, states.Last());
            Assert.Equal("TapJobs", Find<UITutorialPopup>("/Canvas/Tutorial").GetCurrentData().id);

            Run("call /Canvas PanelsManager.Open /Canvas/Settings");
            Assert.False(Pause.gameObject.activeSelf);
            Assert.Equal(GameController.GameState.NotSet, states.Last());
            Run("click /Canvas/Settings/Back");
            Assert.True(Pause.gameObject.activeSelf);
            Assert.Equal(GameController.GameState.Pause, states.Last());
            Run("click /Canvas/Pause/Resume");
            Assert.False(Pause.gameObject.activeSelf);
            Assert.Equal(GameController.GameState.NotSet, states.Last());
        } finally {
            GameEvents.OnGameStateChange -= record;
        }
        Open();
        Run("click /Canvas/Pause/Menu");
        Assert.NotNull(HostConsole.FindPath("/Menu/Play"));
    }

    [Fact]
    public void APassengerMissionShowsItsProgressScheduleAndStations() {
        PickPassengerMission();
        Run("call /Stations TrainStationPassengersManager.OpenDoors", "call /Stations TrainStationPassengersManager.CloseDoors",
            "wait 2", "call /Stations TrainStationPassengersManager.OpenDoors");
        Open();
        Assert.True(Pause.pasMissionContainer.gameObject.activeSelf);
        Assert.Equal("33", Pause.pasDistanceProgressPercent.text);
        Assert.Equal(1 / 3f, Pause.pasDistanceProgressSlider.value, 3);
        Assert.Equal(4, Pause.contentPasMissionSchedule.GetComponentsInChildren<PasMissionScheduleBox>().Length);
        Assert.Equal(5, Pause.contentPasMissionSchedule.childCount);
        Assert.Equal(4 * 39 + 39, Pause.scrollRectSchedule.sizeDelta.y);
        Assert.Equal(4 * 39 + 39 + 38 + 36, Pause.missionSchedule.preferredHeight);
        GameController gc = GameController.Instance;
        Assert.Equal(gc.activeMissionPointColor, Find<UIMissionPoint>("/Map/Thornby").sprite.color);
        Assert.Equal(gc.intermediateMissionPointColor, Find<UIMissionPoint>("/Map/Vale").sprite.color);
    }

    [Fact]
    public void CancellingAPassengerMissionAsksThePenaltyPastTheFirstStation() {
        PickPassengerMission();
        Open();
        Run("click /Canvas/Pause/Cancel");
        Assert.Null(HostConsole.FindPath("/Canvas/ModalWindow/buttonsContainer/PriceButton(Clone)"));
        Run("click /Canvas/ModalWindow/buttonsContainer/GrayButton(Clone)", "click /Canvas/Pause/Resume");

        Run("call /Stations TrainStationPassengersManager.OpenDoors", "call /Stations TrainStationPassengersManager.CloseDoors");
        int coins = Profile.profileData.coins, penalty = Profile.currentPasMission.GetPenalty();
        Open();
        Run("click /Canvas/Pause/Cancel");
        Assert.Equal(penalty.ToString(), Find<Text>("/Canvas/ModalWindow/buttonsContainer/PriceButton(Clone)/price").text);
        Run(PricedYes);
        Assert.Null(Profile.currentPasMission);
        Assert.Equal(coins - penalty, Profile.profileData.coins);
        Assert.True(Pause.noMissionsContainer.gameObject.activeSelf);
    }

    [Fact]
    public void FreightMissionsFillTheDropdownAndTheSelectedOnesDetails() {
        FreightTests.Start();
        MissionSlot a = FreightTests.Pick(0), b = FreightTests.Pick(0);
        Run("trigger /Tracks/Ashford/Track0 /Train enter");
        Open();
        UIPause p = Pause;
        Assert.False(Resources.Load<TutorialData>("SO/Tutorials/TapJobs").Displayed);
        Assert.Equal(new[] { "Coal: Ashford - Bexley", "Coal: Ashford - Carlow" }, p.dropdownContent.GetComponentsInChildren<PauseMissionItem>().Select(i => i.label.text));
        Assert.Equal("Carlow", p.destinationUI.text);
        Assert.Equal("Coal", p.cargoUI.text);
        Assert.Equal("Coal: Ashford - Carlow", p.freightDropdownLabelUI.text);
        Assert.Equal(" - ", p.timeLeftUI.text);
        Assert.Equal("5 km", p.distanceUI.text);

        Transform train = HostConsole.FindPath("/Train").transform;
        Vector3 from = HostConsole.FindPath("/Tracks/Ashford/Track0").transform.position;
        train.position = from + (HostConsole.FindPath("/Tracks/Bexley/Track0").transform.position - from) * 0.339f;
        PlayerPrefs.SetString("Units", "miles");
        Run("click /Canvas/Pause/freightMissionsContainer/dropdownContent/PauseMissionItem(Clone)[0]");
        Assert.Equal(a.id, Profile.selectedFreightMissionID);
        Assert.Equal("Bexley", p.destinationUI.text);
        Assert.Equal("33", p.freightDistanceProgressPercent.text);
        Assert.Equal("3 Miles", p.distanceUI.text);
        Assert.Equal(string.Format("{0:00}:{1:00}", a.missionTimeLeft / 60, a.missionTimeLeft % 60), p.timeLeftUI.text);

        int coins = Profile.profileData.coins;
        Run("click /Canvas/Pause/Cancel");
        Assert.Equal(a.GetPenalty().ToString(), Find<Text>("/Canvas/ModalWindow/buttonsContainer/PriceButton(Clone)/price").text);
        Run(PricedYes);
        Assert.Equal(coins - a.GetPenalty(), Profile.profileData.coins);
        Assert.Equal("Carlow", p.destinationUI.text);
        Run("click /Canvas/Pause/Cancel", PricedYes);
        Assert.True(p.noMissionsContainer.gameObject.activeSelf);
        Assert.False(p.freightMissionsContainer.gameObject.activeSelf);
    }
}
