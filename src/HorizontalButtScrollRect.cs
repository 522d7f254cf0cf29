using UnityEngine;
using UnityEngine.UI;

// Scrolls a ScrollRect sideways while an arrow button is held (0 = left end, 1 = right end).
public class HorizontalButtScrollRect : MonoBehaviour {
    public ScrollRect scrollRect;
    // Normalized positions per second.
    public float speed = 1f;

    int direction;

    public void RightButtonDown() {
        direction = 1;
    }
    public void LeftButtonDown() {
        direction = -1;
    }
    public void ButtonUp() {
        direction = 0;
    }

    void Update() {
        if (direction != 0) {
            scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition + direction * speed * Time.unscaledDeltaTime);
        }
    }
}
