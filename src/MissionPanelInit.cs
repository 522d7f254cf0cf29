/*
 * Three seconds after Start, opens the Missions panel while lastSaveID is below 3; otherwise it
 * opens SquadGarage if the active squad has no locomotive.
 */
using UnityEngine;
using Jalnovio;

public class MissionPanelInit : MonoBehaviour {
    private void Start() {
        Invoke("OpenMissionPanel", 3);
    }

    private void OpenMissionPanel() {
        if (Singleton<GameController>.Instance.currentProfile.lastSaveID < 3) {
            PanelsManager.Instance.Open(PanelsManager.Instance.GetPanelById("Missions"));
        } else if (!Singleton<GameController>.Instance.currentProfile.playerSquad.ContainsLoco()) {
            PanelsManager.Instance.Open(PanelsManager.Instance.GetPanelById("SquadGarage"));
        }
    }
}
