using Jalnovio;
using UnityEngine;
using UnityEngine.EventSystems;

// A place before (begin) or after the train in edit mode; it takes the picked vehicle.
public class GarageSlot : MonoBehaviour, IDropHandler, IPointerClickHandler
{
    public bool begin;

    public void OnDrop(PointerEventData eventData)
    {
        Connect();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Connect();
    }

    public void Connect()
    {
        UIWorkshop garage = GetComponentInParent<UIWorkshop>();
        if (garage == null || garage.draggedItem == null)
        {
            return;
        }
        PlayerRailVehicle vehicle = garage.draggedItem.playerVehicle;
        garage.SelectItem(null);
        Profile profile = Singleton<GameController>.Instance.currentProfile;
        // Moving a vehicle already in the train reorders it; an abandoned one leaves its old squad.
        profile.playerSquad.playerRailVehicles.Remove(vehicle);
        foreach (PlayerSquad squad in profile.playerSquads)
        {
            squad.playerRailVehicles.Remove(vehicle);
        }
        if (begin)
        {
            profile.playerSquad.playerRailVehicles.Insert(0, vehicle);
        }
        else
        {
            profile.playerSquad.playerRailVehicles.Add(vehicle);
        }
        profile.playerSquad.squadChanged = true;
        garage.OnlyRefresh();
        Profiles.GetInstance().SaveProfile(profile, Profiles.SaveType.AUTOSAVE);
    }
}
