/*
 * Runs one reusable dialog: callers Initialize it, set the text, add buttons by id, then Show it.
 * Each button hides the window before running its UnityEvent. GetButtonById hands back a built
 * button so callers can adjust it. The single instance is set in Awake and read through Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalnovio {
    public class ModalWindow : MonoBehaviour {
        static ModalWindow instance;
        public static ModalWindow Instance {
            get {
                return instance;
            }
            private set {
                instance = value;
            }
        }
        public Text description;
        public RectTransform buttonsContainer;
        Dictionary<string, ModalWindowButton> buttons = new Dictionary<string, ModalWindowButton>();

        // The window is built active so Awake registers it, then hides until Show.
        void Awake() {
            Instance = this;
            gameObject.SetActive(false);
        }

        public void Initialize() {
            description.text = string.Empty;
            // Old buttons and the id map are both cleared, so a reused dialog starts empty.
            UIUtils.ClearContainer(buttonsContainer);
            buttons.Clear();
        }

        public void SetDescription(string text) {
            description.text = text;
        }

        public void AddButton(RectTransform buttonPrefab, string label, UnityEvent onClick, string id) {
            RectTransform item = UIUtils.InstantiateItem(buttonPrefab, buttonsContainer);
            ModalWindowButton button = item.GetComponent<ModalWindowButton>();
            button.label.text = label;
            // Hidden first: the listener may open the next dialog in this same window.
            button.button.onClick.AddListener(() => {
                gameObject.SetActive(false);
                if (onClick != null) {
                    onClick.Invoke();
                }
            });
            // A repeated id replaces the map entry, but the earlier button stays in the container
            // and keeps its listener.
            buttons[id] = button;
        }

        public ModalWindowButton GetButtonById(string id) {
            // Indexer lookup: an id not added since the last Initialize throws
            // KeyNotFoundException.
            return buttons[id];
        }

        public void Show() {
            gameObject.SetActive(true);
        }
    }
}
