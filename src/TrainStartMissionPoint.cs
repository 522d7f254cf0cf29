using System;
using UnityEngine;
using Jalnovio;

public class TrainStartMissionPoint : MonoBehaviour
{
    [NonSerialized]
    public MissionSlot missionSlot;

    public void SetSlot(MissionSlot slot)
    {
        missionSlot = slot;
    }

    // The player train loads the reserved job onto every free wagon of its own that can carry the
    // product; with no such wagon the track stays reserved.
    void OnTriggerEnter(Collider other)
    {
        TrainSquad squad = other.GetComponentInParent<TrainSquad>();
        if (missionSlot == null || squad == null) {
            return;
        }
        MissionSlot slot = missionSlot;
        int loaded = 0;
        foreach (TrainWagonMissionSlot wagon in squad.GetComponentsInChildren<TrainWagonMissionSlot>()) {
            PlayerWagon playerWagon = wagon.playerVehicle as PlayerWagon;
            WagonObject model = playerWagon != null ? playerWagon.railVehicleSO as WagonObject : null;
            if (model == null || playerWagon.mission != null || !playerWagon.IsFreightWagon() || model.products == null || !model.products.Contains(slot.product)) {
                continue;
            }
            playerWagon.mission = slot;
            wagon.missionSlot = slot;
            WagonCargos cargos = wagon.GetComponent<WagonCargos>();
            if (cargos != null) {
                cargos.LoadCargo(slot.product);
            }
            loaded++;
        }
        if (loaded == 0) {
            Debug.Log("No free wagon for " + slot.product.productName + " in the train");
            return;
        }
        slot.missionState = MissionSlot.MissionState.TrainLoaded;
        slot.missionTimeLeft = slot.timeLimit;
        missionSlot = null;
        GameObject track = TracksManager.Instance.GetDestinationTrackAtPoint(slot);
        if (track != null) {
            track.GetComponent<TrainEndMissionPoint>().SetSlot(slot);
        }
        Debug.Log("Freight mission " + slot.id + " loaded: " + loaded + " wagons of " + slot.product.productName);
        Profiles.GetInstance().SaveProfile(Singleton<GameController>.Instance.currentProfile, Profiles.SaveType.AUTOSAVE);
    }
}
