using UnityEngine;
using UnityEngine.UI;

public class PauseMissionItem : MonoBehaviour
{
    public MissionSlot freightMission;
    public UIPause panel;
    public Text label;
    public Button button;

    public void Build()
    {
        if (label != null) {
            label.text = freightMission.GetFormattedMissionInfo();
        }
        if (button == null) {
            button = GetComponent<Button>();
        }
        button.onClick.AddListener(() => panel.ClickItem(this));
    }
}
