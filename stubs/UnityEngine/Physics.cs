// Stand-in for the Unity engine: physics types without a simulation. Raycasts hit nothing; trigger
// messages come from the host console's `trigger` command.
namespace UnityEngine {
    public class Rigidbody : Component {
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 velocity;

        public Vector3 position {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void MovePosition(Vector3 position) { transform.position = position; }
    }

    public class Collider : Component {
        public bool isTrigger;
    }

    public class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);
    }

    public class HingeJoint : Component { }

    public class Collision {
        // Not Unity: Unity fills collisions itself; here a test builds one from the other collider.
        public Collision(Collider other) { collider = other; }

        public Collider collider { get; private set; }
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics {
        public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return false; }
    }

    public struct LayerMask {
        int mask;

        public int value { get { return mask; } set { mask = value; } }

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { LayerMask m; m.mask = i; return m; }

        // The game's layers: 18 is the player train, 20 the passengers.
        public static int NameToLayer(string layerName) {
            switch (layerName) {
                case "Default": return 0;
                case "Train": return 18;
                case "Human": return 20;
                default: return -1;
            }
        }

        public static string LayerToName(int layer) {
            return layer == 0 ? "Default" : layer == 18 ? "Train" : layer == 20 ? "Human" : "";
        }
    }
}
