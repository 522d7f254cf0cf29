/*
 * Fills one passenger job row and asks UIPasJobs to show its schedule whenever the toggle turns
 * on; turning it off does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PasJobsSingleMission : MonoBehaviour {
    public PasMission mission;
    public Toggle toggle;
    public UIPasJobs uiPasJobs;
    public Text firstStationUI;
    public Text lastStationUI;
    public Text profitUI;
    public Text distanceUI;

    public void Build(bool selected) {
        firstStationUI.text = mission.GetFirstSationName();
        lastStationUI.text = mission.GetLastSationName();
        profitUI.text = mission.GetProfit().ToString();
        // Truncates, unlike the freight rows, which round: 4,750 m reads 4 km here.
        distanceUI.text = (int)(mission.GetTotalMissionDistance() / 1000f) + " km";
        toggle.onValueChanged.AddListener(isOn => {
            if (isOn) {
                uiPasJobs.DisplaySchedule(mission);
            }
        });
    }
}
