using System;
using System.Collections.Generic;
using UnityEngine;
using Jalnovio;

public class MissionPointObject : ScriptableObject, IMissionPointObject {
    public string pointName;
    // World position in metres; distances between points are taken from it.
    public Vector3 position;
    [NonSerialized]
    public List<MissionSlot> slots = new List<MissionSlot>();

    // One offer per other freight point and product of the freight wagon models, except those the
    // player is running from here; offers already listed stay.
    public void CheckJobs() {
        GameController gc = Singleton<GameController>.Instance;
        List<MissionSlot> current = gc.currentProfile.CurrentMissions;
        foreach (MissionPointObject target in gc.missionPointList) {
            if (target == this) {
                continue;
            }
            float km = Vector3.Distance(position, target.position) / 1000f;
            foreach (WagonObject wagon in gc.wagonList) {
                if (wagon.products == null) {
                    continue;
                }
                foreach (ProductObject product in wagon.products) {
                    Predicate<MissionSlot> same = s => s.missionPoint == this && s.destination == target && s.product == product;
                    if (slots.Exists(same) || current.Exists(same)) {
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
