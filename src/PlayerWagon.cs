using System;

[Serializable]
public class PlayerWagon : PlayerRailVehicle
{
    public MissionSlot mission;
    public PasMission pasMission;
    public long unlockTime;

    public PlayerWagon() { }

    public PlayerWagon(WagonObject wagonSO)
    {
        railVehicleSO = wagonSO;
    }

    public override bool IsPasWagon()
    {
        WagonObject wagonSO = railVehicleSO as WagonObject;
        return wagonSO != null && wagonSO.isPassenger;
    }

    public override bool IsFreightWagon() { return !IsPasWagon(); }
}
