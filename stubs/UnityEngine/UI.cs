// Stand-in for the Unity engine: UnityEngine.UI widgets. They keep values and fire their events;
// the host console clicks them and prints them (`show`). No layout: scroll positions are plain values.
using UnityEngine.Events;

namespace UnityEngine.UI {
    public class Text : MonoBehaviour {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Button : MonoBehaviour {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    // Range 0..1 (no caller sets another), so normalizedValue is the value.
    public class Slider : MonoBehaviour {
        [SerializeField] float m_Value;
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();
        public float normalizedValue { get { return m_Value; } set { this.value = value; } }

        public float value {
            get { return m_Value; }
            set {
                value = Mathf.Clamp01(value);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Toggle : MonoBehaviour {
        [SerializeField] bool m_IsOn;
        public ToggleGroup group;
        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        // As in Unity, turning an active toggle on first turns off the other active toggles of its group.
        public bool isOn {
            get { return m_IsOn; }
            set {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && group != null && gameObject.activeInHierarchy)
                    foreach (Toggle t in FindObjectsOfType<Toggle>()) if (t != this && t.group == group) t.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour { }

    public class ScrollRect : MonoBehaviour {
        // 1 is the top (vertical) and the right end (horizontal), as in Unity.
        public float verticalNormalizedPosition = 1f, horizontalNormalizedPosition;
    }

    public class LayoutElement : MonoBehaviour {
        public float preferredHeight = -1f;
    }
}
