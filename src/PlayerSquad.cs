using System;
using System.Collections.Generic;
using System.Linq;
using Jalnovio;

[Serializable]
public class PlayerSquad {
    const int DISASSEMBLE_COST_PER_VEHICLE = 100;

    // The consist in order; the same objects as in the profile's playerLocos/playerWagons.
    public List<PlayerRailVehicle> playerRailVehicles = new List<PlayerRailVehicle>();
    // Unsaved consist edits; never saved, so a loaded train starts unchanged.
    [NonSerialized]
    public bool squadChanged;

    public bool ContainsLoco() {
        return playerRailVehicles.Any(v => v.IsLoco());
    }
    // True for a train of locos only too.
    public bool OnlyPasWagons() {
        return GetFreightWagonCount() == 0;
    }
    public int GetPasWagonCount() {
        return playerRailVehicles.Count(v => v.IsPasWagon());
    }
    public int GetFreightWagonCount() {
        return playerRailVehicles.Count(v => v.IsFreightWagon());
    }
    public bool IsPasSquad() {
        return GetPasWagonCount() >= 5;
    }

    // Comfort (0..100) a mission starts with: the average of the passenger car models' comfort.
    public float GetMaxPasSquadComfort() {
        return playerRailVehicles.Where(v => v.IsPasWagon()).Select(v => ((WagonObject)v.railVehicleSO).comfort).DefaultIfEmpty(0).Average();
    }

    public void DisconnectOneVehicle(PlayerRailVehicle vehicle) {
        playerRailVehicles.Remove(vehicle);
    }

    public int GetDisassembleCost() {
        return playerRailVehicles.Count * DISASSEMBLE_COST_PER_VEHICLE;
    }

    // Cancels every mission, charges the cost and sends the vehicles back to the garage. The old
    // train object stays and squadChanged is left alone: the slots mark the consist built next as
    // changed, so Ride respawns it.
    public void Disassemble() {
        Profile profile = Singleton<GameController>.Instance.currentProfile;
        int cost = GetDisassembleCost();
        foreach (MissionSlot slot in profile.CurrentMissions.ToList()) {
            slot.CancelMission();
        }
        if (profile.currentPasMission != null) {
            profile.currentPasMission.CancelMission();
        }
        profile.profileData.coins -= cost;
        playerRailVehicles.Clear();
        // As on a disconnect: the camera must not go down with the old train when Ride replaces it.
        CameraManager.Instance.mainCamera.transform.parent = null;
        Profiles.GetInstance().SaveProfile(profile, Profiles.SaveType.AUTOSAVE);
    }
}
