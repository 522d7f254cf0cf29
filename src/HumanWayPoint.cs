/*
 * Forms one node of a passenger route. Each waypoint carries a type, which HumanUI.Walk reads to
 * decide whether to walk there or only pick a successor, and a list of successor nodes. Depending
 * on register, some waypoints register with TrainStationPassengersManager at start or on each
 * door-open. A destroyed waypoint removes itself from the leaving-passengers container. Sequencer
 * waypoints also hand out staggered waiting times measured by their own stopwatch.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HumanWayPoint : MonoBehaviour {

    public enum WayPointType
    {
        Regular, RandomContainer, NearestContainer, Sequencer, Spawner, End
    }

    public enum Register
    {
        None, AsFirstLevingWaypoint, AsComingWaypointsContainer, AsFirstComingWaypoint
    }

    public WayPointType wayPointType;
    public Register register;
    private List<GameObject> passengers = new List<GameObject>();
    public List<GameObject> nextWayPoints = new List<GameObject>();
    private bool sequenceIsSet;
    private StopWatch stopWatch = new StopWatch();
    /// <summary>
    /// Slot spacing and the next free slot, in seconds since this waypoint's stopwatch was created.
    /// </summary>
    private float seqTime = 1.9f;
    private float lastPermitTime = 7f;

    // Use this for initialization
    void Start()
    {
        // Without a manager instance no registration takes place.
        if (TrainStationPassengersManager.Instance == null)
            return;
        if (register == Register.AsFirstLevingWaypoint)
            TrainStationPassengersManager.Instance.RegisterLeavingPassengerWayPoints(gameObject);
        else
        if (register == Register.AsComingWaypointsContainer)
            TrainStationPassengersManager.Instance.RegisterComingPassengerWayPointsContainer(gameObject);
    }

    void OnEnable()
    {
        TrainEvents.OnDoorOpen += RegisterComingPassengerFirstWaypoint;
    }

    void OnDisable()
    {
        TrainEvents.OnDoorOpen -= RegisterComingPassengerFirstWaypoint;
    }

    void OnDestroy()
    {
        if (TrainStationPassengersManager.Instance != null && TrainStationPassengersManager.Instance.LeavingPassengerWayPointsContainer != null)
        {
            HumanWayPoint container = TrainStationPassengersManager.Instance.LeavingPassengerWayPointsContainer.GetComponent<HumanWayPoint>();
            if (container != null)
                container.RemoveWayPoint(gameObject);
        }
    }

    private void RegisterComingPassengerFirstWaypoint(bool left, bool right)
    {
        // Registered again on every door-open event, not only once.
        if (register == Register.AsFirstComingWaypoint)
            TrainStationPassengersManager.Instance.RegisterComingPassengerFirstWaypoint(gameObject);
    }

    /// <summary>
    /// Only the first successor is used; null ends a walker's route.
    /// </summary>
    public GameObject GetNextWayPoint()
    {
        if (nextWayPoints.Count > 0)
            return nextWayPoints[0];
        else
            return null;
    }

    /// <summary>
    /// Uniform pick; the integer overload of Range excludes its upper bound.
    /// </summary>
    public GameObject GetNextRandomWayPoint()
    {
        return nextWayPoints[UnityEngine.Random.Range(0, nextWayPoints.Count)];
    }

    /// <summary>
    /// Returns the nearest successor on the ground plane; null entries are skipped, and on ties the
    /// earlier entry is kept.
    /// </summary>
    public GameObject GetNearestWayPoint(GameObject from)
    {
        float shortestDist = float.MaxValue;
        GameObject wayPoint = null;

        if (from == null)
            Debug.LogError("GameObject from = null");

        for (int i = 0; i < nextWayPoints.Count; i++)
        {
            if (nextWayPoints[i] == null )
                Debug.Log("nextWayPoints [i] == null");
            else
            {
                float distance = Vector3.Distance(GetPos(from.transform), GetPos(nextWayPoints[i].transform));
                if (distance < shortestDist)
                {
                    shortestDist = distance;
                    wayPoint = nextWayPoints[i];
                }
            }
        }
        if (wayPoint == null)
            Debug.LogError("wayPoint = null!");
        return wayPoint;
    }

    private Vector3 GetPos(Transform trans)
    {
        return new Vector3(trans.position.x, 0, trans.position.z);
    }

    public void AddPassenger(GameObject passenger)
    {
        passengers.Add(passenger);
    }

    public void ClearWayPoints()
    {
        nextWayPoints.Clear();
    }

    public void AddWayPoint(GameObject wayPoint)
    {
        ClearNulls();
        nextWayPoints.Add(wayPoint);
    }

    public void RemoveWayPoint(GameObject wayPoint)
    {
        ClearNulls();
        nextWayPoints.Remove(wayPoint);
    }

    private void ClearNulls()
    {
        // Unity's null comparison also drops destroyed objects; the list is replaced, not edited
        // in place.
        nextWayPoints = nextWayPoints.Where(w => w != null).ToList();
    }

    /// <summary>
    /// Returns how long a caller should wait so that callers are spaced seqTime apart. With the
    /// defaults, a call at 3 s sets lastPermitTime to 8.9 and returns 5.9, and a call at 4 s sets
    /// 10.8 and returns 6.8. A call at 20 s finds the slot long past, sets 21.9 and returns 0.
    /// </summary>
    public float GetSequenceTime()
    {
        if (lastPermitTime + seqTime < stopWatch.GetStopWatchSecond())
        {
            lastPermitTime = stopWatch.GetStopWatchSecond() + seqTime;
            return 0;
        }
        else
        {
            lastPermitTime += seqTime;
            return lastPermitTime - stopWatch.GetStopWatchSecond();
        }
    }
}
