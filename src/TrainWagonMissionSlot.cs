using UnityEngine;


/// <summary>
/// Links a wagon to its mission slot and its player vehicle.
/// </summary>
public class TrainWagonMissionSlot : MonoBehaviour {
	
	public MissionSlot missionSlot;
    public PlayerRailVehicle playerVehicle;
}
