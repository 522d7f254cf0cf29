using System;
using System.Collections.Generic;
using UnityEngine;
using Jalnovio;

public class MissionPointObject : ScriptableObject, IMissionPointObject
{
    public string pointName;
    // World position in metres; distances between points are taken from it.
    public Vector3 position;
    [NonSerialized]
    public List<MissionSlot> slots = new List<MissionSlot>();

    // One offer per other freight point and product of the freight wagon models; offers already
    // listed stay, picked ones (no longer Offered) are dropped.
    public void CheckJobs()
    {
        if (slots == null) {
            slots = new List<MissionSlot>();
        }
        GameController gc = Singleton<GameController>.Instance;
        List<MissionSlot> current = gc.currentProfile != null ? gc.currentProfile.CurrentMissions : new List<MissionSlot>();
        slots.RemoveAll(s => s.missionState != MissionSlot.MissionState.Offered || current.Exists(c => c == s || c.id == s.id));
        foreach (MissionPointObject target in gc.missionPointList) {
            if (target == null || target == this) {
                continue;
            }
            float km = Vector3.Distance(position, target.position) / 1000f;
            foreach (RailVehicleObject model in gc.wagonList) {
                WagonObject wagon = model as WagonObject;
                if (wagon == null || wagon.products == null) {
                    continue;
                }
                foreach (ProductObject product in wagon.products) {
                    if (product == null || slots.Exists(s => s.destination == target && s.product == product)) {
                        continue;
                    }
                    MissionSlot slot = new MissionSlot();
                    slot.id = MissionSlot.NextId();
                    slot.missionPoint = this;
                    slot.destination = target;
                    slot.product = product;
                    slot.distance = km;
                    slot.timeLimit = Mathf.RoundToInt(120 + km * 90);
                    slot.profit = Mathf.RoundToInt(100 + km * 50);
                    slots.Add(slot);
                }
            }
        }
    }
}
