/*
 * One stop of a passenger mission, with its schedule, arrival, lateness, distances and passenger
 * counts; the cached station object is not saved.
 */
using System;
using UnityEngine;

[Serializable]
public class PasMissionElement {
    public PasMissionPointObject station;
    public int scheduledTime;
    public int arrivalTime;
    public int late;
    public float distance;
    public float relativeDistance;
    public bool reached;
    public int passengersIn;
    public int passengersOut;
    [NonSerialized]
    public GameObject stationGO;
}
