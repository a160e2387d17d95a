/*
 * Turns this object a little toward a transform each frame.
 */
using UnityEngine;

public class LookAtTransform : MonoBehaviour
{
    [SerializeField]
    private Transform m_lookAtTransform = null;

    [SerializeField]
    private float m_speed;

    void Start()
    {
        
    }

    void Update()
    {
        Quaternion rotation = Quaternion.LookRotation(m_lookAtTransform.position - transform.position);
        // Slerp clamps its fraction at one; with m_speed 5 and 0.02 s frames, each frame covers
        // 10% of the remaining angle.
        transform.rotation = Quaternion.Slerp(transform.rotation, rotation, m_speed * Time.deltaTime);
    }
}
