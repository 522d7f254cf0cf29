using UnityEngine;
using UnityEngine.UI;

public class PasMissionScheduleBox : MonoBehaviour {
    public PasMissionElement missionElement;
    public Text stationNameUI;
    public Text timeUI;
    public Text distanceUI;

    // Time: the arrival once reached, else the scheduled one. Distance: from the last station reached, "-" once passed.
    public void Build() {
        stationNameUI.text = missionElement.station.stationName;
        timeUI.text = TimeUtils.FormatTime1(missionElement.reached ? missionElement.arrivalTime : missionElement.scheduledTime);
        distanceUI.text = missionElement.reached || missionElement.relativeDistance < 0 ? "-" : (missionElement.relativeDistance / 1000f).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " km";
    }
}
