using System;
using System.Collections.Generic;
using UnityEngine;

public class RailwayLaneController : MonoBehaviour {
    [Serializable]
    public class TransformInfo {
        public RailwayLaneController lane;
        public int pointIndex;
    }

    // World positions of the lane's points.
    public List<Vector3> points = new List<Vector3>();

    // Fills info with the nearest point of any active lane and, with snap, moves t onto it.
    // With no lane points at all, info and t are left unchanged.
    public static void GiveMeNearestLaneAndPoint(Transform t, TransformInfo info, bool snap) {
        float best = float.MaxValue;
        foreach (RailwayLaneController lane in FindObjectsOfType<RailwayLaneController>()) {
            for (int i = 0; i < lane.points.Count; i++) {
                float d = Vector3.Distance(t.position, lane.points[i]);
                if (d < best) {
                    best = d;
                    info.lane = lane;
                    info.pointIndex = i;
                }
            }
        }
        if (snap && best < float.MaxValue) {
            t.position = info.lane.points[info.pointIndex];
        }
    }
}
