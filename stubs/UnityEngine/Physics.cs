// Stand-in for the Unity engine: physics types without a simulation. Raycasts hit nothing; trigger
// messages come from the host console's `trigger` command.
namespace UnityEngine {
    public class Rigidbody : Component {
        public Vector3 position { get { return transform.position; } }
        public void MovePosition(Vector3 position) { transform.position = position; }
    }

    public class Collider : Component { }
    public class HingeJoint : Component { }

    public class Collision {
        public GameObject gameObject { get; }
    }

    public static class Physics {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return false; }
    }

    public struct LayerMask {
        int mask;

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

        // The passengers' layer (the example's passenger prefab is on it).
        public static int NameToLayer(string layerName) { return layerName == "Human" ? 20 : -1; }
    }
}
