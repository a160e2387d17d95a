/*
 * Drives a nav mesh agent toward a target transform, taking the destination height from the
 * player's head rather than from the target. The destination is only refreshed on request: setting
 * m_update makes the next LateUpdate copy the target once, and the end-teleport event refreshes it
 * at once. The gizmo draws the last destination.
 */
using System.Xml.XPath;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

namespace Quarevo.SDK
{
    public class MimBot : MonoBehaviour
    {
        private Vector3 velocity = Vector3.zero;
        public float smoothTimePos = 0.1f;
        NavMeshAgent m_navMeshAgent;
        public Transform target;
        Vector3 m_currentTargetPos;

        /// <summary>
        /// One-shot request flag that LateUpdate clears after using it.
        /// </summary>
        public bool m_update = false;
        public bool IsMoving { get; private set; }

        void LateUpdate()
        {
            if (m_update)
            {
                m_currentTargetPos = target.position;
                m_currentTargetPos.y = Player.current.GetHeadPos().y;

                m_update = false;
                m_navMeshAgent.destination = m_currentTargetPos;
            }
        }

        public void OnEndTeleport()
        {
            m_currentTargetPos = target.position;
            m_currentTargetPos.y = Player.current.GetHeadPos().y;
            m_navMeshAgent.destination = m_currentTargetPos;
        }

        // Start is called before the first frame update
        void Start()
        {
            // The agent is fetched before subscribing, so a teleport event arriving after Start
            // finds it set.
            m_navMeshAgent = GetComponent<NavMeshAgent>();

            QuarevoSDKEventsManager.current.SubscribeQuarevoEvent(Constants.C_EVENT_END_TELEPORT, OnEndTeleport);
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(m_currentTargetPos, 0.1f);
        }
    }
}
