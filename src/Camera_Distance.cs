using UnityEngine;

public class Camera_Distance : MonoBehaviour {

    private Transform This_Transform;

    //Start is called just before any of the Update methods is called the first time.
    void Start()
    {
        //Cache the transform of the camera in a variable
        This_Transform = transform;
    }

    //Update is called once per frame
    void Update()
    {
        /*Here we change the position of the camera if the scroll wheel has been
        moved. Because y is up, we need to change the z axis of the camera rather than
        the y axis. If you find the height changes when you change the zoom. Then you are 
        subtracting from the wrong axis.*/
        if (Input.GetAxis("Mouse ScrollWheel") > 0f ) {
            // Each frame the wheel moves, the camera shifts 3 units along its own forward axis, so
            // a tilted camera also changes height as it zooms.
            This_Transform.position += This_Transform.forward * 3;
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0f ) {
            This_Transform.position -= This_Transform.forward * 3;
        }
    }
}
