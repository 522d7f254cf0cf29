using UnityEngine;

public class Break_Joint : MonoBehaviour {

	private Transform This_Transform;
	
	//Start is called just before any of the Update methods is called the first time.
	void Start () {
		/*Caching transform is faster than calling the Unity built in transform method.
			Thus we cache the Unity object in a local variable.*/
		This_Transform = transform;
	}
	
	//Update is called once per frame
	void Update () {
		/*Mathf.Abs = Absolute Value. As we need to check how much the z has roated away
		from 0. This could be on the either side of the positive/negitve equation. Thus we
		need to check to see whats the absolute value of the rotation. And if it is over 30 on
		the z axis, we are free to destory this script and the Hinge Joint.*/
		if (Mathf.Abs( Mathf.DeltaAngle( This_Transform.eulerAngles.z, 0 ) )  > 30) {
			// DeltaAngle maps 0..360 into -180..180, so 330° reads as -30 and holds, while 329°
			// reads as -31 and breaks.
			Destroy(GetComponent<HingeJoint>());
			//We destory the component called Break_Joint so we dont use this script any more.
			Destroy(this);
		} 
	}
}
