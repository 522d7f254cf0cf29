/*
 * Exercises the passenger mission flow through host console commands and game events. It covers
 * the Missions and PasJobs lists, pick rules, station stops with door commands, passenger spawning
 * and waypoints, comfort lost to braking, completion and cancelling. Stop and Leave fire train
 * events in the order of a real stop, and most tests pick the first mission and then repeat that
 * stop cycle. The FirstPasMission preference read through Flag carries progress: 1 before the
 * first pick, 2 once picked and 3 after completion. Tests change it to reach each state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PassengerTests : GameTest {
    /// <summary>
    /// M is the Missions panel path, C prefixes a click inside it, S is the stations root and T
    /// prefixes a call into TrainEvents on the GameController object.
    /// </summary>
    const string M = "/Canvas/Missions/", C = "click " + M, S = "/Stations/", T = "call /GameController TrainEvents.";
    const string OpenDoors = "call /Stations TrainStationPassengersManager.OpenDoors", CloseDoors = "call /Stations TrainStationPassengersManager.CloseDoors";

    static GameObject Go(string path) => HostConsole.FindPath(path);
    /// <summary>
    /// Every Text under the list, flattened in hierarchy order, so one passenger row reads as
    /// source, destination, profit and distance.
    /// </summary>
    static string[] Items(string list) => Go(list).GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).ToArray();
    static int Flag => PlayerPrefs.GetInt("FirstPasMission");
    static List<PlayerRailVehicle> Train => Profile.playerSquad.playerRailVehicles;
    static PasMission Current => Profile.currentPasMission;
    static TrainStationPassengersManager Tspm => Find<TrainStationPassengersManager>("/Stations");
    /// <summary>
    /// Every HumanUI found in the scene, so destroyed passengers drop out of the count.
    /// </summary>
    static HumanUI[] Humans => Object.FindObjectsOfType<HumanUI>();

    // The modal after each click of select, each fix applied before the next click.
    static string[] Rules(string select, params System.Action[] fixes) {
        var texts = new List<string>();
        // A null is appended so select is clicked once more after the last fix: four fixes give
        // five modal texts.
        foreach (System.Action fix in fixes.Append(null)) {
            Run(select);
            texts.Add(ModalText);
            fix?.Invoke();
        }
        return texts.ToArray();
    }

    /// <summary>
    /// The station trigger comes before the stop, and on leaving, movement starts before the
    /// trigger is exited.
    /// </summary>
    static void Stop() { Run(T + "LocoEnterStationTrigger", T + "LocoStopMoving"); }
    static void Leave() { Run(T + "LocoStartMoving", T + "LocoExitStationTrigger"); }

    [Fact]
    public void MissionsListFollowsTheFlagWrapsAndLeavesOutTheCurrentRoute() {
        Play();
        Run("wait 3.1");
        // After 3.1 s the flag is 1, only the first route is offered and Next is hidden.
        Assert.Equal(1, Flag);
        Assert.Equal("Westbury", Text(M + "PointName"));
        Assert.Equal(new[] { "Westbury", "Thornby", "400", "6 km" }, Items(M + "List"));
        Assert.False(Active(M + "Next"));
        // With flag 2, the first mission taken, no passenger offers are shown.
        PlayerPrefs.SetInt("FirstPasMission", 2);
        Run(C + "Passengers");
        Assert.Equal("Westbury", Text(M + "PointName"));
        Assert.Empty(Items(M + "List"));
        // With cheats on, the Passengers tab resets the flag to 0 and leaves a single mission.
        GameController.Instance.cheatsEnabled = true;
        Run(C + "Passengers");
        Assert.Equal(0, Flag);
        Assert.Single(Profile.pasMissions);
        GameController.Instance.cheatsEnabled = false;
        // With flag 3, the first mission completed, the tab resets the flag and offers four
        // missions, with Next shown.
        PlayerPrefs.SetInt("FirstPasMission", 3);
        Open("Missions");
        Run(C + "Passengers");
        Assert.Equal(0, Flag);
        Assert.Equal(4, Profile.pasMissions.Count);
        Assert.True(Active(M + "Next"));
        Run(C + "Next");
        Assert.Equal(new[] { "Norton", "Quincy", "450", "6 km" }, Items(M + "List"));
        // From Norton, two Prev clicks pass Westbury and wrap to Vale.
        Run(C + "Prev", C + "Prev");
        Assert.Equal("Vale", Text(M + "PointName"));
        // Next returns to Westbury, whose route is picked; reopened, the list leaves that current
        // route out and is empty.
        Run(C + "Next", C + "List/MissionPasItem(Clone)", C + "Select", Yes);
        Open("Missions");
        Run(C + "Passengers");
        Assert.Empty(Items(M + "List"));
    }

    [Fact]
    public void PickRulesShowTheirModalsInOrder() {
        Play();
        Run("wait 3.1", C + "Select");
        Assert.Equal("Select a mission from the list.", ModalText);
        Run(C + "List/MissionPasItem(Clone)");
        // An empty slot counts as an active freight mission.
        Profile.CurrentMissions.Add(new MissionSlot());
        // Coupling the hopper makes the consist not a passenger train.
        PlayerWagon hopper = AddWagon("Hopper");
        PlayerRailVehicle coach = Train.Last(v => v.IsPasWagon());
        Profile.currentPasMission = new PasMission();
        // Each fix removes exactly the obstacle just reported, so the rules surface in order:
        // freight active, passenger train, one mission at a time, a passenger car, then
        // confirmation.
        Assert.Equal(new[] { "You can't start a Passenger mission while you have active Freight missions", "You need a Passenger train to perform this mission",
            "You can perform only one Passenger mission at a time.", "You need at least one Passenger car in your consist to pick a Passenger mission",
            "Do you want to pick the selected mission?" }, Rules(C + "Select", () => Profile.CurrentMissions.Clear(), () => Train.Remove(hopper),
            () => { Profile.currentPasMission = null; Train.Remove(coach); }, () => Train.Add(coach)));
    }

    [Fact]
    public void YesSelectsTheMissionAndRides() {
        Play();
        PasMission gps = null;
        GameEvents.OnGPSToPasMissionDestination += m => gps = m;
        PickPasMission();
        PasMission mission = Current;
        Assert.Same(Profile.pasMissions[0], mission);
        Assert.Same(mission, gps);
        // The first route starts with comfort 80, and every player wagon refers to the mission.
        Assert.Equal(80, mission.comfort);
        Assert.All(Profile.playerWagons, w => Assert.Same(mission, ((PlayerWagon)w).pasMission));
        Assert.True(Active(S + "Westbury/Platform(Clone)"));
        Assert.Equal(2, Flag);
        Assert.Contains("MissionSelected missionType=Passenger, profit=400, totalDistance=6000, source=Westbury, destination=Thornby", Log);
        Assert.False(Active(M));
        Assert.NotNull(Saved.currentPasMission);
        // The mission clock does not run before the first departure, and after one stop cycle
        // about 5 s are counted in 5 s.
        Run("wait 5");
        Assert.Equal(0, mission.timeFromBegin);
        Stop();
        Run(OpenDoors, CloseDoors);
        Leave();
        Run("wait 5");
        Assert.InRange(mission.timeFromBegin, 4, 6);
    }

    [Fact]
    public void PasJobsListsSchedulesAndSelectsByItsOwnRules() {
        Play();
        // Flag 3 makes four missions, and the second is Norton's, whose schedule has five rows.
        PlayerPrefs.SetInt("FirstPasMission", 3);
        Open("PasJobs");
        const string P = "/Canvas/PasJobs/";
        Assert.Equal(4, Go(P + "missionsListContainer").transform.childCount);
        Run("click " + P + "missionsListContainer/PasJobsItem(Clone)[1]");
        Assert.Equal(5, Go(P + "jobScheludeContainer").transform.childCount);
        // The first two schedule rows are each name, time and distance.
        Assert.Equal(new[] { "Norton", "00:00", "0.0 km", "Oakley", "02:30", "2.0 km" }, Items(P + "jobScheludeContainer").Take(6));
        PasMission norton = Profile.pasMissions[1];
        Profile.CurrentMissions.Add(new MissionSlot());
        // The second fix couples four coaches, for five passenger cars, and sets a current
        // mission; the third clears it, leaving only confirmation.
        Assert.Equal(new[] { "I'm stuck in a Russian qa sweatshop, send help!", "You need 5 Passenger cars to be able to pick this mission",
            "Programmers couldn't be arsed to implement this one, but tap cancel anyway.", "Do you want to pick the selected mission?" }, Rules("click " + P + "Select",
            () => Profile.CurrentMissions.Clear(), () => { for (int i = 0; i < 4; i++) AddWagon("Coach"); Profile.currentPasMission = Profile.pasMissions[0]; }, () => Profile.currentPasMission = null));
        // Here the confirming button is the second Button clone in the modal.
        Run(Yes + "[1]");
        Assert.Same(norton, Current);
        // Norton starts with comfort 100 and is bound to all five wagons.
        Assert.Equal(100, norton.comfort);
        Assert.Equal(5, Profile.playerWagons.Count(w => ((PlayerWagon)w).pasMission == norton));
        Assert.True(Active(S + "Norton/Platform(Clone)"));
    }

    [Fact]
    public void StationStopRecordsArrivalAdvancesAndLeavesStationMode() {
        Play();
        int on = 0, off = 0;
        var doors = new List<string>();
        TrainEvents.OnStationModeEnable += () => on++;
        TrainEvents.OnStationModeDisable += () => off++;
        TrainEvents.OnDoorOpen += (l, r) => doors.Add("open " + l + r);
        TrainEvents.OnDoorClose += (l, r) => doors.Add("close " + l + r);
        PickPasMission();
        PasMission m = Current;
        // The station trigger alone enables station mode once and shows the tutorial popup.
        Run(T + "LocoEnterStationTrigger");
        Assert.Equal(1, on);
        Assert.StartsWith("YOU ARE AT THE STATION", Text("/Canvas/Tutorial/Popup/Text"));
        Run(OpenDoors, CloseDoors, "wait 1.4");
        // The event arguments are left and right, so only the right doors open and close.
        Assert.Equal(new[] { "open FalseTrue", "close FalseTrue" }, doors);
        // After closing and 1.4 s the first stop is reached, the index advances and Vale's
        // platform appears.
        Assert.True(m.missionElements[0].reached);
        Assert.Equal(1, m.currentElementIndex);
        Assert.True(Active(S + "Vale/Platform(Clone)"));
        Assert.Equal(0, off);
        // Station mode is disabled between 1.4 s and 1.6 s after closing.
        Run("wait 0.2");
        Assert.Equal(1, off);
        Run("wait 3");
        // Vale has no passengers until the train stops there.
        Assert.Empty(Go(S + "Vale").GetComponentsInChildren<HumanUI>());
        Leave();
        // Scheduling the next stop at 1 s makes the arrival late.
        m.missionElements[1].scheduledTime = 1;
        Run("wait 4");
        Stop();
        Run("wait 3");
        Assert.Equal(3, Tspm.leavingPassengersCounter);
        int t = m.timeFromBegin;
        // A second open only logs an error; the arrival time comes from the first open.
        Run(OpenDoors, "wait 2", OpenDoors);
        PasMissionElement e = m.missionElements[1];
        Assert.Contains("Error: Doors already opened!!!", Log);
        Assert.InRange(e.arrivalTime, t, t + 1);
        // Lateness is arrival minus the scheduled 1 s.
        Assert.Equal(e.arrivalTime - 1, e.late);
        // The three leaving passengers remain at 17.5 s and are all gone one second later.
        Run("wait 17.5");
        Assert.Equal(3, Tspm.leavingPassengersCounter);
        Run("wait 1");
        Assert.Equal(0, Tspm.leavingPassengersCounter);
        // A second close logs an error, and the index moves on to 2.
        Run(CloseDoors, CloseDoors);
        Assert.Contains("Error: Doors already closed!!!", Log);
        Assert.Equal(2, m.currentElementIndex);
    }

    [Fact]
    public void BrakingPastTheFirstStationCostsComfort() {
        Play();
        var changed = new List<float>();
        TrainEvents.OnComfortChanged += changed.Add;
        PickPasMission();
        PasMission m = Current;
        // Speed, brake and brake efficiency; the comfort lost in the next second (50 physics steps).
        float Loss(string speed, string brake, string efficiency = "1") {
            Run("set /Train TrainEngine.currentSpeed " + speed, "call /GameController HUDEvents.BrakeServiceValueChange " + brake, "set /Train TrainEngine.damageBrakesEfficiency " + efficiency);
            float before = m.comfort;
            Run("wait 1");
            return before - m.comfort;
        }
        // Before the first station is passed, braking costs nothing.
        Assert.Equal(0f, Loss("5", "0.8"));
        Stop();
        Run(OpenDoors, CloseDoors);
        Leave();
        // Speed 5 with brake 0.8 loses 0.08 per step, so 4 over 50 steps.
        Assert.Equal(4f, Loss("5", "0.8"), 3);
        // Brake 0.7, or speed 2.3 with brake 0.8, costs nothing.
        Assert.Equal(0f, Loss("5", "0.7"));
        Assert.Equal(0f, Loss("2.3", "0.8"));
        // Reversing at −3 with efficiency 0.59 costs nothing, while −2.4 with efficiency 0.6 loses
        // 50 × 0.9 × 0.1 × 0.6 = 2.7.
        Assert.Equal(0f, Loss("-3", "0.9", "0.59"));
        Assert.Equal(50 * 0.9f * 0.1f * 0.6f, Loss("-2.4", "0.9", "0.6"), 3);
        Profile.perks["Comfort"] = 2;
        // Comfort perk level 2 scales the loss by 0.8: 4 becomes 3.2.
        Assert.Equal(50 * 0.08f * 0.8f, Loss("5", "0.8"), 3);
        // Comfort is clamped at 0, and the changed event reports 0.
        m.comfort = 0.05f;
        Run("wait 0.1");
        Assert.Equal(0, m.comfort);
        Assert.Equal(0, changed.Last());
        TrainEvents.OnComfortChanged -= changed.Add;
    }

    [Fact]
    public void LastDepartureCompletesPaysAndResets() {
        Play();
        // Perk level 2 adds 20%: the 400 profit pays 480.
        Profile.perks["TransportPassengers"] = 2;
        int coins = Profile.profileData.coins;
        PasMission done = null;
        GameEvents.OnPasMissionCompleted += x => done = x;
        PickPasMission();
        PasMission m = Current;
        List<PasMissionElement> elements = m.missionElements;
        // Scheduling the second stop at 0 makes total lateness positive.
        elements[1].scheduledTime = 0;
        // Four stop cycles cover every stop of the first route.
        for (int i = 0; i < 4; i++) {
            Stop();
            Run("wait 3", OpenDoors, CloseDoors);
            Leave();
            Run("wait 2");
        }
        Assert.Same(m, done);
        Assert.DoesNotContain("Exception", Log);
        Assert.Equal(coins + 480, Profile.profileData.coins);
        Assert.True(elements.Sum(e => e.late) > 0);
        Assert.Equal(TimeUtils.FormatTime1(elements.Sum(e => e.late)), Text("/Canvas/PasMissionCompleted/LateValueUI"));
        Assert.Equal("6 km", Text("/Canvas/PasMissionCompleted/DistanceValueUI"));
        Assert.Equal("4", Text("/Canvas/PasMissionCompleted/StationsCountValueUI"));
        // Visiting the Profile panel and going back keeps the completion panel open.
        Open("Profile");
        Run("click /Canvas/Profile/Back");
        Assert.True(Active("/Canvas/PasMissionCompleted"));
        // Completion clears the mission from the profile and wagon, resets its elements and
        // passengers, sets the flag to 3 and saves.
        Assert.Null(Current);
        Assert.Null(((PlayerWagon)Profile.playerWagons[0]).pasMission);
        Assert.Equal(0, m.currentElementIndex);
        Assert.DoesNotContain(m.missionElements, e => e.reached);
        Assert.Empty(Humans);
        Assert.False(Active(S + "Thornby/Platform(Clone)"));
        Assert.Equal(3, Flag);
        Assert.Null(Saved.currentPasMission);
        Assert.Equal(coins + 480, Saved.profileData.coins);
    }

    [Fact]
    public void SpawnerRangesAndMissingSex() {
        Play();
        NPCSpawner npc = Find<NPCSpawner>("/NPCSpawner");
        // Across 200 spawns, the x and z offsets each take all of 0 to 3, and y and w always
        // cancel.
        Vector4[] offsets = Enumerable.Range(0, 200).Select(i => npc.InstantiateNPC(Vector3.zero, Quaternion.identity))
            .Select(g => g.GetComponentInChildren<SkinnedMeshRenderer>().material.GetVector("_Offset")).ToArray();
        Assert.Equal(new float[] { 0, 1, 2, 3 }, offsets.Select(v => v.x).Distinct().OrderBy(x => x));
        Assert.Equal(new float[] { 0, 1, 2, 3 }, offsets.Select(v => v.z).Distinct().OrderBy(x => x));
        Assert.All(offsets, v => Assert.Equal(0, v.y + v.w));
        // With both lists cleared, each of 20 spawns returns null, and both errors are logged.
        npc.malePrefabs.Clear();
        npc.femaleTextures.Clear();
        Assert.All(Enumerable.Range(0, 20), i => Assert.Null(npc.InstantiateNPC(Vector3.zero, Quaternion.identity)));
        Assert.Contains("Error: NPC: No male prefabs", Log);
        Assert.Contains("Error: NPC: No female textures", Log);
    }

    [Fact]
    public void PassengersBoardAndLeaveAlongTheirWaypoints() {
        Play();
        PickPasMission();
        Stop();
        Run("wait 3");
        const string P = S + "Westbury/Platform(Clone)/";
        // Stopping at Westbury spawns three waiting passengers.
        Assert.Equal(3, Go(S + "Westbury").GetComponentsInChildren<HumanUI>().Length);
        Assert.Same(Go(P + "Doors"), Tspm.ComingPassengerWayPointsContainer);
        Assert.Contains(Go(P + "Leave"), Tspm.LeavingPassengerWayPointsContainer.GetComponent<HumanWayPoint>().nextWayPoints);
        var passed = new List<float>();
        // Polls at most 150 × 0.2 s for three passengers leaving the Gate waypoint, which the next
        // check expects about 2 s apart.
        for (int i = 0; i < 150 && passed.Count < 3; i++) {
            int before = Humans.Count(h => h.waypoint.name == "Gate");
            Run("wait 0.2");
            if (Humans.Count(h => h.waypoint.name == "Gate") < before) passed.Add(Time.time);
        }
        Assert.Equal(3, passed.Count);
        Assert.All(passed.Skip(1).Zip(passed, (a, b) => a - b), d => Assert.InRange(d, 1.7f, 2.3f));
        // Passengers still wait while the doors are shut.
        Run("wait 5");
        Assert.Equal(3, Humans.Length);
        Run(OpenDoors);
        // Opening the doors links the Wait waypoint to Doors, and within 15 s everyone has
        // boarded.
        Assert.Equal(new[] { Go(P + "Doors") }, Go(P + "Wait").GetComponent<HumanWayPoint>().nextWayPoints);
        Run("wait 15");
        Assert.Empty(Humans);
        Run(CloseDoors);
        Leave();
        Stop();
        Run("wait 3");
        // At the next stop three leaving passengers stand still until the doors open.
        HumanUI[] leaving = Humans.Where(h => h.passengerType == HumanUI.PassengerType.leaving).ToArray();
        Assert.Equal(3, leaving.Length);
        Vector3[] at = leaving.Select(h => h.transform.position).ToArray();
        Run("wait 5");
        Assert.Equal(at, leaving.Select(h => h.transform.position));
        // Doors opened for 6 s and then closed leave those passengers alive and stopped again;
        // reopened for 25 s, they are all gone.
        Run(OpenDoors, "wait 6", CloseDoors, "wait 2.1");
        Assert.DoesNotContain(leaving, h => h == null);
        at = leaving.Select(h => h.transform.position).ToArray();
        Run("wait 3");
        Assert.Equal(at, leaving.Select(h => h.transform.position));
        Run(OpenDoors, "wait 25");
        Assert.DoesNotContain(leaving, h => h != null);
    }

    [Fact]
    public void ReconfigureAndCancelRemovePassengers() {
        Play();
        PickPasMission();
        Stop();
        // A false trigger activation keeps the waiting passengers, and true removes them.
        Run("wait 3", "call /GameController GameEvents.LocoTriggerActivated false");
        Assert.Equal(3, Humans.Length);
        Run("call /GameController GameEvents.LocoTriggerActivated true");
        Assert.Empty(Humans);
        Run(OpenDoors, CloseDoors);
        Leave();
        Stop();
        Run("wait 3");
        Assert.Equal(3, Tspm.leavingPassengersCounter);
        // Cancelling clears both the people shown and the leaving counter.
        Current.CancelMission();
        Run("wait 0.1");
        Assert.Empty(Humans);
        Assert.Equal(0, Tspm.leavingPassengersCounter);
    }

    [Fact]
    public void OnlyDoorsFacingTheComingContainerOpenAndTestDoorKeys() {
        Play();
        AddWagon("Coach");
        Profile.playerSquad.squadChanged = true;
        PickPasMission();
        // Shifting the train places the side facing the coming container so that only the second
        // door opens.
        Find<Transform>("/Train").position = new Vector3(0, 0, 10);
        Stop();
        var events = new List<string>();
        TrainEvents.OnDoorOpen += (l, r) => events.Add("open " + l + r);
        TrainEvents.OnDoorClose += (l, r) => events.Add("close " + l + r);
        Animator[] anims = Go("/Train").GetComponentsInChildren<WagonDoor>().Select(d => d.GetComponent<Animator>()).ToArray();
        Assert.Equal(2, anims.Length);
        // Key O opens the doors and key P closes them.
        Run("key O");
        Assert.Equal(new[] { false, true }, anims.Select(a => a.GetBool("Open")));
        Run("key P");
        Assert.False(anims[1].GetBool("Open"));
        Assert.Equal(new[] { "open TrueTrue", "close TrueTrue" }, events);
    }

    // From the pause panel: a plain Yes at the first station, the fine (perk-reduced) past it.
    [Fact]
    public void CancelChargesThePenaltyPastTheFirstStationOnly() {
        Play();
        // Fines perk level 2 is in effect, and the penalty past the first station is 80.
        Profile.perks["Fines"] = 2;
        int coins = Profile.profileData.coins;
        PasMission cancelled = null;
        GameEvents.OnCancelPasMission += x => cancelled = x;
        PickPasMission();
        PasMission m = Current;
        Open("Pause");
        // Before the first station is passed, cancelling shows no price, and No keeps the mission.
        Run("click /Canvas/Pause/Cancel");
        Assert.False(Active(Price));
        Run(No, "click /Canvas/Pause/Resume");
        Stop();
        Run(OpenDoors, CloseDoors);
        Leave();
        Open("Pause");
        Run("click /Canvas/Pause/Cancel");
        Assert.Equal("80", Text(Price));
        Run(PricedYes);
        Assert.Same(m, cancelled);
        Assert.Equal(coins - 80, Profile.profileData.coins);
        Assert.Null(Current);
        Assert.Null(((PlayerWagon)Profile.playerWagons[0]).pasMission);
        // Cancelling resets the mission's index, unbinds the wagon and saves without it.
        Assert.Equal(0, m.currentElementIndex);
        Assert.Null(Saved.currentPasMission);
        Assert.True(Active("/Canvas/Pause/noMissionsContainer"));
    }

    // Cancelled before it is done, the first mission is offered again, after a relaunch too.
    [Fact]
    public void CancellingTheFirstMissionOffersTheFirstRouteAgain() {
        Play();
        PickPasMission();
        Open("Pause");
        // No price is shown yet, so a plain Yes confirms.
        Run("click /Canvas/Pause/Cancel", Yes);
        Relaunch();
        Open("Missions");
        // After the relaunch the first route is offered again, and picking it sets the flag back
        // to 2.
        Assert.Equal(new[] { "Westbury", "Thornby", "400", "6 km" }, Items(M + "List"));
        Run(C + "List/MissionPasItem(Clone)", C + "Select", Yes);
        Assert.Equal("Route1", Current.route.name);
        Assert.Equal(2, Flag);
    }
}
