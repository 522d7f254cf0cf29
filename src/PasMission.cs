/*
 * Runs one passenger route as a list of stops that Init builds from a PasRouteObject.
 * NextMissionElement moves to the next stop, and SelectPlatform places that stop's trigger.
 * PlatformActivator spawns the stop's passengers once the loco is inside, and TrainArrived records
 * the arrival and lateness. The last NextMissionElement pays the profit. Completion and
 * CancelMission both end in Release, which detaches the mission, resets it with Init and
 * autosaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalnovio;

[Serializable]
public class PasMission {
    public PasRouteObject route;
    public List<PasMissionElement> missionElements = new List<PasMissionElement>();
    public float comfort = 100;
    /// <summary>
    /// Same clock as scheduledTime; TrainArrived compares the two to get lateness.
    /// </summary>
    public int timeFromBegin;
    /// <summary>
    /// Current indexes missionElements with this value unchecked, so Init must have built the stops
    /// first.
    /// </summary>
    public int currentElementIndex;
    // Every platform placed in this run: its passengers may still walk its waypoints after the train left.
    [NonSerialized]
    List<GameObject> platforms = new List<GameObject>();
    [NonSerialized]
    bool passengersSpawned;
    // Set when the doors close with the loco still in the old station's trigger: the next stop's
    // passengers wait until it has left.
    [NonSerialized]
    bool departing;

    public PasMission() {
    }

    public PasMission(PasRouteObject route) {
        this.route = route;
    }

    PasMissionElement Current {
        get {
            return missionElements[currentElementIndex];
        }
    }

    /// <summary>
    /// Rebuilds every stop from the route, so its distances and times lists must be at least as
    /// long as stations.
    /// </summary>
    public void Init() {
        missionElements = new List<PasMissionElement>();
        int last = route.stations.Count - 1;
        for (int i = 0; i <= last; i++) {
            PasMissionElement e = new PasMissionElement();
            e.station = route.stations[i];
            e.distance = route.distances[i];
            e.scheduledTime = route.times[i];
            // The last stop boards no one and the first lets no one off: with 3 stations and 10
            // passengers, boarding is 10, 10, 0 and leaving 0, 10, 10.
            e.passengersIn = i < last ? route.passengers : 0;
            e.passengersOut = i > 0 ? route.passengers : 0;
            missionElements.Add(e);
        }
        currentElementIndex = 0;
        timeFromBegin = 0;
        comfort = 100;
        // Platform triggers placed in the previous run are destroyed before the list is emptied.
        platforms.ForEach(UnityEngine.Object.Destroy);
        platforms.Clear();
        // After the reset CoveredDistance is 0 (passed is -1, so no stop is summed), and each
        // relativeDistance is its cumulative distance from the start.
        SetRelativeDistances();
    }

    public bool IsFirstStation() {
        return currentElementIndex == 0;
    }

    /// <summary>
    /// Looks the station object up once and caches it on the element; the cache is not serialized.
    /// </summary>
    GameObject StationGO(PasMissionElement e) {
        if (e.stationGO == null) {
            e.stationGO = TrainStationPassengersManager.Instance.GetStationGO(e.station);
        }
        return e.stationGO;
    }

    public void SetStationsGO() {
        missionElements.ForEach(e => StationGO(e));
    }

    /// <summary>
    /// Each call clears the spawn flag and adds a new trigger under the current station;
    /// PlatformActivator uses the last one added.
    /// </summary>
    public void SelectPlatform() {
        passengersSpawned = false;
        Transform station = StationGO(Current).transform;
        platforms.Add(UnityEngine.Object.Instantiate(TrainStationPassengersManager.Instance.pasStationTriggerPrefab, station.position, station.rotation, station));
    }

    // Spawns the stop's passengers once, the first time it runs with the loco in the station trigger.
    public void PlatformActivator() {
        TrainStationPassengersManager tspm = TrainStationPassengersManager.Instance;
        // Returns early if passengers are already spawned, the train is still leaving the previous
        // trigger, or no loco is inside, so repeated calls spawn once per platform.
        if (passengersSpawned || departing || !tspm.locoInTrigger) {
            return;
        }
        passengersSpawned = true;
        PasMissionElement e = Current;
        Transform platform = platforms.Last().transform;
        List<HumanWayPoint> spawners = StationGO(e).GetComponentsInChildren<HumanWayPoint>().Where(w => w.wayPointType == HumanWayPoint.WayPointType.Spawner).ToList();
        for (int i = 0; i < e.passengersIn; i++) {
            // Boarding passengers are dealt round-robin over the Spawner waypoints: 5 passengers
            // on 2 spawners use 0, 1, 0, 1, 0.
            HumanWayPoint spawner = spawners[i % spawners.Count];
            SpawnPassenger(spawner.transform, platform, HumanUI.PassengerType.coming, spawner.GetNextWayPoint());
        }
        for (int i = 0; i < e.passengersOut; i++) {
            // Every leaving passenger starts at the coming-passenger waypoint container, and only
            // those actually spawned are registered.
            if (SpawnPassenger(tspm.ComingPassengerWayPointsContainer.transform, platform, HumanUI.PassengerType.leaving, null)) {
                tspm.RegisterLeavingPassenger();
            }
        }
    }

    bool SpawnPassenger(Transform at, Transform platform, HumanUI.PassengerType type, GameObject waypoint) {
        GameObject npc = NPCSpawner.Instance.InstantiateNPC(at.position, at.rotation, platform);
        // A null NPC makes this return false with nothing set on it.
        if (npc == null) {
            return false;
        }
        HumanUI human = npc.GetComponent<HumanUI>();
        human.passengerType = type;
        human.waypoint = waypoint;
        return true;
    }

    public void TrainArrived() {
        PasMissionElement e = Current;
        // Only the first arrival at a stop is recorded; later calls keep its times.
        if (e.reached) {
            return;
        }
        e.reached = true;
        e.arrivalTime = timeFromBegin;
        // Lateness never goes negative: arriving at 250 for 300 scheduled records 0, arriving at
        // 340 records 40.
        e.late = Mathf.Max(0, e.arrivalTime - e.scheduledTime);
    }

    public void NextMissionElement() {
        Profile profile = Singleton<GameController>.Instance.currentProfile;
        if (currentElementIndex < missionElements.Count - 1) {
            currentElementIndex++;
            Singleton<GameEvents>.Instance.PasMissionElementChange(this);
            SelectPlatform();
            // With the loco still in the station trigger, departing holds back the next stop's
            // passengers until the exit event clears it.
            if (TrainStationPassengersManager.Instance.locoInTrigger) {
                departing = true;
                // Removing the handler before adding it keeps one subscription if this runs again
                // before the loco leaves.
                TrainEvents.OnLocoExitStationTrigger -= LocoLeftStation;
                TrainEvents.OnLocoExitStationTrigger += LocoLeftStation;
            }
            return;
        }
        // Past the last stop, the route's profit scaled by the passenger perk factor is added to
        // the coins.
        profile.profileData.coins += GetProfit();
        Singleton<GameEvents>.Instance.PasMissionCompleted(this);
        // The first mission done, the next Missions list is built from every route.
        if (PlayerPrefs.GetInt("FirstPasMission") == 2) {
            PlayerPrefs.SetInt("FirstPasMission", 3);
        }
        // The panel opens before Release, so it sees the finished stops before Init resets them.
        PanelsManager.Instance.Open(PanelsManager.Instance.GetPanelById("PasMissionCompleted"), new Dictionary<string, object> { { "misja", this } });
        Release(profile);
    }

    void LocoLeftStation() {
        departing = false;
        // The handler unsubscribes itself, so a single exit clears departing once.
        TrainEvents.OnLocoExitStationTrigger -= LocoLeftStation;
    }

    public void CancelMission() {
        Profile profile = Singleton<GameController>.Instance.currentProfile;
        profile.profileData.coins -= GetPenalty();
        Singleton<GameEvents>.Instance.CancelPasMission(this);
        // The first mission cancelled, Missions offers the first route again.
        if (PlayerPrefs.GetInt("FirstPasMission") == 2) {
            PlayerPrefs.SetInt("FirstPasMission", 1);
        }
        Release(profile);
    }

    // Clears the mission from the profile and the cars and resets it, so it can be picked again.
    void Release(Profile profile) {
        profile.currentPasMission = null;
        // Every player wagon loses its pasMission link, not only wagons tied to this mission.
        foreach (PlayerWagon wagon in profile.playerWagons) {
            wagon.pasMission = null;
        }
        // Init clears arrivals, lateness and platforms so the same object can be picked again; the
        // save comes after the reset.
        Init();
        Profiles.GetInstance().SaveProfile(profile, Profiles.SaveType.AUTOSAVE);
    }

    public List<IMissionPointObject> GetPasStationObjects() {
        return missionElements.Select(e => (IMissionPointObject)e.station).ToList();
    }

    public PasMissionPointObject GetFirstMissionPointSO() {
        return missionElements[0].station;
    }

    public string GetFirstSationName() {
        return missionElements[0].station.stationName;
    }

    public string GetLastSationName() {
        return missionElements.Last().station.stationName;
    }

    public float GetTotalMissionDistance() {
        return missionElements.Sum(e => e.distance);
    }

    public int GetProfit() {
        return Mathf.RoundToInt(route.profit * Singleton<PerksManager>.Instance.GetPassengerBonusFactor());
    }

    public int GetTotalMissionLate() {
        return missionElements.Sum(e => e.late);
    }

    // Distance from the start to the last station reached (the first one counts as reached).
    float CoveredDistance() {
        // If the current stop is not yet reached, the previous one is the last reached: index 2
        // unreached gives passed 1 and sums the first two distances.
        int passed = currentElementIndex - (Current.reached ? 0 : 1);
        return missionElements.Take(passed + 1).Sum(e => e.distance);
    }

    public float GetDistanceProgress() {
        // Covered over total: distances 0, 3000 and 2000 with the second stop reached give 3000 /
        // 5000 = 0.6.
        return Mathf.Clamp01(CoveredDistance() / GetTotalMissionDistance());
    }

    // Distance of each station from the last station reached; negative for the ones behind.
    public void SetRelativeDistances() {
        float covered = CoveredDistance(), sum = 0;
        foreach (PasMissionElement e in missionElements) {
            sum += e.distance;
            // With distances 0, 3000, 2000 and 3000 covered, the values are -3000, 0 and 2000.
            e.relativeDistance = sum - covered;
        }
    }

    public int GetPenalty() {
        // Cancelling before leaving the first stop costs nothing.
        if (IsFirstStation()) {
            return 0;
        }
        // A quarter of the route's base profit, scaled by the fines factor: profit 400 at factor 1
        // costs 100.
        return Mathf.RoundToInt(route.profit * 0.25f * Singleton<PerksManager>.Instance.GetFinesFactor());
    }

    public bool DoesPlayerHaveWagons() {
        // Any passenger wagon the player owns counts, connected or not.
        return Singleton<GameController>.Instance.currentProfile.playerWagons.Any(v => v.IsPasWagon());
    }
}
