using UnityEngine;

namespace Jalnovio {
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
        static T instance;

        // Looked up lazily, so it can be read from any Awake/OnEnable; a destroyed instance reads
        // as null and is searched again (nothing is created).
        public static T Instance {
            get {
                if (instance == null) {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }
    }
}
