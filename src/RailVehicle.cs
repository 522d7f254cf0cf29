/*
 * Scene component for a rail vehicle; its Body is its own GameObject.
 */
using UnityEngine;

public class RailVehicle : MonoBehaviour {
    public GameObject Body {
        get {
            return gameObject;
        }
    }
}
