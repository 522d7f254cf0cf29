using System;
using UnityEngine;
using Jalnovio;

[Serializable]
public class MissionSlot {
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

    static Profile CurrentProfile {
        get {
            return Singleton<GameController>.Instance.currentProfile;
        }
    }

    // Grows past every id in the current profile, so a loaded save never gets a duplicate.
    public static int NextId() {
        foreach (MissionSlot slot in CurrentProfile.CurrentMissions) {
            lastId = Math.Max(lastId, slot.id);
        }
        return ++lastId;
    }

    public int GetProfit() {
        return Mathf.RoundToInt(profit * Singleton<PerksManager>.Instance.GetProductBonusFactor(product));
    }

    public int GetPenalty() {
        return Mathf.RoundToInt(profit * 0.25f * Singleton<PerksManager>.Instance.GetFinesFactor());
    }

    public string GetFormattedDistanceToFreightStationInKM() {
        return Mathf.RoundToInt(distance) + " km";
    }

    public string GetSourceStationName() {
        return missionPoint.pointName;
    }

    public string GetDestinationStationName() {
        return destination.pointName;
    }

    public string GetFormattedMissionInfo() {
        return product.productName + ": " + GetSourceStationName() + " - " + GetDestinationStationName();
    }

    // Share of the way from the source track to the destination track, the main loco projected on
    // the straight line between them; 0 until the cargo is loaded.
    public float GetDistanceProgress() {
        if (missionState != MissionState.TrainLoaded) {
            return 0;
        }
        Vector3 source = TracksManager.Instance.GetSourceTrackAtPoint(this).transform.position;
        Vector3 way = TracksManager.Instance.GetDestinationTrackAtPoint(this).transform.position - source;
        Vector3 train = Singleton<GameController>.Instance.CurrentTrainSquad.GetMainLoco.Body.transform.position;
        return Mathf.Clamp01(Vector3.Dot(train - source, way) / way.sqrMagnitude);
    }

    // Only called with true: any freight wagon the player owns that can carry the product counts.
    public bool DoesPlayerHaveWagonsForMission(bool anyOwned) {
        return CurrentProfile.playerWagons.Exists(v => v.IsFreightWagon() && ((WagonObject)v.railVehicleSO).products.Contains(product));
    }

    public void CancelMission() {
        CurrentProfile.profileData.coins -= GetPenalty();
        Debug.Log("Freight mission " + id + " cancelled");
        Finish();
    }

    // Ends the job (delivered or cancelled): frees its tracks, empties its wagons, drops it from
    // CurrentMissions, moves the selection to a remaining job and saves.
    public void Finish() {
        Profile profile = CurrentProfile;
        TrainStartMissionPoint start = TracksManager.Instance.GetSourceTrackAtPoint(this).GetComponent<TrainStartMissionPoint>();
        if (start.missionSlot == this) {
            start.missionSlot = null;
        }
        TrainEndMissionPoint end = TracksManager.Instance.GetDestinationTrackAtPoint(this).GetComponent<TrainEndMissionPoint>();
        if (end.missionSlot == this) {
            end.missionSlot = null;
        }
        // No train stands in the scene after a Ride refused for a changed consist.
        TrainSquad train = Singleton<GameController>.Instance.CurrentTrainSquad;
        if (train != null) {
            foreach (TrainWagonMissionSlot wagon in train.GetComponentsInChildren<TrainWagonMissionSlot>()) {
                if (wagon.missionSlot == this) {
                    wagon.missionSlot = null;
                    wagon.GetComponent<WagonCargos>().UnloadCargo();
                }
            }
        }
        foreach (PlayerWagon wagon in profile.playerWagons) {
            if (wagon.mission == this) {
                wagon.mission = null;
            }
        }
        profile.CurrentMissions.Remove(this);
        if (!profile.CurrentMissions.Exists(m => m.id == profile.selectedFreightMissionID)) {
            profile.selectedFreightMissionID = profile.CurrentMissions.Count > 0 ? profile.CurrentMissions[0].id : -1;
        }
        Profiles.GetInstance().SaveProfile(profile, Profiles.SaveType.AUTOSAVE);
    }
}
