using UnityEngine;

public class CameraManager : MonoBehaviour {
    static CameraManager instance;
    public static CameraManager Instance {
        get {
            return instance;
        }
        private set {
            instance = value;
        }
    }
    public Camera mainCamera;

    void Awake() {
        Instance = this;
    }

    void OnEnable() {
        TrainEvents.OnPlayerTrainSpawn += AttachToTrain;
    }

    void OnDisable() {
        TrainEvents.OnPlayerTrainSpawn -= AttachToTrain;
    }

    // The camera follows the train by riding on its main loco, keeping its world placement.
    void AttachToTrain(TrainSquad trainSquad) {
        mainCamera.transform.SetParent(trainSquad.GetMainLoco.Body.transform);
    }
}
