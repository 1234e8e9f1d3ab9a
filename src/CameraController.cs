using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;
    public float smoothSpeed = 0.125f;


    /// <summary>
    /// Follows in FixedUpdate; each step moves smoothSpeed of the remaining distance, e.g. 0.125
    /// closes one eighth of the gap per step.
    /// </summary>
    private void FixedUpdate()
    {
        // Stops following once the target drops to y -8 or below, leaving the camera where it was.
        if (target.position.y > -8)
        {
            Vector3 desiredPos = target.position + offset;//sätter den position han ska röra sig till.
            Vector3 smoothPos = Vector3.Lerp(transform.position, desiredPos, smoothSpeed);//glidning mellan positioner
            transform.position = smoothPos;  

        }
    }

}
