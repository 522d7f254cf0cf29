/*
 * Reads the current speed from the TrainEngine on the same object.
 */
using UnityEngine;

public class TrainPseudoPhysic : MonoBehaviour {
    public float Speed {
        get {
            return GetComponent<TrainEngine>().currentSpeed;
        }
    }
}
