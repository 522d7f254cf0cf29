/*
 * Debug input: releasing O raises a door-open event and releasing P a door-close event, with both
 * side flags true.
 */
using UnityEngine;

public class TestDoor : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.O))
            Jalnovio.Singleton<TrainEvents>.Instance.DoorOpen(true, true);
        else
        if (Input.GetKeyUp(KeyCode.P))
            Jalnovio.Singleton<TrainEvents>.Instance.DoorClose(true, true);
    }
}
