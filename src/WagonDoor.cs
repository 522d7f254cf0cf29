/*
 * Animates a wagon door on the global door open and close events by setting the Animator bool
 * "Open". It acts only when the door's probe faces the coming-passenger container, so the left and
 * right flags of the event are ignored. It needs the station manager instance and its registered
 * container to exist whenever a door event fires.
 */
using UnityEngine;



public class WagonDoor : MonoBehaviour
{

    Animator wagonDoorAnimator;

    public bool leftDoor;

	public GameObject sonda;
	
    void OnEnable()
    {
        TrainEvents.OnDoorOpen += OpenDoor;
        TrainEvents.OnDoorClose += CloseDoor;
    }

    void OnDisable()
    {
        TrainEvents.OnDoorOpen -= OpenDoor;
        TrainEvents.OnDoorClose -= CloseDoor;
    }

    void Start()
    {
        wagonDoorAnimator = GetComponent<Animator>();
    }

    void OpenDoor(bool left, bool right)
    {
        if (IsFront())
        {
            wagonDoorAnimator.SetBool("Open", true);
        }
    }

    void CloseDoor(bool left, bool right)
    {
        if (IsFront())
        {
            wagonDoorAnimator.SetBool("Open", false);
        }
    }
//sprawdza czy WagonDoor jest pierwszy w morzliwym kierunku ruchu
	private bool IsFront()
	{
		Vector3 towardComingPassengers=(TrainStationPassengersManager.Instance.ComingPassengerWayPointsContainer.transform.position-sonda.transform.position).normalized;
		// A positive dot product means the probe's forward lies within 90° of the direction to the
		// container.
		if(Vector3.Dot(towardComingPassengers,sonda.transform.forward)>0)
		{
			return true;
		}
        else
		{
			return false;
		}
	}
}
