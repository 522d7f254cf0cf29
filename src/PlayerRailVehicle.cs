using System;
using System.Linq;
using Jalnovio;

// A vehicle the player owns. Condition is a whole percent, 100 = no damage; a price is the
// per-unit coin price times the units still missing, the same quantity the purchases charge.
[Serializable]
public abstract class PlayerRailVehicle {
    public RailVehicleObject railVehicleSO;
    public int brakeState = 100;

    public virtual bool IsLoco() {
        return false;
    }
    public virtual bool IsPasWagon() {
        return false;
    }
    public virtual bool IsFreightWagon() {
        return false;
    }

    public bool IsConnected() {
        return Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles.Contains(this);
    }

    // Left on the map in one of the profile's other squads (playerSquads never holds the train).
    public bool IsAbandoned() {
        return Singleton<GameController>.Instance.currentProfile.playerSquads.Any(s => s.playerRailVehicles.Contains(this));
    }

    public int GetFormattedBrakeState() {
        return brakeState;
    }
    // Only locos have an engine; wagons read 100, so they never cost an engine repair.
    public virtual int GetFormattedEngineState() {
        return 100;
    }
    // Number of 10-gallon units needed to fill the tank; 0 for vehicles without one.
    public virtual int GetRefuelQuantity() {
        return 0;
    }

    public bool IsBrakeOk() {
        return brakeState == 100;
    }
    public bool IsEngineOk() {
        return GetFormattedEngineState() == 100;
    }
    public bool IsFuelOk() {
        return GetRefuelQuantity() == 0;
    }

    public int GetFixBrakePrice(Inapp perPercent) {
        return (100 - brakeState) * perPercent.coinPrice;
    }
    public int GetFixEnginePrice(Inapp perPercent) {
        return (100 - GetFormattedEngineState()) * perPercent.coinPrice;
    }
    public int GetRefuelPrice(Inapp per10Gallons) {
        return GetRefuelQuantity() * per10Gallons.coinPrice;
    }

    public void FixBrakes() {
        brakeState = 100;
    }
    public virtual void Refuel() {
    }
}
