/*
 * Decides whether a track spot is free. It counts layer-18 colliders inside its trigger and checks
 * the mission slots on the mission-point components beside it. When the player train spawns, a
 * non-zero count becomes a flag that lasts until the next layer-18 exit, and the count is cleared.
 */
using UnityEngine;

public class CheckTrack : MonoBehaviour
{
    public int collisionsCount;
    bool trainIsHereAfterMission;

    void OnEnable()
    {
        TrainEvents.OnPlayerTrainSpawn += RespawnTrain;
    }

    void OnDisable()
    {
        TrainEvents.OnPlayerTrainSpawn -= RespawnTrain;
    }

    void RespawnTrain(TrainSquad ts)
    {
        if (collisionsCount > 0)
        {
            trainIsHereAfterMission = true;
        }
        collisionsCount = 0;
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.layer == 18)
        {
            collisionsCount++;
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.layer == 18)
        {
            trainIsHereAfterMission = false;
            // Colliders counted before a respawn reset still exit; the count stays at zero.
            if (collisionsCount > 0)
            {
                collisionsCount--;
            }
        }
    }

    /// <summary>
    /// Returns true only when neither mission point holds a slot, no layer-18 collider is counted
    /// and the post-spawn flag is clear. TrainEndMissionPoint must be on this object, while
    /// TrainStartMissionPoint is optional.
    /// </summary>
    public bool CheckIfTrackFree()
    {
        if (GetComponent<TrainEndMissionPoint>().missionSlot != null)
        {
            return false;
        }
        TrainStartMissionPoint startMissionPoint = GetComponent<TrainStartMissionPoint>();
        if (startMissionPoint != null && startMissionPoint.missionSlot != null)
        {
            return false;
        }
        if (collisionsCount > 0)
        {
            return false;
        }
        if (trainIsHereAfterMission)
        {
            return false;
        }
        return true;
    }
}
