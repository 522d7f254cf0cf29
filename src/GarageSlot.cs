using Jalnovio;
using UnityEngine;
using UnityEngine.EventSystems;

// A place before (begin) or after the train in edit mode; a click puts the picked vehicle there.
public class GarageSlot : MonoBehaviour, IPointerClickHandler {
    public bool begin;

    public void OnPointerClick(PointerEventData eventData) {
        UIWorkshop garage = GetComponentInParent<UIWorkshop>();
        if (garage.draggedItem == null) {
            return;
        }
        PlayerRailVehicle vehicle = garage.draggedItem.playerVehicle;
        garage.SelectItem(null);
        Profile profile = Singleton<GameController>.Instance.currentProfile;
        // Moving a vehicle already in the train reorders it; an abandoned one leaves its old squad.
        profile.playerSquad.playerRailVehicles.Remove(vehicle);
        foreach (PlayerSquad squad in profile.playerSquads) {
            squad.playerRailVehicles.Remove(vehicle);
        }
        profile.playerSquad.playerRailVehicles.Insert(begin ? 0 : profile.playerSquad.playerRailVehicles.Count, vehicle);
        profile.playerSquad.squadChanged = true;
        garage.OnlyRefresh();
        Profiles.GetInstance().SaveProfile(profile, Profiles.SaveType.AUTOSAVE);
    }
}
