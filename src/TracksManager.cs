/*
 * Scene singleton that links mission points to their freight MapMissionPoint children and to the
 * track spawn points under each. It resolves a mission's source or destination track by index and
 * finds the first free track through CheckTrack. It hands mission slots to the start and end
 * mission-point components. Once a second, it decrements the time left of every TrainLoaded
 * mission.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Jalnovio;


public class TracksManager : MonoBehaviour
{
    /// <summary>
    /// Set only in Awake, so Instance returns null before any manager has woken.
    /// </summary>
    static TracksManager instance = null;
    public List <MapMissionPoint> freightMissionPoints;

    public static TracksManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Keeps the first manager to wake; later duplicates destroy their GameObject.
    /// </summary>
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
        }
    }

    void Start()
    {
        if (freightMissionPoints == null || freightMissionPoints.Count == 0)
        {
            FindFreightMapMissionPoints();
        }
        // The first call comes after one second and then repeats every second, so each TrainLoaded
        // mission loses one unit per second. The method is found by its name string, so renaming
        // it stops the timer.
        InvokeRepeating("UpdateMissionTimeLeft", 1, 1);
    }

    void FindFreightMapMissionPoints()
    {
        // Keeps, in hierarchy order, only the children whose missionPoint appears in
        // GameController's missionPointList.
        freightMissionPoints = GetComponentsInChildren<MapMissionPoint>().Where(m => GameController.Instance.missionPointList.Contains(m.missionPoint)).ToList();
    }

    void UpdateMissionTimeLeft()
    {
        // Missions in any other state keep their missionTimeLeft unchanged.
        foreach (MissionSlot singleMissionSlot in GameController.Instance.currentProfile.CurrentMissions)
        {
            if (singleMissionSlot.missionState == MissionSlot.MissionState.TrainLoaded)
            {
                singleMissionSlot.missionTimeLeft--;
            }
        }
    }

    /// <summary>
    /// Returns the first track in list order whose CheckTrack reports free, with trackNo set to its
    /// index. Example: tracks 0 and 1 busy and 2 free gives trackNo 2. If every track is busy or no
    /// point matches, it returns null with trackNo 0, logging an error only when no point matches.
    /// </summary>
    public TrainSpawnPoint GetFreeTrack(MissionPointObject missionPoint, out int trackNo)
    {
        trackNo = 0;
        foreach (MapMissionPoint _trackMissionPoint in freightMissionPoints)
        {
            if (_trackMissionPoint.missionPoint == missionPoint)
            {
                for (int i = 0; i < _trackMissionPoint.tracks.Count; i++)
                {
                    if (_trackMissionPoint.tracks[i].GetComponent<CheckTrack>().CheckIfTrackFree())
                    {
                        trackNo = i;
                        return _trackMissionPoint.tracks[i];
                    }
                }
                // Stops at the first matching point, so a second entry for the same mission point
                // is never searched.
                return null;
            }
        }

        Debug.LogError("Nie znaleziono wolnego toru");
        return null;
    }

    /// <summary>
    /// Before loading, the mission goes to the start point of its source track and, as an inactive
    /// slot, to the end point of its destination track. Once the mission is TrainLoaded, only the
    /// destination end point gets the active slot. Stored track numbers index straight into each
    /// point's tracks list.
    /// </summary>
    public void SetTracks(MissionSlot freightMission)
    {
        if (freightMissionPoints == null)
        {
            Debug.LogError("freightMissionPoints = null");
        }
        if (freightMissionPoints.Count == 0)
        {
            Debug.Log("freightMissionPoints.Count = 0, let's find...");
            FindFreightMapMissionPoints();
        }
        if (freightMission.missionState != MissionSlot.MissionState.TrainLoaded)
        {
            Debug.Log(">> GetMapMissionPoint for: " + freightMission.missionPoint.name);
            Debug.Log(">> Tracks no: " + freightMission.sourceTrackNo);
            GetMapMissionPoint(freightMission.missionPoint).tracks[freightMission.sourceTrackNo].GetComponent<TrainStartMissionPoint>().SetSlot(freightMission);
            GetMapMissionPoint(freightMission.destination).tracks[freightMission.destinationTrackNo].GetComponent<TrainEndMissionPoint>().SetInactiveEndMissionSlot(freightMission);
        }
        else
        {
            GetMapMissionPoint(freightMission.destination).tracks[freightMission.destinationTrackNo].GetComponent<TrainEndMissionPoint>().SetSlot(freightMission);
        }
    }

    /// <summary>
    /// Returns null for a null mission or an unknown destination. destinationTrackNo must be a
    /// valid index into that point's tracks.
    /// </summary>
    public GameObject GetDestinationTrackAtPoint(MissionSlot mission)
    {
        if (mission != null)
        {
            var mapMissionPoint = GetMapMissionPoint(mission.destination);
            if (mapMissionPoint != null)
            {
                TrainSpawnPoint trackSpawnPoint = mapMissionPoint.tracks[mission.destinationTrackNo];
                if (trackSpawnPoint != null)
                {
                    return trackSpawnPoint.gameObject;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same lookup using the mission's source point and sourceTrackNo.
    /// </summary>
    public GameObject GetSourceTrackAtPoint(MissionSlot mission)
    {
        if (mission != null)
        {
            var mapMissionPoint = GetMapMissionPoint(mission.missionPoint);
            if (mapMissionPoint != null)
            {
                TrainSpawnPoint trackSpawnPoint = mapMissionPoint.tracks[mission.sourceTrackNo];
                if (trackSpawnPoint != null)
                {
                    return trackSpawnPoint.gameObject;
                }
            }
        }
        return null;
    }
    
    /// <summary>
    /// Same lookup for any mission point; trackNo must lie within that point's tracks.
    /// </summary>
    public GameObject GetTrackAtPoint(MissionPointObject missionPoint, int trackNo)
    {
        if (missionPoint != null)
        {
            var mapMissionPoint = GetMapMissionPoint(missionPoint);
            if (mapMissionPoint != null)
            {
                TrainSpawnPoint trackSpawnPoint = mapMissionPoint.tracks[trackNo];
                if (trackSpawnPoint != null)
                {
                    return trackSpawnPoint.gameObject;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Linear search by reference. A null list is rebuilt with the same filter as
    /// FindFreightMapMissionPoints. An empty list is not rebuilt here, so the search logs an error
    /// and returns null.
    /// </summary>
    MapMissionPoint GetMapMissionPoint(MissionPointObject missionPoint)
    {
        if(freightMissionPoints == null)
        {
            Debug.LogError("freightMissionPoints = null, ale spoko");
            freightMissionPoints = GetComponentsInChildren<MapMissionPoint>().Where(m => GameController.Instance.missionPointList.Contains(m.missionPoint)).ToList();
        }
        
        foreach (MapMissionPoint _trackMissionPoint in freightMissionPoints)
        {
            if (_trackMissionPoint.missionPoint == missionPoint)
            {
                return _trackMissionPoint;
            }
        }

        Debug.LogError("Nie znaleziono MapMissionPointu");
        return null;
    }

    /// <summary>
    /// Scans by straight-line distance. On a tie the earlier point wins, and an empty list returns
    /// null.
    /// </summary>
    public MapMissionPoint GetNearestFreightMissionPoint(Vector3 trainPosition)
    {
        MapMissionPoint nearestMissionPoint = null;
        float distance = float.MaxValue;

        foreach (MapMissionPoint missionPoint in freightMissionPoints)
        {
            float currentDistance = Vector3.Distance(trainPosition, missionPoint.transform.position);
            if (currentDistance < distance)
            {
                distance = currentDistance;
                nearestMissionPoint = missionPoint;
            }
        }
        return nearestMissionPoint;
    }

    /// <summary>
    /// The index is into GameController's missionPointList, whose order can differ from
    /// freightMissionPoints. IndexOf gives -1 when the point is absent.
    /// </summary>
    public int GetNearestFreightMissionPointIndex(Vector3 trainPosition)
    {
        return GameController.Instance.missionPointList.IndexOf(GetNearestFreightMissionPoint(trainPosition).missionPoint);
    }
}
