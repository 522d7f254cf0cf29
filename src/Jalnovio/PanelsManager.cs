/*
 * Keeps a stack of open panels, taken from the serialized panels list. Open pauses the previous
 * top and pushes the new panel. Back pops and closes the top, then resumes the one beneath. Close
 * closes every panel from the top down. OpenScene drops the stack before loading a scene. The
 * instance is set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Jalnovio {
    public class PanelsManager : MonoBehaviour {
        static PanelsManager instance;
        public static PanelsManager Instance {
            get {
                return instance;
            }
            private set {
                instance = value;
            }
        }
        public List<Panel> panels = new List<Panel>();
        List<Panel> stack = new List<Panel>();

        Panel Top {
            get {
                // Null for an empty stack; Open and Back check for it before pausing or resuming.
                return stack.Count > 0 ? stack[stack.Count - 1] : null;
            }
        }

        void Awake() {
            Instance = this;
        }

        public Panel GetPanelById(string id) {
            foreach (Panel panel in panels) {
                if (panel.id == id) {
                    return panel;
                }
            }
            Debug.LogError("PanelsManager: no panel with id " + id);
            return null;
        }

        public void Open(Panel panel, Dictionary<string, object> panelParams = null) {
            // An unknown id (GetPanelById logged it) opens nothing.
            if (panel == null) {
                return;
            }
            // A top panel that hid itself (e.g. UIPause.ResumeGame) left the screen, and with it
            // the paused panels under it.
            while (stack.Count > 0 && !Top.gameObject.activeSelf) {
                stack.RemoveAt(stack.Count - 1);
            }
            // Reopening the current top only calls Open again; a panel deeper in the stack is
            // moved to the top, never listed twice.
            if (Top != panel) {
                stack.Remove(panel);
                if (Top != null) {
                    Top.Pause();
                }
                stack.Add(panel);
            }
            panel.Open(panelParams);
        }

        public void Back() {
            if (stack.Count == 0) {
                return;
            }
            Panel top = Top;
            stack.RemoveAt(stack.Count - 1);
            top.Close();
            if (Top != null) {
                Top.Resume();
            }
        }

        public void Close() {
            // The stack is copied and emptied before the loop, and panels then close from the top
            // down.
            List<Panel> open = new List<Panel>(stack);
            stack.Clear();
            for (int i = open.Count - 1; i >= 0; i--) {
                open[i].Close();
            }
        }

        public void OpenScene(string sceneName) {
            // The stack is dropped without calling Close on any panel.
            stack.Clear();
            SceneManager.LoadScene(sceneName);
        }
    }
}
