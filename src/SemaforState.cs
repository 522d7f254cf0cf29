using UnityEngine;

public class SemaforState : MonoBehaviour {
    // Saved in ProfileData by value: append new values, don't reorder.
    public enum Signal { Stop }
}
