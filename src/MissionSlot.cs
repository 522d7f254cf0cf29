using System;
using System.Collections.Generic;
using UnityEngine;
using Jalnovio;

[Serializable]
public class MissionSlot
{
    public enum MissionState { Offered, TrainEmpty, TrainLoaded }

    public MissionState missionState;
    public int missionTimeLeft;
    public int sourceTrackNo;
    public int destinationTrackNo;
    public MissionPointObject missionPoint;
    public MissionPointObject destination;
    public ProductObject product;
    // km
    public float distance;
    // coins before the product's perk bonus
    public int profit;
    // seconds, copied to missionTimeLeft on loading
    public int timeLimit;
    public int id;

    static int lastId;

    // Grows past every id in the current profile, so a loaded save never gets a duplicate.
    public static int NextId()
    {
        Profile profile = CurrentProfile();
        if (profile != null) {
            foreach (MissionSlot slot in profile.CurrentMissions) {
                lastId = Math.Max(lastId, slot.id);
            }
        }
        return ++lastId;
    }

    static Profile CurrentProfile()
    {
        GameController gc = Singleton<GameController>.Instance;
        return gc != null ? gc.currentProfile : null;
    }

    public int GetProfit()
    {
        PerksManager perks = Singleton<PerksManager>.Instance;
        float factor = perks != null && product != null ? perks.GetProductBonusFactor(product) : 1f;
        return Mathf.RoundToInt(profit * factor);
    }

    public int GetPenalty()
    {
        PerksManager perks = Singleton<PerksManager>.Instance;
        float factor = perks != null ? perks.GetFinesFactor() : 1f;
        return Mathf.Max(0, Mathf.RoundToInt(profit * 0.25f * factor));
    }

    public string GetFormattedDistanceToFreightStationInKM()
    {
        return Mathf.RoundToInt(distance) + " km";
    }

    public string GetSourceStationName()
    {
        return missionPoint != null ? missionPoint.pointName : string.Empty;
    }

    public string GetDestinationStationName()
    {
        return destination != null ? destination.pointName : string.Empty;
    }

    public string GetFormattedMissionInfo()
    {
        return (product != null ? product.productName : "?") + ": " + GetSourceStationName() + " - " + GetDestinationStationName();
    }

    // Share of the way from the source track to the destination track, projected on the straight
    // line between them; 0 until the cargo is loaded or when there is no train.
    public float GetDistanceProgress()
    {
        GameController gc = Singleton<GameController>.Instance;
        if (missionState != MissionState.TrainLoaded || gc == null || gc.CurrentTrainSquad == null || TracksManager.Instance == null) {
            return 0;
        }
        GameObject source = TracksManager.Instance.GetSourceTrackAtPoint(this);
        GameObject target = TracksManager.Instance.GetDestinationTrackAtPoint(this);
        if (source == null || target == null) {
            return 0;
        }
        TrainSquad squad = gc.CurrentTrainSquad;
        Vector3 train = squad.GetMainLoco != null ? squad.GetMainLoco.Body.transform.position : squad.transform.position;
        Vector3 way = target.transform.position - source.transform.position;
        if (way.sqrMagnitude < 0.0001f) {
            return 1;
        }
        return Mathf.Clamp01(Vector3.Dot(train - source.transform.position, way) / way.sqrMagnitude);
    }

    // anyOwned: any wagon the player owns counts; false: only the wagons of the current train.
    public bool DoesPlayerHaveWagonsForMission(bool anyOwned)
    {
        Profile profile = CurrentProfile();
        if (profile == null || product == null) {
            return false;
        }
        List<PlayerRailVehicle> vehicles = anyOwned ? profile.playerWagons : profile.playerSquad.playerRailVehicles;
        foreach (PlayerRailVehicle vehicle in vehicles) {
            WagonObject model = vehicle.railVehicleSO as WagonObject;
            if (vehicle.IsFreightWagon() && model != null && model.products != null && model.products.Contains(product)) {
                return true;
            }
        }
        return false;
    }

    public void CancelMission()
    {
        Profile profile = CurrentProfile();
        if (profile == null) {
            Debug.LogError("CancelMission: currentProfile = null");
            return;
        }
        profile.profileData.coins -= GetPenalty();
        Debug.Log("Freight mission " + id + " cancelled");
        Finish();
    }

    // Ends the job (delivered or cancelled): frees its tracks, empties its wagons, drops it from
    // CurrentMissions, moves the selection to a remaining job and saves.
    public void Finish()
    {
        Profile profile = CurrentProfile();
        if (TracksManager.Instance != null) {
            GameObject track = TracksManager.Instance.GetSourceTrackAtPoint(this);
            TrainStartMissionPoint start = track != null ? track.GetComponent<TrainStartMissionPoint>() : null;
            if (start != null && start.missionSlot == this) {
                start.missionSlot = null;
            }
            track = TracksManager.Instance.GetDestinationTrackAtPoint(this);
            TrainEndMissionPoint end = track != null ? track.GetComponent<TrainEndMissionPoint>() : null;
            if (end != null && end.missionSlot == this) {
                end.missionSlot = null;
            }
        }
        GameController gc = Singleton<GameController>.Instance;
        if (gc != null && gc.CurrentTrainSquad != null) {
            foreach (TrainWagonMissionSlot wagon in gc.CurrentTrainSquad.GetComponentsInChildren<TrainWagonMissionSlot>()) {
                PlayerWagon playerWagon = wagon.playerVehicle as PlayerWagon;
                if (wagon.missionSlot == this || (playerWagon != null && playerWagon.mission == this)) {
                    wagon.missionSlot = null;
                    WagonCargos cargos = wagon.GetComponent<WagonCargos>();
                    if (cargos != null) {
                        cargos.UnloadCargo();
                    }
                }
            }
        }
        if (profile == null) {
            return;
        }
        foreach (PlayerRailVehicle vehicle in profile.playerWagons) {
            PlayerWagon playerWagon = vehicle as PlayerWagon;
            if (playerWagon != null && playerWagon.mission == this) {
                playerWagon.mission = null;
            }
        }
        profile.CurrentMissions.Remove(this);
        if (profile.selectedFreightMissionID == id || !profile.CurrentMissions.Exists(m => m.id == profile.selectedFreightMissionID)) {
            profile.selectedFreightMissionID = profile.CurrentMissions.Count > 0 ? profile.CurrentMissions[0].id : -1;
        }
        Profiles.GetInstance().SaveProfile(profile, Profiles.SaveType.AUTOSAVE);
    }
}
