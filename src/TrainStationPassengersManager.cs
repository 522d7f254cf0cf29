/*
 * Runs the station side of passenger missions for the player's train. It tracks whether the loco
 * is moving and whether it is inside a station trigger through TrainEvents, and turns station mode
 * on when the loco is stopped inside a trigger. OpenDoors and CloseDoors send door events for the
 * configured side and move the current passenger mission forward; closing also turns station mode
 * off 1.5 s later. It builds the profile's mission list, selects a mission, polls stations every 3
 * s and counts mission seconds. FixedUpdate drains mission comfort under hard braking at speed,
 * and the class also holds the waypoint containers passengers walk through.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrainStationPassengersManager : MonoBehaviour
{

    /// <summary>
    /// Cached scene instance. The getter fills it through FindObjectOfType when it is null, so
    /// access before Awake still finds the scene copy; it stays null if no manager exists.
    /// </summary>
    private static TrainStationPassengersManager instance = null;

    public static TrainStationPassengersManager Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }
            else
            {
                instance = FindObjectOfType<TrainStationPassengersManager>();
                return instance;
            }
        }
    }

    public GameObject pasStationTriggerPrefab;
    /// <summary>
    /// Picks the flag pair sent with door events: true sends (true, false) and false sends (false,
    /// true).
    /// </summary>
    public bool doorSideLeft;

    public GameObject LeavingPassengerWayPointsContainer;
    public GameObject ComingPassengerWayPointsContainer;
    /// <summary>
    /// Raised and lowered by the Register/Unregister calls, and forced back to 0 by the
    /// clock-protection coroutine 20 s after the doors open, unless the doors close first.
    /// </summary>
    public int leavingPassengersCounter = 0;


	public List<PasMapMissionPoint> pasMapMissionPoints;


    public PasRouteObject firstPasRoute;

    /// <summary>
    /// Set only when OnPlayerTrainSpawn fires; while it is null, FixedUpdate applies no comfort
    /// loss.
    /// </summary>
    TrainPseudoPhysic trainPseudoPhysic;
    bool locoIsMoving = false;
    /// <summary>
    /// Together with locoIsMoving this gates StationModeEnableDisable: station mode turns on only
    /// when this is true and the loco is not moving.
    /// </summary>
    public bool locoInTrigger = false;
    /// <summary>
    /// Makes OpenDoors and CloseDoors alternate; a repeated call logs an error and changes nothing.
    /// </summary>
    bool doorOpened = false;
    

    void Awake()
    {
        // A second manager destroys its whole GameObject, so the first registered instance stays.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }
    }

   

    public void RegisterLeavingPassenger()
    {
        leavingPassengersCounter++;
    }

    public void UnregisterLeavingPassenger()
    {
        leavingPassengersCounter--;
    }
    
    

    void Start()
    {
        // Keeps only child points whose mission point is in the GameController's
        // pasMissionPointList. GetNearestPasMissionPoint searches this filtered list, while
        // GetStationGO searches all children.
        pasMapMissionPoints = GetComponentsInChildren<PasMapMissionPoint>()
            .Where(m => Jalnovio.Singleton<GameController>.Instance.pasMissionPointList.Contains(m.pasMissionPoint)).ToList();
    }

    void OnEnable()
    {

        // Each loco event gets the state setter first and StationModeEnableDisable second.
        // Multicast delegates run in subscription order, so the check reads the flags already
        // updated by the same event.
        TrainEvents.OnLocoStartMoving += LocoStartMoving;
        TrainEvents.OnLocoStartMoving += StationModeEnableDisable;
        TrainEvents.OnLocoStopMoving += LocoStopMoving;
        TrainEvents.OnLocoStopMoving += StationModeEnableDisable;
        TrainEvents.OnLocoEnterStationTrigger += LocoEnterStationTrigger;
        TrainEvents.OnLocoEnterStationTrigger += StationModeEnableDisable;
        TrainEvents.OnLocoExitStationTrigger += LocoExitStationTrigger;
        TrainEvents.OnLocoExitStationTrigger += StationModeEnableDisable;

        HUDEvents.OnBrakeServiceValueChange += DecreaseComfort;
        TrainEvents.OnPlayerTrainSpawn += TrainEvents_OnPlayerTrainSpawn;

        TrainEvents.OnDoorOpen += ClockProtectionStart;
        TrainEvents.OnDoorClose += ClockProtectionTryStop;

        if (Jalnovio.Singleton<GameController>.Instance.CurrentTrainPP != null)
        {
            // Counts as moving unless the speed lies strictly between -0.1 and 0.1. For example,
            // 0.05 gives false and -0.3 gives true. With no current train, it is false.
            locoIsMoving = !(-0.1f < Jalnovio.Singleton<GameController>.Instance.CurrentTrainPP.Speed && Jalnovio.Singleton<GameController>.Instance.CurrentTrainPP.Speed < 0.1f);
        }
        else
        {
            locoIsMoving = false;
        }
    }

   
   

    void TrainEvents_OnPlayerTrainSpawn(TrainSquad trainSquad)
    {
        trainPseudoPhysic = trainSquad.GetComponent<TrainPseudoPhysic>();
    }

    void OnDisable()
    {

        // Mirrors every subscription in OnEnable so a disabled manager receives no events.
        TrainEvents.OnLocoStartMoving -= LocoStartMoving;
        TrainEvents.OnLocoStartMoving -= StationModeEnableDisable;
        TrainEvents.OnLocoStopMoving -= LocoStopMoving;
        TrainEvents.OnLocoStopMoving -= StationModeEnableDisable;
        TrainEvents.OnLocoEnterStationTrigger -= LocoEnterStationTrigger;
        TrainEvents.OnLocoEnterStationTrigger -= StationModeEnableDisable;
        TrainEvents.OnLocoExitStationTrigger -= LocoExitStationTrigger;
        TrainEvents.OnLocoExitStationTrigger -= StationModeEnableDisable;
        
        HUDEvents.OnBrakeServiceValueChange -= DecreaseComfort;
        TrainEvents.OnPlayerTrainSpawn -= TrainEvents_OnPlayerTrainSpawn;

        TrainEvents.OnDoorOpen -= ClockProtectionStart;
        TrainEvents.OnDoorClose -= ClockProtectionTryStop;
    }

    /// <summary>
    /// Runs after every start, stop, enter and exit event. It only ever enables station mode;
    /// turning it off goes through the coroutine started by CloseDoors. The "FirstStation" popup
    /// request repeats on each enable, and the string overload of ShowTutorialPopup ignores pages
    /// already displayed.
    /// </summary>
    void StationModeEnableDisable()
    {
        if (locoIsMoving == false && locoInTrigger == true)
        {
            TutorialManager.ShowTutorialPopup("FirstStation");
            Jalnovio.Singleton<TrainEvents>.Instance.StationModeEnable();
        }
    }

    IEnumerator StationModeDisableCoroutine()
    {
        // Real-time wait, so a time scale of 0 does not hold back the disable.
        yield return new WaitForSecondsRealtime(1.5f);
        Jalnovio.Singleton<TrainEvents>.Instance.StationModeDisable();
    }

    void LocoStartMoving()
    {
        locoIsMoving = true;
    }

    void LocoStopMoving()
    {
        locoIsMoving = false;
    }

    void LocoEnterStationTrigger()
    {
        locoInTrigger = true;
    }

    void LocoExitStationTrigger()
    {
        locoInTrigger = false;
    }

    /// <summary>
    /// Opens the doors on the configured side, then tells the current passenger mission that the
    /// train has arrived; that mission must be set.
    /// </summary>
    public void OpenDoors()
    {
        if (doorOpened)
        {
            Debug.LogError("Doors already opened!!!");
            return;
        }

        doorOpened = true;
        if (doorSideLeft)
        {
            Jalnovio.Singleton<TrainEvents>.Instance.DoorOpen(true, false);
        }
        else
        {
            Jalnovio.Singleton<TrainEvents>.Instance.DoorOpen(false, true);
        }

        Jalnovio.Singleton<GameController>.Instance.currentProfile.currentPasMission.TrainArrived();
    }

    /// <summary>
    /// Handle to the pending counter reset, kept so a later door open or door close can stop it.
    /// </summary>
    Coroutine ClockProtectionCoroutine;
    IEnumerator ClockProtectionCoroutineFunction()
    {
        // Scaled-time wait; when it ends, any leaving passengers still counted are dropped.
        yield return new WaitForSeconds(20);
        leavingPassengersCounter = 0;
    }

    /// <summary>
    /// The two bools only match the door event signature. Any pending reset is stopped first, so
    /// only one timer runs.
    /// </summary>
    void ClockProtectionStart(bool uselessArgument1 = false, bool uselessArgument2 = false)
    {
        ClockProtectionTryStop();
        ClockProtectionCoroutine = StartCoroutine(ClockProtectionCoroutineFunction());
    }

    /// <summary>
    /// Stops the pending reset, so doors closed within 20 s leave the counter as it is.
    /// </summary>
    void ClockProtectionTryStop(bool uselessArgument1 = false, bool uselessArgument2 = false)
    {
        if (ClockProtectionCoroutine != null)
        {
            StopCoroutine(ClockProtectionCoroutine);
        }
    }

    void DestroyUselessPassangers()
    {

    }

    /// <summary>
    /// Mirror of OpenDoors: it sends the close event, moves the mission to its next element and
    /// then schedules the station mode disable.
    /// </summary>
    public void CloseDoors()
    {
        if (!doorOpened)
        {
            Debug.LogError("Doors already closed!!!");
            return;
        }

        doorOpened = false;
        if (doorSideLeft)
        {
            Jalnovio.Singleton<TrainEvents>.Instance.DoorClose(true, false);
        }
        else
        {
            Jalnovio.Singleton<TrainEvents>.Instance.DoorClose(false, true);
        }
        Jalnovio.Singleton<GameController>.Instance.currentProfile.currentPasMission.NextMissionElement();

        StartCoroutine(StationModeDisableCoroutine());
    }

    /// <summary>
    /// The first registration creates the container object with a HumanWayPoint of type
    /// NearestContainer; every later call appends to it.
    /// </summary>
    public void RegisterLeavingPassengerWayPoints(GameObject wayPoint)
    {
        if (LeavingPassengerWayPointsContainer == null)
        {
            LeavingPassengerWayPointsContainer = new GameObject("LeavingPassengerWayPointsContainer");
            HumanWayPoint humanWayPoint = LeavingPassengerWayPointsContainer.AddComponent<HumanWayPoint>();
            humanWayPoint.wayPointType = HumanWayPoint.WayPointType.NearestContainer;
        }

        
        LeavingPassengerWayPointsContainer.GetComponent<HumanWayPoint>().AddWayPoint(wayPoint);
    }


    [System.Obsolete]
    IEnumerator test(GameObject wayPoint)
    {
        while (true)
        {

            yield return new WaitForSecondsRealtime(10);

            if (LeavingPassengerWayPointsContainer == null)
            {
                LeavingPassengerWayPointsContainer = new GameObject("LeavingPassengerWayPointsContainer");
                HumanWayPoint humanWayPoint = LeavingPassengerWayPointsContainer.AddComponent<HumanWayPoint>();
                humanWayPoint.wayPointType = HumanWayPoint.WayPointType.NearestContainer;
            }

            LeavingPassengerWayPointsContainer.GetComponent<HumanWayPoint>().AddWayPoint(wayPoint);
            yield break;
        }
    }

    public void RegisterComingPassengerWayPointsContainer(GameObject wayPoint)
    {
        // Stores the object itself as the container; WagonDoor.IsFront uses its position to pick
        // the doors that animate.
        ComingPassengerWayPointsContainer = wayPoint;
    }


    /// <summary>
    /// Rewires a passenger waypoint so its only next target is the coming container. The container
    /// must be registered first, or this logs an error and leaves the waypoint unchanged.
    /// </summary>
    public void RegisterComingPassengerFirstWaypoint(GameObject wayPoint)
    {
        if (ComingPassengerWayPointsContainer == null)
        {
            Debug.LogError("Register fail: ComingPassengerWayPointsContainer = null!");
            return;
        }
        
        wayPoint.GetComponent<HumanWayPoint>().ClearWayPoints();
        wayPoint.GetComponent<HumanWayPoint>().AddWayPoint(ComingPassengerWayPointsContainer);
    }


    /// <summary>
    /// Linear search over all child points, including those filtered out of pasMapMissionPoints. It
    /// returns the first match, or null with a logged error.
    /// </summary>
    public GameObject GetStationGO(PasMissionPointObject stationSO)
    {
        foreach (PasMapMissionPoint stationGO in GetComponentsInChildren<PasMapMissionPoint>())
        {
            if (stationGO.pasMissionPoint == stationSO)
            {
                return stationGO.gameObject;
            }
        }

        Debug.LogError("Ojej, nie znaleziono dworca dla: " + stationSO.stationName);
        return null;
    }
		
	
	
    /// <summary>
    /// The "FirstPasMission" pref decides the outcome. Value 1 replaces the list with a single
    /// mission built from firstPasRoute. A null list, or value 3, builds one mission per route
    /// asset under Resources "SO/PasRoutes" and then stores 0. A missing key reads as 0, so with an
    /// existing list nothing changes.
    /// </summary>
    public void CreatePasMissions()
    {
        if (PlayerPrefs.GetInt("FirstPasMission") == 1)
        {
            Jalnovio.Singleton<GameController>.Instance.currentProfile.pasMissions = new List<PasMission>();
            PasMission pasMission = new PasMission(firstPasRoute);
            pasMission.Init();
            Jalnovio.Singleton<GameController>.Instance.currentProfile.pasMissions.Add(pasMission);
        }
        else if (Jalnovio.Singleton<GameController>.Instance.currentProfile.pasMissions == null || PlayerPrefs.GetInt("FirstPasMission") == 3)
        {
            PasRouteObject[] pasRoutes = Resources.LoadAll<PasRouteObject>("SO/PasRoutes");
            Jalnovio.Singleton<GameController>.Instance.currentProfile.pasMissions = new List<PasMission>();

            foreach (PasRouteObject pasRouteSO in pasRoutes)
            {
                PasMission pasMission = new PasMission(pasRouteSO);
                pasMission.Init();
                Jalnovio.Singleton<GameController>.Instance.currentProfile.pasMissions.Add(pasMission);
            }
            
            Debug.Log("PlayerPrefs.SetInt FirstPasMission->0");
            PlayerPrefs.SetInt("FirstPasMission", 0);
        }
    }

	public void SelectPasMission(PasMission mission, bool newMission = false)
	{
        // Sets the current mission, raises the change event and points every passenger wagon in
        // the player squad at this mission.
        Jalnovio.Singleton<GameController>.Instance.currentProfile.currentPasMission = mission;
        Jalnovio.Singleton<GameEvents>.Instance.PasMissionElementChange(mission);

        foreach (PlayerRailVehicle playerRailVehicle in Jalnovio.Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles)
        {
            if (playerRailVehicle.IsPasWagon())
            {
                ((PlayerWagon)playerRailVehicle).pasMission = mission;
            }
        }

        if (newMission)
        {
            // Only a new mission starts with comfort reset to the squad's maximum comfort.
            mission.comfort = Jalnovio.Singleton<GameController>.Instance.currentProfile.playerSquad.GetMaxPasSquadComfort();
        }

        mission.SelectPlatform();

        // Each repeating call is cancelled before it is restarted, so selecting several times
        // never stacks them. Station checks run at once and then every 3 s; mission time starts
        // after 1 s and then ticks every 1 s.
        CancelInvoke("CheckStations");
        InvokeRepeating("CheckStations", 0, 3f);

        CancelInvoke("UpdateMissionTime");
        InvokeRepeating("UpdateMissionTime", 1, 1f);

        // The profile is autosaved right after each selection.
        Profiles.GetInstance().SaveProfile(Jalnovio.Singleton<GameController>.Instance.currentProfile, Profiles.SaveType.AUTOSAVE);
    }

    void CheckStations()
    {
        // With no current mission, the repeating check cancels itself.
        if (Jalnovio.Singleton<GameController>.Instance.currentProfile.currentPasMission == null)
        {
            CancelInvoke("CheckStations");
            return;
        }

        Jalnovio.Singleton<GameController>.Instance.currentProfile.currentPasMission.PlatformActivator();
    }

    /// <summary>
    /// Last value from the brake service event; FixedUpdate reads it on every physics step.
    /// </summary>
    float brakeValue;
    TrainEngine trainEngine;
    void DecreaseComfort(float value)
    {
        brakeValue = value;
    }

    void FixedUpdate()
    {

        PasMission pasMission = Jalnovio.Singleton<GameController>.Instance.currentProfile.currentPasMission;
        // Comfort drops only above 0.7 brake, outside the first station, with a spawned train
        // moving at an absolute speed of at least 2.4.
        if (brakeValue > 0.7f
            && pasMission != null
            && !pasMission.IsFirstStation()
            && trainPseudoPhysic != null
            && (Mathf.Abs(trainPseudoPhysic.Speed) >= 2.4f))
        {
            if (trainEngine == null)
                trainEngine = Jalnovio.Singleton<GameController>.Instance.CurrentTrainSquad.GetComponent<TrainEngine>();

            // Brakes below 0.6 efficiency cost no comfort.
            if (trainEngine.DamageBrakesEfficiency < 0.6f)
                return;

            // Example: brake 0.8, efficiency 1 and perk factor 1 give 0.08 per physics step, which
            // is 4 per second at 50 steps. Comfort is floored at 0 and then broadcast.
            pasMission.comfort -= brakeValue * 0.1f * trainEngine.DamageBrakesEfficiency * Jalnovio.Singleton<PerksManager>.Instance.GetComfortFactor();
            if (pasMission.comfort < 0)
            {
                pasMission.comfort = 0;
            }

            Jalnovio.Singleton<TrainEvents>.Instance.ComfortChanged(pasMission.comfort);
        }
    }

    void UpdateMissionTime()
    {
        PasMission pasMission = Jalnovio.Singleton<GameController>.Instance.currentProfile.currentPasMission;
        if (pasMission != null && !pasMission.IsFirstStation())
        {
            // One call per second from InvokeRepeating, so this counts seconds; time at the first
            // station is not counted.
            pasMission.timeFromBegin++;
        }
    }

    /// <summary>
    /// Straight-line distance over the filtered list; it returns null when the list is empty.
    /// </summary>
    public PasMapMissionPoint GetNearestPasMissionPoint(Vector3 trainPosition)
    {
        PasMapMissionPoint nearestPasMissionPoint = null;
        float nearestPasMissionPointDistance = float.MaxValue;
        foreach (PasMapMissionPoint pasMissionPoint in pasMapMissionPoints)
        {
            float distance = Vector3.Distance(trainPosition, pasMissionPoint.transform.position);
            if (distance < nearestPasMissionPointDistance)
            {
                nearestPasMissionPointDistance = distance;
                nearestPasMissionPoint = pasMissionPoint;
            }
        }
        return nearestPasMissionPoint;
    }

    public int GetNearestPasMissionPointIndex(Vector3 trainPosition)
    {
        // Needs at least one mission point, since a null nearest point is dereferenced. IndexOf
        // gives -1 if the point is no longer in the GameController list.
        return Jalnovio.Singleton<GameController>.Instance.pasMissionPointList.IndexOf(GetNearestPasMissionPoint(trainPosition).pasMissionPoint);
    }
}
