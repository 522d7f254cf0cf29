/*
 * Base screen that PanelsManager finds by id and drives through Open, Pause, Resume and Close;
 * each does nothing unless overridden.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalnovio {
    public class Panel : MonoBehaviour {
        public string id;

        public virtual void Open(Dictionary<string, object> panelParams = null) {
        }

        public virtual void Close() {
        }

        public virtual void Pause() {
        }

        public virtual void Resume() {
        }
    }
}
