/*
 * Panel shown and hidden by toggling its own GameObject; panel parameters are ignored.
 */
using System.Collections.Generic;

public class SimplePanel : Jalnovio.Panel {
    public override void Open(Dictionary<string, object> panelParams = null) {
        gameObject.SetActive(true);
    }

    public override void Close() {
        gameObject.SetActive(false);
    }
}
