// Stand-in for the Unity engine: Input (keys and wheel set by the host console), KeyCode, TextAnchor.
using System.Collections.Generic;

namespace UnityEngine {
    public static class Input {
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static float scroll;

        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? scroll : 0f; }

        // Not Unity: set by the host console for the next frame; Engine.Step clears them after it.
        public static void SetKeyUp(KeyCode key) { keysUp.Add(key); }
        public static void SetScroll(float delta) { scroll = delta; }

        internal static void EndFrame() {
            keysUp.Clear();
            scroll = 0f;
        }
    }

    // The keys the game reads.
    public enum KeyCode { O = 111, P }

    public enum TextAnchor { MiddleCenter = 4 }
}
