using UnityEngine;
using UnityEngine.UI;

public class MissionFreightItem : MonoBehaviour
{
    public MissionSlot freightMission;
    public Toggle toggle;
    public UIMissions panel;
    public Text productUI;
    public Text sourceUI;
    public Text destinationUI;
    public Text profitUI;
    public Text distanceUI;

    public void Build()
    {
        SetText(productUI, freightMission.product.productName);
        SetText(sourceUI, freightMission.GetSourceStationName());
        SetText(destinationUI, freightMission.GetDestinationStationName());
        SetText(profitUI, freightMission.GetProfit().ToString());
        SetText(distanceUI, freightMission.GetFormattedDistanceToFreightStationInKM());
        toggle.onValueChanged.AddListener(isOn => panel.FreigtMissionClick(isOn ? freightMission : null));
    }

    static void SetText(Text text, string value)
    {
        if (text != null) {
            text.text = value;
        }
    }
}
