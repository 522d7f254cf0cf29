/*
 * Loading point of a freight job: SetSlot hands it the reserved MissionSlot, and a player train
 * entering its trigger with a fitting wagon loads the job. A successful load turns the slot
 * TrainLoaded, starts its countdown at timeLimit, releases this point and arms the
 * TrainEndMissionPoint on the slot's destination track, so that point can pay on arrival; the
 * profile is then autosaved.
 */
using System;
using UnityEngine;
using Jalnovio;

public class TrainStartMissionPoint : MonoBehaviour {
    [NonSerialized]
    public MissionSlot missionSlot;

    public void SetSlot(MissionSlot slot) {
        missionSlot = slot;
    }

    // The player train loads the reserved job onto every free wagon of its own that can carry the
    // product; with no such wagon the track stays reserved.
    void OnTriggerEnter(Collider other) {
        TrainSquad squad = other.GetComponentInParent<TrainSquad>();
        MissionSlot slot = missionSlot;
        if (slot == null || squad == null) {
            return;
        }
        int loaded = 0;
        foreach (TrainWagonMissionSlot wagon in squad.GetComponentsInChildren<TrainWagonMissionSlot>()) {
            PlayerWagon playerWagon = (PlayerWagon)wagon.playerVehicle;
            // A wagon already carrying a mission is skipped, so one wagon never holds two jobs.
            if (playerWagon.mission != null || !playerWagon.IsFreightWagon() || !((WagonObject)playerWagon.railVehicleSO).products.Contains(slot.product)) {
                continue;
            }
            playerWagon.mission = slot;
            wagon.missionSlot = slot;
            wagon.GetComponent<WagonCargos>().LoadCargo(slot.product);
            loaded++;
        }
        if (loaded == 0) {
            Debug.Log("No free wagon for " + slot.product.productName + " in the train");
            return;
        }
        slot.missionState = MissionSlot.MissionState.TrainLoaded;
        slot.missionTimeLeft = slot.timeLimit;
        // Clearing the slot makes later trigger entries return at once, so the same job cannot be
        // loaded here twice.
        missionSlot = null;
        TracksManager.Instance.GetDestinationTrackAtPoint(slot).GetComponent<TrainEndMissionPoint>().SetSlot(slot);
        Debug.Log("Freight mission " + slot.id + " loaded: " + loaded + " wagons of " + slot.product.productName);
        Profiles.GetInstance().SaveProfile(Singleton<GameController>.Instance.currentProfile, Profiles.SaveType.AUTOSAVE);
    }
}
