/*
 * Per-cargo settings: a capOff flag and a lowAmountCargoPosition value.
 */
using UnityEngine;

public class SingleCargo : MonoBehaviour {
    public bool capOff;
    public float lowAmountCargoPosition;
}
