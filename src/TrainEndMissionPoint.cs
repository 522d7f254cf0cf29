using System;
using UnityEngine;
using Jalnovio;

public class TrainEndMissionPoint : MonoBehaviour {
    [NonSerialized]
    public MissionSlot missionSlot;
    // false while the slot only reserves the track (before loading)
    bool active;

    public void SetInactiveEndMissionSlot(MissionSlot slot) {
        missionSlot = slot;
        active = false;
    }

    public void SetSlot(MissionSlot slot) {
        missionSlot = slot;
        active = true;
    }

    // Delivery: the player train arrives with at least one wagon of the loaded job.
    void OnTriggerEnter(Collider other) {
        TrainSquad squad = other.GetComponentInParent<TrainSquad>();
        MissionSlot slot = missionSlot;
        if (slot == null || !active || squad == null) {
            return;
        }
        if (!Array.Exists(squad.GetComponentsInChildren<TrainWagonMissionSlot>(), w => w.missionSlot == slot)) {
            Debug.Log("The train carries no cargo of freight mission " + slot.id);
            return;
        }
        int pay = slot.GetProfit();
        Singleton<GameController>.Instance.currentProfile.profileData.coins += pay;
        Debug.Log("Freight mission " + slot.id + " delivered: +" + pay + " coins");
        slot.Finish();
    }
}
