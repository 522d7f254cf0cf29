using System;
using UnityEngine;
using Jalnovio;

public class TrainEndMissionPoint : MonoBehaviour
{
    [NonSerialized]
    public MissionSlot missionSlot;
    // false while the slot only reserves the track (before loading)
    bool active;

    public void SetInactiveEndMissionSlot(MissionSlot slot)
    {
        missionSlot = slot;
        active = false;
    }

    public void SetSlot(MissionSlot slot)
    {
        missionSlot = slot;
        active = true;
    }

    // Delivery: the player train arrives with at least one wagon of the loaded job.
    void OnTriggerEnter(Collider other)
    {
        TrainSquad squad = other.GetComponentInParent<TrainSquad>();
        MissionSlot slot = missionSlot;
        if (slot == null || !active || squad == null || slot.missionState != MissionSlot.MissionState.TrainLoaded) {
            return;
        }
        bool carried = false;
        foreach (TrainWagonMissionSlot wagon in squad.GetComponentsInChildren<TrainWagonMissionSlot>()) {
            PlayerWagon playerWagon = wagon.playerVehicle as PlayerWagon;
            carried |= wagon.missionSlot == slot || (playerWagon != null && playerWagon.mission == slot);
        }
        if (!carried) {
            Debug.Log("The train carries no cargo of freight mission " + slot.id);
            return;
        }
        ProfileData data = Singleton<GameController>.Instance.currentProfile.profileData;
        int pay = slot.GetProfit();
        data.coins += pay;
        data.playerExperience += Mathf.RoundToInt(slot.distance);
        Debug.Log("Freight mission " + slot.id + " delivered: +" + pay + " coins");
        slot.Finish();
    }
}
