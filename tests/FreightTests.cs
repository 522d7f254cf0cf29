using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = MissionSlot.MissionState;

public class FreightTests : GameTest {
    const string Items = "/Canvas/Missions/List/MissionFreightItem(Clone)";
    const string NoSiding = "No free siding available for further cargo";

    static WagonObject Hopper { get { return GameController.Instance.wagonList.First(w => !w.isPassenger); } }

    // The dealer is out of scope: the test hands the player a freight wagon and rides it.
    internal static PlayerWagon Ride(WagonObject model) {
        PlayerWagon w = new PlayerWagon(model);
        Profile.playerWagons.Add(w);
        Profile.playerSquad.playerRailVehicles.Add(w);
        Profile.playerSquad.squadChanged = true;
        Run("call /Canvas/SquadGarage UIWorkshop.Ride");
        return w;
    }

    // A freight train with offers unlocked (as after the first passenger mission); Missions opens at 3 s.
    internal static PlayerWagon Start(WagonObject model = null) {
        Play();
        PlayerWagon w = Ride(model ?? Hopper);
        PlayerPrefs.SetInt("FirstPasMission", 0);
        Run("wait 3");
        return w;
    }

    internal static MissionSlot Pick(int item) {
        Run("click " + Items + "[" + item + "]", "click /Canvas/Missions/Select", "click /Canvas/ModalWindow/buttonsContainer/Button(Clone)");
        return Profile.CurrentMissions.Last();
    }

    static string Modal { get { return Find<Text>("/Canvas/ModalWindow/description").text; } }

    static string PointName { get { return Find<Text>("/Canvas/Missions/PointName").text; } }

    static List<string> Offers() {
        return Find<RectTransform>("/Canvas/Missions/List").GetComponentsInChildren<MissionFreightItem>()
            .Select(i => i.productUI.text + " " + i.sourceUI.text + "-" + i.destinationUI.text).ToList();
    }

    static T Track<T>(string point, int no) where T : Component {
        return Find<T>("/Tracks/" + point + "/Track" + no);
    }

    static Transform Cargo { get { return HostConsole.FindPath("/Train/Hopper/Cargo").transform; } }

    [Fact]
    public void OffersOwnedProductsFirstThenByNameAndPointsWrapAround() {
        WagonObject tanker = ScriptableObject.CreateInstance<WagonObject>();
        tanker.products = new List<ProductObject> { Resources.Load<ProductObject>("SO/Products/Fuel") };
        Start(tanker);
        Assert.Equal("Ashford", PointName);
        List<string> offers = Offers();
        Assert.Equal(new[] { "Fuel", "Fuel", "Fuel", "Fuel", "Fuel", "Coal", "Coal", "Coal", "Coal", "Coal" }, offers.Select(o => o.Split(' ')[0]));
        Assert.Equal("Fuel Ashford-Bexley", offers[0]);

        Run("click /Canvas/Missions/Next");
        Assert.Equal("Bexley", PointName);
        Assert.All(Offers(), o => Assert.Contains(" Bexley-", o));
        Run("click /Canvas/Missions/Prev", "click /Canvas/Missions/Prev");
        Assert.Equal("Fairview", PointName);
        Run("click /Canvas/Missions/Next");
        Assert.Equal("Ashford", PointName);

        Run("click " + Items + "[0]");
        GameController gc = GameController.Instance;
        Assert.Equal(gc.activeMissionPointColor, Find<UIMissionPoint>("/Map/Ashford").sprite.color);
        Assert.Equal(gc.activeMissionPointColor, Find<UIMissionPoint>("/Map/Bexley").sprite.color);
        Assert.Equal(gc.inactiveMissionPointColor, Find<UIMissionPoint>("/Map/Carlow").sprite.color);
    }

    [Fact]
    public void BeforeTheFirstPassengerMissionTheViewStaysOnPointFiveWithoutOffers() {
        Play();
        Ride(Hopper);
        Run("wait 3");
        Assert.Equal("Fairview", PointName);
        Assert.Empty(Offers());
        Assert.False(HostConsole.FindPath("/Canvas/Missions/Next").activeSelf);
    }

    [Fact]
    public void PickReservesFreeTracksSelectsAndDropsTheOffer() {
        Start();
        MissionSlot a = Pick(0);
        Assert.Equal(State.TrainEmpty, a.missionState);
        Assert.Equal("Coal Ashford-Bexley", a.product.productName + " Ashford-" + a.destination.pointName);
        Assert.Same(a, Track<TrainStartMissionPoint>("Ashford", 0).missionSlot);
        Assert.Same(a, Track<TrainEndMissionPoint>("Bexley", 0).missionSlot);
        Assert.Same(a, GameController.Instance.GetSelectedFreightMission());
        Assert.Contains("MissionSelected missionType=Freight", Log);
        Assert.Equal(9, Offers().Count);
        Assert.DoesNotContain("Coal Ashford-Bexley", Offers());

        MissionSlot b = Pick(0);
        Assert.Equal(1, b.sourceTrackNo);
        Assert.Equal(0, b.destinationTrackNo);
        Assert.Same(b, Track<TrainStartMissionPoint>("Ashford", 1).missionSlot);
        Assert.Same(b, GameController.Instance.GetSelectedFreightMission());

        Run("click " + Items + "[0]", "click /Canvas/Missions/Select");
        Assert.Equal(NoSiding, Modal);
        Run("click /Canvas/ModalWindow/buttonsContainer/Button(Clone)");
        Assert.Equal(2, Profile.CurrentMissions.Count);
    }

    [Fact]
    public void PickIsRefusedWhileAPassengerMissionIsActive() {
        Play();
        Run("wait 3", "click /Canvas/Missions/List/MissionPasItem(Clone)", "click /Canvas/Missions/Select", "click /Canvas/ModalWindow/buttonsContainer/Button(Clone)");
        Assert.NotNull(Profile.currentPasMission);
        Ride(Hopper);
        PlayerPrefs.SetInt("FirstPasMission", 0);
        Run("call /Canvas PanelsManager.Open /Canvas/Missions", "click " + Items + "[0]", "click /Canvas/Missions/Select");
        Assert.Equal("You can't start any Freight mission while you have a Passenger mission active", Modal);
        Assert.Empty(Profile.CurrentMissions);
    }

    [Fact]
    public void ATrackStaysBusyWithTheTrainOnItAndAfterRespawnUntilItLeaves() {
        Start();
        Run("trigger /Tracks/Ashford/Track0 /Train enter", "trigger /Tracks/Ashford/Track1 /Train enter");
        Run("click " + Items + "[0]", "click /Canvas/Missions/Select");
        Assert.Equal(NoSiding, Modal);
        Ride(Hopper);
        Run("call /Canvas PanelsManager.Open /Canvas/Missions", "click " + Items + "[0]", "click /Canvas/Missions/Select");
        Assert.Equal(NoSiding, Modal);
        Run("click /Canvas/ModalWindow/buttonsContainer/Button(Clone)", "trigger /Tracks/Ashford/Track1 /Train exit");
        Assert.Equal(1, Pick(0).sourceTrackNo);
        Assert.False(Track<CheckTrack>("Ashford", 0).CheckIfTrackFree());
    }

    [Fact]
    public void LoadingStartsTheCountdownOfLoadedJobsOnly() {
        PlayerWagon wagon = Start();
        MissionSlot a = Pick(0), b = Pick(0);
        Run("trigger /Tracks/Ashford/Track0 /Train enter");
        Assert.Equal(State.TrainLoaded, a.missionState);
        Assert.Equal(a.timeLimit, a.missionTimeLeft);
        Assert.Same(a, wagon.mission);
        Assert.Equal("CoalCargo(Clone)", Cargo.GetChild(0).name);
        Assert.Null(Track<TrainStartMissionPoint>("Ashford", 0).missionSlot);

        Run("trigger /Tracks/Ashford/Track1 /Train enter");
        Assert.Equal(State.TrainEmpty, b.missionState);
        Assert.Same(a, wagon.mission);
        Run("wait 5");
        Assert.Equal(a.timeLimit - 5, a.missionTimeLeft);
        a.missionTimeLeft = 2; // nine minutes on
        Run("wait 5");
        Assert.Equal(-3, a.missionTimeLeft);
        Assert.Equal(0, b.missionTimeLeft);
        Run("call /Canvas PanelsManager.Open /Canvas/Pause", "click /Canvas/Pause/freightMissionsContainer/dropdownContent/PauseMissionItem(Clone)[0]");
        Assert.Equal("-00:03", Find<Text>("/Canvas/Pause/freightMissionsContainer/timeLeftUI").text);
    }

    [Fact]
    public void DeliveryPaysTheProfitWithThePerkBonusAndFreesTheJob() {
        PlayerWagon wagon = Start();
        Profile.perks["TransportGranular"] = 2;
        MissionSlot a = Pick(0);
        Run("trigger /Tracks/Bexley/Track0 /Train enter", "trigger /Tracks/Bexley/Track0 /Train exit");
        Run("trigger /Tracks/Ashford/Track0 /Train enter", "trigger /Tracks/Bexley/Track1 /Train enter");
        Assert.Contains(a, Profile.CurrentMissions);
        int coins = Profile.profileData.coins, saves = Profile.lastSaveID;
        Run("trigger /Tracks/Bexley/Track0 /Train enter");
        Assert.Equal(coins + Mathf.RoundToInt(a.profit * 1.2f), Profile.profileData.coins);
        Assert.Empty(Profile.CurrentMissions);
        Assert.Null(wagon.mission);
        Assert.Equal(0, Cargo.childCount);
        Assert.Null(Track<TrainEndMissionPoint>("Bexley", 0).missionSlot);
        Assert.True(Profile.lastSaveID > saves);
    }

    [Fact]
    public void CancelChargesThePenaltyFreesTracksAndWagonsAndMovesTheSelection() {
        PlayerWagon wagon = Start();
        MissionSlot a = Pick(0), b = Pick(0);
        Run("trigger /Tracks/Ashford/Track0 /Train enter", "trigger /Tracks/Ashford/Track0 /Train exit");
        int coins = Profile.profileData.coins, saves = Profile.lastSaveID;
        Run("call /Canvas PanelsManager.Open /Canvas/Pause", "click /Canvas/Pause/freightMissionsContainer/dropdownContent/PauseMissionItem(Clone)[0]",
            "click /Canvas/Pause/Cancel", "click /Canvas/ModalWindow/buttonsContainer/PriceButton(Clone)");
        Assert.Equal(coins - a.GetPenalty(), Profile.profileData.coins);
        Assert.Equal(new[] { b }, Profile.CurrentMissions);
        Assert.True(Track<CheckTrack>("Bexley", 0).CheckIfTrackFree());
        Assert.True(Track<CheckTrack>("Ashford", 0).CheckIfTrackFree());
        Assert.Null(wagon.mission);
        Assert.Equal(0, Cargo.childCount);
        Assert.Equal(b.id, Profile.selectedFreightMissionID);
        Assert.True(Profile.lastSaveID > saves);

        Run("click /Canvas/Pause/Cancel", "click /Canvas/ModalWindow/buttonsContainer/PriceButton(Clone)");
        Assert.Equal(-1, Profile.selectedFreightMissionID);
        Assert.True(Track<CheckTrack>("Ashford", 1).CheckIfTrackFree());
    }

    [Fact]
    public void AfterARestartTheJobsAreBackOnTheirTracksAndTheSelectedOneShown() {
        Start();
        MissionSlot a = Pick(0), b = Pick(0);
        Run("trigger /Tracks/Ashford/Track0 /Train enter");
        MissionSlot shown = null;
        GameEvents.FreightMissionAction record = m => shown = m;
        GameEvents.OnDisplayFreightMission += record;
        try {
            Engine.Reset();
            typeof(Profiles).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Play();
        } finally {
            GameEvents.OnDisplayFreightMission -= record;
        }
        MissionSlot loaded = Profile.CurrentMissions[0], empty = Profile.CurrentMissions[1];
        Assert.Equal(b.id, shown.id);
        Assert.Null(Track<TrainStartMissionPoint>("Ashford", 0).missionSlot);
        Assert.Same(loaded, Track<TrainEndMissionPoint>("Bexley", 0).missionSlot);
        Assert.Same(empty, Track<TrainStartMissionPoint>("Ashford", 1).missionSlot);
        Assert.Same(empty, Track<TrainEndMissionPoint>("Carlow", 0).missionSlot);

        Run("trigger /Tracks/Carlow/Track0 /Train enter", "trigger /Tracks/Bexley/Track0 /Train enter");
        Assert.Equal(new[] { empty }, Profile.CurrentMissions);
        Assert.Equal(a.id, loaded.id);
    }
}
