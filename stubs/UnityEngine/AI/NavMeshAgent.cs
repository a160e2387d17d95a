// Stand-in for UnityEngine.AI.NavMeshAgent: there is no baked NavMesh; the agent goes straight to its destination at its speed, frame by frame.
namespace UnityEngine.AI
{
    public class NavMeshAgent : MonoBehaviour
    {
        Vector3 m_Destination;
        bool m_HasPath;

        public float speed { get; set; } = 3.5f;

        public Vector3 destination
        {
            get => m_Destination;
            set
            {
                m_Destination = value;
                m_HasPath = true;
            }
        }

        void Update()
        {
            if (!m_HasPath)
                return;
            Vector3 way = m_Destination - transform.position;
            float step = speed * Time.deltaTime;
            m_HasPath = way.magnitude > step;
            transform.position = m_HasPath ? transform.position + way.normalized * step : m_Destination;
        }
    }
}
