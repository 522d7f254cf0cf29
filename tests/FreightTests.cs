/*
 * Drives the freight mission flow through the host console, as a player would. Each test starts
 * the game with the shared GameTest helpers, clicks through the Missions and Pause panels and
 * fires track triggers by hand. It then checks the profile, the per-point tracks, the hopper's
 * cargo and the UI. The static helpers read the Missions panel and look tracks up by the path
 * /Tracks/<point>/Track<n>, so every assertion depends on that scene naming. Order matters: a
 * wagon must be coupled and the FirstPasMission preference cleared before the three-second wait,
 * or the freight list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using State = MissionSlot.MissionState;

public class FreightTests : GameTest {
    /// <summary>
    /// Items is a path prefix for the cloned offer rows, and appending "[n]" addresses the nth row,
    /// as PickFreight does. Select, by contrast, is already a complete click command.
    /// </summary>
    const string Items = "/Canvas/Missions/List/MissionFreightItem(Clone)", Select = "click /Canvas/Missions/Select";
    /// <summary>
    /// Modal text expected once every source track at the point is reserved or occupied.
    /// </summary>
    const string NoSiding = "No free siding available for further cargo";

    static string PointName { get { return Text("/Canvas/Missions/PointName"); } }

    /// <summary>
    /// Offers are built in hierarchy order as "product source-destination", for example "Fuel
    /// Fairview-Ashford", so tests can check both order and contents. They reflect the list as
    /// currently drawn, which means a pick shrinks it.
    /// </summary>
    static List<string> Offers() {
        return Find<RectTransform>("/Canvas/Missions/List").GetComponentsInChildren<MissionFreightItem>()
            .Select(i => i.productUI.text + " " + i.sourceUI.text + "-" + i.destinationUI.text).ToList();
    }

    /// <summary>
    /// One track GameObject carries the start, end and CheckTrack components, so the same point and
    /// number reach any of them.
    /// </summary>
    static T Track<T>(string point, int no) where T : Component {
        return Find<T>("/Tracks/" + point + "/Track" + no);
    }

    /// <summary>
    /// Loaded cargo is instantiated under this transform, so a childCount of 0 means the hopper is
    /// empty.
    /// </summary>
    static Transform Cargo { get { return HostConsole.FindPath("/Train/Hopper/Cargo").transform; } }

    /// <summary>
    /// The asset is moved before Play so the starting point is chosen by distance, and the
    /// assertion below expects Fairview.
    /// </summary>
    [Fact]
    public void OffersOwnedProductsFirstThenByNameFromTheNearestPointAndWrapAround() {
        Resources.Load<MissionPointObject>("SO/MissionPoints/F5").position = Vector3.zero;
        Play();
        // A tanker carrying only Fuel is put in both the garage and the coupled squad, so Fuel
        // becomes an owned product and its five offers must come before the five Coal ones.
        WagonObject tanker = ScriptableObject.CreateInstance<WagonObject>();
        tanker.products = new List<ProductObject> { Resources.Load<ProductObject>("SO/Products/Fuel") };
        PlayerWagon w = new PlayerWagon(tanker);
        Profile.playerWagons.Add(w);
        Profile.playerSquad.playerRailVehicles.Add(w);
        // Clearing the flag unlocks freight offers, as after the first passenger mission.
        PlayerPrefs.SetInt("FirstPasMission", 0);
        Run("wait 3");
        Assert.Equal("Fairview", PointName);
        List<string> offers = Offers();
        // Only the product word of each offer is compared, which checks grouping and order without
        // the routes.
        Assert.Equal(new[] { "Fuel", "Fuel", "Fuel", "Fuel", "Fuel", "Coal", "Coal", "Coal", "Coal", "Coal" }, offers.Select(o => o.Split(' ')[0]));
        Assert.Equal("Fuel Fairview-Ashford", offers[0]);

        Run("click /Canvas/Missions/Next");
        Assert.Equal("Ashford", PointName);
        Assert.All(Offers(), o => Assert.Contains(" Ashford-", o));
        // Two Prev clicks from Ashford pass Fairview and wrap to Elmira.
        Run("click /Canvas/Missions/Prev", "click /Canvas/Missions/Prev");
        Assert.Equal("Elmira", PointName);
        // Next returns to Fairview and its first row, Fuel to Ashford, is only clicked, not
        // picked. That alone recolours both end points active while Carlow stays inactive.
        Run("click /Canvas/Missions/Next", "click " + Items + "[0]");
        GameController gc = GameController.Instance;
        Assert.Equal(gc.activeMissionPointColor, Find<UIMissionPoint>("/Map/Fairview").sprite.color);
        Assert.Equal(gc.activeMissionPointColor, Find<UIMissionPoint>("/Map/Ashford").sprite.color);
        Assert.Equal(gc.inactiveMissionPointColor, Find<UIMissionPoint>("/Map/Carlow").sprite.color);
    }

    [Fact]
    public void BeforeTheFirstPassengerMissionTheViewStaysOnPointFiveWithoutOffers() {
        // Without FirstPasMission set to 0 no freight is offered and Next stays hidden.
        Play();
        AddWagon("Hopper");
        Run("wait 3");
        Assert.Equal("Fairview", PointName);
        Assert.Empty(Offers());
        Assert.False(Active("/Canvas/Missions/Next"));
    }

    [Fact]
    public void PickReservesFreeTracksSelectsAndDropsTheOffer() {
        StartFreight();
        // The first Ashford offer is Coal to Bexley. Picking it reserves Ashford track 0 and
        // Bexley track 0, makes it the selected mission, logs it and removes its row, so 10 offers
        // become 9.
        MissionSlot a = PickFreight(0);
        Assert.Equal(State.TrainEmpty, a.missionState);
        Assert.Equal("Coal Ashford-Bexley", a.product.productName + " Ashford-" + a.destination.pointName);
        Assert.Same(a, Track<TrainStartMissionPoint>("Ashford", 0).missionSlot);
        Assert.Same(a, Track<TrainEndMissionPoint>("Bexley", 0).missionSlot);
        Assert.Same(a, GameController.Instance.GetSelectedFreightMission());
        Assert.Contains("MissionSelected missionType=Freight", Log);
        Assert.Equal(9, Offers().Count);
        Assert.DoesNotContain("Coal Ashford-Bexley", Offers());

        // A second pick takes the next free source track, 1. Destination tracks are numbered per
        // point, so this mission gets 0 again.
        MissionSlot b = PickFreight(0);
        Assert.Equal(1, b.sourceTrackNo);
        Assert.Equal(0, b.destinationTrackNo);
        Assert.Same(b, Track<TrainStartMissionPoint>("Ashford", 1).missionSlot);
        Assert.Same(b, GameController.Instance.GetSelectedFreightMission());

        // With both Ashford tracks reserved, a third pick is refused, and Yes only closes the
        // modal, so two missions remain.
        Run("click " + Items + "[0]", Select);
        Assert.Equal(NoSiding, ModalText);
        Run(Yes);
        Assert.Equal(2, Profile.CurrentMissions.Count);
    }

    // A redrawn list, after a pick or on another point, keeps nothing selected.
    [Fact]
    public void ARedrawnListLeavesNothingSelected() {
        StartFreight();
        PickFreight(0);
        // A pick redraws the list, so Select with no row clicked reports that nothing is selected.
        Run(Select);
        Assert.Equal("Select a mission from the list.", ModalText);
        // A row clicked and then Next redraws the list for another point, which clears the
        // selection again.
        Run(Yes, "click " + Items + "[0]", "click /Canvas/Missions/Next", Select);
        Assert.Equal("Select a mission from the list.", ModalText);
        Assert.Single(Profile.CurrentMissions);
    }

    [Fact]
    public void PickIsRefusedWhileAPassengerMissionIsActive() {
        Play();
        // The passenger mission is taken first; only then are the hopper added and freight
        // unlocked, so the refusal comes from the active passenger mission.
        PickPasMission();
        AddWagon("Hopper");
        PlayerPrefs.SetInt("FirstPasMission", 0);
        Open("Missions");
        Run("click /Canvas/Missions/Freight", "click " + Items + "[0]", Select);
        Assert.Equal("You can't start any Freight mission while you have a Passenger mission active", ModalText);
        Assert.Empty(Profile.CurrentMissions);
    }

    [Fact]
    public void ATrackStaysBusyWithTheTrainOnItAndAfterRespawnUntilItLeavesOtherCollidersAside() {
        StartFreight();
        // The train entering both Ashford tracks leaves no free siding.
        Run("trigger /Tracks/Ashford/Track0 /Train enter", "trigger /Tracks/Ashford/Track1 /Train enter");
        Run("click " + Items + "[0]", Select);
        Assert.Equal(NoSiding, ModalText);
        // Flagging a squad change and calling Ride respawns the train; both tracks stay busy
        // because no exit has fired.
        Profile.playerSquad.squadChanged = true;
        Run(Yes, "call /Canvas/SquadGarage UIWorkshop.Ride");
        Open("Missions");
        Run("click " + Items + "[0]", Select);
        Assert.Equal(NoSiding, ModalText);
        // A second collider, not the train, is used to show that other objects do not occupy a
        // track.
        new GameObject("Car").AddComponent<Collider>();
        // Leaving track 1 and entering again marks it busy once more.
        Run(Yes, "trigger /Tracks/Ashford/Track1 /Train exit", "trigger /Tracks/Ashford/Track1 /Train enter");
        Assert.False(Track<CheckTrack>("Ashford", 1).CheckIfTrackFree());
        // After the train leaves track 1, only Car is on it, so the pick gets track 1 while track
        // 0, still under the train, is busy.
        Run("trigger /Tracks/Ashford/Track1 /Train exit", "trigger /Tracks/Ashford/Track1 /Car enter");
        Assert.Equal(1, PickFreight(0).sourceTrackNo);
        Assert.False(Track<CheckTrack>("Ashford", 0).CheckIfTrackFree());
    }

    [Fact]
    public void LoadingStartsTheCountdownOfLoadedJobsOnly() {
        PlayerWagon wagon = StartFreight();
        MissionSlot a = PickFreight(0), b = PickFreight(0);
        // Entering source track 0 loads mission a: the full time limit starts, the wagon is bound
        // to a, coal cargo spawns and the start track is released.
        Run("trigger /Tracks/Ashford/Track0 /Train enter");
        Assert.Equal(State.TrainLoaded, a.missionState);
        Assert.Equal(a.timeLimit, a.missionTimeLeft);
        Assert.Same(a, wagon.mission);
        Assert.Equal("CoalCargo(Clone)", Cargo.GetChild(0).name);
        Assert.Null(Track<TrainStartMissionPoint>("Ashford", 0).missionSlot);

        // The wagon already holds a, so entering track 1 does not load b.
        Run("trigger /Tracks/Ashford/Track1 /Train enter");
        Assert.Equal(State.TrainEmpty, b.missionState);
        Assert.Same(a, wagon.mission);
        Run("wait 5");
        Assert.Equal(a.timeLimit - 5, a.missionTimeLeft);
        // The countdown continues below zero: 2 − 5 = −3. The never-loaded b stays at 0.
        a.missionTimeLeft = 2;
        Run("wait 5");
        Assert.Equal(-3, a.missionTimeLeft);
        Assert.Equal(0, b.missionTimeLeft);
        Open("Pause");
        Run("click /Canvas/Pause/freightMissionsContainer/dropdownContent/PauseMissionItem(Clone)[0]");
        // The pause panel shows the negative time with a leading minus sign.
        Assert.Equal("-00:03", Text("/Canvas/Pause/freightMissionsContainer/timeLeftUI"));
    }

    [Fact]
    public void DeliveryPaysTheProfitWithThePerkBonusAndFreesTheJob() {
        PlayerWagon wagon = StartFreight();
        // Perk level 2 is expected to add 20%, so a profit of 100 would pay 120.
        Profile.perks["TransportGranular"] = 2;
        MissionSlot a = PickFreight(0);
        // Reaching the destination before loading does not deliver.
        Run("trigger /Tracks/Bexley/Track0 /Train enter", "trigger /Tracks/Bexley/Track0 /Train exit");
        // After loading, entering a Bexley track other than the reserved one does not deliver
        // either.
        Run("trigger /Tracks/Ashford/Track0 /Train enter", "trigger /Tracks/Bexley/Track1 /Train enter");
        Assert.Contains(a, Profile.CurrentMissions);
        int coins = Profile.profileData.coins, saves = Profile.lastSaveID;
        // Delivery on the reserved track pays, clears the mission, wagon, cargo and end track, and
        // saves.
        Run("trigger /Tracks/Bexley/Track0 /Train enter");
        Assert.Equal(coins + Mathf.RoundToInt(a.profit * 1.2f), Profile.profileData.coins);
        Assert.Empty(Profile.CurrentMissions);
        Assert.Null(wagon.mission);
        Assert.Equal(0, Cargo.childCount);
        Assert.Null(Track<TrainEndMissionPoint>("Bexley", 0).missionSlot);
        Assert.True(Profile.lastSaveID > saves);
    }

    // Through the pause panel: its Cancel asks with the penalty, then shows the next job or none.
    [Fact]
    public void CancelChargesThePenaltyFreesTracksAndWagonsAndMovesTheSelection() {
        PlayerWagon wagon = StartFreight();
        MissionSlot a = PickFreight(0), b = PickFreight(0);
        // Mission a is loaded, and the train then leaves Ashford track 0.
        Run("trigger /Tracks/Ashford/Track0 /Train enter", "trigger /Tracks/Ashford/Track0 /Train exit");
        int coins = Profile.profileData.coins;
        Open("Pause");
        // The first pause item is mission a; Cancel shows its penalty on the priced button.
        Run("click /Canvas/Pause/freightMissionsContainer/dropdownContent/PauseMissionItem(Clone)[0]", "click /Canvas/Pause/Cancel");
        Assert.Equal(a.GetPenalty().ToString(), Text(Price));
        Run(PricedYes);
        // Paying clears a's reservations and cargo, and selection and the saved profile move to b,
        // whose destination is Carlow.
        Assert.Equal(coins - a.GetPenalty(), Profile.profileData.coins);
        Assert.Equal(new[] { b }, Profile.CurrentMissions);
        Assert.True(Track<CheckTrack>("Bexley", 0).CheckIfTrackFree());
        Assert.True(Track<CheckTrack>("Ashford", 0).CheckIfTrackFree());
        Assert.Null(wagon.mission);
        Assert.Equal(0, Cargo.childCount);
        Assert.Equal(b.id, Profile.selectedFreightMissionID);
        Assert.Equal(b.id, Assert.Single(Saved.CurrentMissions).id);
        Assert.Equal("Carlow", Text("/Canvas/Pause/freightMissionsContainer/destinationUI"));

        // Cancelling the last mission sets the selection to −1 and swaps the pause panel to its
        // empty state.
        Run("click /Canvas/Pause/Cancel", PricedYes);
        Assert.Equal(-1, Profile.selectedFreightMissionID);
        Assert.True(Track<CheckTrack>("Ashford", 1).CheckIfTrackFree());
        Assert.True(Active("/Canvas/Pause/noMissionsContainer"));
        Assert.False(Active("/Canvas/Pause/freightMissionsContainer"));
    }

    [Fact]
    public void AfterARestartTheJobsAreBackOnTheirTracksSharedAndTheSelectedOneShown() {
        StartFreight();
        MissionSlot a = PickFreight(0), b = PickFreight(0);
        // Only mission a is loaded before the restart.
        Run("trigger /Tracks/Ashford/Track0 /Train enter");
        MissionSlot shown = null;
        // The handler captures the mission shown on load and is removed in finally, even if
        // Relaunch throws.
        GameEvents.FreightMissionAction record = m => shown = m;
        GameEvents.OnDisplayFreightMission += record;
        try {
            Relaunch();
        } finally {
            GameEvents.OnDisplayFreightMission -= record;
        }
        // Saved order is kept, so the loaded mission comes first.
        MissionSlot loaded = Profile.CurrentMissions[0], empty = Profile.CurrentMissions[1];
        Assert.Equal(b.id, shown.id);
        // The hopper is the second player wagon, and after the reload it again refers to the
        // loaded mission.
        Assert.Same(loaded, ((PlayerWagon)Profile.playerWagons[1]).mission);
        // The loaded mission's point is the same instance as one in the controller's list, not a
        // separate object.
        Assert.Contains(GameController.Instance.missionPointList, m => ReferenceEquals(m, loaded.missionPoint));
        Assert.Null(Track<TrainStartMissionPoint>("Ashford", 0).missionSlot);
        Assert.Same(loaded, Track<TrainEndMissionPoint>("Bexley", 0).missionSlot);
        Assert.Same(empty, Track<TrainStartMissionPoint>("Ashford", 1).missionSlot);
        Assert.Same(empty, Track<TrainEndMissionPoint>("Carlow", 0).missionSlot);

        // Carlow does nothing for the empty mission b, while Bexley delivers the loaded one, whose
        // id survived the restart.
        Run("trigger /Tracks/Carlow/Track0 /Train enter", "trigger /Tracks/Bexley/Track0 /Train enter");
        Assert.Equal(new[] { empty }, Profile.CurrentMissions);
        Assert.Equal(a.id, loaded.id);
    }
}
