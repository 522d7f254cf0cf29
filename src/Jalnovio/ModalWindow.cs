using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalnovio {
    public class ModalWindow : MonoBehaviour {
        public static ModalWindow Instance { get; private set; }
        public Text description;
        public RectTransform buttonsContainer;
        Dictionary<string, ModalWindowButton> buttons = new Dictionary<string, ModalWindowButton>();

        // The window is built active so Awake registers it, then hides until Show.
        void Awake() {
            Instance = this;
            gameObject.SetActive(false);
        }

        void OnDestroy() {
            if (Instance == this) {
                Instance = null;
            }
        }

        public void Initialize() {
            description.text = string.Empty;
            UIUtils.ClearContainer(buttonsContainer);
            buttons.Clear();
        }

        public void SetDescription(string text) {
            description.text = text;
        }

        public ModalWindowButton AddButton(RectTransform buttonPrefab, string label, UnityEvent onClick, string id) {
            RectTransform item = UIUtils.InstantiateItem(buttonPrefab, buttonsContainer);
            ModalWindowButton button = item.GetComponent<ModalWindowButton>();
            button.label.text = label;
            // Hidden first: the listener may open the next dialog in this same window.
            button.button.onClick.AddListener(() => {
                Hide();
                onClick?.Invoke();
            });
            buttons[id] = button;
            return button;
        }

        public ModalWindowButton GetButtonById(string id) {
            ModalWindowButton button;
            if (!buttons.TryGetValue(id, out button)) {
                Debug.LogError("ModalWindow: no button with id " + id);
                return null;
            }
            return button;
        }

        public void Show() {
            gameObject.SetActive(true);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }
    }
}
