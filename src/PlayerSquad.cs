using System;
using System.Collections.Generic;
using System.Linq;
using Jalnovio;
using UnityEngine;

[Serializable]
public class PlayerSquad
{
    const int DISASSEMBLE_COST_PER_VEHICLE = 100;

    // The consist in order; the same objects as in the profile's playerLocos/playerWagons.
    public List<PlayerRailVehicle> playerRailVehicles;
    // Unsaved consist edits; never saved, so a loaded train starts unchanged.
    [NonSerialized]
    public bool squadChanged;

    public PlayerSquad()
    {
        playerRailVehicles = new List<PlayerRailVehicle>();
    }

    public bool ContainsLoco() { return playerRailVehicles.Any(v => v.IsLoco()); }
    // True for a train of locos only too.
    public bool OnlyPasWagons() { return GetFreightWagonCount() == 0; }
    public int GetPasWagonCount() { return playerRailVehicles.Count(v => v.IsPasWagon()); }
    public int GetFreightWagonCount() { return playerRailVehicles.Count(v => v.IsFreightWagon()); }
    public bool IsPasSquad() { return GetPasWagonCount() >= 5; }

    // Comfort (0..100) a mission starts with: the average of the passenger car models' comfort.
    public float GetMaxPasSquadComfort()
    {
        var comforts = playerRailVehicles.Where(v => v.IsPasWagon()).Select(v => Mathf.Clamp(((WagonObject)v.railVehicleSO).comfort, 0f, 100f)).ToList();
        return comforts.Count > 0 ? comforts.Average() : 0f;
    }

    public void DisconnectOneVehicle(PlayerRailVehicle vehicle)
    {
        playerRailVehicles.Remove(vehicle);
    }

    public int GetDisassembleCost()
    {
        return playerRailVehicles.Count * DISASSEMBLE_COST_PER_VEHICLE;
    }

    // Cancels every mission, charges the cost and sends the vehicles back to the garage; the old
    // train object stays until Ride, which respawns because squadChanged is set.
    public void Disassemble()
    {
        Profile profile = Singleton<GameController>.Instance.currentProfile;
        int cost = GetDisassembleCost();
        foreach (MissionSlot slot in profile.CurrentMissions.ToList())
        {
            slot.CancelMission();
        }
        if (profile.currentPasMission != null)
        {
            profile.currentPasMission.CancelMission();
        }
        profile.profileData.coins -= cost;
        playerRailVehicles.Clear();
        squadChanged = true;
        Profiles.GetInstance().SaveProfile(profile, Profiles.SaveType.AUTOSAVE);
    }
}
