// Stand-in for the Unity engine: UnityEngine.SceneManagement, each scene built by code registered under its name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single }

    public struct Scene {
        public string name { get; internal set; }
    }

    public static class SceneManager {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // Not Unity: the host registers each scene's builder.
        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        // Destroys every root not kept by DontDestroyOnLoad (now, the newest first), then builds the scene; Awake and
        // OnEnable run on what the builder made once it returns.
        public static void LoadScene(string sceneName) {
            Action build = builders[sceneName];
            foreach (GameObject g in Roots().Reverse()) if (!g.ddol) Engine.DestroyNow(g);
            Engine.live.RemoveAll(o => o.dead);
            Engine.Build(build);
            sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
        }

        // The scene's root objects, DontDestroyOnLoad ones included, in creation order.
        internal static IEnumerable<GameObject> Roots() {
            return Engine.live.OfType<GameObject>().Where(g => !g.dead && g.tr.par is null && !g.asset).ToList();
        }
    }
}
