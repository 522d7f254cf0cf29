/*
 * Fills one freight offer row from its MissionSlot. The toggle reports to the panel: the slot when
 * switched on, null when switched off.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionFreightItem : MonoBehaviour {
    public MissionSlot freightMission;
    public Toggle toggle;
    public UIMissions panel;
    public Text productUI;
    public Text sourceUI;
    public Text destinationUI;
    public Text profitUI;
    public Text distanceUI;

    public void Build() {
        productUI.text = freightMission.product.productName;
        sourceUI.text = freightMission.GetSourceStationName();
        destinationUI.text = freightMission.GetDestinationStationName();
        profitUI.text = freightMission.GetProfit().ToString();
        distanceUI.text = freightMission.GetFormattedDistanceToFreightStationInKM();
        // Each Build call adds another listener, so building a row twice sends every toggle change
        // twice.
        toggle.onValueChanged.AddListener(isOn => panel.FreigtMissionClick(isOn ? freightMission : null));
    }
}
