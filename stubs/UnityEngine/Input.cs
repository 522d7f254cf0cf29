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

    public enum KeyCode {
        None, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public enum TextAnchor { MiddleCenter = 4 }
}
