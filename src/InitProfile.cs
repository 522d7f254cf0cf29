/*
 * Prepares the current profile once the scene starts: it spawns the player's train, lays tracks
 * for each active freight mission and restores the passenger mission, then autosaves the current
 * profile every 30 seconds. Each step reads GameController.currentProfile, so the profile must be
 * set before this component's Start runs. A null profile is logged and that step is skipped.
 */
using UnityEngine;
using Jalnovio;

public class InitProfile : MonoBehaviour {
    private void Start() {
        SpawnTrain();
        InitFreightMissions();
        InitPasMission();
        // The first autosave runs 30 seconds after Start and then every 30 seconds; the method is
        // looked up by its name string, so renaming Saver stops the autosave.
        InvokeRepeating("Saver", 30, 30);
    }

    private void SpawnTrain() {
        if (Singleton<GameController>.Instance.currentProfile == null) {
            Debug.LogError("Spawn train error! currentProfile = null");
            return;
        }
        if (Singleton<GameController>.Instance.currentProfile.playerSquad == null) {
            Debug.LogError("Spawn train error! playerSquad = null");
            return;
        }
        // A squad without a locomotive gets the first owned locomotive added, so playerLocos must
        // hold at least one entry here; LoadProfile's save check requires one for loaded saves.
        if (!Singleton<GameController>.Instance.currentProfile.playerSquad.ContainsLoco()) {
            Debug.LogError("Spawn train warning! playerSquad.ContainsLoco() = false");
            Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles.Add(Singleton<GameController>.Instance.currentProfile.playerLocos[0]);
        }
        Singleton<GameController>.Instance.SpawnTrain(Singleton<GameController>.Instance.currentProfile.playerSquad, null, true, null);
    }

    private void InitFreightMissions() {
		if (Singleton<GameController>.Instance.currentProfile != null && Singleton<GameController>.Instance.currentProfile.CurrentMissions != null
            && Singleton<GameController>.Instance.currentProfile.CurrentMissions.Count > 0) {
            foreach (MissionSlot ms in Singleton<GameController>.Instance.currentProfile.CurrentMissions) {
                TracksManager.Instance.SetTracks(ms);
            }
			Singleton<GameEvents>.Instance.DisplayFreightMission(Singleton<GameController>.Instance.GetSelectedFreightMission());
        }
		// Wagon locks are checked even when there are no freight missions.
		Singleton<GameController>.Instance.CheckWagonsForLock();
    }

    private void InitPasMission() {
        if (Singleton<GameController>.Instance.currentProfile != null && Singleton<GameController>.Instance.currentProfile.currentPasMission != null) {
            // Station objects are set on the mission before TrainStationPassengersManager selects
            // it.
            Singleton<GameController>.Instance.currentProfile.currentPasMission.SetStationsGO();
            TrainStationPassengersManager.Instance.SelectPasMission(Singleton<GameController>.Instance.currentProfile.currentPasMission, false);
            Singleton<GameEvents>.Instance.PasMissionElementChange(Singleton<GameController>.Instance.currentProfile.currentPasMission);
        }
    }

    private void Saver() {
        if (Singleton<GameController>.Instance.currentProfile != null) {
            Profiles.GetInstance().SaveProfile(Singleton<GameController>.Instance.currentProfile, Profiles.SaveType.AUTOSAVE);
        } else {
            Debug.LogError("Saver: currentProfile = null");
        }
    }
}
