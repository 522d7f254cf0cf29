/*
 * Links a map marker to its freight mission point and spawn tracks.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapMissionPoint : MonoBehaviour {
    public MissionPointObject missionPoint;
    public List<TrainSpawnPoint> tracks = new List<TrainSpawnPoint>();
}
