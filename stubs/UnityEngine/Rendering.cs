// Stand-in for the Unity engine: renderers, materials, textures, sprites, cameras and animators.
// Nothing is drawn; they only keep the values the game sets.
using System.Collections.Generic;

namespace UnityEngine {
    public class Texture : Object {
        public int width;
        public int height;
    }

    public class Texture2D : Texture {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object {
        public Texture2D texture;
    }

    public class Material : Object {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public Color color = new Color(1f, 1f, 1f, 1f);

        public Material() { }

        public Material(Material source) {
            name = source.name;
            color = source.color;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
            foreach (var kv in source.vectors) vectors[kv.Key] = kv.Value;
        }

        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
        public Vector4 GetVector(string name) { Vector4 v; return vectors.TryGetValue(name, out v) ? v : default(Vector4); }
    }

    public class Renderer : Component {
        public bool enabled = true;
        [SerializeField] Material m_SharedMaterial;
        Material instance;

        public Material sharedMaterial {
            get { return instance ?? m_SharedMaterial; }
            set { m_SharedMaterial = value; instance = null; }
        }

        // As in Unity, the first read gives this renderer its own copy of the shared material.
        public Material material {
            get {
                if (instance == null) {
                    instance = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material();
                    instance.name = (m_SharedMaterial != null ? m_SharedMaterial.name : "Default") + " (Instance)";
                }
                return instance;
            }
            set { instance = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class TextMesh : Component {
        public string text = "";
        public Color color = new Color(1f, 1f, 1f, 1f);
        public int fontSize;
        public TextAnchor anchor;
    }

    public class Camera : Behaviour {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
    }

    public class Animator : Behaviour {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool b; return bools.TryGetValue(name, out b) && b; }
    }
}
