using System.Collections.Generic;
using UnityEngine;
using Jalnovio;

public class GameEvents : Singleton<GameEvents> {
    public delegate void GameAction();
    public delegate void BoolAction(bool value);
    public delegate void FloatAction(float value);
    public delegate void PasMissionAction(PasMission m);
    public delegate void FreightMissionAction(MissionSlot m);
    public delegate void MissionPointsAction(List<IMissionPointObject> points, bool pasMode);
    public delegate void CityAction(IMissionPointObject city);
    public delegate void TutorialAction(TutorialData d);
    public delegate void GameStateAction(GameController.GameState s);
    public delegate void TransformAction(Transform t);

    public static event PasMissionAction OnCancelPasMission;
    public static event PasMissionAction OnPasMissionCompleted;
    public static event BoolAction OnLocoTriggerActivated;
    public static event GameAction OnGameSceneLoaded;
    public static event FloatAction OnMapCameraOrthoSizeChanged;
    public static event MissionPointsAction OnSelectMissionPoints;
    public static event CityAction OnCitySelected;
    public static event GameAction OnNewProfile;
    public static event GameAction OnGameSaved;
    public static event FreightMissionAction OnDisplayFreightMission;
    public static event PasMissionAction OnPasMissionElementChange;
    public static event TutorialAction OnDisplayTutorial;
    public static event GameStateAction OnGameStateChange;
    public static event TransformAction OnCenterMapOnTransform;
    public static event PasMissionAction OnGPSToPasMissionDestination;
    public static event FreightMissionAction OnGPSToFreightMissionDestination;

    public void CancelPasMission(PasMission m) { OnCancelPasMission?.Invoke(m); }
    public void PasMissionCompleted(PasMission m) { OnPasMissionCompleted?.Invoke(m); }
    public void LocoTriggerActivated(bool reconfigure) { OnLocoTriggerActivated?.Invoke(reconfigure); }
    public void GameSceneLoaded() { OnGameSceneLoaded?.Invoke(); }
    public void MapCameraOrthoSizeChanged(float size) { OnMapCameraOrthoSizeChanged?.Invoke(size); }
    public void SelectMissionPoints(List<IMissionPointObject> points, bool pasMode) { OnSelectMissionPoints?.Invoke(points, pasMode); }
    public void CitySelected(IMissionPointObject city) { OnCitySelected?.Invoke(city); }
    public void NewProfile() { OnNewProfile?.Invoke(); }
    public void GameSaved() { OnGameSaved?.Invoke(); }
    public void PasMissionElementChange(PasMission m) { OnPasMissionElementChange?.Invoke(m); }
    public void DisplayTutorial(TutorialData d) { OnDisplayTutorial?.Invoke(d); }
    public void GameStateChange(GameController.GameState s) { OnGameStateChange?.Invoke(s); }
    public void CenterMapOnTransform(Transform t) { OnCenterMapOnTransform?.Invoke(t); }
    public void GPSToPasMissionDestination(PasMission m) { OnGPSToPasMissionDestination?.Invoke(m); }
    public void GPSToFreightMissionDestination(MissionSlot m) { OnGPSToFreightMissionDestination?.Invoke(m); }

    // Also makes m the selected freight mission (GameController.GetSelectedFreightMission).
    public void DisplayFreightMission(MissionSlot m) {
        GameController.Instance.currentProfile.selectedFreightMissionID = m != null ? m.id : -1;
        OnDisplayFreightMission?.Invoke(m);
    }
}
