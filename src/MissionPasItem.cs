/*
 * Fills one passenger mission row from its PasMission; the toggle passes the mission to the panel
 * when on and null when off.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionPasItem : MonoBehaviour {
    public PasMission pasMission;
    public Toggle toggle;
    public UIMissions panel;
    public Text firstStationUI;
    public Text lastStationUI;
    public Text profitUI;
    public Text distanceUI;

    public void Build() {
        firstStationUI.text = pasMission.GetFirstSationName();
        lastStationUI.text = pasMission.GetLastSationName();
        profitUI.text = pasMission.GetProfit().ToString();
        // Metres become whole kilometres by truncation: 12,900 m shows as 12 km.
        distanceUI.text = (int)(pasMission.GetTotalMissionDistance() / 1000f) + " km";
        toggle.onValueChanged.AddListener(isOn => panel.pasMissionClick(isOn ? pasMission : null));
    }
}
