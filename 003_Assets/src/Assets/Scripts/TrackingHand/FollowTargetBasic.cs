/*
 * Eases this object's position and rotation toward a target in LateUpdate with damped smoothing,
 * using QuaternionUtil.SmoothDamp for the rotation.
 */
using UnityEngine;

public class FollowTargetBasic : MonoBehaviour
{
    // The target marker.
    public Transform target;

    // Smoothing times for position and rotation.
    public float smoothTimePos = 0.1F;
    public float smoothTimeRot = 0.3F;

    /// Internal
    private Vector3 velocity = Vector3.zero;    
    /// <summary>
    /// velocity and deriv carry the smoothing state from frame to frame and must persist for the
    /// damping to stay continuous.
    /// </summary>
    private Quaternion deriv = Quaternion.identity;

    void LateUpdate()
    {
        if (target != null)
        {
            transform.rotation = QuaternionUtil.SmoothDamp(transform.rotation, target.rotation, ref deriv, smoothTimeRot);
            transform.position = Vector3.SmoothDamp(transform.position, target.position, ref velocity, smoothTimePos);
        }
    }
}
