/*
 * Base asset for vehicle models; holds the name the workshop shows.
 */
using UnityEngine;

public class RailVehicleObject : ScriptableObject {
    public string modelName;
}
