/*
 * Links a scene train to its PlayerSquad data and its main loco.
 */
using UnityEngine;

public class TrainSquad : MonoBehaviour {
    public PlayerSquad playerSquad;
    public RailVehicle mainLoco;
    public RailVehicle GetMainLoco {
        get {
            return mainLoco;
        }
    }
}
