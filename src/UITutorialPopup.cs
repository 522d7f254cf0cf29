using UnityEngine;
using UnityEngine.UI;

// Must sit on an active object (TutorialManager finds it); the page is shown on the popup child.
public class UITutorialPopup : MonoBehaviour {
    public GameObject popup;
    public Text text;

    TutorialData current;

    public void Show(TutorialData data) {
        current = data;
        text.text = data.forceCaps ? data.tutorialText.ToUpper() : data.tutorialText;
        popup.SetActive(true);
    }

    public TutorialData GetCurrentData() {
        return current;
    }

    public void Close() {
        current = null;
        popup.SetActive(false);
    }
}
