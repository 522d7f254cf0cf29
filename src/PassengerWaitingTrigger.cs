/*
 * Holds one object reference set from the inspector and has no behaviour of its own.
 */
using UnityEngine;

public class PassengerWaitingTrigger : MonoBehaviour {

    public GameObject passengerDoorWaitingTrigger;

}
