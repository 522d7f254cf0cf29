using Jalnovio;

public class TrainEvents : Singleton<TrainEvents> {
    public delegate void TrainAction();
    public delegate void TrainSpawnAction(TrainSquad trainSquad);
    public delegate void DoorAction(bool left, bool right);
    public delegate void ComfortAction(float comfort);

    public static event TrainSpawnAction OnPlayerTrainSpawn;
    public static event TrainAction OnLocoStartMoving;
    public static event TrainAction OnLocoStopMoving;
    public static event TrainAction OnLocoEnterStationTrigger;
    public static event TrainAction OnLocoExitStationTrigger;
    public static event DoorAction OnDoorOpen;
    public static event DoorAction OnDoorClose;
    public static event TrainAction OnStationModeEnable;
    public static event TrainAction OnStationModeDisable;
    public static event ComfortAction OnComfortChanged;
    public static event TrainAction OnRefuelTrain;

    public void PlayerTrainSpawn(TrainSquad trainSquad) { OnPlayerTrainSpawn?.Invoke(trainSquad); }
    public void LocoStartMoving() { OnLocoStartMoving?.Invoke(); }
    public void LocoStopMoving() { OnLocoStopMoving?.Invoke(); }
    public void LocoEnterStationTrigger() { OnLocoEnterStationTrigger?.Invoke(); }
    public void LocoExitStationTrigger() { OnLocoExitStationTrigger?.Invoke(); }
    public void DoorOpen(bool left, bool right) { OnDoorOpen?.Invoke(left, right); }
    public void DoorClose(bool left, bool right) { OnDoorClose?.Invoke(left, right); }
    public void StationModeEnable() { OnStationModeEnable?.Invoke(); }
    public void StationModeDisable() { OnStationModeDisable?.Invoke(); }
    public void ComfortChanged(float comfort) { OnComfortChanged?.Invoke(comfort); }
    public void RefuelTrain() { OnRefuelTrain?.Invoke(); }
}
