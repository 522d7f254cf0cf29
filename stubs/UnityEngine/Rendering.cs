// Stand-in for the Unity engine: renderers, materials, textures, sprites, cameras and animators.
// Nothing is drawn; they only keep the values the game sets.
using System.Collections.Generic;

namespace UnityEngine {
    public class Texture : Object { }

    public class Sprite : Object { }

    public class Material : Object {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetTexture(string name, Texture value) { values[name] = value; }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public Vector4 GetVector(string name) { return (Vector4)values[name]; }
    }

    public class SkinnedMeshRenderer : Component {
        Material instance;

        // As in Unity, each renderer (and each clone) gets its own material.
        public Material material { get { return instance ?? (instance = new Material()); } }
    }

    public class SpriteRenderer : Component {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class TextMesh : Component {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Camera : Component { }

    public class Animator : Component {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool b) && b; }
    }
}
