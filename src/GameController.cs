/*
 * Keeps the game's persistent state across scene loads: the asset lists and colours set at
 * creation, the current profile, and the player's current train. On each load of the Game scene it
 * raises GameSceneLoaded through GameEvents. SpawnTrain assembles a train from a PlayerSquad's
 * vehicles, builds it inactive, activates it, records it as current and then announces it through
 * TrainEvents, where CameraManager attaches the camera to its main loco. Profile helpers pick the
 * selected freight mission and recompute lock tables from the vehicles the player owns.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Jalnovio;

public class GameController : Singleton<GameController> {
    public enum GameState { NotSet, Missions, Game, Pause, Garage }

    public EnvironmentConfiguration environmentConfiguration;
    public List<RailVehicleObject> firstSquad = new List<RailVehicleObject>();
    public List<DieselLocoObject> locoList = new List<DieselLocoObject>();
    public List<WagonObject> wagonList = new List<WagonObject>();
    public List<MissionPointObject> missionPointList = new List<MissionPointObject>();
    public List<PasMissionPointObject> pasMissionPointList = new List<PasMissionPointObject>();
    public Color activeMissionPointColor = Color.green;
    public Color inactiveMissionPointColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    public Color intermediateMissionPointColor = Color.blue;
    public bool cheatsEnabled;
    public List<UIMissionPoint> uiMissionPoints = new List<UIMissionPoint>();

    Profile m_currentProfile;
    public Profile currentProfile {
        get {
            return m_currentProfile;
        }
        set {
            m_currentProfile = value;
        }
    }
    TrainPseudoPhysic m_currentTrainPP;
    public TrainPseudoPhysic CurrentTrainPP {
        get {
            return m_currentTrainPP;
        }
        private set {
            m_currentTrainPP = value;
        }
    }
    TrainSquad m_currentTrainSquad;
    public TrainSquad CurrentTrainSquad {
        get {
            return m_currentTrainSquad;
        }
        private set {
            m_currentTrainSquad = value;
        }
    }

    /// <summary>
    /// Survives scene loads, so the Game builder's Controller check finds this instance and makes
    /// no second one; the sceneLoaded handler is removed again in OnDestroy.
    /// </summary>
    void Awake() {
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += SceneLoaded;
    }

    void OnDestroy() {
        SceneManager.sceneLoaded -= SceneLoaded;
    }

    /// <summary>
    /// Only the scene named Game raises the event; loading Menu raises nothing.
    /// </summary>
    void SceneLoaded(Scene scene, LoadSceneMode mode) {
        if (scene.name == "Game") {
            Singleton<GameEvents>.Instance.GameSceneLoaded();
        }
    }

    public void SetProfile(Profile p) {
        currentProfile = p;
    }

    // Callers pass no spawn point or mission, and the profile keeps no train position: a respawn
    // stands where the train it replaces stands, a first train at the origin.
    public void SpawnTrain(PlayerSquad squad, Transform spawnPoint = null, bool restorePosition = false, MissionSlot mission = null) {
        GameObject train = new GameObject("Train");
        // Built inactive so every component gets its fields before Awake/OnEnable.
        train.SetActive(false);
        train.layer = 18;
        // Checked before CurrentTrainSquad is replaced below, so it still refers to the previous
        // train.
        if (CurrentTrainSquad != null) {
            train.transform.position = CurrentTrainSquad.transform.position;
            train.transform.rotation = CurrentTrainSquad.transform.rotation;
        }
        TrainSquad trainSquad = train.AddComponent<TrainSquad>();
        trainSquad.playerSquad = squad;
        TrainPseudoPhysic pseudoPhysic = train.AddComponent<TrainPseudoPhysic>();
        train.AddComponent<TrainEngine>();
        train.AddComponent<Collider>();
        // Vehicles line up behind the root 15 units apart in list order: index 0 at z 0, index 2
        // at z -30.
        for (int i = 0; i < squad.playerRailVehicles.Count; i++) {
            PlayerRailVehicle vehicle = squad.playerRailVehicles[i];
            GameObject go = AddChild(train, vehicle.railVehicleSO.name);
            go.transform.localPosition = new Vector3(0, 0, -15f * i);
            // Only the first loco in the list becomes mainLoco; later locos get a RailVehicle and
            // nothing else.
            if (vehicle.IsLoco()) {
                RailVehicle loco = go.AddComponent<RailVehicle>();
                if (trainSquad.mainLoco == null) {
                    trainSquad.mainLoco = loco;
                }
                continue;
            }
            // Every non-loco vehicle is taken as a PlayerWagon and its asset as a WagonObject; a
            // vehicle of another type makes the cast throw.
            PlayerWagon wagon = (PlayerWagon)vehicle;
            go.AddComponent<TrainWagonPseudoPhysic>().data = (WagonObject)vehicle.railVehicleSO;
            TrainWagonMissionSlot slot = go.AddComponent<TrainWagonMissionSlot>();
            slot.playerVehicle = vehicle;
            slot.missionSlot = wagon.mission;
            if (vehicle.IsFreightWagon()) {
                WagonCargos cargos = go.AddComponent<WagonCargos>();
                cargos.emptyWagonMeshesOff = new GameObject[0];
                cargos.emptyWagonMeshesOn = new GameObject[0];
                cargos.cargoParentGO = AddChild(go, "Cargo");
                // Cargo appears at spawn only when the wagon's mission has reached TrainLoaded.
                if (wagon.mission != null && wagon.mission.missionState == MissionSlot.MissionState.TrainLoaded) {
                    cargos.LoadCargo(wagon.mission.product);
                }
            } else if (vehicle.IsPasWagon()) {
                go.AddComponent<Animator>();
                go.AddComponent<WagonDoor>().sonda = AddChild(go, "Sonda");
            }
        }
        // Activation runs the components' Awake and OnEnable with their fields already set, and
        // the train is recorded as current before the spawn event, so a handler reading
        // CurrentTrainSquad gets the new train.
        train.SetActive(true);
        CurrentTrainSquad = trainSquad;
        CurrentTrainPP = pseudoPhysic;
        Singleton<TrainEvents>.Instance.PlayerTrainSpawn(trainSquad);
    }

    GameObject AddChild(GameObject parent, string name) {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    // The selected mission is kept as profile.selectedFreightMissionID (set by
    // GameEvents.DisplayFreightMission); an unknown id falls back to the first current mission.
    public MissionSlot GetSelectedFreightMission() {
        List<MissionSlot> missions = currentProfile.CurrentMissions;
        MissionSlot selected = missions.Find(m => m.id == currentProfile.selectedFreightMissionID);
        return selected != null ? selected : missions.FirstOrDefault();
    }

    // A model stays locked until the player owns a vehicle of it.
    public void CheckWagonsForLock() {
        Profile p = currentProfile;
        // Each table is index-aligned with its list: with locoList [A, B] and only a B owned,
        // locoLockTable is [true, false].
        p.locoLockTable = locoList.Select(so => !p.playerLocos.Any(v => v.railVehicleSO == so)).ToArray();
        p.wagonLockTable = wagonList.Select(so => !p.playerWagons.Any(v => v.railVehicleSO == so)).ToArray();
    }

    public void LogMissionPoint(UIMissionPoint point) {
        uiMissionPoints.Add(point);
    }

    public void LogOutMissionPoint(UIMissionPoint point) {
        uiMissionPoints.Remove(point);
    }

    /// <summary>
    /// Sets only Time.timeScale back to 1; no GameState change is raised here.
    /// </summary>
    public void UnpauseGame() {
        Time.timeScale = 1f;
    }
}
