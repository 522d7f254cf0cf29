using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// One vehicle in the workshop. In edit mode a click picks it for a GarageSlot, and the remove
// button takes a connected or abandoned vehicle out of its train.
public class UIWorkshopVehicleItem : MonoBehaviour, IPointerClickHandler {
    public PlayerRailVehicle playerVehicle;
    public Text countValueUI;
    public GameObject countValueBg;
    public UIWorkshop squadGarage;
    public Text nameLabel;
    public Text stateLabel;
    // Carries a Button: opens the workshop popup for the vehicle.
    public GameObject fixRefuelIcon;
    public Button removeButton;

    public void Build() {
        fixRefuelIcon.GetComponent<Button>().onClick.AddListener(() => squadGarage.FixRefuel(playerVehicle));
        removeButton.onClick.AddListener(RemoveClick);
        nameLabel.text = playerVehicle.railVehicleSO.modelName;
        string state = "Brakes " + playerVehicle.GetFormattedBrakeState() + "%";
        PlayerDieselLoco loco = playerVehicle as PlayerDieselLoco;
        if (loco != null) {
            state += " Engine " + loco.GetFormattedEngineState() + "% Fuel " + Mathf.RoundToInt(loco.fuel) + " gal";
        }
        stateLabel.text = state;
        removeButton.gameObject.SetActive(squadGarage.editMode && (playerVehicle.IsConnected() || playerVehicle.IsAbandoned()));
    }

    public void ShowFixRefuelIcon(bool show) {
        fixRefuelIcon.SetActive(show);
    }

    // DisconectVehicleItem saves but does not refresh the containers.
    void RemoveClick() {
        squadGarage.DisconectVehicleItem(this);
        squadGarage.OnlyRefresh();
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (squadGarage.editMode) {
            squadGarage.SelectItem(this);
        }
    }
}
