/*
 * A wagon the player owns, over a WagonObject model; the model's isPassenger flag alone makes it a
 * passenger or a freight wagon, never both.
 */
using System;

[Serializable]
public class PlayerWagon : PlayerRailVehicle {
    public MissionSlot mission;
    public PasMission pasMission;
    public long unlockTime;

    public PlayerWagon() {
    }

    public PlayerWagon(WagonObject wagonSO) {
        railVehicleSO = wagonSO;
    }

    public override bool IsPasWagon() {
        return ((WagonObject)railVehicleSO).isPassenger;
    }

    public override bool IsFreightWagon() {
        return !IsPasWagon();
    }
}
