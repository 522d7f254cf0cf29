/*
 * Player-owned diesel loco that adds engine condition and fuel to the base vehicle; the tank size
 * comes from its DieselLocoObject.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerDieselLoco : PlayerRailVehicle {
    public int engineState = 100;
    // Gallons; a new loco starts empty (LoadProfile refuels the first one).
    public float fuel;

    public PlayerDieselLoco() {
    }

    public PlayerDieselLoco(DieselLocoObject locoSO) {
        railVehicleSO = locoSO;
    }

    float Capacity {
        get {
            return ((DieselLocoObject)railVehicleSO).fuelCapacity;
        }
    }

    public override bool IsLoco() {
        return true;
    }

    public override int GetFormattedEngineState() {
        return engineState;
    }

    public override int GetRefuelQuantity() {
        // Missing tens of gallons, rounded up: capacity 250 with 173 in the tank needs ceil(7.7) =
        // 8 units.
        return Mathf.CeilToInt((Capacity - fuel) / 10f);
    }

    public void FixEngine() {
        engineState = 100;
    }

    public override void Refuel() {
        fuel = Capacity;
    }
}
