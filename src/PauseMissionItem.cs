/*
 * Shows a freight job's summary in the pause panel and passes this row to the panel when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMissionItem : MonoBehaviour {
    public MissionSlot freightMission;
    public UIPause panel;
    public Text label;
    public Button button;

    public void Build() {
        label.text = freightMission.GetFormattedMissionInfo();
        button.onClick.AddListener(() => panel.ClickItem(this));
    }
}
