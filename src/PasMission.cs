using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalnovio;

[Serializable]
public class PasMission
{
    public PasRouteObject route;
    public List<PasMissionElement> missionElements = new List<PasMissionElement>();
    public float comfort = 100;
    public int timeFromBegin;
    public int currentElementIndex;
    [NonSerialized]
    GameObject platformTrigger;
    [NonSerialized]
    bool passengersSpawned;
    // After a departure the next stop's passengers wait until the loco has left the old station's trigger.
    [NonSerialized]
    bool departing;

    public PasMission() {}

    public PasMission(PasRouteObject route)
    {
        this.route = route;
    }

    PasMissionElement Current { get { return missionElements[currentElementIndex]; } }

    public void Init()
    {
        missionElements = new List<PasMissionElement>();
        int last = route.stations.Count - 1;
        for (int i = 0; i <= last; i++) {
            PasMissionElement e = new PasMissionElement();
            e.station = route.stations[i];
            e.distance = i > 0 && i < route.distances.Count ? route.distances[i] : 0;
            e.scheduledTime = i < route.times.Count ? route.times[i] : 0;
            e.passengersIn = i < last ? route.passengers : 0;
            e.passengersOut = i > 0 ? route.passengers : 0;
            missionElements.Add(e);
        }
        currentElementIndex = 0;
        timeFromBegin = 0;
        comfort = 100;
        RemoveTrigger();
        SetRelativeDistances();
    }

    public bool IsFirstStation()
    {
        return currentElementIndex == 0;
    }

    GameObject StationGO(PasMissionElement e)
    {
        if (e.stationGO == null && TrainStationPassengersManager.Instance != null) {
            e.stationGO = TrainStationPassengersManager.Instance.GetStationGO(e.station);
        }
        return e.stationGO;
    }

    public void SetStationsGO()
    {
        foreach (PasMissionElement e in missionElements) {
            StationGO(e);
        }
    }

    void RemoveTrigger()
    {
        if (platformTrigger != null) {
            UnityEngine.Object.Destroy(platformTrigger);
        }
        platformTrigger = null;
    }

    public void SelectPlatform()
    {
        RemoveTrigger();
        passengersSpawned = departing = false;
        TrainStationPassengersManager tspm = TrainStationPassengersManager.Instance;
        GameObject station = StationGO(Current);
        if (station == null) {
            return;
        }
        if (tspm.pasStationTriggerPrefab == null) {
            Debug.LogError("SelectPlatform: no pasStationTriggerPrefab");
            return;
        }
        platformTrigger = UnityEngine.Object.Instantiate(tspm.pasStationTriggerPrefab, station.transform.position, station.transform.rotation, station.transform);
    }

    // Spawns the stop's passengers once, the first time it runs with the loco in the station trigger.
    public void PlatformActivator()
    {
        TrainStationPassengersManager tspm = TrainStationPassengersManager.Instance;
        if (tspm != null && !tspm.locoInTrigger) {
            departing = false;
        }
        if (passengersSpawned || departing || tspm == null || !tspm.locoInTrigger || NPCSpawner.Instance == null) {
            return;
        }
        passengersSpawned = true;
        PasMissionElement e = Current;
        GameObject station = StationGO(e);
        List<HumanWayPoint> spawners = station == null ? new List<HumanWayPoint>()
            : station.GetComponentsInChildren<HumanWayPoint>().Where(w => w.wayPointType == HumanWayPoint.WayPointType.Spawner).ToList();
        for (int i = 0; i < e.passengersIn && spawners.Count > 0; i++) {
            HumanWayPoint spawner = spawners[i % spawners.Count];
            SpawnPassenger(spawner.transform, HumanUI.PassengerType.coming, spawner.GetNextWayPoint());
        }
        GameObject coming = tspm.ComingPassengerWayPointsContainer;
        for (int i = 0; i < e.passengersOut && coming != null; i++) {
            if (SpawnPassenger(coming.transform, HumanUI.PassengerType.leaving, null)) {
                tspm.RegisterLeavingPassenger();
            }
        }
    }

    bool SpawnPassenger(Transform at, HumanUI.PassengerType type, GameObject waypoint)
    {
        GameObject npc = NPCSpawner.Instance.InstantiateNPC(at.position, at.rotation);
        HumanUI human = npc == null ? null : npc.GetComponent<HumanUI>();
        if (human == null) {
            return false;
        }
        human.passengerType = type;
        human.waypoint = waypoint;
        return true;
    }

    public void TrainArrived()
    {
        PasMissionElement e = Current;
        if (e.reached) {
            return;
        }
        e.reached = true;
        e.arrivalTime = timeFromBegin;
        e.late = Mathf.Max(0, e.arrivalTime - e.scheduledTime);
    }

    public void NextMissionElement()
    {
        if (currentElementIndex < missionElements.Count - 1) {
            currentElementIndex++;
            Singleton<GameEvents>.Instance.PasMissionElementChange(this);
            SelectPlatform();
            if (TrainStationPassengersManager.Instance != null && TrainStationPassengersManager.Instance.locoInTrigger) {
                departing = true;
                TrainEvents.OnLocoExitStationTrigger -= LocoLeftStation;
                TrainEvents.OnLocoExitStationTrigger += LocoLeftStation;
            }
            return;
        }
        Profile profile = Singleton<GameController>.Instance.currentProfile;
        profile.profileData.coins += GetProfit();
        Singleton<GameEvents>.Instance.PasMissionCompleted(this);
        // The first mission done, the next Missions list is built from every route.
        if (PlayerPrefs.GetInt("FirstPasMission") == 2) {
            PlayerPrefs.SetInt("FirstPasMission", 3);
        }
        if (PanelsManager.Instance != null) {
            PanelsManager.Instance.Open(PanelsManager.Instance.GetPanelById("PasMissionCompleted"), new Dictionary<string, object> { { "misja", this } });
        }
        Release(profile);
    }

    void LocoLeftStation()
    {
        departing = false;
        TrainEvents.OnLocoExitStationTrigger -= LocoLeftStation;
    }

    public void CancelMission()
    {
        Profile profile = Singleton<GameController>.Instance.currentProfile;
        profile.profileData.coins -= GetPenalty();
        Singleton<GameEvents>.Instance.CancelPasMission(this);
        Release(profile);
    }

    // Clears the mission from the profile and the cars and resets it, so it can be picked again.
    void Release(Profile profile)
    {
        profile.currentPasMission = null;
        foreach (PlayerWagon wagon in profile.playerWagons.Concat(profile.playerSquad.playerRailVehicles).OfType<PlayerWagon>()) {
            wagon.pasMission = null;
        }
        Init();
        Profiles.GetInstance().SaveProfile(profile, Profiles.SaveType.AUTOSAVE);
    }

    public List<IMissionPointObject> GetPasStationObjects()
    {
        return missionElements.Select(e => (IMissionPointObject)e.station).ToList();
    }

    public PasMissionPointObject GetFirstMissionPointSO()
    {
        return missionElements.Count > 0 ? missionElements[0].station : null;
    }

    public string GetFirstSationName()
    {
        return missionElements[0].station.stationName;
    }

    public string GetLastSationName()
    {
        return missionElements[missionElements.Count - 1].station.stationName;
    }

    public float GetTotalMissionDistance()
    {
        return missionElements.Sum(e => e.distance);
    }

    public int GetProfit()
    {
        PerksManager perks = Singleton<PerksManager>.Instance;
        return Mathf.RoundToInt(route.profit * (perks != null ? perks.GetPassengerBonusFactor() : 1f));
    }

    public int GetTotalMissionLate()
    {
        return missionElements.Sum(e => e.late);
    }

    // Distance from the start to the last station reached (the first one counts as reached).
    float CoveredDistance()
    {
        int passed = currentElementIndex - (missionElements.Count > 0 && Current.reached ? 0 : 1);
        return missionElements.Take(passed + 1).Sum(e => e.distance);
    }

    public float GetDistanceProgress()
    {
        float total = GetTotalMissionDistance();
        return total > 0 ? Mathf.Clamp01(CoveredDistance() / total) : 0;
    }

    // Distance of each station from the last station reached; negative for the ones behind.
    public void SetRelativeDistances()
    {
        float covered = CoveredDistance(), sum = 0;
        foreach (PasMissionElement e in missionElements) {
            sum += e.distance;
            e.relativeDistance = sum - covered;
        }
    }

    public int GetPenalty()
    {
        if (IsFirstStation()) {
            return 0;
        }
        PerksManager perks = Singleton<PerksManager>.Instance;
        return Mathf.RoundToInt(route.profit * 0.25f * (perks != null ? perks.GetFinesFactor() : 1f));
    }

    public bool DoesPlayerHaveWagons()
    {
        return Singleton<GameController>.Instance.currentProfile.playerWagons.Any(v => v.IsPasWagon());
    }
}
