using UnityEngine;

/// <summary>
/// Allow a body part (hand, head...) to follow the full meat part (body, leg...)
/// </summary>
public class FollowRotation : MonoBehaviour
{
    [SerializeField]
    Transform m_Target;

    Transform m_TrackingObject;
    Transform m_Transform;

    [SerializeField]
    bool m_Follow;

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    private void FixedUpdate()
    {
        if (m_Follow)
        {
            m_Transform.position = m_TrackingObject.position;
            m_Transform.rotation = m_TrackingObject.rotation;
        }
    }

    void Init()
    {
        m_Transform = transform;

        if (m_TrackingObject)
        {
            Destroy(m_TrackingObject.gameObject);
        }

        if (!m_Target)
        {
            return;
        }

        m_TrackingObject = new GameObject("FollowTracker").transform;
        m_TrackingObject.transform.position = m_Transform.position;
        m_TrackingObject.transform.rotation = m_Transform.rotation;
        m_TrackingObject.parent = m_Target;
    }

    public void Follow(Transform target, bool follow = true)
    {
        m_Target = target;
        Follow(follow);
        Init();
    }
    public void Follow(bool follow)
    {
        m_Follow = follow;
    }
    
}
