using UnityEngine;
using Jalnovio;

public class MainMenu : MonoBehaviour {
    /// <summary>
    /// The Play button: a usable or new profile plays, a broken one with restore points opens the
    /// RestoreProfile panel.
    /// </summary>
    public void PlayClick() {
        if (GetComponent<LoadProfile>().Load()) {
            PanelsManager.Instance.OpenScene("Game");
        } else {
            PanelsManager.Instance.Open(PanelsManager.Instance.GetPanelById("RestoreProfile"));
        }
    }
}
