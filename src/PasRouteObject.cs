using System.Collections.Generic;
using UnityEngine;

public class PasRouteObject : ScriptableObject {
    public List<PasMissionPointObject> stations = new List<PasMissionPointObject>();
    // Per station, in metres from the previous station (the first entry is 0).
    public List<float> distances = new List<float>();
    // Per station, the scheduled arrival in seconds from the mission start.
    public List<int> times = new List<int>();
    public int profit;
    // Passengers boarding at every station but the last and leaving at every station but the first.
    public int passengers;
}
