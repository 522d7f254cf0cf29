// Stand-in for the Unity engine: UnityEngine.SceneManagement, each scene built by code registered under its name.
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single, Additive }

    public struct Scene {
        public string name { get; internal set; }
    }

    public static class SceneManager {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active = "";

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        // Destroys every root not kept by DontDestroyOnLoad (now, the newest first), then builds the scene; Awake and
        // OnEnable run on what the builder made once it returns.
        public static void LoadScene(string sceneName) {
            if (!builders.TryGetValue(sceneName, out Action build)) {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered");
                return;
            }
            foreach (GameObject g in GetRootObjects().Reverse()) if (!g.ddol) Engine.DestroyNow(g);
            Engine.live.RemoveAll(o => o.dead);
            active = sceneName;
            Engine.Build(build);
            if (sceneLoaded != null) sceneLoaded(GetActiveScene(), LoadSceneMode.Single);
        }

        public static Scene GetActiveScene() { return new Scene { name = active }; }

        // The scene's root objects, DontDestroyOnLoad ones included, in creation order.
        public static GameObject[] GetRootObjects() {
            return Engine.live.OfType<GameObject>().Where(g => !g.dead && g.tr.par is null && !g.asset).ToArray();
        }

        internal static void Clear() { active = ""; }
    }
}
