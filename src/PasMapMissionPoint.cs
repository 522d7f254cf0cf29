/*
 * Links a map marker to its passenger station asset.
 */
using UnityEngine;

public class PasMapMissionPoint : MonoBehaviour {
    public PasMissionPointObject pasMissionPoint;
}
