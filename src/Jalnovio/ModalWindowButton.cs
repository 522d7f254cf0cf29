/*
 * Holds the label and Button that ModalWindow.AddButton fills in and wires.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalnovio {
    public class ModalWindowButton : MonoBehaviour {
        public Text label;
        public Button button;
    }
}
