/*
 * Moves and aims the camera each physics step. T toggles tracking. While tracking, it chases the
 * target from behind and above; otherwise it only turns to face the target. With no target set,
 * the arrow keys move and turn the camera freely, and the page keys tilt it.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour 
{
    public GameObject target;
    private bool tracking = true;
    public float chase_distance = 3.0f;

    void Start () 
    {
    
    }

    void FixedUpdate () 
    {

        if (Input.GetKeyUp(KeyCode.T))
        {
            tracking = !tracking;
        }

        if (tracking && target)
        {
            // The goal point sits chase_distance behind the target along its forward axis and one
            // unit along its up axis. Each step closes 5 * deltaTime of the gap, so a 0.02 s step
            // covers a tenth of the distance.
            transform.position = Vector3.Lerp(transform.position, target.transform.position - chase_distance * target.transform.forward + target.transform.up, 5.0f * Time.deltaTime);
            transform.LookAt(target.transform);
        }
        else if (target)
        {
            transform.LookAt(target.transform);
        }
        else
        {
            if (Input.GetKey(KeyCode.UpArrow))
            {
                transform.position += 5.0f * transform.forward * Time.deltaTime;
            }
            if (Input.GetKey(KeyCode.DownArrow))
            {
                transform.position -= 5.0f * transform.forward * Time.deltaTime;
            }
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                transform.RotateAroundLocal(Vector3.up, -Time.deltaTime);
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                transform.RotateAroundLocal(Vector3.up, Time.deltaTime);
            }
            if (Input.GetKey(KeyCode.PageUp))
            {
                transform.RotateAroundLocal(transform.right, -Time.deltaTime);
            }
            if (Input.GetKey(KeyCode.PageDown))
            {
                transform.RotateAroundLocal(transform.right, Time.deltaTime);
            }
        }
    }

	
}
