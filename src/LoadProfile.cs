/*
 * Loads the profile named by the SlotId PlayerPrefs key, or builds a new one, hands it to
 * GameController, autosaves it and stores its ID back under SlotId. A new profile also gets the
 * starting squad and the configured start coins and gems.
 */
using UnityEngine;

public class LoadProfile : MonoBehaviour {
    [DisableEdit]
    public bool forceNewSave;

    public bool Load() {
        Profile profile = new Profile();

        bool newSave = true;

        // Without a SlotId key the empty Profile above is used as a new save. Its ID stays empty
        // until SaveProfile generates one, and that ID is then written to SlotId.
        if (PlayerPrefs.HasKey("SlotId")) {
            profile = Profiles.GetInstance().LoadProfile(PlayerPrefs.GetString("SlotId"));

            if (profile == null || !CheckIfSaveOk(profile)) {
                // If the save is broken but backups exist in its previous folder, Load returns
                // false without saving or changing PlayerPrefs, unless forceNewSave is set.
                if (!forceNewSave && Profiles.GetInstance().GetPreviousList(PlayerPrefs.GetString("SlotId")).Count != 0) {
                    Debug.LogError("Load Profile failed");

                    return false;
                }
                Debug.LogError("Load Profile error, create new");
                profile = new Profile();
                newSave = true;
                Jalnovio.Singleton<GameEvents>.Instance.NewProfile();
                // The new profile keeps the slot's ID, so its save goes to the same folder as the
                // broken one.
                profile.profileID = PlayerPrefs.GetString("SlotId");
            } else {
                newSave = false;
            }
        }

        // SetFirstPlayerSquad works on GameController.currentProfile, so the profile is passed to
        // SetProfile before the squad is built.
        Jalnovio.Singleton<GameController>.Instance.SetProfile(profile);

        if (newSave) {
            SetFirstPlayerSquad();
            profile.profileData.coins = Jalnovio.Singleton<GameController>.Instance.environmentConfiguration.startCoinsValue;
            profile.profileData.gems = Jalnovio.Singleton<GameController>.Instance.environmentConfiguration.startGemsValue;
            PlayerPrefs.SetInt("FirstPasMission", 1);
        }

        Profiles.GetInstance().SaveProfile(profile, Profiles.SaveType.AUTOSAVE);
        PlayerPrefs.SetString("SlotId", profile.profileID);
        return true;
    }

    /// <summary>
    /// A save counts as usable only if it has a non-null first locomotive and a non-null first
    /// wagon.
    /// </summary>
    private bool CheckIfSaveOk(Profile profile) {
        if (profile.playerLocos == null || profile.playerLocos.Count == 0 || profile.playerLocos[0] == null) {
            Debug.LogError("EasySave error: player loco missing!");
            return false;
        }
        if (profile.playerWagons == null || profile.playerWagons.Count == 0 || profile.playerWagons[0] == null) {
            Debug.LogError("EasySave error: player wagons missing!");
            return false;
        }
        return true;
    }

    private void SetFirstPlayerSquad() {
        if (Jalnovio.Singleton<GameController>.Instance.currentProfile == null) {
            Debug.LogError("Current profile = null");
            return;
        }
        foreach (RailVehicleObject railObject in Jalnovio.Singleton<GameController>.Instance.firstSquad) {
            // The type check is exact, so a subclass of WagonObject or DieselLocoObject falls
            // through to the error branch and is skipped.
            if (railObject.GetType().Equals(typeof(WagonObject))) {
                PlayerRailVehicle playerWagon = new PlayerWagon((WagonObject)railObject);
                // Each vehicle is added both to the owned list and to the active squad.
                Jalnovio.Singleton<GameController>.Instance.currentProfile.playerWagons.Add(playerWagon);
                Jalnovio.Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles.Add(playerWagon);
            } else if (railObject.GetType().Equals(typeof(DieselLocoObject))) {
                PlayerRailVehicle playerDiesel = new PlayerDieselLoco((DieselLocoObject)railObject);
                playerDiesel.Refuel();
                Jalnovio.Singleton<GameController>.Instance.currentProfile.playerLocos.Add(playerDiesel);
                Jalnovio.Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles.Add(playerDiesel);
            } else {
                Debug.LogError("Create first squad error");
            }
        }
    }
}
