using System;
using System.Linq;
using Jalnovio;
using UnityEngine;

// A vehicle the player owns. Condition is a whole percent, 100 = no damage; a price is the
// per-unit coin price times the units still missing, the same quantity the purchases charge.
[Serializable]
public abstract class PlayerRailVehicle
{
    public RailVehicleObject railVehicleSO;
    public int brakeState = 100;
    public int engineState = 100;

    public virtual bool IsLoco() { return false; }
    public virtual bool IsPasWagon() { return false; }
    public virtual bool IsFreightWagon() { return false; }

    public bool IsConnected()
    {
        return Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles.Contains(this);
    }

    // Left on the map in a squad other than the current train.
    public bool IsAbandoned()
    {
        Profile profile = Singleton<GameController>.Instance.currentProfile;
        return profile.playerSquads.Any(s => s != profile.playerSquad && s.playerRailVehicles.Contains(this));
    }

    public int GetFormattedBrakeState() { return Mathf.Clamp(brakeState, 0, 100); }
    // Only locos have an engine; wagons always read 100, so they never cost an engine repair.
    public int GetFormattedEngineState() { return IsLoco() ? Mathf.Clamp(engineState, 0, 100) : 100; }
    // Number of 10-gallon units needed to fill the tank; 0 for vehicles without one.
    public virtual int GetRefuelQuantity() { return 0; }

    public bool IsBrakeOk() { return GetFormattedBrakeState() >= 100; }
    public bool IsEngineOk() { return GetFormattedEngineState() >= 100; }
    public bool IsFuelOk() { return GetRefuelQuantity() <= 0; }

    public int GetFixBrakePrice(Inapp perPercent) { return (100 - GetFormattedBrakeState()) * perPercent.coinPrice; }
    public int GetFixEnginePrice(Inapp perPercent) { return (100 - GetFormattedEngineState()) * perPercent.coinPrice; }
    public int GetRefuelPrice(Inapp per10Gallons) { return GetRefuelQuantity() * per10Gallons.coinPrice; }

    public void FixBrakes() { brakeState = 100; }
    public virtual void Refuel() { }
}
