/*
 * Holds current speed, read by TrainPseudoPhysic, and brake efficiency, default 1.
 */
using UnityEngine;

public class TrainEngine : MonoBehaviour {
    public float currentSpeed;
    public float damageBrakesEfficiency = 1f;
    public float DamageBrakesEfficiency {
        get {
            return damageBrakesEfficiency;
        }
    }
}
