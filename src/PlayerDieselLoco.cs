using System;
using UnityEngine;

[Serializable]
public class PlayerDieselLoco : PlayerRailVehicle
{
    // Gallons; a new loco starts empty (LoadProfile refuels the first one).
    public float fuel;

    public PlayerDieselLoco() { }

    public PlayerDieselLoco(DieselLocoObject locoSO)
    {
        railVehicleSO = locoSO;
    }

    float Capacity { get { DieselLocoObject locoSO = railVehicleSO as DieselLocoObject; return locoSO != null ? locoSO.fuelCapacity : 0f; } }

    public override bool IsLoco() { return true; }

    public override int GetRefuelQuantity() { return Mathf.Max(0, Mathf.CeilToInt((Capacity - fuel) / 10f)); }

    public void FixEngine() { engineState = 100; }

    public override void Refuel() { fuel = Capacity; }
}
