/*
 * Passenger station asset that names a stop on a route.
 */
using UnityEngine;

public class PasMissionPointObject : ScriptableObject, IMissionPointObject {
    public string stationName;
}
