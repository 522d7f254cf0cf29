/*
 * A hub of static events, one per game notification, each raised through an instance method on the
 * GameEvents singleton. Subscribers attach to the static events without needing the instance,
 * while raisers go through Singleton<GameEvents>.Instance, as GameController does on loading the
 * Game scene. Each raiser checks for subscribers first, so raising with none attached does
 * nothing. DisplayFreightMission alone also changes state, writing the selected mission id into
 * the current profile.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalnovio;

public class GameEvents : Singleton<GameEvents> {
    /// <summary>
    /// One delegate type per payload shape, shared by several events: four events use
    /// PasMissionAction, three use GameAction and two use FreightMissionAction.
    /// </summary>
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

    /// <summary>
    /// Static, so a subscription belongs to the class rather than to any one GameEvents object, and
    /// a subscriber that never unsubscribes stays attached.
    /// </summary>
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

    /// <summary>
    /// Without the null check, invoking an event with no subscribers would throw
    /// NullReferenceException; every raiser below follows the same pattern.
    /// </summary>
    public void CancelPasMission(PasMission m) {
        if (OnCancelPasMission != null) {
            OnCancelPasMission(m);
        }
    }
    public void PasMissionCompleted(PasMission m) {
        if (OnPasMissionCompleted != null) {
            OnPasMissionCompleted(m);
        }
    }
    public void LocoTriggerActivated(bool reconfigure) {
        if (OnLocoTriggerActivated != null) {
            OnLocoTriggerActivated(reconfigure);
        }
    }
    /// <summary>
    /// Raised by GameController after each load of the scene named Game.
    /// </summary>
    public void GameSceneLoaded() {
        if (OnGameSceneLoaded != null) {
            OnGameSceneLoaded();
        }
    }
    public void MapCameraOrthoSizeChanged(float size) {
        if (OnMapCameraOrthoSizeChanged != null) {
            OnMapCameraOrthoSizeChanged(size);
        }
    }
    public void SelectMissionPoints(List<IMissionPointObject> points, bool pasMode) {
        if (OnSelectMissionPoints != null) {
            OnSelectMissionPoints(points, pasMode);
        }
    }
    public void CitySelected(IMissionPointObject city) {
        if (OnCitySelected != null) {
            OnCitySelected(city);
        }
    }
    public void NewProfile() {
        if (OnNewProfile != null) {
            OnNewProfile();
        }
    }
    public void GameSaved() {
        if (OnGameSaved != null) {
            OnGameSaved();
        }
    }
    public void PasMissionElementChange(PasMission m) {
        if (OnPasMissionElementChange != null) {
            OnPasMissionElementChange(m);
        }
    }
    public void DisplayTutorial(TutorialData d) {
        if (OnDisplayTutorial != null) {
            OnDisplayTutorial(d);
        }
    }
    public void GameStateChange(GameController.GameState s) {
        if (OnGameStateChange != null) {
            OnGameStateChange(s);
        }
    }
    public void CenterMapOnTransform(Transform t) {
        if (OnCenterMapOnTransform != null) {
            OnCenterMapOnTransform(t);
        }
    }
    public void GPSToPasMissionDestination(PasMission m) {
        if (OnGPSToPasMissionDestination != null) {
            OnGPSToPasMissionDestination(m);
        }
    }
    public void GPSToFreightMissionDestination(MissionSlot m) {
        if (OnGPSToFreightMissionDestination != null) {
            OnGPSToFreightMissionDestination(m);
        }
    }

    // Also makes m the selected freight mission (GameController.GetSelectedFreightMission).
    public void DisplayFreightMission(MissionSlot m) {
        // Needs GameController to hold a current profile. The id is stored before subscribers run,
        // so a handler calling GetSelectedFreightMission already finds m when it is among the
        // current missions; null stores -1 and is still passed on.
        GameController.Instance.currentProfile.selectedFreightMissionID = m != null ? m.id : -1;
        if (OnDisplayFreightMission != null) {
            OnDisplayFreightMission(m);
        }
    }
}
