/*
 * Train and station events shared across the game: the events are static, so listeners subscribe
 * without an instance, while raising one goes through a method on the singleton instance. Static
 * subscriptions outlive every instance and scene load, so a listener that goes away has to
 * unsubscribe itself or it keeps being called.
 */
using Jalnovio;

public class TrainEvents : Singleton<TrainEvents> {
    /// <summary>
    /// TrainAction events carry no data; the other delegate types pass the spawned squad, the door
    /// sides or the comfort value.
    /// </summary>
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

    /// <summary>
    /// Every raiser here follows this pattern: with no subscriber the event is null, so the check
    /// turns the call into a no-op instead of a NullReferenceException.
    /// </summary>
    public void PlayerTrainSpawn(TrainSquad trainSquad) {
        if (OnPlayerTrainSpawn != null) {
            OnPlayerTrainSpawn(trainSquad);
        }
    }
    public void LocoStartMoving() {
        if (OnLocoStartMoving != null) {
            OnLocoStartMoving();
        }
    }
    public void LocoStopMoving() {
        if (OnLocoStopMoving != null) {
            OnLocoStopMoving();
        }
    }
    public void LocoEnterStationTrigger() {
        if (OnLocoEnterStationTrigger != null) {
            OnLocoEnterStationTrigger();
        }
    }
    public void LocoExitStationTrigger() {
        if (OnLocoExitStationTrigger != null) {
            OnLocoExitStationTrigger();
        }
    }
    public void DoorOpen(bool left, bool right) {
        if (OnDoorOpen != null) {
            OnDoorOpen(left, right);
        }
    }
    public void DoorClose(bool left, bool right) {
        if (OnDoorClose != null) {
            OnDoorClose(left, right);
        }
    }
    public void StationModeEnable() {
        if (OnStationModeEnable != null) {
            OnStationModeEnable();
        }
    }
    public void StationModeDisable() {
        if (OnStationModeDisable != null) {
            OnStationModeDisable();
        }
    }
    public void ComfortChanged(float comfort) {
        if (OnComfortChanged != null) {
            OnComfortChanged(comfort);
        }
    }
    public void RefuelTrain() {
        if (OnRefuelTrain != null) {
            OnRefuelTrain();
        }
    }
}
