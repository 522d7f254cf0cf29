using UnityEngine;
using UnityEngine.UI;

// Must sit on an active object (TutorialManager finds it); the page is shown on the popup child.
public class UITutorialPopup : MonoBehaviour
{
    public GameObject popup;
    public Text text;

    TutorialData current;

    public void Show(TutorialData data)
    {
        current = data;
        string pageText = data.tutorialText ?? string.Empty;
        text.text = data.forceCaps ? pageText.ToUpper() : pageText;
        popup.SetActive(true);
    }

    public TutorialData GetCurrentData()
    {
        return current;
    }

    public void Close()
    {
        current = null;
        popup.SetActive(false);
    }
}
