/*
 * A modal window button with an extra Text for a price.
 */
using UnityEngine.UI;

namespace Jalnovio {
    public class ModalWindowButtonWithPrice : ModalWindowButton {
        public Text price;
    }
}
