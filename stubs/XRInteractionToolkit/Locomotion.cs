// Stand-in for the XR Interaction Toolkit's locomotion: a provider asks its locomotion system for exclusive use of the rig; the teleportation provider keeps the request queued to it.
using System;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public enum MatchOrientation
    {
        WorldSpaceUp,
        TargetUp,
        TargetUpAndForward,
        None
    }

    public struct TeleportRequest
    {
        public Vector3 destinationPosition;
        public Quaternion destinationRotation;
        public MatchOrientation matchOrientation;
    }

    public class LocomotionSystem : MonoBehaviour
    {
        [SerializeField]
        XRRig m_XRRig;
        LocomotionProvider m_CurrentExclusiveProvider;

        public XRRig xrRig => m_XRRig;

        void Awake()
        {
            if (m_XRRig == null)
                m_XRRig = FindObjectOfType<XRRig>();
        }

        // As the toolkit answers: granted if no provider has it; refused to another, and to the same one again (an error there).
        internal bool RequestExclusiveOperation(LocomotionProvider provider)
        {
            if (m_CurrentExclusiveProvider != null)
                return false;
            m_CurrentExclusiveProvider = provider;
            return true;
        }

        internal bool FinishExclusiveOperation(LocomotionProvider provider)
        {
            if (m_CurrentExclusiveProvider != provider)
                return false;
            m_CurrentExclusiveProvider = null;
            return true;
        }
    }

    public abstract class LocomotionProvider : MonoBehaviour
    {
        [SerializeField]
        LocomotionSystem m_System;

        public LocomotionSystem system => m_System;

        public event Action<LocomotionSystem> endLocomotion;

        protected virtual void Awake()
        {
            if (m_System == null)
                m_System = FindObjectOfType<LocomotionSystem>();
        }

        protected bool BeginLocomotion() => m_System != null && m_System.RequestExclusiveOperation(this);

        protected bool EndLocomotion()
        {
            if (m_System == null || !m_System.FinishExclusiveOperation(this))
                return false;
            endLocomotion?.Invoke(m_System);
            return true;
        }
    }

    public class TeleportationProvider : LocomotionProvider
    {
        protected TeleportRequest currentRequest { get; set; }
        protected bool validRequest { get; set; }

        public virtual bool QueueTeleportRequest(TeleportRequest teleportRequest)
        {
            currentRequest = teleportRequest;
            validRequest = true;
            return true;
        }

        // The move itself is the project's: its provider overrides this.
        protected virtual void Update()
        {
        }
    }
}
