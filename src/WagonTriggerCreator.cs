/*
 * Component with no fields or behaviour.
 */
using UnityEngine;

public class WagonTriggerCreator : MonoBehaviour
{

}
