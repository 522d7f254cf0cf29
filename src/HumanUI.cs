/*
 * Drives one station passenger along a chain of HumanWayPoint objects. Start, or the first
 * door-open event for leaving passengers, launches the Walk coroutine. Walk reads each waypoint's
 * type and either just picks the next waypoint or runs Goto/RotateTo to move there. Goto steers
 * each frame through HumanControl, stops while the shared doorClosed flag is set by door-close
 * events, and uses the collisions list kept by the collision callbacks to sidestep or wait for
 * other people. A passenger is destroyed at an End point, on a missing waypoint, on mission cancel
 * or completion, on a reconfiguring loco trigger or when disabled.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class HumanUI : MonoBehaviour {

    public GameObject waypoint;
    public GameObject passengerDoorWaitingTrigger;
    public GameObject bypassWaypoint;
    private HumanControl humanControl;
    private Rigidbody rb;
    public PassengerType passengerType;
    private LayerMask layerMask;
    /// <summary>
    /// Set after a delayed door-close for leaving passengers; while true, Goto stands still, and
    /// the next door-open clears it.
    /// </summary>
    private bool doorClosed;
    /// <summary>
    /// Lets only the first door-open start the leaving walk; later door-opens just clear
    /// doorClosed.
    /// </summary>
    private bool gotoTrainExecuted;
    /// <summary>
    /// True while collisions is non-empty; kept in step by the collision callbacks.
    /// </summary>
    public bool coll;
    /// <summary>
    /// Set by OnTriggerEnter on a near head-on meeting with a passenger of the opposite type, and
    /// consumed by the next Goto pass.
    /// </summary>
    private bool triggerCollision;
    /// <summary>
    /// Layer 20 objects currently in contact, each listed once; Goto reacts only to the first
    /// entry.
    /// </summary>
    public List<GameObject> collisions = new List<GameObject>();

    private void OnEnable()
    {
        humanControl = GetComponent<HumanControl>();
        humanControl.SetAnimator();
        TrainEvents.OnDoorOpen += GotoTrain;
        TrainEvents.OnDoorClose += CloseDoor;
        GameEvents.OnCancelPasMission += CancelMission;
        GameEvents.OnPasMissionCompleted += CancelMission;
        GameEvents.OnLocoTriggerActivated += LocoTriggerActivated;
    }

    private void OnDisable()
    {
        TrainEvents.OnDoorOpen -= GotoTrain;
        TrainEvents.OnDoorClose -= CloseDoor;
        // Leaving passengers report to the manager through UnregisterLeavingPassenger before the
        // object goes away.
        if (passengerType == PassengerType.leaving)
            TrainStationPassengersManager.Instance.UnregisterLeavingPassenger();
        GameEvents.OnCancelPasMission -= CancelMission;
        GameEvents.OnPasMissionCompleted -= CancelMission;
        GameEvents.OnLocoTriggerActivated -= LocoTriggerActivated;
        // Disabling the component removes the whole passenger, not just this script.
        Destroy(gameObject);
    }

    private void LocoTriggerActivated(bool reconfigure)
    {
        if (reconfigure)
        {
            Debug.Log("Aktywacja loco triggera, unicestwienie ludka");
            Destroy(gameObject);
        }
    }

    private void CloseDoor(bool left, bool right)
    {
        if (passengerType == PassengerType.leaving && !doorClosed)
        {
            // Cancelling first means repeated close events restart the random 0–2 s delay instead
            // of queuing several invocations, so each leaving passenger halts at its own moment.
            CancelInvoke("CloseDoorInvoker");
            Invoke("CloseDoorInvoker", UnityEngine.Random.Range(0f, 2f));
        }
    }

    private void CloseDoorInvoker()
    {
        doorClosed = true;
    }

    /// <summary>
    /// Door-open handler. Only the first call can start the walk, but every call clears doorClosed,
    /// so a reopened door lets stalled Goto loops carry on.
    /// </summary>
    private void GotoTrain(bool left, bool right)
    {
        if (!gotoTrainExecuted)
            gotoTrainExecuted = true;
        else
        {
            doorClosed = false;
            return;
        }
        doorClosed = false;
        if (passengerType == PassengerType.leaving)
        {
            // Leaving passengers start at the container held by the manager, so their actual route
            // is picked by Walk's container handling.
            waypoint = TrainStationPassengersManager.Instance.LeavingPassengerWayPointsContainer;
            StartCoroutine(Walk());
        }
    }

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Coming passengers walk from the start; leaving ones wait for the first door-open in
        // GotoTrain.
        if (passengerType == PassengerType.coming)
            StartCoroutine(Walk());
        // Mask of every layer except Human, so the raycast in FixedUpdate ignores other people.
        layerMask = ~(1 << LayerMask.NameToLayer("Human"));

    }

    public enum PassengerType
    {
        coming, leaving, suicider
    }

    /// <summary>
    /// Main route loop. Container waypoints only swap the target and loop again without moving,
    /// while Regular and Sequencer waypoints are walked to before following the first entry of
    /// nextWayPoints.
    /// </summary>
    private IEnumerator Walk()
    {
        // Random 1–4 s start delay, so leaving passengers do not all set off on the same frame.
        if (passengerType == PassengerType.leaving)
            yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 4f));

        while (true)
        {
            // Covers both the end of a chain, where GetNextWayPoint returned null, and an object
            // without HumanWayPoint.
            if (waypoint == null || waypoint.GetComponent<HumanWayPoint>() == null)
            {
                Destroy(this.gameObject);
                break;
            }
            switch (waypoint.GetComponent<HumanWayPoint>().wayPointType)
            {
                case HumanWayPoint.WayPointType.NearestContainer:
                    if (this == null)
                        Debug.LogError("this = null!?");
                    if (this.gameObject == null)
                    {
                        Debug.LogError("this.gameObject = null!?");
                        yield break;
                    }
                    waypoint = waypoint.GetComponent<HumanWayPoint>().GetNearestWayPoint(gameObject);
                    break;
                case HumanWayPoint.WayPointType.RandomContainer:
                    waypoint = waypoint.GetComponent<HumanWayPoint>().GetNextRandomWayPoint();
                    break;
                case HumanWayPoint.WayPointType.Regular:
                    yield return StartCoroutine(Goto(waypoint));
                    waypoint = waypoint.GetComponent<HumanWayPoint>().GetNextWayPoint();
                    break;
                case HumanWayPoint.WayPointType.Sequencer:
                    // Sequencer: the passenger faces the point, waits for the time slot the
                    // waypoint hands out (GetSequenceTime spaces callers about 1.9 s apart), then
                    // walks in.
                    yield return StartCoroutine(RotateTo(waypoint));
                    yield return new WaitForSeconds(waypoint.GetComponent<HumanWayPoint>().GetSequenceTime());
                    yield return StartCoroutine(Goto(waypoint));
                    waypoint = waypoint.GetComponent<HumanWayPoint>().GetNextWayPoint();
                    break;
                case HumanWayPoint.WayPointType.End:
                    // The End point is walked to with collision handling off and a 0.4 arrival
                    // radius, after which the passenger is removed.
                    yield return StartCoroutine(Goto(waypoint, true));
                    Destroy(this.gameObject);
                    break;
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        GameObject col = collision.gameObject;
        // The Contains check keeps each contact listed only once.
        if (col.layer == 20 && !collisions.Contains(col))
        {
            collisions.Add(col);
            coll = true;
        }
    }

    void OnCollisionExit(Collision collision)
    {
        GameObject col = collision.gameObject;
        if (collision.gameObject.layer == 20 && collisions.Contains(col))
        {
            collisions.Remove(col);
            // coll stays true while any other tracked contact remains.
            coll = collisions.Count > 0;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.layer == 20)
        {
            // Only coming-versus-leaving pairs count, so two passengers of the same type never set
            // triggerCollision.
            if ((passengerType == PassengerType.leaving && collider.gameObject.GetComponent<HumanUI>().passengerType == PassengerType.coming)
                || (passengerType == PassengerType.coming && collider.gameObject.GetComponent<HumanUI>().passengerType == PassengerType.leaving))
            {
                float angleForward = GetDirectionAngle(collider.gameObject);
                // Over 145 degrees between the forward vectors means the two are walking nearly
                // toward each other.
                if (angleForward > 145)
                    triggerCollision = true;
            }
        }
    }

    void FixedUpdate()
    {
        Vector3 fwd = transform.TransformDirection(Vector3.forward);
        // Casts a 0.3 ray from just above the feet along the facing direction. A hit on any
        // non-Human layer lifts the body by 2 units per second of physics time, for as long as
        // something stays directly ahead at foot level.
        if (Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 0.06f, transform.position.z), fwd, 0.3f, layerMask)) // ray length
            rb.MovePosition(new Vector3(rb.position.x, rb.position.y + 2 * Time.fixedDeltaTime, rb.position.z));
    }

    /// <summary>
    /// Walks toward target a frame at a time until it is inside an arrival radius, then stops the
    /// animation and ends. With ignoreCollision the radius is 0.4 with no crowd check; otherwise
    /// the radius depends on the route waypoint's type and on whether anyone is in contact.
    /// </summary>
    private IEnumerator Goto(GameObject target, bool ignoreCollision = false)
    {
        if (target == null)
            Debug.LogError("Target = null!");

        while (true)
        {
            #region door closed
            // Checks again every 1.5 s while the doors are closed instead of steering.
            if (doorClosed)
            {
                humanControl.WalkStop();
                humanControl.RotateStop();
                yield return new WaitForSeconds(1.5f);
                continue;
            }
            #endregion

            DrawDebugLines(target);

            #region  omijanie kolidujących ludzi
            // Entries for destroyed objects stay in the list; one stale entry is dropped per pass.
            if (collisions.Count > 0 && collisions[0] == null)
                collisions.RemoveAt(0);
            if (collisions.Count > 0)
            {
                // angleCol is signed, positive to the right and negative to the left (see
                // GetAngleTo). If headings differ by over 45 degrees, the passenger sidesteps
                // away, for example to the left when the other is 30 degrees right. If both head
                // within 45 degrees of each other, it stops and waits: 2 s when leaving, 0.5 s
                // when coming.
                float angleCol = GetAngleTo(collisions[0]);
                if (angleCol >= 0 && angleCol < 80 && GetDirectionAngle(collisions[0]) > 45)
                {
                    humanControl.RotateStop();
                    humanControl.StrafeLeft();
                    yield return new WaitForSeconds(0.5f);
                }
                else if (angleCol < 0 && angleCol > -80 && GetDirectionAngle(collisions[0]) > 45)
                {
                    humanControl.RotateStop();
                    humanControl.StrafeRight();
                    yield return new WaitForSeconds(0.5f);
                }
                else if (angleCol < 80 && angleCol > -80 && GetDirectionAngle(collisions[0]) <= 45)
                {
                    humanControl.RotateStop();
                    humanControl.WalkStop();
                    DrawWaitingDebugLines();
                    if (passengerType == PassengerType.leaving)
                        yield return new WaitForSeconds(2);
                    else
                        yield return new WaitForSeconds(0.5f);
                    yield return null;
                }
            }
            #endregion

            Rotate(target);
            humanControl.RotateStop();
            humanControl.Walk();

            //wyzwalacz obejścia kolidujących ludzi
            if (triggerCollision)
            {
                triggerCollision = false;
                // Only coming passengers detour; for others the flag is just cleared. The clone is
                // shifted 0–2 units along world z, walked to with a nested Goto, and destroyed on
                // arrival.
                if (passengerType == PassengerType.coming)
                {
                    GameObject bypassWaypointClone = Instantiate(bypassWaypoint, bypassWaypoint.transform.position + new Vector3(0, 0, UnityEngine.Random.Range(0f, 2f)), Quaternion.identity);
                    yield return StartCoroutine(Goto(bypassWaypointClone));
                    Destroy(bypassWaypointClone);
                }
            }

            // The distance ignores height, so steps and uneven ground do not change arrival.
            float distance = Vector3.Distance(GetPos(transform), GetPos(target.transform));

            if( ignoreCollision )
            {
                if (distance < 0.4f)
                {
                    humanControl.WalkStop();
                    humanControl.RotateStop();
                    yield break;
                }
                else
                    yield return null;
            }
            else 
            { 
                //po drodze chcemy wejść w collider, max wejśc 0.4 do środka 
                if( waypoint.GetComponent<HumanWayPoint>().wayPointType == HumanWayPoint.WayPointType.Sequencer )
                {
                    // This reads the route's waypoint field, not target, so the 1-unit radius also
                    // applies to a bypass clone walked during a Sequencer leg.
                    if (distance < 1f)
                    {
                        humanControl.WalkStop();
                        humanControl.RotateStop();
                        yield break;
                    }
                    else
                        yield return null;
                }
                // Normal arrival is within 0.3 when nobody is touching, or within 2 while in
                // contact. For example, 1.5 units away with one contact ends the walk, while with
                // no contact it keeps walking.
                if( distance < 0.3f && collisions.Count == 0 && waypoint.GetComponent<HumanWayPoint>().wayPointType != HumanWayPoint.WayPointType.Sequencer)
                {
                    humanControl.WalkStop();
                    humanControl.RotateStop();
                    yield break;
                }
                else if (distance < 2f && collisions.Count > 0 && waypoint.GetComponent<HumanWayPoint>().wayPointType != HumanWayPoint.WayPointType.Sequencer)
                {
                    humanControl.WalkStop();
                    humanControl.RotateStop();
                    yield break;
                }
                else
                    yield return null;
            }
        }
    }

    /// <summary>
    /// While the target is more than 2 degrees off heading, this turns 200 degrees per second
    /// toward it and returns true. It returns false once aligned, and RotateTo uses that as its
    /// stop condition.
    /// </summary>
    private bool Rotate( GameObject target )
    {
        float angle = GetAngleTo(target);
        float sign = 1;
        if (angle > 2 || angle < -2)
        {
            if (angle >= 0)
            {
                sign = 1;
                humanControl.RotateRight();
            }
            else
            { 
                sign = -1;
                humanControl.RotateLeft();
            }
            transform.Rotate(0, 200 * sign * Time.deltaTime, 0);
            return true;
        }
        else
            return false;
    }

    private IEnumerator RotateTo(GameObject target)
    {
        while( Rotate(target) )
            yield return null;
        humanControl.RotateStop();
    }

    private Vector3 GetPos(Transform trans)
    {
        return new Vector3(trans.position.x, 0, trans.position.z);
    }

    /// <summary>
    /// Vector3.Angle is unsigned (0–180), so the angle to the right vector supplies the sign: at 90
    /// or more the target is on the left and the result is negative. For example, a target straight
    /// right gives angle 90 and rightAngle 0, returning 90; straight left gives rightAngle 180,
    /// returning -90.
    /// </summary>
    public float GetAngleTo(GameObject go)
    {
        if( go == null )
        {
            Debug.LogError("angle gameobject = null!");
            return 0;
        }
        Vector3 targetDir = go.transform.position - transform.position;
        targetDir.y = 0;
        Vector3 forward = transform.forward;
        forward.y = 0;
        Vector3 right = transform.right;
        right.y = 0;
        float angle = Vector3.Angle(targetDir, forward);
        float rightAngle = Vector3.Angle(targetDir, right);
        if (rightAngle >= 90 && rightAngle <= 270)
            return -angle;
        return angle;
    }

    /// <summary>
    /// 0 means both face the same way and 180 means they face each other; a null object gives 0.
    /// </summary>
    public float GetDirectionAngle(GameObject go)
    {
        if( go == null )
            return 0;
        return Vector3.Angle(transform.forward, go.transform.forward);
    }

    private void DrawDebugLines(GameObject target)
    {
        Color color;
        if (passengerType == PassengerType.coming)
            color = Color.green;
        else
            color = Color.blue;
        // Green for coming passengers and blue for the other types, drawn from one unit above the
        // feet to the target.
        Debug.DrawLine(transform.position + new Vector3(0, 1, 0), target.transform.position, color);
    }

    private void DrawWaitingDebugLines()
    {
        Debug.DrawRay(transform.position, new Vector3(0.5f, 0f, 0.5f), Color.red, 2f);
        Debug.DrawRay(transform.position, new Vector3(-0.5f, 0f, 0.5f), Color.red, 2f);
        Debug.DrawRay(transform.position, new Vector3(-0.5f, 0f, -0.5f), Color.red, 2f);
        Debug.DrawRay(transform.position, new Vector3(0.5f, 0f, -0.5f), Color.red, 2f);
    }

    /// <summary>
    /// The mission argument is ignored, so every enabled passenger is removed whichever mission was
    /// cancelled or completed.
    /// </summary>
    private void CancelMission( PasMission mission )
    {
        Debug.LogError("Destroy passenger");
        StopAllCoroutines();
        Destroy(this.gameObject);
    }
}
