// Stand-in for the analytics service (MGAnalytics): each event and its parameters go to Debug.Log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class MGAnalytics {
    public static void LogEvent(string name, params KeyValuePair<string, object>[] p) {
        Debug.Log("Analytics: " + name + " " + string.Join(", ", p.Select(kv => kv.Key + "=" + kv.Value)));
    }
}
